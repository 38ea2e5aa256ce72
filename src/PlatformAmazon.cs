using UnityEngine;

/// <summary>
/// Removes its GameObject at Start depending on the store build and the chosen state.
/// </summary>
public class PlatformAmazon : MonoBehaviour
{


	#region Serialized Unity Fields
	[SerializeField]
	private AmazonState m_state;
	#endregion

	/// <summary>
	/// 0 - Amazon Only, always destroyed
	/// 1 - Amazon Destroy, destroyed on Amazon
	/// </summary>
	private enum AmazonState
	{
		Amazon_Only = 0,
		Amazon_Destroy = 1,
	};

	public void Start()
	{
		// Amazon_Destroy objects are removed only on Amazon. Amazon_Only objects are always
		// removed, whatever the platform.
		if(Platforms.IsAmazon && m_state == AmazonState.Amazon_Destroy)
			GameObject.Destroy(gameObject);

		else if(m_state == AmazonState.Amazon_Only)
			GameObject.Destroy(gameObject);

	}

}
