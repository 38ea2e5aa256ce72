/*
 * Gives an unshielded ball (one affected by a miss) a shield child and clears its miss flag,
 * setting its slime flag from m_destroy_slime. The peg starts non-destructible and becomes
 * destructible once m_shields_to_disappear shields are counted. With the default of 1, the first
 * shield does it.
 */
using UnityEngine;

public class PeggleSpecialShield : PeggleSpecialBase
{
	[SerializeField]
	private bool m_shielded_balls_increment_count = false;
	[SerializeField]
	private bool m_destroy_slime = false;
	[SerializeField]
	private GameObject m_shield_prefab;
	private int m_shields_so_far = 0;
	[SerializeField]
	private int m_shields_to_disappear = 1;

	protected override void do_init_logic()
	{
		set_destructible_peggle(false);
	}

	protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
	{
		if (m_shield_prefab == null)
		{
			// Without a prefab the hit is dropped entirely, including the base hit handling.
			return;
		}

		if (paplinko_ball.is_affected_by_miss())
		{
			GameObject shield = GameObject.Instantiate(m_shield_prefab);
			shield.transform.parent = paplinko_ball.transform;
			shield.transform.localPosition = new Vector3(0.0f, 0.0f, -1.5f);
			paplinko_ball.set_affected_by_miss(false);
			paplinko_ball.set_destroy_slime(m_destroy_slime);
			++m_shields_so_far;
		}
		else if (!paplinko_ball.is_affected_by_miss() && m_shielded_balls_increment_count)
		{
			++m_shields_so_far;
		}

		if (m_shields_so_far >= m_shields_to_disappear)
		{
			set_destructible_peggle(true);
		}
		base.do_hit_logic(paplinko_ball);
	}
}
