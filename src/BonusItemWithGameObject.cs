/*
 * Bonus holding serialized object references, each tagged with a type, and returning them by
 * position, by type or all at once; lookups that find nothing return null.
 */
using UnityEngine;

public class BonusItemWithGameObject : BonusItem 
{
	public enum BonusGameObjectTypes
	{
		BP_MAGNET_HIT_BOX = 0,
		BP_LASER,
		BP_DESTINATION,

		BP_SIZE
	}

	[System.Serializable]
	private class BonusGameObjectContainer
	{
		public GameObject m_game_object;
		public BonusGameObjectTypes m_type = BonusGameObjectTypes.BP_LASER;
	}
	
	[SerializeField] private BonusGameObjectContainer[] m_bonus_game_object = new BonusGameObjectContainer[1];

	public GameObject get_first_game_object()
	{
		if (m_bonus_game_object.Length > 0)
		{
			return m_bonus_game_object[0].m_game_object;
		}
		return null;
	}

	public GameObject get_game_object_by_index(int index)
	{
		if (m_bonus_game_object.Length > index)
		{
			return m_bonus_game_object[index].m_game_object;
		}
		return null;
	}

	public GameObject get_game_object_by_type(BonusGameObjectTypes bonus_game_object_type)
	{
		// The first entry with the requested type wins; its object may itself be null if
		// unassigned.
		foreach (BonusGameObjectContainer bonus_game_object in m_bonus_game_object)
		{
			if (bonus_game_object.m_type == bonus_game_object_type)
			{
				return bonus_game_object.m_game_object;
			}
		}
		return null;
	}

	public GameObject[] get_all_game_objects()
	{
		if (m_bonus_game_object.Length > 0)
		{
			// Copies the references into a new array of the same length, so changing that array
			// leaves the serialized list untouched; an empty list gives null, not an empty array.
			GameObject[] game_objects = new GameObject[m_bonus_game_object.Length];
			for (int i = 0; i < game_objects.Length; i++)
			{
				game_objects[i] = m_bonus_game_object[i].m_game_object;
			}
			return game_objects;
		}
		return null;
	}
}
