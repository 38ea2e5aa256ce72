/// <summary>
/// Runs the timed-disappear hit step, then do_hit_logic_base with the same ball.
/// </summary>
public class PeggleSpecialHitOrTimedDisappear : PeggleSpecialTimedDisappear
{
	protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
	{
		base.do_hit_logic(paplinko_ball);

		do_hit_logic_base(paplinko_ball);
	}
}
