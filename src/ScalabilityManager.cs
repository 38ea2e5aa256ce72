/// <summary>
/// The device's performance tier, which sets how many items may be spawned at once.
/// </summary>
public static class ScalabilityManager
{
	public enum DeviceCategories
	{
		DEVICE_LOW,
		DEVICE_MEDIUM,
		DEVICE_HIGH
	}

	/// <summary>
	/// The engine stand-in runs on a desktop, which counts as a high-end device.
	/// </summary>
	public static DeviceCategories get_current_device_category_static()
	{
		return DeviceCategories.DEVICE_HIGH;
	}
}
