/*
 * Handles the daily-gift rewarded ad. A reward of at least 1 raises on_daily_double_earned_event;
 * any lower value shows the generic error popup.
 */
using System;

using UnityEngine;

public class IncentiveRewardDaily : IncentiveReward 
{
	public static event Action on_daily_double_earned_event = null;
	
	private static IncentiveRewardDaily s_instance = null;
	
	public static IncentiveRewardDaily Instance
	{
		get
		{
			if(s_instance == null)
			{
				return null;
			}
			
			return s_instance;
		}
	}

	public override IncentiveRewardType Identifier
	{
		get
		{ 
			return IncentiveRewardType.DailyGift;
		}
	}
	
	public override int DefaultReward
	{
		get
		{ 
			return 1;
		}
	}
	
	private void Awake()
	{
		s_instance = this;
	}

	/// <summary>
	/// Only the threshold matters; the amount is not passed to subscribers.
	/// </summary>
	public override void on_success(int reward)
	{
		if(reward < 1)
		{
			on_failure();
			return;
		}
		
		if(on_daily_double_earned_event != null)
		{
			on_daily_double_earned_event();
		}
	}

	public override void on_failure()
	{
		PopUpContainer.get_instance().GenericPopup.show_popup("Unknown Error Occurred", "Please Try\nAgain Later");
	}
}
