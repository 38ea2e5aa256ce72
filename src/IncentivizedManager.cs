/*
 * Shows rewarded ads and sends granted rewards to the matching IncentiveReward handler.
 * show_incentivized turns a placement into an alias, adds a video or offer-wall postfix to the
 * ball placements when not on Amazon, subscribes a one-shot failure listener and asks AdSystem to
 * show. When a reward is granted, incentivized_reward_listener removes that listener and picks the
 * handler by alias. Ball aliases match by substring so the postfixed forms still route, while
 * daily and mystery-box aliases must match exactly.
 */
using UnityEngine;

using System.Collections.Generic;

public class IncentivizedManager : MonoBehaviour
{		
	public enum IncentivizedPlacements
	{
		FreeBalls,
		OutOfBalls,
		DailyDouble,
		MysteryBoxDouble
	}
	
	private static readonly Dictionary<IncentivizedPlacements, string> PLACEMENT_ENUM_TO_NAMES = new Dictionary<IncentivizedPlacements, string>()
	{
		{IncentivizedPlacements.FreeBalls, "free_balls"},
		{IncentivizedPlacements.OutOfBalls, "out_of_balls"},
		{IncentivizedPlacements.DailyDouble, "daily_reward"},
		{IncentivizedPlacements.MysteryBoxDouble, "mystery_box"},
	};

	private const string TAPJOY_PLACEMENT_ID = "offer_wall";

	private const string OFFER_WALL_ONLY_POSTFIX = "_offer_wall";
	private const string VIDEO_POSTFIX = "_video";

	private void Start()
	{
		AdSystem.OnRewardGrantedEvent += incentivized_reward_listener;
	}
	
	/// <summary>
	/// For ball placements, a video reward is replaced by the fixed DefaultReward, and only
	/// offer-wall rewards keep the reported amount. Aliases that match no branch are ignored.
	/// </summary>
	private void incentivized_reward_listener(ref RewardInfo info)
	{
		AdSystem.OnIncentivizedFailedEvent -= on_incentivized_failed_event_listener;
		
		int reward = info.m_reward_amount;

		if(info.m_placement_alias.Contains(PLACEMENT_ENUM_TO_NAMES[IncentivizedPlacements.FreeBalls]) || 
		   info.m_placement_alias.Contains(PLACEMENT_ENUM_TO_NAMES[IncentivizedPlacements.OutOfBalls]))
		{
			if(!info.m_is_offerwall)
			{
				reward = IncentiveRewardBalls.Instance.DefaultReward;
			}
			
			IncentiveRewardBalls.Instance.on_success(reward);
		}
		else if(info.m_placement_alias == PLACEMENT_ENUM_TO_NAMES[IncentivizedPlacements.DailyDouble])
		{
			IncentiveRewardDaily.Instance.on_success(reward);
		}
		else if(info.m_placement_alias == PLACEMENT_ENUM_TO_NAMES[IncentivizedPlacements.MysteryBoxDouble])
		{
			IncentiveRewardMysteryBox.Instance.on_success(reward);
		}
	}

	/// <summary>
	/// An unknown placement shows the failure popup at once. For example, OutOfBalls off Amazon
	/// becomes "out_of_balls_video" when video is enabled and "out_of_balls_offer_wall" when it is
	/// not; on Amazon it stays "out_of_balls".
	/// </summary>
	public static void show_incentivized(IncentivizedPlacements placement)
	{
		Singleton<MetricsManager>.Instance.refresh_global_game_data();
		
		string placement_alias = string.Empty;
		
		if(!PLACEMENT_ENUM_TO_NAMES.TryGetValue(placement, out placement_alias))
		{
			on_incentivized_failed_event_listener();
			return;
		}

		if(!Platforms.IsAmazon)
		{
			if(placement == IncentivizedPlacements.FreeBalls)
			{
				if(ABVariables.FREE_BALLS_VIDEO_ENABLED.Value)
				{
					placement_alias += VIDEO_POSTFIX;
				}
				else
				{
					placement_alias += OFFER_WALL_ONLY_POSTFIX;
				}
			}
			else if(placement == IncentivizedPlacements.OutOfBalls)
			{
				if(ABVariables.OUT_OF_BALLS_VIDEO_ENABLED.Value)
				{
					placement_alias += VIDEO_POSTFIX;
				}
				else
				{
					placement_alias += OFFER_WALL_ONLY_POSTFIX;
				}
			}
		}

		// Subscribed before the show call so a failure reported during it is caught.
		AdSystem.OnIncentivizedFailedEvent += on_incentivized_failed_event_listener;

		AdSystem.show_incentivized(placement_alias);
	}
		
	/// <summary>
	/// Removes itself before showing the popup, so each subscription produces at most one popup.
	/// </summary>
	private static void on_incentivized_failed_event_listener()
	{
		AdSystem.OnIncentivizedFailedEvent -= on_incentivized_failed_event_listener;

		PopUpContainer.get_instance().GenericPopup.show_popup("No Offers Available", "Please Try\nAgain Later");
	}
	
	public static void tapjoy_action_complete(string action_id)
	{
		TapjoyAdapter.action_complete(action_id);
	}
}
