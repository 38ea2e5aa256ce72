/*
 * Manages the sub-HUD panels and tells GameUIManager the resulting panel after every move,
 * bring-in or dismissal. init must therefore set the manager reference before any navigation. The
 * reveal button starts a timer that dismisses the hideable HUD if it is still the current panel
 * when the timer ends. Any PANEL_ALL_NOT_SUB change reported by GameUIManager hides it at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainSubHUDManager : UIPanelManager 
{
	[SerializeField] UIPanel m_hideable_hud;
	[SerializeField] float m_time_before_hud_hides = 5.0f;
	[SerializeField] UIButton m_hud_reveal_button;

	private bool				m_waiting = false;
	private GameUIManager		m_game_ui_manager_ref;

	private Queue<Arrows> m_arrow_queue = null;

	[System.Serializable]
	private class ArrowInstanceData
	{
		[SerializeField] private ForceDeactivate m_arrow;
		[SerializeField] private GameObject m_pulsating_object;
		[SerializeField] private UIButton m_animation_dismissal_button;
		[SerializeField] private Arrows m_arrow_type;
		[SerializeField] private bool m_is_on_hideable_hud = true;
		private bool m_showing = false;

		private Vector3 m_pulsating_base_scale;
		private Vector3 m_base_position;

		public void reset_position_and_scale()
		{
			if(m_pulsating_object)
			{
				if(m_arrow)
				{
					// m_base_position is an offset from the pulsating object, so the arrow is
					// placed relative to wherever that object now is.
					m_arrow.transform.position = m_base_position + m_pulsating_object.transform.position;
				}
				m_pulsating_object.transform.localScale = m_pulsating_base_scale;
			}
		}

		public void set_arrow_visible(bool is_visible)
		{
			if(m_arrow)
			{
				m_arrow.stay_disabled = !is_visible;
				m_arrow.gameObject.SetActive(is_visible);
			}
		}

		public ForceDeactivate get_arrow()								{ return m_arrow; }
		public GameObject get_pulsating_object()						{ return m_pulsating_object; }
		public UIButton get_animation_dismissal_button()				{ return m_animation_dismissal_button; }
		public Arrows get_arrow_type()									{ return m_arrow_type; }
		public bool is_on_hideable_hud()								{ return m_is_on_hideable_hud; }
		public bool is_showing()										{ return m_showing; }
		public void set_is_showing(bool new_val)						{ m_showing = new_val; }
		public Vector3 get_pulsating_base_scale()						{ return m_pulsating_base_scale; }
		public void set_pulsating_base_scale(Vector3 new_scale)			{ m_pulsating_base_scale = new_scale; }
		public Vector3 get_base_position()								{ return m_base_position; }
		public void set_base_position(Vector3 new_position)				{ m_base_position = new_position; }
	}

	public enum Arrows
	{
		None = 0,
		Prize,
		Shop,
		Options,
		Help,
		Menu,
		Power1,
		Power2,
		Power3,
		Power4,
		/// <summary>
		/// SIZE equals the number of entries before it, 10, counting None.
		/// </summary>
		SIZE
	}

	public void init(GameUIManager game_ui_manager)
	{
		m_game_ui_manager_ref = game_ui_manager;

		game_ui_manager.register_panel_change_delegate(hide_hud_immediate, GameUIManager.PanelChange.PANEL_ALL_NOT_SUB);
		if(m_hud_reveal_button)
		{
			m_hud_reveal_button.scriptWithMethodToInvoke = this;
			// The button calls the parameterless overload by name, so renaming that method would
			// disconnect the button.
			m_hud_reveal_button.methodToInvoke = "start_wait_for_hud_hide";
		}
	}

	void start_wait_for_hud_hide()
	{
		start_wait_for_hud_hide(m_time_before_hud_hides);
	}

	void start_wait_for_hud_hide(float time)
	{
		// A press while a wait is running and the hideable HUD is not current cancels the wait;
		// otherwise a new wait starts. Coroutines are started by name so that StopCoroutine with
		// the same name can stop them.
		if(m_waiting && curPanel != m_hideable_hud)
		{
			StopCoroutine("wait_for_hud_hide");
			m_waiting = false;
		}
		else
		{
			StartCoroutine("wait_for_hud_hide", time);
		}
	}

	public IEnumerator wait_for_hud_hide(float time)
	{
		m_waiting = true;
		yield return new WaitForSeconds(time);
		// The HUD is dismissed only if it is still the current panel when the delay ends.
		if(curPanel == m_hideable_hud)
		{
			Dismiss();
		}
		m_waiting = false;
	}

	public void hide_hud_immediate()
	{
		if(curPanel == m_hideable_hud)
		{
			StopCoroutine("wait_for_hud_hide");
			m_waiting = false;
			Dismiss();
		}
	}


	public override bool MoveForward()
	{
		bool value = base.MoveForward();
		m_game_ui_manager_ref.switched_to_sub_panel(curPanel);
		return value;
	}

	public override bool MoveBack()
	{
		bool value = base.MoveBack();
		m_game_ui_manager_ref.switched_to_sub_panel(curPanel); 
		return value;
	}

	public override void BringIn(UIPanelBase panel, MENU_DIRECTION dir)
	{
		base.BringIn(panel, dir);
		m_game_ui_manager_ref.switched_to_sub_panel(panel);
	}

	public override void Dismiss(MENU_DIRECTION dir)
	{ 
		base.Dismiss(dir);
		// Passing null tells GameUIManager that no sub panel is current.
		m_game_ui_manager_ref.switched_to_sub_panel(null);
		m_game_ui_manager_ref.set_consider_main_panel_active(true);
	}
}
