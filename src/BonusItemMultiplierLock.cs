/*
 * Holds a floor under the score multiplier for a limited time. Activation hides the item, records
 * the floor in place before the lock, sets a new floor at a percentage of the current multiplier
 * and starts a countdown shown in the UI. When the countdown ends, the coroutine puts the earlier
 * floor back and coordinates with other active locks so that overlapping locks unwind in turn. The
 * timer and both floors are saved per scene; on load, a running lock gets its floor, UI timer and
 * coroutine back.
 */
using UnityEngine;
using System.Collections;

public class BonusItemMultiplierLock : BonusItem 
{
	/// <summary>
	/// Percentage of the current multiplier used as the floor; 100 locks the multiplier where it
	/// stands.
	/// </summary>
	[SerializeField] private float m_minimum_current_multiplier_percentage = 100f;
	[SerializeField] private float m_duration = 180;

	private float m_timer = 0;
	private float m_current_minimum_multiplier = 0;
	private float m_previous_minimum_multiplier = 0;

	protected override void activate_bonus_logic()
	{
		// A lock taken again while it runs keeps the floor from before it was first taken.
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
				m_previous_minimum_multiplier = game_paplinko.get_minimum_score_multipler();
			}
			float current_score_multiplier = game_paplinko.get_current_score_multiplier();
			// Example: a multiplier of 3 at 100 percent gives a floor of 3; at 50 percent it gives
			// 1.5.
			m_current_minimum_multiplier = (current_score_multiplier * m_minimum_current_multiplier_percentage) / 100f;

			// The floor is kept at 1 or more, so a multiplier of 1.5 at 50 percent (0.75) becomes
			// 1.
			if (m_current_minimum_multiplier < 1f)
			{
				m_current_minimum_multiplier = 1f;
			}

			game_paplinko.set_minimum_score_multiplier(m_current_minimum_multiplier);
		}
		m_timer = m_duration;
		GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
		if (game_ui_manager != null)
		{
			game_ui_manager.addTimer(get_remaining_time, "Multi Lock");
		}

		StartCoroutine(active_bonus_coroutine());
	}

	protected override IEnumerator active_bonus_coroutine()
	{
		while (m_bonus_active == true)
		{
			// The expiry branch runs once, because it clears the active flag that keeps this
			// per-frame loop going.
			m_timer -= GameBase.get_in_game_delta_time();
			if (m_timer <= 0)
			{
				m_bonus_active = false;

				GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
				if (game_paplinko != null)
				{
					// Hands the floor from before pickup on to any lock taken while this one was active.
					foreach (BonusItemMultiplierLock other in FindObjectsOfType<BonusItemMultiplierLock>())
					{
						if (other != this && other.m_bonus_active && other.m_previous_minimum_multiplier == m_current_minimum_multiplier)
						{
							other.m_previous_minimum_multiplier = m_previous_minimum_multiplier;
						}
					}
					// Puts back the floor that was in place before pickup, unless a later lock holds it now.
					if (game_paplinko.get_minimum_score_multipler() == m_current_minimum_multiplier)
					{
						game_paplinko.set_minimum_score_multiplier(m_previous_minimum_multiplier);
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

		// Keys carry the scene number so each scene keeps its own lock state; the current field
		// values serve as defaults when a key is absent.
		string key_prefix = "s" + scene + "::bi_ml::";
		m_timer = SaveSystem.GetFloat(key_prefix + "timer", m_timer);
		m_current_minimum_multiplier = SaveSystem.GetFloat(key_prefix + "current_minimum_multiplier", m_current_minimum_multiplier);
		m_previous_minimum_multiplier = SaveSystem.GetFloat(key_prefix + "previous_minimum_multiplier", m_previous_minimum_multiplier);

		// A positive saved timer means the lock was running when saved, so the saved floor is
		// applied again while the saved earlier floor is kept for expiry.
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
				game_paplinko.set_minimum_score_multiplier(m_current_minimum_multiplier);
			}
			GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
			if (game_ui_manager != null)
			{
				game_ui_manager.addTimer(get_remaining_time, "Multi Lock");
			}

			StartCoroutine(active_bonus_coroutine());
		}
	}

	public override void save_instance_data(int scene)
	{
		base.save_instance_data(scene);

		string key_prefix = "s" + scene + "::bi_ml::";
		SaveSystem.SetFloat(key_prefix + "timer", m_timer);
		SaveSystem.SetFloat(key_prefix + "current_minimum_multiplier", m_current_minimum_multiplier);
		SaveSystem.SetFloat(key_prefix + "previous_minimum_multiplier", m_previous_minimum_multiplier);
	}
}
