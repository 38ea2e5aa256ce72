/*
 * Keeps a board game's score, high score and score multiplier, and decides what item the spawner
 * places next. It also refills a limited pool of drops over time and pauses or hides the board
 * when menu panels change. init registers callbacks with the spawner, UI manager, board manager
 * and player, and post_init then finds the two miss prefabs among the bonus items. The caller runs
 * update each frame to count down timers and call spawn_random_item. Score and multiplier grow
 * through add_to_score and add_to_score_multiplier, shrink through reset_score and
 * reset_multiplier, and coroutines move the shown values toward the real ones. State is stored
 * through SaveSystem keys, and saving writes nothing until a load has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GamePaplinko : GameBase
{
	/// <summary>
	/// Signature of on_miss_collected_event. hit_high_score carries m_new_high_score_hit as it
	/// stood before the miss changed any counters.
	/// </summary>
	public delegate void OnMissCollectedDelegate(BonusItemMiss.MissType type, bool hit_high_score, float previous_score, float previous_multiplier);

	/// <summary>
	/// Copied into m_remaining_miss_cooldown whenever a miss is spawned, collected or destroyed.
	/// </summary>
	[SerializeField]
	private float m_miss_cooldown;

	/// <summary>
	/// Seconds between item spawn attempts. The countdown only runs while the spawner reports it
	/// can spawn anything.
	/// </summary>
	[SerializeField]
	private float m_time_between_item_spawns = 60f;

	/// <summary>
	/// Seconds between puzzle-piece rolls. Each roll succeeds with m_puzzle_spawn_chance out of
	/// 100.
	/// </summary>
	[SerializeField]
	private float m_time_between_puzzle_spawns = 300f;

	[SerializeField]
	private int m_puzzle_spawn_chance = 15;

	/// <summary>
	/// The three weights below are summed into one roll range in spawn_random_item. With 20, 20 and
	/// 60, rolls 0-59 give currency, 60-79 give a bonus and 80-99 give a prize.
	/// </summary>
	[SerializeField]
	private int m_prize_spawn_chance = 20;

	[SerializeField]
	private int m_bonus_spawn_chance = 20;

	[SerializeField]
	private int m_currency_spawn_chance = 60;

	/// <summary>
	/// check_for_balls_in_field lowers this each time the field empties. With 5, the help image is
	/// shown five times, and on the sixth empty field the callback unregisters itself.
	/// </summary>
	[SerializeField]
	private int m_times_to_show_help = 5;

	/// <summary>
	/// A non-forced puzzle piece only spawns once the spawner's total spawn count is strictly above
	/// this value.
	/// </summary>
	[SerializeField]
	private int m_spawns_before_puzzle_piece = 10;

	[SerializeField]
	private ZoomManagerPaplinko m_zoom_manager;

	[SerializeField]
	private GameObject m_special_spawn_effect;

	[SerializeField]
	private ItemBase[] m_initial_spawns;

	/// <summary>
	/// Index of the next entry in m_initial_spawns. It is saved so the opening sequence resumes
	/// after a reload instead of restarting.
	/// </summary>
	private int m_initial_items_spawned;

	[SerializeField]
	private ItemBase[] m_level_up_spawns;

	private float m_current_score_multiplier = 1f;

	/// <summary>
	/// Countdown to the next pool refill. Every consumable spawn resets it to the initial delay,
	/// and each refill adds the secondary delay to it.
	/// </summary>
	private float m_spawn_regen_time;

	private float m_current_score;

	private float m_high_score;

	/// <summary>
	/// Set when a new high score arrives and no popup has shown since the last collected miss.
	/// change_score clears it once the popup has been shown.
	/// </summary>
	private bool m_popup_high_score;

	private bool m_high_score_popped_up;

	private float m_high_multiplier = 1f;

	private float m_minimum_score;

	private float m_minimum_score_multiplier = 1f;

	private float m_bonus_score_multiplier = 1f;

	private float m_time_to_next_item_spawn;

	private float m_time_to_next_puzzle_spawn;

	/// <summary>
	/// Drops left in the refilling pool. It drops by one per consumable spawn and rises by one per
	/// refill, up to m_max_spawnable_consumables.
	/// </summary>
	private int m_current_spawnable_consumables;

	/// <summary>
	/// Misses believed to be on the board. It starts from the spawner's count in post_init, rises
	/// on spawn and falls on collect or destroy.
	/// </summary>
	private int m_current_miss_count;

	/// <summary>
	/// Fraction of the high score that the current score must exceed before a score miss can spawn.
	/// With a high score of 1000 and 0.75, the score must exceed 750.
	/// </summary>
	[SerializeField]
	private float m_miss_score_minimum_percent_high_score = 0.75f;

	[SerializeField]
	private int m_miss_multiplier_balls_dropped = 10;

	[SerializeField]
	private int m_miss_score_balls_dropped = 10;

	/// <summary>
	/// From this player level upward, a score miss and a multiplier miss may be on the board
	/// together.
	/// </summary>
	[SerializeField]
	private int m_simultaneous_misses_level = 25;

	private int m_balls_dropped_since_score_miss_spawn;

	private int m_balls_dropped_since_multiplier_miss_spawn;

	/// <summary>
	/// Gate counter that spawn_random_item raises by one before its checks, and misses may spawn
	/// only while it is above zero. After a miss it is set to -1, so the next call raises it to 0
	/// (blocked) and the call after that raises it to 1 (allowed). This leaves at least one other
	/// spawn between misses.
	/// </summary>
	private int m_can_spawn_miss = 1;

	/// <summary>
	/// Same gating as m_can_spawn_miss, but for items taken from m_next_item_to_spawn_list.
	/// </summary>
	private int m_can_spawn_next_item = 1;

	/// <summary>
	/// Filled in post_init from the bonus items. It stays null if no bonus item resets the score.
	/// </summary>
	private ItemBase m_miss_score_prefab;

	private ItemBase m_miss_multiplier_prefab;

	private int m_times_score_reset;

	private int m_times_mult_reset;

	/// <summary>
	/// Shown score that trails m_current_score. change_score moves it, and m_changing_score marks
	/// that the animating coroutine is running.
	/// </summary>
	private float m_display_score;

	private bool m_changing_score;

	private float m_display_multiplier;

	private bool m_changing_multiplier;

	private bool m_available_spawns_regen_paused;

	/// <summary>
	/// When false, consumable spawns leave the pool alone and can_spawn_consumable always returns
	/// true.
	/// </summary>
	private bool m_is_using_current_spawnable_consumables = true;

	/// <summary>
	/// Set by forced_spawned_puzzle_piece. It lets a puzzle piece skip the spawn-count threshold
	/// and blocks the initial spawn list until a forced piece actually spawns.
	/// </summary>
	private bool m_force_spawned_puzzle_piece;

	private bool m_force_spawned_prize_item;

	/// <summary>
	/// Replaced in init by the ABVariables drop-pool maximum.
	/// </summary>
	private int m_max_spawnable_consumables = 5;

	private float m_remaining_miss_cooldown;

	[SerializeField]
	private AchievementSystem.AchievementCallDescription m_high_score_achievements;

	[SerializeField]
	private AchievementSystem.AchievementCallDescription m_high_multiplier_achievements;

	[SerializeField]
	private AchievementSystem.AchievementCallDescription m_high_score_point_value_achievements;

	/// <summary>
	/// Shared target for the score coroutine. A later call can retarget an animation that is
	/// already running.
	/// </summary>
	private float m_score_target_val = -1f;

	/// <summary>
	/// Fraction of the remaining distance the shown score moves per step. With 0.05 and a gap of
	/// 1000, the first step is 50.
	/// </summary>
	[SerializeField]
	private float m_change_score_delta_value = 0.05f;

	private float m_multiplier_target_val = -1f;

	[SerializeField]
	private float m_change_multiplier_delta_value = 0.05f;

	[SerializeField]
	private int m_spawns_between_slimes = 8;

	/// <summary>
	/// Lowered by every non-miss spawn and reset to m_spawns_between_slimes after each miss spawn.
	/// It is saved and loaded with the rest of the state.
	/// </summary>
	private int m_spawns_until_next_slime;

	private bool m_slimes_disabled_DEBUG;

	[SerializeField]
	private GameObject m_corner_mesh;

	/// <summary>
	/// Static, so it is shared across instances and survives scene reloads. init clears it and
	/// set_game_started sets it.
	/// </summary>
	private static bool s_game_started;

	/// <summary>
	/// Guards save_instance_data so fields that were never loaded cannot overwrite stored values
	/// with their defaults.
	/// </summary>
	private bool m_has_loaded;

	/// <summary>
	/// Fraction of the score kept by reset_score. With 0.5, a score of 1000 becomes 500 before the
	/// minimum clamp.
	/// </summary>
	[SerializeField]
	private float m_score_to_keep_after_a_miss = 0.5f;

	/// <summary>
	/// Makes the new-high-multiplier event fire once per streak. reset_multiplier clears it.
	/// </summary>
	private bool m_new_high_multiplier_hit;

	/// <summary>
	/// Makes the new-high-score event and sound fire once per streak. reset_score clears it.
	/// </summary>
	private bool m_new_high_score_hit;

	/// <summary>
	/// Fraction of the multiplier kept by reset_multiplier. The result is then raised to
	/// m_minimum_score_multiplier if it falls below it.
	/// </summary>
	[SerializeField]
	private float m_multiplier_to_keep_after_a_miss;

	/// <summary>
	/// -1 until a level gain at level 5 or below sets it to a value from 3 to 7. It is saved and
	/// loaded.
	/// </summary>
	private int m_level_up_spawn_counter = -1;

	/// <summary>
	/// Scratch list rebuilt on each miss attempt so a miss type can be picked uniformly from those
	/// currently allowed.
	/// </summary>
	private List<ItemBase> m_spawnable_misses = new List<ItemBase>(2);

	/// <summary>
	/// First-in, first-out list of items that take priority over random spawns. It is saved entry
	/// by entry.
	/// </summary>
	private Queue<ItemBase.ItemDescription> m_next_item_to_spawn_list = new Queue<ItemBase.ItemDescription>(4);

	public event Action<float> on_high_score_gained_event;

	public event Action<float> on_score_gained_event;

	public event Action on_new_high_score_event;

	public event Action on_new_high_score_multiplier_event;

	public event Action<float> on_multiplier_changed_event;

	public event OnMissCollectedDelegate on_miss_collected_event;

	public event Action<BonusItemMiss.MissType> on_miss_destroyed_event;

	public event Action<BonusItemMiss.MissType> on_miss_spawned_event;

	public event Action<ItemBase> on_item_spawned_event;

	/// <summary>
	/// Returns null when the shared GameBase instance is not a GamePaplinko, because the as cast
	/// fails.
	/// </summary>
	public static GamePaplinko get_instance_paplinko()
	{
		return (GameBase.get_instance() as GamePaplinko);
	}

	public void init(int scene_number, SpawnerPaplinko spawner_paplinko, GameUIManagerPaplinko game_ui_manager, PaplinkoManager paplinko_mgr)
	{
		base.init(scene_number);
		// Clears the static started flag so each init begins a fresh session, whatever the
		// previous scene left behind.
		GamePaplinko.s_game_started = false;
		m_time_to_next_puzzle_spawn = m_time_between_puzzle_spawns;
		m_time_to_next_item_spawn = m_time_between_item_spawns;
		// The pool starts full at the ABVariables maximum.
		m_max_spawnable_consumables = ABVariables.DROP_POOL_MAX_SPAWNABLE.Value;
		m_current_spawnable_consumables = m_max_spawnable_consumables;
		if (spawner_paplinko != null)
		{
			// An empty bucket hit runs reset_score.
			spawner_paplinko.register_empty_bucket_hit_delegate(reset_score);
			spawner_paplinko.register_delegate_consumable_spawned(decrement_spawnable_consumable);
			if (m_zoom_manager)
			{
				CameraEffectManager cameraEffectManager = CameraEffectManager.get_instance();
				m_zoom_manager.init(spawner_paplinko, cameraEffectManager, paplinko_mgr);
			}
		}
		if (game_ui_manager != null)
		{
			// The prize, puzzle, shop, help and achievements panels pause and hide the board, and
			// returning to the main panel unpauses it.
			game_ui_manager.register_panel_change_delegate(pause_and_hide_game, GameUIManager.PanelChange.PANEL_PRIZE);
			game_ui_manager.register_panel_change_delegate(pause_and_hide_game, GameUIManager.PanelChange.PANEL_PUZZLE);
			game_ui_manager.register_panel_change_delegate(pause_and_hide_game, GameUIManager.PanelChange.PANEL_SHOP);
			game_ui_manager.register_panel_change_delegate(pause_and_hide_game, GameUIManager.PanelChange.PANEL_HELP);
			game_ui_manager.register_panel_change_delegate(pause_and_hide_game, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS);
			game_ui_manager.register_panel_change_delegate(unpause_game, GameUIManager.PanelChange.PANEL_MAIN);
			game_ui_manager.register_panel_change_delegate(authenticate_game_center, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS);
			game_ui_manager.register_get_current_available_spawns_delegate(get_spawnable_consumables);
			// The UI pulls these strings and values through the getters, so what it shows is the
			// trailing display values, not the raw scores.
			game_ui_manager.add_ui_text_mesh_from_enum(GameUIManager.TextMeshType.REGEN_TIMER, get_consumable_timer_int);
			game_ui_manager.add_ui_text_mesh_from_enum(GameUIManager.TextMeshType.CURRENT_SCORE_COUNT, get_current_display_score);
			game_ui_manager.add_ui_text_mesh_from_enum(GameUIManager.TextMeshType.HIGH_SCORE_COUNT, get_display_high_score);
			game_ui_manager.add_ui_text_mesh_from_enum(GameUIManager.TextMeshType.SCORE_MULTIPLIER, get_current_display_multiplier);
		}
		if (paplinko_mgr != null)
		{
			// Drops and shots both advance the balls-dropped counters that gate miss spawning.
			paplinko_mgr.on_ball_dropped_event += increment_slimes_ball_drop_count;
			paplinko_mgr.on_ball_shot_event += increment_slimes_ball_drop_count;
		}
		// Only on the first run does the field-empty check for the help image get registered.
		if (m_number_of_runs == 0)
		{
			spawner_paplinko.register_delegate_consumable_collected(check_for_balls_in_field);
		}
		// Achievement checks hang off the high-score events, so they run whenever add_to_score or
		// add_to_score_multiplier raises them.
		on_new_high_score_event += check_high_score_reached;
		on_new_high_score_multiplier_event += check_high_multiplier_reached;
		on_high_score_gained_event += check_high_score_point_value_reached;
		Player instance = Player.get_instance();
		if (instance != null)
		{
			instance.register_level_gain_handler(reset_level_up_spawn_counter);
		}
	}

	public override void post_init(SpawnerBase spawner_base)
	{
		base.post_init(spawner_base);
		// Scans every bonus item. A prefab that resets the score fills the score slot even if it
		// also resets the multiplier, and when several prefabs match, the last one wins.
		ItemBase[] item_base_array_of_type = spawner_base.get_item_base_array_of_type(ItemBase.ItemType.ITEM_BONUS);
		foreach (ItemBase itemBase in item_base_array_of_type)
		{
			if (itemBase)
			{
				BonusItemMiss component = itemBase.GetComponent<BonusItemMiss>();
				if (component)
				{
					if (component.DoesResetScore)
					{
						m_miss_score_prefab = itemBase;
					}
					else if (component.DoesResetMultiplier)
					{
						m_miss_multiplier_prefab = itemBase;
					}
				}
			}
		}
		// Counts misses already on the board, for example ones restored by a load.
		m_current_miss_count = spawner_base.get_item_count_by_bonus_type<BonusItemMiss>();
	}

	private void authenticate_game_center()
	{
	}

	public void update(Player player, GameUIManagerPaplinko game_ui_mgr, SpawnerPaplinko spawner_paplinko, PuzzleManager puzzle_manager)
	{
		base.update(player, game_ui_mgr);
		// The && chain means the puzzle timer only counts down while a puzzle manager exists and
		// has no chosen piece. If the timer runs out while another panel is open, it keeps going
		// negative, and the roll fires on the first frame the main panel is active.
		if (puzzle_manager && !puzzle_manager.has_puzzle_chosen_piece() && (m_time_to_next_puzzle_spawn -= Time.deltaTime) < 0f && game_ui_mgr.is_main_panel_current_and_active())
		{
			m_time_to_next_puzzle_spawn = m_time_between_puzzle_spawns;
			// Range(0, 100) gives 0-99, so a chance of 15 succeeds on 15 of the 100 values.
			int roll = UnityEngine.Random.Range(0, 100);
			if (roll < m_puzzle_spawn_chance)
			{
				puzzle_manager.calculate_current_puzzle_piece();
			}
		}
		if (spawner_paplinko != null)
		{
			// Spawn timing uses Time.deltaTime, while pool refill and miss cooldown use the game's
			// own delta time.
			if (spawner_paplinko.can_spawn_anything() && (m_time_to_next_item_spawn -= Time.deltaTime) < 0f)
			{
				m_time_to_next_item_spawn = m_time_between_item_spawns;
				ItemBase itemBase = spawn_random_item(spawner_paplinko, puzzle_manager);
				if (itemBase != null && this.on_item_spawned_event != null)
				{
					this.on_item_spawned_event(itemBase);
				}
			}
			// Refill only runs while unpaused and below the maximum. Adding the secondary delay,
			// rather than setting it, carries over any overshoot: at -0.2 with a delay of 10, the
			// next refill comes 9.8 later.
			if (!m_available_spawns_regen_paused && m_current_spawnable_consumables < get_max_spawnable_consumables() && (m_spawn_regen_time -= GameBase.get_in_game_delta_time()) < 0f)
			{
				m_current_spawnable_consumables++;
				m_spawn_regen_time += ABVariables.DROP_POOL_REGEN_RATE_SECONDARY_DELAY.Value;
			}
		}
		if (m_zoom_manager)
		{
			m_zoom_manager.update();
		}
		if (m_remaining_miss_cooldown > 0f)
		{
			m_remaining_miss_cooldown -= GameBase.get_in_game_delta_time();
		}
	}

	/// <summary>
	/// Levels up to 5 roll a new counter. The first level gain above 5 unregisters this handler, so
	/// no later level changes reach it.
	/// </summary>
	private void reset_level_up_spawn_counter(int current_level)
	{
		if (current_level <= 5)
		{
			m_level_up_spawn_counter = UnityEngine.Random.Range(3, 8);
			return;
		}
		Player instance = Player.get_instance();
		if (instance != null)
		{
			instance.unregister_level_gain_handler(reset_level_up_spawn_counter);
		}
	}

	/// <summary>
	/// Called as consumables are collected, and acts only when none are left on the field.
	/// </summary>
	private void check_for_balls_in_field()
	{
		SpawnerPaplinko spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
		if (spawner_paplinko && spawner_paplinko.get_current_consumables() == 0)
		{
			// The counter is lowered before the test, so the help shows while the lowered value is
			// still 0 or more.
			if ((m_times_to_show_help -= 1) >= 0)
			{
				PaplinkoManager paplinkoManager = PaplinkoManager.get_instance();
				if (paplinkoManager)
				{
					paplinkoManager.turn_on_spawn_help_image();
				}
			}
			else
			{
				spawner_paplinko.unregister_delegate_consumable_collected(check_for_balls_in_field);
			}
		}
	}

	private void hide_corner_mesh()
	{
		if (m_corner_mesh)
		{
			m_corner_mesh.GetComponent<Renderer>().enabled = false;
		}
	}

	private void unhide_corner_mesh()
	{
		if (m_corner_mesh)
		{
			m_corner_mesh.GetComponent<Renderer>().enabled = true;
		}
	}

	/// <summary>
	/// Pauses pool refill, spawning and object simulation together. Objects and the game UI are
	/// only hidden when hide_game_objs is set, but UI logic is always paused.
	/// </summary>
	protected override void pause_game_simulation(bool pause, bool hide_game_objs)
	{
		m_available_spawns_regen_paused = pause;
		SpawnerPaplinko spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
		if (spawner_paplinko)
		{
			spawner_paplinko.set_consumable_spawning_paused(pause);
			spawner_paplinko.pause_spawning(pause);
			spawner_paplinko.pause_game_object_simulation(pause);
			if (hide_game_objs)
			{
				spawner_paplinko.hide_game_objects(pause);
			}
		}
		GameUIManagerPaplinko gameUIManagerPaplinko = GameUIManagerPaplinko.get_instance_paplinko();
		if (gameUIManagerPaplinko)
		{
			if (hide_game_objs)
			{
				gameUIManagerPaplinko.pause_hide_game_ui_logic(pause);
			}
			gameUIManagerPaplinko.pause_game_ui_logic(pause);
		}
	}

	/// <summary>
	/// Tries sources in a fixed priority: the initial list, queued items, a puzzle piece, a miss,
	/// then a weighted random pick. The first that produces a spawn is returned. It can return
	/// null, for example when the currency table matches nothing or no collection manager exists.
	/// </summary>
	private ItemBase spawn_random_item(SpawnerPaplinko spawner_paplinko, PuzzleManager puzzle_manager)
	{
		// The opening sequence only runs while nothing is forced or queued, so forced and queued
		// items take over from it.
		if (m_initial_items_spawned < m_initial_spawns.Length && !m_force_spawned_puzzle_piece && !m_force_spawned_prize_item && m_next_item_to_spawn_list.Count <= 0)
		{
			ItemBase itemBase = m_initial_spawns[m_initial_items_spawned];
			ItemBase result = spawner_paplinko.spawn_item(itemBase.get_item_type(), itemBase.get_collection_identifier(), itemBase.get_item_identifier(), true, true, true);
			m_initial_items_spawned++;
			m_spawns_until_next_slime--;
			return result;
		}
		// Both gate counters only advance on calls that get past the initial-spawn phase.
		m_can_spawn_miss++;
		m_can_spawn_next_item++;
		if (m_can_spawn_next_item > 0 && m_next_item_to_spawn_list.Count > 0)
		{
			ItemBase.ItemDescription itemDescription = m_next_item_to_spawn_list.Dequeue();
			ItemPaplinko itemPaplinko = (ItemPaplinko)spawner_paplinko.spawn_item(itemDescription.item_type, itemDescription.collection_identifier, itemDescription.item_identifier, true, true, true);
			itemPaplinko.play_particle_effect_in_bucket(m_special_spawn_effect);
			// -1 means the next call raises the counter to 0, so another queued item must wait for
			// a later call.
			m_can_spawn_next_item = -1;
			m_spawns_until_next_slime--;
			m_force_spawned_prize_item = false;
			return itemPaplinko;
		}
		// A piece needs either more total spawns than the threshold or a forced request, no piece
		// already on the board, and a piece chosen by the puzzle manager. The forced flag only
		// clears when the spawned piece is non-null.
		if ((m_spawns_before_puzzle_piece < spawner_paplinko.get_total_number_of_spawns() || m_force_spawned_puzzle_piece) && !spawner_paplinko.is_puzzle_piece_spawned() && puzzle_manager.has_puzzle_chosen_piece())
		{
			ItemPaplinko puzzle_piece = puzzle_manager.spawn_puzzle_piece(spawner_paplinko) as ItemPaplinko;
			if (puzzle_piece != null && m_force_spawned_puzzle_piece)
			{
				puzzle_piece.play_particle_effect_in_bucket(m_special_spawn_effect);
				m_force_spawned_puzzle_piece = false;
				m_spawns_until_next_slime--;
			}
			return puzzle_piece;
		}
		if (can_spawn_misses())
		{
			m_spawnable_misses.Clear();
			// Each miss type is offered only if its own rules allow it. When both qualify, one is
			// chosen at random.
			if (can_spawn_multiplier_miss())
			{
				m_spawnable_misses.Add(m_miss_multiplier_prefab);
			}
			if (can_spawn_score_miss())
			{
				m_spawnable_misses.Add(m_miss_score_prefab);
			}
			if (m_spawnable_misses.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, m_spawnable_misses.Count);
				ItemBase miss_item = spawner_paplinko.spawn_from_prefab(m_spawnable_misses[index]);
				if (this.on_miss_spawned_event != null)
				{
					BonusItemMiss component = miss_item.GetComponent<BonusItemMiss>();
					if (component != null)
					{
						this.on_miss_spawned_event(component.Type);
					}
				}
				m_remaining_miss_cooldown = m_miss_cooldown;
				// A miss restarts the slime spacing, and the cooldown and gate keep another miss
				// from following straight away.
				m_spawns_until_next_slime = m_spawns_between_slimes;
				m_can_spawn_miss = -1;
				m_current_miss_count++;
				return miss_item;
			}
		}
		int total_chance = m_prize_spawn_chance + m_bonus_spawn_chance + m_currency_spawn_chance;
		int roll = UnityEngine.Random.Range(0, total_chance);
		if (roll < m_currency_spawn_chance)
		{
			if (m_currency_spawn_percentages.Length > 0)
			{
				// The currency table is read as rising thresholds, with the last entry as the roll
				// range. With [50, 80, 100], a roll of 65 first falls under 80 and picks index 1.
				roll = UnityEngine.Random.Range(0, m_currency_spawn_percentages[m_currency_spawn_percentages.Length - 1]);
				for (int i = 0; i < m_currency_spawn_percentages.Length; i++)
				{
					if (roll < m_currency_spawn_percentages[i])
					{
						ItemBase currency_item = spawner_paplinko.spawn_item(ItemBase.ItemType.ITEM_CURRENCY, m_currency_values[i], true, true, true);
						m_spawns_until_next_slime--;
						return currency_item;
					}
				}
			}
		}
		else
		{
			// Shifts the roll into the bonus-and-prize range. With the default weights it becomes
			// 0-39, where 0-19 is a bonus and 20-39 is a prize.
			roll -= m_currency_spawn_chance;
			if (roll < m_bonus_spawn_chance)
			{
				ItemBase bonus_item = spawner_paplinko.spawn_random_item_of_type_using_percent_chance(ItemBase.ItemType.ITEM_BONUS, true, true, true);
				m_spawns_until_next_slime--;
				return bonus_item;
			}
			CollectionSetManager collectionSetManager = CollectionSetManager.get_instance();
			if (collectionSetManager)
			{
				ItemBase prize_item = collectionSetManager.create_random_prize(true, false);
				m_spawns_until_next_slime--;
				return prize_item;
			}
		}
		return null;
	}

	/// <summary>
	/// In debug builds the toggle can switch misses off. Otherwise only the gate counter decides.
	/// </summary>
	private bool can_spawn_misses()
	{
		if (Debug.isDebugBuild && m_slimes_disabled_DEBUG)
		{
			return false;
		}
		if (m_can_spawn_miss > 0)
		{
			return true;
		}
		return false;
	}

	private bool can_spawn_multiplier_miss()
	{
		SpawnerPaplinko spawnerPaplinko = SpawnerPaplinko.get_instance_paplinko();
		// Needs a multiplier above 1, no multiplier miss already on the board, and enough balls
		// dropped since the last one. A score miss on the board blocks this unless the player has
		// reached the simultaneous-misses level.
		if (m_current_score_multiplier > 1f && !spawnerPaplinko.is_item_in_scene(m_miss_multiplier_prefab) && m_balls_dropped_since_multiplier_miss_spawn >= m_miss_multiplier_balls_dropped)
		{
			Player instance = Player.get_instance();
			if (!spawnerPaplinko.is_item_in_scene(m_miss_score_prefab) || (instance && instance.get_current_level() >= m_simultaneous_misses_level))
			{
				return true;
			}
		}
		return false;
	}

	private bool can_spawn_score_miss()
	{
		SpawnerPaplinko spawnerPaplinko = SpawnerPaplinko.get_instance_paplinko();
		// Mirrors the multiplier check, but also requires the current score to be above the set
		// fraction of the high score.
		if (!spawnerPaplinko.is_item_in_scene(m_miss_score_prefab) && m_balls_dropped_since_score_miss_spawn >= m_miss_score_balls_dropped)
		{
			Player instance = Player.get_instance();
			if (!spawnerPaplinko.is_item_in_scene(m_miss_multiplier_prefab) || (instance && instance.get_current_level() >= m_simultaneous_misses_level))
			{
				float minimum_score = m_high_score * m_miss_score_minimum_percent_high_score;
				if (m_current_score > minimum_score)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Both counters rise together, and each is cleared separately when a miss of its type is
	/// collected or destroyed.
	/// </summary>
	public void increment_slimes_ball_drop_count()
	{
		m_balls_dropped_since_score_miss_spawn++;
		m_balls_dropped_since_multiplier_miss_spawn++;
	}

	/// <summary>
	/// Returns false for null or ITEM_NONE. When allow_duplicates is false, it also returns false
	/// if Contains already finds the description in the queue.
	/// </summary>
	public bool add_item_to_next_item_queue(ItemBase.ItemDescription item_description, bool allow_duplicates)
	{
		if (item_description != null && item_description.item_type != ItemBase.ItemType.ITEM_NONE)
		{
			if (!allow_duplicates && m_next_item_to_spawn_list.Contains(item_description))
			{
				return false;
			}
			m_next_item_to_spawn_list.Enqueue(item_description);
			return true;
		}
		return false;
	}

	public void forced_spawned_puzzle_piece()
	{
		m_force_spawned_puzzle_piece = true;
	}

	public bool is_puzzle_piece_forced()
	{
		return m_force_spawned_puzzle_piece;
	}

	public void forced_spawned_prize_item()
	{
		m_force_spawned_prize_item = true;
	}

	public bool is_prize_item_forced()
	{
		return m_force_spawned_prize_item;
	}

	public bool is_item_in_queue(ItemBase.ItemDescription item_description)
	{
		return m_next_item_to_spawn_list.Contains(item_description);
	}

	public override void enable_game_input()
	{
		SpawnerPaplinko spawnerPaplinko = SpawnerPaplinko.get_instance_paplinko();
		if (spawnerPaplinko)
		{
			spawnerPaplinko.set_consumable_spawning_paused(false);
		}
	}

	public override void disable_game_input()
	{
		SpawnerPaplinko spawnerPaplinko = SpawnerPaplinko.get_instance_paplinko();
		if (spawnerPaplinko)
		{
			spawnerPaplinko.set_consumable_spawning_paused(true);
		}
	}

	/// <summary>
	/// Scores and flags are also written immediately by the score methods. This method adds the
	/// remaining state, and writes the queue as a count followed by one entry per index in dequeue
	/// order.
	/// </summary>
	public override void save_instance_data(int scene_number)
	{
		if (m_has_loaded)
		{
			base.save_instance_data(scene_number);
			SaveSystem.SetFloat("GP:score", m_current_score);
			SaveSystem.SetFloat("GP:hi_score", m_high_score);
			SaveSystem.SetFloat("GP:score_mult", m_current_score_multiplier);
			SaveSystem.SetFloat("GP:next_pzl", m_time_to_next_item_spawn);
			SaveSystem.SetInt("GP:scr_rst", m_times_score_reset);
			SaveSystem.SetInt("GP:mlt_rst", m_times_mult_reset);
			SaveSystem.SetFloat("GP:hi_mult", m_high_multiplier);
			SaveSystem.SetFloat("GP:remain_miss_cd", m_remaining_miss_cooldown);
			SaveSystem.SetInt("GP::spwns_untl_nxt_slme", m_spawns_until_next_slime);
			m_high_score_achievements.save_instance_data("GP:hs_rch");
			m_high_multiplier_achievements.save_instance_data("GP:hm_rch");
			SaveSystem.SetInt("GP:lvl_up_sp_count", m_level_up_spawn_counter);
			SaveSystem.SetInt("GP::total_initial_spawns", m_initial_items_spawned);
			SaveSystem.SetInt("GP::balls_since_score_miss", m_balls_dropped_since_score_miss_spawn);
			SaveSystem.SetInt("GP::balls_since_multiplier_miss", m_balls_dropped_since_multiplier_miss_spawn);
			SaveSystem.SetInt("GP:num_to_spawn", m_next_item_to_spawn_list.Count);
			ItemBase.ItemDescription[] queued_items = new ItemBase.ItemDescription[m_next_item_to_spawn_list.Count];
			m_next_item_to_spawn_list.CopyTo(queued_items, 0);
			for (int i = 0; i < queued_items.Length; i++)
			{
				queued_items[i].save_instance_data("GP:to_spawn_" + i);
			}
		}
	}

	public override void load_instance_data(int scene_number)
	{
		base.load_instance_data(scene_number);
		// Most reads fall back to the field's current value, so a missing key leaves the in-memory
		// state as it is.
		m_current_score = SaveSystem.GetFloat("GP:score", m_current_score);
		m_high_score = SaveSystem.GetFloat("GP:hi_score", m_high_score);
		m_current_score_multiplier = SaveSystem.GetFloat("GP:score_mult", m_current_score_multiplier);
		m_time_to_next_item_spawn = SaveSystem.GetFloat("GP:next_pzl", m_time_to_next_item_spawn);
		m_times_score_reset = SaveSystem.GetInt("GP:scr_rst", m_times_score_reset);
		m_times_mult_reset = SaveSystem.GetInt("GP:mlt_rst", m_times_mult_reset);
		m_high_multiplier = SaveSystem.GetFloat("GP:hi_mult", 1f);
		m_remaining_miss_cooldown = SaveSystem.GetFloat("GP:remain_miss_cd", 0f);
		m_high_score_achievements.load_instance_data("GP:hs_rch", 0);
		m_high_multiplier_achievements.load_instance_data("GP:hm_rch", 0);
		// Point-value achievements are seeded from the loaded high score, truncated to an integer.
		m_high_score_point_value_achievements.init((int)m_high_score);
		m_level_up_spawn_counter = SaveSystem.GetInt("GP:lvl_up_sp_count", -1);
		m_spawns_until_next_slime = SaveSystem.GetInt("GP::spwns_untl_nxt_slme", m_spawns_between_slimes);
		m_initial_items_spawned = SaveSystem.GetInt("GP::total_initial_spawns", m_initial_items_spawned);
		m_balls_dropped_since_score_miss_spawn = SaveSystem.GetInt("GP::balls_since_score_miss", 0);
		m_balls_dropped_since_multiplier_miss_spawn = SaveSystem.GetInt("GP::balls_since_multiplier_miss", 0);
		// Display values snap to the loaded values so no count-up animation plays after loading.
		m_display_score = m_current_score;
		m_display_multiplier = m_current_score_multiplier;
		// If the saved score is the high score, the streak already counts as a new high, so the
		// event and sound do not repeat.
		if (m_high_score > 0f && m_current_score == m_high_score)
		{
			m_new_high_score_hit = true;
		}
		if (m_high_multiplier > 1f && m_current_score_multiplier == m_high_multiplier)
		{
			m_new_high_multiplier_hit = true;
		}
		int queued_count = SaveSystem.GetInt("GP:num_to_spawn", 0);
		// The stored count is zeroed once read, so a second load without a save cannot enqueue the
		// same entries again. Loaded entries are appended behind anything already queued.
		SaveSystem.SetInt("GP:num_to_spawn", 0);
		for (int i = 0; i < queued_count; i++)
		{
			ItemBase.ItemDescription itemDescription = new ItemBase.ItemDescription();
			itemDescription.load_instance_data("GP:to_spawn_" + i);
			m_next_item_to_spawn_list.Enqueue(itemDescription);
		}
		m_has_loaded = true;
	}

	private void decrement_spawnable_consumable(PaplinkoBallBase paplinko_ball)
	{
		if (m_is_using_current_spawnable_consumables)
		{
			// Every spawn restarts the refill wait from the initial delay, so the pool only starts
			// refilling after a pause in spawning.
			m_spawn_regen_time = ABVariables.DROP_POOL_REGEN_RATE_INITIAL_DELAY.Value;
			m_current_spawnable_consumables--;
		}
	}

	public int get_max_spawnable_consumables()
	{
		return m_max_spawnable_consumables;
	}

	public bool can_spawn_consumable()
	{
		if (m_is_using_current_spawnable_consumables)
		{
			return m_current_spawnable_consumables > 0;
		}
		return true;
	}

	/// <summary>
	/// Capped by the player's own consumable count. With 5 in the pool and 2 owned, it returns 2.
	/// </summary>
	public int get_spawnable_consumables()
	{
		Player instance = Player.get_instance();
		if (instance)
		{
			return Mathf.Min(m_current_spawnable_consumables, instance.get_current_consumable_count());
		}
		return m_current_spawnable_consumables;
	}

	public void set_using_current_spawnable_consumables(bool use_consumables)
	{
		m_is_using_current_spawnable_consumables = use_consumables;
	}

	public float get_current_score()
	{
		return Mathf.Floor(m_current_score);
	}

	public float get_high_score()
	{
		return Mathf.Floor(m_high_score);
	}

	public string get_display_high_score()
	{
		string score = get_high_score().ToString("f0");
		return convert_score_to_display(score);
	}

	public float get_current_score_multiplier()
	{
		return m_current_score_multiplier;
	}

	public string get_current_display_score()
	{
		float display_score = Mathf.Floor(m_display_score);
		string score = display_score.ToString("f0");
		return convert_score_to_display(score);
	}

	public float get_current_display_multiplier()
	{
		return m_display_multiplier;
	}

	/// <summary>
	/// Numbers of 6 characters or fewer are returned unchanged.
	/// </summary>
	private string convert_score_to_display(string score)
	{
		if (score.Length > 6)
		{
			string suffix = string.Empty;
			int shortened_digits = 0;
			// Picks the largest multiple of three that is below the length. A 10-digit score takes
			// 9 and the suffix "B", so "1234567890" becomes "1.23B".
			if (score.Length > 33)
			{
				shortened_digits = 33;
				suffix = "D";
			}
			else if (score.Length > 30)
			{
				shortened_digits = 30;
				suffix = "N";
			}
			else if (score.Length > 27)
			{
				shortened_digits = 27;
				suffix = "O";
			}
			else if (score.Length > 24)
			{
				shortened_digits = 24;
				suffix = "S";
			}
			else if (score.Length > 21)
			{
				shortened_digits = 21;
				suffix = "s";
			}
			else if (score.Length > 18)
			{
				shortened_digits = 18;
				suffix = "Q";
			}
			else if (score.Length > 15)
			{
				shortened_digits = 15;
				suffix = "q";
			}
			else if (score.Length > 12)
			{
				shortened_digits = 12;
				suffix = "T";
			}
			else if (score.Length > 9)
			{
				shortened_digits = 9;
				suffix = "B";
			}
			else if (score.Length > 6)
			{
				shortened_digits = 6;
				suffix = "M";
			}
			// Splits the integer digits into a leading part and two decimals plus a suffix.
			// Example: "12345678" (8 digits, over 6) gives shortened_digits 6, leading "12", decimals "34",
			// result "12.34M".
			string leading = score.Remove(score.Length - shortened_digits);
			string decimals = score.Remove(score.Length - (shortened_digits - 2));
			decimals = decimals.Remove(0, score.Length - shortened_digits);
			score = leading + "." + decimals + suffix;
		}
		return score;
	}

	/// <summary>
	/// The value is saved at once, and the changed event receives the amount added, not the new
	/// total. The new-high event fires only on the first rise above the record since the last
	/// reset_multiplier.
	/// </summary>
	public void add_to_score_multiplier(float value_to_add, bool update_display)
	{
		m_current_score_multiplier += value_to_add;
		if (m_current_score_multiplier > m_high_multiplier)
		{
			m_high_multiplier = m_current_score_multiplier;
			if (!m_new_high_multiplier_hit)
			{
				m_new_high_multiplier_hit = true;
				if (this.on_new_high_score_multiplier_event != null)
				{
					this.on_new_high_score_multiplier_event();
				}
			}
		}
		SaveSystem.SetFloat("GP:score_mult", m_current_score_multiplier);
		if (this.on_multiplier_changed_event != null)
		{
			this.on_multiplier_changed_event(value_to_add);
		}
		if (update_display)
		{
			update_multiplier_display();
		}
	}

	/// <summary>
	/// Events fire in order: score gained, then new high score (once per streak, with its sound),
	/// then high score gained on every call that raises the record.
	/// </summary>
	public void add_to_score(int value_to_add, bool update_display)
	{
		m_current_score += value_to_add;
		SaveSystem.SetFloat("GP:score", m_current_score);
		if (this.on_score_gained_event != null)
		{
			this.on_score_gained_event(value_to_add);
		}
		if (m_current_score > m_high_score)
		{
			m_high_score = m_current_score;
			SaveSystem.SetFloat("GP:hi_score", m_high_score);
			// Only requests the popup. The actual popup waits until the display animation in
			// change_score finishes.
			if (!m_high_score_popped_up)
			{
				m_popup_high_score = true;
			}
			if (!m_new_high_score_hit)
			{
				m_new_high_score_hit = true;
				SoundManagerPaplinko.play_sound_static(SoundItemPaplinko.SoundEnum.SOUND_NEW_HIGH_SCORE);
				if (this.on_new_high_score_event != null)
				{
					this.on_new_high_score_event();
				}
			}
			if (this.on_high_score_gained_event != null)
			{
				this.on_high_score_gained_event(m_high_score);
			}
		}
		if (update_display)
		{
			update_score_display();
		}
	}

	public bool is_new_high_score()
	{
		return m_new_high_score_hit;
	}

	public void application_paused_or_quit()
	{
		if (m_new_high_multiplier_hit)
		{
			// The metric stores the multiplier times ten, truncated. For example, 2.35 is sent as
			// 23.
			Singleton<MetricsManager>.Instance.track_event(new MetricEventData("HighMultiplierAchieved", "Score", null, (int)(m_current_score_multiplier * 10f)), MetricsLevel.High);
		}
	}

	/// <summary>
	/// For example, 10 points with a multiplier of 2.5 and a bonus of 1 give 25.
	/// </summary>
	public float get_multiplied_score(int value)
	{
		return (float)value * m_current_score_multiplier * m_bonus_score_multiplier;
	}

	/// <summary>
	/// Reports and clears the new-high streak, then keeps a fraction of the score, raised to the
	/// minimum if needed. With 1000, a keep fraction of 0.5 and a minimum of 600, the result is
	/// 600. It does not start the display animation.
	/// </summary>
	public void reset_score()
	{
		if (m_new_high_score_hit)
		{
			Singleton<MetricsManager>.Instance.track_event(new MetricEventData("HighScoreAchieved", "Score", null, (int)m_current_score), MetricsLevel.High);
			m_new_high_score_hit = false;
		}
		m_times_score_reset++;
		m_current_score *= m_score_to_keep_after_a_miss;
		if (m_current_score < m_minimum_score)
		{
			m_current_score = m_minimum_score;
		}
		SaveSystem.SetFloat("GP:score", m_current_score);
	}

	public float get_score_to_keep_after_a_miss()
	{
		return m_score_to_keep_after_a_miss;
	}

	public void set_score_to_keep_after_a_miss(float score_to_keep)
	{
		m_score_to_keep_after_a_miss = score_to_keep;
	}

	public void set_minimum_score(float minimum_score)
	{
		m_minimum_score = minimum_score;
	}

	public float get_minimum_score()
	{
		return m_minimum_score;
	}

	public bool has_score_reset()
	{
		return m_times_score_reset > 0;
	}

	public bool has_multiplier_reset()
	{
		return m_times_mult_reset > 0;
	}

	public static bool has_game_started()
	{
		return GamePaplinko.s_game_started;
	}

	public static void set_game_started()
	{
		GamePaplinko.s_game_started = true;
	}

	public void reset_multiplier()
	{
		// With a keep fraction of 0, the multiplier falls straight to the minimum. The metric
		// below is taken after this reduction.
		m_current_score_multiplier *= m_multiplier_to_keep_after_a_miss;
		if (m_current_score_multiplier < m_minimum_score_multiplier)
		{
			m_current_score_multiplier = m_minimum_score_multiplier;
		}
		SaveSystem.SetFloat("GP:score_mult", m_current_score_multiplier);
		if (m_new_high_multiplier_hit)
		{
			Singleton<MetricsManager>.Instance.track_event(new MetricEventData("HighMultiplierAchieved", "Score", null, (int)(m_current_score_multiplier * 10f)), MetricsLevel.High);
			m_new_high_multiplier_hit = false;
		}
		m_times_mult_reset++;
	}

	public float get_multiplier_to_keep_after_a_miss()
	{
		return m_multiplier_to_keep_after_a_miss;
	}

	public void set_multiplier_to_keep_after_a_miss(float multiplier_to_keep)
	{
		m_multiplier_to_keep_after_a_miss = multiplier_to_keep;
	}

	public float get_minimum_score_multipler()
	{
		return m_minimum_score_multiplier;
	}

	public void set_minimum_score_multiplier(float minimum_multipler)
	{
		m_minimum_score_multiplier = minimum_multipler;
	}

	public void set_current_score_multiplier(float multiplier)
	{
		m_current_score_multiplier = multiplier;
	}

	public void set_bonus_score_multiplier(float multiplier)
	{
		m_bonus_score_multiplier = multiplier;
	}

	/// <summary>
	/// Unlike miss_destroyed, this also clears m_high_score_popped_up, so the next new high score
	/// can show its popup again.
	/// </summary>
	public void miss_collected(BonusItemMiss.MissType type, float previous_score, float previous_multiplier)
	{
		if (this.on_miss_collected_event != null)
		{
			this.on_miss_collected_event(type, m_new_high_score_hit, previous_score, previous_multiplier);
		}
		if (type == BonusItemMiss.MissType.RESET_SCORE)
		{
			m_balls_dropped_since_score_miss_spawn = 0;
		}
		else if (type == BonusItemMiss.MissType.RESET_MULTIPLIER)
		{
			m_balls_dropped_since_multiplier_miss_spawn = 0;
		}
		m_high_score_popped_up = false;
		m_can_spawn_miss = -1;
		m_current_miss_count--;
		m_remaining_miss_cooldown = m_miss_cooldown;
	}

	/// <summary>
	/// Updates the same counters, gate and cooldown as miss_collected but leaves the popup flag
	/// alone.
	/// </summary>
	public void miss_destroyed(BonusItemMiss.MissType type)
	{
		if (this.on_miss_destroyed_event != null)
		{
			this.on_miss_destroyed_event(type);
		}
		if (type == BonusItemMiss.MissType.RESET_SCORE)
		{
			m_balls_dropped_since_score_miss_spawn = 0;
		}
		else if (type == BonusItemMiss.MissType.RESET_MULTIPLIER)
		{
			m_balls_dropped_since_multiplier_miss_spawn = 0;
		}
		m_can_spawn_miss = -1;
		m_current_miss_count--;
		m_remaining_miss_cooldown = m_miss_cooldown;
	}

	private void check_high_score_reached()
	{
		AchievementSystem.check_achievement(1, m_high_score_achievements);
	}

	private void check_high_multiplier_reached()
	{
		AchievementSystem.check_achievement(1, m_high_multiplier_achievements);
	}

	private void check_high_score_point_value_reached(float high_score)
	{
		int high_score_points = (int)high_score;
		AchievementSystem.check_achievement(ref high_score_points, 0, m_high_score_point_value_achievements);
	}

	/// <summary>
	/// Starts a coroutine on every call. Only the first one animates, and later ones just move the
	/// shared target.
	/// </summary>
	public void update_score_display()
	{
		StartCoroutine(change_score(m_current_score));
	}

	/// <summary>
	/// Moves the shown score a fixed fraction of the remaining gap per physics step. For example,
	/// with 0.05 and a gap from 0 to 1000 the steps are 50, 47.5 and so on. It stops within 1.5 of
	/// the target or when floor or ceiling matches it, snaps to the target, and then shows any
	/// pending high-score popup.
	/// </summary>
	private IEnumerator change_score(float target_val)
	{
		m_score_target_val = target_val;
		if (!m_changing_score)
		{
			m_changing_score = true;
			while (true)
			{
				float difference = m_score_target_val - m_display_score;
				if (Mathf.Abs(difference) < 1.5f || (Mathf.Sign(difference) < 0f && Mathf.FloorToInt(m_display_score) == m_score_target_val) || (Mathf.Sign(difference) > 0f && Mathf.CeilToInt(m_display_score) == m_score_target_val))
				{
					break;
				}
				m_display_score += Mathf.Sign(difference) * Mathf.Min(m_change_score_delta_value * Mathf.Abs(difference), Mathf.Abs(difference));
				yield return new WaitForFixedUpdate();
			}
			if (m_popup_high_score)
			{
				GameUIManagerPaplinko.get_instance_paplinko().popup_event(PopUpManager.PopUpEvent.High_Score);
				m_high_score_popped_up = true;
				m_popup_high_score = false;
			}
			m_display_score = m_score_target_val;
			m_changing_score = false;
		}
	}

	public void update_multiplier_display()
	{
		StartCoroutine(change_multiplier(m_current_score_multiplier));
	}

	/// <summary>
	/// Same retargeting pattern as change_score, but it animates m_display_multiplier with its own
	/// flag and step fraction.
	/// </summary>
	private IEnumerator change_multiplier(float target_val)
	{
		m_multiplier_target_val = target_val;
		if (!m_changing_multiplier)
		{
			m_changing_multiplier = true;
			while (true)
			{
				float difference = m_multiplier_target_val - m_display_multiplier;
				float step = Mathf.Sign(difference) * Mathf.Min(m_change_multiplier_delta_value * Mathf.Abs(difference), Mathf.Abs(difference));
				// Unlike the score loop there is no distance threshold; the loop ends when floor
				// or ceil of the display value equals the target exactly, or when a step no longer
				// changes the display value, as happens near a fractional target such as 1.5.
				if (m_display_multiplier + step == m_display_multiplier || (Mathf.Sign(difference) < 0f && Mathf.FloorToInt(m_display_multiplier) == m_multiplier_target_val) || (Mathf.Sign(difference) > 0f && Mathf.CeilToInt(m_display_multiplier) == m_multiplier_target_val))
				{
					break;
				}
				m_display_multiplier += step;
				yield return new WaitForFixedUpdate();
			}
			m_display_multiplier = m_multiplier_target_val;
			m_changing_multiplier = false;
		}
	}

	public static void post_current_high_score()
	{
	}

	/// <summary>
	/// Only affects can_spawn_misses, and only in debug builds.
	/// </summary>
	public void DEBUG_TOGGLE_SLIME_SPAWNING()
	{
		m_slimes_disabled_DEBUG = !m_slimes_disabled_DEBUG;
	}
}
