/*
 * Portals work in linked pairs: a ball entering one is frozen, placed at the partner and released
 * there. The partner then ignores that ball for m_delay_ball_can_enter_same_portal seconds, so it
 * is not sent straight back. The static fields are shared by every portal, so hits through either
 * portal count toward one total. Each portal turns itself off in Update once that total reaches
 * its m_hits_to_disappear, and both portals spin about z each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PeggleSpecialPortal : PeggleSpecialBase
{
	private static int s_total_hits_so_far;
	private static int s_num_portals = 0;
	[SerializeField]
	private Material m_second_portal_material;
	private PeggleSpecialPortal m_other_portal;
	private List<PaplinkoBallBase> m_recently_launched_balls = new List<PaplinkoBallBase>();
	[SerializeField]
	private float m_delay_ball_can_enter_same_portal = 0.5f;
	[SerializeField]
	private float m_rotation_degrees_per_second = 10.0f;


	protected override void do_init_logic()
	{
		set_destructible_peggle(false);
		++s_num_portals;

		// Only the first counted portal turns on a random partner, links it back and gives it the
		// second material.
		if (s_num_portals < 2)
		{
			m_other_portal = (PeggleSpecialPortal)PeggleManager.get_instance().turn_on_random_peggle_of_type(PeggleManager.SpecialPeggleTypes.PORTAL);
			m_other_portal.set_other_portal(this);
			m_other_portal.set_second_portal_material();
		}
		s_total_hits_so_far = 0;
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.CompareTag("Ball") && other.transform.parent)
		{
			PaplinkoBallBase ball = other.transform.parent.gameObject.GetComponent<PaplinkoBallBase>();
			if (ball.has_dropped() && !ball.GetComponent<Rigidbody>().isKinematic)
			{
				do_hit_logic(ball);
			}
		}
	}

	protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
	{
		if (!m_recently_launched_balls.Contains(paplinko_ball))
		{
			// Physics is paused for the move, and launch_ball on the partner turns it back on
			// after copying the position.
			paplinko_ball.GetComponent<Rigidbody>().isKinematic = true;
			m_other_portal.launch_ball(paplinko_ball);

			SoundManagerPaplinko.play_sound_static(get_hit_sound());

			++s_total_hits_so_far;
			if (gameObject.activeInHierarchy)
			{
				for (int i = 0; i < m_collision_fx_prefabs.Length; ++i)
				{
					// Centre effects are offset from the portal's local position; the others use
					// only the prefab's own local offset.
					if (m_collision_fx_prefabs[i].m_spawn_point == CollisionDescriptions.SpawnPoint.COLLISION_CENTER)
					{
						ParticleSystemManager.play_one_shot_effect_static(m_collision_fx_prefabs[i].m_collision_fx_prefab, gameObject.transform.localPosition + m_collision_fx_prefabs[i].m_collision_fx_prefab.transform.localPosition, transform, true);
					}
					else
					{
						ParticleSystemManager.play_one_shot_effect_static(m_collision_fx_prefabs[i].m_collision_fx_prefab, m_collision_fx_prefabs[i].m_collision_fx_prefab.transform.localPosition, transform, true);
					}
				}
			}
		}
	}

	public void launch_ball(PaplinkoBallBase ball)
	{
		m_recently_launched_balls.Add(ball);
		// Copies this portal's local position, not its world position.
		ball.transform.localPosition = transform.localPosition;
		ball.gameObject.GetComponent<Rigidbody>().isKinematic = false;
		StartCoroutine(remove_ball_from_recently_launched(ball));
	}

	public void set_other_portal(PeggleSpecialPortal portal)
	{
		m_other_portal = portal;
	}

	public void set_second_portal_material()
	{
		if (m_second_portal_material != null)
		{
			GetComponent<Renderer>().material = m_second_portal_material;
		}
	}

	public IEnumerator remove_ball_from_recently_launched(PaplinkoBallBase ball)
	{
		yield return new WaitForSeconds(m_delay_ball_can_enter_same_portal);
		m_recently_launched_balls.Remove(ball);
	}

	public void Update()
	{
		// s_total_hits_so_far is reset to 0 in do_init_logic, so each newly initialised portal
		// starts the shared count over.
		if (s_total_hits_so_far >= m_hits_to_disappear)
		{
			--s_num_portals;
			turn_off_peggle();
		}
		gameObject.transform.Rotate(0.0f, 0.0f, m_rotation_degrees_per_second * Time.deltaTime);
	}
}
