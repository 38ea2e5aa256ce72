/// <summary>
/// On hit, clears the spawner's bucket of slimes before normal peg hit handling.
/// </summary>
public class PeggleSpecialSlime : PeggleSpecialBase
{
	protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
	{
		SpawnerPaplinko spawner = (SpawnerPaplinko)SpawnerBase.get_instance();
		spawner.clear_bucket_of_slimes();
		base.do_hit_logic(paplinko_ball);
	}
}
