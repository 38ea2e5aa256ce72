/*
 * Tracks progress for the board game's missions by hooking each mission type to the game, manager
 * or player event that reports it. init attaches a setup method to each mission type that has a
 * description. Each setup method either subscribes an update handler and adds its finish method to
 * m_skipped_mission_behavior_delegate, or calls skip_mission(true) when its event source is
 * absent. Update handlers report progress as an absolute value (set_update_mission) or as a delta
 * (increment_update_mission), call finish when that call returns true, and save the mission for
 * the current scene. Finish removes itself from the skip delegate and unsubscribes, so finishing
 * or skipping a mission ends its event handling.
 */
using UnityEngine;

public class MissionSystemPaplinko : MissionSystemBase
{
	public MissionSystemPaplinko()
	{
	}


	/// <summary>
	/// The as cast returns null when the base singleton is missing or is a different
	/// MissionSystemBase subclass, so callers must null-check.
	/// </summary>
	public static MissionSystemPaplinko get_instance_paplinko()
	{
		return get_instance() as MissionSystemPaplinko;
	}
	

	public override void init()
	{
		// The base setup runs before the table is read. Mission types with no description stay
		// unhooked and never subscribe to anything.
		base.init();

		if (m_mission_descriptions_sorted[(int)MissionTypes.Ball_Score] != null)
		{
			m_mission_descriptions_sorted[(int)MissionTypes.Ball_Score].set_up_mission_callbacks_delegate = init_ball_score_mission;
		}

		if (m_mission_descriptions_sorted[(int)MissionTypes.Ball_Hit] != null)
		{
			m_mission_descriptions_sorted[(int)MissionTypes.Ball_Hit].set_up_mission_callbacks_delegate = init_ball_hit_mission;
		}

		if (m_mission_descriptions_sorted[(int)MissionTypes.Coin] != null)
		{
			m_mission_descriptions_sorted[(int)MissionTypes.Coin].set_up_mission_callbacks_delegate = init_coin_mission;
		}

		if (m_mission_descriptions_sorted[(int)MissionTypes.Multiplier] != null)
		{
			m_mission_descriptions_sorted[(int)MissionTypes.Multiplier].set_up_mission_callbacks_delegate = init_multiplier_mission;
		}

		if (m_mission_descriptions_sorted[(int)MissionTypes.Peg] != null)
		{
			m_mission_descriptions_sorted[(int)MissionTypes.Peg].set_up_mission_callbacks_delegate = init_peg_mission;
		}

		if (m_mission_descriptions_sorted[(int)MissionTypes.Prize] != null)
		{
			m_mission_descriptions_sorted[(int)MissionTypes.Prize].set_up_mission_callbacks_delegate = init_prize_mission;
		}

		if (m_mission_descriptions_sorted[(int)MissionTypes.Point] != null)
		{
			m_mission_descriptions_sorted[(int)MissionTypes.Point].set_up_mission_callbacks_delegate = init_points_mission;
		}

		if (m_mission_descriptions_sorted[(int)MissionTypes.Score] != null)
		{
			m_mission_descriptions_sorted[(int)MissionTypes.Score].set_up_mission_callbacks_delegate = init_score_mission;
		}
	}
	
	/// <summary>
	/// Ball_Score sets progress to each event's value rather than adding it. With gains of 50 then
	/// 30, the value passed is 50 and then 30, while the Point mission on the same event passes 50
	/// and then 30 as deltas, for 80 in total.
	/// </summary>
	private void init_ball_score_mission()
	{
		GamePaplinko game = GamePaplinko.get_instance_paplinko();

		if (game != null)
		{
			game.on_score_gained_event += update_ball_score_mission;
			// Registering finish here means that skipping the mission also unsubscribes the
			// handler.
			m_skipped_mission_behavior_delegate += finish_ball_score_mission;
		}
		else
		{
			// Without a game instance no score events can arrive, so the mission is skipped rather
			// than left waiting.
			skip_mission(true);
		}
	}

	private void update_ball_score_mission(float new_value)
	{
		MissionDescription mission = m_mission_descriptions_sorted[(int)MissionTypes.Ball_Score];

		if (mission != null)
		{
			if (set_update_mission(mission, new_value))
			{
				finish_ball_score_mission();
			}

			// Progress is saved after every event, including the one that completes the mission,
			// so the final value persists after finish runs.
			mission.save_instance_data(GameBase.get_scene_number_static());
		}
	}

	private void finish_ball_score_mission()
	{
		// Removing a delegate that is not in the list is a no-op in C#, so finish can run from
		// both the completion path and the skip path.
		m_skipped_mission_behavior_delegate -= finish_ball_score_mission;

		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		
		if (game != null)
		{
			game.on_score_gained_event -= update_ball_score_mission;
		}
	}

	private void init_ball_hit_mission()
	{
		PaplinkoManager manager = PaplinkoManager.get_instance();

		if (manager != null)
		{
			manager.on_peggles_hit_with_one_ball_event += update_ball_hit_mission;
			m_skipped_mission_behavior_delegate += finish_ball_hit_mission;
		}
		else
		{
			skip_mission(true);
		}
	}
	
	/// <summary>
	/// The event's count for one ball replaces progress; it is not accumulated across balls.
	/// </summary>
	private void update_ball_hit_mission(int new_value)
	{
		MissionDescription mission = m_mission_descriptions_sorted[(int)MissionTypes.Ball_Hit];

		if (mission != null)
		{
			if (set_update_mission(mission, new_value))
			{
				finish_ball_hit_mission();
			}

			mission.save_instance_data(GameBase.get_scene_number_static());
		}
	}
	
	private void finish_ball_hit_mission()
	{
		m_skipped_mission_behavior_delegate -= finish_ball_hit_mission;
		
		PaplinkoManager manager = PaplinkoManager.get_instance();
		
		if (manager != null)
		{
			manager.on_peggles_hit_with_one_ball_event -= update_ball_hit_mission;
		}
	}

	private void init_coin_mission()
	{
		Player player = Player.get_instance();

		if (player != null)
		{
			player.register_bonus_currency_gained_callback(update_coin_mission);
			m_skipped_mission_behavior_delegate += finish_coin_mission;
		}
		else
		{
			skip_mission(true);
		}
	}
	
	/// <summary>
	/// Currency gains flagged as not counting are ignored entirely and are not saved.
	/// </summary>
	private void update_coin_mission(int amount_gained, bool counts_for_mission)
	{
		if (counts_for_mission)
		{
			if (increment_update_mission(m_mission_descriptions_sorted[(int)MissionTypes.Coin], amount_gained))
			{
				finish_coin_mission();
			}

			m_mission_descriptions_sorted[(int)MissionTypes.Coin].save_instance_data(GameBase.get_scene_number_static());
		}
	}
	
	private void finish_coin_mission()
	{
		m_skipped_mission_behavior_delegate -= finish_coin_mission;
		
		Player player = Player.get_instance();
		
		if (player != null)
		{
			player.unregister_bonus_currency_gained_callback(update_coin_mission);
		}
	}

	/// <summary>
	/// The mission is only tracked while the current multiplier is below the target; otherwise it
	/// is skipped. Target and progress are shifted down by one so that a base multiplier of 1
	/// counts as zero. For example, with a target of 5 and a multiplier of 2, progress becomes 1
	/// and the completion amount becomes 4, while the display still shows 5.
	/// </summary>
	private void init_multiplier_mission()
	{
		GamePaplinko game = GamePaplinko.get_instance_paplinko();

		if (game != null)
		{
			MissionDescription mission = m_mission_descriptions_sorted[(int)MissionTypes.Multiplier];

			if (game.get_current_score_multiplier() < mission.current_completion_amount)
			{
				game.on_multiplier_changed_event += update_multiplier_mission;
				game.on_miss_collected_event += update_multiplier_mission_with_miss;
				m_skipped_mission_behavior_delegate += finish_multiplier_mission;

				mission.current_amount = game.get_current_score_multiplier() - 1;
				mission.current_display_completion_amount = mission.current_completion_amount;
				mission.current_completion_amount--;
				// Listeners are notified because progress was seeded here rather than by an event.
				call_mission_updated_delegate();
			}
			else
			{
				skip_mission(true);
			}
		}
		else
		{
			skip_mission(true);
		}
	}
	
	/// <summary>
	/// The argument is ignored. Progress is re-read from the game's current multiplier minus one,
	/// so a multiplier of 5 reports 4, which meets the shifted target.
	/// </summary>
	private void update_multiplier_mission(float new_value)
	{
		MissionDescription mission = m_mission_descriptions_sorted[(int)MissionTypes.Multiplier];
		GamePaplinko game = GamePaplinko.get_instance_paplinko();

		if (game != null)
		{
			float multiplier = game.get_current_score_multiplier();
			
			if (set_update_mission(mission, multiplier - 1))
			{
				finish_multiplier_mission();
			}

			mission.save_instance_data(GameBase.get_scene_number_static());
		}
	}

	/// <summary>
	/// Only a multiplier-reset miss matters. The 0 passed on is ignored, and the handler re-reads
	/// the multiplier after the reset.
	/// </summary>
	private void update_multiplier_mission_with_miss(BonusItemMiss.MissType type, bool in_high_score_mode, float previous_score, float previous_multiplier)
	{
		if (type == BonusItemMiss.MissType.RESET_MULTIPLIER)
		{
			update_multiplier_mission(0);
		}
	}
	
	private void finish_multiplier_mission()
	{
		m_skipped_mission_behavior_delegate -= finish_multiplier_mission;
		
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		
		if (game != null)
		{
			game.on_multiplier_changed_event -= update_multiplier_mission;
			game.on_miss_collected_event -= update_multiplier_mission_with_miss;
		}
	}

	/// <summary>
	/// Each peg hit adds one to progress.
	/// </summary>
	private void init_peg_mission()
	{
		PeggleManager manager = PeggleManager.get_instance();

		if (manager != null)
		{
			manager.register_peggle_hit_delegate(update_peg_mission);
			m_skipped_mission_behavior_delegate += finish_peg_mission;
		}
		else
		{
			skip_mission(true);
		}
	}
	
	private void update_peg_mission()
	{
		if (increment_update_mission(m_mission_descriptions_sorted[(int)MissionTypes.Peg], 1))
		{
			finish_peg_mission();
		}

		if (m_mission_descriptions_sorted[(int)MissionTypes.Peg] != null)
		{	
			m_mission_descriptions_sorted[(int)MissionTypes.Peg].save_instance_data(GameBase.get_scene_number_static());
		}
	}
	
	private void finish_peg_mission()
	{
		m_skipped_mission_behavior_delegate -= finish_peg_mission;
		
		PeggleManager manager = PeggleManager.get_instance();
		
		if (manager != null)
		{
			manager.unregister_peggle_hit_delegate(update_peg_mission);
		}
	}

	/// <summary>
	/// Two sources count towards this mission: prize changes from the collection set manager and
	/// puzzle progress changes. Each adds one.
	/// </summary>
	private void init_prize_mission()
	{
		CollectionSetManager manager = CollectionSetManager.get_instance();

		if (manager)
		{
			manager.register_prize_changed_delegate(update_prize_mission);
			m_skipped_mission_behavior_delegate += finish_prize_mission;
		
			PuzzleManager puzzle_manager = PuzzleManager.get_instance();
			// The puzzle manager is optional. Without it only prize changes count, and the mission
			// is not skipped.
			if (puzzle_manager)
			{
				puzzle_manager.register_delegate_puzzle_progress_changed(update_prize_mission);
			}
		}
		else
		{
			skip_mission(true);
		}
	}
	
	private void update_prize_mission()
	{
		if (increment_update_mission(m_mission_descriptions_sorted[(int)MissionTypes.Prize], 1))
		{
			finish_prize_mission();
		}

		if (m_mission_descriptions_sorted[(int)MissionTypes.Prize] != null)
		{
			m_mission_descriptions_sorted[(int)MissionTypes.Prize].save_instance_data(GameBase.get_scene_number_static());
		}
	}
	
	private void finish_prize_mission()
	{
		m_skipped_mission_behavior_delegate -= finish_prize_mission;
		
		CollectionSetManager manager = CollectionSetManager.get_instance();
		
		if (manager)
		{
			manager.unregister_prize_changed_delegate(update_prize_mission);
		}

		// The puzzle subscription is removed whether or not the collection set manager still
		// exists.
		PuzzleManager puzzle_manager = PuzzleManager.get_instance();
		
		if (puzzle_manager)
		{
			puzzle_manager.unregister_delegate_puzzle_progress_changed(update_prize_mission);
		}
	}

	private void init_points_mission()
	{
		GamePaplinko game = GamePaplinko.get_instance_paplinko();

		if (game != null)
		{
			game.on_score_gained_event += update_points_mission;
			m_skipped_mission_behavior_delegate += finish_points_mission;
		}
		else
		{
			skip_mission(true);
		}
	}
	
	/// <summary>
	/// Each score gain is added to progress, so gains of 50 and 30 reach 80.
	/// </summary>
	private void update_points_mission(float value_added)
	{
		if (increment_update_mission(m_mission_descriptions_sorted[(int)MissionTypes.Point], value_added))
		{
			finish_points_mission();
		}

		if (m_mission_descriptions_sorted[(int)MissionTypes.Point] != null)
		{
			m_mission_descriptions_sorted[(int)MissionTypes.Point].save_instance_data(GameBase.get_scene_number_static());
		}
	}
	
	private void finish_points_mission()
	{
		m_skipped_mission_behavior_delegate -= finish_points_mission;
		
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		
		if (game != null)
		{
			game.on_score_gained_event -= update_points_mission;
		}
	}

	/// <summary>
	/// The mission is skipped if the score already meets the target. Otherwise progress is seeded
	/// with the current total score, and listeners are notified.
	/// </summary>
	private void init_score_mission()
	{
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		
		if (game != null)
		{
			MissionDescription mission = m_mission_descriptions_sorted[(int)MissionTypes.Score];
			
			if (game.get_current_score() < mission.current_completion_amount)
			{
				game.on_score_gained_event += update_score_mission;
				game.on_miss_collected_event += update_score_mission_with_miss;
				m_skipped_mission_behavior_delegate += finish_score_mission;


				mission.current_amount = game.get_current_score();
				call_mission_updated_delegate();
			}
			else
			{
				skip_mission(true);
			}
		}
		else
		{
			skip_mission(true);
		}
	}
	
	/// <summary>
	/// The added amount is ignored, and progress is set to the game's total score. For example, a
	/// total of 1200 against a target of 1000 is passed as 1200.
	/// </summary>
	private void update_score_mission(float score_added)
	{
		MissionDescription mission = m_mission_descriptions_sorted[(int)MissionTypes.Score];
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		
		if (game != null)
		{
			float new_score = game.get_current_score();

			if (mission != null)
			{	
				if (set_update_mission(mission, new_score))
				{
					finish_score_mission();
				}
				
				mission.save_instance_data(GameBase.get_scene_number_static());
			}
		}
	}

	/// <summary>
	/// Only a score-reset miss matters. Re-reading the score keeps progress in step with the score
	/// after the reset.
	/// </summary>
	private void update_score_mission_with_miss(BonusItemMiss.MissType type, bool in_high_score_mode, float previous_score, float previous_multiplier)
	{
		if (type == BonusItemMiss.MissType.RESET_SCORE)
		{
			update_score_mission(0);
		}
	}
	
	private void finish_score_mission()
	{
		m_skipped_mission_behavior_delegate -= finish_score_mission;
		
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		
		if (game != null)
		{
			game.on_score_gained_event -= update_score_mission;
			game.on_miss_collected_event -= update_score_mission_with_miss;
		}
	}
}
