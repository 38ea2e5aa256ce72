/*
 * Queues help tips and shows them one at a time. A request picks the first configured description
 * of the given type and creates a tip from the prefab under the parent object. The tip is
 * activated at once, or added to a waiting list while another tip is active or waiting. Each tip
 * is given help_tip_dismiss as its callback, which destroys the active tip and activates the head
 * of the waiting list. The enabled flag is saved as the text "True" or "False".
 */
using UnityEngine;
using System.Collections.Generic;

public class HelpTipManager : MonoBehaviour
{
	public enum HelpItemTypes
	{
		NONE = -1,
		COMBO_BREAKER = 0,
		MULTIPLIER_BREAKER,
		HIGH_SCORE,
		IDLE,
		FIRST_PRIZE,
		FIRST_PRIZELINE,
		FIRST_PUZZLE,
		SHOP_CAN_BUY_BALLS,
		SHOP_CAN_BUY_CHARACTER,
		SHOP_CAN_BUY_BACKGROUND,
		BONUS_APPEARED,
		MULTIPLIER_PEG,
		GRAVITY_PEG,
		TREASURE_PEG,
		CHOP_PEG,
		BOMB_PEG,
		BONUS_PEG,
		NO_INTERNET_CONNECTION,
		HELP_SIZE
	};
	
	[System.Serializable]
	private class HelpTipDescription
	{
		public HelpItemTypes help_tip_type = HelpItemTypes.NONE;
		public StarManager.Destinations star_destination = StarManager.Destinations.NONE;
		public string help_tip_string = string.Empty;
		public bool plays_tap_here_animation = true;
		public bool pauses_game_when_displayed = false;
		/// <summary>
		/// Values of zero or less mean the tip never times out.
		/// </summary>
		public float time_to_live = -1;
	}
	
	[SerializeField]
	private HelpTipDescription[] m_help_items = null;
	
	[SerializeField]
	private HelpTipItem m_help_tip_prefab = null;

	[SerializeField]
	private GameObject m_help_tip_parent = null;

	private HelpTipItem m_active_help_tip = null;

	private bool m_help_tips_enabled = true;

	/// <summary>
	/// 5 is only the initial capacity; the list grows as needed.
	/// </summary>
	private List<HelpTipItem> m_waiting_help_tips = new List<HelpTipItem> (5);

	public void init()
	{

	}

	public void set_help_tips_enabled(bool state)
	{
		m_help_tips_enabled = state;		
	}

	public bool helptips_enabled()
	{
		return m_help_tips_enabled;
	}

	public void bring_in_help_tip(HelpItemTypes help_item_type, bool add_to_front)
	{
		if (help_item_type != HelpItemTypes.NONE)
		{
			// Only network related help messages can override the setting
			if (m_help_tips_enabled || help_item_type == HelpItemTypes.NO_INTERNET_CONNECTION)
			{
				// If no description has this type, no tip is created.
				foreach (HelpTipDescription ht_desc in m_help_items)
				{
					if (ht_desc.help_tip_type == help_item_type)
					{
						set_up_help_tip(ht_desc, ht_desc.star_destination, help_item_type, add_to_front);
						break;
					}
				}
			}
		}
	}
	
	public void bring_in_help_tip(HelpItemTypes help_item_type, StarManager.Destinations destination, bool add_to_front)
	{
		if (help_item_type != HelpItemTypes.NONE)
		{
			// Only network related help messages can override the setting
			if (m_help_tips_enabled || help_item_type == HelpItemTypes.NO_INTERNET_CONNECTION)
			{
				foreach (HelpTipDescription ht_desc in m_help_items)
				{
					if (ht_desc.help_tip_type == help_item_type)
					{
						// Same lookup as above, but the caller's destination replaces the one in
						// the description.
						set_up_help_tip(ht_desc, destination, help_item_type, add_to_front);
						break;
					}
				}
			}
		}
	}
	
	private void set_up_help_tip(HelpTipDescription description, StarManager.Destinations destination, HelpItemTypes help_item_type, bool add_to_front)
	{
		if (m_help_tip_prefab)
		{
			HelpTipItem help_tip_item = (HelpTipItem)Instantiate(m_help_tip_prefab);
			help_tip_item.transform.parent = m_help_tip_parent.transform;
			help_tip_item.transform.localPosition = Vector3.zero;
			help_tip_item.name = help_item_type.ToString();
			help_tip_item.init(description.help_tip_string, destination, description.plays_tap_here_animation, description.pauses_game_when_displayed, description.time_to_live, help_tip_dismiss);
				
			if ((m_active_help_tip) || (m_waiting_help_tips.Count > 0))
			{
				if ((add_to_front == true) && (m_waiting_help_tips.Count > 0))
				{
					// Index 1 puts the tip second in line, behind the current head. For example,
					// waiting [A, B] plus a front request C gives [A, C, B]. With an empty list
					// the tip is simply appended.
					m_waiting_help_tips.Insert (1, help_tip_item);
				}
				else
				{
					m_waiting_help_tips.Add(help_tip_item);
				}
			}
			else
			{
				m_active_help_tip = help_tip_item;
				m_active_help_tip.activate_logic();
			}
		}
	}
	
	public void save_instance_data()
	{
		SaveSystem.SetString("HelpTipsEnabled", m_help_tips_enabled.ToString());
	}
	
	public void load_instance_data()
	{
		// A missing key defaults to "True", so tips stay on until switched off; bool.ToString
		// writes "True" or "False", matching this comparison.
		m_help_tips_enabled = (SaveSystem.GetString("HelpTipsEnabled", "True") == "True");
	}

	private void help_tip_dismiss()
	{
		if (m_active_help_tip)
		{
			m_active_help_tip.destroy();
			
			m_active_help_tip = null;
		}

		if (m_waiting_help_tips.Count > 0)
		{
			// The head of the list is promoted and activated, which starts its star cue.
			m_active_help_tip = m_waiting_help_tips[0];
			m_waiting_help_tips.RemoveAt(0);
			m_active_help_tip.activate_logic();
		}
		else
		{
			m_active_help_tip = null;
		}
	}
}
