using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test begins as a new launch of the game, with a save folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected string m_data_path = Path.Combine(Path.GetTempPath(), "paplinko_test_" + Guid.NewGuid().ToString("N"));

	// The launch values of the statics are recorded before any test runs.
	[ModuleInitializer]
	internal static void record_launch()
	{
		Program.reset_process();
	}

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_data_path);
		Environment.SetEnvironmentVariable("GAME_RANDOM_SEED", "1");
		Environment.SetEnvironmentVariable("GAME_DEVICE_MODEL", null);
		Program.reset_process();
	}

	// The text of the active text mesh of that name, else null.
	protected static string text(string name)
	{
		GameObject go = GameObject.Find(name);
		return go ? go.GetComponent<TextMesh>().text : null;
	}

	protected static bool shown(string name)
	{
		return GameObject.Find(name) != null;
	}

	// An hour passes after the last logoff the game saved.
	protected static void an_hour_passes()
	{
		long an_hour_ago = DateTime.Now.AddHours(-1).ToBinary();
		SaveSystem.SetInt("scene0::last_logoff_top", (int)(an_hour_ago >> 32));
		SaveSystem.SetInt("scene0::last_logoff_bot", (int)(an_hour_ago & 0xFFFFFFFF));
	}

	public void Dispose()
	{
		EngineLoop.reset();
		if (Directory.Exists(m_data_path))
		{
			Directory.Delete(m_data_path, true);
		}
	}
}
