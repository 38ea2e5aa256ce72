/*
 * Ball play is driven through host taps and raw pointer events, then checked through the player's
 * ball count, the score, the pegs and the bucket spawner. xUnit builds a new instance for each
 * test, so each one starts the program, runs 11 seconds and taps TutorialCloseButton. Shared
 * helpers find the ball in play, run until balls settle, find the highest peg and fill the buckets
 * with one item prefab; tests set fields by name with Scenes.set to force peg or slime behaviour.
 * Scores, multipliers, slimes, item spawns, ball regrowth and the drop pool are checked along with
 * their floors and rates.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a ball from the host: drops, the slingshot, pegs, buckets and the ball supply.
/// </summary>
public class PlayTests : GameTest
{
	public PlayTests()
	{
		Program.start();
		EngineLoop.run_seconds(11f);
		Program.run_command("tap TutorialCloseButton", TextWriter.Null);
	}

	/// <summary>
	/// Returns the first PaplinkoBallBase whose GameObject is active in the hierarchy, or null when
	/// none is; it doubles as a bool through UnityEngine.Object's implicit conversion.
	/// </summary>
	private static PaplinkoBallBase ball_in_play()
	{
		foreach (PaplinkoBallBase ball in Object.FindObjectsOfType<PaplinkoBallBase>())
		{
			if (ball.gameObject.activeInHierarchy)
			{
				return ball;
			}
		}
		return null;
	}

	// Runs the game until every ball has settled in a bucket and gone back to the pool.
	private static void until_balls_settle()
	{
		// Steps at most 60 × 30 = 1800 frames, ending early once no ball is active; the half
		// second after lets banking finish.
		for (int i = 0; i < 60 * 30 && ball_in_play(); ++i)
		{
			EngineLoop.step();
		}
		EngineLoop.run_seconds(0.5f);
	}

	/// <summary>
	/// Picks the peg with the greatest y; the first peg seeds it because a null highest converts to
	/// false. With no pegs it returns null.
	/// </summary>
	private static PeggleBase highest_peg()
	{
		PeggleBase highest = null;
		foreach (PeggleBase peg in Object.FindObjectsOfType<PeggleBase>())
		{
			if (!highest || peg.transform.position.y > highest.transform.position.y)
			{
				highest = peg;
			}
		}
		return highest;
	}

	[Fact]
	public void a_tap_drops_a_ball_that_scores_on_the_pegs_and_banks_it_in_a_bucket()
	{
		Player player = Player.get_instance();
		int balls = player.get_current_consumable_count();
		PeggleBase peg = highest_peg();
		int hits = 0;
		PeggleManager.get_instance().register_peggle_hit_delegate(() => ++hits);

		// Aims 0.2 to the right of the highest peg at height 10 so the falling ball meets pegs;
		// the test then requires at least one registered hit.
		Program.run_command("tap TapToDrop " + (peg.transform.position.x + 0.2f) + " 10", TextWriter.Null);

		// The ball is taken from the supply on the tap itself, before any step.
		Assert.Equal(balls - 1, player.get_current_consumable_count());
		PaplinkoBallBase ball = ball_in_play();
		float start_y = ball.transform.position.y;
		EngineLoop.run_seconds(0.3f);
		Assert.True(ball.transform.position.y < start_y);
		until_balls_settle();
		Assert.True(hits > 0);
		Assert.True(GamePaplinko.get_instance_paplinko().get_current_score() > 0);
		Assert.Null(ball_in_play());
	}

	[Fact]
	public void a_slingshot_drag_holds_the_ball_on_its_rope_and_a_release_flings_it()
	{
		Player player = Player.get_instance();
		int balls = player.get_current_consumable_count();
		UIButton tap = GameObject.Find("TapToDrop").GetComponent<UIButton>();
		// Press at (1, 10) and drag down to 8 on the board plane; after one step the ball is held
		// kinematic below the press point with the rope and path nodes shown.
		UIInput.send(tap, POINTER_INFO.INPUT_EVENT.PRESS, new Vector3(1f, 10f, Scenes.BOARD_Z));
		UIInput.send(tap, POINTER_INFO.INPUT_EVENT.DRAG, new Vector3(1f, 9.5f, Scenes.BOARD_Z));
		UIInput.send(tap, POINTER_INFO.INPUT_EVENT.DRAG, new Vector3(1f, 8f, Scenes.BOARD_Z));
		EngineLoop.step();

		PaplinkoBallBase ball = ball_in_play();
		Assert.Equal(balls - 1, player.get_current_consumable_count());
		Assert.True(ball.GetComponent<Rigidbody>().isKinematic);
		Assert.True(ball.transform.position.y < 10f);
		Assert.True(Object.FindObjectOfType<RopeDraw>().gameObject.activeInHierarchy);
		Assert.Contains(GameObject.Find("PaplinkoManager").GetComponentsInChildren<Renderer>(), r => r.name.StartsWith("PathNode") && r.enabled);

		UIInput.send(tap, POINTER_INFO.INPUT_EVENT.RELEASE, new Vector3(1f, 8f, Scenes.BOARD_Z));
		float highest = ball.transform.position.y;
		// Over 30 steps after the release the ball must rise above 10.5, higher than the press
		// point, so it was flung upward rather than dropped.
		for (int i = 0; i < 30; ++i)
		{
			EngineLoop.step();
			highest = Mathf.Max(highest, ball.transform.position.y);
		}
		Assert.False(ball.GetComponent<Rigidbody>().isKinematic);
		Assert.True(highest > 10.5f);
		Assert.False(Object.FindObjectOfType<RopeDraw>().gameObject.activeInHierarchy);
	}

	[Fact]
	public void opening_a_menu_gives_a_held_ball_back()
	{
		Player player = Player.get_instance();
		int balls = player.get_current_consumable_count();
		UIButton tap = GameObject.Find("TapToDrop").GetComponent<UIButton>();
		UIInput.send(tap, POINTER_INFO.INPUT_EVENT.PRESS, new Vector3(1f, 10f, Scenes.BOARD_Z));
		UIInput.send(tap, POINTER_INFO.INPUT_EVENT.DRAG, new Vector3(1f, 9f, Scenes.BOARD_Z));
		Assert.NotNull(ball_in_play());

		// Bringing in a menu while the ball is held refunds it: the count is back to its starting
		// value and neither ball nor rope remains.
		GameUIManager.get_instance().BringIn("HelpPanel");
		EngineLoop.step();

		Assert.Equal(balls, player.get_current_consumable_count());
		Assert.Null(ball_in_play());
		Assert.False(Object.FindObjectOfType<RopeDraw>().gameObject.activeInHierarchy);
	}

	[Fact]
	public void a_tap_below_the_spawn_area_makes_a_bubble_peg()
	{
		// A tap at y −7, below the spawn area, places a bubble peg there (to 2 decimal places)
		// instead of dropping a ball.
		Program.run_command("tap TapToDrop 1 -7", TextWriter.Null);
		EngineLoop.step();

		PeggleSpecialBubble bubble = Object.FindObjectOfType<PeggleSpecialBubble>();
		Assert.NotNull(bubble);
		Assert.Equal(-7f, bubble.transform.position.y, 2);
		Assert.Null(ball_in_play());
	}

	[Fact]
	public void a_tap_with_no_balls_left_opens_the_out_of_balls_popup()
	{
		Player player = Player.get_instance();
		// Takes the whole supply, so the tap finds zero balls.
		player.decrement_current_consumable(player.get_current_consumable_count());

		Program.run_command("tap TapToDrop 1 10", TextWriter.Null);

		Assert.Null(ball_in_play());
		Assert.True(Object.FindObjectOfType<RespawnPopupScreen>().gameObject.activeInHierarchy);
	}

	[Fact]
	public void a_multiplier_peg_raises_the_multiplier_and_a_hit_peg_breaks_and_another_takes_a_free_spot()
	{
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		PeggleBase[] pegs = Object.FindObjectsOfType<PeggleBase>();
		List<Vector3> spots = new List<Vector3>();
		foreach (PeggleBase peg in pegs)
		{
			// Every peg adds 0.5 to the multiplier, and every starting position is recorded.
			Scenes.set(peg, "m_multiplier_addition", 0.5f);
			spots.Add(peg.transform.position);
		}
		int hits = 0;
		PeggleManager.get_instance().register_peggle_hit_delegate(() => ++hits);

		Program.run_command("tap TapToDrop " + (highest_peg().transform.position.x + 0.2f) + " 10", TextWriter.Null);
		until_balls_settle();

		Assert.True(hits > 0);
		// From a base of 1, three hits must give at least 1 + 0.5 × 3 = 2.5.
		Assert.True(game.get_current_score_multiplier() >= 1f + 0.5f * hits);
		PeggleBase[] now = Object.FindObjectsOfType<PeggleBase>();
		// The peg count is unchanged, yet some peg sits in a position none had at the start, so a
		// broken peg was replaced elsewhere.
		Assert.Equal(pegs.Length, now.Length);
		Assert.Contains(now, peg => !spots.Contains(peg.transform.position));
	}

	private static SpawnerPaplinko buckets_holding(ItemBase prefab)
	{
		SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
		spawner.destroy_all(true, true, true, true);
		EngineLoop.step();
		for (int i = 0; i < Scenes.BUCKET_COUNT; ++i)
		{
			spawner.spawn_from_prefab(prefab);
		}
		return spawner;
	}

	[Fact]
	public void a_ball_in_a_coin_bucket_pays_the_coins_and_banks_its_score_and_high_score()
	{
		Player player = Player.get_instance();
		int coins = player.get_current_bonus_currency();
		// Uses the first currency item prefab; after one ball, one bucket is emptied and
		// BUCKET_COUNT − 1 items remain.
		SpawnerPaplinko spawner = buckets_holding(SpawnerBase.get_instance().get_item_base_array_of_type(ItemBase.ItemType.ITEM_CURRENCY)[0]);

		Program.run_command("tap TapToDrop 1 10", TextWriter.Null);
		until_balls_settle();

		// The coin's XP may level up too, which pays a reward of its own.
		Assert.True(player.get_current_bonus_currency() >= coins + 10);
		Assert.Equal(Scenes.BUCKET_COUNT - 1, spawner.get_number_of_spawns());
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		Assert.True(game.get_current_score() > 0);
		Assert.Equal(game.get_current_score(), game.get_high_score());
		// The banked score becomes the high score and is saved under the GP:hi_score key.
		Assert.Equal(game.get_current_score(), SaveSystem.GetFloat("GP:hi_score", 0f));
	}

	private static ItemBase slime(BonusItemMiss.MissType type)
	{
		foreach (ItemBase item in SpawnerBase.get_instance().get_item_base_array_of_type(ItemBase.ItemType.ITEM_BONUS))
		{
			if (item.GetComponent<BonusItemMiss>() && item.GetComponent<BonusItemMiss>().Type == type)
			{
				return item;
			}
		}
		return null;
	}

	[Fact]
	public void a_score_slime_halves_the_score_before_the_ball_banks_its_own()
	{
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		// Starting from 100000, the slime halves it to 50000 and the ball then adds its own score,
		// hence the 50000–60000 range; the high score keeps 100000.
		game.add_to_score(100000, false);
		buckets_holding(slime(BonusItemMiss.MissType.RESET_SCORE));

		Program.run_command("tap TapToDrop 1 10", TextWriter.Null);
		until_balls_settle();

		Assert.InRange(game.get_current_score(), 50000f, 60000f);
		Assert.Equal(100000f, game.get_high_score());
	}

	[Fact]
	public void a_multiplier_slime_halves_the_multiplier()
	{
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		game.set_current_score_multiplier(4f);
		buckets_holding(slime(BonusItemMiss.MissType.RESET_MULTIPLIER));
		// Multiplier pegs on the way down may raise it before the slime cuts it.
		float before = 0f;
		// The handler keeps the multiplier passed when the slime is collected, the value before
		// the cut that the final assert halves.
		game.on_miss_collected_event += (type, high_score, score, multiplier) => before = multiplier;

		Program.run_command("tap TapToDrop 1 10", TextWriter.Null);
		until_balls_settle();

		Assert.True(before >= 4f);
		Assert.Equal(before * 0.5f, game.get_current_score_multiplier());
	}

	[Fact]
	public void a_shielded_ball_destroys_the_slime_and_keeps_the_score()
	{
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		game.add_to_score(100000, false);
		SpawnerPaplinko spawner = buckets_holding(slime(BonusItemMiss.MissType.RESET_SCORE));

		Program.run_command("tap TapToDrop 1 10", TextWriter.Null);
		// Both flags are set on the ball just dropped, so it ignores the slime's cut and destroys
		// it: the score holds and one bucket is emptied.
		ball_in_play().set_affected_by_miss(false);
		ball_in_play().set_destroy_slime(true);
		until_balls_settle();

		Assert.True(game.get_current_score() >= 100000f);
		Assert.Equal(Scenes.BUCKET_COUNT - 1, spawner.get_number_of_spawns());
	}

	[Fact]
	public void scores_take_both_multipliers_and_slimes_cut_to_their_floors()
	{
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		game.set_current_score_multiplier(2f);
		game.set_bonus_score_multiplier(1.5f);
		// 100 × 2 × 1.5 = 300: both multipliers apply to a score.
		Assert.Equal(300f, game.get_multiplied_score(100));

		game.add_to_score(1000, false);
		// A reset goes down to the set floor: 1000 points reset to 800, and the multiplier to its
		// 1.5 minimum.
		game.set_minimum_score(800f);
		game.reset_score();
		Assert.Equal(800f, game.get_current_score());

		game.set_minimum_score_multiplier(1.5f);
		game.reset_multiplier();
		Assert.Equal(1.5f, game.get_current_score_multiplier());
	}

	[Fact]
	public void items_appear_in_buckets_and_a_ball_comes_back_each_minute()
	{
		SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
		spawner.destroy_all(true, true, true, true);
		Player player = Player.get_instance();
		// Three balls are taken so there is room for one to come back; after one regen period and
		// a second, one item and one ball have appeared.
		player.decrement_current_consumable(3);
		int balls = player.get_current_consumable_count();
		EngineLoop.step();

		EngineLoop.run_seconds(ABVariables.OnlineRegenRate + 1f);

		Assert.Equal(1, spawner.get_number_of_spawns());
		Assert.Equal(balls + 1, player.get_current_consumable_count());
	}

	[Fact]
	public void the_drop_pool_runs_dry_after_quick_drops_and_refills_after_a_pause()
	{
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		int pool = ABVariables.DROP_POOL_MAX_SPAWNABLE.Value;
		Player player = Player.get_instance();
		int balls = player.get_current_consumable_count();
		// Makes pool + 1 quick taps, stepping x by 1 from −2.5. With a pool of 5, six taps spend
		// only five balls, and the game then refuses to spawn.
		for (int i = 0; i <= pool; ++i)
		{
			Program.run_command("tap TapToDrop " + (i - 2.5f) + " 10", TextWriter.Null);
		}
		Assert.Equal(balls - pool, player.get_current_consumable_count());
		Assert.False(game.can_spawn_consumable());

		// The first drop returns after the initial delay; each further one needs the secondary
		// delay, so the pool − 1 remaining take that many delays in all.
		EngineLoop.run_seconds(ABVariables.DROP_POOL_REGEN_RATE_INITIAL_DELAY.Value + 0.1f);
		Assert.Equal(1, game.get_spawnable_consumables());
		EngineLoop.run_seconds(ABVariables.DROP_POOL_REGEN_RATE_SECONDARY_DELAY.Value * (pool - 1));
		Assert.Equal(pool, game.get_spawnable_consumables());
	}
}
