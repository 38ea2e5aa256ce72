/*
 * Host-side tests drive the game through Program.run_command taps and keys, EngineLoop time and
 * the GameTest helpers shown, text and an_hour_passes. The tests then read UI and manager state.
 * xUnit builds a new instance for each test, so the constructor starts the program, runs past the
 * tutorial and subscribes to interstitial displays before any test body runs. Several tests quit
 * and restart the program to check that settings, read markers and popup counts persist. Loops
 * that wait for an event are bounded at 600 steps so a missing event fails an assert instead of
 * hanging.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Ads, popups and menus from the host: out of balls, rewarded balls, interstitials, the back and
/// menu keys, options, the pop-out menu, help tips and the rare-prize zoom.
/// </summary>
public class MiscTests : GameTest
{
	/// <summary>
	/// Counts OnInterstitialDisplayedEvent raises seen by this instance; it starts at zero, so
	/// tests assert absolute counts such as 1.
	/// </summary>
	private int m_interstitials;

	public MiscTests()
	{
		Program.start();
		EngineLoop.run_seconds(11f);
		Program.run_command("tap TutorialCloseButton", TextWriter.Null);
		EngineLoop.run_seconds(3f);
		// Subscribed last, after the startup runs and the tutorial tap, so interstitials shown
		// during startup are not counted.
		AdSystem.OnInterstitialDisplayedEvent += count_interstitial;
	}

	private void count_interstitial()
	{
		++m_interstitials;
	}

	[Fact]
	public void out_of_balls_opens_the_respawn_popup_whose_video_grants_balls_or_a_failure_popup()
	{
		Player player = Player.get_instance();
		// Leaves exactly one ball: with 20 balls, 19 are taken, and the drop below spends the
		// last, so the respawn popup is up 8 seconds later.
		player.decrement_current_consumable(player.get_current_consumable_count() - 1);
		Program.run_command("tap TapToDrop 1 10", TextWriter.Null);
		EngineLoop.run_seconds(8f);
		Assert.True(shown("RespawnPopup"));

		// With no ad available, the free-balls button opens the generic popup instead, closed here
		// with its OK button so the respawn popup can be used again.
		AdSystem.s_ads_available = false;
		Program.run_command("tap RespawnFreeBallsButton", TextWriter.Null);
		Assert.True(PopUpContainer.get_instance().GenericPopup.IsShowing);
		Program.run_command("tap GenericOkButton", TextWriter.Null);

		AdSystem.s_ads_available = true;
		Program.run_command("tap RespawnFreeBallsButton", TextWriter.Null);
		// A single step after the tap is enough: the count was 0, so it must now equal
		// DefaultReward exactly.
		EngineLoop.step();
		Assert.Equal(IncentiveRewardBalls.Instance.DefaultReward, player.get_current_consumable_count());
		Assert.False(shown("RespawnPopup"));
		// The balls fly off to the balls display for a moment.
		Assert.Equal(IncentiveRewardBalls.Instance.DefaultReward.ToString(), text("FreeBallsFlyOffText"));
		EngineLoop.run_seconds(3f);
		Assert.Null(text("FreeBallsFlyOffText"));
		// The press is also tracked as a ButtonPressed metric carrying the OhNoScreen value.
		Assert.Contains(Metrics.s_tracked_events, e => e.m_action == "ButtonPressed" && e.m_data.ContainsValue("OhNoScreen"));
	}

	[Fact]
	public void the_idle_interstitial_waits_for_no_touches_then_the_cooldown()
	{
		// Two MenuButton taps at idle_time − 10 s reset the idle clock. idle_time − 5 s after them
		// there is still no ad, and idle_time + 5 s after them there is one. A further idle_time +
		// 1 s brings no second ad, which the cooldown holds.
		int idle_time = ABVariables.IDLE_INTERSTITIAL_TIME.Value;
		EngineLoop.run_seconds(idle_time - 10f);
		Program.run_command("tap MenuButton", TextWriter.Null);
		Program.run_command("tap MenuButton", TextWriter.Null);
		EngineLoop.run_seconds(idle_time - 5f);
		Assert.Equal(0, m_interstitials);

		EngineLoop.run_seconds(10f);
		Assert.Equal(1, m_interstitials);
		EngineLoop.run_seconds(idle_time + 1f);
		Assert.Equal(1, m_interstitials);
	}

	[Fact]
	public void the_back_key_closes_a_popup_then_asks_to_quit_and_yes_quits_behind_a_dark_screen()
	{
		// The menu key opens the menu whose OptionsButton leads to the options screen; the first
		// Escape must only close that screen.
		Program.run_command("key Menu", TextWriter.Null);
		Program.run_command("tap OptionsButton", TextWriter.Null);
		Assert.True(shown("OptionsScreen"));
		Program.run_command("key Escape", TextWriter.Null);
		Assert.False(shown("OptionsScreen"));

		EngineLoop.run_seconds(1f);
		// With nothing left open, Escape now asks to quit through ExitPopup instead of closing
		// anything.
		Program.run_command("key Escape", TextWriter.Null);
		Assert.True(shown("ExitPopup"));
		Program.run_command("tap ExitYesButton", TextWriter.Null);
		// Yes quits, covers the game with BlackOutScreen and pauses it.
		Assert.True(Application.has_quit);
		Assert.True(shown("BlackOutScreen"));
		Assert.True(GamePaplinko.get_instance_paplinko().is_paused());
	}

	[Fact]
	public void the_options_switches_are_kept_after_a_restart()
	{
		Program.run_command("key Menu", TextWriter.Null);
		Program.run_command("tap OptionsButton", TextWriter.Null);
		Program.run_command("tap SoundSwitch", TextWriter.Null);
		Program.run_command("tap NotificationsSwitch", TextWriter.Null);
		Program.run_command("tap HelpTipsSwitch", TextWriter.Null);
		// A quit and a fresh start must read back all three switches, so each was turned off
		// before the restart.
		Program.run_command("quit", TextWriter.Null);
		Program.start();

		Assert.False(SoundManagerPaplinko.get_instance().is_sound_on());
		Assert.False(NotificationsManager.are_notifications_on());
		Assert.False(GameUIManager.get_instance().helptips_enabled());
		// The switch is found by name among every UIStateToggleBtn; its shown state must also read
		// Off, not only the stored setting.
		UIStateToggleBtn help_switch = System.Array.Find(Object.FindObjectsOfType<UIStateToggleBtn>(), s => s.name == "HelpTipsSwitch");
		Assert.Equal("Off", help_switch.get_state_name());
	}

	[Fact]
	public void a_menu_badge_shows_on_the_menu_button_until_its_entry_is_opened()
	{
		PopOutMenu menu = Object.FindObjectOfType<PopOutMenu>();
		// Turning on the PRIZES notification shows a badge on the closed menu's button; opening
		// the menu shows it on the prizes entry, and the menu key then hides it.
		menu.toggle_menu_notification(PopOutMenu.PopOutMenuButtonType.PRIZES, true);
		Assert.True(shown("MenuBadge"));

		Program.run_command("tap MenuButton", TextWriter.Null);
		Assert.True(shown("PrizesBadge"));
		Program.run_command("key Menu", TextWriter.Null);
		Assert.False(shown("PrizesBadge"));
	}

	[Fact]
	public void a_resume_welcomes_back_only_with_balls_regained_and_the_back_key_closes_the_welcome_first()
	{
		// A pause and resume with no time between them regains no balls, so no welcome is shown;
		// after an hour it is.
		Program.run_command("pause", TextWriter.Null);
		Program.run_command("resume", TextWriter.Null);
		Assert.False(shown("WelcomeScreen"));
		Program.run_command("pause", TextWriter.Null);
		an_hour_passes();
		Program.run_command("resume", TextWriter.Null);
		Assert.True(shown("WelcomeScreen"));
		// Escape closes the welcome without also opening ExitPopup, so the welcome takes the back
		// key first.
		Program.run_command("key Escape", TextWriter.Null);
		Assert.False(shown("WelcomeScreen"));
		Assert.False(shown("ExitPopup"));
	}

	[Fact]
	public void a_ball_landing_on_a_rare_prize_slows_time_zooms_the_camera_and_banks_if_the_prize_is_taken()
	{
		// Every bucket gets a RarePrize child whose ItemPaplinko fields are set by name to
		// ITEM_PRIZE with identifier 3, so the ball must land on one.
		foreach (Bucket bucket in Object.FindObjectsOfType<Bucket>())
		{
			GameObject prize = Scenes.obj("RarePrize", bucket.gameObject);
			ItemPaplinko item = Scenes.add<ItemPaplinko>(prize);
			Scenes.set(item, "m_item_type", ItemBase.ItemType.ITEM_PRIZE);
			Scenes.set(item, "m_item_identifier", 3);
		}
		Program.run_command("tap TapToDrop 1 10", TextWriter.Null);
		// Steps at most 600 frames, stopping as soon as time slows below normal speed.
		for (int i = 0; i < 600 && Time.timeScale == 1f; ++i)
		{
			EngineLoop.step();
		}

		Assert.True(Time.timeScale < 1f);
		// A zoom that is not yet complete shows that the zoom has started and is still running.
		Assert.False(CameraEffectManager.get_instance().get_zoom_comlete());

		// Another ball takes the prize first: this one banks all the same.
		foreach (Bucket bucket in Object.FindObjectsOfType<Bucket>())
		{
			// Each RarePrize is removed while the ball is still slowed; after 5 seconds no
			// consumable is left in play, so the ball still banked.
			Object.Destroy(bucket.transform.Find("RarePrize").gameObject);
		}
		EngineLoop.run_seconds(5f);
		Assert.Equal(0, SpawnerPaplinko.get_instance_paplinko().get_current_consumables());
	}

	[Fact]
	public void more_games_shows_an_uncounted_interstitial_online_and_the_no_internet_popup_offline()
	{
		// More Games raises one interstitial, yet the Idle placement can still show one, so this
		// ad does not start the interstitial cooldown.
		Program.run_command("tap MoreGamesContextButton", TextWriter.Null);
		Assert.Equal(1, m_interstitials);
		Assert.True(AdSystemForPaplinko.can_show_interstitial(AdSystemForPaplinko.InterstitialPlacements.Idle));

		// Offline, the same button shows NoInternetPopup and no interstitial; Escape plus one step
		// removes the popup.
		NetworkStateManager.isConnected = false;
		Program.run_command("tap MoreGamesContextButton", TextWriter.Null);
		Assert.Equal(1, m_interstitials);
		Assert.True(shown("NoInternetPopup(Clone)"));
		Program.run_command("key Escape", TextWriter.Null);
		EngineLoop.step();
		Assert.False(shown("NoInternetPopup(Clone)"));
	}

	[Fact]
	public void a_help_tip_shows_beside_the_star_until_tapped_unless_tips_are_off()
	{
		GameUIManagerPaplinko ui = GameUIManagerPaplinko.get_instance_paplinko();
		// The COMBO_BREAKER tip is asked for and, after 10 seconds and a star tap, its text is
		// shown; tapping the tip removes it within one step.
		ui.display_help_message(HelpTipManager.HelpItemTypes.COMBO_BREAKER, false);
		EngineLoop.run_seconds(10f);
		Program.run_command("tap StarButton", TextWriter.Null);
		Assert.Equal("Tip: combo breaker", GameObject.Find("HelpTipText").GetComponent<TextMesh>().text);
		Program.run_command("tap HelpTipButton", TextWriter.Null);
		EngineLoop.step();
		Assert.Null(GameObject.Find("HelpTipText"));

		// With help tips switched off, the same request shows nothing after 10 seconds.
		Object.FindObjectOfType<OptionsScreen>().toggle_help_on_off();
		ui.display_help_message(HelpTipManager.HelpItemTypes.COMBO_BREAKER, false);
		EngineLoop.run_seconds(10f);
		Assert.Null(GameObject.Find("HelpTipText"));
	}

	[Fact]
	public void closing_the_out_of_balls_popup_shows_an_interstitial_then_the_cooldown_holds_the_next()
	{
		GamePaplinko.get_instance_paplinko().increment_number_of_runs();
		Player player = Player.get_instance();
		// Each round spends a last ball and closes the respawn popup. The count staying at 1 after
		// the second close shows the cooldown held that interstitial.
		for (int round = 0; round < 2; ++round)
		{
			player.decrement_current_consumable(player.get_current_consumable_count() - 1);
			Program.run_command("tap TapToDrop 1 10", TextWriter.Null);
			EngineLoop.run_seconds(8f);
			Assert.True(shown("RespawnPopup"));
			Program.run_command("tap RespawnCloseButton", TextWriter.Null);
			Assert.Equal(1, m_interstitials);
			// Two balls are added back; the next round's decrement again leaves exactly one
			// whatever the count.
			player.increment_current_consumable(2, false, true);
		}
	}

	[Fact]
	public void the_debug_cheat_menu_opens_and_its_cheats_work()
	{
		Program.run_command("tap CheatMenu", TextWriter.Null);
		Assert.True(shown("CheatList"));
		// Finds the TextMesh whose text is the label and takes the UIListItem on its parent; a
		// missing label makes Array.Find return null and the lookup throw.
		System.Func<string, UIListItem> cheat = label => System.Array.Find(Object.FindObjectsOfType<TextMesh>(), t => t.text == label).transform.parent.GetComponent<UIListItem>();
		int coins = Player.get_instance().get_current_bonus_currency();
		UIInput.tap(cheat("Add 1000 Coins"), Vector3.zero);
		Assert.Equal(coins + 1000, Player.get_instance().get_current_bonus_currency());
		// A power cheat is free: at 0 bucks Point Boost still starts.
		Assert.Equal(0, Player.get_instance().get_current_premium_currency());
		UIInput.tap(cheat("Point Boost"), Vector3.zero);
		EngineLoop.step();
		// One step after the tap, the power timer names the boost, showing it started without any
		// bucks.
		Assert.Equal("Point Boost", text("PowerTimerName"));
	}

	[Fact]
	public void the_help_screen_opens_from_options_turns_to_a_topic_and_keeps_it_read()
	{
		Program.run_command("key Menu", TextWriter.Null);
		Program.run_command("tap OptionsButton", TextWriter.Null);
		// Help opened from options swaps the current panel to HelpPanel and closes the options
		// screen.
		Program.run_command("tap HelpMenuButton", TextWriter.Null);
		Assert.Equal("HelpPanel", GameUIManager.get_instance().CurrentPanel.name);
		Assert.False(shown("OptionsScreen"));

		Program.run_command("tap BtnPrizes", TextWriter.Null);
		EngineLoop.step();
		// The Prizes topic scrolls the help list to two thirds, checked to 3 decimal places.
		Assert.Equal(2f / 3f, Object.FindObjectOfType<HelpScreen>().GetComponentInChildren<UIScrollList>().ScrollPosition, 3);
		Program.run_command("key Escape", TextWriter.Null);
		Assert.Equal("MainPanel", GameUIManager.get_instance().CurrentPanel.name);

		// After a restart, BtnPrizes has lost its New marker because it was read, while the unread
		// BtnPegs still shows one.
		Program.run_command("quit", TextWriter.Null);
		Program.start();
		UIButton[] buttons = Object.FindObjectsOfType<UIButton>();
		Assert.False(System.Array.Find(buttons, b => b.name == "BtnPrizes").transform.Find("New").GetComponent<Renderer>().enabled);
		Assert.True(System.Array.Find(buttons, b => b.name == "BtnPegs").transform.Find("New").GetComponent<Renderer>().enabled);
	}
	[Fact]
	public void the_rate_us_popup_waits_for_the_level_up_then_shows_once_and_later_or_rate_closes_it()
	{
		// Two level gains while it waits (levels 3 and 4) show it once.
		Player player = Player.get_instance();
		// Three full XP gains reach level 4; the popup is not up 3 seconds later but is 15 seconds
		// after that, and its times-shown count is saved as 1.
		player.gain_xp(player.get_xp_to_next(), false);
		player.gain_xp(player.get_xp_to_next(), false);
		player.gain_xp(player.get_xp_to_next(), false);
		Assert.Equal(4, player.get_current_level());
		EngineLoop.run_seconds(3f);
		Assert.False(shown("RateUsPopup"));
		EngineLoop.run_seconds(15f);
		Assert.True(shown("RateUsPopup"));
		Assert.Equal(1, SaveSystem.GetInt("RateUs::TimesShown", 0));
		Program.run_command("tap RateUsLaterButton", TextWriter.Null);
		Assert.False(shown("RateUsPopup"));

		// "Later" lets it come back at the next level; "Rate" opens the store page and ends it.
		player.gain_xp(player.get_xp_to_next(), false);
		EngineLoop.run_seconds(15f);
		Assert.True(shown("RateUsPopup"));
		Program.run_command("tap RateUsButton", TextWriter.Null);
		Assert.False(shown("RateUsPopup"));
		// Rate opens exactly one URL, and a later level gain shows the popup no more.
		Assert.Single(Application.opened_urls);
		player.gain_xp(player.get_xp_to_next(), false);
		EngineLoop.run_seconds(15f);
		Assert.False(shown("RateUsPopup"));
	}
	[Fact]
	public void the_first_visit_to_the_prizes_shows_a_help_popup_whose_star_walks_then_a_tap_closes_it()
	{
		// First visit: the first help text shows by 1.5 seconds and gives way to the second by
		// 5.5; one tap and a step remove the popup.
		Program.run_command("tap PrizesButton", TextWriter.Null);
		EngineLoop.run_seconds(1.5f);
		Assert.True(shown("PrizesHelpPopUpFirstText"));
		EngineLoop.run_seconds(4f);
		Assert.False(shown("PrizesHelpPopUpFirstText"));
		Assert.True(shown("PrizesHelpPopUpSecondText"));
		Program.run_command("tap PrizesHelpPopUpButton", TextWriter.Null);
		EngineLoop.step();
		Assert.Null(GameObject.Find("PrizesHelpPopUp(Clone)"));

		// After leaving and coming back, no help popup appears, so it is shown on the first visit
		// only.
		Program.run_command("tap PrizesBackButton", TextWriter.Null);
		Program.run_command("tap PrizesButton", TextWriter.Null);
		EngineLoop.run_seconds(1.5f);
		Assert.Null(GameObject.Find("PrizesHelpPopUp(Clone)"));
	}
	[Fact]
	public void the_sound_switch_silences_the_effects_and_the_music_switch_the_music()
	{
		// Music must already be playing, and a dropped ball must play the peg-hit clip, before
		// either switch is turned off.
		AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		Program.run_command("tap TapToDrop 1 10", TextWriter.Null);
		EngineLoop.run_seconds(8f);
		Assert.Contains("SOUND_PEGGLE_HIT", AudioSource.played_clips);

		Program.run_command("key Menu", TextWriter.Null);
		Program.run_command("tap OptionsButton", TextWriter.Null);
		Program.run_command("tap SoundSwitch", TextWriter.Null);
		Program.run_command("tap MusicSwitch", TextWriter.Null);
		// The played list is cleared after both switches are off, so only sounds from the second
		// drop are counted.
		AudioSource.played_clips.Clear();
		Program.run_command("key Escape", TextWriter.Null);
		Assert.False(music.isPlaying);
		Program.run_command("tap TapToDrop 1 10", TextWriter.Null);
		EngineLoop.run_seconds(8f);
		Assert.Empty(AudioSource.played_clips);
	}
	[Fact]
	public void a_new_high_score_pops_up_once_the_count_stops_and_not_again_before_a_miss()
	{
		Program.run_command("tap TapToDrop 1 10", TextWriter.Null);
		bool shown = false;
		// Steps at most 600 frames until the high score popup appears; at that moment the current
		// score equals the high score.
		for (int i = 0; i < 600 && !shown; ++i)
		{
			EngineLoop.step();
			shown = GameObject.Find("HighScorePopUpText") != null;
		}
		Assert.True(shown);
		Assert.Equal(GamePaplinko.get_instance_paplinko().get_high_score(), GamePaplinko.get_instance_paplinko().get_current_score());
		EngineLoop.run_seconds(5f);

		float high_score = GamePaplinko.get_instance_paplinko().get_high_score();
		Program.run_command("tap TapToDrop 1 10", TextWriter.Null);
		// Over the whole 600 frames of the second drop the popup never appears, even though the
		// high score rises again.
		for (int i = 0; i < 600; ++i)
		{
			EngineLoop.step();
			Assert.Null(GameObject.Find("HighScorePopUpText"));
		}
		Assert.True(GamePaplinko.get_instance_paplinko().get_high_score() > high_score);
	}
}
