/*
 * Runs the popup's life. show_popup pauses the game, marks a popup open and listens for a
 * doubling. watch_video_pressed asks for a video and locks its button until the double arrives or
 * the video fails. dismiss_pressed undoes all of that, counts a dismissal made without doubling,
 * and resolves the reward.
 */
using UnityEngine;
using System;

/// <summary>
/// Shown after a mystery box with the reward it gave, offering a video that doubles it. The reward
/// is resolved (twice when doubled) on dismiss. After m_dismiss_cap dismissals without a video the
/// popup is no longer offered.
/// </summary>
public class MysteryRewardPopup : MonoBehaviour
{
	/// <summary>
	/// Each event carries the reward and is raised only while one is held.
	/// </summary>
	public static event Action<ItemPaplinko> on_mystery_reward_dialog_displayed_event;
	public static event Action<ItemPaplinko> on_mystery_reward_dialog_dismissed_event;
	public static event Action<ItemPaplinko> on_mystery_reward_watch_video_pressed_event;
	public static event Action<ItemPaplinko> on_mystery_reward_double_reward_granted_event;

	/// <summary>
	/// SaveSystem key of the persisted dismiss count, shared by every instance and kept across
	/// runs.
	/// </summary>
	private const string TIMES_DISMISSED_ID = "MysteryRewardPopup::times_dismissed";

	[SerializeField] private int m_dismiss_cap = 3;
	[SerializeField] private UIButton m_watch_video_button = null;
	[SerializeField] private GameObject m_video_success_display = null;

	private ItemPaplinko m_reward;
	private bool m_is_showing = false;
	private bool m_doubled = false;

	public bool IsShowing { get { return m_is_showing; } }

	public static bool can_show()
	{
		PopUpContainer container = PopUpContainer.get_instance();
		// The cap is read from the container's popup, not from any caller, and the result is false
		// when no container or popup exists. With a cap of 3, the popup can show at counts 0, 1
		// and 2.
		return container && container.MysteryRewardPopup
			&& SaveSystem.GetInt(TIMES_DISMISSED_ID, 0) < container.MysteryRewardPopup.m_dismiss_cap;
	}

	public static void debug_reset_mystery_box_dismiss_cap()
	{
		if (!Debug.isDebugBuild)
			return;
		SaveSystem.SetInt(TIMES_DISMISSED_ID, 0);
	}

	public void show_popup(ItemPaplinko reward)
	{
		m_reward = reward;
		// Cleared on each show so that a double from an earlier showing does not carry over.
		m_doubled = false;
		m_is_showing = true;
		gameObject.SetActive(true);

		if (m_watch_video_button != null)
		{
			m_watch_video_button.gameObject.SetActive(true);
			m_watch_video_button.controlIsEnabled = true;
		}
		if (m_video_success_display != null)
		{
			m_video_success_display.SetActive(false);
		}

		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		if (game)
		{
			game.pause_game();
		}
		GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
		if (ui_manager)
		{
			ui_manager.set_consider_main_panel_active(false);
			ui_manager.set_pop_up_open(true);
		}

		// This subscription is removed again in dismiss_pressed or once the double is earned.
		IncentiveRewardMysteryBox.on_mystery_box_double_earned_event += on_double_earned_listener;

		if (on_mystery_reward_dialog_displayed_event != null && m_reward != null)
		{
			on_mystery_reward_dialog_displayed_event(m_reward);
		}
	}

	/// <summary>
	/// Scene-wired to the watch-video button.
	/// </summary>
	public void watch_video_pressed()
	{
		if (m_watch_video_button != null)
		{
			// Locked so that no second video can be requested while one is pending;
			// video_failed_to_load unlocks it.
			m_watch_video_button.controlIsEnabled = false;
		}

		// Subscribed before the request so that a failure raised during the request is still
		// heard.
		AdSystem.OnIncentivizedFailedEvent += video_failed_to_load;
		IncentivizedManager.show_incentivized(IncentivizedManager.IncentivizedPlacements.MysteryBoxDouble);

		if (on_mystery_reward_watch_video_pressed_event != null && m_reward != null)
		{
			on_mystery_reward_watch_video_pressed_event(m_reward);
		}
	}

	public void dismiss_pressed()
	{
		IncentiveRewardMysteryBox.on_mystery_box_double_earned_event -= on_double_earned_listener;
		AdSystem.OnIncentivizedFailedEvent -= video_failed_to_load;

		m_is_showing = false;
		gameObject.SetActive(false);

		// A dismissal after a doubled reward does not count toward the cap.
		if (!m_doubled)
		{
			SaveSystem.SetInt(TIMES_DISMISSED_ID, SaveSystem.GetInt(TIMES_DISMISSED_ID, 0) + 1);
		}

		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		if (game)
		{
			game.unpause_game();
		}
		GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
		if (ui_manager)
		{
			ui_manager.set_consider_main_panel_active(true);
			ui_manager.set_pop_up_open(false);
		}

		if (on_mystery_reward_dialog_dismissed_event != null && m_reward != null)
		{
			on_mystery_reward_dialog_dismissed_event(m_reward);
		}

		if (m_reward != null)
		{
			// The doubled share is a copy resolved beside the original.
			if (m_doubled)
			{
				// The copy is made and resolved before the original because resolve_reward may
				// destroy the original's object.
				resolve_reward((ItemPaplinko)Instantiate(m_reward));
			}
			resolve_reward(m_reward);
		}
		m_reward = null;
	}

	private void on_double_earned_listener()
	{
		// Unsubscribes itself so that a showing is doubled only once; the failure listener goes
		// too, since the video has succeeded.
		IncentiveRewardMysteryBox.on_mystery_box_double_earned_event -= on_double_earned_listener;
		AdSystem.OnIncentivizedFailedEvent -= video_failed_to_load;

		m_doubled = true;
		if (m_watch_video_button != null)
		{
			// Hidden, not just locked, so that no further video can be asked for.
			m_watch_video_button.gameObject.SetActive(false);
		}
		if (m_video_success_display != null)
		{
			m_video_success_display.SetActive(true);
		}

		if (on_mystery_reward_double_reward_granted_event != null && m_reward != null)
		{
			on_mystery_reward_double_reward_granted_event(m_reward);
		}
	}

	private void video_failed_to_load()
	{
		AdSystem.OnIncentivizedFailedEvent -= video_failed_to_load;
		if (m_watch_video_button != null)
		{
			m_watch_video_button.controlIsEnabled = true;
		}
	}

	/// <summary>
	/// As BonusItemRandom resolves a reward when no popup is shown.
	/// </summary>
	private void resolve_reward(ItemPaplinko reward)
	{
		ItemBase.DestroyBehavior original_behavior = reward.get_destruction_behavior();
		// The item's destroy behaviour is set aside during the resolve. Afterwards the object is
		// destroyed here only when it has no destination and its behaviour was DO_NOTHING.
		reward.set_destruction_behavior(ItemBase.DestroyBehavior.DO_NOTHING);
		reward.resolve_object(false, ItemBase.ItemCollectSource.MysteryBox);
		if (!reward.has_destination() && original_behavior == ItemBase.DestroyBehavior.DO_NOTHING)
		{
			Destroy(reward.gameObject);
		}
	}
}
