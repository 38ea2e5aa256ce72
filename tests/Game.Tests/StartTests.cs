using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void first_start_goes_from_the_loading_scene_to_the_game_and_shows_the_tutorial()
	{
		Program.start();

		Assert.Null(UnityEngine.Object.FindObjectOfType<LoadingScreen>());
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<Main>());
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<StartupTutorialPopUp>());
	}

	[Fact]
	public void quit_saves_and_a_later_start_restores_it_and_welcomes_back_with_balls_regained()
	{
		// The host lists this device model as one that keeps a save file of its own.
		Environment.SetEnvironmentVariable("GAME_DEVICE_MODEL", "Amazon KFOT");
		Program.start();
		EngineLoop.run_seconds(11f);
		Program.run_command("tap TutorialCloseButton", TextWriter.Null);
		// An idle interstitial starts the ad cap's timer.
		EngineLoop.run_seconds(ABVariables.IDLE_INTERSTITIAL_TIME.Value + 1f);
		Player player = Player.get_instance();
		player.change_current_bonus_currency(25, false, false, true);
		player.decrement_current_consumable(5);
		int coins = player.get_current_bonus_currency();
		Program.run_command("quit", TextWriter.Null);

		an_hour_passes();
		SaveSystem.force_save_queue();
		Program.start();

		player = Player.get_instance();
		Assert.Equal(coins, player.get_current_bonus_currency());
		Assert.Equal(player.get_max_consumable_limit(), player.get_current_consumable_count());
		Assert.NotNull(GameObject.Find("WelcomeScreen"));
		Assert.Null(UnityEngine.Object.FindObjectOfType<StartupTutorialPopUp>());
		Assert.False(PlayerPrefs.HasKey("scene0::m_current_consumable_count"));
		// The loading scene reads the ad cap's timer before the device check runs.
		Assert.True(CoreTech.TimerManager.get_time_remaining(AdSystemForPaplinko.FREQUENCY_CAP_TIMER_ID).TotalSeconds > 0);
	}
}
