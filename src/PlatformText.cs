/*
 * At Start, sets the TextMesh on this object to the string for the current platform. Amazon builds
 * use the unlocked string when one is set and the Amazon string otherwise, and every other
 * platform gets the Google string.
 */
using UnityEngine;

public class PlatformText : MonoBehaviour
{
	#region Serialized Unity Fields
	[SerializeField] private string m_google_text = null;

	[SerializeField] private string m_amazon_text = null;

	[SerializeField] private string m_amazon_unlocked_text = null;

	[SerializeField] private string m_ios_text = null;
#endregion

	public void Start()
	{
		if(Platforms.IsAmazon)
		{
			if(Platforms.IsAmazonUnlocked && !string.IsNullOrEmpty(m_amazon_unlocked_text)) 
			{
				gameObject.GetComponent<TextMesh>().text = m_amazon_unlocked_text;
			}
			else
			{
				gameObject.GetComponent<TextMesh>().text = m_amazon_text;
			}
		}
		else
		{
			gameObject.GetComponent<TextMesh>().text = m_google_text;
		}
	}
}
