using UnityEngine;

/// <summary>
/// The shop. In the game scene: the shop button, the backgrounds and ball sets it unlocks, and its
/// popups in the PopUpContainer. In the additive Shop_Panel scene: the shop screen with four tabs
/// (unlockables, balls for coins, powers, real-money offers), each item once with its unlocked
/// (equip) button, the lock icons, the help tip, the scroll arrows and the success popup. Art is
/// blank.
/// </summary>
public static class SceneShop
{
	/// <summary>
	/// Builds the game-scene side of the shop. The shop screen itself lives in the additive
	/// Shop_Panel scene and is built by build_panel. Every popup made here is hidden at the end.
	/// </summary>
	public static void build()
	{
		GameObject ui = GameObject.Find("UI");
		GameObject container = GameObject.Find("PopUpContainer");
		GameUIManagerPaplinko manager = ui.GetComponent<GameUIManagerPaplinko>();
		PopUpContainer pop_ups = container.GetComponent<PopUpContainer>();
		UIButton shop_button = Scenes.button("ShopButton", GameObject.Find("MainPanel"), manager, "load_shop_panel_and_bring_in");
		Scenes.set(manager, "m_shop_button", shop_button);
		GameObject shop_fx = Scenes.obj("ShopButtonFx", shop_button.gameObject);
		Scenes.add<ParticleSystem>(shop_fx);
		Scenes.set(Object.FindObjectOfType<StarManager>(), "m_shop_button_particle_fx", shop_fx);
		using (EngineLoop.asset_scope())
		{
			GameObject unlock_popup = Scenes.event_popup(manager, "Item_Unlock", "ItemUnlockPopUp", "ItemUnlockText", "New in the shop!");
			Scenes.add<MeshRenderer>(Scenes.add<UIActionBtn>(Scenes.obj("ItemUnlockButton", unlock_popup)).gameObject);
		}
		GameObject banner = Scenes.obj("AdBanner", ui);
		Scenes.set(manager, "m_ad_banner", banner);

		BackgroundManager backgrounds = Object.FindObjectOfType<BackgroundManager>();
		// Each background gets a blank material under "Backgrounds/" plus its name, e.g.
		// "Backgrounds/Night", and an entry with no prefabs. The order Sunset, Night, Garden,
		// Beach gives unlock indexes 0..3, which the shop's background items use.
		foreach (string name in new string[] { "Sunset", "Night", "Garden", "Beach" })
		{
			Resources.register("Backgrounds/" + name, new Material());
			Scenes.entry(backgrounds, "m_backgrounds", "background_name", name, "background_prefabs", new GameObject[0]);
		}
		PaplinkoManager paplinko = Object.FindObjectOfType<PaplinkoManager>();
		// The ball list must hold at least one ball. The gold ball is a clone of the first, made
		// inside the asset scope. The list becomes { first, gold }, so the default balls use
		// unlock index 0 and Gold Balls use index 1.
		PaplinkoBallBase[] balls = (PaplinkoBallBase[])Scenes.get(paplinko, "m_paplinko_balls");
		using (EngineLoop.asset_scope())
		{
			PaplinkoBallBase gold = Object.Instantiate(balls[0]);
			gold.name = "GoldBall";
			Scenes.set(paplinko, "m_paplinko_balls", new PaplinkoBallBase[] { balls[0], gold });
		}

		// The shop's powers are the bonus manager's; each costs bucks and shows its icon.
		foreach (BonusItem power in GameObject.Find("PowerBonuses").GetComponentsInChildren<BonusItem>())
		{
			// A sprite is added only where the power has none, so a power that already has one
			// never gets a second.
			if (!power.GetComponent<SpriteBase>())
			{
				Scenes.add<PackedSprite>(power.gameObject);
			}
			// Every power costs 5 bucks.
			Scenes.set(power, "m_premium_cost", 5);
		}

		ShopScreenPopUpConfirmPurchase confirm = Scenes.add<ShopScreenPopUpConfirmPurchase>(Scenes.obj("ShopConfirmPurchase", container));
		Scenes.set(confirm, "m_icon_location", Scenes.obj("ConfirmIcon", confirm.gameObject));
		Scenes.set(confirm, "m_screen_main_text_mesh", Scenes.text("ConfirmPrice", confirm.gameObject, ""));
		Scenes.set(confirm, "m_current_currency_text_mesh", Scenes.text("ConfirmWallet", confirm.gameObject, ""));
		Scenes.set(confirm, "m_currency_icon_list", currency_icons(confirm.gameObject, "Confirm"));
		Scenes.button("ConfirmBuyButton", confirm.gameObject, confirm, "confirm_purchase_item");
		Scenes.button("ConfirmCancelButton", confirm.gameObject, confirm, "cancel_purchase_item");
		Scenes.set(pop_ups, "m_shop_confirm_purchase", confirm);

		ShopScreenPopUpCannotAfford afford = Scenes.add<ShopScreenPopUpCannotAfford>(Scenes.obj("ShopCannotAfford", container));
		Scenes.text("CannotAffordTitle", afford.gameObject, "Not enough to buy this. You have:");
		Scenes.set(afford, "m_price_text_mesh", Scenes.text("CannotAffordWallet", afford.gameObject, ""));
		Scenes.set(afford, "m_currency_icon_list", currency_icons(afford.gameObject, "CannotAfford"));
		Scenes.button("CannotAffordOkButton", afford.gameObject, afford, "dismiss_screen");
		Scenes.set(pop_ups, "m_shop_cannot_afford", afford);

		ShopScreenPopUpItemLocked locked = Scenes.add<ShopScreenPopUpItemLocked>(Scenes.obj("ShopItemLocked", container));
		Scenes.set(locked, "m_level_locked_icon", icon("LockedLevelIcon", locked.gameObject));
		Scenes.set(locked, "m_prizeline_icon", icon("LockedPrizelineIcon", locked.gameObject));
		Scenes.set(locked, "m_puzzle_piece_icon", icon("LockedPuzzleIcon", locked.gameObject));
		Scenes.set(locked, "m_paplinko_bucks_locked_icon", icon("LockedBucksIcon", locked.gameObject));
		Scenes.set(locked, "m_title_text_mesh", Scenes.text("LockedTitle", locked.gameObject, ""));
		Scenes.set(locked, "m_upper_description_mesh", Scenes.text("LockedUpper", locked.gameObject, ""));
		Scenes.set(locked, "m_lower_description_mesh", Scenes.text("LockedLower", locked.gameObject, ""));
		Scenes.set(locked, "m_level_locked_text_mesh", Scenes.text("LockedYourLevel", locked.gameObject, ""));
		Scenes.set(locked, "m_required_level_text_mesh", Scenes.text("LockedRequired", locked.gameObject, ""));
		// Opens the in-app store panel so the player can buy bucks.
		Scenes.set(locked, "m_buy_paplino_bucks_button", Scenes.button("LockedBuyBucksButton", locked.gameObject, manager, "switch_to_iap_panel"));
		// Each kind of lock has a title and two lines of description.
		strings(locked, "m_level_locked_strings", "Level locked", "Reach level", "to unlock this item.");
		strings(locked, "m_prizeline_locked_strings", "Prize line locked", "Trade in the prize line", "to unlock this item.");
		strings(locked, "m_puzzle_locked_strings", "Puzzle locked", "Finish the puzzle", "to unlock this item.");
		strings(locked, "m_paplinko_bucks_locked_strings", "Not enough bucks", "You need more Paplinko Bucks", "to use this power.");
		strings(locked, "m_power_locked_strings", "Power busy", "This power is already running", "or cannot be used now.");
		Scenes.button("LockedOkButton", locked.gameObject, locked, "dismiss_screen");
		Scenes.set(pop_ups, "m_shop_item_locked", locked);

		// Shared with the prize builder: created here only if that builder has not already made
		// one.
		if (!pop_ups.PrizelineTradeInLocked)
		{
			PrizeLineTradeInLockedScreen puzzle_locked = Scenes.add<PrizeLineTradeInLockedScreen>(Scenes.obj("PuzzleLockedScreen", container));
			Scenes.text("PuzzleLockedTitle", puzzle_locked.gameObject, "Finish this puzzle to unlock the item:");
			Scenes.set(puzzle_locked, "m_scene_text", Scenes.text("PuzzleLockedScene", puzzle_locked.gameObject, ""));
			Scenes.button("PuzzleLockedOkButton", puzzle_locked.gameObject, puzzle_locked, "dismiss_screen");
			Scenes.set(pop_ups, "m_prizeline_trade_in_locked", puzzle_locked);
		}

		GameObject cancelled = Scenes.obj("PurchaseCancelledPopup", container);
		Scenes.text("PurchaseCancelledText", cancelled, "Purchase not completed: the store did not take payment.");
		// No target yet. The shop screen that closes this popup exists only in Shop_Panel, and
		// build_panel sets it there.
		Scenes.button("PurchaseCancelledOkButton", cancelled, null, "close_purchase_cancelled_popup");
		Scenes.set(pop_ups, "m_purchase_cancelled", cancelled);

		// All popups start hidden, including the shared locked screen, whichever builder made it.
		foreach (GameObject pop_up in new GameObject[] { confirm.gameObject, afford.gameObject, locked.gameObject, pop_ups.PrizelineTradeInLocked.gameObject, cancelled })
		{
			pop_up.SetActive(false);
		}
	}

	/// <summary>
	/// The Shop_Panel scene's screen, inside the panel that ShopPanelMain hands to the UI manager.
	/// </summary>
	public static void build_panel(ShopPanelMain main, GameObject panel)
	{
		ShopScreen shop = Scenes.add<ShopScreen>(panel);
		Scenes.set(shop, "m_shop_title_text_mesh", Scenes.text("ShopTitle", panel, ""));
		Scenes.set(shop, "m_loading_sprite", Scenes.add<PackedSprite>(Scenes.obj("ShopLoading", panel)));
		// The popup is inactive by now, so the search includes inactive children. Its only button
		// is the OK button, hence index 0.
		PopUpContainer.get_instance().PurchaseCancelled.GetComponentsInChildren<UIButton>(true)[0].scriptWithMethodToInvoke = shop;
		Scenes.set(PopUpContainer.get_instance().RespawnPopup, "m_shop_screen", shop);
		UIBtnChangePanel back = Scenes.add<UIBtnChangePanel>(Scenes.obj("ShopBackButton", panel));
		back.panel = "MainPanel";

		GameObject level_lock, prize_lock, puzzle_lock, page, component, coming_soon;
		PackedSprite item_icon;
		using (EngineLoop.asset_scope())
		{
			// The lock icons and the item icon are made with no parent inside the asset scope, and
			// every item shares them.
			level_lock = icon("LevelLockIcon", null);
			Scenes.text("LevelLockText", level_lock, "");
			prize_lock = icon("PrizeLockIcon", null);
			puzzle_lock = icon("PuzzleLockIcon", null);
			item_icon = icon("ShopItemIcon", null).GetComponent<PackedSprite>();
			page = Scenes.add<UIListItemContainer>(Scenes.obj("ShopPage")).gameObject;
			component = Scenes.add<ShopScreenComponent>(Scenes.obj("ShopComponent")).gameObject;
			coming_soon = Scenes.add<ShopScreenComponent>(Scenes.obj("ComingSoon")).gameObject;
			Scenes.text("ComingSoonText", coming_soon, "Coming soon");
		}
		Scenes.set(shop, "m_level_lock_icon_prefab", level_lock);
		Scenes.set(shop, "m_prize_lock_icon_prefab", prize_lock);
		Scenes.set(shop, "m_puzzle_lock_icon_prefab", puzzle_lock);

		GameObject tabs = Scenes.obj("ShopTabs", panel);
		UIPanelManager tab_manager = Scenes.add<UIPanelManager>(tabs);
		// names and panels are parallel: tab i opens panels[i] and is titled names[i]. The first
		// tab's panel is the one shown first.
		string[] names = { "Unlockables", "Balls", "Powers", "In App Store" };
		string[] panels = { "Unlockables_Panel", "Balls_Panel", "Powers_Panel", "IAP_Panel" };
		GameObject[] sub = new GameObject[panels.Length];
		UIBtnChangePanel[] tab_buttons = new UIBtnChangePanel[panels.Length];
		for (int i = 0; i < panels.Length; ++i)
		{
			sub[i] = Scenes.obj(panels[i], tabs);
			Scenes.add<UIPanel>(sub[i]);
			// The tab name drops "_Panel", so "IAP_Panel" gives "TabIAP".
			UIBtnChangePanel tab = Scenes.add<UIBtnChangePanel>(Scenes.obj("Tab" + panels[i].Replace("_Panel", ""), panel));
			tab.panel = panels[i];
			tab.panelManager = tab_manager;
			tab_buttons[i] = tab;
		}
		Scenes.set(shop, "m_shop_tab_buttons", tab_buttons);
		tab_manager.initialPanel = sub[0].GetComponent<UIPanel>();
		Scenes.set(shop, "m_shop_panel_names", names);

		// Unlockables: each item with its equip button; the first of each kind is free and equipped.
		ShopScreenPanel unlockables = Scenes.add<ShopScreenPanel>(sub[0]);
		// Only the unlockables tab is a ShopScreenPanel; the other tabs use their own components.
		Scenes.set(shop, "m_shop_panels", new ShopScreenPanel[] { unlockables });
		UIScrollList list = Scenes.add<UIScrollList>(Scenes.obj("UnlockablesList", sub[0]));
		Scenes.set(unlockables, "m_shop_screen_scroll_list", list);
		Scenes.set(unlockables, "m_page_prefab", page.GetComponent<UIListItemContainer>());
		Scenes.set(unlockables, "m_shop_component_prefab", component.GetComponent<ShopScreenComponent>());
		Scenes.set(unlockables, "m_coming_soon_prefab", coming_soon.GetComponent<ShopScreenComponent>());
		using (EngineLoop.asset_scope())
		{
			// Free defaults have cost 0 and is_default true, and the default background and board
			// use unlock index -1. Background indexes follow the registered order and ball indexes
			// follow the ball list. Ids count up within each kind.
			pair<ShopItemUnlockable>(unlockables, item_icon, "DefaultBackground", "Blue Background", 0, ShopItemBase.CurrencyType.BONUS_CURRENCY, 0, UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND, -1, 0, true);
			pair<ShopItemUnlockable>(unlockables, item_icon, "SunsetBackground", "Sunset Background", 25, ShopItemBase.CurrencyType.BONUS_CURRENCY, 0, UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND, 0, 1, false);
			// Night also requires level 10.
			pair<ShopItemUnlockable>(unlockables, item_icon, "NightBackground", "Night Background", 100, ShopItemBase.CurrencyType.BONUS_CURRENCY, 10, UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND, 1, 2, false);
			Puzzle puzzle = Object.FindObjectOfType<Puzzle>();
			// The Garden background locks against a puzzle found in the scene. Without one, the
			// item is left out.
			if (puzzle)
			{
				Scenes.set(pair<ShopItemPuzzleLock>(unlockables, item_icon, "GardenBackground", "Garden Background", 20, ShopItemBase.CurrencyType.BONUS_CURRENCY, 0, UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND, 2, 3, false), "m_puzzle_to_check_for_lock", puzzle);
			}
			Scenes.set(pair<ShopItemCollectionSet>(unlockables, item_icon, "BeachBackground", "Beach Background", 20, ShopItemBase.CurrencyType.BONUS_CURRENCY, 0, UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND, 3, 4, false), "m_collection_set_to_check_trade_in_level_of", Object.FindObjectOfType<CollectionSet>());
			pair<ShopItemUnlockable>(unlockables, item_icon, "DefaultBalls", "Silver Balls", 0, ShopItemBase.CurrencyType.BONUS_CURRENCY, 0, UnlockedShopItem.UnlockTypes.UNLOCK_CONSUMABLE, 0, 0, true);
			// Gold Balls are paid in bucks; every other item here is paid in coins.
			pair<ShopItemUnlockable>(unlockables, item_icon, "GoldBalls", "Gold Balls", 5, ShopItemBase.CurrencyType.PREMIUM_CURRENCY, 0, UnlockedShopItem.UnlockTypes.UNLOCK_CONSUMABLE, 1, 1, false);
			pair<ShopItemUnlockable>(unlockables, item_icon, "DefaultBoard", "Classic Board", 0, ShopItemBase.CurrencyType.BONUS_CURRENCY, 0, UnlockedShopItem.UnlockTypes.UNLOCK_PEGGLE_BOARD, -1, 0, true);
		}
		ShopArrows arrows = Scenes.add<ShopArrows>(sub[0]);
		UIButton up = Scenes.button("ShopArrowUp", sub[0], arrows, "move_list_up");
		UIButton down = Scenes.button("ShopArrowDown", sub[0], arrows, "move_list_down");
		up.GetComponent<Renderer>().material = new Material();
		down.GetComponent<Renderer>().material = new Material();
		Scenes.set(arrows, "m_arrows", new GameObject[] { up.gameObject, down.gameObject });
		Scenes.set(arrows, "m_scroll_list", list);
		// Three scroll stops: 0, 0.5 and 1.
		Scenes.set(arrows, "m_scroll_locations", new float[] { 0f, 0.5f, 1f });
		Scenes.set(arrows, "m_arrow_blink_time", 1f);
		Scenes.set(arrows, "m_arrow_blink_fade_time", 0.25f);
		Scenes.set(arrows, "m_arrow_blink_period", 1.5f);
		Scenes.set(arrows, "m_arrow_wait_to_return", 6f);
		ShopHelp help = Scenes.add<ShopHelp>(Scenes.button("ShopHelpButton", sub[0], null, null).gameObject);
		GameObject help_box = Scenes.text("ShopHelpText", sub[0], "").gameObject;
		Scenes.add<ForceDeactivate>(help_box);
		Scenes.set(help, "m_text_box", help_box);
		Scenes.set(help, "m_help_text", "Buy backgrounds and ball sets, then tap one you own to use it.");

		// Balls for coins: a bundle placed in the panel, redeemed through the button hookups.
		ShopItemWithDelegate bundle = item<ShopItemWithDelegate>(Scenes.obj("Buy50Balls", sub[1]), item_icon, "50 Paplinko Balls", 100, ShopItemBase.CurrencyType.BONUS_CURRENCY, 0);
		ShopButtonHookups hookups = Scenes.add<ShopButtonHookups>(sub[1]);
		Scenes.entry(hookups, "m_buy_consumable_buttons", "m_value", 50, "m_shop_item", bundle);
		Scenes.set(shop, "m_shop_button_hookups", hookups);

		// Powers: one button per power of the bonus manager, paid in bucks.
		EffectsScreen effects = Scenes.add<EffectsScreen>(sub[2]);
		EffectButton effect;
		using (EngineLoop.asset_scope())
		{
			effect = Scenes.add<EffectButton>(Scenes.obj("PowerButton"));
			Scenes.set(effect, "m_button", Scenes.add<UIButton>(effect.gameObject));
			Scenes.set(effect, "m_cost_text", Scenes.text("PowerCost", effect.gameObject, ""));
			Scenes.set(effect, "m_cooldown_text", Scenes.text("PowerCooldown", effect.gameObject, ""));
			Scenes.set(effect, "m_cooldown_circle", Scenes.add<PackedSprite>(Scenes.obj("PowerCooldownCircle", effect.gameObject)));
			Scenes.set(effect, "m_icon", Scenes.add<PackedSprite>(Scenes.obj("PowerIcon", effect.gameObject)));
			Scenes.set(effect, "m_background", Scenes.add<PackedSprite>(effect.gameObject));
			Scenes.set(effect, "m_active_sound", Scenes.sound("PowerActiveSound", effect.gameObject));
			Scenes.set(effect, "m_not_active_sound", Scenes.sound("PowerNotActiveSound", effect.gameObject));
		}
		Scenes.set(effects, "m_page_prefab", page.GetComponent<UIListItemContainer>());
		Scenes.set(effects, "m_effect_button_prefab", effect);
		Scenes.set(effects, "m_coming_soon_prefab", coming_soon);
		Scenes.set(effects, "m_scroll_list", Scenes.add<UIScrollList>(Scenes.obj("PowersList", sub[2])));
		Scenes.set(main, "m_effects_screen_instance", effects);

		// Real-money offers, as the store names them.
		foreach (string offer in new string[] { "balls_small", "balls_large", "bucks_small", "bucks_large" })
		{
			GameObject go = Scenes.obj("Offer_" + offer, sub[3]);
			Scenes.add<UIButton>(go);
			Scenes.set(Scenes.add<ShopItemIAP>(go), "m_offer_name", offer);
			// The label is the offer's reward amount plus " Balls" or " Bucks", chosen by the
			// offer name's prefix.
			Scenes.text("Offer_" + offer + "Name", go, ABVariables.get_iap_reward_amount(offer) + (offer.StartsWith("balls") ? " Balls" : " Bucks"));
		}
		Scenes.set(shop, "m_iap_removes_ads_text_object", Scenes.text("RemovesAdsText", sub[3], "Any purchase removes ads!").gameObject);

		// The success popup lives in the shop panel, not in the PopUpContainer.
		ShopScreenPopUpPurchaseSuccessful success = Scenes.add<ShopScreenPopUpPurchaseSuccessful>(Scenes.obj("ShopPurchaseSuccessful", panel));
		Scenes.set(success, "m_icon_location", Scenes.obj("SuccessIcon", success.gameObject));
		Scenes.set(success, "m_screen_main_text_mesh", Scenes.text("SuccessText", success.gameObject, ""));
		Scenes.set(shop, "m_purchase_successful_screen", success);
	}

	/// <summary>
	/// Makes a shop item and its owned counterpart and pairs them in the panel's item list. The
	/// counterpart's two state names supply its equip text.
	/// </summary>
	private static T pair<T>(ShopScreenPanel panel, PackedSprite item_icon, string name, string product, int cost, ShopItemBase.CurrencyType currency, int level, UnlockedShopItem.UnlockTypes type, int index, int id, bool is_default) where T : ShopItemGeneric
	{
		T shop_item = item<T>(Scenes.obj(name), item_icon, product, cost, currency, level);
		UnlockedShopItemPaplinko unlocked = Scenes.add<UnlockedShopItemPaplinko>(Scenes.obj(name + "Owned"));
		Scenes.set(unlocked, "m_unlock_type", type);
		Scenes.set(unlocked, "m_unlock_index", index);
		Scenes.set(unlocked, "m_shop_item_id", id);
		Scenes.set(unlocked, "m_default_item_in_set", is_default);
		Scenes.set(unlocked, "m_equip_checkbox_text_mesh", Scenes.text(name + "OwnedState", unlocked.gameObject, ""));
		Scenes.text(name + "OwnedName", unlocked.gameObject, product);
		unlocked.m_state_names = new string[] { "False", "True" };
		Scenes.entry(panel, "m_shop_panel_items", "shop_item_base", shop_item, "unlocked_shop_item", unlocked);
		return shop_item;
	}

	/// <summary>
	/// The item's description is just its product name. Its name and cost texts are named after the
	/// object.
	/// </summary>
	private static T item<T>(GameObject go, PackedSprite item_icon, string product, int cost, ShopItemBase.CurrencyType currency, int level) where T : ShopItemGeneric
	{
		Scenes.add<UIButton>(go);
		T shop_item = Scenes.add<T>(go);
		Scenes.set(shop_item, "m_product_name", product);
		Scenes.set(shop_item, "m_item_description", new string[] { product });
		Scenes.set(shop_item, "m_currency_cost", cost);
		Scenes.set(shop_item, "m_currency_type", currency);
		Scenes.set(shop_item, "m_level_item_unlocks", level);
		Scenes.set(shop_item, "m_icon_prefab", item_icon.gameObject);
		Scenes.set(shop_item, "m_description_text_mesh", Scenes.text(go.name + "Name", go, ""));
		Scenes.set(shop_item, "m_cost_text_mesh", Scenes.text(go.name + "Cost", go, ""));
		return shop_item;
	}

	private static GameObject icon(string name, GameObject parent)
	{
		GameObject go = Scenes.obj(name, parent);
		Scenes.add<MeshRenderer>(go);
		Scenes.add<PackedSprite>(go);
		return go;
	}

	/// <summary>
	/// One icon per currency: coins and bucks.
	/// </summary>
	private static ShopScreenPopUpBase.ShopScreenCurrencyIconDescription[] currency_icons(GameObject pop_up, string prefix)
	{
		return new ShopScreenPopUpBase.ShopScreenCurrencyIconDescription[]
		{
			new ShopScreenPopUpBase.ShopScreenCurrencyIconDescription { currency_type = ShopItemBase.CurrencyType.BONUS_CURRENCY, icon_list = new GameObject[] { icon(prefix + "CoinIcon", pop_up) } },
			new ShopScreenPopUpBase.ShopScreenCurrencyIconDescription { currency_type = ShopItemBase.CurrencyType.PREMIUM_CURRENCY, icon_list = new GameObject[] { icon(prefix + "BucksIcon", pop_up) } }
		};
	}

	private static void strings(ShopScreenPopUpItemLocked locked, string field, string title, string upper, string lower)
	{
		object value = Scenes.get(locked, field);
		Scenes.set(value, "m_title", title);
		Scenes.set(value, "m_upper_description", upper);
		Scenes.set(value, "m_lower_description", lower);
	}
}
