/*
 * Gives spawned balls a shield. Activation sets or tops up a count of shields and, the first time,
 * subscribes to the spawner's consumable-spawned event. Each spawned ball gets a shield child
 * object, stops being affected by a miss and uses up one shield. The coroutine unsubscribes once
 * the count reaches zero.
 */
using UnityEngine;
using System.Collections;

public class BonusItemShield : BonusItem 
{
	[SerializeField] private GameObject m_shield_prefab;

	[SerializeField] private int m_number_of_shields_to_add = 3;
	private int m_remaining_shields = 0;

	protected override void activate_bonus_logic()
	{
		if (m_bonus_active == true)
		{
			// Picking it up again while active adds to the remaining count; for example, 1 left
			// plus 3 gives 4.
			m_remaining_shields += m_number_of_shields_to_add;
		}
		else
		{
			m_remaining_shields = m_number_of_shields_to_add;
			m_bonus_active = true;

			if (SpawnerPaplinko.get_instance_paplinko() != null)
			{
				SpawnerPaplinko.get_instance_paplinko().register_delegate_consumable_spawned(add_shield_to_ball);
			}

			StartCoroutine(active_bonus_coroutine());
		}
	}

	protected override IEnumerator active_bonus_coroutine()
	{
		while (m_bonus_active == true)
		{
			if (m_remaining_shields <= 0)
			{
				m_bonus_active = false;
				if (SpawnerPaplinko.get_instance_paplinko() != null)
				{
					SpawnerPaplinko.get_instance_paplinko().unregister_delegate_consumable_spawned(add_shield_to_ball);
				}
			}

			yield return new WaitForEndOfFrame();
		}
	}

	void add_shield_to_ball(PaplinkoBallBase paplinko_ball)
	{
		GameObject new_shield = Instantiate<GameObject>(m_shield_prefab);
		new_shield.transform.parent = paplinko_ball.transform;
		new_shield.transform.localPosition = new Vector3(0, 0, 0.05f);

		paplinko_ball.set_affected_by_miss(false);
		m_remaining_shields--;
	}
}
