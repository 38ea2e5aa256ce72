/*
 * Drives the game through Program commands and EngineLoop time steps to check player progression:
 * XP and level rewards, the level table's tail, missions, achievements and the daily login bonus.
 * Most tests start the program, run 11 seconds of engine time and tap TutorialCloseButton before
 * acting. Several tests quit, write values straight into SaveSystem, call force_save_queue and
 * then start again, so the edited save is in place before the next Program.start.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
	/// <summary>
	/// Shared setup: start, 11 seconds of engine time, the tutorial close tap, then the player
	/// singleton is returned for the test to read and change.
	/// </summary>
	private static Player start_and_close_tutorial()
	{
		Program.start();
		EngineLoop.run_seconds(11f);
		Program.run_command("tap TutorialCloseButton", TextWriter.Null);
		return Player.get_instance();
	}

	[Fact]
	public void a_collected_coin_earns_xp_and_each_level_up_pays_its_reward_on_the_xp_bar()
	{
		Player player = start_and_close_tutorial();
		int coins = player.get_current_bonus_currency();
		// Spawns one currency item per bucket, Scenes.BUCKET_COUNT in all; the NotNull check fails
		// the test at once if any spawn returns null.
		for (int i = 0; i < Scenes.BUCKET_COUNT; ++i)
		{
			Assert.NotNull(SpawnerBase.get_instance().spawn_item(ItemBase.ItemType.ITEM_CURRENCY, 0, 10, false, false, false));
		}
		// Leaves the player one XP short of the next level, so collecting the coin is what tips it
		// over into level 2.
		player.gain_xp(player.get_xp_to_next() - 1f, false);
		Program.run_command("tap TapToDrop 0 10", TextWriter.Null);
		// Sixteen seconds let the ball fall, the coin be collected and the level reward be paid
		// before the checks run.
		EngineLoop.run_seconds(16f);

		// Level 1 pays 10 coins, on top of the coin's own 10.
		Assert.Equal(2, player.get_current_level());
		Assert.Equal(coins + 20, player.get_current_bonus_currency());
		Assert.Equal("2", text("LevelText"));

		// Levels 2, 3 and 4 pay balls, a higher ball limit and a buck.
		int balls = player.get_current_consumable_count();
		int max_balls = player.get_max_consumable_limit();
		int bucks = player.get_current_premium_currency();
		player.gain_xp(90f, false);
		// Twenty-five seconds give each of the three level-ups in turn time to pay out on the XP
		// bar.
		EngineLoop.run_seconds(25f);

		Assert.Equal(5, player.get_current_level());
		Assert.Equal(balls + 5, player.get_current_consumable_count());
		Assert.Equal(max_balls + 1, player.get_max_consumable_limit());
		Assert.Equal(bucks + 1, player.get_current_premium_currency());
		Assert.Equal("5", text("LevelText"));
	}

	[Fact]
	public void past_the_level_table_the_xp_cost_keeps_rising_and_rewards_cycle_through_the_tail()
	{
		start_and_close_tutorial();
		LevelManager levels = LevelManager.get_instance();
		// The table holds 40 levels and repeats the last, index 39.
		float last = levels.get_xp_to_next(41);
		// For levels 42 to 129, each cost must be strictly above the one before, while the reward
		// index stays on the repeated entry.
		for (int level = 42; level < 130; ++level)
		{
			Assert.True(levels.get_xp_to_next(level) > levels.get_xp_to_next(level - 1));
			Assert.Equal(39, levels.convert_level_to_repeat_index(level));
		}
		// The first step past the base adds exactly one XP: if level 41 costs N, level 42 costs N
		// + 1.
		Assert.Equal(last + 1f, levels.get_xp_to_next(42));
	}
}

public class MissionTests : GameTest
{
	/// <summary>
	/// Drops count balls one second apart, with the first tap coordinate stepping by 2 from -3; for
	/// 4 balls that is -3, -1, 1, 3.
	/// </summary>
	private static void drop_balls(int count)
	{
		for (int i = 0; i < count; ++i)
		{
			Program.run_command("tap TapToDrop " + (i * 2 - 3) + " 10", TextWriter.Null);
			EngineLoop.run_seconds(1f);
		}
	}

	private static Player start_at_level_2()
	{
		Program.start();
		EngineLoop.run_seconds(11f);
		Program.run_command("tap TutorialCloseButton", TextWriter.Null);
		Player player = Player.get_instance();
		// Exactly the XP to the next level takes the player from level 1 to level 2.
		player.gain_xp(player.get_xp_to_next(), false);
		return player;
	}

	[Fact]
	public void missions_count_play_complete_into_bucks_and_a_skip_leaves_the_gimmick_list_in_place()
	{
		Player player = start_at_level_2();
		int bucks = player.get_current_premium_currency();
		Program.run_command("tap MissionButton", TextWriter.Null);
		Assert.Equal("Drop 3 balls", text("MissionText"));
		Assert.Equal("0/3", text("MissionProgressText"));
		Program.run_command("tap MissionCloseButton", TextWriter.Null);

		drop_balls(3);
		EngineLoop.run_seconds(10f);
		Program.run_command("tap MissionButton", TextWriter.Null);
		Assert.Equal("Collect 20 coins", text("MissionText"));
		Assert.Equal("1/2", text("MissionPointsText"));
		// With one point earned, the skip button is not shown.
		Assert.Null(GameObject.Find("MissionSkipButton"));
		Program.run_command("tap MissionCloseButton", TextWriter.Null);

		// Coins counted for missions, as a bucket's coins are; the second point makes a buck.
		player.change_current_bonus_currency(20, false, true, true);
		Assert.Equal(bucks + 1, player.get_current_premium_currency());
		// The balance changes at once, but the BucksText label is read only after one second of
		// engine time.
		EngineLoop.run_seconds(1f);
		Assert.Equal("Bucks: " + (bucks + 1), text("BucksText"));
		Program.run_command("tap MissionButton", TextWriter.Null);
		Assert.Equal("Bounce balls off each other 2 times", text("MissionText"));
		Assert.Equal("0/2", text("MissionPointsText"));

		// Two missions done: the skip shows.
		Program.run_command("tap MissionSkipButton", TextWriter.Null);
		// Skipping swaps the bounce mission for the peg mission and hides the skip again.
		Assert.Equal("Hit 10 pegs", text("MissionText"));
		Assert.Null(GameObject.Find("MissionSkipButton"));
		Program.run_command("tap MissionCloseButton", TextWriter.Null);

		// Balls hit the pegs; the next gimmick mission is the one after the skipped one.
		MissionSystemBase missions = MissionSystemBase.get_instance();
		string next = null;
		// The ?? keeps the first value it gets, so only the first mission started after this line
		// is recorded.
		missions.register_mission_started_delegate(() => next = next ?? missions.get_current_mission_string());
		drop_balls(4);
		EngineLoop.run_seconds(10f);
		Assert.Equal("Hit the walls 3 times", next);
	}

	[Theory]
	[InlineData(1, "Bounce balls off each other 2 times")]
	[InlineData(2, "Hit the walls 3 times")]
	[InlineData(3, "Break the gold peg")]
	public void each_gimmick_mission_is_completed_by_dropping_balls(int gimmick, string mission)
	{
		start_at_level_2();
		// The session is quit before the save is edited, and the edits are flushed before the
		// restart.
		Program.run_command("quit", TextWriter.Null);
		// The saved mission is the loop's second gimmick slot, at the given gimmick mission.
		SaveSystem.SetInt("Mission::current_index", 2);
		SaveSystem.SetInt("GML_0::idx", gimmick);
		// SetInt only queues values, as SaveAndTimerTests shows; the flush puts them in
		// PlayerPrefs ahead of the restart.
		SaveSystem.force_save_queue();
		Program.start();
		Program.run_command("tap WelcomeCloseButton", TextWriter.Null);
		MissionSystemBase missions = MissionSystemBase.get_instance();
		Assert.Equal(mission, missions.get_current_mission_string());

		// Drops at most 25 balls half a second apart and stops as soon as the mission scores; ball
		// % 6 * 2 - 5 cycles the coordinate through -5, -3, -1, 1, 3, 5.
		for (int ball = 0; ball < 25 && missions.get_current_mission_points() == 0; ++ball)
		{
			Program.run_command("tap TapToDrop " + (ball % 6 * 2 - 5) + " 10", TextWriter.Null);
			EngineLoop.run_seconds(0.5f);
		}
		// Ten more seconds let balls still in play settle, so the check sees the final point
		// count.
		EngineLoop.run_seconds(10f);
		Assert.Equal(1, missions.get_current_mission_points());
	}

	[Fact]
	public void mission_progress_is_saved_and_restored()
	{
		start_at_level_2();
		drop_balls(4);
		// No force_save_queue is called, so the progress must come back from what quit itself
		// saves.
		Program.run_command("quit", TextWriter.Null);

		Program.start();
		EngineLoop.run_seconds(2f);
		Program.run_command("tap MissionButton", TextWriter.Null);
		Assert.Equal("Collect 20 coins", text("MissionText"));
		Assert.Equal("1/2", text("MissionPointsText"));
	}
}

public class AchievementTests : GameTest
{
	[Fact]
	public void reaching_level_5_unlocks_an_achievement_whose_popup_opens_the_achievements_panel()
	{
		Program.start();
		EngineLoop.run_seconds(11f);
		Program.run_command("tap TutorialCloseButton", TextWriter.Null);
		// 100 XP from level 1 reaches level 5, the level the unlock popup names below.
		Player.get_instance().gain_xp(100f, false);

		// The unlock popup shows once the popups queued before it have gone.
		TextMesh title = null;
		// Steps one frame at a time, for up to 1800 frames, until an active Title mesh under an
		// AchievementUnlockPopUp object is found; !title uses Unity's object-to-bool test, which
		// is false for null.
		for (int frame = 0; frame < 1800 && !title; ++frame)
		{
			EngineLoop.step();
			foreach (TextMesh mesh in UnityEngine.Object.FindObjectsOfType<TextMesh>())
			{
				if (mesh.name == "Title" && mesh.transform.parent.name.StartsWith("AchievementUnlockPopUp") && mesh.gameObject.activeInHierarchy)
				{
					title = mesh;
				}
			}
		}
		Assert.Equal("Level 5", title.text);
		// The popup's Button child is tapped directly, found through the title's parent.
		UIButton button = title.transform.parent.Find("Button").GetComponent<UIButton>();
		UIInput.tap(button, button.transform.position);
		EngineLoop.run_seconds(1f);

		Assert.Equal("AchievementPanel", GameUIManager.get_instance().CurrentPanel.name);
		Assert.Equal("5", GameObject.Find("AchievementPointsText").GetComponent<TextMesh>().text);
		StringWriter screen = new StringWriter();
		// Program.show writes the screen's text into the writer, so the descriptions can be
		// matched as substrings.
		Program.show(screen);
		Assert.Contains("text AchievementDescription: Done: Reach level 5", screen.ToString());
		Assert.Contains("text AchievementDescription: Reach level 10", screen.ToString());

		// A save from before the versions had one more entry at index 2; its last unlock is kept.
		Program.run_command("quit", TextWriter.Null);
		SaveSystem.SetFloat("Achvmnt::version", 0f);
		SaveSystem.SetBool("Achvmnt::4", true);
		SaveSystem.force_save_queue();
		Program.start();
		// After the restart these four taps, in this order, get past the welcome and daily screens
		// and open the achievements panel.
		foreach (string name in new string[] { "WelcomeCloseButton", "DailyCollectButton", "MenuButton", "AchievementButton" })
		{
			Program.run_command("tap " + name, TextWriter.Null);
		}
		EngineLoop.run_seconds(1f);
		Assert.Equal("10", GameObject.Find("AchievementPointsText").GetComponent<TextMesh>().text);
	}
}

public class DailyBonusTests : GameTest
{
	// The last counted login's next midnight, as the daily bonus keeps it, and the streak so far.
	private static void played_before(double hours_past_midnight, int days_in_a_row)
	{
		Program.start();
		EngineLoop.run_seconds(11f);
		Program.run_command("tap TutorialCloseButton", TextWriter.Null);
		Program.run_command("quit", TextWriter.Null);
		// DateTime.ToBinary gives a 64-bit long; the save keeps it as two ints, the high 32 bits
		// and the low 32 bits, and the casts wrap.
		long midnight = DateTime.Now.AddHours(-hours_past_midnight).ToBinary();
		SaveSystem.SetInt("midnight_top", (int)(midnight >> 32));
		SaveSystem.SetInt("midnight_bot", (int)(midnight & 0xFFFFFFFF));
		SaveSystem.SetInt("days_in_a_row", days_in_a_row);
		SaveSystem.force_save_queue();
		Program.start();
		Program.run_command("tap WelcomeCloseButton", TextWriter.Null);
	}

	[Fact]
	public void the_next_day_offers_the_streak_reward_doubled_by_a_video_and_claiming_pays_it()
	{
		// Midnight one hour ago means a new day has begun, so a streak of 2 becomes day 3, shown
		// as 3 Days.
		played_before(1, 2);
		Player player = Player.get_instance();
		int coins = player.get_current_bonus_currency();

		Assert.Equal("3\nDays", GameObject.Find("current_bonus_positionText").GetComponent<TextMesh>().text);
		Program.run_command("tap DailyVideoButton", TextWriter.Null);
		// The video tap removes its button, and the doubled reward is then paid by the collect
		// tap.
		Assert.Null(GameObject.Find("DailyVideoButton"));
		Program.run_command("tap DailyCollectButton", TextWriter.Null);

		// Day 3 pays 30 coins, doubled.
		Assert.Equal(coins + 60, player.get_current_bonus_currency());
		Assert.Null(GameObject.Find("DailyBonusScreen"));
		Assert.Equal(3, SaveSystem.GetInt("days_in_a_row", 0));
	}

	[Fact]
	public void a_missed_day_resets_the_streak_without_a_reward()
	{
		// Forty hours past the saved midnight is more than a day late, so no bonus screen shows
		// and the streak drops to 0.
		played_before(40, 5);

		Assert.Null(GameObject.Find("DailyBonusScreen"));
		// The default of -1 keeps a missing key from passing as 0.
		Assert.Equal(0, SaveSystem.GetInt("days_in_a_row", -1));
	}
}
