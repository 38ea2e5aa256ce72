/*
 * Sends messages to the engine log only when DebugManager.LogLevel is at or below the message's
 * level.
 */
using UnityEngine;

/// <summary>
/// Logging that follows DebugManager.LogLevel.
/// </summary>
public static class TSDebug
{
	public static void Log(string message)
	{
		if (DebugManager.LogLevel <= LogLevel.Verbose)
		{
			Debug.Log(message);
		}
	}

	public static void LogWarning(string message)
	{
		if (DebugManager.LogLevel <= LogLevel.Warning)
		{
			Debug.LogWarning(message);
		}
	}
}
