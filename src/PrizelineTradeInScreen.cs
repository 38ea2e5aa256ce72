/*
 * Shows a panel offering to trade a prize set for a reward. show_screen copies the reward and
 * prize icons into fixed slots, marks uncollected prizes, and enables the trade button based on
 * the set's tier. trade_in advances the set, logs a metric, hands the reward to a popup, fires the
 * traded event with the set's identifier and closes the panel. dismiss_screen destroys the copies
 * the panel still holds. m_screen_active is raised before activation so that OnEnable can reject
 * activations that did not come through show_screen.
 */
using UnityEngine;

public class PrizelineTradeInScreen : MonoBehaviour
{
	/// <summary>
	/// Subscribers receive the identifier of the collection set that was traded.
	/// </summary>
	public delegate void PrizelineTradedDelegate(int identifier);
	
	[SerializeField] private TextMesh m_description_text_mesh;
	[SerializeField] private UIButton m_trade_in_button;
	[SerializeField] private GameObject[] m_prize_icon_locations;
	[SerializeField] private GameObject m_trade_in_icon_location;
	[SerializeField] private GameObject m_missing_prize_prefab;
	[SerializeField] private Material m_tradable_text_material;
	[SerializeField] private Material m_untradable_text_material;
	
	// The strings to use in the text box
	[SerializeField] private string m_can_trade_in_message = "do you wish to\ntrade in prizeline\nset for:";
	[SerializeField] private string m_cannot_trade_in_message = "You don't have 1\nof each prize to\ntrade set for";
	
	[SerializeField] private float m_reward_icon_scale = 0.75f;
	
	private CollectionSet m_collection_set;
	/// <summary>
	/// True only between show_screen and dismiss_screen; OnEnable reads it to hide the panel when
	/// something else activates it.
	/// </summary>
	private bool m_screen_active = false;
	
	private SpriteBase m_reward_icon;
	private GameObject[] m_prize_icons;
	
	public event PrizelineTradedDelegate m_prize_line_traded;
	
	/// <summary>
	/// Name of the reward object handed out by the last trade; a later trade with the same name
	/// skips the popup until clear_last_reward_given empties it.
	/// </summary>
	private string m_last_given_reward;
		
	public void init()
	{
		// Starting through dismiss_screen leaves the panel hidden and flagged inactive, so the
		// first show_screen call passes its guard.
		dismiss_screen();
	}
	
	public void show_screen(CollectionSet collection_set, ItemBase[] prize_icons, SpriteBase prizeline_icon)
	{
		// A call while the panel is already shown is ignored, so dismiss_screen must run before
		// new content can be shown.
		if (!m_screen_active)
		{
			// The flag is raised before SetActive because OnEnable runs during activation and
			// would hide the panel again if the flag were still false.
			m_screen_active = true;
			gameObject.SetActive(true);
			
			m_collection_set = collection_set;
			
			
			// Set up the icon of the prizeline reward
			if (prizeline_icon)
			{
				// The panel holds this copy; dismiss_screen destroys it unless trade_in has handed
				// it to a popup.
				m_reward_icon = (SpriteBase)(Instantiate(prizeline_icon));
				m_reward_icon.transform.parent = m_trade_in_icon_location.transform;
				Vector3 scale = m_reward_icon.transform.localScale;
				m_reward_icon.transform.localPosition = Vector3.zero;
				// The copy's current local scale is multiplied by m_reward_icon_scale, so a scale
				// of 1 becomes 0.75.
				m_reward_icon.transform.localScale = scale*m_reward_icon_scale;
			}
			
			
			// Set up the icons of the prizes in the prizeline
			if (prize_icons != null)
			{
				// The array matches the prize count, but only as many entries as there are
				// locations get filled: 6 prizes and 5 locations leave the last entry null, which
				// dismiss_screen skips.
				m_prize_icons = new GameObject[prize_icons.Length];
				
				for (int i = 0; i < prize_icons.Length && i < m_prize_icon_locations.Length; i++)
				{
					m_prize_icons[i] = (GameObject)Instantiate(prize_icons[i].gameObject);
					m_prize_icons[i].transform.parent = m_prize_icon_locations[i].transform;
					// Half a unit toward negative z puts each copy in front of its slot.
					m_prize_icons[i].transform.localPosition = Vector3.back*0.5f;
					m_prize_icons[i].transform.localScale = Vector3.one;
				}
				
				check_for_missing_prizes(collection_set);
			}
			
			
			// Set the trade in button's controlIsEnabled depending on the current tier
			if (collection_set)
			{
				// A tier above zero enables trading; the button's text material and the
				// description text switch together between the tradable and untradable versions.
				if (collection_set.current_tier() > 0)
				{
					if (m_trade_in_button)
					{
						m_trade_in_button.controlIsEnabled = true;
						if (m_tradable_text_material)
						{
							m_trade_in_button.GetComponentInChildren<TextMesh>().GetComponent<Renderer>().material = m_tradable_text_material;
						}
					}
					
					if (m_description_text_mesh)
					{
						m_description_text_mesh.text = m_can_trade_in_message;
					}
				}
				else
				{
					if (m_trade_in_button)
					{
						m_trade_in_button.controlIsEnabled = false;
						if (m_untradable_text_material)
						{
							m_trade_in_button.GetComponentInChildren<TextMesh>().GetComponent<Renderer>().material = m_untradable_text_material;
						}
					}
					
					if (m_description_text_mesh)
					{
						m_description_text_mesh.text = m_cannot_trade_in_message;
					}
				}
			}
			
			
		}
	}
	
	public void register_prizeline_traded_delegate(PrizelineTradedDelegate cb)
	{
		m_prize_line_traded += cb;
	}
	
	private void check_for_missing_prizes(CollectionSet collection_set)
	{
		if (m_prize_icons != null)
		{
			// Prizes are matched to icons by index, so the set's prize order has to follow the
			// order of prize_icons.
			Prize[] prizes = collection_set.get_prizes();
			for (int i = 0; i < prizes.Length; i++)
			{
				if (prizes[i].get_num_collected() < 1)
				{
					// spawn an icon over this one indicating that you are missing one
					GameObject missing_prize_mark = (GameObject)(Instantiate(m_missing_prize_prefab));
					missing_prize_mark.transform.parent = m_prize_icons[i].transform;
					// One unit toward negative z puts the mark in front of the prize icon, which
					// itself sits half a unit in front of its slot.
					missing_prize_mark.transform.localPosition = Vector3.back;
				}
			}
		}
	}
	
	
	public void trade_in()
	{
		// Tell the collection that it needs to advance/reset its tier
		if (m_collection_set != null)
		{
			m_collection_set.trade_in_tier(false);
		}
		
		Singleton<MetricsManager>.Instance.track_event(new MetricEventData("Traded", "Collection", new System.Collections.Generic.Dictionary<string, string> {{"CollectionName", m_collection_set.get_display_name().remove_whitespace()}, {"CollectionType", "Prizeline"}}), MetricsLevel.DEBUG);
		
		// Add the reward to the user's inventory
		bool collect_prize = true;
		// A reward with the same name as the last trade's skips the popup, and its copy stays in
		// m_reward_icon.
		if (m_last_given_reward.Length > 0 && m_last_given_reward == m_reward_icon.gameObject.name)
		{
			collect_prize = false;
		}
		
		GameUIManager ui_manager = GameUIManager.get_instance();
		if (ui_manager)
		{
			if (collect_prize)
			{
				ui_manager.make_object_into_popup(m_reward_icon.gameObject, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION, PopUpDescriptions.DestinationLocations.CENTER, null, null, true, false);
			}
			
			m_reward_icon.gameObject.transform.localPosition += new Vector3(0.0f, 0.0f, 2.0f);			// z = 2 so that it renders above the popup
			
			
			m_last_given_reward = m_reward_icon.gameObject.name;
			
			// When the reward goes to a popup, the reference is dropped so that dismiss_screen
			// below does not destroy the object the popup now shows; a skipped reward is still
			// destroyed with the panel.
			m_reward_icon = collect_prize ? null : m_reward_icon;
		}
		
		
		// Let other things know
		if (m_prize_line_traded != null)
		{
			// Subscribers are told after the tier has been traded and before the panel is
			// dismissed.
			m_prize_line_traded(m_collection_set.get_identifier());
		}
		
		
		dismiss_screen();
	}
	
	public void dismiss_screen()
	{
		if (m_prize_icons != null)
		{
			for (int i = 0; i < m_prize_icons.Length; i++)
			{
				if (m_prize_icons[i])
				{
					Destroy(m_prize_icons[i]);
					m_prize_icons[i] = null;
				}
			}
		}
		
		if (m_reward_icon)
		{
			Destroy(m_reward_icon.gameObject);
			m_reward_icon = null;
		}
		
		
		
		m_screen_active = false;
		gameObject.SetActive(false);
	}
	
	public bool is_screen_active()
	{
		return m_screen_active;
	}

	public void OnEnable()
	{
		// Only in play mode; activation in the editor is left alone.
		if (Application.isPlaying)
		{
			if (!m_screen_active)
			{
				// We are activating this screen from Unity, but this screen isn't supposed to be active
				gameObject.SetActive(false);
			}
		}
	}
	
	public void clear_last_reward_given()
	{
		// An empty name makes the next trade show its popup, because the repeat check needs a
		// non-empty last name.
		m_last_given_reward = "";
	}
}
