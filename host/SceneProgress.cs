using System;
using UnityEngine;

/// <summary>
/// The game scene's progress parts: the XP bar and its level rewards, the level-up messages, the
/// missions and their screen, the achievements with their unlock popup, and what the daily bonus's
/// video doubler needs. The achievements panel itself is the additive scene built by build_panel.
/// </summary>
public static class SceneProgress
{
	public static void build()
	{
		GameUIManagerPaplinko manager = UnityEngine.Object.FindObjectOfType<GameUIManagerPaplinko>();
		GameObject main_panel = GameObject.Find("MainPanel");
		GameObject container = GameObject.Find("PopUpContainer");

		build_levels(manager, main_panel);
		build_missions(manager, main_panel, container);
		build_achievements(manager, main_panel);

		// The daily bonus's video doubler: the ad listener and the daily reward it hands on to.
		if (!UnityEngine.Object.FindObjectOfType<IncentivizedManager>())
		{
			Scenes.add<IncentivizedManager>(Scenes.obj("IncentivizedManager"));
		}
		Scenes.add<IncentiveRewardDaily>(Scenes.obj("IncentiveRewardDaily"));
	}

	/// <summary>
	/// Levels reward in turn coins, balls, a higher ball limit and a buck; the bar shows the next
	/// level's reward icon, which flies to its counter on a level-up.
	/// </summary>
	private static void build_levels(GameUIManagerPaplinko manager, GameObject main_panel)
	{
		LevelManager levels = UnityEngine.Object.FindObjectOfType<LevelManager>();
		string[] rewards = { "CURRENCY", "CONSUMABLES", "MAX_CONSUMABLES", "PREMIUM_CURRENCY" };
		int[] amounts = { 10, 5, 1, 1 };
		Array table = (Array)Scenes.get(levels, "m_level_up_info");
		for (int i = 0; i < table.Length; ++i)
		{
			Scenes.set(table.GetValue(i), "level_reward_bonus", rewards[i % 4]);
			Scenes.set(table.GetValue(i), "amount_gained_if_applicable", amounts[i % 4]);
		}
		Scenes.set(levels, "m_level_up_display_hookups", Array.CreateInstance(Scenes.get(levels, "m_level_up_display_hookups").GetType().GetElementType(), 0));
		string[] destinations = { "CURRENCY", "CONSUMABLES", "CONSUMABLES", "NONE" };
		for (int i = 0; i < 4; ++i)
		{
			Scenes.entry(levels, "m_level_up_display_hookups", "level_reward_bonus", rewards[i], "destination", destinations[i], "display_sprite", sprite("LevelReward" + rewards[i]));
		}
		achievements(Scenes.get(levels, "m_level_up_achievements"), "Level 5", 5, "Level 10", 10);

		GameObject hud = Scenes.obj("LevelUpHUD", main_panel, -5f, 13f, 0f);
		LevelUpHUD level_hud = Scenes.add<LevelUpHUD>(hud);
		Scenes.set(level_hud, "m_progress_bar", Scenes.add<UIProgressBar>(Scenes.obj("XPBar", hud)));
		Scenes.set(level_hud, "m_level_text_mesh", Scenes.text("LevelText", hud, "1"));
		Scenes.set(level_hud, "m_xp_text_mesh", Scenes.text("XPText", hud, ""));
		Scenes.set(level_hud, "m_bonus_icon", Scenes.obj("LevelBonusIcon", hud));
		Scenes.set(level_hud, "m_bonus_amount_text", Scenes.text("LevelBonusText", hud, ""));
		Scenes.set(manager, "m_level_up_hud", level_hud);

		MessageManager messages = Scenes.add<MessageManager>(Scenes.obj("MessageManager", main_panel));
		Scenes.set(messages, "m_message_prefabs", new MessageItem[] {
			message("MSG_EXTRA_CURRENCY", "Level up! Extra coins!"),
			message("MSG_EXTRA_CONSUMABLES", "Level up! Extra balls!"),
			message("MSG_MAX_CONSUMABLE_INCREASE", "Level up! More balls held!"),
			message("MSG_PREMIUM_CURRENCY_GAINED", "Level up! A Paplinko Buck!") });
	}

	/// <summary>
	/// Missions start at level 2. The loop mixes regular missions with the five gimmick missions;
	/// two mission points make a buck, and a skip is offered after two missions. The score mission
	/// counts the total score; a total past the target skips it. Measured from a fresh start with a
	/// drop every 4 to 6 s and the free-ball videos taken, the first one comes up at a total of
	/// 350,000 to 700,000 in most runs (over 1,000,000 in some), and the total climbs 150,000 to
	/// 400,000 in the next 15 minutes between slimes' halvings: so it asks for 700,000, and each
	/// later one for 350,000 more.
	/// </summary>
	private static void build_missions(GameUIManagerPaplinko manager, GameObject main_panel, GameObject container)
	{
		MissionSystemPaplinko missions = UnityEngine.Object.FindObjectOfType<MissionSystemPaplinko>();
		Scenes.set(missions, "m_level_missions_start", 2);
		Scenes.set(missions, "m_missions_before_skip", 2);
		Scenes.set(missions, "m_mission_points_per_paplinko_bucks", 2);
		Scenes.set(missions, "m_mission_loop", new MissionSystemBase.MissionTypes[] {
			MissionSystemBase.MissionTypes.Gimmick, MissionSystemBase.MissionTypes.Coin, MissionSystemBase.MissionTypes.Gimmick,
			MissionSystemBase.MissionTypes.Peg, MissionSystemBase.MissionTypes.Gimmick, MissionSystemBase.MissionTypes.Score,
			MissionSystemBase.MissionTypes.Gimmick, MissionSystemBase.MissionTypes.Gimmick });
		Scenes.entry(missions, "m_mission_descriptions", "mission_type", "Coin", "mission_description", "Collect \\total coin(s)", "start_completion_amount", 20f, "increment_completion_amount", 10f, "maximum_completion_amount", 100f, "reset_completion_amount", 50f);
		Scenes.entry(missions, "m_mission_descriptions", "mission_type", "Peg", "mission_description", "Hit \\total peg(s)", "start_completion_amount", 10f, "increment_completion_amount", 5f, "maximum_completion_amount", 50f, "reset_completion_amount", 25f);
		Scenes.entry(missions, "m_mission_descriptions", "mission_type", "Score", "mission_description", "Score \\total points", "start_completion_amount", 700000f, "increment_completion_amount", 350000f, "maximum_completion_amount", 7000000f, "reset_completion_amount", 3500000f);
		achievements(Scenes.get(missions, "m_mission_achievements"), "Mission Starter", 1, "Mission Pro", 10);

		// The side walls are what a ball bounces off for the wall mission.
		GameObject.Find("WallLeft").tag = "Wall";
		GameObject.Find("WallRight").tag = "Wall";
		GameObject gimmicks = Scenes.obj("GimmickMissions", missions.gameObject);
		MissionGimmickBase drop = gimmick<MissionDropBalls>(gimmicks, 0, "Drop \\total balls", 3);
		MissionGimmickBase bounce = gimmick<MissionBallBounce>(gimmicks, 1, "Bounce balls off each other \\total times", 2);
		MissionGimmickBase wall = gimmick<MissionHitWall>(gimmicks, 2, "Hit the walls \\total times", 3);
		MissionDestroySpecificPeg peg = gimmick<MissionDestroySpecificPeg>(gimmicks, 3, "Break the gold peg", 1);
		Scenes.set(peg, "m_mission_peg_prefab", mission_peg());
		MissionGimmickBase special = gimmick<MissionSpecialPegWithOneBall>(gimmicks, 4, "Hit \\total special peg with one ball", 1);
		Scenes.set(Scenes.get(missions, "m_gimmick_missions"), "m_gimmick_mission_list", new MissionGimmickBase[] { drop, bounce, wall, peg, special });

		MissionScreen screen = Scenes.add<MissionScreen>(Scenes.obj("MissionScreen", container));
		Scenes.text("MissionTitle", screen.gameObject, "Mission");
		Scenes.set(screen, "m_mission_text", Scenes.text("MissionText", screen.gameObject, ""));
		Scenes.set(screen, "m_progress_text", Scenes.text("MissionProgressText", screen.gameObject, ""));
		Scenes.set(screen, "m_mission_points_text", Scenes.text("MissionPointsText", screen.gameObject, ""));
		Scenes.set(screen, "m_skip_button", Scenes.button("MissionSkipButton", screen.gameObject, screen, "skip_mission_pressed"));
		Scenes.button("MissionCloseButton", screen.gameObject, screen, "close_mission_screen");
		Scenes.set(manager, "m_mission_screen", screen);
		Scenes.set(container.GetComponent<PopUpContainer>(), "m_mission_screen", screen);
		Scenes.button("MissionButton", main_panel, screen, "open_mission_screen");
	}

	/// <summary>
	/// The achievements, one page of each kind, with a list entry per kind and the unlock popup
	/// whose button opens the panel.
	/// </summary>
	private static void build_achievements(GameUIManagerPaplinko manager, GameObject main_panel)
	{
		AchievementSystem system = UnityEngine.Object.FindObjectOfType<AchievementSystem>();
		achievement(system, "LEVEL", "Level 5", "Reach level 5", 0);
		achievement(system, "LEVEL", "Level 10", "Reach level 10", 0);
		achievement(system, "MISSION", "Mission Starter", "Complete a mission", 1);
		achievement(system, "MISSION", "Mission Pro", "Complete 10 missions", 1);
		using (EngineLoop.asset_scope())
		{
			Scenes.set(system, "m_page_prefab", Scenes.add<UIListItemContainer>(Scenes.obj("AchievementPage")));
			foreach (string type in new string[] { "LEVEL", "MISSION" })
			{
				AchievementUIComponent item = Scenes.add<AchievementUIComponent>(Scenes.obj("Achievement" + type));
				Scenes.set(item, "m_title_text_mesh", Scenes.text("AchievementTitle", item.gameObject, ""));
				Scenes.set(item, "m_description_text_mesh", Scenes.text("AchievementDescription", item.gameObject, ""));
				Scenes.set(item, "m_value_text_mesh", Scenes.text("AchievementPoints", item.gameObject, ""));
				Scenes.set(item, "m_percent_text_mesh", Scenes.text("AchievementPercent", item.gameObject, ""));
				Scenes.entry(system, "m_achievement_ui_prefab_hookups", "achievement_ui_prefab", item, "achievement_type", type);
			}
			GameObject popup = Scenes.event_popup(manager, "Achievement_Unlock", "AchievementUnlockPopUp", "AchievementUnlocked", "Achievement unlocked!");
			Scenes.text("Title", popup, "");
			Scenes.button("Button", popup, null, null);
		}
		PopUpManager pop_ups = UnityEngine.Object.FindObjectOfType<PopUpManager>();
		GameObject center = pop_ups.transform.Find("Center").gameObject;
		// Event popups fly to the centre and stay a while there.
		foreach (string location in new string[] { "CENTER_EVENT", "CENTER_EVENT_LONG_WAIT" })
		{
			Scenes.destination(pop_ups, location, center);
			motion(pop_ups, "GOTO_DESTINATION", location, 0.3f, location == "CENTER_EVENT" ? 4f : 8f);
		}
		// The other popups fly to their destination: numbers shrink into the score and multiplier
		// (the NO_SHRINK ones keep their size), rewards wait a moment in the centre.
		string[] flights = { "CONSUMABLES", "CURRENCY", "SCORE", "MULTIPLIER", "MENU_BUTTON", "CENTER", "SCORE_NO_SHRINK", "MULTIPLIER_NO_SHRINK", "CENTER_LONG_WAIT", "CENTER_BACK", "CENTER_SHORT_WAIT" };
		float[] waits = { 0f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 2f, 1f, 0.5f };
		for (int i = 0; i < flights.Length; ++i)
		{
			Scenes.set(motion(pop_ups, "GOTO_DESTINATION", flights[i], 0.5f, waits[i]), "m_end_scale_of_motion", flights[i] == "SCORE" || flights[i] == "MULTIPLIER" ? 0.5f : 1f);
		}
		// Floating numbers hop off a peg (a coin straight up), then stay a moment.
		string[] hops = { "BOUNCE_TOP_LEFT", "BOUNCE_TOP_RIGHT", "BOUNCE_BOTTOM_LEFT", "BOUNCE_BOTTOM_RIGHT", "CURRENCY_COLLECTED" };
		Vector3[] displacements = { new Vector3(-1f, 1.5f, 0f), new Vector3(1f, 1.5f, 0f), new Vector3(-1f, -1.5f, 0f), new Vector3(1f, -1.5f, 0f), new Vector3(0f, 1.5f, 0f) };
		for (int i = 0; i < hops.Length; ++i)
		{
			object curve = motion(pop_ups, hops[i], "NONE", 0.6f, 0.6f);
			Scenes.set(curve, "m_fixed_displacement", true);
			Scenes.set(curve, "m_displacement", displacements[i]);
			Scenes.set(curve, "m_quad_cubic_curve_value", 0.5f);
		}
	}

	/// <summary>
	/// The additive Achievement_Panel scene: the panel, its title (the points) and the scroll list
	/// the achievement pages go in; the back button returns to the last panel.
	/// </summary>
	public static void build_panel()
	{
		AchievementPanelMain main = Scenes.add<AchievementPanelMain>(Scenes.obj("AchievementPanelMain"));
		GameObject panel = Scenes.obj("AchievementPanel", main.gameObject);
		Scenes.add<UIPanel>(panel);
		Scenes.text("AchievementsHeading", panel, "Achievements");
		Scenes.set(main, "m_achievements_title", Scenes.text("AchievementPointsText", panel, "0"));
		GameObject list = Scenes.obj("AchievementList", panel);
		Scenes.set(main, "m_achievements_scroll_list", Scenes.add<UIScrollList>(list));
		Scenes.add<ScrollListArrows>(list);
		Scenes.set(main, "m_achievements_panel", panel);
		Scenes.button("AchievementBackButton", panel, UnityEngine.Object.FindObjectOfType<GameUIManagerPaplinko>(), "MoveBack");
	}

	// ---- small builders

	private static object motion(PopUpManager pop_ups, string type, string destination, float time, float wait)
	{
		object curve = Scenes.get(Scenes.entry(pop_ups, "m_pop_up_motion_descriptions", "motion_type", type, "destination_if_applicable", destination), "curve_motion");
		Scenes.set(curve, "m_time_for_motion", time);
		Scenes.set(curve, "m_motion_type", "QUADRATIC");
		Scenes.set(curve, "m_end_scale_of_motion", 1f);
		Scenes.set(curve, "m_wait_after_completion", wait);
		return curve;
	}

	private static void achievements(object description, string first, int first_amount, string second, int second_amount)
	{
		Scenes.entry(description, "achievements", "title_string", first, "amount", first_amount);
		Scenes.entry(description, "achievements", "title_string", second, "amount", second_amount);
	}

	private static void achievement(AchievementSystem system, string type, string title, string goal, int page)
	{
		Scenes.entry(system, "m_achievement_descriptions", "achievement_type", type, "title_string", title, "pre_unlock_description", goal, "post_unlock_description", "Done: " + goal, "page_number", page);
	}

	private static T gimmick<T>(GameObject parent, int id, string description, int amount) where T : MissionGimmickBase
	{
		T mission = Scenes.add<T>(Scenes.obj(typeof(T).Name, parent));
		Scenes.set(mission, "m_gimmick_mission_id", id);
		Scenes.set(mission, "m_mission_description", description);
		Scenes.set(mission, "m_completion_amount", amount);
		return mission;
	}

	private static PeggleBase mission_peg()
	{
		using (EngineLoop.asset_scope())
		{
			GameObject go = Scenes.obj("GoldPeg");
			go.tag = "Peggle";
			Scenes.add<MeshRenderer>(go);
			Scenes.add<SphereCollider>(go).radius = 0.3f;
			PeggleBase peg = Scenes.add<PeggleBase>(go);
			Scenes.set(peg, "m_hits_to_disappear", 2);
			return peg;
		}
	}

	private static MessageItem message(string type, string words)
	{
		using (EngineLoop.asset_scope())
		{
			MessageItem item = Scenes.add<MessageItem>(Scenes.obj("Message" + type.Substring(4)));
			Scenes.set(item, "m_message_type", type);
			Scenes.text("MessageText", item.gameObject, words);
			return item;
		}
	}

	private static PackedSprite sprite(string name)
	{
		using (EngineLoop.asset_scope())
		{
			GameObject go = Scenes.obj(name);
			Scenes.add<MeshRenderer>(go);
			return Scenes.add<PackedSprite>(go);
		}
	}
}
