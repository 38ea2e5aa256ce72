/*
 * While active, lowers the fraction of score kept after a miss, then restores the saved fraction
 * when a countdown ends. Activation hides the item and its children, saves the game's current
 * fraction and sets the reduced one. It then gives the UI a remaining-time readout and starts a
 * coroutine that ticks the timer down by in-game delta time each frame.
 */
using UnityEngine;
using System.Collections;

public class BonusItemGreenSlimeReduction : BonusItem 
{
	[SerializeField] private float m_total_score_reduction = 0.25f;
	[SerializeField] private float m_duration = 180;

	private float m_timer = 0;
	private float m_previous_score_to_keep = 0;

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
			m_previous_score_to_keep = game_paplinko.get_score_to_keep_after_a_miss();
			// With the default reduction of 0.25, 1 - 0.25 = 0.75 of the score is kept; the clamp
			// holds the result between 0 and 1 for reductions above 1 or below 0.
			float score_to_keep_percentage = Mathf.Clamp(1f - m_total_score_reduction, 0f, 1f);
			game_paplinko.set_score_to_keep_after_a_miss(score_to_keep_percentage);
		}
		m_timer = m_duration;
		GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
		if (game_ui_manager != null)
		{
			game_ui_manager.addTimer(get_remaining_time, "Green Slime");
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
					game_paplinko.set_score_to_keep_after_a_miss(m_previous_score_to_keep);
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
