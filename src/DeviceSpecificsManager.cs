using UnityEngine;

// DeviceSpecificsManager contains a list of all devices that require a specific save file.
public class DeviceSpecificsManager : MonoBehaviour
{
	[SerializeField]
	private string[] m_save_file_devices;

	// singleton
	private static DeviceSpecificsManager s_instance = null;
	/// <summary>
	/// Returns null until an Awake has run. With several instances, the last one to wake wins.
	/// </summary>
	public static DeviceSpecificsManager get_instance()
	{
		return s_instance;
	}	
	public void Awake()
	{
		s_instance = this;
	}

	/// <summary>
	/// The save-corruption check runs before the data-cleared check.
	/// </summary>
	public void init()
	{
		// Checks if the device needs to have the save file check
		SaveSystem.CheckSaveCorruption( m_save_file_devices );

		// Checks if the device has been cleared before
		SaveSystem.CheckDataCleared();
	}
}
