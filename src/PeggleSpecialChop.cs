/*
 * On hit, spawns a second ball mirrored across the peg's vertical line, with its offset from the
 * peg and its velocity both having x negated. A ball 0.3 right of the peg moving at x = +2 yields
 * one 0.3 left of it moving at x = -2. The copy inherits the first child whose name contains
 * "Shield", plus the miss and slime flags, and then normal hit handling runs.
 */
using UnityEngine;

public class PeggleSpecialChop : PeggleSpecialBase
{
	protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
	{
		SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
		if (spawner)
		{
			Vector3 offset = paplinko_ball.transform.position - base.transform.position;
			offset.x = -offset.x;
			Vector3 velocity = paplinko_ball.GetComponent<Rigidbody>().velocity;
			velocity.x = -velocity.x;

			PaplinkoBallBase ball = spawner.spawn_consumable(base.transform.position + offset, false, true, true);
			if (ball)
			{
				ball.GetComponent<Rigidbody>().velocity = velocity;

				foreach (Transform child in paplinko_ball.transform)
				{
					if (child.name.Contains("Shield"))
					{
						GameObject shield = GameObject.Instantiate(child.gameObject);
						shield.name = "Shield";
						shield.transform.parent = ball.transform;
						shield.transform.localPosition = new Vector3(0.0f, 0.0f, -1.5f);
						shield.transform.localScale = child.localScale;
						break;
					}
				}
				ball.set_affected_by_miss(paplinko_ball.is_affected_by_miss());
				ball.set_destroy_slime(paplinko_ball.does_destroy_slime());
			}
		}

		base.do_hit_logic(paplinko_ball);
	}
}
