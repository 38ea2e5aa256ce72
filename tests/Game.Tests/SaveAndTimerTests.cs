/*
 * Checks the save queue and persisted timers across a simulated restart. SetInt queues a value
 * that SaveSystem can read back but PlayerPrefs does not yet hold; force_save_queue flushes it.
 * The restart helper then resets the engine and reloads timers, so only flushed values and
 * persisted timers survive.
 */
using System;
using System.Threading;
using CoreTech;
using UnityEngine;
using Xunit;

public class SaveAndTimerTests : GameTest
{
	// A restart as the game sees it: the engine drops its state and reads PlayerPrefs back from its
	// file; the loading screen then runs TimerManager.init.
	private static void restart()
	{
		EngineLoop.reset();
		TimerManager.init();
	}

	[Fact]
	public void a_queued_save_is_flushed_and_read_back_after_a_restart()
	{
		// A fresh GUID in each key keeps runs that share the prefs file apart.
		string key = "test::coins::" + Guid.NewGuid();
		SaveSystem.SetInt(key, 42);
		Assert.False(PlayerPrefs.HasKey(key));
		Assert.Equal(42, SaveSystem.GetInt(key, 0));

		SaveSystem.force_save_queue();
		restart();
		Assert.Equal(42, SaveSystem.GetInt(key, 0));
	}

	[Fact]
	public void a_timer_runs_out_and_a_persisted_one_survives_a_restart()
	{
		string short_id = "test::short::" + Guid.NewGuid();
		TimerManager.add_date_timer(short_id, DateTime.UtcNow.AddMilliseconds(100), false);
		Assert.True(TimerManager.get_time_remaining(short_id).TotalSeconds > 0);
		// Sleeps 150 ms of real time past a 100 ms timer; the timers run on the clock, not on
		// engine time.
		Thread.Sleep(150);
		Assert.True(TimerManager.get_time_remaining(short_id).TotalSeconds <= 0);

		string kept_id = "test::kept::" + Guid.NewGuid();
		TimerManager.add_date_timer(kept_id, DateTime.Now.AddHours(1), true);
		SaveSystem.force_save_queue();
		restart();
		// The range from 59 to 60 minutes allows for the time spent since the timer was set one
		// hour ahead.
		Assert.InRange(TimerManager.get_time_remaining(kept_id).TotalMinutes, 59.0, 60.0);

		TimerManager.clear_timer(kept_id);
		Assert.True(TimerManager.get_time_remaining(kept_id).TotalSeconds <= 0);
		SaveSystem.force_save_queue();
	}
}
