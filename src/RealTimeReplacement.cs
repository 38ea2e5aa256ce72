using UnityEngine;

/// <summary>
/// Seconds since Main started, on the engine's real-time clock, so it runs on while timeScale is 0.
/// </summary>
public static class RealTimeReplacement
{
	private static float s_start_time;

	public static float real_time_since_startup
	{
		get { return Time.realtimeSinceStartup - s_start_time; }
	}

	public static void set_start_time()
	{
		s_start_time = Time.realtimeSinceStartup;
	}
}
