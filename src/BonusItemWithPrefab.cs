/*
 * Bonus holding typed prefabs and creating fresh instances on request: the first, one by index,
 * the first of a type, all of them or all of a type. Entries with no prefab assigned are skipped,
 * and single-object requests that find nothing return null.
 */
using UnityEngine;

public class BonusItemWithPrefab : BonusItem 
{
	public enum BonusPrefabTypes
	{
		BP_BOMB = 0,
		BP_MULTICLAW,

		BP_SIZE
	}

	[System.Serializable]
	private class BonusPrefabContainer
	{
		public BonusPrefabTypes m_type;
		public GameObject m_prefab;
	}

	[SerializeField] private BonusPrefabContainer[] m_bonus_prefabs = new BonusPrefabContainer[1];

	public GameObject instantiate_first_object()
	{
		if (m_bonus_prefabs.Length > 0 && m_bonus_prefabs[0].m_prefab)
		{
			return Instantiate(m_bonus_prefabs[0].m_prefab) as GameObject;
		}
		return null;
	}

	public GameObject instantiate_object(int index)
	{
		if (m_bonus_prefabs.Length > index && m_bonus_prefabs[index].m_prefab)
		{
			return Instantiate(m_bonus_prefabs[index].m_prefab) as GameObject;
		}
		return null;
	}

	public GameObject instantiate_object(BonusPrefabTypes bonus_prefab_type)
	{
		foreach(BonusPrefabContainer container in m_bonus_prefabs)
		{
			if (container.m_type == bonus_prefab_type && container.m_prefab)
			{
				return Instantiate(container.m_prefab) as GameObject;
			}
		}
		return null;
	}

	public GameObject[] instantiate_all_objects()
	{
		if (m_bonus_prefabs.Length > 0)
		{
			// The result keeps one slot per entry, so a slot stays null where its prefab is
			// unassigned.
			GameObject[] created_game_objects = new GameObject[m_bonus_prefabs.Length];
			for (int i = 0; i < m_bonus_prefabs.Length; i++)
			{
				if (m_bonus_prefabs[i].m_prefab)
				{
					created_game_objects[i] = Instantiate(m_bonus_prefabs[i].m_prefab) as GameObject;
				}
			}
			return created_game_objects;
		}
		return null;
	}

	public GameObject[] instantiate_all_objects_with_type(BonusPrefabTypes bonus_prefab_type)
	{
		if (m_bonus_prefabs.Length > 0)
		{
			// The first pass counts matching entries that have a prefab so the result array is
			// exactly that size; the second pass instantiates them in order.
			int array_size = 0;
			for (int i = 0; i < m_bonus_prefabs.Length; i++)
			{
				if (m_bonus_prefabs[i].m_type == bonus_prefab_type)
				{
					if (m_bonus_prefabs[i].m_prefab)
					{
						array_size++;
					}
				}
			}

			GameObject[] created_game_objects = new GameObject[array_size];
			// j stops the loop once every counted slot is filled. With no matches the result is an
			// empty array, not null.
			for (int i = 0, j = 0; i < m_bonus_prefabs.Length && j < array_size; i++)
			{
				if (m_bonus_prefabs[i].m_type == bonus_prefab_type)
				{
					if (m_bonus_prefabs[i].m_prefab)
					{
						created_game_objects[j++] = Instantiate(m_bonus_prefabs[i].m_prefab) as GameObject;
					}
				}
			}
			return created_game_objects;
		}
		return null;
	}
}
