// Stands in for the Unity engine's SystemInfo: the device model is the setting GAME_DEVICE_MODEL,
// else "n/a" (Unity's answer where a value is not known).
using System;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel
		{
			get { return Environment.GetEnvironmentVariable("GAME_DEVICE_MODEL") ?? "n/a"; }
		}
	}
}
