/*
 * While active, lowers the fraction of the score multiplier kept after a miss and restores the
 * saved fraction once a countdown ends. Activation hides the item and its children, saves the
 * game's current fraction and sets the reduced one. It also gives the UI a remaining-time readout
 * and starts the coroutine that counts down by in-game delta time.
 */
using UnityEngine;
using System.Collections;

public class BonusItemPurpleSlimeReduction : BonusItem 
{
	[SerializeField] private float m_total_multiplier_reduction = 0.5f;
	[SerializeField] private float m_duration = 180;

	private float m_timer = 0;
	private float m_previous_multiplier_to_keep = 0;

	protected override void activate_bonus_logic()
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
			m_previous_multiplier_to_keep = game_paplinko.get_multiplier_to_keep_after_a_miss();
			// With the default reduction of 0.5, 1 - 0.5 = 0.5 of the multiplier is kept; the
			// clamp holds the value between 0 and 1.
			float multiplier_to_keep_percentage = Mathf.Clamp(1f - m_total_multiplier_reduction, 0f, 1f);
			game_paplinko.set_multiplier_to_keep_after_a_miss(multiplier_to_keep_percentage);
		}
		m_timer = m_duration;
		GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
		if (game_ui_manager != null)
		{
			game_ui_manager.addTimer(get_remaining_time, "Purple Slime");
		}

		StartCoroutine(active_bonus_coroutine());
	}

	protected override IEnumerator active_bonus_coroutine()
	{
		while (m_bonus_active == true)
		{
			m_timer -= GameBase.get_in_game_delta_time();
			if (m_timer <= 0)
			{
				m_bonus_active = false;

				GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
				if (game_paplinko != null)
				{
					game_paplinko.set_multiplier_to_keep_after_a_miss(m_previous_multiplier_to_keep);
				}
			}

			yield return new WaitForEndOfFrame();
		}
	}

	private float get_remaining_time()
	{
		return m_timer;
	}
}
