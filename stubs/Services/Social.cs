// Stands in for the engine's social/sign-in API (UnityEngine.Social, UnityEngine.SocialPlatforms,
// Game Center). No platform service is here, so no one is ever signed in.
using System;

namespace UnityEngine
{
	public static class Social
	{
		public static SocialPlatforms.ILocalUser localUser { get; } = new SocialPlatforms.LocalUser();
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
	}

	public interface ILocalUser
	{
		bool authenticated { get; }
	}

	internal class LocalUser : ILocalUser
	{
		public bool authenticated
		{
			get { return false; }
		}
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public static class GameCenterPlatform
	{
		// Not signed in: the reset fails.
		public static void ResetAllAchievements(Action<bool> callback)
		{
			callback(false);
		}
	}
}
