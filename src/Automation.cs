using UnityEngine;

/// <summary>
/// Milestone lines for test automation to watch for in the log.
/// </summary>
public static class Automation
{
	public static void log(string message)
	{
		Debug.Log("[Automation] " + message);
	}
}
