/*
 * Drives a paged help screen through a scroll list. Page 0 is the menu, the i-th page button opens
 * page i + 1, and extra buttons give their page number directly. Page changes wait until the end
 * of the frame and are dropped while another is pending. A page button may carry a child whose
 * name contains "new"; tapping the button hides that marker. The load and save methods keep track
 * of which markers were already seen. load_instance_data builds the marker array, so it must run
 * before any tap or save.
 */
using UnityEngine;
using System.Collections;

public class HelpScreen : MonoBehaviour
{
	[System.Serializable]
	private class PageButtonDescription
	{
		public UIButton go_to_page_button = null;
		public int page_number = 1;
	}
	
	[SerializeField]
	private ScrollListArrows m_scroll_list_arrow_script = null;
	[SerializeField]
	private UIButton[] m_page_buttons = null;
	[SerializeField]
	private UIButton m_menu_button = null;
	[SerializeField]
	private float m_time_for_switch = 0.0f;
	
	[SerializeField]
	private PageButtonDescription[] m_additional_page_buttons = null;
	
	private GameObject[] m_new_icons = null;
	

	/// <summary>
	/// Set while a page switch waits for the end of the frame; requests that arrive meanwhile are
	/// ignored, not queued.
	/// </summary>
	private bool m_waiting_lock = false;

	public void init(GameUIManager game_ui_manager)
	{
		for (int i = 0; i < m_page_buttons.Length; ++i)
		{
			if (m_page_buttons[i])
			{
				m_page_buttons[i].SetInputDelegate(change_to_page);
			}
		}
		
		if (m_menu_button)
		{
			m_menu_button.AddInputDelegate(change_to_menu);
		}
		
		if (game_ui_manager)
		{
			game_ui_manager.register_panel_change_delegate(change_to_menu_logic, GameUIManager.PanelChange.PANEL_HELP);
		}
		
		foreach (PageButtonDescription page_button in m_additional_page_buttons)
		{
			if (page_button.go_to_page_button)
			{
				page_button.go_to_page_button.SetInputDelegate(change_to_page_additional);
			}
		}
	}
	
	private void change_to_menu_logic()
	{
		if (m_scroll_list_arrow_script)
		{
			if (m_menu_button)
			{
				m_menu_button.gameObject.SetActive(false);
			}
			
			StartCoroutine(wait_to_switch_page(0));
		}
	}
	
	private void change_to_page(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && m_scroll_list_arrow_script)
		{
			for (int i = 0; i < m_page_buttons.Length; ++i)
			{
				if ((UIButton)ptr.targetObj == m_page_buttons[i])
				{
					if (m_menu_button)
					{
						m_menu_button.gameObject.SetActive(true);
					}
					
					// Button index i maps to page i + 1. Its marker is hidden and cleared, so it
					// is not hidden again and is saved as seen.
					if (MathHelper.within(i, 0, m_page_buttons.Length) && m_new_icons[i])
					{
						UnityHelper.set_renderer_recursively(m_new_icons[i].transform, false);
						m_new_icons[i] = null;
					}
					
					StartCoroutine(wait_to_switch_page(i + 1));
					break;
				}
			}
		}
	}
	
	private void change_to_page_additional(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && m_scroll_list_arrow_script)
		{
			foreach (PageButtonDescription page_button in m_additional_page_buttons)
			{
				if (page_button.go_to_page_button == (UIButton)ptr.targetObj)
				{
					if (m_menu_button)
					{
						// Page 0 is the menu itself, so the button that returns to the menu is
						// hidden there.
						if (page_button.page_number == 0)
						{
							m_menu_button.gameObject.SetActive(false);
						}
						else
						{
							m_menu_button.gameObject.SetActive(true);
						}
					}
					
					// page_number - 1 turns the page back into a page-button index; for example,
					// page 3 uses the marker of the third page button.
					if (MathHelper.within(page_button.page_number - 1, 0, m_page_buttons.Length) && m_new_icons[page_button.page_number - 1])
					{
						UnityHelper.set_renderer_recursively(m_new_icons[page_button.page_number - 1].transform, false);
						m_new_icons[page_button.page_number - 1] = null;
					}
					
					StartCoroutine(wait_to_switch_page(page_button.page_number));
					break;
				}
			}
		}
	}
	
	private void change_to_menu(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			change_to_menu_logic();
		}
	}
	
	private IEnumerator wait_to_switch_page(int page_number)
	{
		if (m_waiting_lock == false)
		{
			m_waiting_lock = true;
			
			yield return new WaitForEndOfFrame();
			
			m_scroll_list_arrow_script.go_to_page_number(page_number, m_time_for_switch);
			
			m_waiting_lock = false;
		}
	}
	
	public void save_instance_data(int scene)
	{
		for (int i = 0; i < m_page_buttons.Length; ++i)
		{
			if (m_page_buttons[i])
			{
				// Drops the first three characters of the button name. With scene 2 and a button
				// named "BtnRules", the key is "s2::HS::Rules_new".
				string page_name = m_page_buttons[i].name.Substring(3);
				// Stores 0 while the marker is still present (unseen) and 1 once it has been
				// cleared.
				SaveSystem.SetInt("s" + scene + "::HS::" + page_name + "_new", (m_new_icons[i] != null) ? 0 : 1);
			}
		}
	}
	
	public void load_instance_data(int scene)
	{
		m_new_icons = new GameObject[m_page_buttons.Length];
		
		for (int i = 0; i < m_page_buttons.Length; ++i)
		{
			if (m_page_buttons[i])
			{
				foreach (Transform child in m_page_buttons[i].transform)
				{
					if (child.name.ToLower().Contains("new"))
					{
						m_new_icons[i] = child.gameObject;
						break;
					}
				}
			}
		}
		
		for (int i = 0; i < m_page_buttons.Length; ++i)
		{
			if (m_page_buttons[i])
			{
				string page_name = m_page_buttons[i].name.Substring(3);
				int page_read = SaveSystem.GetInt("s" + scene + "::HS::" + page_name + "_new", 0);
				// A nonzero saved value means seen, so the marker is hidden. A missing key reads
				// as 0 and leaves the marker showing.
				if (page_read != 0 && m_new_icons[i])
				{
					UnityHelper.set_renderer_recursively(m_new_icons[i].transform, false);
					m_new_icons[i] = null;
				}
			}
		}
	}
}
