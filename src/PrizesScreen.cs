/*
 * Builds the scrollable prize screen. init can merge extra collection sets into the list,
 * initializes the two trade-in screens, and lays the sets out three per page as
 * PrizesScreenComponent rows in the scroll list. Each set is given its page number and scroll
 * list, and go_to_last_collected_prize_page uses the page number to scroll. The GameUIManager
 * calls open_prize_screen on each change to the prize panel; it shows a first-visit tip and resets
 * the repeat-reward check. update forwards per-frame work to every row, and close_open_pop_ups
 * closes the trade-in overlays.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class PrizesScreen : MonoBehaviour
{
	[SerializeField] private UIListItemContainer m_page_prefab;
	[SerializeField] private PrizesScreenComponent m_prize_component_prefab;
	[SerializeField] private UIScrollList m_prize_screen_scroll_list;
	[SerializeField] private float m_component_spacing = 6.2f;
	
	/// <summary>
	/// Sets are shown in this order, three per page; init may grow the array.
	/// </summary>
	[SerializeField] private CollectionSet[] m_collection_sets;
	[SerializeField] private CollectionSet[] m_amazon_collection_sets;
	/// <summary>
	/// Position in m_collection_sets where the extra sets are inserted.
	/// </summary>
	[SerializeField] private int m_amazon_items_start_index;
	
	[SerializeField] private PrizeTradeInScreen m_prize_trade_in_screen;
	[SerializeField] private PrizelineTradeInScreen m_prizeline_trade_in_screen;
	[SerializeField] private PrizeLineTradeInLockedScreen m_prizeline_trade_in_locked_screen;
	[SerializeField] private HelpPopUp m_prize_screen_tip_prefab;
	
	private PrizesScreenComponent[] m_prize_components;
	
	private HelpTipManager m_help_tip_manager;
	
	
	public void init(GameUIManager game_ui_manager, HelpTipManager help_tip_mgr)
	{
		if (Platforms.IsAmazon)
		{
			List<CollectionSet> collection_sets = new List<CollectionSet>(m_collection_sets);
			// For example, 4 base sets, 2 extra sets and index 2 give base0, base1, extra0,
			// extra1, base2, base3.
			collection_sets.InsertRange(m_amazon_items_start_index, m_amazon_collection_sets);
			m_collection_sets = collection_sets.ToArray();
			
			for (int i = 0; i < m_amazon_collection_sets.Length; i++)
			{
				// Each inserted set is also added to the prize spawner and unlocked as soon as the
				// screen is built.
				m_amazon_collection_sets[i].add_prizes_to_spawner();
				m_amazon_collection_sets[i].unlock_collection_set();
			}
		}
		
		if (m_prize_trade_in_screen)
		{
			m_prize_trade_in_screen.init();
		}
		
		if (m_prizeline_trade_in_screen)
		{
			m_prizeline_trade_in_screen.init();
		}

		if (help_tip_mgr)
		{
			m_help_tip_manager = help_tip_mgr;
		}
		
		gameObject.SetActive(true);
		
		if (m_prize_screen_scroll_list != null)
		{
			List<UIListItemContainer> pages = new List<UIListItemContainer>();
			// Pages hold three rows each, rounding up: 7 sets give 3 pages and 9 rows, and the
			// last two rows are initialized with a null set.
			int num_pages = (int)Mathf.Ceil(m_collection_sets.Length/3.0f);
			m_prize_components = new PrizesScreenComponent[num_pages*3];
			
			for (int page_num = 0; page_num < num_pages; page_num++)
			{
				UIListItemContainer page = (UIListItemContainer)(Instantiate(m_page_prefab));

				for (int i = 0; i < 3; i++)
				{
					PrizesScreenComponent comp = (PrizesScreenComponent)(Instantiate(m_prize_component_prefab));
					comp.transform.parent = page.transform;
					// Rows step down by m_component_spacing from the top: with 6.2 the y values
					// are 6.2, 0 and -6.2, which centres the middle row on the page.
					comp.transform.localPosition = new Vector3(0.0f, m_component_spacing, 0.0f) - Vector3.up*i*m_component_spacing;
					
					if (page_num*3+i < m_collection_sets.Length)
					{
						comp.init(m_prize_trade_in_screen, m_prizeline_trade_in_screen, m_prizeline_trade_in_locked_screen, m_collection_sets[page_num*3+i]);
						// The set keeps its scroll list and page number so that it can be scrolled
						// to later.
						m_collection_sets[page_num*3+i].set_parent_scroll_list(m_prize_screen_scroll_list);
						m_collection_sets[page_num*3+i].set_page_number(page_num);
					}
					else
					{
						comp.init(m_prize_trade_in_screen, m_prizeline_trade_in_screen, m_prizeline_trade_in_locked_screen, null);
					}
					
					// Every row is stored, including the padding rows, so that update reaches all
					// of them.
					m_prize_components[page_num*3+i] = comp;
				}
				
				pages.Add(page);
			}
			
			for (int i = 0; i < pages.Count; i++)
			{
				// Pages are added in build order, so a page's item index equals its page_num.
				m_prize_screen_scroll_list.AddItem(pages[i]);
			}
		}
		
		if (game_ui_manager)
		{
			game_ui_manager.register_panel_change_delegate(open_prize_screen, GameUIManager.PanelChange.PANEL_PRIZE);
		}
	}

	public void open_prize_screen()
	{
		CollectionSetManager csm = CollectionSetManager.get_instance();
		if (csm && m_help_tip_manager && m_help_tip_manager.helptips_enabled())
		{
			// The tip appears only while the visit count is zero, and the count rises only while
			// tips are enabled.
			if (csm.get_times_gone_to_prize_screen() == 0 && m_prize_screen_tip_prefab)
			{
				HelpPopUp popup = (HelpPopUp)(Instantiate(m_prize_screen_tip_prefab));
				popup.init();
			}
			
			csm.increment_times_gone_to_prize_screen();
		}
		
		if (m_prizeline_trade_in_screen)
		{
			// Clearing lets the first trade of each visit show its reward popup, even if the
			// reward matches the previous one.
			m_prizeline_trade_in_screen.clear_last_reward_given();
		}

	}
	#region Screen Help
	/// <summary>
	/// Overlays close in a fixed order: prizeline trade-in, prize trade-in, then locked. With
	/// close_top_only, only the first open one is closed and true is returned at once; otherwise
	/// every open one closes. Returns false when none was open.
	/// </summary>
	public bool close_open_pop_ups(bool close_top_only)
	{
		bool screen_open = false;
		if (m_prizeline_trade_in_screen.gameObject.activeInHierarchy)
		{
			m_prizeline_trade_in_screen.dismiss_screen();
			screen_open = true;
			
			if (close_top_only)
			{
				return true;
			}
		}

		if (m_prize_trade_in_screen.gameObject.activeInHierarchy)
		{
			m_prize_trade_in_screen.dismiss_screen();
			screen_open = true;
			
			if (close_top_only)
			{
				return true;
			}
		}


		if (m_prizeline_trade_in_locked_screen.gameObject.activeInHierarchy)
		{
			m_prizeline_trade_in_locked_screen.dismiss_screen();
			screen_open = true;
			
			if (close_top_only)
			{
				return true;
			}
		}
		return screen_open;
	}
	#endregion
	
	public void update()
	{
		if (gameObject.activeInHierarchy)
		{
			// Padding rows with a null set are updated too.
			foreach (PrizesScreenComponent comp in m_prize_components)
			{
				comp.update();
			}
		}
	}


	
	public void go_to_last_collected_prize_page()
	{
		CollectionSetManager csm = CollectionSetManager.get_instance();
		if (!csm)
		{
			return;
		}
		
		if (!m_prize_screen_scroll_list)
		{
			return;
		}
		
		// Each page is one scroll item, so the page index from the collection manager is used as
		// the item index, with zero scroll time.
		m_prize_screen_scroll_list.ScrollToItem(csm.page_number_of_last_collected_prize(), 0.0f);
	}
}
