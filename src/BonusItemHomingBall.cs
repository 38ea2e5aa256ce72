/*
 * On activation, subscribes to the spawner's consumable-spawned event; the next spawned ball has
 * its Rigidbody made kinematic, and the handler then unsubscribes itself.
 */
using UnityEngine;

public class BonusItemHomingBall : BonusItem 
{
	protected override void activate_bonus_logic()
	{
		if (SpawnerPaplinko.get_instance_paplinko() != null)
		{
			SpawnerPaplinko.get_instance_paplinko().register_delegate_consumable_spawned(start_targeting);
		}
	}

	void start_targeting(PaplinkoBallBase paplinko_ball)
	{
		paplinko_ball.GetComponent<Rigidbody>().isKinematic = true;

		if (SpawnerPaplinko.get_instance_paplinko() != null)
		{
			SpawnerPaplinko.get_instance_paplinko().unregister_delegate_consumable_spawned(start_targeting);
		}
	}
}
