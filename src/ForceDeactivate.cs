using UnityEngine;

public class ForceDeactivate : MonoBehaviour
{

	//Use this to force the item to stay disabled
	//ie. The CURRENCY_BOX_SMALL as a prefab
	private bool m_stay_disabled;
	/// <summary>
	/// Not serialized, so it must be set from code on each instance. While true, every enable
	/// immediately deactivates the GameObject again.
	/// </summary>
	public bool stay_disabled
	{
		get { return m_stay_disabled; }
		set { m_stay_disabled = value; }
	}
	
	[SerializeField]
	private bool m_affect_children = true;
	
	public void OnEnable()
	{
		if ( m_stay_disabled == true )
		{
			if ( m_affect_children == true )
			{
				gameObject.SetActive( false );
			}
			//otherwise, just have the parent object forcefully turned off
			else
			{
				gameObject.SetActive( false );
			}
		}
	}
}
