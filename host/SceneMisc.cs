using UnityEngine;

/// <summary>
/// The game scene's ads, misc popups and menus: the ad placements, the rewarded balls, the
/// out-of-balls, options, rate-us and no-internet popups, the pop-out menu with its badges, help
/// tips and the buttons that open them. Art is blank.
/// </summary>
public static class SceneMisc
{
	public static void build()
	{
		GameObject ui = GameObject.Find("UI");
		GameObject main_panel = GameObject.Find("MainPanel");
		GameObject container = GameObject.Find("PopUpContainer");
		GameUIManagerPaplinko manager = ui.GetComponent<GameUIManagerPaplinko>();
		PopUpContainer pop_ups = container.GetComponent<PopUpContainer>();

		if (!Object.FindObjectOfType<IncentivizedManager>())
		{
			Scenes.add<IncentivizedManager>(Scenes.obj("IncentivizedManager"));
		}
		IncentiveRewardBalls balls = Scenes.add<IncentiveRewardBalls>(Scenes.obj("IncentiveRewardBalls", container));
		GameObject balls_popup = Scenes.obj("FreeBallsPopup", balls.gameObject);
		Scenes.set(balls, "m_stationary_popup", balls_popup);
		Scenes.set(balls, "m_stationary_popup_text", Scenes.text("FreeBallsPopupText", balls_popup, ""));
		balls_popup.SetActive(false);
		using (EngineLoop.asset_scope())
		{
			GameObject fly_off = Scenes.obj("FreeBallsFlyOff");
			Scenes.add<MeshRenderer>(fly_off);
			Scenes.text("FreeBallsFlyOffText", fly_off, "");
			Scenes.set(balls, "m_flyoff_popup", fly_off);
		}
		PopUpManager pop_up_manager = Object.FindObjectOfType<PopUpManager>();
		Scenes.destination(pop_up_manager, "CONSUMABLES", GameObject.Find("BallsText"));
		Scenes.destination(pop_up_manager, "CENTER_BACK", GameObject.Find("Center"));
		free_balls_button("FreeBallsContextButton", main_panel, IncentivizedManager.IncentivizedPlacements.FreeBalls);
		Scenes.button("MoreGamesContextButton", main_panel, manager, "show_more_games");

		RespawnPopupScreen respawn = Scenes.add<RespawnPopupScreen>(Scenes.obj("RespawnPopup", container));
		Scenes.add<TextMesh>(respawn.gameObject);
		Scenes.text("RespawnTitle", respawn.gameObject, "Out of balls!");
		Scenes.set(respawn, "m_respawn_timer", Scenes.text("RespawnTimer", respawn.gameObject, ""));
		Scenes.set(respawn, "m_star_sprite", Scenes.add<PackedSprite>(Scenes.obj("RespawnStar", respawn.gameObject)));
		Scenes.set(respawn, "m_like_us_button", Scenes.button("RespawnLikeUsButton", respawn.gameObject, respawn, "like_us_button"));
		Scenes.set(respawn, "m_free_consumables_button", free_balls_button("RespawnFreeBallsButton", respawn.gameObject, IncentivizedManager.IncentivizedPlacements.OutOfBalls));
		Scenes.button("RespawnCloseButton", respawn.gameObject, respawn, "dismiss_respawn_popup_button");
		// The shop button opens the shop's IAP page (the Shop_Panel scene hands its screen over as it
		// loads); the cheapest buy is a ball bundle prefab.
		Scenes.set(respawn, "m_main_panel_manager", manager);
		Scenes.set(respawn, "m_go_to_shop_button", Scenes.button("RespawnShopButton", respawn.gameObject, null, null));
		using (EngineLoop.asset_scope())
		{
			ShopItemWithDelegate cheapest = Scenes.add<ShopItemWithDelegate>(Scenes.obj("Buy50Balls"));
			Scenes.set(cheapest, "m_currency_cost", 100);
			Scenes.set(respawn, "m_cheapest_buy_grabs_button", cheapest);
		}
		Scenes.set(manager, "m_respawn_screen", respawn);
		Scenes.set(pop_ups, "m_respawn_popup", respawn);

		OptionsScreen options = Scenes.add<OptionsScreen>(Scenes.obj("OptionsScreen", container));
		Scenes.set(options, "m_sound_switch", Scenes.add<UIStateToggleBtn>(Scenes.obj("SoundSwitch", options.gameObject)));
		Scenes.set(options, "m_notifications_switch", Scenes.add<UIStateToggleBtn>(Scenes.obj("NotificationsSwitch", options.gameObject)));
		Scenes.set(options, "m_help_switch", Scenes.add<UIStateToggleBtn>(Scenes.obj("HelpTipsSwitch", options.gameObject)));
		// The code never wires the music switch (its state is kept with the sound setting); the
		// scene does, as the editor would.
		UIStateToggleBtn music = Scenes.add<UIStateToggleBtn>(Scenes.obj("MusicSwitch", options.gameObject));
		music.scriptWithMethodToInvoke = options;
		music.methodToInvoke = "toggle_music_on_off";
		Scenes.set(options, "m_music_switch", music);
		Scenes.set(options, "m_version_text", Scenes.text("VersionText", options.gameObject, ""));
		Scenes.button("OptionsCloseButton", options.gameObject, options, "close_options_menu");
		options.gameObject.SetActive(false);
		Scenes.set(manager, "m_options_screen", options);
		Scenes.set(pop_ups, "m_options_menu", options);

		RateUsPopup rate_us = Scenes.add<RateUsPopup>(Scenes.obj("RateUsPopup", container));
		Scenes.text("RateUsQuestion", rate_us.gameObject, "Enjoying Paplinko? Rate us!");
		Scenes.button("RateUsButton", rate_us.gameObject, rate_us, "rate_us_pressed");
		Scenes.button("RateUsDontAskButton", rate_us.gameObject, rate_us, "dont_ask_again_pressed");
		Scenes.button("RateUsLaterButton", rate_us.gameObject, rate_us, "dismiss_pressed");
		rate_us.gameObject.SetActive(false);
		Scenes.set(manager, "m_rate_us_popup", rate_us);

		GameObject no_internet;
		using (EngineLoop.asset_scope())
		{
			no_internet = Scenes.obj("NoInternetPopup");
			Scenes.text("NoInternetText", no_internet, "No internet connection");
			Scenes.button("NoInternetOkButton", no_internet, null, "hide_no_internet_connection_message");
		}
		Scenes.set(manager, "m_no_internet_connection_popup_prefab", no_internet);

		// Shown when the score counter stops on a new high score.
		using (EngineLoop.asset_scope())
		{
			Scenes.event_popup(manager, "High_Score", "HighScorePopUp", "HighScorePopUpText", "New high score!");
		}

		// The exit popup's "Yes" is check_for_quit, which keeps the game paused and the screen dark
		// while the quit ad shows.
		GameObject black_out = Scenes.obj("BlackOutScreen", ui);
		black_out.SetActive(false);
		Scenes.set(pop_ups.ExitConfirmation, "m_black_out_screen", black_out);

		// The rare-prize zoom: slow motion while the camera follows the ball into the bucket.
		GameObject.Find("Main Camera").tag = "MainCamera";
		ZoomManagerPaplinko zoom = Object.FindObjectOfType<ZoomManagerPaplinko>();
		object effect = Scenes.get(zoom, "m_rare_prize_effect");
		Scenes.set(effect, "m_zoom_duration", 1f);
		Scenes.set(effect, "m_slow_time_scale", 0.4f);

		// The cheat menu (debug builds only): its button toggles a list of cheats.
		GameObject cheats = Scenes.obj("CheatMenu", null, 5f, 11f, 0f);
		Scenes.add<UIActionBtn>(cheats);
		CheatMenu cheat_menu = Scenes.add<CheatMenu>(cheats);
		Scenes.set(cheat_menu, "m_scroll_list", Scenes.add<UIScrollList>(Scenes.obj("CheatList", cheats)));
		using (EngineLoop.asset_scope())
		{
			UIListItem item = Scenes.add<UIListItem>(Scenes.obj("CheatItem"));
			Scenes.text("CheatItemText", item.gameObject, "");
			Scenes.set(cheat_menu, "m_list_item_prefab", item);
		}
		// A cheat gives its power free: the bucket items' powers, as the spawner uses them, cost nothing.
		ItemBase[] items = (ItemBase[])Scenes.get(Object.FindObjectOfType<SpawnerPaplinko>(), "m_special_items");
		Scenes.set(cheat_menu, "m_ball_spill_prefab", free_power<BonusItemBallSpill>(items));
		Scenes.set(cheat_menu, "m_stopper_prefab", free_power<BonusItemStopper>(items));
		Scenes.set(cheat_menu, "m_point_boost_prefab", free_power<BonusItemPointBoost>(items));
		Scenes.set(cheat_menu, "m_peg_explosion_prefab", free_power<BonusItemPegExplosion>(items));
		Scenes.set(cheat_menu, "m_spawn_threshold", GameObject.Find("spawnBottom").transform);

		// One sound item per play event, a blank clip named after it, under the sound manager.
		GameObject sounds = Object.FindObjectOfType<SoundManagerPaplinko>().gameObject;
		for (SoundItemPaplinko.SoundEnum e = SoundItemPaplinko.SoundEnum.SOUND_BACKGROUND; e < SoundItemPaplinko.SoundEnum.SOUNDS_SIZE; ++e)
		{
			NormalSoundItemPaplinko item = Scenes.add<NormalSoundItemPaplinko>(Scenes.obj(e.ToString(), sounds));
			Scenes.set(item, "m_sound_play_event", e);
			Scenes.set(item, "m_sound_file", new AudioClip { name = e.ToString() });
		}
		GameObject.Find("Music").GetComponent<AudioSource>().loop = true;

		pop_out_menu(manager, main_panel, options);
		help_tips(manager, ui);
		help_screen(manager, options);
	}

	/// <summary>
	/// The help panel, opened from the options popup: a menu page, then one page per topic; each
	/// topic button marks its page "New" until read.
	/// </summary>
	private static void help_screen(GameUIManagerPaplinko manager, OptionsScreen options)
	{
		GameObject panel = GameObject.Find("HelpPanel");
		HelpScreen screen = Scenes.add<HelpScreen>(panel);
		UIScrollList pages = Scenes.add<UIScrollList>(Scenes.obj("HelpPages", panel));
		string[] topics = { "Menu", "Pegs", "Prizes", "Puzzles" };
		UIButton[] buttons = new UIButton[topics.Length - 1];
		for (int i = 0; i < topics.Length; ++i)
		{
			UIListItemContainer page = Scenes.add<UIListItemContainer>(Scenes.obj("HelpPage" + topics[i], pages.gameObject));
			Scenes.text("HelpPage" + topics[i] + "Text", page.gameObject, "Help: " + topics[i]);
			pages.AddItem(page);
			if (i > 0)
			{
				buttons[i - 1] = Scenes.button("Btn" + topics[i], panel, null, null);
				Scenes.text("New", buttons[i - 1].gameObject, "New!");
			}
		}
		Scenes.set(screen, "m_page_buttons", buttons);
		Scenes.set(screen, "m_scroll_list_arrow_script", Scenes.add<ScrollListArrows>(pages.gameObject));
		Scenes.set(screen, "m_menu_button", Scenes.button("HelpTopicsButton", panel, null, null));
		Scenes.set(manager, "m_help_screen", screen);
		UIBtnChangePanel open = Scenes.add<UIBtnChangePanel>(Scenes.obj("HelpMenuButton", options.gameObject));
		open.panel = "HelpPanel";
		open.panelManager = manager;
	}

	/// <summary>
	/// The one-off help popups of the prizes and puzzle screens (built after their screens): the
	/// star shows a first text, walks to its spot, then shows a second text until tapped.
	/// </summary>
	public static void help_popups()
	{
		Scenes.set(Object.FindObjectOfType<PrizesScreen>(), "m_prize_screen_tip_prefab", help_popup("PrizesHelpPopUp"));
		Scenes.set(Object.FindObjectOfType<PuzzleUIManager>(), "m_puzzle_help_pop_up", help_popup("PuzzleHelpPopUp"));
	}

	private static HelpPopUp help_popup(string name)
	{
		using (EngineLoop.asset_scope())
		{
			HelpPopUp popup = Scenes.add<HelpPopUp>(Scenes.obj(name));
			GameObject star = Scenes.obj(name + "Star", popup.gameObject, -4f, 0f, 0f);
			Scenes.add<MeshRenderer>(star);
			Scenes.set(popup, "m_star_sprite", Scenes.add<PackedSprite>(star));
			Scenes.set(popup, "m_star_final_destination", Scenes.obj(name + "StarSpot", popup.gameObject, 2f, 0f, 0f));
			Scenes.set(popup, "m_first_text_object", Scenes.text(name + "FirstText", popup.gameObject, "Help!").gameObject);
			Scenes.set(popup, "m_second_text_object", Scenes.text(name + "SecondText", popup.gameObject, "Tap to close").gameObject);
			Scenes.set(popup, "m_dismiss_button", Scenes.button(name + "Button", popup.gameObject, null, null));
			return popup;
		}
	}

	private static UIButton free_balls_button(string name, GameObject parent, IncentivizedManager.IncentivizedPlacements placement)
	{
		UIButton button = Scenes.button(name, parent, null, "show_free_consumables");
		FreeConsumablesButton free = Scenes.add<FreeConsumablesButton>(button.gameObject);
		Scenes.set(free, "m_placement", placement);
		button.scriptWithMethodToInvoke = free;
		return button;
	}

	/// <summary>
	/// The drop-down menu on the main panel: its own panel manager holds one panel with the menu's
	/// buttons and badges.
	/// </summary>
	private static void pop_out_menu(GameUIManagerPaplinko manager, GameObject main_panel, OptionsScreen options)
	{
		GameObject menu_object = Scenes.obj("PopOutMenu", main_panel);
		Scenes.add<UIPanelManager>(menu_object);
		PopOutMenu menu = Scenes.add<PopOutMenu>(menu_object);
		Scenes.set(menu, "m_main_panel_manager", manager);
		UIButton menu_button = Scenes.button("MenuButton", main_panel, null, null);
		Scenes.set(menu, "m_button", menu_button);
		Scenes.destination(Object.FindObjectOfType<PopUpManager>(), "MENU_BUTTON", menu_button.gameObject);
		Scenes.set(menu, "m_dropdown_menu_button_notification", badge("MenuBadge", menu_button.gameObject));
		GameObject panel = Scenes.obj("PopoutMenuPanel", menu_object);
		Scenes.add<UIPanel>(panel);
		UIBtnChangePanel prizes = Scenes.add<UIBtnChangePanel>(Scenes.obj("MenuPrizesButton", panel));
		prizes.panel = "PrizesPanel";
		prizes.panelManager = manager;
		prizes.scriptWithMethodToInvoke = menu;
		prizes.methodToInvoke = "prizes_button_pressed";
		Scenes.set(menu, "m_prize_button_notification", badge("PrizesBadge", prizes.gameObject));
		Scenes.set(menu, "m_puzzle_button_notification", badge("PuzzlesBadge", Scenes.button("MenuPuzzlesButton", panel, menu, "puzzles_button_pressed").gameObject));
		Scenes.set(menu, "m_achievement_button_notification", badge("AchievementsBadge", Scenes.button("AchievementButton", panel, menu, "achievements_button_pressed").gameObject));
		Scenes.button("OptionsButton", panel, options, "open_options_menu");
		UIButton help = Scenes.button("HelpButton", panel, null, "open_help_menu");
		help.scriptWithMethodToInvoke = Scenes.add<HelpButton>(help.gameObject);
		Scenes.set(manager, "m_pop_up_menu", menu);
	}

	private static T free_power<T>(ItemBase[] items) where T : BonusItem
	{
		return System.Array.Find(items, item => item != null && item.GetComponent<T>() != null).GetComponent<T>();
	}

	private static GameObject badge(string name, GameObject button)
	{
		GameObject badge = Scenes.obj(name, button);
		Scenes.text(name + "Text", badge, "!");
		badge.SetActive(false);
		return badge;
	}

	/// <summary>
	/// Help tips: the star walks to a spot and a tip's text shows beside it until tapped.
	/// </summary>
	private static void help_tips(GameUIManagerPaplinko manager, GameObject ui)
	{
		HelpTipManager tips = Scenes.add<HelpTipManager>(Scenes.obj("HelpTipManager", ui));
		HelpTipItem tip;
		using (EngineLoop.asset_scope())
		{
			tip = Scenes.add<HelpTipItem>(Scenes.obj("HelpTip"));
			Scenes.set(tip, "m_help_text_mesh", Scenes.text("HelpTipText", tip.gameObject, ""));
			UIButton dismiss = Scenes.button("HelpTipButton", tip.gameObject, null, null);
			Scenes.add<MeshRenderer>(dismiss.gameObject);
			Scenes.set(tip, "m_dismiss_button", dismiss);
		}
		Scenes.set(tips, "m_help_tip_prefab", tip);
		Scenes.set(tips, "m_help_tip_parent", Scenes.obj("HelpTips", tips.gameObject));
		foreach (HelpTipManager.HelpItemTypes type in System.Enum.GetValues(typeof(HelpTipManager.HelpItemTypes)))
		{
			if (type != HelpTipManager.HelpItemTypes.NONE && type != HelpTipManager.HelpItemTypes.HELP_SIZE)
			{
				Scenes.entry(tips, "m_help_items", "help_tip_type", type, "star_destination", StarManager.Destinations.TOP_RIGHT, "help_tip_string", "Tip: " + type.ToString().ToLower().Replace('_', ' '));
			}
		}
		Scenes.set(manager, "m_help_tip_manager", tips);
		StarManager star = Object.FindObjectOfType<StarManager>();
		Scenes.set(star, "m_star_button", Scenes.button("StarButton", star.gameObject, null, null));
		GameObject context_fx = Scenes.obj("ContextButtonFx", star.gameObject);
		Scenes.add<ParticleSystem>(context_fx);
		Scenes.set(star, "m_context_button_particle_fx", context_fx);
	}
}
