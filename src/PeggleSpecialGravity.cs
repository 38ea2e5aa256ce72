/*
 * Once initialised, pulls every child of the spawner's consumable parent toward the peg each
 * physics step, while the object is active and spawning is not paused. The force is
 * m_gravitational_force_sq divided by the squared distance raised to
 * m_distance_magnitude_exponential_factor. At distance 2 with the defaults that is 200 / 4^1.25 ≈
 * 35.4.
 */
using System.Collections;
using UnityEngine;

public class PeggleSpecialGravity : PeggleSpecialBase
{
	[SerializeField]
	private float m_gravitational_force_sq = 200.0f;
	[SerializeField]
	private float m_distance_magnitude_exponential_factor = 1.25f;
	private SpawnerPaplinko m_spawner_paplinko;

	protected override void do_init_logic()
	{
		base.do_init_logic();
		m_spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
		StartCoroutine(gravity_coroutine());
	}

	private IEnumerator gravity_coroutine()
	{
		while (gameObject && gameObject.activeInHierarchy)
		{
			if (!m_spawner_paplinko.is_spawning_paused())
			{
				GameObject parent = m_spawner_paplinko.get_consumable_parent();
				foreach (Transform ball in parent.transform)
				{
					Vector3 force = transform.position - ball.position;
					float distance_falloff = Mathf.Pow(force.sqrMagnitude, m_distance_magnitude_exponential_factor);
					force.Normalize();
					force *= m_gravitational_force_sq / distance_falloff;
					ball.GetComponent<Rigidbody>().AddForce(force);
				}
			}
			yield return new WaitForFixedUpdate();
		}
	}
}
