/*
 * Fills a scroll list with pages of three puzzle menu components, one component per puzzle story.
 * When puzzle progress changes, it tells every component to refresh its progress and selection.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleMenuScreen : MonoBehaviour
{
	[SerializeField]
	private UIListItemContainer m_page_prefab;

	[SerializeField]
	private PuzzleMenuUIComponent m_menu_component_prefab;

	[SerializeField]
	private UIScrollList m_puzzle_menu_scroll_list;

	[SerializeField]
	private PuzzleMenuUIComponent[] m_menu_components;

	[SerializeField]
	private float m_component_spacing = 6.5f;

	private PuzzleManager m_puzzle_manager;

	/// <summary>
	/// Registers for progress changes first, then builds pages only if a scroll list is assigned;
	/// otherwise m_menu_components keeps its serialized contents.
	/// </summary>
	public void init(PuzzleManager puzzle_manager, PuzzleUIManager puzzle_ui_manager)
	{
		m_puzzle_manager = puzzle_manager;
		m_puzzle_manager.register_delegate_puzzle_progress_changed(puzzle_progress_changed);
		if (m_puzzle_menu_scroll_list != null)
		{
			List<UIListItemContainer> pages = new List<UIListItemContainer>();
			int puzzle_story_count = m_puzzle_manager.get_puzzle_story_count();
			// For example, 7 stories gives ceil(7/3) = 3 pages and an array of 9 components.
			int page_count = Mathf.CeilToInt(puzzle_story_count / 3f);
			m_menu_components = new PuzzleMenuUIComponent[page_count * 3];
			for (int i = 0; i < page_count; i++)
			{
				UIListItemContainer page = Object.Instantiate(m_page_prefab);
				for (int j = 0; j < 3; j++)
				{
					PuzzleMenuUIComponent menu_component = Object.Instantiate(m_menu_component_prefab);
					menu_component.transform.parent = page.transform;
					// Places the three entries top to bottom; with spacing 6.5, they sit at y =
					// 6.5, 0 and -6.5.
					menu_component.transform.localPosition = new Vector3(0f, m_component_spacing, 0f) - Vector3.up * j * m_component_spacing;
					// Story numbers count from 1, so page i, entry j asks for story i*3+j+1.
					menu_component.init(m_puzzle_manager.get_puzzles_in_story(i * 3 + j + 1), m_puzzle_manager, this);
					m_menu_components[i * 3 + j] = menu_component;
				}
				pages.Add(page);
			}
			for (int k = 0; k < pages.Count; k++)
			{
				m_puzzle_menu_scroll_list.AddItem(pages[k]);
			}
		}
	}

	/// <summary>
	/// Refreshes the progress of every component before updating their selection.
	/// </summary>
	public void puzzle_progress_changed()
	{
		for (int i = 0; i < m_menu_components.Length; i++)
		{
			m_menu_components[i].update_progress();
		}
		update_selection();
	}

	public void update_selection()
	{
		for (int i = 0; i < m_menu_components.Length; i++)
		{
			m_menu_components[i].update_puzzle_selection();
		}
	}
}
