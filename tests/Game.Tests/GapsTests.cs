/*
 * Two rules are checked through the running game. xUnit builds a new instance for each test, so
 * each one starts the program, runs 11 seconds and taps TutorialCloseButton. With the buckets
 * emptied, 70 seconds on HelpPanel must add no item and 61 more on MainPanel exactly one. Of two
 * queued Achievement_Unlock popups, the second stays inactive until the first is destroyed.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules that hung on a part nothing called.
/// </summary>
public class GapsTests : GameTest
{
	public GapsTests()
	{
		Program.start();
		EngineLoop.run_seconds(11f);
		Program.run_command("tap TutorialCloseButton", TextWriter.Null);
	}

	[Fact]
	public void the_item_timer_stands_still_while_a_menu_is_open()
	{
		SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
		spawner.destroy_all(true, true, true, true);

		GameUIManager.get_instance().BringIn("HelpPanel");
		EngineLoop.run_seconds(70f);
		Assert.Equal(0, spawner.get_number_of_spawns());

		GameUIManager.get_instance().BringIn("MainPanel");
		EngineLoop.run_seconds(61f);
		Assert.Equal(1, spawner.get_number_of_spawns());
	}

	[Fact]
	public void closing_the_active_popup_starts_the_next_queued_one_at_once()
	{
		GameUIManagerPaplinko ui = GameUIManagerPaplinko.get_instance_paplinko();
		GameObject first = ui.popup_event(PopUpManager.PopUpEvent.Achievement_Unlock);
		GameObject second = ui.popup_event(PopUpManager.PopUpEvent.Achievement_Unlock);
		Assert.False(second.activeSelf);

		ui.destroy_active_popup(first);

		Assert.True(second.activeSelf);
	}
}
