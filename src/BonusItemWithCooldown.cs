/*
 * Bonus that, once activated, cannot be activated again until m_cooldown_time seconds of in-game
 * time have passed, counted down by a per-frame coroutine.
 */
using UnityEngine;
using System.Collections;

public class BonusItemWithCooldown : BonusItem 
{
	[SerializeField] private float m_cooldown_time = 60.0f;

	private float m_timer_until_activation;

	public float get_timer()
	{
		// The countdown can end below zero, so the value is clamped for display.
		return Mathf.Max(m_timer_until_activation, 0.0f);
	}

	public override bool can_activate_bonus()
	{
		return (m_timer_until_activation <= 0.0f && base.can_activate_bonus());
	}

	protected override void activate_bonus_logic()
	{
		m_timer_until_activation = m_cooldown_time;
		StartCoroutine(count_down_timer());
	}

	private IEnumerator count_down_timer()
	{
		while(m_timer_until_activation > 0.0f)
		{
			yield return new WaitForEndOfFrame();
			m_timer_until_activation -= GameBase.get_in_game_delta_time();
		}
	}
}
