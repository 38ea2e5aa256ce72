// Stands in for the ad-mediation SDK (banners, interstitials, rewarded videos, the quit ad).
// It draws nothing: a show raises the events a network raises around an ad it has shown, or the
// failed event when ads are unavailable (AdSystem.s_ads_available, a setting for the host and tests).
// It keeps the placements it showed and whether the banner is up, as a player would have seen them.
using System;
using System.Collections.Generic;
using UnityEngine;

public struct RewardInfo
{
	public int m_reward_amount;
	public string m_placement_alias;
	public bool m_is_offerwall;
}

public static class AdSystem
{
	public delegate void RewardGrantedHandler(ref RewardInfo info);

	// Every rewarded placement is set up to grant one unit; the game sizes video rewards itself.
	private const int PLACEMENT_REWARD = 1;
	private const string OFFER_WALL_POSTFIX = "_offer_wall";

	public static bool s_ads_available = true;
	public static List<string> s_shown = new List<string>();
	public static bool s_banner_shown;

	public static string quit_interstitial_placement = string.Empty;

	public static event Action OnInterstitialDisplayedEvent;
	public static event Action OnInterstitialDismissedEvent;
	public static event Action OnInterstitialFailedEvent;
	public static event Action OnInterstitialQuitCancelledEvent;
	public static event Action OnIncentivizedDisplayedEvent;
	public static event Action OnIncentivizedDismissedEvent;
	public static event Action OnIncentivizedFailedEvent;
	public static event RewardGrantedHandler OnRewardGrantedEvent;

	// Profiles, caching and banner placements only shape what a network would draw; here nothing is drawn.
	public static void request_profile(string profile_name)
	{
	}

	public static void cache_interstitial(string placement)
	{
	}

	public static void enable_banner(string placement)
	{
	}

	public static void show_banner()
	{
		s_banner_shown = s_ads_available;
	}

	public static void hide_banner()
	{
		s_banner_shown = false;
	}

	public static void next_banner()
	{
	}

	public static void show_interstitial(string placement)
	{
		if (!s_ads_available)
		{
			OnInterstitialFailedEvent?.Invoke();
			return;
		}
		s_shown.Add(placement);

		OnInterstitialDisplayedEvent?.Invoke();
		OnInterstitialDismissedEvent?.Invoke();
	}

	public static void show_incentivized(string placement_alias)
	{
		if (!s_ads_available)
		{
			OnIncentivizedFailedEvent?.Invoke();
			return;
		}
		s_shown.Add(placement_alias);

		OnIncentivizedDisplayedEvent?.Invoke();

		RewardInfo info = new RewardInfo();
		info.m_reward_amount = PLACEMENT_REWARD;
		info.m_placement_alias = placement_alias;
		info.m_is_offerwall = placement_alias.EndsWith(OFFER_WALL_POSTFIX);
		OnRewardGrantedEvent?.Invoke(ref info);

		OnIncentivizedDismissedEvent?.Invoke();
	}

	// Shows the quit ad, then quits; nobody is there to back out of it, so the quit is never
	// cancelled.
	public static void quit_game()
	{
		show_interstitial(quit_interstitial_placement);
		Application.Quit();
	}
}
