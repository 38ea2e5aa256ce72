/*
 * Builds the prize lines and puzzles of the game scene by finding managers that already exist and
 * filling their fields by name through the Scenes helpers and the local with helper. build
 * registers the two trade-in reward icons, then builds the six puzzles, then the prize lines,
 * passing the first puzzle on as the lock for the second line. The puzzle panel, the prizes panel
 * and their popups all hang off the shared PopUpContainer, and the spawner receives both the
 * puzzle-piece item and the eight prize items. Objects made inside EngineLoop.asset_scope are
 * templates (item prefabs, icons, row and page prefabs) rather than children of the panels.
 */
using UnityEngine;

/// <summary>
/// Prize lines and puzzles in the game scene: two lines of four prizes (one per rarity; the second
/// locked behind the first puzzle) with their item prefabs in the spawner and their trade-in
/// rewards; two stories of three puzzles sharing a board of pieces; the prizes panel, the puzzle
/// panel, the puzzle menu and their popups. Art is blank.
/// </summary>
public static class ScenePrizes
{
	/// <summary>
	/// The board holds four pieces, placed by index as column i % 2 and row i / 2, so piece 3 sits
	/// at (1, 1).
	/// </summary>
	public const int PIECES = 4;

	/// <summary>
	/// Puzzles must be built before the prize lines, because the second line's lock field needs
	/// puzzles[0].
	/// </summary>
	public static void build()
	{
		GameUIManagerPaplinko manager = GameObject.Find("UI").GetComponent<GameUIManagerPaplinko>();
		PopUpContainer pop_ups = Object.FindObjectOfType<PopUpContainer>();
		BonusManagerPaplinko bonus_manager = Object.FindObjectOfType<BonusManagerPaplinko>();
		// Each reward type gets its own icon with an amount text: currency gets the coins icon and
		// consumables get the balls icon.
		Scenes.entry(bonus_manager, "m_tradein_reward_icon_map", "m_reward_type", BonusItemWithGenericReward.RewardTypes.REWARD_CURRENCY, "m_trade_in_icon", icon("CoinsRewardIcon", true));
		Scenes.entry(bonus_manager, "m_tradein_reward_icon_map", "m_reward_type", BonusItemWithGenericReward.RewardTypes.REWARD_CONSUMABLE, "m_trade_in_icon", icon("BallsRewardIcon", true));

		Puzzle[] puzzles = build_puzzles(manager, pop_ups);
		build_prize_lines(manager, pop_ups, puzzles[0]);
	}

	// ---- puzzles

	private static Puzzle[] build_puzzles(GameUIManagerPaplinko manager, PopUpContainer pop_ups)
	{
		PuzzleManager puzzle_manager = Object.FindObjectOfType<PuzzleManager>();
		GameObject panel = GameObject.Find("PuzzlePanel");
		UIButton board = Scenes.button("PuzzleBoard", panel, null, null);
		GameObject[] pieces = new GameObject[PIECES];
		for (int i = 0; i < PIECES; ++i)
		{
			// The two grid arguments place the pieces 0 to 3 at (0,0), (1,0), (0,1) and (1,1), so
			// they form a two-by-two board on top of the board button.
			pieces[i] = Scenes.obj("PuzzlePiece" + i, board.gameObject, i % 2, i / 2, 0f);
			Scenes.add<MeshRenderer>(pieces[i]);
		}
		Scenes.set(puzzle_manager, "m_puzzle_pieces", pieces);
		Scenes.set(puzzle_manager, "m_empty_material", new Material());

		// All six puzzles share this one completion bonus, which pays 100, 200 and 400 currency
		// over its three tiers.
		BonusItem reward = trade_in_bonus("TradeInPuzzleReward", "m_currency_amount", 100);
		string[] names = { "Meadow", "Forest", "River", "Harbour", "Lighthouse", "Island" };
		Puzzle[] puzzles = new Puzzle[names.Length];
		for (int i = 0; i < names.Length; ++i)
		{
			// Three puzzles make a story. For example, i = 4 gives story 2 and the number "2-2",
			// and that number is used in the object and icon names.
			int story = 1 + i / 3;
			string number = story + "-" + (1 + i % 3);
			Puzzle puzzle = Scenes.add<Puzzle>(Scenes.obj("Puzzle" + number, puzzle_manager.gameObject));
			// Ids run from 1 to 6. Each puzzle is locked on the one before it, and the first has
			// no lock. The final-in-story flag is true only for i = 2 and i = 5, the third puzzle
			// of each story.
			with(puzzle, "m_puzzle_id", i + 1, "m_story_number", story, "m_puzzle_name", names[i], "m_puzzle_material", new Material(),
				"m_puzzle_completion_bonus", reward, "m_puzzle_to_check_for_lock", i > 0 ? puzzles[i - 1] : null,
				"m_puzzle_scene_icon", icon("SceneIcon" + number, false), "m_puzzle_title_icon", icon("StoryTitleIcon" + story, false),
				"m_puzzle_menu_icon", icon("MenuIcon" + number, false), "m_puzzle_scene_number_text", "Scene " + number,
				"m_unlock_reward_sprite", icon("UnlockRewardIcon" + number, false), "m_final_puzzle_in_story", i % 3 == 2);
			puzzles[i] = puzzle;
		}

		GameObject container = pop_ups.gameObject;
		// Both popups share the same type and layout. They differ only in the question and in
		// which popup methods their two buttons call.
		PuzzleResetPopup reset = reset_popup("PuzzleResetPopup", container, "Start this puzzle again?", "PuzzleResetYesButton", "reset_display_puzzle", "PuzzleResetNoButton", "dismiss_popup");
		PuzzleResetPopup complete = reset_popup("PuzzleCompletePopup", container, "Puzzle complete! Play it again?", "PuzzleCompleteResetButton", "reset_current_puzzle", "PuzzleCompleteNextButton", "set_previous_selected_puzzle");
		PuzzleRewardPopup reward_popup = Scenes.add<PuzzleRewardPopup>(Scenes.obj("PuzzleRewardPopup", container));
		with(reward_popup, "m_description_text", Scenes.text("PuzzleRewardDescription", reward_popup.gameObject, ""),
			"m_reward_icon", sprite("PuzzleRewardIcon", reward_popup.gameObject),
			"m_progress_bar", Scenes.add<UIProgressBar>(Scenes.obj("PuzzleRewardProgress", reward_popup.gameObject)),
			"m_progress_text", Scenes.text("PuzzleRewardProgressText", reward_popup.gameObject, ""));
		Scenes.button("PuzzleRewardCloseButton", reward_popup.gameObject, reward_popup, "dismiss_popup");
		// The reward popup starts hidden, like the two reset popups, until the puzzle UI opens it.
		reward_popup.gameObject.SetActive(false);
		// The popup container and the puzzle UI manager hold references to the same three popup
		// instances.
		Scenes.set(pop_ups, "m_puzzle_reset_popup", reset);
		Scenes.set(pop_ups, "m_puzzle_complete_popup", complete);
		Scenes.set(pop_ups, "m_puzzle_reward_popup", reward_popup);

		// The menu is built first because the puzzle UI manager stores it in m_puzzle_menu_screen.
		PuzzleMenuScreen menu = build_puzzle_menu(manager);
		PuzzleUIManager puzzle_ui = Scenes.add<PuzzleUIManager>(Scenes.obj("PuzzleUIManager", panel));
		UIProgressBar progress = Scenes.add<UIProgressBar>(Scenes.obj("PuzzleProgress", panel));
		Scenes.text("PuzzleProgressText", progress.gameObject, "");
		UIButton view = Scenes.button("PuzzleViewButton", panel, null, null);
		Scenes.add<MeshRenderer>(view.gameObject);
		GameObject scene_lock = Scenes.obj("PuzzleSceneLock", panel);
		Scenes.add<MeshRenderer>(scene_lock);
		// The reset button calls show_puzzle_reset_popup on the puzzle UI manager that is being
		// filled in this same call. The select and view buttons get no target here.
		with(puzzle_ui, "m_selected_button", Scenes.button("PuzzleSelectButton", panel, null, null),
			"m_current_puzzle_sprite", sprite("CurrentPuzzleMark", panel), "m_locked_puzzle_sprite", sprite("LockedPuzzleMark", panel),
			"m_progress_bar", progress, "m_view_button", view,
			"m_finished_text_mesh", Scenes.text("PuzzleFinishedText", panel, ""), "m_puzzle_title_mesh", Scenes.text("PuzzleTitle", panel, ""),
			"m_background_button", board, "m_completed_background", sprite("PuzzleCompletedBackground", panel),
			"m_reward_parent", Scenes.obj("PuzzleReward", panel), "m_puzzle_scene_parent", Scenes.obj("PuzzleScene", panel),
			"m_puzzle_scene_text_mesh", Scenes.text("PuzzleSceneText", panel, ""), "m_puzzle_scene_lock", scene_lock,
			"m_reset_puzzle_button", Scenes.button("PuzzleResetButton", panel, puzzle_ui, "show_puzzle_reset_popup"),
			"m_puzzle_reset_popup", reset, "m_puzzle_complete_popup", complete, "m_puzzle_reward_popup", reward_popup,
			"m_puzzle_menu_screen", menu, "m_popup_button_sound", Scenes.sound("PuzzlePopupSound", panel), "m_sound_on_swipe", Scenes.sound("PuzzleSwipeSound", panel));
		// With sound off the sound manager mutes the game scene's button sources.
		Scenes.set(UnityEngine.Object.FindObjectOfType<SoundManagerPaplinko>(), "m_button_click_audio_sources", new AudioSource[] {
			GameObject.Find("BackButtonSound").GetComponent<AudioSource>(), (AudioSource)Scenes.get(puzzle_ui, "m_popup_button_sound"), (AudioSource)Scenes.get(puzzle_ui, "m_sound_on_swipe") });
		// These three buttons call methods on the puzzle UI manager, and the menu's back button is
		// placed on the menu panel rather than the puzzle panel.
		Scenes.button("PuzzleRewardButton", panel, puzzle_ui, "show_puzzle_reward_popup");
		Scenes.button("PuzzleBackButton", panel, puzzle_ui, "close_puzzle");
		Scenes.button("PuzzleMenuBackButton", menu.gameObject, puzzle_ui, "close_puzzle_menu");
		Scenes.set(manager, "m_puzzle_ui_manager", puzzle_ui);

		// A single puzzle-piece item prefab is created with collection and item identifiers both
		// 0, and it is the only entry in the spawner's m_puzzle_pieces.
		ItemBase piece_item;
		using (EngineLoop.asset_scope())
		{
			piece_item = item("PuzzlePieceItem", ItemBase.ItemType.ITEM_PUZZLE, 0, 0);
		}
		Scenes.set(Object.FindObjectOfType<SpawnerPaplinko>(), "m_puzzle_pieces", new ItemBase[] { piece_item });
		return puzzles;
	}

	/// <summary>
	/// The menu: a page of three stories, each with its three puzzle buttons.
	/// </summary>
	private static PuzzleMenuScreen build_puzzle_menu(GameUIManagerPaplinko manager)
	{
		GameObject panel = GameObject.Find("PuzzleMenuPanel");
		// The menu component is added to the existing PuzzleMenuPanel object itself and is not put
		// on a new child.
		PuzzleMenuScreen menu = Scenes.add<PuzzleMenuScreen>(panel);
		PuzzleMenuUIComponent story;
		using (EngineLoop.asset_scope())
		{
			// This story is a template: it becomes m_menu_component_prefab, and the menu makes its
			// rows from it.
			story = Scenes.add<PuzzleMenuUIComponent>(Scenes.obj("PuzzleStory"));
			GameObject go = story.gameObject;
			UIButton current = Scenes.button("PuzzleStoryCurrentButton", go, story, "view_current_puzzle");
			with(story, "m_title_sprite", sprite("PuzzleStoryTitle", go), "m_view_button", current,
				"m_button_text", Scenes.text("PuzzleStoryCurrentText", current.gameObject, ""),
				"m_coming_soon_text", Scenes.text("PuzzleStoryComingSoon", go, "Coming soon"),
				"m_progress_material", new Material(), "m_active_progress_material", new Material());
			// Three puzzle views per story, matching the three puzzles each story gets in
			// build_puzzles.
			for (int i = 0; i < 3; ++i)
			{
				UIButton button = Scenes.button("PuzzleButton" + i, go, null, null);
				CircleMesh circle = Scenes.add<CircleMesh>(Scenes.obj("PuzzleProgressCircle" + i, button.gameObject));
				Scenes.add<MeshRenderer>(circle.gameObject);
				Scenes.add<MeshFilter>(circle.gameObject);
				// Each call appends one view to m_puzzle_views, so the views are stored in button
				// order 0, 1, 2. Each view has a progress circle with its own renderer and mesh
				// filter.
				Scenes.entry(story, "m_puzzle_views", "puzzle_button", button, "number_tab", sprite("PuzzleNumberTab" + i, button.gameObject),
					"number_text", Scenes.text("PuzzleNumber" + i, button.gameObject, ""), "progress_circle", circle,
					"progress_circle_background", sprite("PuzzleProgressBackground" + i, button.gameObject),
					"progress_text", Scenes.text("PuzzleProgressPercent" + i, button.gameObject, ""),
					"locked_icon", sprite("PuzzleLocked" + i, button.gameObject), "background", sprite("PuzzleBackground" + i, button.gameObject));
			}
		}
		// The page and list are separate from the story template. The page comes from the
		// asset-scope page helper, while the scroll list is a child of the panel.
		with(menu, "m_page_prefab", page("PuzzleMenuPage"), "m_menu_component_prefab", story,
			"m_puzzle_menu_scroll_list", Scenes.add<UIScrollList>(Scenes.obj("PuzzleMenuList", panel)));
		Scenes.set(manager, "m_puzzle_menu_screen", menu);
		return menu;
	}

	/// <summary>
	/// Builds a popup under the container whose two buttons call the named methods on the popup
	/// itself. The popup starts inactive.
	/// </summary>
	private static PuzzleResetPopup reset_popup(string name, GameObject container, string question, string yes, string yes_method, string no, string no_method)
	{
		PuzzleResetPopup popup = Scenes.add<PuzzleResetPopup>(Scenes.obj(name, container));
		Scenes.text(name + "Question", popup.gameObject, question);
		with(popup, "m_scene_icon", sprite(name + "SceneIcon", popup.gameObject), "m_scene_number_text", Scenes.text(name + "SceneText", popup.gameObject, ""),
			"m_reward_icon", sprite(name + "RewardIcon", popup.gameObject));
		Scenes.button(yes, popup.gameObject, popup, yes_method);
		Scenes.button(no, popup.gameObject, popup, no_method);
		popup.gameObject.SetActive(false);
		return popup;
	}

	// ---- prize lines

	private static void build_prize_lines(GameUIManagerPaplinko manager, PopUpContainer pop_ups, Puzzle lock_puzzle)
	{
		CollectionSetManager collections = Object.FindObjectOfType<CollectionSetManager>();
		// Three rank tiers, matching the three rank names and the three reward tiers of each
		// trade-in bonus.
		Scenes.set(collections, "m_rank_trade_in_tiers", new int[] { 1, 2, 3 });
		string[][] prize_names = { new string[] { "Shell", "Starfish", "Pearl", "Golden Crab" }, new string[] { "Leaf", "Acorn", "Mushroom", "Golden Owl" } };
		string[] line_names = { "Seaside", "Woodland" };
		BonusItem[] rewards = { trade_in_bonus("TradeInCoins", "m_currency_amount", 50), trade_in_bonus("TradeInBalls", "m_consumable_amount", 5) };
		CollectionSet[] sets = new CollectionSet[line_names.Length];
		ItemBase[] items = new ItemBase[8];
		for (int line = 0; line < sets.Length; ++line)
		{
			CollectionSet set = Scenes.add<CollectionSet>(Scenes.obj("PrizeLine" + line_names[line], collections.gameObject));
			with(set, "m_name", line_names[line], "m_identifier", line, "m_associated_bonus", rewards[line],
				"m_trade_in_rank_names", new string[] { "Bronze", "Silver", "Gold" }, "m_puzzle_to_check_for_lock", line == 1 ? lock_puzzle : null);
			// Children in rarity order.
			for (int rarity = 0; rarity < 4; ++rarity)
			{
				using (EngineLoop.asset_scope())
				{
					// Spaces are dropped from the asset name ("Golden Crab" becomes
					// "PrizeGoldenCrab"). The item's collection is the line and its identifier is
					// the rarity.
					items[line * 4 + rarity] = item("Prize" + prize_names[line][rarity].Replace(" ", ""), ItemBase.ItemType.ITEM_PRIZE, line, rarity);
				}
				Prize prize = Scenes.add<Prize>(Scenes.obj("Prize" + line + "_" + rarity, set.gameObject));
				with(prize, "m_rarity", (CollectionSetManager.RarityTypes)rarity, "m_name", prize_names[line][rarity], "m_item_base", items[line * 4 + rarity]);
			}
			sets[line] = set;
		}
		// The spawner's normal prize list gets all eight prize items from both lines.
		Scenes.set(Object.FindObjectOfType<SpawnerPaplinko>(), "m_prizes_normal", items);

		GameObject panel = GameObject.Find("PrizesPanel");
		PrizesScreen screen = Scenes.add<PrizesScreen>(panel);
		GameObject container = pop_ups.gameObject;
		PrizeTradeInScreen sell = prize_trade_in_screen(container);
		PrizelineTradeInScreen trade = prizeline_trade_in_screen(container);
		// An existing locked screen on the container is reused. Unity's bool conversion of the
		// component treats both a null and a destroyed object as missing, and only then is a new
		// one built and registered.
		PrizeLineTradeInLockedScreen locked = pop_ups.PrizelineTradeInLocked;
		if (!locked)
		{
			locked = Scenes.add<PrizeLineTradeInLockedScreen>(Scenes.obj("PrizeLineLockedScreen", container));
			Scenes.text("LockedTitle", locked.gameObject, "Finish this puzzle to unlock:");
			with(locked, "m_scene_parent", Scenes.obj("LockedScene", locked.gameObject), "m_scene_text", Scenes.text("LockedSceneText", locked.gameObject, ""));
			Scenes.button("LockedCloseButton", locked.gameObject, locked, "dismiss_screen");
			locked.gameObject.SetActive(false);
			Scenes.set(pop_ups, "m_prizeline_trade_in_locked", locked);
		}
		Scenes.set(pop_ups, "m_trade_in_individual_prize_menu", sell);
		Scenes.set(pop_ups, "m_trade_in_prizeline_menu", trade);
		// The prizes screen, the popup container and the locked screen path all point at the same
		// sell and trade screen instances.
		with(screen, "m_page_prefab", page("PrizesPage"), "m_prize_component_prefab", prize_line_prefab(),
			"m_prize_screen_scroll_list", Scenes.add<UIScrollList>(Scenes.obj("PrizeList", panel)), "m_collection_sets", sets,
			"m_prize_trade_in_screen", sell, "m_prizeline_trade_in_screen", trade, "m_prizeline_trade_in_locked_screen", locked);
		Scenes.set(manager, "m_prizes_screen", screen);
		using (EngineLoop.asset_scope())
		{
			// The line-complete popup is a template registered with the manager under the event
			// name, and its button is a UIActionBtn with a renderer.
			GameObject complete = Scenes.event_popup(manager, "Prize_Line_Complete", "PrizeLineCompletePopUp", "PrizeLineCompleteText", "Prize line complete!");
			Scenes.add<MeshRenderer>(Scenes.add<UIActionBtn>(Scenes.obj("PrizeLineCompleteButton", complete)).gameObject);
		}

		// Opened from the main panel (and from a collected line's popup), closed back to it.
		UIBtnChangePanel open = Scenes.add<UIBtnChangePanel>(Scenes.obj("PrizesButton", GameObject.Find("MainPanel")));
		open.panel = "PrizesPanel";
		open.panelManager = manager;
		// Apart from switching to the prizes panel, the open button also calls
		// prizes_button_pressed on the scene's PopOutMenu. The back button only switches panels.
		open.scriptWithMethodToInvoke = Object.FindObjectOfType<PopOutMenu>();
		open.methodToInvoke = "prizes_button_pressed";
		UIBtnChangePanel back = Scenes.add<UIBtnChangePanel>(Scenes.obj("PrizesBackButton", panel));
		back.panel = "MainPanel";
		back.panelManager = manager;
	}

	/// <summary>
	/// One row of the prizes panel: title, rank, the four prize buttons with their counts, the
	/// reward and the trade button.
	/// </summary>
	private static PrizesScreenComponent prize_line_prefab()
	{
		// The whole row is made inside the asset scope, so it is a template that the prizes screen
		// copies for each collection set.
		using (EngineLoop.asset_scope())
		{
			PrizesScreenComponent row = Scenes.add<PrizesScreenComponent>(Scenes.obj("PrizeLineRow"));
			GameObject go = row.gameObject;
			with(row, "m_prizeline_title_text_mesh", Scenes.text("PrizeLineTitle", go, ""), "m_prizeline_rank_text_mesh", Scenes.text("PrizeLineRank", go, ""),
				"m_prizeline_number_level_text_mesh", Scenes.text("PrizeLineLevel", Scenes.obj("PrizeLineLevelBadge", go), ""),
				"m_reward_position", Scenes.obj("PrizeLineReward", go), "m_text_mesh_prefix", "x",
				"m_locked_prize_icon", icon("LockedPrizeIcon", false), "m_coming_soon_icon", icon("ComingSoonIcon", false));
			for (int rarity = 0; rarity < 4; ++rarity)
			{
				UIButton button = Scenes.button("PrizeButton" + rarity, go, null, null);
				// Four count entries are appended in rarity order, each naming its rarity, its
				// button, its tab and its count text.
				Scenes.entry(row, "m_prize_text_meshes", "m_prize_rarity", (CollectionSetManager.RarityTypes)rarity, "m_button_parent", button,
					"m_number_tab", sprite("PrizeCountTab" + rarity, button.gameObject), "m_text_mesh", Scenes.text("PrizeCount" + rarity, button.gameObject, ""));
			}
			UIButton trade = Scenes.button("PrizeLineTradeButton", go, null, null);
			PackedSprite arrow = sprite("PrizeLineTradeArrow", trade.gameObject);
			Scenes.add<Pulse>(arrow.gameObject);
			// The trade button description is read from the row and then filled field by field
			// through with.
			object description = Scenes.get(row, "m_trade_button_description");
			with(description, "m_trade_button", trade, "m_arrow", arrow, "m_trade_image", sprite("PrizeLineTradeImage", trade.gameObject),
				"m_trade_text", Scenes.text("PrizeLineTradeText", trade.gameObject, "Trade"));
			return row;
		}
	}

	private static PrizeTradeInScreen prize_trade_in_screen(GameObject container)
	{
		// The sell button only shows the confirmation. The confirmation's yes calls trade_in and
		// its no calls hide_confirm.
		PrizeTradeInScreen sell = Scenes.add<PrizeTradeInScreen>(Scenes.obj("PrizeTradeInScreen", container));
		GameObject go = sell.gameObject;
		GameObject confirm = Scenes.obj("PrizeSellConfirm", go);
		Scenes.text("PrizeSellConfirmQuestion", confirm, "Sell your last one?");
		Scenes.button("PrizeSellYesButton", confirm, sell, "trade_in");
		Scenes.button("PrizeSellNoButton", confirm, sell, "hide_confirm");
		with(sell, "m_number_tab", sprite("PrizeSellTab", go), "m_number_text_mesh", Scenes.text("PrizeSellHeld", go, ""),
			"m_description_text_mesh", Scenes.text("PrizeSellDescription", go, ""), "m_trade_in_button", Scenes.button("PrizeSellButton", go, sell, "display_confirm"),
			"m_prize_icon_location", Scenes.obj("PrizeSellIcon", go), "m_trade_in_icon_location", Scenes.obj("PrizeSellCoinIcon", go),
			"m_number_to_trade_in_text_mesh", Scenes.text("PrizeSellNumber", go, ""), "m_reward_text_mesh", Scenes.text("PrizeSellCoins", go, ""),
			"m_number_to_trade_in_packed_sprite", sprite("PrizeSellNumberSprite", go), "m_confirmation_screen", confirm);
		Scenes.button("PrizeSellCloseButton", go, sell, "dismiss_screen");
		go.SetActive(false);
		return sell;
	}

	private static PrizelineTradeInScreen prizeline_trade_in_screen(GameObject container)
	{
		PrizelineTradeInScreen trade = Scenes.add<PrizelineTradeInScreen>(Scenes.obj("PrizelineTradeInScreen", container));
		GameObject go = trade.gameObject;
		GameObject missing;
		// The missing-prize mark is a template kept apart from the screen and stored as
		// m_missing_prize_prefab.
		using (EngineLoop.asset_scope())
		{
			missing = Scenes.obj("MissingPrizeMark");
			Scenes.add<MeshRenderer>(missing);
		}
		// Four prize spots, as many as there are prizes in a line.
		GameObject[] spots = new GameObject[4];
		for (int i = 0; i < spots.Length; ++i)
		{
			spots[i] = Scenes.obj("PrizelineTradePrize" + i, go);
		}
		UIButton button = Scenes.button("PrizelineTradeButton", go, trade, "trade_in");
		Scenes.text("PrizelineTradeButtonText", button.gameObject, "Trade");
		with(trade, "m_description_text_mesh", Scenes.text("PrizelineTradeDescription", go, ""), "m_trade_in_button", button,
			"m_prize_icon_locations", spots, "m_trade_in_icon_location", Scenes.obj("PrizelineTradeReward", go), "m_missing_prize_prefab", missing);
		Scenes.button("PrizelineTradeCloseButton", go, trade, "dismiss_screen");
		go.SetActive(false);
		return trade;
	}

	// ---- small builders

	/// <summary>
	/// A trade-in reward of three tiers (the amount doubling per tier) under the bonus manager.
	/// </summary>
	private static BonusItem trade_in_bonus(string name, string field, int amount)
	{
		// The TradeInBonuses object must already exist in the scene to parent the bonus.
		BonusItemWithGenericReward bonus = Scenes.add<BonusItemWithGenericReward>(Scenes.obj(name, GameObject.Find("TradeInBonuses")));
		for (int tier = 0; tier < 3; ++tier)
		{
			// The left shift doubles the amount per tier. For example, 50 gives 50, 100 and 200.
			Scenes.entry(bonus, "m_reward_tiers", field, amount << tier);
		}
		return bonus;
	}

	private static ItemBase item(string name, ItemBase.ItemType type, int collection, int identifier)
	{
		GameObject go = Scenes.obj(name);
		Scenes.add<MeshRenderer>(go);
		ItemPaplinko item = Scenes.add<ItemPaplinko>(go);
		// Every item is set with a limit of 1.
		with(item, "m_item_type", type, "m_collection_identifier", collection, "m_item_identifier", identifier, "m_limit", 1);
		return item;
	}

	/// <summary>
	/// A blank sprite asset; a reward icon holds a text for its amount.
	/// </summary>
	private static PackedSprite icon(string name, bool with_amount)
	{
		using (EngineLoop.asset_scope())
		{
			PackedSprite sprite = Scenes.add<PackedSprite>(Scenes.obj(name));
			Scenes.add<MeshRenderer>(sprite.gameObject);
			if (with_amount)
			{
				Scenes.text(name + "Amount", sprite.gameObject, "");
			}
			return sprite;
		}
	}

	/// <summary>
	/// Unlike icon, this makes a scene child of parent, with a renderer.
	/// </summary>
	private static PackedSprite sprite(string name, GameObject parent)
	{
		PackedSprite sprite = Scenes.add<PackedSprite>(Scenes.obj(name, parent));
		Scenes.add<MeshRenderer>(sprite.gameObject);
		return sprite;
	}

	private static UIListItemContainer page(string name)
	{
		using (EngineLoop.asset_scope())
		{
			return Scenes.add<UIListItemContainer>(Scenes.obj(name));
		}
	}

	/// <summary>
	/// Reads the arguments as name and value pairs and sets each one on target in order. A trailing
	/// name without a value throws IndexOutOfRangeException, and a name that is not a string throws
	/// InvalidCastException. It returns target so calls can be chained.
	/// </summary>
	private static T with<T>(T target, params object[] names_and_values)
	{
		for (int i = 0; i < names_and_values.Length; i += 2)
		{
			Scenes.set(target, (string)names_and_values[i], names_and_values[i + 1]);
		}
		return target;
	}
}
