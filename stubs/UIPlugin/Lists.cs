// Stands in for the UI plug-in's scroll list, list items and progress bar (EZ GUI style): the list keeps
// its items as children and a scroll position from 0 to 1; the bar keeps its value. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIListItemContainer : MonoBehaviour
{
}

public class UIScrollList : MonoBehaviour
{
	public enum ORIENTATION
	{
		VERTICAL
	}

	public enum ALIGNMENT
	{
		LEFT_TOP
	}

	public Vector2 viewableArea;
	public ORIENTATION orientation;
	public ALIGNMENT alignment;

	List<MonoBehaviour> m_items = new List<MonoBehaviour>();
	float m_scroll_position;
	int m_selected_index = -1;

	public float ScrollPosition
	{
		get { return m_scroll_position; }
		set { m_scroll_position = Mathf.Clamp01(value); }
	}

	public void AddItem(UIListItemContainer item)
	{
		add_item(item);
	}

	// Makes a copy of the prefab, whose UIListItem (or UIListItemContainer) joins the list.
	public MonoBehaviour CreateItem(GameObject prefab)
	{
		GameObject copy = Instantiate(prefab);
		MonoBehaviour item = copy.GetComponent<UIListItem>();
		if (!item)
		{
			item = copy.GetComponent<UIListItemContainer>();
		}
		add_item(item);
		return item;
	}

	// Scrolls at once, whatever the time asked.
	public void ScrollToItem(int index, float scroll_time = 0.0f)
	{
		ScrollPosition = m_items.Count > 1 ? (float)index / (m_items.Count - 1) : 0.0f;
	}

	public void SetSelectedItem(int index)
	{
		m_selected_index = index;
	}

	void add_item(MonoBehaviour item)
	{
		item.transform.parent = transform;
		m_items.Add(item);
	}
}

public class UIProgressBar : MonoBehaviour
{
	public float Value { get; set; }
}
