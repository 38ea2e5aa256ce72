using System;
using UnityEngine;

/// <summary>
/// Power-ups and special pegs in the game scene: a bucket item prefab per power-up the spawner can
/// choose, one of each power under the bonus manager (the shop's power buttons and the saved
/// state use those), the HUD timers, the mystery-box reward popup, and the special peg prefabs
/// with the levels they unlock at. Art is blank.
/// </summary>
public static class ScenePowers
{
	public const int FIRST_BONUS_IDENTIFIER = 2;

	public static void build()
	{
		GameObject shield = blank("Shield");
		GameObject stopper = blank("Stopper");
		using (EngineLoop.asset_scope())
		{
			add<BoxCollider>(stopper).size = new Vector3(1.5f, 0.3f, 2f);
			add<Stopper>(stopper);
		}

		// Item identifiers follow the slimes (0 and 1); the mystery box keeps the identifier the
		// game knows it by.
		string[] names = { "Ball Spill", "Bonus Bonus", "Multiplier Bonus", "Collect All", "Fire Power", "Peg Explosion", "Mystery Box", "Point Boost", "Green Slime",
			"Purple Slime", "Score Lock", "Multiplier Lock", "Rapid Fire", "Anti Gravity", "Homing Ball", "Shield", "Stopper", "Puzzle Piece Next", "Mystery Box Next", "Coins and Balls" };
		ItemBase box;
		using (EngineLoop.asset_scope())
		{
			box = item("BonusRandom", ItemPaplinko.MYSTERY_BOX_ITEM_IDENTIFIER, names[6], go => add<BonusItemRandom>(go));
			add<PackedSprite>(box.gameObject);
		}
		Func<GameObject, BonusItem>[] powers = new Func<GameObject, BonusItem>[]
		{
			go => with(add<BonusItemBallSpill>(go), "m_number_of_balls_to_spill", 3, "m_shielded_balls", true, "m_shield_prefab", shield),
			go => add<BonusItemBonusBonus>(go),
			go => add<BonusItemMultiplierBonus>(go),
			go => add<BonusItemCollectAll>(go),
			go => with(add<BonusItemFirePower>(go), "m_duration", 30f, "m_shield_prefab", shield),
			go => with(add<BonusItemPegExplosion>(go), "m_duration", 30f),
			null,
			go => with(add<BonusItemPointBoost>(go), "m_duration", 30f),
			go => with(add<BonusItemGreenSlimeReduction>(go), "m_duration", 60f),
			go => with(add<BonusItemPurpleSlimeReduction>(go), "m_duration", 60f, "m_total_multiplier_reduction", 0.25f),
			go => with(add<BonusItemScoreLock>(go), "m_duration", 60f),
			go => with(add<BonusItemMultiplierLock>(go), "m_duration", 60f),
			go => add<BonusItemRapidFire>(go),
			go => add<BonusItemAntiGrav>(go),
			go => add<BonusItemHomingBall>(go),
			go => with(add<BonusItemShield>(go), "m_shield_prefab", shield),
			go => stopper_item(go, stopper),
			go => with(add<BonusItemSpawnItemNext>(go), "m_item_type_to_spawn", ItemBase.ItemType.ITEM_PUZZLE),
			go => with(add<BonusItemSpawnUniqueItemNext>(go), "m_unique_item_prefab", box),
			null,
		};

		GameObject power_parent = GameObject.Find("PowerBonuses");
		SpawnerPaplinko spawner = UnityEngine.Object.FindObjectOfType<SpawnerPaplinko>();
		ItemBase[] special = (ItemBase[])Scenes.get(spawner, "m_special_items");
		ItemBase[] items = new ItemBase[powers.Length];
		for (int i = 0; i < powers.Length; ++i)
		{
			if (powers[i] == null)
			{
				continue;
			}
			BonusItem power = with(powers[i](Scenes.obj("Power" + i, power_parent)), "m_name", names[i]);
			Scenes.add<MeshRenderer>(power.gameObject);
			using (EngineLoop.asset_scope())
			{
				items[i] = item("Bonus" + power.GetType().Name.Substring(9), FIRST_BONUS_IDENTIFIER + i, names[i], powers[i]);
			}
		}
		// The mystery box and the coins-and-balls reward are bucket items only: the bonus manager
		// holds one bonus a type, and the puzzles' reward is its generic reward.
		items[ItemPaplinko.MYSTERY_BOX_ITEM_IDENTIFIER - FIRST_BONUS_IDENTIFIER] = box;
		using (EngineLoop.asset_scope())
		{
			items[19] = item("BonusWithGenericReward", FIRST_BONUS_IDENTIFIER + 19, names[19], go => generic_reward(add<BonusItemWithGenericReward>(go)));
		}
		foreach (int reward in new int[] { 0, 1, 3, 7, 19 })
		{
			Scenes.entry(box.GetComponent<BonusItemRandom>(), "m_possible_bonuses", "m_bonus", items[reward], "m_percent_chance", 20);
		}
		ItemBase[] spawnable = new ItemBase[special.Length + items.Length];
		special.CopyTo(spawnable, 0);
		items.CopyTo(spawnable, special.Length);
		Scenes.set(spawner, "m_special_items", spawnable);

		build_timers();
		build_mystery_popup();
		build_special_pegs(shield);
	}

	/// <summary>
	/// The HUD's stack of power-up countdowns.
	/// </summary>
	private static void build_timers()
	{
		GameUIManagerPaplinko manager = UnityEngine.Object.FindObjectOfType<GameUIManagerPaplinko>();
		TimerItem timer;
		using (EngineLoop.asset_scope())
		{
			timer = add<TimerItem>(Scenes.obj("PowerTimer"));
			Scenes.set(timer, "m_name_text_mesh", Scenes.text("PowerTimerName", timer.gameObject, ""));
			Scenes.set(timer, "m_timer_text_mesh", Scenes.text("PowerTimerTime", timer.gameObject, ""));
		}
		TimerSystem timers = Scenes.add<TimerSystem>(Scenes.obj("TimerSystem", GameObject.Find("MainPanel"), 4f, 10f, 0f));
		Scenes.set(timers, "m_timer_prefab", timer);
		Scenes.set(timers, "m_timer_position", timers.transform);
		Scenes.set(manager, "m_timer_system", timers);
	}

	/// <summary>
	/// The reward popup after a mystery box, with its video doubler.
	/// </summary>
	private static void build_mystery_popup()
	{
		MysteryRewardPopup popup = Scenes.add<MysteryRewardPopup>(Scenes.obj("MysteryRewardPopup", GameObject.Find("PopUpContainer")));
		Scenes.text("MysteryRewardTitle", popup.gameObject, "Mystery box reward! Watch a video to double it?");
		Scenes.set(popup, "m_watch_video_button", Scenes.button("MysteryVideoButton", popup.gameObject, popup, "watch_video_pressed"));
		GameObject success = Scenes.text("MysteryDoubled", popup.gameObject, "Reward doubled!").gameObject;
		Scenes.set(popup, "m_video_success_display", success);
		Scenes.button("MysteryCollectButton", popup.gameObject, popup, "dismiss_pressed");
		popup.gameObject.SetActive(false);
		Scenes.set(UnityEngine.Object.FindObjectOfType<PopUpContainer>(), "m_mystery_reward_popup", popup);
		Scenes.add<IncentiveRewardMysteryBox>(Scenes.obj("IncentiveRewardMysteryBox"));
		if (!UnityEngine.Object.FindObjectOfType<IncentivizedManager>())
		{
			Scenes.add<IncentivizedManager>(Scenes.obj("IncentivizedManager"));
		}
	}

	/// <summary>
	/// One prefab per special peg, unlocked level by level.
	/// </summary>
	private static void build_special_pegs(GameObject shield)
	{
		PeggleManager peggles = UnityEngine.Object.FindObjectOfType<PeggleManager>();
		PeggleSpecialBase[] pegs;
		using (EngineLoop.asset_scope())
		{
			PeggleSpecialTurret turret = peg<PeggleSpecialTurret>("TurretPeg");
			Scenes.set(turret, "m_arrow_sprite", add<PackedSprite>(Scenes.obj("TurretArrow", turret.gameObject)));
			Scenes.set(turret, "m_center_object", turret.gameObject);
			Scenes.button("TurretButton", turret.gameObject, turret, "shoot_ball_tap");
			pegs = new PeggleSpecialBase[]
			{
				with(peg<PeggleSpecialTreasure>("TreasurePeg"), "m_help_item_type", "TREASURE_PEG"),
				with(peg<PeggleSpecialBomb>("BombPeg"), "m_square_hit_radius", 6f, "m_help_item_type", "BOMB_PEG"),
				with(peg<PeggleSpecialShield>("ShieldPeg"), "m_shield_prefab", shield),
				peg<PeggleSpecialSlime>("SlimePeg"),
				with(peg<PeggleSpecialChop>("ChopPeg"), "m_help_item_type", "CHOP_PEG"),
				with(peg<PeggleSpecialGravity>("GravityPeg"), "m_help_item_type", "GRAVITY_PEG"),
				with(peg<PeggleSpecialTimedDisappear>("TimedPeg"), "m_help_item_type", "BONUS_PEG"),
				peg<PeggleSpecialPhantom>("PhantomPeg"),
				peg<PeggleSpecialHitOrTimedDisappear>("HitOrTimedPeg"),
				turret,
				portal(),
			};
		}
		PeggleManager.SpecialPeggleTypes[] types = new PeggleManager.SpecialPeggleTypes[]
		{
			PeggleManager.SpecialPeggleTypes.TREASURE, PeggleManager.SpecialPeggleTypes.BOMB, PeggleManager.SpecialPeggleTypes.SHIELD,
			PeggleManager.SpecialPeggleTypes.SLIME, PeggleManager.SpecialPeggleTypes.CHOP, PeggleManager.SpecialPeggleTypes.GRAVITY,
			PeggleManager.SpecialPeggleTypes.BONUS, PeggleManager.SpecialPeggleTypes.PHANTOM, PeggleManager.SpecialPeggleTypes.SPONGE,
			PeggleManager.SpecialPeggleTypes.TURRET, PeggleManager.SpecialPeggleTypes.PORTAL,
		};
		for (int i = 0; i < pegs.Length; ++i)
		{
			Scenes.set(pegs[i], "m_level_unlocked", 3 + i / 2);
			Scenes.entry(peggles, "m_peggle_prefabs", "peggle_prefab", pegs[i], "peggle_type", types[i]);
		}
	}

	/// <summary>
	/// A ball passes into a portal: its trigger sends the ball on to the other portal.
	/// </summary>
	private static PeggleSpecialBase portal()
	{
		PeggleSpecialPortal portal = peg<PeggleSpecialPortal>("PortalPeg");
		portal.GetComponent<SphereCollider>().isTrigger = true;
		return portal;
	}

	private static ItemBase item(string name, int identifier, string display_name, Func<GameObject, BonusItem> power)
	{
		GameObject go = Scenes.obj(name);
		add<MeshRenderer>(go);
		ItemPaplinko item = add<ItemPaplinko>(go);
		Scenes.set(item, "m_item_type", ItemBase.ItemType.ITEM_BONUS);
		Scenes.set(item, "m_collection_identifier", 0);
		Scenes.set(item, "m_item_identifier", identifier);
		Scenes.set(item, "m_percent_chance", 10);
		Scenes.set(item, "m_limit", 1);
		// A power that runs on after pickup keeps its object (hidden) in play; the others fly off.
		BonusItem bonus = with(power(go), "m_name", display_name);
		Scenes.set(item, "m_metric_identifier", display_name);
		bool lasts = bonus is BonusItemTimedBonus || bonus is BonusItemRandom || bonus is BonusItemScoreLock || bonus is BonusItemMultiplierLock
			|| bonus is BonusItemGreenSlimeReduction || bonus is BonusItemPurpleSlimeReduction || bonus is BonusItemAntiGrav || bonus is BonusItemRapidFire
			|| bonus is BonusItemHomingBall || bonus is BonusItemShield || bonus is BonusItemStopper || bonus is BonusItemWithCooldown;
		Scenes.set(item, "m_destination", lasts ? PopUpDescriptions.DestinationLocations.NONE : PopUpDescriptions.DestinationLocations.CENTER);
		Scenes.set(item, "m_destruction_behavior", !lasts ? ItemBase.DestroyBehavior.DESTROY_ON_COLLECTION
			: bonus is BonusItemRandom ? ItemBase.DestroyBehavior.DO_NOTHING : ItemBase.DestroyBehavior.REMOVE_FROM_SPAWNER);
		return item;
	}

	/// <summary>
	/// A stopper item. The last one built, the bucket item prefab, is also the loader a restart uses
	/// to put saved stoppers back.
	/// </summary>
	private static BonusItem stopper_item(GameObject go, GameObject stopper)
	{
		BonusItemStopper item = with(add<BonusItemStopper>(go), "m_stopper_prefab", stopper);
		Resources.register("StopperLoader", item.gameObject);
		return item;
	}

	private static BonusItem generic_reward(BonusItemWithGenericReward reward)
	{
		Scenes.entry(reward, "m_reward_tiers", "m_currency_amount", 25, "m_consumable_amount", 5);
		return reward;
	}

	private static T peg<T>(string name) where T : PeggleSpecialBase
	{
		GameObject go = Scenes.obj(name);
		// The ball counts peg hits (and the special-peg mission) only on this tag.
		go.tag = "Peggle";
		add<MeshRenderer>(go);
		add<SphereCollider>(go).radius = 0.3f;
		return add<T>(go);
	}

	private static GameObject blank(string name)
	{
		using (EngineLoop.asset_scope())
		{
			GameObject go = Scenes.obj(name);
			add<MeshRenderer>(go);
			return go;
		}
	}

	private static T with<T>(T target, params object[] names_and_values)
	{
		for (int i = 0; i < names_and_values.Length; i += 2)
		{
			Scenes.set(target, (string)names_and_values[i], names_and_values[i + 1]);
		}
		return target;
	}

	private static T add<T>(GameObject go) where T : Component
	{
		return Scenes.add<T>(go);
	}
}
