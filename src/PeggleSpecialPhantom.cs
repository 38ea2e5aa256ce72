/*
 * After the timed-disappear hit step, the peg deactivates itself at once.
 */
using UnityEngine;

public class PeggleSpecialPhantom : PeggleSpecialTimedDisappear
{
	protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
	{
		base.do_hit_logic(paplinko_ball);

		gameObject.SetActive(false);
	}
}
