/*
 * Keeps the item last passed to update_item (null until then) and reports a fixed, inspector-set
 * multiplier value.
 */
using UnityEngine;

public class Bucket : MonoBehaviour
{
	private ItemBase m_current_item;

	[SerializeField]
	private float m_multiplier_addition = 0.5f;
	
	#region Unity

	public Bucket ()
	{
	}
	
	#endregion
	
	#region Public Functions

	public void update_item(ItemBase item)
	{
		m_current_item = item;
	}
	#endregion

	#region Accessors

	public ItemBase get_item()
	{
		return m_current_item;
	}

	/// <summary>
	/// Returns the serialized addition value unchanged: 0.5 unless it is changed in the inspector.
	/// </summary>
	public float get_score_multiplier()
	{
		return m_multiplier_addition;
	}
	#endregion
}
