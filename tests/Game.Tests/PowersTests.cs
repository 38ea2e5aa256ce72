using System.IO;
using UnityEngine;
using Xunit;

public class PowersTests : GameTest
{
	/// <summary>
	/// The power-up with the given item identifier appears in a bucket and is collected as a ball
	/// collects it.
	/// </summary>
	private static void collect(int identifier)
	{
		// The item is spawned as a bonus, and two seconds of engine time let it show in its bucket
		// before every held item is collected.
		SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
		spawner.spawn_item(ItemBase.ItemType.ITEM_BONUS, 0, identifier, false, false, false);
		EngineLoop.run_seconds(2f);
		spawner.collect_all_no_miss_penalty();
	}

	private static void start()
	{
		// Eleven seconds lets a first launch reach the tutorial, which the tap closes; the last
		// second lets that close finish before a test acts.
		Program.start();
		EngineLoop.run_seconds(11f);
		Program.run_command("tap TutorialCloseButton", TextWriter.Null);
		EngineLoop.run_seconds(1f);
	}

	[Fact]
	public void an_instant_power_acts_at_once()
	{
		start();
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		float multiplier = game.get_current_score_multiplier();

		// The power at offset 2 acts with no timer: two seconds after collecting it, the
		// multiplier is one higher.
		collect(ScenePowers.FIRST_BONUS_IDENTIFIER + 2);
		EngineLoop.run_seconds(2f);

		Assert.Equal(multiplier + 1f, game.get_current_score_multiplier());
	}

	[Fact]
	public void a_timed_power_counts_down_on_the_hud_and_ends()
	{
		start();
		GamePaplinko game = GamePaplinko.get_instance_paplinko();

		collect(ScenePowers.FIRST_BONUS_IDENTIFIER + 7);
		EngineLoop.run_seconds(1f);

		// Dividing the multiplied score of 1 by the current multiplier isolates the power's own
		// factor: 2 while it runs, 1 after. The HUD reads 00:29 one second in, so 32 more seconds
		// passes its end and hides the timer.
		Assert.Equal(2f, game.get_multiplied_score(1) / game.get_current_score_multiplier());
		Assert.Equal("Point Boost", GameObject.Find("PowerTimerName").GetComponent<TextMesh>().text);
		Assert.Equal("00:29", GameObject.Find("PowerTimerTime").GetComponent<TextMesh>().text);

		EngineLoop.run_seconds(32f);

		Assert.Equal(1f, game.get_multiplied_score(1) / game.get_current_score_multiplier());
		Assert.Null(GameObject.Find("PowerTimerName"));
	}

	[Fact]
	public void a_reduction_restores_the_share_kept_after_a_miss()
	{
		start();
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		float kept = game.get_score_to_keep_after_a_miss();

		collect(ScenePowers.FIRST_BONUS_IDENTIFIER + 8);
		EngineLoop.run_seconds(1f);
		// The reduction sets the share kept after a miss to 0.75; 61 more seconds passes its end
		// and restores the value recorded before it.
		Assert.Equal(0.75f, game.get_score_to_keep_after_a_miss());

		EngineLoop.run_seconds(61f);
		Assert.Equal(kept, game.get_score_to_keep_after_a_miss());
	}

	[Fact]
	public void anti_gravity_turns_gravity_off_and_gives_it_back_when_it_ends()
	{
		start();
		Vector3 gravity = Physics.gravity;

		collect(ScenePowers.FIRST_BONUS_IDENTIFIER + 13);
		EngineLoop.run_seconds(1f);
		Assert.Equal(Vector3.zero, Physics.gravity);

		// Gravity is zero while the power runs and equals the recorded vector ten seconds later.
		EngineLoop.run_seconds(10f);
		Assert.Equal(gravity, Physics.gravity);
	}

	[Fact]
	public void a_score_lock_from_the_power_buttons_resumes_after_a_restart_and_then_restores()
	{
		start();
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		// The score is raised to 500 and given three seconds to settle, so the lock has a score
		// above the floor to hold; the premium currency is given before the Power10 button's bonus
		// is activated.
		game.add_to_score(500, true);
		EngineLoop.run_seconds(3f);
		float minimum = game.get_minimum_score();
		Player.get_instance().change_current_premium_currency(10, true);
		BonusManagerPaplinko bonuses = BonusManagerPaplinko.get_instance_paplinko();
		bonuses.activate_bonus(bonuses.get_bonus_from_prefab(GameObject.Find("Power10").GetComponent<BonusItemScoreLock>()));
		// While the lock runs, the minimum score equals the current score.
		Assert.Equal(game.get_current_score(), game.get_minimum_score());
		// The quit saves the running lock; the next launch closes its welcome and daily popups and
		// must find the floor still at the score, which is at least 500.
		Program.run_command("quit", TextWriter.Null);

		Program.start();
		Program.run_command("tap WelcomeCloseButton", TextWriter.Null);
		Program.run_command("tap DailyCollectButton", TextWriter.Null);
		game = GamePaplinko.get_instance_paplinko();
		Assert.Equal(game.get_current_score(), game.get_minimum_score());
		Assert.True(game.get_current_score() >= 500f);

		// Seventy seconds ends the resumed lock and returns the floor to the value recorded before
		// any lock.
		EngineLoop.run_seconds(70f);
		Assert.Equal(minimum, game.get_minimum_score());

		// A second lock taken while the first runs, from a bucket or the same button: when both
		// have ended the floor is gone.
		bonuses = BonusManagerPaplinko.get_instance_paplinko();
		BonusItem button_lock = bonuses.get_bonus_from_prefab(GameObject.Find("Power10").GetComponent<BonusItemScoreLock>());
		Player.get_instance().change_current_premium_currency(20, true);
		// The bucket case runs first, then the button case. In each, a second lock from the button
		// is taken three seconds after the first, and seventy seconds later both have ended and
		// the floor is back to the recorded minimum.
		foreach (bool first_from_bucket in new bool[] { true, false })
		{
			if (first_from_bucket)
			{
				collect(ScenePowers.FIRST_BONUS_IDENTIFIER + 10);
			}
			else
			{
				bonuses.activate_bonus(button_lock);
			}
			game.add_to_score(500, true);
			EngineLoop.run_seconds(3f);
			bonuses.activate_bonus(button_lock);
			Assert.Equal(game.get_current_score(), game.get_minimum_score());
			EngineLoop.run_seconds(70f);
			Assert.Equal(minimum, game.get_minimum_score());
		}
	}

	[Fact]
	public void a_multiplier_lock_taken_again_while_it_runs_leaves_no_floor_when_both_end()
	{
		start();
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		// The same two orders as for the score lock, applied to the minimum score multiplier and
		// the Power11 button.
		float minimum = game.get_minimum_score_multipler();
		BonusManagerPaplinko bonuses = BonusManagerPaplinko.get_instance_paplinko();
		BonusItem button_lock = bonuses.get_bonus_from_prefab(GameObject.Find("Power11").GetComponent<BonusItemMultiplierLock>());
		Player.get_instance().change_current_premium_currency(30, true);
		foreach (bool first_from_bucket in new bool[] { true, false })
		{
			if (first_from_bucket)
			{
				collect(ScenePowers.FIRST_BONUS_IDENTIFIER + 11);
			}
			else
			{
				bonuses.activate_bonus(button_lock);
			}
			game.add_to_score_multiplier(2f, true);
			EngineLoop.run_seconds(3f);
			bonuses.activate_bonus(button_lock);
			Assert.Equal(game.get_current_score_multiplier(), game.get_minimum_score_multipler());
			EngineLoop.run_seconds(70f);
			Assert.Equal(minimum, game.get_minimum_score_multipler());
		}
	}

	[Fact]
	public void spawn_next_forces_a_puzzle_piece_next()
	{
		start();
		GamePaplinko game = GamePaplinko.get_instance_paplinko();

		collect(ScenePowers.FIRST_BONUS_IDENTIFIER + 17);

		// No extra time is run here: collect already advances two seconds, after which the next
		// spawn must be a puzzle piece.
		Assert.True(game.is_puzzle_piece_forced());
	}

	[Fact]
	public void a_mystery_box_spins_shows_its_reward_and_a_video_doubles_it()
	{
		start();
		collect(ItemPaplinko.MYSTERY_BOX_ITEM_IDENTIFIER);
		// Eight seconds covers the box's spin before its reward popup is checked.
		EngineLoop.run_seconds(8f);

		// The first box always gives the ball spill: three balls.
		Assert.NotNull(GameObject.Find("MysteryRewardPopup"));
		// A count of 1 shows this collect is the first box within the time limit.
		Assert.Equal(1, BonusItemRandom.TimesCollectedInTimeLimit);
		Program.run_command("tap MysteryVideoButton", TextWriter.Null);
		EngineLoop.run_seconds(1f);
		Assert.NotNull(GameObject.Find("MysteryDoubled"));
		Program.run_command("tap MysteryCollectButton", TextWriter.Null);
		EngineLoop.run_seconds(0.5f);

		Assert.Null(GameObject.Find("MysteryRewardPopup"));
		// The video doubles the three balls of the spill, so six balls are active once the popup
		// closes.
		Assert.Equal(6, System.Array.FindAll(Object.FindObjectsOfType<PaplinkoBallBase>(), ball => ball.gameObject.activeInHierarchy).Length);
	}

	/// <summary>
	/// A dropped ball, held off the board so that it meets only the pegs a test hits it with.
	/// </summary>
	private static PaplinkoBallBase held_ball()
	{
		// The tap drops one ball; the first active ball found is made kinematic and moved to x 20
		// on the board plane, where physics no longer moves it into pegs. Null is returned if no
		// ball is active.
		Program.run_command("tap TapToDrop 0 10", TextWriter.Null);
		foreach (PaplinkoBallBase ball in Object.FindObjectsOfType<PaplinkoBallBase>())
		{
			if (ball.gameObject.activeInHierarchy)
			{
				ball.GetComponent<Rigidbody>().isKinematic = true;
				ball.transform.position = new Vector3(20f, 0f, Scenes.BOARD_Z);
				return ball;
			}
		}
		return null;
	}

	/// <summary>
	/// A later start at level 8, where every special peg is unlocked.
	/// </summary>
	private static void start_at_level_8()
	{
		start();
		// A first launch has no treasure peg.
		Assert.Null(Object.FindObjectOfType<PeggleSpecialTreasure>());
		Program.run_command("quit", TextWriter.Null);
		// The level is written and the save queue is forced out before the restart, so the next
		// launch reads level 8; its welcome and daily popups are then closed.
		SaveSystem.SetInt("scene0::m_current_level", 8);
		SaveSystem.force_save_queue();
		Program.start();
		Program.run_command("tap WelcomeCloseButton", TextWriter.Null);
		Program.run_command("tap DailyCollectButton", TextWriter.Null);
	}

	[Fact]
	public void special_pegs_come_with_levels_and_a_treasure_peg_pays_when_hit_and_gives_its_spot_back()
	{
		start_at_level_8();
		EngineLoop.run_seconds(1f);
		// At least one special peg of a type other than multiplier exists after the level 8 start.
		Assert.Contains(Object.FindObjectsOfType<PeggleSpecialBase>(), peg => peg.get_peggle_type() != PeggleManager.SpecialPeggleTypes.MULTIPLIER);

		PaplinkoBallBase ball = held_ball();
		Player player = Player.get_instance();
		int coins = player.get_current_bonus_currency();
		PeggleSpecialBase treasure = PeggleManager.get_instance().turn_on_random_peggle_of_type(PeggleManager.SpecialPeggleTypes.TREASURE);
		int spot = treasure.get_peggle_id();
		// The hit is made directly on the held ball, not by physics; one second later the treasure
		// has paid 5 coins, its object is destroyed, and its board spot is empty.
		treasure.do_ball_collision(treasure.transform.position, true, ball);
		EngineLoop.run_seconds(1f);

		Assert.Equal(coins + 5, player.get_current_bonus_currency());
		Assert.False(treasure);
		Assert.Null(Object.FindObjectOfType<PeggleBoard>().get_peggle(spot));
	}

	[Fact]
	public void a_shield_peg_shields_the_ball_and_a_slime_peg_clears_the_slimes()
	{
		start_at_level_8();
		PaplinkoBallBase ball = held_ball();
		PeggleManager pegs = PeggleManager.get_instance();
		// An item is placed in a bucket before the slime peg is hit, so the test can see whether
		// the peg clears it.
		ItemBase slime_item = SpawnerPaplinko.get_instance_paplinko().spawn_item(ItemBase.ItemType.ITEM_BONUS, 0, 0, false, false, false);
		EngineLoop.run_seconds(2f);

		PeggleSpecialBase shield = pegs.turn_on_random_peggle_of_type(PeggleManager.SpecialPeggleTypes.SHIELD);
		shield.do_ball_collision(shield.transform.position, true, ball);
		PeggleSpecialBase slime = pegs.turn_on_random_peggle_of_type(PeggleManager.SpecialPeggleTypes.SLIME);
		slime.do_ball_collision(slime.transform.position, true, ball);

		// The shield makes the ball unaffected by a miss, and the slime hit removes the earlier
		// item from every bucket.
		Assert.False(ball.is_affected_by_miss());
		Assert.DoesNotContain(Object.FindObjectsOfType<Bucket>(), bucket => bucket.get_item() == slime_item);
	}

	[Fact]
	public void a_turret_holds_the_ball_then_fires_it_and_a_bomb_peg_hits_the_pegs_around_it()
	{
		start_at_level_8();
		PaplinkoBallBase ball = held_ball();
		PeggleManager pegs = PeggleManager.get_instance();

		PeggleSpecialBase turret = pegs.turn_on_random_peggle_of_type(PeggleManager.SpecialPeggleTypes.TURRET);
		turret.do_ball_collision(turret.transform.position, true, ball);
		EngineLoop.run_seconds(1f);
		// One second after the turret hit, the ball is parented to the turret; three seconds more
		// and it has been fired, leaving the turret and taking physics back.
		Assert.Equal(turret.transform, ball.transform.parent);
		EngineLoop.run_seconds(3f);
		Assert.NotEqual(turret.transform, ball.transform.parent);
		Assert.False(ball.GetComponent<Rigidbody>().isKinematic);

		// The ball is held off the board again so that only the bomb's hit and the pegs around it
		// change its score.
		ball.GetComponent<Rigidbody>().isKinematic = true;
		ball.transform.position = new Vector3(20f, 0f, Scenes.BOARD_Z);
		int score = ball.get_ball_score();
		PeggleSpecialBase bomb = pegs.turn_on_random_peggle_of_type(PeggleManager.SpecialPeggleTypes.BOMB);
		bomb.do_ball_collision(bomb.transform.position, true, ball);
		EngineLoop.run_seconds(3f);
		// The score must rise by more than the bomb's own value, so the pegs around the bomb must
		// have been hit.
		Assert.True(ball.get_ball_score() > score + bomb.get_score_value());
	}

	[Fact]
	public void a_phantom_peg_vanishes_when_hit_and_gives_its_spot_back_when_its_time_ends()
	{
		start_at_level_8();
		PaplinkoBallBase ball = held_ball();
		PeggleSpecialBase phantom = PeggleManager.get_instance().turn_on_random_peggle_of_type(PeggleManager.SpecialPeggleTypes.PHANTOM);
		int spot = phantom.get_peggle_id();
		PeggleBoard board = Object.FindObjectOfType<PeggleBoard>();

		phantom.do_ball_collision(phantom.transform.position, true, ball);
		// The hit hides the phantom at once, but its board spot stays taken until its time ends
		// two seconds later.
		Assert.False(phantom.gameObject.activeSelf);
		Assert.NotNull(board.get_peggle(spot));

		EngineLoop.run_seconds(2f);
		Assert.Null(board.get_peggle(spot));
	}

	[Fact]
	public void a_ball_falling_into_a_portal_comes_out_of_the_other()
	{
		start_at_level_8();
		PaplinkoBallBase ball = held_ball();
		PeggleSpecialBase portal = PeggleManager.get_instance().turn_on_random_peggle_of_type(PeggleManager.SpecialPeggleTypes.PORTAL);
		// The exit is whichever portal is not the one just turned on.
		Vector3 exit = System.Array.Find(Object.FindObjectsOfType<PeggleSpecialPortal>(), found => found != portal).transform.position;

		// The ball is set 1.2 units above the portal with physics back on; 0.4 seconds of falling
		// carries it in, and it must come out within one unit of the other portal.
		ball.transform.position = portal.transform.position + new Vector3(0f, 1.2f, 0f);
		ball.GetComponent<Rigidbody>().isKinematic = false;
		EngineLoop.run_seconds(0.4f);

		Assert.True(Vector3.Distance(exit, ball.transform.position) < 1f);
	}
}
