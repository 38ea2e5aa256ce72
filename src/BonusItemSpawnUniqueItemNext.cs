/*
 * A cooldown bonus that queues one specific item next, described by a prefab's type, collection
 * and item identifiers gathered during init. It may activate only when the spawner reports no such
 * item in the scene, the game has none queued and the base cooldown check passes.
 */
using UnityEngine;

public class BonusItemSpawnUniqueItemNext : BonusItemWithCooldown 
{
	[SerializeField] protected ItemBase m_unique_item_prefab;
	protected ItemBase.ItemDescription m_unique_item_description;

	public override void init(BonusManagerBase bonus_mgr)
	{
		base.init(bonus_mgr);
		
		if (m_unique_item_prefab)
		{
			m_unique_item_description = new ItemBase.ItemDescription();
			m_unique_item_description.item_type = m_unique_item_prefab.get_item_type();
			m_unique_item_description.collection_identifier = m_unique_item_prefab.get_collection_identifier();
			m_unique_item_description.item_identifier = m_unique_item_prefab.get_item_identifier();
		}
	}

	public override bool can_activate_bonus()
	{
		SpawnerPaplinko spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
		if (spawner_paplinko && spawner_paplinko.is_item_in_scene(m_unique_item_prefab) == false)
		{
			GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
			if (game_paplinko)
			{
				return (game_paplinko.is_item_in_queue(m_unique_item_description) == false && base.can_activate_bonus() == true);
			}
		}
		return false;
	}

	protected override void activate_bonus_logic()
    {
		base.activate_bonus_logic();

		// The description is null when no prefab is assigned, and then activation queues nothing.
		if (m_unique_item_description != null)
		{
			GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
			if (game_paplinko)
			{
				game_paplinko.add_item_to_next_item_queue(m_unique_item_description, false);
			}
		}
	}
}
