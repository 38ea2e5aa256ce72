/*
 * A cooldown bonus that queues a prize, or forces a puzzle piece, as the next spawned item.
 * can_activate_bonus combines the base cooldown check with item-specific conditions, and
 * activate_bonus_logic runs the base logic before queuing.
 */
using UnityEngine;

public class BonusItemSpawnItemNext : BonusItemWithCooldown 
{
	[SerializeField] protected bool m_block_type = false;
	private ItemBase.ItemDescription m_block_description;
	
	[SerializeField] protected ItemBase.ItemType m_item_type_to_spawn = ItemBase.ItemType.ITEM_PRIZE;

	public override void init(BonusManagerBase bonus_mgr)
	{
		base.init(bonus_mgr);

		// A block description is built only for block types; the queue check in can_activate_bonus
		// compares against it.
		if (m_block_type == true)
		{
			m_block_description = new ItemBase.ItemDescription();
			m_block_description.item_type = m_item_type_to_spawn;
			m_block_description.block_type = true;
		}
	}

	public override bool can_activate_bonus()
	{
		SpawnerPaplinko spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();

		// Puzzle pieces need the puzzle manager, game and spawner to exist. They are refused while
		// a piece is already spawned or one is already forced.
		if (m_item_type_to_spawn == ItemBase.ItemType.ITEM_PUZZLE)
		{
			PuzzleManager puzzle_manager = PuzzleManager.get_instance();
			if (puzzle_manager && game_paplinko && spawner_paplinko)
			{
				return (spawner_paplinko.is_puzzle_piece_spawned() == false && base.can_activate_bonus() == true && game_paplinko.is_puzzle_piece_forced() == false);
			}
			else
			{
				return false;
			}
		}
		else if (m_block_type == true && game_paplinko)
		{
			// For block types, activation is refused while a matching item is already queued or a
			// prize is already forced.
			return (base.can_activate_bonus() == true && game_paplinko.is_item_in_queue(m_block_description) == false && game_paplinko.is_prize_item_forced() == false);
		}
		else
		{
			return base.can_activate_bonus();
		}
	}

	protected override void activate_bonus_logic()
    {
		base.activate_bonus_logic();

		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko != null)
		{
			if (m_item_type_to_spawn == ItemBase.ItemType.ITEM_PRIZE)
			{
				CollectionSetManager collection = CollectionSetManager.get_instance();
				// The prize is marked as forced only when the queue accepts it.
				if (collection && game_paplinko.add_item_to_next_item_queue(collection.choose_random_prize(), true))
				{
					game_paplinko.forced_spawned_prize_item();
				}
			}
			else if (m_item_type_to_spawn == ItemBase.ItemType.ITEM_PUZZLE)
			{
				PuzzleManager puzzle_manager = PuzzleManager.get_instance();
				if (puzzle_manager)
				{
					// The current puzzle piece is worked out before the game is told that a piece
					// is forced.
					puzzle_manager.calculate_current_puzzle_piece();
					game_paplinko.forced_spawned_puzzle_piece();
				}
			}
		}
	}
}
