// Stands in for the maker's platform toolkit (MPTK): the platform and store this build is for
// (Android, Google Play) and the screen's aspect ratio class, from Screen's size.
using System;
using UnityEngine;

public enum Platform
{
	ANDROID,
	iPhone,
	iPad
}

public static class Platforms
{
	public static Platform platform = Platform.ANDROID;

	public static bool IsAmazon = false;

	public static bool IsAmazonUnlocked = false;

	// Android screens come in many shapes, so its layouts go by aspect ratio.
	public static bool IsPlatformAspectBased(string platform_name)
	{
		return platform_name == Platform.ANDROID.ToString();
	}
}

public enum MPTKAspectRatio
{
	Aspect4by3,
	Aspect3by2,
	Aspect16by10,
	Aspect16by9
}

public static class AspectRatios
{
	// Long side over short side, in the order of MPTKAspectRatio.
	private static readonly float[] RATIOS = { 4f / 3f, 3f / 2f, 16f / 10f, 16f / 9f };

	public static MPTKAspectRatio GetAspectRatio()
	{
		float ratio = (float)Math.Max(Screen.width, Screen.height) / Math.Max(1, Math.Min(Screen.width, Screen.height));
		int nearest = 0;
		for (int i = 1; i < RATIOS.Length; i++)
		{
			if (Math.Abs(RATIOS[i] - ratio) < Math.Abs(RATIOS[nearest] - ratio))
			{
				nearest = i;
			}
		}
		return (MPTKAspectRatio)nearest;
	}
}
