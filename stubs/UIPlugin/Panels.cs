// Stands in for the UI plug-in's panel manager and panels (EZ GUI style). A manager's panels are its
// direct children carrying a UIPanelBase. Bringing one in activates it and dismisses (deactivates) the
// current one, which goes on the history that MoveBack walks. The string and no-argument forms route to
// the virtual members, which the game's managers override.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPanelBase : MonoBehaviour
{
}

public class UIPanel : UIPanelBase
{
}

public class UIPanelManager : MonoBehaviour
{
	public enum MENU_DIRECTION
	{
		Auto
	}

	public UIPanelBase initialPanel;
	protected UIPanelBase curPanel;

	List<UIPanelBase> m_history = new List<UIPanelBase>();
	bool m_woken;

	public UIPanelBase CurrentPanel
	{
		get { return curPanel; }
	}

	// A frame after the start (once the scene's scripts have set up) the other panels are dismissed.
	void Start()
	{
		StartCoroutine(dismiss_others_next_frame());
	}

	// On waking the initial panel is current unless one was brought in first. Back on screen, only
	// the current panel shows (a deactivation stopped the dismissal above).
	void OnEnable()
	{
		if (!m_woken && !curPanel && initialPanel)
		{
			show(initialPanel);
		}
		m_woken = true;
		if (curPanel)
		{
			StartCoroutine(dismiss_others_next_frame());
		}
	}

	public void AddChild(GameObject child)
	{
		child.transform.parent = transform;
		StartCoroutine(dismiss_others_next_frame());
	}

	public void BringIn(string panelName)
	{
		BringIn(panelName, MENU_DIRECTION.Auto);
	}

	public void BringIn(string panelName, MENU_DIRECTION dir)
	{
		foreach (UIPanelBase panel in get_panels())
		{
			if (panel.name == panelName)
			{
				BringIn(panel, dir);
				return;
			}
		}
		Debug.LogWarning("UIPanelManager " + name + " has no panel " + panelName);
	}

	public virtual void BringIn(UIPanelBase panel, MENU_DIRECTION dir)
	{
		if (curPanel && curPanel != panel)
		{
			m_history.Add(curPanel);
		}
		show(panel);
	}

	// Brings in the panel after the current one, in child order.
	public virtual bool MoveForward()
	{
		List<UIPanelBase> panels = get_panels();
		int next = panels.IndexOf(curPanel) + 1;
		if (next >= panels.Count)
		{
			return false;
		}
		if (curPanel)
		{
			m_history.Add(curPanel);
		}
		show(panels[next]);
		return true;
	}

	public virtual bool MoveBack()
	{
		if (m_history.Count == 0)
		{
			return false;
		}
		UIPanelBase panel = m_history[m_history.Count - 1];
		m_history.RemoveAt(m_history.Count - 1);
		show(panel);
		return true;
	}

	public void Dismiss()
	{
		Dismiss(MENU_DIRECTION.Auto);
	}

	public void DismissImmediate()
	{
		Dismiss(MENU_DIRECTION.Auto);
	}

	// Leaves no panel current and ends the history.
	public virtual void Dismiss(MENU_DIRECTION dir)
	{
		if (curPanel)
		{
			curPanel.gameObject.SetActive(false);
		}
		curPanel = null;
		m_history.Clear();
	}

	void show(UIPanelBase panel)
	{
		if (curPanel && curPanel != panel)
		{
			curPanel.gameObject.SetActive(false);
		}
		curPanel = panel;
		panel.gameObject.SetActive(true);
	}

	List<UIPanelBase> get_panels()
	{
		List<UIPanelBase> panels = new List<UIPanelBase>();
		foreach (Transform child in transform)
		{
			UIPanelBase panel = child.GetComponent<UIPanelBase>();
			if (panel)
			{
				panels.Add(panel);
			}
		}
		return panels;
	}

	IEnumerator dismiss_others_next_frame()
	{
		yield return null;
		foreach (UIPanelBase panel in get_panels())
		{
			if (panel != curPanel)
			{
				panel.gameObject.SetActive(false);
			}
		}
	}
}
