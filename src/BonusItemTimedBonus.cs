/*
 * Base for bonuses that run for a duration counted down in in-game time and saved per scene.
 * Activation either extends a running timer or queues one more grant, which turn_on_bonus converts
 * into time once the main panel is showing. turn_on_bonus then hides the item's renderer and child
 * objects and starts the countdown coroutine, which calls turn_off_bonus when time runs out.
 * Subclasses supply the timer storage and the save key.
 */
using UnityEngine;
using System.Collections;

public class BonusItemTimedBonus : BonusItem
{
	[SerializeField] private float m_duration;
	[SerializeField] private bool m_destroy_if_active = false;

	private int m_times_to_give_bonus;

	protected virtual float m_timer { get; set; }

	protected virtual string m_save_string_id { get; set; } 

	protected override void activate_bonus_logic()
	{
		// Already running: extend, e.g. 10 s left plus a 30 s duration gives 40 s; the item object
		// can then be destroyed.
		if (m_timer > 0.0f)
		{
			m_timer += m_duration;
			if(m_destroy_if_active)
			{
				Destroy(gameObject);
			}
		}
		else
		{
			m_times_to_give_bonus++;
			// Only the first queued grant registers turn_on_bonus for the main-panel change, or
			// calls it at once if that panel is already active.
			if (GameUIManager.get_instance() != null && m_times_to_give_bonus == 1)
			{
				GameUIManager.get_instance().register_panel_change_delegate(turn_on_bonus, GameUIManager.PanelChange.PANEL_MAIN);
				if (GameUIManager.get_instance().is_main_panel_current_and_active()) turn_on_bonus();
			}
		}
	}

	protected override IEnumerator active_bonus_coroutine()
	{
		while(m_bonus_active)
		{
			m_timer -= GameBase.get_in_game_delta_time();

			if (m_timer <= 0.0f)
			{
				m_bonus_active = false;

				turn_off_bonus();
			}
			
			yield return new WaitForEndOfFrame();
		}
	}

	public override void load_instance_data(int scene)
	{
		base.load_instance_data(scene);

		// Keys look like "s3" + m_save_string_id + "timer" for scene 3, matching what
		// save_instance_data writes.
		string save_id = "s" + scene + m_save_string_id;
		m_timer = SaveSystem.GetFloat(save_id + "timer", 0.0f);
		m_times_to_give_bonus = SaveSystem.GetInt(save_id + "m_times_to_give_bonus", 0);

		if (m_timer > 0.0f || m_times_to_give_bonus > 0)
		{
			turn_on_bonus();
		}
	}

	public override void save_instance_data(int scene)
	{
		base.save_instance_data(scene);

		string save_id = "s" + scene + m_save_string_id;
		SaveSystem.SetFloat(save_id + "timer", m_timer);
		SaveSystem.SetInt(save_id + "m_times_to_give_bonus", m_times_to_give_bonus);
	}

	public virtual void turn_on_bonus()
	{
		if (GameUIManager.get_instance() != null)
		{
			GameUIManager.get_instance().unregister_panel_change_delegate(turn_on_bonus, GameUIManager.PanelChange.PANEL_MAIN);
		}

		GetComponent<Renderer>().enabled = false;

		foreach(Transform t in transform)
		{
			if(t != null)
			{
				t.gameObject.SetActive(false);
			}
		}

		if (m_times_to_give_bonus > 0)
		{
			// Queued grants become time, e.g. duration 30 with 2 grants gives 60; this overwrites
			// any remaining timer.
			m_timer = m_duration * m_times_to_give_bonus;
			m_times_to_give_bonus = 0;
		}

		if (m_timer > 0.0f)
		{
			m_bonus_active = true;

			StartCoroutine(active_bonus_coroutine());
		}
	}

	public virtual void turn_off_bonus()
	{

	}

	protected float get_remaining_time()
	{
		return m_timer;
	}
}
