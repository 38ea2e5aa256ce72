/*
 * Schedules the going-away effect and turn_off_peggle with Invoke, either at initialisation or,
 * when m_wait_for_hit is set, on the first hit. m_called_invoke_methods keeps this to a single
 * schedule.
 */
using UnityEngine;

public class PeggleSpecialTimedDisappear : PeggleSpecialBase
{
	[SerializeField]
	private float m_time_to_disappear = 1.0f;
	[SerializeField]
	private float m_time_before_effect = 0.5f;
	[SerializeField]
	private bool m_wait_for_hit = false;
	private bool m_called_invoke_methods = false;

	protected override void do_init_logic()
	{
		if (!m_wait_for_hit)
		{
			invoke_methods();
		}
	}
	protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
	{
		if (m_wait_for_hit)
		{
			invoke_methods();
		}
	}

	private void invoke_methods()
	{
		if (!m_called_invoke_methods)
		{
			m_called_invoke_methods = true;
			// Invoke looks methods up by name, so renaming either target silently stops it being
			// called.
			Invoke("turn_on_going_away_effect", m_time_before_effect);
			Invoke("turn_off_peggle", m_time_to_disappear);
		}
	}

	private void turn_on_going_away_effect()
	{
	}
}
