/*
 * Holds a minimum score for a limited time. Activation hides the item, remembers the minimum in
 * place before the lock, sets a new minimum at a percentage of the current score and starts a
 * countdown with a UI readout. On expiry, the coroutine passes the earlier minimum on to any other
 * active lock that recorded this one's minimum. It then restores the earlier minimum only if the
 * game's minimum still equals this lock's value. The timer and both minimums are saved under
 * scene-specific keys and reloaded to resume a running lock.
 */
using UnityEngine;
using System.Collections;

public class BonusItemScoreLock : BonusItem 
{
	[SerializeField] private float m_minimum_current_score_percentage = 100f;
	[SerializeField] private float m_duration = 180;

	private float m_timer = 0;
	/// <summary>
	/// The minimum this lock set; at expiry it is compared with the game's value to tell whether a
	/// later lock has replaced it.
	/// </summary>
	private float m_current_minimum;
	private float m_previous_minimum;

	protected override void activate_bonus_logic()
	{
		// A lock taken again while it runs keeps the minimum from before it was first taken.
		bool already_active = m_bonus_active;
		m_bonus_active = true;

		GetComponent<Renderer>().enabled = false;
		foreach (Transform child in transform)
		{
			if (child != null)
			{
				child.gameObject.SetActive(false);
			}
		}

		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko != null)
		{
			if (!already_active)
			{
				m_previous_minimum = game_paplinko.get_minimum_score();
			}
			float current_score = game_paplinko.get_current_score();
			// Example: a score of 2000 at 100 percent gives a minimum of 2000; at 50 percent it
			// gives 1000. No lower bound is applied here.
			m_current_minimum = (current_score * m_minimum_current_score_percentage) / 100f;

			game_paplinko.set_minimum_score(m_current_minimum);
		}
		m_timer = m_duration;
		GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
		if (game_ui_manager != null)
		{
			game_ui_manager.addTimer(get_remaining_time, "Score Lock");
		}

		StartCoroutine(active_bonus_coroutine());
	}

	protected override IEnumerator active_bonus_coroutine()
	{
		while (m_bonus_active == true)
		{
			// Counts down by in-game delta time once per frame; the expiry branch runs a single
			// time because it clears the flag that keeps the loop going.
			m_timer -= GameBase.get_in_game_delta_time();
			if (m_timer <= 0)
			{
				m_bonus_active = false;

				GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
				if (game_paplinko != null)
				{
					// Hands the minimum from before pickup on to any lock taken while this one was active.
					foreach (BonusItemScoreLock other in FindObjectsOfType<BonusItemScoreLock>())
					{
						if (other != this && other.m_bonus_active && other.m_previous_minimum == m_current_minimum)
						{
							other.m_previous_minimum = m_previous_minimum;
						}
					}
					// Restores the minimum that was in place before pickup, unless a later lock holds it now.
					if (game_paplinko.get_minimum_score() == m_current_minimum)
					{
						game_paplinko.set_minimum_score(m_previous_minimum);
					}
				}
			}

			yield return new WaitForEndOfFrame();
		}
	}

	private float get_remaining_time()
	{
		return m_timer;
	}

	public override void load_instance_data(int scene)
	{
		base.load_instance_data(scene);

		string key_prefix = "s" + scene + "::bi_sl::";
		m_timer = SaveSystem.GetFloat(key_prefix + "timer", m_timer);
		m_current_minimum = SaveSystem.GetFloat(key_prefix + "current_minimum", m_current_minimum);
		m_previous_minimum = SaveSystem.GetFloat(key_prefix + "previous_minimum", m_previous_minimum);

		// A positive saved timer means the lock was running; it is applied again with the saved
		// minimum, and the saved earlier minimum is kept for restoring at expiry.
		if (m_timer > 0)
		{
			m_bonus_active = true;

			GetComponent<Renderer>().enabled = false;
			foreach (Transform child in transform)
			{
				if (child != null)
				{
					child.gameObject.SetActive(false);
				}
			}

			GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
			if (game_paplinko != null)
			{
				game_paplinko.set_minimum_score(m_current_minimum);
			}
			GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
			if (game_ui_manager != null)
			{
				game_ui_manager.addTimer(get_remaining_time, "Score Lock");
			}

			StartCoroutine(active_bonus_coroutine());
		}
	}

	public override void save_instance_data(int scene)
	{
		base.save_instance_data(scene);

		string key_prefix = "s" + scene + "::bi_sl::";
		SaveSystem.SetFloat(key_prefix + "timer", m_timer);
		SaveSystem.SetFloat(key_prefix + "current_minimum", m_current_minimum);
		SaveSystem.SetFloat(key_prefix + "previous_minimum", m_previous_minimum);
	}
}
