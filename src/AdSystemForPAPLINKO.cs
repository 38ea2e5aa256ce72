/*
 * Decides when interstitial ads may show and asks AdSystem to show them, keeping a cooldown, a
 * per-session count and a frequency cap that is saved between runs. Start wires everything up: it
 * reads purchase state to disable ads, requests an ad profile, caches placements, reads the A/B
 * values and subscribes to ad, touch and resume events. Each show path checks
 * can_show_interstitial, stores the placement name in s_last_placement_shown and calls
 * AdSystem.show_interstitial. The displayed listener then uses that name to start the cooldown and
 * raise the counts, so only ads requested that way are counted. Update runs an idle timer that
 * touches reset and ads pause. Most state is static and shared by all instances.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CoreTech;

public class AdSystemForPaplinko : MonoBehaviour
{
	/// <summary>
	/// Added to a placement name when the A/B values enable video for it, so a name "p" becomes
	/// "p_video".
	/// </summary>
	public const string VIDEO_INTERSTITIAL_POSTFIX = "_video";

	public const string DEFAULT_BANNER = "default";

	public const string MORE_GAMES_INTERSTITIAL = "more_games";

	/// <summary>
	/// Save key for the count of ads shown in the current cap window, so the count survives
	/// restarts. The timer id below names the TimerManager timer that bounds that window.
	/// </summary>
	public const string FREQUENCY_CAP_TIMES_SHOWN_KEY = "AdSystem::global_frequency_cap_times_shown";
	public const string FREQUENCY_CAP_TIMER_ID = "AdSystem::global_frequency_cap_timer";	

	public enum InterstitialPlacements
	{
		OutOfBalls,
		GameLaunch,
		GameQuit,
		Idle
	}

	/// <summary>
	/// Gives the names used to look up each placement's A/B settings (enabled, minimum level). A
	/// placement missing here is always refused by can_show_interstitial.
	/// </summary>
	private static readonly Dictionary<AdSystemForPaplinko.InterstitialPlacements, string> PLACEMENT_ENUM_TO_NAMES = new Dictionary<AdSystemForPaplinko.InterstitialPlacements, string>()
	{
		{AdSystemForPaplinko.InterstitialPlacements.OutOfBalls, "out_of_balls"},
		{AdSystemForPaplinko.InterstitialPlacements.GameLaunch, "intro"},
		{AdSystemForPaplinko.InterstitialPlacements.GameQuit, "games_exit"},
		{AdSystemForPaplinko.InterstitialPlacements.Idle, "idle"}
	};
	
	/// <summary>
	/// True while an ad is on screen, which stops the idle counter.
	/// </summary>
	private bool m_idle_timer_paused;
	private float m_idle_interstitial_counter;
	/// <summary>
	/// Seconds without a touch before an idle ad is tried. It starts at int.MaxValue, so the idle
	/// check cannot pass until Start reads the A/B value.
	/// </summary>
	private static int s_variable_idle_interstitial_time = int.MaxValue;
	
	/// <summary>
	/// Time.time value that must be passed before a non-quit interstitial can show again. The
	/// displayed listener sets it to the current time plus the cooldown.
	/// </summary>
	private static float s_time_until_interstitial_can_show = 0f;
	private static int s_session_interstitial_display_count = 0;
	/// <summary>
	/// Name of the placement just requested. A non-empty value tells the displayed listener the ad
	/// came from this class. It is cleared on display or failure.
	/// </summary>
	private static string s_last_placement_shown = string.Empty;

	private static int s_frequency_cap_interstitial_display_count = 0;
	private static TimeSpan s_global_frequency_cap_time_block;
	/// <summary>
	/// A negative cap, including the -1 held before Start runs, turns the frequency-cap check off.
	/// </summary>
	private static int s_global_frequency_cap = -1;

	private static bool s_has_shown_out_of_resource_interstitial = false;

	/// <summary>
	/// Set from any past purchase. It blocks every interstitial and adds ".NoAds" to the profile
	/// name.
	/// </summary>
	private static bool s_ads_disabled = false;

	private void Start()
	{			
		// Set before refresh_ad_profile so the first profile request already carries ".NoAds"
		// after a purchase.
		s_ads_disabled = IAPManager.Instance.MadePurchaseEver;
		
		if(!IAPManager.Instance.MadePurchaseEver)
		{
			// Only listens for purchases while none has been made. The handler unsubscribes
			// itself, so it runs once.
			IAPManager.Instance.on_purchase_successful_event += purchase_successful_event;
		}
		
		refresh_ad_profile();
		
		AdSystem.hide_banner();
		
		cache_all_interstitials();

		s_variable_idle_interstitial_time = ABVariables.IDLE_INTERSTITIAL_TIME.Value;

		AdSystem.OnInterstitialDisplayedEvent += on_interstitial_displayed_listener;
		AdSystem.OnInterstitialDismissedEvent += on_interstitial_dismissed_listener;
		AdSystem.OnInterstitialFailedEvent += on_interstitial_failed_listener;
		AdSystem.OnIncentivizedDisplayedEvent += on_incentivized_displayed_listener;
		AdSystem.OnIncentivizedDismissedEvent += on_incentivized_dismissed_listener;
		AdSystem.OnIncentivizedFailedEvent += on_incentivized_failed_listener;
		
		InputManager.OnTouchResultEvent += on_touched_event_listener;
		SessionManager.OnApplicationResumeEvent += 	on_application_resume;

		// The quit placement is handed to AdSystem only when enabled, with the video postfix if
		// video is on. Otherwise the value is left unchanged.
		if(ABVariables.is_interstitial_placement_enabled(ABVariables.GAME_QUIT_PLACEMENT))
		{
			if(ABVariables.is_interstitial_placement_video_enabled(ABVariables.GAME_QUIT_PLACEMENT))
			{
				AdSystem.quit_interstitial_placement = ABVariables.GAME_QUIT_PLACEMENT + VIDEO_INTERSTITIAL_POSTFIX;
			}
			else
			{
				AdSystem.quit_interstitial_placement = ABVariables.GAME_QUIT_PLACEMENT;
			}
		}
		
		// A missing save gives a count of 0.
		s_frequency_cap_interstitial_display_count = SaveSystem.GetInt(FREQUENCY_CAP_TIMES_SHOWN_KEY, 0);
		s_global_frequency_cap = ABVariables.GLOBAL_FREQUENCY_CAP_LIMIT.Value;
		s_global_frequency_cap_time_block = TimeSpan.FromMinutes(ABVariables.GLOBAL_FREQUENCY_CAP_TIME.Value);
	}
	
	/// <summary>
	/// Builds the profile name from platform and ad state. For example, Amazon Unlocked with ads
	/// disabled gives "Paplinko.AmazonUnlocked.NoAds", and Google Play gives "Paplinko.GooglePlay".
	/// Platforms not listed get no platform part.
	/// </summary>
	public static void refresh_ad_profile()
	{
		string profile_name = "Paplinko"; 
		
		if(Platforms.platform == Platform.ANDROID)
		{
			if(Platforms.IsAmazon)
			{
				profile_name += ".Amazon";
				
				if(Platforms.IsAmazonUnlocked)
				{
					profile_name += "Unlocked";
				}
			}
			else
			{
				profile_name += ".GooglePlay";
			}
		}
		else if(Platforms.platform == Platform.iPhone)
		{
			profile_name += ".iPhone";
		}
		else if(Platforms.platform == Platform.iPad)
		{
			profile_name += ".iPad";
		}
		
		if(s_ads_disabled)
		{
			profile_name += ".NoAds";
		}
		
		AdSystem.request_profile(profile_name);
	}
	
	/// <summary>
	/// Asks AdSystem to cache the base names of the launch, quit and idle placements plus
	/// more-games.
	/// </summary>
	public static void cache_all_interstitials()
	{
		AdSystem.cache_interstitial(ABVariables.GAME_LAUNCH_PLACEMENT);
		AdSystem.cache_interstitial(ABVariables.GAME_QUIT_PLACEMENT);
		AdSystem.cache_interstitial(ABVariables.IDLE_PLACEMENT);
		AdSystem.cache_interstitial(MORE_GAMES_INTERSTITIAL);
	}

	/// <summary>
	/// The checks run in order, and the first failure returns false. GameQuit skips the cooldown,
	/// the session limit and the frequency cap, but still needs to be enabled and meet the minimum
	/// level. For example, with a cap of 3, a count of 3 and time left on the cap timer, the ad is
	/// refused. Once the timer runs out, the count no longer blocks.
	/// </summary>
	public static bool can_show_interstitial(InterstitialPlacements placement)
	{		
		if(s_ads_disabled)
		{
			return false;
		}

		string placement_name = string.Empty;
		
		if(!PLACEMENT_ENUM_TO_NAMES.TryGetValue(placement, out placement_name))
		{
			return false;
		}
		
		if(!ABVariables.is_interstitial_placement_enabled(placement_name))
		{
			return false;
		}
		
		if(placement != InterstitialPlacements.GameQuit)
		{
			if(Time.time <= s_time_until_interstitial_can_show)
			{
				return false;
			}
			
			// A negative session maximum means no session limit.
			if(ABVariables.GLOBAL_INTERSTITIAL_MAX_PER_SESSION.Value >= 0 && s_session_interstitial_display_count >= ABVariables.GLOBAL_INTERSTITIAL_MAX_PER_SESSION.Value)
			{
				return false;
			}
			
			if(s_global_frequency_cap >= 0)
			{
				if(TimerManager.get_time_remaining(FREQUENCY_CAP_TIMER_ID).TotalSeconds > 0 && s_frequency_cap_interstitial_display_count >= s_global_frequency_cap)
				{
					return false;
				}
			}
		}
		
		// With no player, the level counts as 0, so any placement with a minimum level above 0 is
		// refused.
		int current_player_level = 0;
		Player player = Player.get_instance();
		if(player != null)
		{
			current_player_level = player.get_current_level();
		}
		
		int min_level = ABVariables.get_interstitial_placement_min_level(placement_name);
		if(min_level > current_player_level)
		{
			return false;
		}
		
		return true;
	}
	
	public static void show_game_launch_interstitial()
	{
		Singleton<MetricsManager>.Instance.refresh_global_game_data();
		
		if(!can_show_interstitial(InterstitialPlacements.GameLaunch))
		{
			return;
		}

		// Cleared before showing the ad. The dismissed and failed listeners set it back to true.
		SessionManager.start_new_session_on_resume = false;

		string placement = get_interstitial_placement(ABVariables.GAME_LAUNCH_PLACEMENT);
		s_last_placement_shown = placement;
		AdSystem.show_interstitial(placement);
	}

	/// <summary>
	/// Never shown on Amazon Unlocked. The flag is set once the checks pass, even if AdSystem later
	/// reports a failure.
	/// </summary>
	public static void show_out_of_resource_interstitial()
	{
		if(Platforms.IsAmazonUnlocked)
		{
			return;
		}

		if(!can_show_interstitial(InterstitialPlacements.OutOfBalls))
		{
			return;
		}
		
		s_has_shown_out_of_resource_interstitial = true;
		
		Singleton<MetricsManager>.Instance.refresh_global_game_data();

		SessionManager.start_new_session_on_resume = false;

		string placement = get_interstitial_placement(ABVariables.OUT_OF_BALLS_PLACEMENT);
		s_last_placement_shown = placement;
		AdSystem.show_interstitial(placement);
	}
	
	/// <summary>
	/// Skips can_show_interstitial and does not set s_last_placement_shown, so it counts toward
	/// neither the cooldown nor the caps.
	/// </summary>
	public static void show_more_games()
	{
		Singleton<MetricsManager>.Instance.refresh_global_game_data();
		
		AdSystem.show_interstitial(MORE_GAMES_INTERSTITIAL);
	}

	public static bool has_shown_out_of_resource_interstitial()
	{
		return s_has_shown_out_of_resource_interstitial;
	}
	
	/// <summary>
	/// Requests the profile again so ".NoAds" is added or dropped right away.
	/// </summary>
	public static void set_ads_disabled(bool status)
	{
		s_ads_disabled = status;
		
		refresh_ad_profile();
	}

	/// <summary>
	/// A new session resets the session count and the out-of-resource flag. The frequency-cap count
	/// is kept, because it follows the cap timer.
	/// </summary>
	private void on_application_resume(bool new_session)
	{
		m_idle_timer_paused = false;

		if(new_session)
		{
			s_session_interstitial_display_count = 0;
			s_has_shown_out_of_resource_interstitial = false;
		}
	}
	
	/// <summary>
	/// The counter grows only while unpaused. When it passes the idle time it resets to 0 whether
	/// or not the ad may show. With 60 seconds, a refused try waits another full 60 seconds before
	/// the next one.
	/// </summary>
	private void Update()
	{
		if(!m_idle_timer_paused)
		{	
			m_idle_interstitial_counter += Time.deltaTime;
			
			if(m_idle_interstitial_counter > s_variable_idle_interstitial_time)
			{
				m_idle_interstitial_counter = 0.0f;
				
				if(!can_show_interstitial(InterstitialPlacements.Idle))
				{
					return;
				}

				SessionManager.start_new_session_on_resume = false;

				string placement = get_interstitial_placement(ABVariables.IDLE_PLACEMENT);
				s_last_placement_shown = placement;
				AdSystem.show_interstitial(placement);
			}
		}
	}
	
	private void on_touched_event_listener(List<TouchResult> touch_results)
	{
		m_idle_interstitial_counter = 0.0f;
	}

	/// <summary>
	/// The idle timer pauses for every interstitial, but the counts only move for ads requested
	/// with a stored placement name.
	/// </summary>
	private void on_interstitial_displayed_listener()
	{
		m_idle_timer_paused = true;
		
		if(!string.IsNullOrEmpty(s_last_placement_shown))
		{
			s_time_until_interstitial_can_show = Time.time + ABVariables.GLOBAL_INTERSTITIAL_COOLDOWN.Value;
			++s_session_interstitial_display_count;
			s_last_placement_shown = string.Empty;
			
			// While the cap window is still running, this show is added to its count. Otherwise a
			// new window of s_global_frequency_cap_time_block starts now, with this show as its
			// first.
			if(TimerManager.get_time_remaining(FREQUENCY_CAP_TIMER_ID).TotalSeconds > 0)
			{
				++s_frequency_cap_interstitial_display_count;
			}
			else
			{
				TimerManager.clear_timer(FREQUENCY_CAP_TIMER_ID);
				TimerManager.add_date_timer(FREQUENCY_CAP_TIMER_ID, DateTime.Now.Add(s_global_frequency_cap_time_block), true);
				s_frequency_cap_interstitial_display_count = 1;
			}
			
			SaveSystem.SetInt(FREQUENCY_CAP_TIMES_SHOWN_KEY, s_frequency_cap_interstitial_display_count);
		}
	}

	private void on_interstitial_dismissed_listener()
	{
		SessionManager.start_new_session_on_resume = true;

		m_idle_timer_paused = false;
	}

	/// <summary>
	/// Clearing the name stops a later display event from being counted for this request.
	/// </summary>
	private void on_interstitial_failed_listener()
	{
		SessionManager.start_new_session_on_resume = true;

		m_idle_timer_paused = false;
		s_last_placement_shown = string.Empty;
	}
	
	/// <summary>
	/// Rewarded ads pause the idle timer but do not count toward the cooldown or the caps.
	/// </summary>
	private void on_incentivized_displayed_listener()
	{
		m_idle_timer_paused = true;
	}
	
	private void on_incentivized_dismissed_listener()
	{
		m_idle_timer_paused = false;
	}
	
	private void on_incentivized_failed_listener()
	{
		m_idle_timer_paused = false;
	}

	private static string get_interstitial_placement(string placement)
	{
		return ABVariables.is_interstitial_placement_video_enabled(placement) ? placement + VIDEO_INTERSTITIAL_POSTFIX : placement;
	}
	
	/// <summary>
	/// Unsubscribes first so repeat purchase events do nothing, then disables interstitials and
	/// turns on the default banner.
	/// </summary>
	private void purchase_successful_event(IAPOffer offer)
	{
		IAPManager.Instance.on_purchase_successful_event -= purchase_successful_event;

		set_ads_disabled(true);
		AdSystem.enable_banner(DEFAULT_BANNER);
	}
}
