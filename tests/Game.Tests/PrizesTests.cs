/*
 * Prize and puzzle features are driven through host taps, drags and raw pointer events, then
 * checked through the collection and puzzle managers, the player's coins and the panels' text.
 * Prizes are collected through a helper that clears the buckets, spawns one chosen prize and
 * collects the bucket that holds it. Several tests quit and restart the program to check that
 * counts and ratios persist. Puzzle tests finish or part-fill a puzzle by redeeming pieces
 * directly, then check rewards, the current puzzle and the puzzle menu, panel and preview.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Prize lines from the host: collecting, the prizes panel, selling, trading a line, the locked
/// line, and the rules they rest on.
/// </summary>
public class PrizesTests : GameTest
{
	public PrizesTests()
	{
		Program.start();
		EngineLoop.run_seconds(11f);
		Program.run_command("tap TutorialCloseButton", TextWriter.Null);
	}

	// A prize lands in a bucket (the buckets cleared first) and a ball collects it there.
	private static void collect(int line, int rarity)
	{
		SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
		// The buckets are cleared first so the spawned prize is the only item; buckets are named
		// from Bucket1 while collect_item_in_bucket takes a 0-based index, hence i + 1.
		spawner.destroy_all(true, true, true, true);
		ItemBase item = spawner.spawn_item(ItemBase.ItemType.ITEM_PRIZE, line, rarity, false, false, false);
		for (int i = 0; i < Scenes.BUCKET_COUNT; ++i)
		{
			if (GameObject.Find("Bucket" + (i + 1)).GetComponent<Bucket>().get_item() == item)
			{
				spawner.collect_item_in_bucket(i);
			}
		}
		EngineLoop.step();
	}

	private static CollectionSet line(int id)
	{
		// Looks up a prize line by its collection set id.
		return CollectionSetManager.get_instance().find_collection_set(id);
	}

	[Fact]
	public void collected_prizes_count_in_their_line_on_the_panel_and_are_restored()
	{
		// A rare Seaside prize shows as x1 on the panel's second prize count, and after a restart
		// its collected count reads back as 1.
		collect(0, (int)CollectionSetManager.RarityTypes.RARE);

		Program.run_command("tap PrizesButton", TextWriter.Null);
		Assert.Equal("PrizesPanel", GameUIManager.get_instance().CurrentPanel.name);
		Assert.Equal("Seaside", text("PrizeLineTitle"));
		Assert.Equal("x1", text("PrizeCount2"));

		Program.run_command("quit", TextWriter.Null);
		Program.start();
		Assert.Equal(1, line(0).find_prize_with_rarity(CollectionSetManager.RarityTypes.RARE).get_num_collected());
	}

	[Fact]
	public void a_prize_sells_for_coins_and_the_last_one_is_confirmed_first()
	{
		collect(0, (int)CollectionSetManager.RarityTypes.RARE);
		collect(0, (int)CollectionSetManager.RarityTypes.RARE);
		Prize pearl = line(0).find_prize_with_rarity(CollectionSetManager.RarityTypes.RARE);
		Player player = Player.get_instance();
		int coins = player.get_current_bonus_currency();
		Program.run_command("tap PrizesButton", TextWriter.Null);

		// Dragging the second prize button opens the sell screen priced at 2 coins; the first sale
		// leaves one pearl.
		Program.run_command("drag PrizeButton2 0 0 0 0", TextWriter.Null);
		Assert.Equal("2", text("PrizeSellCoins"));
		Program.run_command("tap PrizeSellButton", TextWriter.Null);
		Assert.Equal(coins + 2, player.get_current_bonus_currency());
		Assert.Equal(1, pearl.get_num_collected());

		// Selling the last pearl waits for confirmation: the count stays 1 until Yes, which pays 2
		// more and closes the sell screen.
		Program.run_command("tap PrizeSellButton", TextWriter.Null);
		Assert.Equal(1, pearl.get_num_collected());
		Program.run_command("tap PrizeSellYesButton", TextWriter.Null);
		Assert.Equal(coins + 4, player.get_current_bonus_currency());
		Assert.Equal(0, pearl.get_num_collected());
		Assert.Null(GameObject.Find("PrizeTradeInScreen"));
	}

	[Fact]
	public void a_full_line_trades_for_its_reward_and_ranks_up()
	{
		// Two rounds over the four rarities collect two of each, completing the line with
		// current_tier at 2.
		for (int round = 0; round < 2; ++round)
		{
			for (int rarity = 0; rarity < 4; ++rarity)
			{
				collect(0, rarity);
			}
		}
		CollectionSet seaside = line(0);
		Assert.True(seaside.is_complete_set());
		Assert.Equal(2, seaside.current_tier());
		Player player = Player.get_instance();
		int coins = player.get_current_bonus_currency();

		// The last prize flies to the menu, then the line's popup leads to the panel.
		EngineLoop.run_seconds(3f);
		Program.run_command("tap PrizeLineCompleteButton", TextWriter.Null);
		Assert.Equal("PrizesPanel", GameUIManager.get_instance().CurrentPanel.name);

		Program.run_command("drag PrizeLineTradeButton 0 0 0 0", TextWriter.Null);
		Program.run_command("tap PrizelineTradeButton", TextWriter.Null);
		// Each trade counts current_tier down: the first pays 50 and gives Silver at 0%, the
		// second pays 100 more, 150 in all, reaching 50%.
		Assert.Equal(coins + 50, player.get_current_bonus_currency());
		Assert.Equal(1, seaside.current_tier());
		Assert.Equal("Silver (0%)", text("PrizeLineRank"));

		// The second trade pays the next tier; its reward icon does not stay behind.
		Program.run_command("drag PrizeLineTradeButton 0 0 0 0", TextWriter.Null);
		Program.run_command("tap PrizelineTradeButton", TextWriter.Null);
		Assert.Equal(coins + 150, player.get_current_bonus_currency());
		Assert.Equal(0, seaside.current_tier());
		Assert.Equal("Silver (50%)", text("PrizeLineRank"));
		EngineLoop.step();
		// After a step, the trade screen's reward holder has no children left over.
		Assert.Equal(0, GameObject.Find("PopUpContainer").transform.Find("PrizelineTradeInScreen").Find("PrizelineTradeReward").childCount);
	}

	[Fact]
	public void a_line_locked_behind_a_puzzle_shows_that_puzzle_until_it_is_finished()
	{
		Program.run_command("tap PrizesButton", TextWriter.Null);
		Transform woodland = null;
		// Finds the row titled Woodland; if none matches, woodland stays null and the next lookup
		// throws.
		foreach (PrizesScreenComponent row in Object.FindObjectsOfType<PrizesScreenComponent>())
		{
			if (row.transform.Find("PrizeLineTitle").GetComponent<TextMesh>().text == "Woodland")
			{
				woodland = row.transform;
			}
		}
		UIButton acorn = woodland.Find("PrizeButton1").GetComponent<UIButton>();

		PrizeLineTradeInLockedScreen locked = PopUpContainer.get_instance().PrizelineTradeInLocked;

		// Releasing on a locked line's prize opens the locked screen naming the puzzle Scene 1-1;
		// its button is tapped before the puzzle is finished.
		UIInput.send(acorn, POINTER_INFO.INPUT_EVENT.RELEASE, acorn.transform.position);
		Assert.True(locked.is_screen_active());
		Assert.Contains(locked.GetComponentsInChildren<TextMesh>(), mesh => mesh.text == "Scene 1-1");
		UIInput.tap(locked.GetComponentInChildren<UIButton>(), Vector3.zero);

		PuzzleManager.get_instance().redeem_current_puzzle_pieces(ScenePrizes.PIECES);
		EngineLoop.step();
		Assert.False(line(1).is_collection_locked());
		UIInput.send(acorn, POINTER_INFO.INPUT_EVENT.RELEASE, acorn.transform.position);
		Assert.NotNull(GameObject.Find("PrizeTradeInScreen"));
		Assert.False(locked.is_screen_active());
	}

	[Fact]
	public void prizes_are_chosen_by_rarity_weighted_toward_those_collected_least_from_unlocked_lines()
	{
		for (int i = 0; i < 5; ++i)
		{
			collect(0, (int)CollectionSetManager.RarityTypes.COMMON);
		}

		ItemBase.ItemDescription chosen = CollectionSetManager.get_instance().choose_random_prize();

		Assert.Equal(0, chosen.collection_identifier);
		Prize[] prizes = line(0).get_prizes();
		Assert.Equal(40f, prizes[0].get_current_chance());
		Assert.Equal(5 * 5f + 20f, prizes[1].get_current_chance());
		Assert.Equal(0f, line(1).get_prizes()[0].get_current_chance());
	}
}

/// <summary>
/// Puzzles from the host: pieces from buckets, finishing, the puzzle panel and menu, reset and
/// the reward preview.
/// </summary>
public class PrizesPuzzleTests : GameTest
{
	/// <summary>
	/// The same constructor as the prize tests runs before each puzzle test.
	/// </summary>
	public PrizesPuzzleTests()
	{
		Program.start();
		EngineLoop.run_seconds(11f);
		Program.run_command("tap TutorialCloseButton", TextWriter.Null);
	}

	[Fact]
	public void a_piece_spawns_in_a_bucket_is_redeemed_into_the_current_puzzle_and_is_restored()
	{
		PuzzleManager puzzles = PuzzleManager.get_instance();
		SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
		// The current piece is worked out before a piece spawn is forced; the wait then polls one
		// second at a time, up to 60 seconds.
		puzzles.calculate_current_puzzle_piece();
		GamePaplinko.get_instance_paplinko().forced_spawned_puzzle_piece();
		for (int i = 0; i < 60 && !spawner.is_puzzle_piece_spawned(); ++i)
		{
			EngineLoop.run_seconds(1f);
		}
		Assert.True(spawner.is_puzzle_piece_spawned());

		// The piece item gives a rolled number of pieces.
		int pieces = 0;
		// The number of pieces is read before the bucket is collected; with, say, 3 pieces in a
		// 12-piece puzzle the ratio would be 0.25.
		for (int i = 0; i < Scenes.BUCKET_COUNT; ++i)
		{
			ItemPaplinko item = GameObject.Find("Bucket" + (i + 1)).GetComponent<Bucket>().get_item() as ItemPaplinko;
			if (item && item.get_item_type() == ItemBase.ItemType.ITEM_PUZZLE)
			{
				pieces = item.puzzle_pieces_to_give();
				spawner.collect_item_in_bucket(i);
			}
		}
		float ratio = (float)pieces / ScenePrizes.PIECES;
		Assert.Equal(ratio, puzzles.get_puzzle(1).get_completion_ratio());

		Program.run_command("quit", TextWriter.Null);
		Program.start();
		Assert.Equal(ratio, PuzzleManager.get_instance().get_puzzle(1).get_completion_ratio());
	}

	[Fact]
	public void a_finished_puzzle_pays_once_and_the_next_becomes_current()
	{
		PuzzleManager puzzles = PuzzleManager.get_instance();
		Player player = Player.get_instance();
		Puzzle meadow = puzzles.get_puzzle(1);
		// A full set of pieces finishes puzzle 1 and makes puzzle 2 current.
		puzzles.redeem_current_puzzle_pieces(ScenePrizes.PIECES);
		Assert.Equal(2, puzzles.get_current_puzzle_id());

		// Played again, the finished puzzle pays its reward: once.
		puzzles.switch_to_puzzle(1);
		puzzles.reset_current_puzzle();
		int coins = player.get_current_bonus_currency();
		puzzles.redeem_current_puzzle_pieces(ScenePrizes.PIECES + 2);
		Assert.Equal(2, meadow.get_times_completed_puzzle());
		Assert.True(player.get_current_bonus_currency() > coins);
		coins = player.get_current_bonus_currency();
		Assert.Equal(2, puzzles.get_current_puzzle_id());
		puzzles.redeem_current_puzzle_piece();
		Assert.Equal(2, meadow.get_times_completed_puzzle());
		Assert.Equal(coins, player.get_current_bonus_currency());
	}

	[Fact]
	public void the_menu_picks_a_puzzle_and_the_panel_swipes_selects_views_and_resets_it()
	{
		PuzzleManager puzzles = PuzzleManager.get_instance();
		// Puzzle 1 is finished first so the panel shows Finished x 1 and the reset later has a
		// completion to keep.
		puzzles.redeem_current_puzzle_pieces(ScenePrizes.PIECES);

		Program.run_command("tap MenuButton", TextWriter.Null);
		Program.run_command("tap MenuPuzzlesButton", TextWriter.Null);
		Assert.Equal("PuzzleMenuPanel", GameUIManager.get_instance().CurrentPanel.name);
		Assert.Equal("1-2", text("PuzzleNumber1"));
		Program.run_command("tap PuzzleButton0", TextWriter.Null);
		Assert.Equal(1, puzzles.get_current_puzzle_id());
		Program.run_command("tap PuzzleStoryCurrentButton", TextWriter.Null);
		EngineLoop.step();
		Assert.Equal("PuzzlePanel", GameUIManager.get_instance().CurrentPanel.name);
		Assert.Equal("Meadow", text("PuzzleTitle"));
		Assert.Equal("Finished x 1", text("PuzzleFinishedText"));

		// The finished picture, then back to the pieces.
		Program.run_command("drag PuzzleViewButton 0 0 0 0", TextWriter.Null);
		Assert.True(puzzles.is_viewing_display_puzzle());

		// Swipe to the next puzzle of the story and select it.
		Program.run_command("drag PuzzleBoard 3 0 0 0", TextWriter.Null);
		EngineLoop.step();
		Assert.Equal("Forest", text("PuzzleTitle"));
		Program.run_command("drag PuzzleSelectButton 0 0 0 0", TextWriter.Null);
		Assert.Equal(2, puzzles.get_current_puzzle_id());

		// Back to the finished one and reset it.
		Program.run_command("drag PuzzleBoard 0 0 3 0", TextWriter.Null);
		Program.run_command("tap PuzzleResetButton", TextWriter.Null);
		Program.run_command("tap PuzzleResetYesButton", TextWriter.Null);
		// A reset clears the pieces but keeps the count of times the puzzle was finished.
		Assert.Equal(0f, puzzles.get_puzzle(1).get_completion_ratio());
		Assert.Equal(1, puzzles.get_puzzle(1).get_times_completed_puzzle());
	}

	[Fact]
	public void the_reward_preview_shows_an_unfinished_puzzles_reward_and_progress()
	{
		// One piece leaves the puzzle unfinished, so the preview shows a reward and partial
		// progress.
		PuzzleManager.get_instance().redeem_current_puzzle_piece();
		Program.run_command("tap MenuButton", TextWriter.Null);
		Program.run_command("tap MenuPuzzlesButton", TextWriter.Null);
		Program.run_command("tap PuzzleStoryCurrentButton", TextWriter.Null);

		Program.run_command("tap PuzzleRewardButton", TextWriter.Null);

		Assert.EndsWith("Reward", text("PuzzleRewardDescription"));
		Assert.Equal("25%", text("PuzzleRewardProgressText"));
		Program.run_command("tap PuzzleRewardCloseButton", TextWriter.Null);
		Assert.Null(GameObject.Find("PuzzleRewardPopup"));
	}
}
