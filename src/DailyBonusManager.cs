/*
 * Works out, once per new day, where the player stands in a login streak. It shows a dialog with
 * the previous, current and next daily rewards and grants the current one when the dialog is
 * dismissed. init reads and updates the saved streak through process_logon_update, picks the three
 * reward entries from a fixed list followed by a repeating loop list, labels the day slots and
 * leaves the object inactive. display_daily_bonus_manager later pauses the game and builds the
 * icons. A rewarded video can double m_amount_to_award before dismiss_pressed grants it through
 * give_daily_bonus and unpauses. Static events report display, video press, doubling and
 * dismissal, each with the item's base amount.
 */
using UnityEngine;
using System;

public class DailyBonusManager : MonoBehaviour
{
	public enum DailyBonusType
	{
		CURRENCY,
		CONSUMABLES,
		XP
	};

	[SerializeField]
	private DailyBonusItemIconInfo[] m_daily_bonus_icons;
	[SerializeField]
	private DailyBonusItemInfo[] m_daily_bonus_items;
	[SerializeField]
	private DailyBonusItemInfo[] m_daily_bonus_loop_items;

	[SerializeField]
	private GameObject m_current_bonus_position;
	[SerializeField]
	private GameObject m_previous_bonus_position;
	[SerializeField]
	private GameObject m_next_bonus_position;
	[SerializeField]
	private UIActionBtn m_video_double_button;
	[SerializeField]
	private Pulse m_video_button_pulse = null;
	[SerializeField]
	private GameObject m_video_success_display;

	[SerializeField]
	private float m_bonus_icon_scale = 1.0f;
	[SerializeField]
	private Vector3 m_bonus_icon_local_pos = Vector3.zero;

	private DailyBonusItemInfo m_previous_rewarded_item;
	private DailyBonusItemInfo m_current_rewarded_item;
	private DailyBonusItemInfo m_next_rewarded_item;
	/// <summary>
	/// Holds the icons made by display_bonus_item so the next display call can destroy them; each
	/// display call creates at most three icons between destroy calls.
	/// </summary>
	private GameObject[] m_current_bonus_icons = new GameObject[3];

	private bool m_day_in_a_row_incremented = false;
	/// <summary>
	/// Set when a new day was counted and the dialog has not been shown yet. While it is set, init
	/// skips process_logon_update so the streak is not advanced twice; display_daily_bonus_manager
	/// clears it.
	/// </summary>
	private bool m_daily_bonus_needs_to_display = false;
	private int m_day_in_a_row = 0;
	private int m_icon_array_index = 0;
	/// <summary>
	/// Amount granted by give_daily_bonus: it starts as the current item's amount, is doubled by a
	/// watched video and is zeroed after granting.
	/// </summary>
	private int m_amount_to_award = 0;

	public static event Action<DailyBonusType, int> on_daily_reward_dialog_displayed_event;
	public static event Action<DailyBonusType, int> on_daily_reward_dialog_dismissed_event;
	public static event Action<DailyBonusType, int> on_daily_reward_watch_video_pressed_event;
	public static event Action<DailyBonusType, int> on_daily_reward_double_reward_granted_event;

	private const int VIDEO_REWARD_MULTIPLIER = 2;
	/// <summary>
	/// Used by process_logon_update only for differences that fall outside its 0 to 36 hour window.
	/// </summary>
	private const int BUFFER_HOURS = 12;

	/// <summary>
	/// Recomputes the streak and reward entries, labels the day slots and ends by hiding the object
	/// so display_daily_bonus_manager can show it later. Because of the early exit, it does work
	/// only while the object is inactive.
	/// </summary>
	public void init()
	{
		if (gameObject.activeInHierarchy)
		{
			return; //bail if we are already active at this point, it means ur trying to initialize a possibly bad state manager
		}

		//is this a new day for us?
		if (!m_daily_bonus_needs_to_display)
		{
			// The out argument writes straight into m_day_in_a_row, which becomes 0 whenever no
			// new day was counted.
			m_day_in_a_row_incremented = process_logon_update(out m_day_in_a_row);
			m_daily_bonus_needs_to_display = m_day_in_a_row_incremented;
		}
		
		if (m_daily_bonus_items != null && m_daily_bonus_items.Length > 0)
		{
			// Fixed-list case. Day 1 takes index 0 and has no previous item. On the last fixed day
			// the next item comes from the loop list, e.g. with 7 fixed items day 7 shows
			// items[5], items[6] and loop[0].
			if (MathHelper.within(m_day_in_a_row - 1, 0, m_daily_bonus_items.Length))
			{
				if (m_day_in_a_row != 1)
					m_previous_rewarded_item = m_daily_bonus_items[m_day_in_a_row - 2];
				
				m_current_rewarded_item = m_daily_bonus_items[m_day_in_a_row - 1];
				m_amount_to_award = m_current_rewarded_item.amount_of_bonus;

				if (m_day_in_a_row != m_daily_bonus_items.Length)
				{
					m_next_rewarded_item = m_daily_bonus_items[m_day_in_a_row];
				}
				else if (m_daily_bonus_loop_items != null)
				{
					m_next_rewarded_item = m_daily_bonus_loop_items[0];
				}
			}
			else if (m_daily_bonus_loop_items != null)
			{
				// Loop case. With 7 fixed items and 3 loop items, day 8 gives (8-1-7)%3 = 0, so
				// current is loop[0] and previous is the last fixed item. Day 11 also gives 0, but
				// its previous is loop[2]. A day below the fixed range gives a negative result,
				// e.g. day 0 gives (0-1-7)%3 = -2 because C# % keeps the dividend's sign, so the
				// check below skips it.
				int rewarded_loop_index = (m_day_in_a_row - 1 - m_daily_bonus_items.Length) % m_daily_bonus_loop_items.Length;
				if (rewarded_loop_index >= 0)
				{
					if (m_day_in_a_row - 1 == m_daily_bonus_items.Length)
					{
						m_previous_rewarded_item = m_daily_bonus_items[m_daily_bonus_items.Length - 1];
					}
					else
					{
						if (rewarded_loop_index == 0)
						{
							m_previous_rewarded_item = m_daily_bonus_loop_items[m_daily_bonus_loop_items.Length - 1];
						}
						else
						{
							m_previous_rewarded_item = m_daily_bonus_loop_items[rewarded_loop_index - 1];
						}
					}

					m_current_rewarded_item = m_daily_bonus_loop_items[rewarded_loop_index];
					m_amount_to_award = m_current_rewarded_item.amount_of_bonus;
					
					if (rewarded_loop_index == m_daily_bonus_loop_items.Length - 1)
					{
						m_next_rewarded_item = m_daily_bonus_loop_items[0];
					}
					else
					{
						m_next_rewarded_item = m_daily_bonus_loop_items[rewarded_loop_index + 1];
					}
				}
			}
		}

		// Activated so the labels can be set. A missing slot object returns early and skips the
		// final hide, leaving the object active.
		gameObject.SetActive(true);
		if (m_current_bonus_position)
		{
			TextMesh current_day_text = m_current_bonus_position.GetComponentInChildren<TextMesh>();

			if (current_day_text)
			{
				// Singular label only for day 1; any other count, 0 included, uses the plural.
				if (m_day_in_a_row == 1)
					current_day_text.text = "" + m_day_in_a_row + "\nDay";
				else
					current_day_text.text = "" + m_day_in_a_row + "\nDays";

			}
		}
		else return;

		if (m_previous_bonus_position)
		{
			TextMesh previous_day_text = m_previous_bonus_position.GetComponentInChildren<TextMesh>();
			if (previous_day_text)
			{
				// The previous and next slots show only the neighbouring day numbers; their icons
				// come from display_daily_bonus.
				previous_day_text.text = "" + (m_day_in_a_row - 1);
			}
		}
		else return;

		if (m_next_bonus_position)
		{
			TextMesh next_day_text = m_next_bonus_position.GetComponentInChildren<TextMesh>();
			if (next_day_text)
			{
				next_day_text.text = "" + (m_day_in_a_row + 1);
			}
		}
		else return;

		// false hides the object without granting the reward or unpausing.
		hide_daily_bonus_manager(false);
	}

	private bool process_logon_update(out int days_in_a_row)
	{
		TimeHelper.TimeStruct time_stored = new TimeHelper.TimeStruct();
		// The saved value is a midnight stored on an earlier check; every branch below that saves
		// replaces it with the coming midnight.
		TimeHelper.TimeStruct midnight_tomorrow = TimeHelper.get_midnight_tomorrow();
		days_in_a_row = 0;

		time_stored.top_half = SaveSystem.GetInt("midnight_top", 0);
		time_stored.bottom_half = SaveSystem.GetInt("midnight_bot", 0);

		// No saved midnight yet: the first run starts the streak at 0 and reports no new day.
		if (time_stored.bottom_half == 0 && time_stored.top_half == 0)
		{
			SaveSystem.SetInt("midnight_top", midnight_tomorrow.top_half);
			SaveSystem.SetInt("midnight_bot", midnight_tomorrow.bottom_half);
			SaveSystem.SetInt("days_in_a_row", 0);
			return false;
		}

		int delta_time = TimeHelper.get_time_difference_in_seconds(time_stored);

		//daily bonus is being refreshed
		if (delta_time >= 0 && delta_time <= MathHelper.hours_to_seconds(36))
		{
			// Within 0 to 36 hours of the saved midnight the streak grows by one, e.g. a saved 3
			// becomes 4, and the coming midnight is saved.
			days_in_a_row = SaveSystem.GetInt("days_in_a_row", 0) + 1;
			SaveSystem.SetInt("midnight_top", midnight_tomorrow.top_half);
			SaveSystem.SetInt("midnight_bot", midnight_tomorrow.bottom_half);
			SaveSystem.SetInt("days_in_a_row", days_in_a_row);
			return true;
		}
		// Reached only for a negative difference or one above 36 hours. With BUFFER_HOURS at 12,
		// every difference above 36 hours resets the streak, while a negative one leaves the saved
		// values alone. Both cases return false with days_in_a_row at 0.
		if (delta_time > MathHelper.hours_to_seconds(BUFFER_HOURS))
		{
			SaveSystem.SetInt("midnight_top", midnight_tomorrow.top_half);
			SaveSystem.SetInt("midnight_bot", midnight_tomorrow.bottom_half);
			SaveSystem.SetInt("days_in_a_row", 0);
		}

		return false;
	}

	private DailyBonusItemInfo get_current_daily_bonus_item()
	{
		return m_current_rewarded_item;
	}

	private void unpause_game()
	{
		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko)
		{
			game_paplinko.unpause_game();
		}

		GameUIManager game_ui_manager = GameUIManager.get_instance();
		if (game_ui_manager)
		{
			game_ui_manager.set_consider_main_panel_active(true);
		}
	}

	private void pause_game()
	{
		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko)
		{
			game_paplinko.pause_game();
		}
	}

	private DailyBonusItemInfo get_previous_daily_bonus_item()
	{
		return m_previous_rewarded_item;
	}

	private DailyBonusItemInfo get_next_daily_bonus_item()
	{
		return m_next_rewarded_item;
	}

	/// <summary>
	/// The index must be reset by destroy_icons_in_array before each batch, because the array has
	/// only three slots.
	/// </summary>
	private void add_icon_to_array(PackedSprite icon)
	{
		m_current_bonus_icons[m_icon_array_index] = icon.gameObject;
		++m_icon_array_index;
	}

	private void destroy_icons_in_array()
	{
		for (int i = 0; i < 3; ++i)
		{
			if (m_current_bonus_icons[i] != null)
			{
				// Unity's Destroy removes objects at the end of the frame, so the old icons remain
				// until then.
				Destroy(m_current_bonus_icons[i]);
			}
		}

		m_icon_array_index = 0;
	}

	/// <summary>
	/// Rebuilds the icons from the items chosen by init and sets up the rewarded-video button, so
	/// init must have run first.
	/// </summary>
	public void display_daily_bonus()
	{
		destroy_icons_in_array();

		if (m_daily_bonus_icons != null && m_daily_bonus_icons.Length > 0)
		{
			if (m_next_rewarded_item != null && m_next_bonus_position)
			{
				int type_index = get_icon_index_by_type(m_next_rewarded_item.bonus_type);
				display_bonus_item(m_next_bonus_position, type_index, m_next_rewarded_item.amount_of_bonus);
			}
			if (m_previous_rewarded_item != null && m_previous_bonus_position)
			{
				int type_index = get_icon_index_by_type(m_previous_rewarded_item.bonus_type);
				display_bonus_item(m_previous_bonus_position, type_index, m_previous_rewarded_item.amount_of_bonus);
			}
			if (m_current_rewarded_item != null && m_current_bonus_position)
			{
				int type_index = get_icon_index_by_type(m_current_rewarded_item.bonus_type);
				display_bonus_item(m_current_bonus_position, type_index, m_current_rewarded_item.amount_of_bonus);
				gameObject.SetActive(true);
				// Day 1 has no previous item, so its slot is hidden.
				if (m_previous_rewarded_item == null)
				{
					m_previous_bonus_position.SetActive(false);
				}
			}
		}

		//setup video button
		if (ABVariables.DAILY_REWARD_VIDEO_DOUBLE_ENABLED.Value)
		{
			if (m_video_double_button != null)
			{
				m_video_double_button.gameObject.SetActive(true);
				m_video_double_button.controlIsEnabled = true;
			}
			if (m_video_button_pulse != null)
			{
				m_video_button_pulse.enable();
			}
		}
		//hide video button when disabled or not connected
		if (!ABVariables.DAILY_REWARD_VIDEO_DOUBLE_ENABLED.Value || !NetworkStateManager.isConnected)
		{
			if (m_video_double_button != null)
			{
				m_video_double_button.gameObject.SetActive(false);
			}
		}

		// Reports the item's base amount, not m_amount_to_award.
		if (on_daily_reward_dialog_displayed_event != null && m_current_rewarded_item != null)
		{
			on_daily_reward_dialog_displayed_event(m_current_rewarded_item.bonus_type, m_current_rewarded_item.amount_of_bonus);
		}
	}

	/// <summary>
	/// Same rebuild as display_daily_bonus, but the current slot shows m_amount_to_award and the
	/// video button and active state are left unchanged.
	/// </summary>
	public void display_doubled_bonus()
	{
		destroy_icons_in_array();

		if (m_daily_bonus_icons != null && m_daily_bonus_icons.Length > 0)
		{
			if (m_next_rewarded_item != null && m_next_bonus_position)
			{
				int type_index = get_icon_index_by_type(m_next_rewarded_item.bonus_type);
				display_bonus_item(m_next_bonus_position, type_index, m_next_rewarded_item.amount_of_bonus);
			}
			if (m_previous_rewarded_item != null && m_previous_bonus_position)
			{
				int type_index = get_icon_index_by_type(m_previous_rewarded_item.bonus_type);
				display_bonus_item(m_previous_bonus_position, type_index, m_previous_rewarded_item.amount_of_bonus);
			}
			if (m_current_rewarded_item != null && m_current_bonus_position)
			{
				int type_index = get_icon_index_by_type(m_current_rewarded_item.bonus_type);
				display_bonus_item(m_current_bonus_position, type_index, m_amount_to_award);
				if (m_previous_rewarded_item == null)
				{
					m_previous_bonus_position.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Grants m_amount_to_award by reward type and then zeroes it, so a repeated call adds 0. The
	/// amount is zeroed even when no player instance exists.
	/// </summary>
	public void give_daily_bonus()
	{
		Player local_player = Player.get_instance();
		if (local_player)
		{
			switch (m_current_rewarded_item.bonus_type)
			{
				case DailyBonusType.CURRENCY:
					local_player.change_current_bonus_currency(m_amount_to_award, false, false, true);
					break;
				case DailyBonusType.CONSUMABLES:
					local_player.increment_current_consumable(m_amount_to_award, false, true);
					break;
				case DailyBonusType.XP:
					local_player.gain_xp(m_amount_to_award, false);
					break;
			};
		}
		m_amount_to_award = 0;
	}

	/// <summary>
	/// Returns -1 when no icon entry matches, and display_bonus_item then shows nothing for that
	/// slot.
	/// </summary>
	private int get_icon_index_by_type(DailyBonusType type)
	{
		for (int i = 0; i < m_daily_bonus_icons.Length; ++i)
		{
			if (m_daily_bonus_icons[i].bonus_type == type)
				return i;
		}
		return -1;
	}

	private void display_bonus_item(GameObject parent, int index, int amount_of_bonus)
	{
		if (index >= 0)
		{
			PackedSprite new_icon = ((PackedSprite)Instantiate(m_daily_bonus_icons[index].display_sprite));
			add_icon_to_array(new_icon);
			new_icon.transform.parent = parent.transform;
			Vector3 local_scale = Vector3.one * m_bonus_icon_scale;
			new_icon.transform.localScale = local_scale;
			new_icon.transform.localPosition = m_bonus_icon_local_pos;

			// true includes inactive children; only the first TextMesh found receives the amount.
			var bonus_quantity_text_meshes = new_icon.GetComponentsInChildren<TextMesh>(true);
			if (bonus_quantity_text_meshes.Length > 0)
			{
				bonus_quantity_text_meshes[0].text = amount_of_bonus.ToString();
			}
		}
	}

	/// <summary>
	/// Does nothing unless init counted a new day. Clearing the flag here lets the next init check
	/// the saved streak again. The double listener stays subscribed until a double is earned or the
	/// dialog is dismissed.
	/// </summary>
	public void display_daily_bonus_manager(GameUIManager game_ui_manager)
	{
		if (m_daily_bonus_needs_to_display)
		{
			pause_game();
			display_daily_bonus();
			m_daily_bonus_needs_to_display = false;

			IncentiveRewardDaily.on_daily_double_earned_event += on_daily_double_earned_listener;
			
			if (game_ui_manager)
			{
				game_ui_manager.set_consider_main_panel_active(false);
			}
		}
	}

	/// <summary>
	/// The OK button passes true to grant the reward and resume play; init passes false only to
	/// hide the object it has just set up.
	/// </summary>
	public void hide_daily_bonus_manager(bool from_button)
	{
		//evaluate the daily bonus if we're hitting the OK button on the window
		if (from_button)
		{
			give_daily_bonus();
			unpause_game();
		}

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Disables the button first so it cannot be pressed again while the ad is pending.
	/// </summary>
	public void watch_video_pressed()
	{
		if (m_video_double_button != null)
		{
			m_video_double_button.controlIsEnabled = false;
		}
		if (m_video_button_pulse != null)
		{
			m_video_button_pulse.disable();
		}

		// Subscribed before showing the ad so a failure re-enables the button; the handler and a
		// granted double remove it.
		AdSystem.OnIncentivizedFailedEvent += video_failed_to_load;
		IncentivizedManager.show_incentivized(IncentivizedManager.IncentivizedPlacements.DailyDouble);

		if (on_daily_reward_watch_video_pressed_event != null && m_current_rewarded_item != null)
		{
			on_daily_reward_watch_video_pressed_event(m_current_rewarded_item.bonus_type, m_current_rewarded_item.amount_of_bonus);
		}
	}

	private void video_failed_to_load()
	{
		AdSystem.OnIncentivizedFailedEvent -= video_failed_to_load;
		if (m_video_double_button != null)
		{
			m_video_double_button.controlIsEnabled = true;
		}
		if (m_video_button_pulse != null)
		{
			m_video_button_pulse.enable();
		}
	}

	/// <summary>
	/// The double listener is removed before the reward is granted, so no double arrives after
	/// payment. The event still reports the base amount, since m_amount_to_award is 0 by then.
	/// </summary>
	public void dismiss_pressed()
	{
		IncentiveRewardDaily.on_daily_double_earned_event -= on_daily_double_earned_listener;
		
		hide_daily_bonus_manager(true);
		reset_prefab_objects_display();

		if (on_daily_reward_dialog_dismissed_event != null && m_current_rewarded_item != null)
		{
			on_daily_reward_dialog_dismissed_event(m_current_rewarded_item.bonus_type, m_current_rewarded_item.amount_of_bonus);
		}
	}

	private void reset_prefab_objects_display()
	{
		if (m_video_success_display != null)
		{
			m_video_success_display.SetActive(false);
		}
	}

	/// <summary>
	/// Removes both handlers, so the reward can be doubled at most once per display. For example,
	/// 50 becomes 100 and the current slot is redrawn with 100, while the event still reports 50.
	/// </summary>
	private void on_daily_double_earned_listener()
	{
		IncentiveRewardDaily.on_daily_double_earned_event -= on_daily_double_earned_listener;
		AdSystem.OnIncentivizedFailedEvent -= video_failed_to_load;
		
		m_video_double_button.gameObject.SetActive(false);
		m_amount_to_award *= VIDEO_REWARD_MULTIPLIER;
		display_doubled_bonus();

		if (m_video_success_display != null)
		{
			m_video_success_display.SetActive(true);
		}
		
		if (on_daily_reward_double_reward_granted_event != null && m_current_rewarded_item != null)
		{
			on_daily_reward_double_reward_granted_event(m_current_rewarded_item.bonus_type, m_current_rewarded_item.amount_of_bonus);
		}
	}

	[Serializable]
	private class DailyBonusItemInfo
	{
		public DailyBonusType bonus_type;
		/// <summary>
		/// Amount granted for this entry; it defaults to 1.
		/// </summary>
		public int amount_of_bonus = 1;
	}

	[Serializable]
	private class DailyBonusItemIconInfo
	{
		public PackedSprite display_sprite;
		public DailyBonusType bonus_type;
	}
}
