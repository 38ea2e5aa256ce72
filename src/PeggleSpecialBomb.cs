/*
 * When a ball hits, the bomb records its position, moves itself to z = -10 and waits
 * m_effect_delay_time seconds. It then collides every other peg near the recorded position with
 * the same ball, and finally asks PeggleManager to turn it off. Pegs whose score multiplier is
 * above zero are hit during the scan, while the rest are collected and hit after it. Turning off
 * only plays the disappear effect and hides the renderer, leaving the object in place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PeggleSpecialBomb : PeggleSpecialBase
{
	private List<PeggleBase> m_peggles_hit;
	[SerializeField]
	private float m_square_hit_radius = 0.4f;
	[SerializeField]
	private float m_effect_delay_time = 0.4f;
	private Vector3 m_original_position;

	protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
	{
		base.do_hit_logic(paplinko_ball);
		// Saved before the z change, because the range test and the hit side use this position.
		m_original_position = transform.position;
		transform.position = new Vector3(transform.position.x, transform.position.y, -10.0f);
		StartCoroutine(delay_collisions_coroutine(paplinko_ball));
	}
	private IEnumerator delay_collisions_coroutine(PaplinkoBallBase paplinko_ball)
	{
		yield return new WaitForSeconds(m_effect_delay_time);

		m_peggles_hit = new List<PeggleBase>(6);
		PeggleManager peggle_manager = PeggleManager.get_instance();
		if (peggle_manager)
		{
			PeggleBase[] peggle_list = peggle_manager.get_peggle_list();
			if (peggle_list != null)
			{
				foreach (PeggleBase peggle in peggle_list)
				{
					if (peggle != null && peggle != this)
					{
						float distance_sq = (m_original_position - peggle.transform.position).sqrMagnitude;
						if (distance_sq < m_square_hit_radius)
						{
							if (peggle.get_score_multiplier() > 0.0f)
							{
								// The flag is true when the bomb lies to the right of the peg.
								peggle.do_ball_collision(peggle.transform.position, (m_original_position.x > peggle.transform.position.x), paplinko_ball);
							}
							else
							{
								//We should bump this until after we're done iterating through the list
								m_peggles_hit.Add(peggle);
							}
						}
					}
				}
			}
		}

		foreach (PeggleBase peggle in m_peggles_hit)
		{
			if (peggle != null)
			{
				peggle.do_ball_collision(peggle.transform.position, (m_original_position.x > peggle.transform.position.x), paplinko_ball);
			}
		}

		if (peggle_manager)
		{
			peggle_manager.turn_off_peggle(this);
		}
	}
	protected override void turn_off_peggle()
	{
		if (m_peg_disappear_effect)
		{
			ParticleSystemManager.play_one_shot_effect_static(m_peg_disappear_effect, transform.localPosition, transform.parent);
		}
		gameObject.GetComponent<Renderer>().enabled = false;
	}
}
