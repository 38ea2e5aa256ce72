/*
 * Collects gameplay, dialog and UI events from the player, board, puzzle, mission and popup
 * classes and turns them into analytics events. Every event passes through track_event, which
 * first pushes the current player level, balances, score and multiplier to Metrics as global event
 * data. Ten running counters are kept in three ProgressionStats sets. The lifetime and
 * current-level sets are read from SaveSystem by init and written back by save_data, while the
 * session set lives only in memory. init must run before save_data writes anything, and
 * set_handlers attaches the per-game objects once they exist; pause and quit report level and
 * session totals and then clear the session set, and a level change reports lifetime and level
 * totals and then clears the level set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// A helper class for tracking events that need to be enhanced with game-specific metrics.
/// This also handles saving/loading and tracking of the additional data.
/// </summary>
public class MetricsManager : Singleton<MetricsManager>
{
	/// <summary>
	/// Category strings passed to MetricEventData; the public ones can be used by other classes,
	/// the private ones only here. Some also serve as plain values: CATEGORY_COINS and
	/// CATEGORY_BALLS are sent as daily-bonus Type values, and CATEGORY_ACHIEVEMENTS and
	/// CATEGORY_MISSION are compared against button object names in button_pressed, so changing
	/// their text changes those matches too.
	/// </summary>
	public const string CATEGORY_PAPLINKO_BUCKS = "PaplinkoBucks";
	public const string CATEGORY_BALLS = "Balls";
	public const string CATEGORY_COINS = "Coins";
	public const string CATEGORY_POWER = "Power";
	public const string CATEGORY_SCORE = "Score";
	public const string CATEGORY_RESOURCES = "Resources";
	public const string CATEGORY_COLLECTION = "Collection";
	public const string CATEGORY_ITEMS = "Items";
	public const string CATEGORY_UI = "UI";
	private const string CATEGORY_DIALOGS = "Dialogs";
	private const string CATEGORY_ACHIEVEMENTS = "Achievements";
	private const string CATEGORY_PROGRESSION = "Progression";
	private const string CATEGORY_MISSION = "Mission";
	private const string CATEGORY_ENEMIES = "Enemies";
	private const string CATEGORY_SLIME = "Slime";

	/// <summary>
	/// Parameter keys for the string dictionaries sent with events; the player-level, balance,
	/// score and multiplier keys below are only used as global event data in
	/// refresh_global_game_data.
	/// </summary>
	public const string PARAM_NAME = "Name";
	public const string PARAM_TYPE = "Type";
	public const string PARAM_SOURCE = "Source";
	public const string PARAM_COLLECTION_NAME = "CollectionName";
	public const string PARAM_COLLECTION_TYPE = "CollectionType";
	public const string PARAM_BUTTON_NAME = "ButtonName";
	public const string PARAM_LOCATION = "Location";
	private const string PARAM_TIMES_COLLECTED = "TimesCollected";
	private const string PARAM_PLAYER_LEVEL = "PlayerLevel";
	private const string PARAM_COIN_BALANCE = "CoinBalance";
	private const string PARAM_BALL_BALANCE = "BallBalance";
	private const string PARAM_BUCKS_BALANCE = "BucksBalance";
	private const string PARAM_CURRENT_SCORE = "CurrentScore";
	private const string PARAM_CURRENT_MULTIPLIER = "CurrentMultiplier";
	private const string PARAM_ADDITIONAL_DATA = "AdditionalData";

	/// <summary>
	/// Keys inside the JSON AdditionalData strings of the LevelProgress and SessionEnd events; each
	/// maps to one ProgressionStats field.
	/// </summary>
	private const string BALLS_EARNED_KEY = "BallsEarned";
	private const string BALLS_DROPPED_KEY = "BallsDropped";
	private const string COINS_EARNED_KEY = "CoinsEarned";
	private const string COINS_SPENT_KEY = "CoinsSpent";
	private const string BUCKS_EARNED_KEY = "BucksEarned";
	private const string BUCKS_SPENT_KEY = "BucksSpent";
	private const string XP_EARNED_KEY = "XPEarned";
	private const string PRIZES_COLLECTED_KEY = "PrizesCollected";
	private const string PUZZLE_PIECES_COLLECTED_KEY = "PuzzlePiecesCollected";
	private const string PUZZLES_COMPLETED_KEY = "PuzzlesCompleted";

	// These are small and are used to remember progress on app quit
	private const string LIFETIME_BALLS_EARNED_SAVE_KEY = "Metrics.LifetimeBallsEarned";
	private const string LIFETIME_BALLS_DROPPED_SAVE_KEY = "Metrics.LifetimeBallsSpent";
	private const string LIFETIME_COINS_EARNED_SAVE_KEY = "Metrics.LifetimeCoinsEarned";
	private const string LIFETIME_COINS_SPENT_SAVE_KEY = "Metrics.LifetimeCoinsSpent";
	private const string LIFETIME_BUCKS_EARNED_SAVE_KEY = "Metrics.LifetimeBucksEarned";
	private const string LIFETIME_BUCKS_SPENT_SAVE_KEY = "Metrics.LifetimeBucksSpent";
	private const string LIFETIME_XP_EARNED_SAVE_KEY = "Metrics.LifetimeXPEarned";
	private const string LIFETIME_PRIZES_COLLECTED_SAVE_KEY = "Metrics.LifetimePrizesCollected";
	private const string LIFETIME_PUZZLE_PIECES_COLLECTED_SAVE_KEY = "Metrics.LifetimePuzzlePiecesCollected";
	private const string LIFETIME_PUZZLES_COMPLETED_SAVE_KEY = "Metrics.LifetimePuzzlesCompleted";
	/// <summary>
	/// Current-level keys hold m_level_stats, which on_level_changed_listener replaces with zeros,
	/// so they reset at each level-up once save_data runs again; the lifetime keys above are never
	/// reset by this class. Changing any key string makes load_data find nothing stored for
	/// existing saves and start that counter at 0.
	/// </summary>
	private const string CURRENT_LEVEL_BALLS_EARNED_SAVE_KEY = "Metrics.CurrentLevelBallsEarned";
	private const string CURRENT_LEVEL_BALLS_DROPPED_SAVE_KEY = "Metrics.CurrentLevelBallsSpent";
	private const string CURRENT_LEVEL_COINS_EARNED_SAVE_KEY = "Metrics.CurrentLevelCoinsEarned";
	private const string CURRENT_LEVEL_COINS_SPENT_SAVE_KEY = "Metrics.CurrentLevelCoinsSpent";
	private const string CURRENT_LEVEL_BUCKS_EARNED_SAVE_KEY = "Metrics.CurrentLevelBucksEarned";
	private const string CURRENT_LEVEL_BUCKS_SPENT_SAVE_KEY = "Metrics.CurrentLevelBucksSpent";
	private const string CURRENT_LEVEL_XP_EARNED_SAVE_KEY = "Metrics.CurrentLevelXPEarned";
	private const string CURRENT_LEVEL_PRIZES_COLLECTED_SAVE_KEY = "Metrics.CurrentLevelPrizesCollected";
	private const string CURRENT_LEVEL_PUZZLE_PIECES_COLLECTED_SAVE_KEY = "Metrics.CurrentLevelPuzzlePiecesCollected";
	private const string CURRENT_LEVEL_PUZZLES_COMPLETED_SAVE_KEY = "Metrics.CurrentLevelPuzzlesCompleted";

	/// <summary>
	/// Ten long counters shared by the lifetime, current-level and session sets. build_stats_log
	/// finds the fields by reflection, but load_data, save_data and the three event dictionaries
	/// name each field by hand, so a new field must be added to each of those as well.
	/// </summary>
	private class ProgressionStats
	{
		public long BallsEarned;
		public long BallsDropped;
		public long CoinsEarned;
		public long CoinsSpent;
		public long PaplinkoBucksEarned;
		public long PaplinkoBucksSpent;
		public long XPEarned;
		public long PrizesCollected;
		public long PuzzlePiecesCollected;
		public long PuzzlesCompleted;
	}

	/// <summary>
	/// Totals across all play, loaded from and saved to the LIFETIME_ keys; the listeners only add
	/// to them and nothing here replaces them.
	/// </summary>
	private ProgressionStats m_lifetime_stats = new ProgressionStats();

	/// <summary>
	/// Totals since the last level-up; stored under the CURRENT_LEVEL_ keys so a level spanning
	/// several app runs keeps counting, and replaced by a fresh instance right after the LevelUp
	/// event.
	/// </summary>
	private ProgressionStats m_level_stats = new ProgressionStats();

	/// <summary>
	/// Totals since the last pause or quit; never stored, so each app run starts at zero, and
	/// replaced after each SessionEnd event.
	/// </summary>
	private ProgressionStats m_session_stats = new ProgressionStats();

	/// <summary>
	/// Last values sent as global event data. They start null, so the first
	/// refresh_global_game_data call sends every one; after that a value is resent only when it
	/// changes.
	/// </summary>
	private int? m_player_level;
	private int? m_coin_balance;
	private int? m_ball_balance;
	private int? m_paplinko_bucks;
	private float? m_current_score;
	private float? m_current_multiplier;

	/// <summary>
	/// Set by set_handlers before it subscribes to game_paplinko's events, so
	/// on_slime_collected_listener can read the score and multiplier as they stand after a
	/// collection.
	/// </summary>
	private GamePaplinko m_game_paplinko;

	/// <summary>
	/// Set at the end of init; it keeps init from running twice and keeps save_data from writing
	/// before load_data has filled the counters.
	/// </summary>
	private bool m_is_initialized;

	public MetricsManager() { }

	/// <summary>
	/// Loads the saved stats and registers the global event listeners. Only runs once.
	/// </summary>
	public void init()
	{
		// A second run would reload and overwrite counts gathered since, and would add every
		// listener again so each event got counted twice.
		if (m_is_initialized)
		{
			return;
		}

		// Loading before any listener is attached means no event can add to a counter that
		// load_data would then overwrite.
		load_data();

		InternalBanner.OnTouchedBannerEvent += on_touched_banner_listener;
		UIButton.register_button_pressed_delegate(button_pressed);

		AchievementSystem.on_achievement_unlocked_event += on_achievement_unlocked_listener;
		Puzzle.on_puzzle_piece_collected_event += on_puzzle_piece_collected_listener;

		SessionManager.OnApplicationPauseEvent += on_application_pause_listener;
		SessionManager.OnApplicationQuitEvent += on_application_quit_listener;

		DailyBonusManager.on_daily_reward_dialog_displayed_event += on_daily_reward_dialog_displayed_listener;
		DailyBonusManager.on_daily_reward_dialog_dismissed_event += on_daily_reward_dialog_dismissed_listener;
		DailyBonusManager.on_daily_reward_watch_video_pressed_event += on_daily_reward_watch_video_pressed_listener;
		DailyBonusManager.on_daily_reward_double_reward_granted_event += on_daily_reward_double_reward_granted_listener;

		MysteryRewardPopup.on_mystery_reward_dialog_displayed_event += on_mystery_reward_dialog_displayed_listener;
		MysteryRewardPopup.on_mystery_reward_dialog_dismissed_event += on_mystery_reward_dialog_dismissed_listener;
		MysteryRewardPopup.on_mystery_reward_watch_video_pressed_event += on_mystery_reward_watch_video_pressed_listener;
		MysteryRewardPopup.on_mystery_reward_double_reward_granted_event += on_mystery_reward_double_reward_granted_listener;

		ItemPaplinko.on_item_collected_event += on_item_collected_listener;

		m_is_initialized = true;
	}

	/// <summary>
	/// Attaches listeners to the per-game objects and stores game_paplinko. Unlike init it has no
	/// guard, so each call adds further subscriptions; calling it twice with the same objects would
	/// count and report each event twice. It ends with a refresh so the global data reflects the
	/// new objects at once.
	/// </summary>
	public void set_handlers(Player player,
	                         GamePaplinko game_paplinko,
	                         PaplinkoManager paplinko_manager,
	                         SpawnerPaplinko spawner_paplinko,
	                         PuzzleManager puzzle_manager,
	                         MissionSystemBase mission_system)
	{
		m_game_paplinko = game_paplinko;

		player.on_level_changed_event += on_level_changed_listener;

		paplinko_manager.on_ball_dropped_event += on_ball_dropped_listener;

		player.on_balls_gained_event += on_balls_gained_listener;
		player.on_last_consumable_used_event += on_last_ball_used_listener;

		player.on_bonus_currency_gained_event += on_coins_gained_listener;
		player.on_coins_spent_event += on_coins_spent_listener;

		player.on_premium_currency_gained_event += on_paplinko_bucks_gained_listener;
		player.on_premium_currency_spent_event += on_paplinko_bucks_spent_listener;

		player.on_exp_gained_event += on_exp_gained_listener;

		spawner_paplinko.on_prize_collected_event += on_prize_collected_listener;

		puzzle_manager.on_puzzle_completed_event += on_puzzle_completed_listener;

		game_paplinko.on_miss_spawned_event += on_slime_spawned_listener;
		game_paplinko.on_miss_collected_event += on_slime_collected_listener;
		game_paplinko.on_miss_destroyed_event += on_slime_destroyed_listener;

		game_paplinko.on_item_spawned_event += on_item_spawned_listener;

		mission_system.register_mission_ended_delegate(mission_ended);
		mission_system.register_mission_skipped_delegate(mission_skipped);

		refresh_global_game_data();
	}

	/// <summary>
	/// Reads level, balances, score and multiplier from the Player and GamePaplinko instances and
	/// pushes each to Metrics only when it differs from the cached value. A missing instance leaves
	/// its values null, and a null Nullable prints as an empty string, so an empty value is what
	/// gets sent in that case.
	/// </summary>
	public void refresh_global_game_data()
	{
		Player player = Player.get_instance();

		int? player_level = null;
		int? coin_balance = null;
		int? ball_balance = null;
		int? paplinko_bucks = null;

		if (player != null)
		{
			player_level = player.get_current_level();
			coin_balance = player.get_current_bonus_currency();
			ball_balance = player.get_current_consumable_count();
			paplinko_bucks = player.get_current_premium_currency();
		}

		float? score = null;
		float? multiplier = null;

		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();

		if (game_paplinko != null)
		{
			score = game_paplinko.get_current_score();
			multiplier = game_paplinko.get_current_score_multiplier();
		}

		// The HasValue test matters when both sides are null: null != null is false, but the cache
		// stays null after assignment, so with no player every call resends the empty value. With
		// a player, a cached 5 and a read 5 send nothing; reading 6 sends "6" and caches it.
		if (!m_player_level.HasValue || m_player_level != player_level)
		{
			Metrics.add_global_event_data(PARAM_PLAYER_LEVEL, player_level.ToString());
			m_player_level = player_level;
		}

		if (!m_coin_balance.HasValue || m_coin_balance != coin_balance)
		{
			Metrics.add_global_event_data(PARAM_COIN_BALANCE, coin_balance.ToString());
			m_coin_balance = coin_balance;
		}

		if (!m_ball_balance.HasValue || m_ball_balance != ball_balance)
		{
			Metrics.add_global_event_data(PARAM_BALL_BALANCE, ball_balance.ToString());
			m_ball_balance = ball_balance;
		}

		if (!m_paplinko_bucks.HasValue || m_paplinko_bucks != paplinko_bucks)
		{
			Metrics.add_global_event_data(PARAM_BUCKS_BALANCE, paplinko_bucks.ToString());
			m_paplinko_bucks = paplinko_bucks;
		}

		// Score and multiplier are float? values compared exactly, so any change, however small,
		// triggers a resend.
		if (!m_current_score.HasValue || m_current_score != score)
		{
			Metrics.add_global_event_data(PARAM_CURRENT_SCORE, score.ToString());
			m_current_score = score;
		}

		if (!m_current_multiplier.HasValue || m_current_multiplier != multiplier)
		{
			Metrics.add_global_event_data(PARAM_CURRENT_MULTIPLIER, multiplier.ToString());
			m_current_multiplier = multiplier;
		}
	}

	/// <summary>
	/// Wrapper for <code>Metrics.track_event()</code>
	/// Ensures our global data is updated before we track.
	/// </summary>
	/// <param name="event_data"></param>
	/// <param name="level"></param>
	public void track_event(MetricEventData event_data, MetricsLevel level = MetricsLevel.DEFAULT)
	{
		// Refreshing first means each event is sent alongside the balances and score as they are
		// at this moment, not as they were at the last refresh.
		refresh_global_game_data();

		Metrics.track_event(event_data, level);
	}

	/// <summary>
	/// Fills the lifetime and level counters from SaveSystem; the session counters are not stored
	/// and keep their in-memory values.
	/// </summary>
	private void load_data()
	{
		m_lifetime_stats.BallsEarned = get_long(LIFETIME_BALLS_EARNED_SAVE_KEY);
		m_lifetime_stats.BallsDropped = get_long(LIFETIME_BALLS_DROPPED_SAVE_KEY);
		m_lifetime_stats.CoinsEarned = get_long(LIFETIME_COINS_EARNED_SAVE_KEY);
		m_lifetime_stats.CoinsSpent = get_long(LIFETIME_COINS_SPENT_SAVE_KEY);
		m_lifetime_stats.PaplinkoBucksEarned = get_long(LIFETIME_BUCKS_EARNED_SAVE_KEY);
		m_lifetime_stats.PaplinkoBucksSpent = get_long(LIFETIME_BUCKS_SPENT_SAVE_KEY);
		m_lifetime_stats.XPEarned = get_long(LIFETIME_XP_EARNED_SAVE_KEY);
		m_lifetime_stats.PrizesCollected = get_long(LIFETIME_PRIZES_COLLECTED_SAVE_KEY);
		m_lifetime_stats.PuzzlePiecesCollected = get_long(LIFETIME_PUZZLE_PIECES_COLLECTED_SAVE_KEY);
		m_lifetime_stats.PuzzlesCompleted = get_long(LIFETIME_PUZZLES_COMPLETED_SAVE_KEY);

		m_level_stats.BallsEarned = get_long(CURRENT_LEVEL_BALLS_EARNED_SAVE_KEY);
		m_level_stats.BallsDropped = get_long(CURRENT_LEVEL_BALLS_DROPPED_SAVE_KEY);
		m_level_stats.CoinsEarned = get_long(CURRENT_LEVEL_COINS_EARNED_SAVE_KEY);
		m_level_stats.CoinsSpent = get_long(CURRENT_LEVEL_COINS_SPENT_SAVE_KEY);
		m_level_stats.PaplinkoBucksEarned = get_long(CURRENT_LEVEL_BUCKS_EARNED_SAVE_KEY);
		m_level_stats.PaplinkoBucksSpent = get_long(CURRENT_LEVEL_BUCKS_SPENT_SAVE_KEY);
		m_level_stats.XPEarned = get_long(CURRENT_LEVEL_XP_EARNED_SAVE_KEY);
		m_level_stats.PrizesCollected = get_long(CURRENT_LEVEL_PRIZES_COLLECTED_SAVE_KEY);
		m_level_stats.PuzzlePiecesCollected = get_long(CURRENT_LEVEL_PUZZLE_PIECES_COLLECTED_SAVE_KEY);
		m_level_stats.PuzzlesCompleted = get_long(CURRENT_LEVEL_PUZZLES_COMPLETED_SAVE_KEY);

		// In debug builds this assembles a text dump of both sets, lifetime first, using
		// build_stats_log.
		if (Debug.isDebugBuild)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("Lifetime Stats:\n");
			builder.Append(build_stats_log(m_lifetime_stats));
			builder.Append("Current Level Stats:\n");
			builder.Append(build_stats_log(m_level_stats));
		}
	}

	/// <summary>
	/// Writes one indented "Name: value" line for each public instance field of ProgressionStats,
	/// e.g. "    BallsEarned: 12\n", in the order reflection returns the fields.
	/// </summary>
	private StringBuilder build_stats_log(ProgressionStats stats)
	{
		StringBuilder builder = new StringBuilder();

		FieldInfo[] fields = typeof(ProgressionStats).GetFields(BindingFlags.Instance | BindingFlags.Public);
		foreach (FieldInfo field in fields)
		{
			builder.Append("    ");
			builder.Append(field.Name);
			builder.Append(": ");
			builder.Append(field.GetValue(stats));
			builder.Append("\n");
		}

		return builder;
	}

	/// <summary>
	/// Reads a counter stored as text, passing "0" as the default. long.TryParse sets result to 0
	/// when the text is not a valid long, so malformed or out-of-range values load as 0 and do not
	/// throw.
	/// </summary>
	private static long get_long(string save_key)
	{
		long result;
		long.TryParse(SaveSystem.GetString(save_key, "0"), out result);
		return result;
	}

	/// <summary>
	/// Writes both stored sets as decimal strings, the form get_long parses back; the session
	/// counters are not written.
	/// </summary>
	public void save_data()
	{
		// Before init the counters are still fresh zeros, and writing them would replace the saved
		// totals with zeros.
		if (!m_is_initialized)
		{
			return;
		}

		SaveSystem.SetString(LIFETIME_BALLS_EARNED_SAVE_KEY, m_lifetime_stats.BallsEarned.ToString());
		SaveSystem.SetString(LIFETIME_BALLS_DROPPED_SAVE_KEY, m_lifetime_stats.BallsDropped.ToString());
		SaveSystem.SetString(LIFETIME_COINS_EARNED_SAVE_KEY, m_lifetime_stats.CoinsEarned.ToString());
		SaveSystem.SetString(LIFETIME_COINS_SPENT_SAVE_KEY, m_lifetime_stats.CoinsSpent.ToString());
		SaveSystem.SetString(LIFETIME_BUCKS_EARNED_SAVE_KEY, m_lifetime_stats.PaplinkoBucksEarned.ToString());
		SaveSystem.SetString(LIFETIME_BUCKS_SPENT_SAVE_KEY, m_lifetime_stats.PaplinkoBucksSpent.ToString());
		SaveSystem.SetString(LIFETIME_XP_EARNED_SAVE_KEY, m_lifetime_stats.XPEarned.ToString());
		SaveSystem.SetString(LIFETIME_PRIZES_COLLECTED_SAVE_KEY, m_lifetime_stats.PrizesCollected.ToString());
		SaveSystem.SetString(LIFETIME_PUZZLE_PIECES_COLLECTED_SAVE_KEY, m_lifetime_stats.PuzzlePiecesCollected.ToString());
		SaveSystem.SetString(LIFETIME_PUZZLES_COMPLETED_SAVE_KEY, m_lifetime_stats.PuzzlesCompleted.ToString());

		SaveSystem.SetString(CURRENT_LEVEL_BALLS_EARNED_SAVE_KEY, m_level_stats.BallsEarned.ToString());
		SaveSystem.SetString(CURRENT_LEVEL_BALLS_DROPPED_SAVE_KEY, m_level_stats.BallsDropped.ToString());
		SaveSystem.SetString(CURRENT_LEVEL_COINS_EARNED_SAVE_KEY, m_level_stats.CoinsEarned.ToString());
		SaveSystem.SetString(CURRENT_LEVEL_COINS_SPENT_SAVE_KEY, m_level_stats.CoinsSpent.ToString());
		SaveSystem.SetString(CURRENT_LEVEL_BUCKS_EARNED_SAVE_KEY, m_level_stats.PaplinkoBucksEarned.ToString());
		SaveSystem.SetString(CURRENT_LEVEL_BUCKS_SPENT_SAVE_KEY, m_level_stats.PaplinkoBucksSpent.ToString());
		SaveSystem.SetString(CURRENT_LEVEL_XP_EARNED_SAVE_KEY, m_level_stats.XPEarned.ToString());
		SaveSystem.SetString(CURRENT_LEVEL_PRIZES_COLLECTED_SAVE_KEY, m_level_stats.PrizesCollected.ToString());
		SaveSystem.SetString(CURRENT_LEVEL_PUZZLE_PIECES_COLLECTED_SAVE_KEY, m_level_stats.PuzzlePiecesCollected.ToString());
		SaveSystem.SetString(CURRENT_LEVEL_PUZZLES_COMPLETED_SAVE_KEY, m_level_stats.PuzzlesCompleted.ToString());
	}

	/// <summary>
	/// A pause is reported the same way as a quit, only with Type "Pause"; both end the current
	/// session counts, so the next resume starts a new session total from zero.
	/// </summary>
	private void on_application_pause_listener(bool start_new_session_on_next_resume)
	{
		track_level_progress_at_session_end(false);
		track_session_end_stats(false);
	}

	private void on_application_quit_listener()
	{
		track_level_progress_at_session_end(true);
		track_session_end_stats(true);
	}

	/// <summary>
	/// Sends a LevelProgress snapshot of the level counters as a JSON string without clearing them,
	/// so a level played across several sessions reports growing values at each pause or quit.
	/// </summary>
	private void track_level_progress_at_session_end(bool triggered_from_application_quit)
	{
		Dictionary<string, object> additional_data = new Dictionary<string, object>
		                                             {
			                                             { BALLS_EARNED_KEY, m_level_stats.BallsEarned },
			                                             { BALLS_DROPPED_KEY, m_level_stats.BallsDropped },
			                                             { COINS_EARNED_KEY, m_level_stats.CoinsEarned },
			                                             { COINS_SPENT_KEY, m_level_stats.CoinsSpent },
			                                             { BUCKS_EARNED_KEY, m_level_stats.PaplinkoBucksEarned },
			                                             { BUCKS_SPENT_KEY , m_level_stats.PaplinkoBucksSpent },
			                                             { XP_EARNED_KEY , m_level_stats.XPEarned },
			                                             { PRIZES_COLLECTED_KEY , m_level_stats.PrizesCollected },
			                                             { PUZZLE_PIECES_COLLECTED_KEY , m_level_stats.PuzzlePiecesCollected },
			                                             { PUZZLES_COMPLETED_KEY , m_level_stats.PuzzlesCompleted }
		                                             };

		track_event(new MetricEventData("LevelProgress", CATEGORY_PROGRESSION, new Dictionary<string, string>
		                                                                       {
			                                                                       { PARAM_ADDITIONAL_DATA, MiniJsonExtensions.to_json(additional_data) },
																				   { PARAM_TYPE, triggered_from_application_quit ? "Quit" : "Pause" }
		                                                                       }));
	}

	/// <summary>
	/// Sends the session counters as a SessionEnd JSON string, then replaces them so counting
	/// restarts.
	/// </summary>
	private void track_session_end_stats(bool triggered_from_application_quit)
	{
		Dictionary<string, object> additional_data = new Dictionary<string, object>
		                                             {
			                                             { BALLS_EARNED_KEY, m_session_stats.BallsEarned },
			                                             { BALLS_DROPPED_KEY, m_session_stats.BallsDropped },
			                                             { COINS_EARNED_KEY, m_session_stats.CoinsEarned },
			                                             { COINS_SPENT_KEY, m_session_stats.CoinsSpent },
			                                             { BUCKS_EARNED_KEY, m_session_stats.PaplinkoBucksEarned },
			                                             { BUCKS_SPENT_KEY, m_session_stats.PaplinkoBucksSpent },
			                                             { XP_EARNED_KEY, m_session_stats.XPEarned },
			                                             { PRIZES_COLLECTED_KEY, m_session_stats.PrizesCollected },
			                                             { PUZZLE_PIECES_COLLECTED_KEY, m_session_stats.PuzzlePiecesCollected },
			                                             { PUZZLES_COMPLETED_KEY, m_session_stats.PuzzlesCompleted }
		                                             };

		track_event(new MetricEventData("SessionEnd", CATEGORY_PROGRESSION, new Dictionary<string, string>
		                                                                     {
			                                                                     { PARAM_ADDITIONAL_DATA, MiniJsonExtensions.to_json(additional_data) },
			                                                                     { PARAM_TYPE, triggered_from_application_quit ? "Quit" : "Pause" }
		                                                                     }));

		// This must follow the track_event call; clearing first would send all zeros.
		m_session_stats = new ProgressionStats();
	}

	/// <summary>
	/// Sends LevelUp with the lifetime totals and the totals for the level just finished, both
	/// taken from the counters, then starts a new level set.
	/// </summary>
	private void on_level_changed_listener(int new_level, int xp_earned_over_last_level)
	{
		Dictionary<string, long> additional_data = new Dictionary<string, long>
		                                           {
			                                           { "TotalBallsEarned", m_lifetime_stats.BallsEarned },
			                                           { "TotalBallsDropped", m_lifetime_stats.BallsDropped },
			                                           { "TotalCoinsEarned", m_lifetime_stats.CoinsEarned },
			                                           { "TotalCoinsSpent", m_lifetime_stats.CoinsSpent },
			                                           { "TotalBucksEarned", m_lifetime_stats.PaplinkoBucksEarned },
			                                           { "TotalBucksSpent", m_lifetime_stats.PaplinkoBucksSpent },
			                                           { "TotalXPEarned", m_lifetime_stats.XPEarned },
			                                           { "TotalPrizesCollected", m_lifetime_stats.PrizesCollected },
			                                           { "TotalPuzzlePiecesCollected", m_lifetime_stats.PuzzlePiecesCollected },
			                                           { "TotalPuzzlesCompleted", m_lifetime_stats.PuzzlesCompleted },
			                                           { "CurrentLevelBallsEarned", m_level_stats.BallsEarned },
			                                           { "CurrentLevelBallsDropped", m_level_stats.BallsDropped },
			                                           { "CurrentLevelCoinsEarned", m_level_stats.CoinsEarned },
			                                           { "CurrentLevelCoinsSpent", m_level_stats.CoinsSpent },
			                                           { "CurrentLevelBucksEarned", m_level_stats.PaplinkoBucksEarned },
			                                           { "CurrentLevelBucksSpent", m_level_stats.PaplinkoBucksSpent },
			                                           { "CurrentLevelXPEarned", m_level_stats.XPEarned },
			                                           { "CurrentLevelPrizesCollected", m_level_stats.PrizesCollected },
			                                           { "CurrentLevelPuzzlePiecesCollected", m_level_stats.PuzzlePiecesCollected },
			                                           { "CurrentLevelPuzzlesCompleted", m_level_stats.PuzzlesCompleted }
		                                           };

		track_event(new MetricEventData("LevelUp", CATEGORY_PROGRESSION, new Dictionary<string, string>
		                                                                 {
			                                                                 { PARAM_ADDITIONAL_DATA, MiniJsonExtensions.to_json(additional_data) }
		                                                                 }), MetricsLevel.EXPLICIT);

		// Replacing after tracking makes the event describe the finished level, while the lifetime
		// counters keep growing. The cleared set reaches storage only when save_data next runs.
		m_level_stats = new ProgressionStats();
	}

	/// <summary>
	/// Each resource listener adds the same amount to all three sets, so they move in step: on a
	/// fresh install with no level-up or pause yet, gaining 3 balls leaves BallsEarned at 3 in each
	/// set.
	/// </summary>
	private void on_balls_gained_listener(int balls)
	{
		m_lifetime_stats.BallsEarned += balls;
		m_level_stats.BallsEarned += balls;
		m_session_stats.BallsEarned += balls;
	}

	/// <summary>
	/// Counts one per drop event.
	/// </summary>
	private void on_ball_dropped_listener()
	{
		m_lifetime_stats.BallsDropped++;
		m_level_stats.BallsDropped++;
		m_session_stats.BallsDropped++;
	}

	/// <summary>
	/// Sends an event only; no counter changes.
	/// </summary>
	private void on_last_ball_used_listener()
	{
		track_event(new MetricEventData("Exhausted", CATEGORY_RESOURCES, CATEGORY_BALLS, null), MetricsLevel.PRIORITY);
	}

	/// <summary>
	/// Every coin gain is counted, whatever counts_for_mission says.
	/// </summary>
	private void on_coins_gained_listener(int coins, bool counts_for_mission)
	{
		m_lifetime_stats.CoinsEarned += coins;
		m_level_stats.CoinsEarned += coins;
		m_session_stats.CoinsEarned += coins;
	}

	private void on_coins_spent_listener(int coins)
	{
		m_lifetime_stats.CoinsSpent += coins;
		m_level_stats.CoinsSpent += coins;
		m_session_stats.CoinsSpent += coins;
	}

	private void on_paplinko_bucks_gained_listener(int bucks)
	{
		m_lifetime_stats.PaplinkoBucksEarned += bucks;
		m_level_stats.PaplinkoBucksEarned += bucks;
		m_session_stats.PaplinkoBucksEarned += bucks;
	}

	private void on_paplinko_bucks_spent_listener(int bucks)
	{
		m_lifetime_stats.PaplinkoBucksSpent += bucks;
		m_level_stats.PaplinkoBucksSpent += bucks;
		m_session_stats.PaplinkoBucksSpent += bucks;
	}

	/// <summary>
	/// The float XP is truncated toward zero on each event before adding, so gains of 2.7 and 1.6
	/// add 2 + 1 = 3, not 4.
	/// </summary>
	private void on_exp_gained_listener(int current_level, float xp_gained, float current_xp, float xp_to_next_level)
	{
		m_lifetime_stats.XPEarned += (long)xp_gained;
		m_level_stats.XPEarned += (long)xp_gained;
		m_session_stats.XPEarned += (long)xp_gained;
	}

	/// <summary>
	/// Counts one per collection; the set, prize, rarity and bucket are not recorded here.
	/// </summary>
	private void on_prize_collected_listener(CollectionSet collection_set, Prize prize, CollectionSetManager.RarityTypes type, int bucket)
	{
		m_lifetime_stats.PrizesCollected++;
		m_level_stats.PrizesCollected++;
		m_session_stats.PrizesCollected++;
	}

	/// <summary>
	/// Puzzle pieces are counted and sent only here; the item spawn and collect listeners skip
	/// puzzle items, so each piece yields a single Collect event.
	/// </summary>
	private void on_puzzle_piece_collected_listener(string puzzle_name)
	{
		m_lifetime_stats.PuzzlePiecesCollected++;
		m_level_stats.PuzzlePiecesCollected++;
		m_session_stats.PuzzlePiecesCollected++;

		track_event(new MetricEventData("Collect", CATEGORY_ITEMS, new Dictionary<string, string> { { PARAM_TYPE, "PuzzlePiece" },
		                                                                                            { PARAM_COLLECTION_NAME, UnityHelper.remove_whitespace(puzzle_name) } }));
	}

	/// <summary>
	/// times_completed travels as text under TimesCollected, next to the collection name and a
	/// fixed Puzzle collection type.
	/// </summary>
	private void on_puzzle_completed_listener(string puzzle_name, int times_completed, bool final_puzzle_in_story)
	{
		m_lifetime_stats.PuzzlesCompleted++;
		m_level_stats.PuzzlesCompleted++;
		m_session_stats.PuzzlesCompleted++;

		track_event(new MetricEventData("Completed", CATEGORY_COLLECTION, new Dictionary<string, string>
		                                                                  {
			                                                                  { PARAM_COLLECTION_NAME, UnityHelper.remove_whitespace(puzzle_name) },
			                                                                  { PARAM_TIMES_COLLECTED, times_completed.ToString() },
			                                                                  { PARAM_COLLECTION_TYPE, "Puzzle" }
		                                                                  }), MetricsLevel.PRIORITY);
	}

	/// <summary>
	/// Non-puzzle items are sent as Spawn events with the Type and Name fields from
	/// build_item_metrics.
	/// </summary>
	private void on_item_spawned_listener(ItemBase item)
	{
		if (item.get_item_type() == ItemBase.ItemType.ITEM_PUZZLE) // Puzzle pieces have a separate track_event call
		{
			return;
		}

		track_event(new MetricEventData("Spawn", CATEGORY_ITEMS, build_item_metrics(item)));
	}

	/// <summary>
	/// Sends the same fields as a spawn, plus the collect source's enum name under Source.
	/// </summary>
	private void on_item_collected_listener(ItemPaplinko item, ItemBase.ItemCollectSource source)
	{
		if (item.get_item_type() == ItemBase.ItemType.ITEM_PUZZLE) // Puzzle pieces have a separate track_event call
		{
			return;
		}

		Dictionary<string, string> additional_data = build_item_metrics(item);
		additional_data[PARAM_SOURCE] = source.ToString();
		track_event(new MetricEventData("Collect", CATEGORY_ITEMS, additional_data));
	}

	/// <summary>
	/// Builds the Type and Name fields for an item. Type comes from get_item_type. For prizes,
	/// append_prize_metrics may set Name from the prize and add CollectionName; when no prize is
	/// found, or for any other type, Name falls back to MetricsIdentifier.
	/// </summary>
	private Dictionary<string, string> build_item_metrics(ItemBase item)
	{
		ItemBase.ItemType item_type = item.get_item_type();
		Dictionary<string, string> additional_data = new Dictionary<string, string>
		                                             { { PARAM_TYPE, get_item_type(item_type) } };
		if (item_type == ItemBase.ItemType.ITEM_PRIZE)
		{
			append_prize_metrics(item, additional_data);
		}
		// Checking the key keeps a prize name already set, while non-prize items always get the
		// fallback.
		if (!additional_data.ContainsKey(PARAM_NAME))
		{
			additional_data[PARAM_NAME] = item.MetricsIdentifier;
		}

		return additional_data;
	}

	/// <summary>
	/// Finds the collection set by the item's collection identifier, then the prize by casting the
	/// item identifier to a rarity. Either lookup may fail: a missing manager or set leaves both
	/// null and adds nothing, while a found set with no matching prize still adds CollectionName.
	/// </summary>
	private void append_prize_metrics(ItemBase item, Dictionary<string, string> additional_data)
	{
		// Null items and non-prize items leave the dictionary unchanged.
		if (item == null || item.get_item_type() != ItemBase.ItemType.ITEM_PRIZE)
		{
			return;
		}

		CollectionSet collection_set = null;
		Prize prize = null;

		CollectionSetManager collection_manager = CollectionSetManager.get_instance();
		if (collection_manager != null)
		{
			collection_set = collection_manager.find_collection_set(item.get_collection_identifier());

			if (collection_set != null)
			{
				// For prize items the item identifier is read as a RarityTypes value.
				prize = collection_set.find_prize_with_rarity((CollectionSetManager.RarityTypes)item.get_item_identifier());
			}
		}

		if (additional_data == null)
		{
			additional_data = new Dictionary<string, string>();
		}
		if (prize != null)
		{
			additional_data[PARAM_NAME] = prize.get_name();
		}
		if (collection_set != null)
		{
			additional_data[PARAM_COLLECTION_NAME] = UnityHelper.remove_whitespace(collection_set.get_display_name());
		}
	}

	/// <summary>
	/// Maps item types to the Type strings used in item events; any type not listed maps to
	/// string.Empty.
	/// </summary>
	private string get_item_type(ItemBase.ItemType type)
	{
		switch (type)
		{
		case ItemBase.ItemType.ITEM_CURRENCY:
			return "Currency";
		case ItemBase.ItemType.ITEM_PRIZE:
			return "Prize";
		case ItemBase.ItemType.ITEM_BONUS:
			return "Bonus";
		case ItemBase.ItemType.ITEM_PUZZLE:
			return "PuzzlePiece";
		default:
			return string.Empty;
		}
	}

	private void on_slime_spawned_listener(BonusItemMiss.MissType type)
	{
		// The miss type reaches the event as the text from get_slime_type.
		track_event(new MetricEventData("Spawned", CATEGORY_ENEMIES, CATEGORY_SLIME, new Dictionary<string, string>
		                                                                             {
			                                                                             { PARAM_TYPE, get_slime_type(type) }
		                                                                             }));
	}

	/// <summary>
	/// Sends before-and-after values: previous_score and previous_multiplier come from the event
	/// arguments, and the new ones are read from m_game_paplinko when the listener runs.
	/// </summary>
	private void on_slime_collected_listener(BonusItemMiss.MissType type, bool new_high_score_hit, float previous_score, float previous_multiplier)
	{
		Dictionary<string, object> additional_data = new Dictionary<string, object>
		                                             {
			                                             {"PreviousScore", previous_score},
			                                             {"PreviousMultiplier", previous_multiplier},
			                                             {"NewScore", m_game_paplinko.get_current_score()},
			                                             {"NewMultiplier", m_game_paplinko.get_current_score_multiplier()},
			                                             {"Method", "Collected"}
		                                             };

		track_event(new MetricEventData("Removed", CATEGORY_ENEMIES, CATEGORY_SLIME, new Dictionary<string, string>
		                                                                             {
			                                                                             { PARAM_TYPE, get_slime_type(type) },
			                                                                             { PARAM_ADDITIONAL_DATA, MiniJsonExtensions.to_json(additional_data) }
		                                                                             }));
	}

	/// <summary>
	/// Both removal paths send a Removed event; the Method field in the JSON tells them apart, and
	/// only a collection carries score data.
	/// </summary>
	private void on_slime_destroyed_listener(BonusItemMiss.MissType type)
	{
		Dictionary<string, object> additional_data = new Dictionary<string, object>
		                                             {
			                                             {"Method", "Destroyed"}
		                                             };

		track_event(new MetricEventData("Removed", CATEGORY_ENEMIES, CATEGORY_SLIME, new Dictionary<string, string>
		                                                                             {
			                                                                             { PARAM_TYPE, get_slime_type(type) },
			                                                                             { PARAM_ADDITIONAL_DATA, MiniJsonExtensions.to_json(additional_data) }
		                                                                             }));
	}

	/// <summary>
	/// Unlisted miss types map to string.Empty.
	/// </summary>
	private string get_slime_type(BonusItemMiss.MissType type)
	{
		switch (type)
		{
		case BonusItemMiss.MissType.RESET_SCORE:
			return "ResetScore";
		case BonusItemMiss.MissType.RESET_MULTIPLIER:
			return "ResetMultiplier";
		case BonusItemMiss.MissType.RESET_BOTH:
			return "ResetBoth";
		default:
			return string.Empty;
		}
	}

	// Banners display on top of most dialogs, so do a global data refresh to update our status
	// when a banner is touched.
	private void on_touched_banner_listener(AppType app_type)
	{
		refresh_global_game_data();
	}

	/// <summary>
	/// Maps a pressed UI object's name to a ButtonName and a Location and sends one ButtonPressed
	/// event; any name not listed returns early and sends nothing.
	/// </summary>
	public void button_pressed(GameObject button)
	{
		if (button.name == "TapToSpawnCollider")
		{
			return;
		}

		Dictionary<string, string> button_data = new Dictionary<string, string>();
		// This lambda only fills button_data. The single track_event call at the end sends it.
		Action<string, string> set_button_data = (button_name, location) =>
		                                               {
			                                               button_data[PARAM_BUTTON_NAME] = button_name;
			                                               button_data[PARAM_LOCATION] = location;
		                                               };

		// Names containing ContextButton are matched by substring first, so they never reach the
		// exact-name checks below. The order inside decides names with several keywords, with
		// Achievements tested before Prizes and so on; context buttons with none of the keywords
		// send nothing.
		if (button.name.Contains("ContextButton"))
		{
			if (button.name.Contains(CATEGORY_ACHIEVEMENTS))
			{
				set_button_data("AchievementsContextButton", "HUD");
			}
			else if (button.name.Contains("Prizes"))
			{
				set_button_data("PrizesContextButton", "HUD");
			}
			else if (button.name.Contains("MoreGames"))
			{
				set_button_data("MoreGamesContextButton", "HUD");
			}
			else if (button.name.Contains("FreeBalls"))
			{
				set_button_data("FreeBallsContextButton", "HUD");
			}
			else if (button.name.Contains("Puzzle"))
			{
				set_button_data("PuzzleContextButton", "HUD");
			}
			else
			{
				return;
			}
		}
		else if (button.name == "AchievementButton")
		{
			// The singular AchievementButton is reported as the popup's button; the HUD one is
			// named exactly Achievements, matched next through CATEGORY_ACHIEVEMENTS.
			set_button_data("AchievementsButton", "Popup");
		}
		else if (button.name == CATEGORY_ACHIEVEMENTS)
		{
			set_button_data("AchievementsButton", "HUD");
		}
		else if (button.name == "Shop")
		{
			set_button_data("ShopButton", "HUD");
		}
		else if (button.name == "RespawnFreeBallsButton")
		{
			// The same FreeBallsButton name is reported from two screens, told apart only by
			// Location.
			set_button_data("FreeBallsButton", "OhNoScreen");
		}
		else if (button.name == "FREEConsumables")
		{
			set_button_data("FreeBallsButton", "ShopScreen");
		}
		else if (button.name == "Menu")
		{
			set_button_data("MenuButton", "HUD");
		}
		else if (button.name == "OptionsButton")
		{
			set_button_data("OptionsButton", "HUD");
		}
		else if (button.name == "PrizesButton")
		{
			set_button_data("PrizesButton", "HUD");
		}
		else if (button.name == "PuzzleButton")
		{
			set_button_data("PuzzleButton", "HUD");
		}
		else if (button.name == "HelpButton")
		{
			set_button_data("HelpButton", "HUD");
		}
		else if (button.name == "Tab_07Effects")
		{
			// The object named Tab_07Effects is reported under the name PowerButton.
			set_button_data("PowerButton", "HUD");
		}
		else if (button.name == "HelpMenuButton")
		{
			set_button_data("HelpMenuButton", "Popup");
		}
		else if (button.name == CATEGORY_MISSION)
		{
			// An object named exactly Mission, via CATEGORY_MISSION, is the HUD button;
			// MissionButton below is the popup one, and both report MissionButton.
			set_button_data("MissionButton", "HUD");
		}
		else if (button.name == "MissionButton")
		{
			set_button_data("MissionButton", "Popup");
		}
		else if (button.name == "PrizeLineButton")
		{
			set_button_data("PrizeLineButton", "Popup");
		}
		else if (button.name == "ItemButton")
		{
			// Looks at every child of the button's parent, the button itself included; each match
			// overwrites the previous one, so the last BackgroundIcon or BallIcon child in sibling
			// order decides what is reported.
			foreach (Transform child in button.transform.parent)
			{
				if (child.name.Contains("BackgroundIcon") )
				{
					set_button_data("BackgroundUnlocked", "Popup");
				}
				else if (child.name.Contains("BallIcon"))
				{
					set_button_data("BallCharacterUnlocked", "Popup");
				}
			}
		}
		else
		{
			return;
		}

		track_event(new MetricEventData("ButtonPressed", CATEGORY_UI, button_data));
	}

	public void mission_ended(MissionSystemBase.MissionTypes type)
	{
		// The mission type's enum name, passed through remove_underscores, is sent as Type.
		track_event(new MetricEventData("Completed", CATEGORY_PROGRESSION, CATEGORY_MISSION, new Dictionary<string, string>
		                                                                                     {
			                                                                                     { PARAM_TYPE, type.ToString().remove_underscores() }
		                                                                                     }), MetricsLevel.PRIORITY);
	}

	public void mission_skipped(MissionSystemBase.MissionTypes type)
	{
		// Skips send the same fields as completions, under the event name Skipped.
		track_event(new MetricEventData("Skipped", CATEGORY_PROGRESSION, CATEGORY_MISSION, new Dictionary<string, string>
		                                                                                   {
			                                                                                   { PARAM_TYPE, type.ToString().remove_underscores() }
		                                                                                   }), MetricsLevel.PRIORITY);
	}

	private void on_achievement_unlocked_listener(string achievement_title)
	{
		// The achievement title has remove_whitespace applied before it is sent as Name.
		track_event(new MetricEventData("Unlocked", CATEGORY_ACHIEVEMENTS, new Dictionary<string, string>
		                                                                   {
			                                                                   { PARAM_NAME, achievement_title.remove_whitespace() }
		                                                                   }), MetricsLevel.PRIORITY);
	}

	private void on_daily_reward_dialog_displayed_listener(DailyBonusManager.DailyBonusType bonus_type, int amount)
	{
		// All daily reward dialog events share Name DailyReward and a Type from
		// get_daily_bonus_type, and pass amount as an extra MetricEventData argument.
		track_event(new MetricEventData("Displayed", CATEGORY_UI, CATEGORY_DIALOGS, new Dictionary<string, string>
		                                                                            {
			                                                                            { PARAM_NAME, "DailyReward" },
			                                                                            { PARAM_TYPE, get_daily_bonus_type(bonus_type) }
		                                                                            }, amount));
	}

	private void on_daily_reward_dialog_dismissed_listener(DailyBonusManager.DailyBonusType bonus_type, int amount)
	{
		track_event(new MetricEventData("Dismissed", CATEGORY_UI, CATEGORY_DIALOGS, new Dictionary<string, string>
		                                                                            {
			                                                                            { PARAM_NAME, "DailyReward" },
			                                                                            { PARAM_TYPE, get_daily_bonus_type(bonus_type) }
		                                                                            }, amount));
	}

	private void on_daily_reward_watch_video_pressed_listener(DailyBonusManager.DailyBonusType bonus_type, int amount)
	{
		track_event(new MetricEventData("Pressed", CATEGORY_UI, CATEGORY_DIALOGS, new Dictionary<string, string>
		                                                                          {
			                                                                          { PARAM_NAME, "DailyReward" },
			                                                                          { PARAM_TYPE, get_daily_bonus_type(bonus_type) }
		                                                                          }, amount));
	}

	private void on_daily_reward_double_reward_granted_listener(DailyBonusManager.DailyBonusType bonus_type, int amount)
	{
		// Uses a MetricEventData overload that takes no category strings, unlike the dialog events
		// above.
		track_event(new MetricEventData("DailyRewardDoublerGranted", new Dictionary<string, string>
		                                                             {
																		 { PARAM_TYPE, get_daily_bonus_type(bonus_type) }
		                                                             }, amount));
	}

	/// <summary>
	/// Currency and consumable bonuses reuse the Coins and Balls category strings as Type; any
	/// other type maps to string.Empty.
	/// </summary>
	private string get_daily_bonus_type(DailyBonusManager.DailyBonusType bonus_type)
	{
		switch (bonus_type)
		{
		case DailyBonusManager.DailyBonusType.CURRENCY:
			return CATEGORY_COINS;
		case DailyBonusManager.DailyBonusType.CONSUMABLES:
			return CATEGORY_BALLS;
		case DailyBonusManager.DailyBonusType.XP:
			return "XP";
		default:
			return string.Empty;
		}
	}

	private void on_mystery_reward_dialog_displayed_listener(ItemPaplinko reward)
	{
		// Mystery box events use the reward's MetricsIdentifier as Type, so reward must not be
		// null.
		track_event(new MetricEventData("Displayed", CATEGORY_UI, CATEGORY_DIALOGS, new Dictionary<string, string>
		                                                                            {
			                                                                            { PARAM_NAME, "MysteryBox" },
			                                                                            { PARAM_TYPE, reward.MetricsIdentifier }
		                                                                            }));
	}

	private void on_mystery_reward_dialog_dismissed_listener(ItemPaplinko reward)
	{
		track_event(new MetricEventData("Dismissed", CATEGORY_UI, CATEGORY_DIALOGS, new Dictionary<string, string>
		                                                                            {
			                                                                            { PARAM_NAME, "MysteryBox" },
			                                                                            { PARAM_TYPE, reward.MetricsIdentifier }
		                                                                            }));
	}

	private void on_mystery_reward_watch_video_pressed_listener(ItemPaplinko reward)
	{
		track_event(new MetricEventData("Pressed", CATEGORY_UI, CATEGORY_DIALOGS, new Dictionary<string, string>
		                                                                          {
			                                                                          { PARAM_NAME, "MysteryBox" },
																					  { PARAM_TYPE, reward.MetricsIdentifier }
		                                                                          }));
	}

	private void on_mystery_reward_double_reward_granted_listener(ItemPaplinko reward)
	{
		// Like the daily doubler, this uses the overload without category strings, but passes no
		// amount.
		track_event(new MetricEventData("MysteryRewardDoublerGranted", new Dictionary<string, string>
		                                                               {
			                                                               { PARAM_TYPE, reward.MetricsIdentifier }
		                                                               }));
	}
}
