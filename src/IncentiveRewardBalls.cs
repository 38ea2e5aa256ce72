/*
 * Grants balls after a rewarded ad. on_success adds the amount to the player's consumables and
 * spawns a fly-off popup that travels to the consumables display. It also shows a stationary text
 * popup for four seconds and raises on_balls_earned_event. Each Awake replaces the static instance
 * that IncentivizedManager reaches through Instance.
 */
using UnityEngine;
using System;
using System.Collections;
using CoreTech;

public class IncentiveRewardBalls : IncentiveReward
{
	/// <summary>
	/// IncentivizedManager uses this amount instead of the reported one for any reward that is not
	/// from the offer wall.
	/// </summary>
	private const int VIDEO_AD_REWARD = 6;

	private const int STATIC_POPUP_DISPLAY_TIME = 4;

	public static event Action<int> on_balls_earned_event = null;
	
	protected static IncentiveRewardBalls s_instance = null;
	
	[SerializeField]
	private GameObject m_flyoff_popup = null;

	[SerializeField]
	private GameObject m_stationary_popup = null;

	[SerializeField]
	private TextMesh m_stationary_popup_text = null;

	public static IncentiveRewardBalls Instance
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
			return IncentiveRewardType.Balls;
		}
	}
		
	public override int DefaultReward
	{
		get
		{ 
			return VIDEO_AD_REWARD;
		}
	}
	
	private void Awake()
	{
		s_instance = this;
	}
	
	/// <summary>
	/// An amount below 1 shows the error popup instead. The event still fires when no player
	/// exists, but then no balls are added and no popups appear.
	/// </summary>
	public override void on_success(int reward)
	{
		if(reward < 1)
		{
			on_failure();
			return;
		}
		
		Player player = Player.get_instance();
		if(player != null)
		{
			player.increment_current_consumable(reward, false, false);
						
			if(m_flyoff_popup != null)
			{
				GameObject new_resource_panel = (GameObject)UnityEngine.Object.Instantiate(m_flyoff_popup);
				if(new_resource_panel != null)
				{
					TextMesh score_text_mesh = new_resource_panel.GetComponentInChildren<TextMesh>();
					if(score_text_mesh != null)
					{
						score_text_mesh.text = reward.ToString();
					}
					
					GameUIManagerPaplinko GUIM = GameUIManagerPaplinko.get_instance_paplinko();
					GUIM.make_object_into_popup(new_resource_panel,
												PopUpDescriptions.PopUpMotions.GOTO_DESTINATION,
												PopUpDescriptions.DestinationLocations.CENTER_BACK,
												PopUpDescriptions.PopUpMotions.GOTO_DESTINATION,
												PopUpDescriptions.DestinationLocations.CONSUMABLES,
												null,
												pop_up_complete);
				}
			}
			
			StartCoroutine(show_static_popup(reward));
		}

		if(on_balls_earned_event != null)
		{
			on_balls_earned_event(reward);
		}
	}
	
	public override void on_failure()
	{
		PopUpContainer.get_instance().GenericPopup.show_popup("Unknown Error Occurred", "Please Try\nAgain Later");
	}
	
	private void pop_up_complete()
	{
		Player player = Player.get_instance();
		if(player != null)
		{
			player.update_consumable_display();
		}
	}
	
	/// <summary>
	/// Does nothing if either popup field is unassigned. For a reward of 6 it shows "+6 Free
	/// Balls!", then hides it after STATIC_POPUP_DISPLAY_TIME seconds.
	/// </summary>
	private IEnumerator show_static_popup(int points_rewarded)
	{
		if(m_stationary_popup_text == null || m_stationary_popup == null)
		{
			yield break;
		}
		
		m_stationary_popup_text.text = "+" + points_rewarded + " Free Balls!";
		
		m_stationary_popup.SetActive(true);
		
		yield return new WaitForSeconds(STATIC_POPUP_DISPLAY_TIME);
		
		m_stationary_popup.SetActive(false);
	}
}
