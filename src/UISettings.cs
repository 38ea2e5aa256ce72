/*
 * On start, applies the depth chosen in the inspector to this object's render queue through
 * DepthManager.
 */
using UnityEngine;

public class UISettings : MonoBehaviour
{
	#region Members
	[SerializeField]
	private DepthManager.DepthValues m_ui_depth = DepthManager.DepthValues.DEPTH_UI1;
	#endregion
	
	#region Unity Methods
	private void Start()
	{
		if(gameObject)
		{
			DepthManager.setup_render_queue(gameObject, m_ui_depth);
		}
	}
	#endregion
}
