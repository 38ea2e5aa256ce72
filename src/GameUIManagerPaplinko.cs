/*
 * Coordinates the Paplinko game's UI on top of GameUIManager. init wires the sub-screens and
 * subscribes to game, player and ball-drop events. It also registers panel-change delegates that
 * close popups and show or hide the ad banner, and builds a row of spawn-dot sprites that update
 * then lights according to the available-spawn count. The Android back button is resolved through
 * a fixed priority of popups, menu, exit prompt and main panel. The shop is loaded as an additive
 * scene on demand, and bring-in or IAP-tab requests made during the load are held in flags until
 * the scene-loaded callback finishes wiring the shop screen.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;
public class GameUIManagerPaplinko : GameUIManager
{
	[SerializeField]
	private PuzzleUIManager m_puzzle_ui_manager = null;
	[SerializeField]
	private PuzzleMenuScreen m_puzzle_menu_screen = null;
	[SerializeField]
	private RespawnPopupScreen m_respawn_screen = null;
	[SerializeField]
	private WelcomeScreen m_welcome_screen = null;
	[SerializeField]
	private DailyBonusManager m_daily_bonus_manager = null;
	[SerializeField]
	private StarManager m_star_manager = null;	
	[SerializeField]
	private EffectsScreen m_effects_screen = null;	
	[SerializeField]
	private ExitPopup m_exit_popup = null;
	[SerializeField]
	private RateUsPopup m_rate_us_popup = null;
	[SerializeField]
	private MissionScreen m_mission_screen = null;
	[SerializeField]
	private Transform m_spawn_dots_parent = null;
	[SerializeField]
	private float m_spawn_dots_spread = 0f;
	[SerializeField]
	private GameObject m_spawn_dot = null;
	[SerializeField]
	private GameObject m_spawn_dot_background = null;
	[SerializeField]
	private GameObject m_ball_icon_spawn = null;
	[SerializeField]
	private PackedSprite m_high_score_background = null;
	[SerializeField]
	private float m_more_games_timeout = 10f;
	[SerializeField]
	private GameObject m_free_balls_button_alert = null;
	[SerializeField]
	private UIButton m_shop_button = null;
	[SerializeField]
	private PopUpManager.EventPopUp[] m_event_pop_ups = null;
	[SerializeField]
	private StartupTutorialPopUp m_start_up_tutorial_prefab;

	[SerializeField]
	private PanelChange[] m_panels_to_show_ads = null;
	[SerializeField]
	private PanelChange[] m_panels_to_hide_ads = null;
	[SerializeField]
	private MPTKAspectRatio[] m_main_panel_ad_aspect_ratios = null;
	[SerializeField]
	private AudioSource m_back_button_sound = null;

	/// <summary>
	/// Starts at -1 so the first update after a spawn-count delegate is registered redraws the
	/// dots, unless that delegate itself reports -1; init resets it for the same reason.
	/// </summary>
	private int m_last_available_spawns = -1;
	/// <summary>
	/// Set by register_get_current_available_spawns_delegate; update skips the dot refresh entirely
	/// while this is null.
	/// </summary>
	private GameBase.GetIntDelegate m_get_current_available_spawns;
	/// <summary>
	/// One foreground sprite per spawnable consumable slot, built by init_spawn_dots; slot i is lit
	/// when i is below the available count.
	/// </summary>
	private PackedSprite[] m_available_spawn_dots;
	/// <summary>
	/// Seconds that quit_availability_countdown runs down before the exit popup is allowed to quit;
	/// never reset, so a second countdown ends at once.
	/// </summary>
	private float m_quit_availability_timer = 2f;
	/// <summary>
	/// The icon created by switch_ball_icons, destroyed when the next one replaces it.
	/// </summary>
	private GameObject m_current_ball_icon = null;
	private float m_more_games_timer = 0f;
	/// <summary>
	/// Created in init only when the game reports zero runs and a tutorial prefab is assigned.
	/// </summary>
	private StartupTutorialPopUp m_tutorial_pop_up;
	private bool m_offer_button_enabled = true;
	/// <summary>
	/// Kept so the shop screen can be initialised after its scene finishes loading.
	/// </summary>
	private LevelManager m_level_manager;
	/// <summary>
	/// Kept so the effects screen from the shop scene can be initialised after loading.
	/// </summary>
	private BonusManagerPaplinko m_bonus_manager;
	/// <summary>
	/// Raised by invoke_panel_scene_loaded; new_panel_scene_loaded is subscribed here while the
	/// shop scene is loading.
	/// </summary>
	public Action<string> panel_scene_loaded;
	/// <summary>
	/// Shop load state: 0 not requested, 1 load started, 2 shop screen found and initialised.
	/// </summary>
	private int m_shop_panel_loaded = 0;
	/// <summary>
	/// Deferred request to bring the shop in once loading completes; consumed and cleared in
	/// new_panel_scene_loaded.
	/// </summary>
	private bool m_bring_in_shop = false;
	/// <summary>
	/// Deferred request to open the shop's IAP tab once loading completes; cleared after use.
	/// </summary>
	private bool m_switch_to_shop_iap = false;
	/// <summary>
	/// Latched free-balls highlight state; refresh_free_grabs_alert only changes it at the two
	/// thresholds.
	/// </summary>
	private bool m_free_balls_alert_flag = false;

	public static GameUIManagerPaplinko get_instance_paplinko()
	{
		// The as-cast yields null when there is no base instance or it is a different
		// GameUIManager subclass.
		return get_instance() as GameUIManagerPaplinko;
	}

	public void init( GamePaplinko game
					, Player player
					, LevelManager level_manager
					, PuzzleManager puzzle_manager
					, SpawnerPaplinko spawner
					, BonusManagerPaplinko bonus_manager )
	{
		// Base initialisation runs first so inherited references used below, such as m_pop_up_menu
		// and m_prizes_screen, are set up.
		base.init( game, player, level_manager );
		m_level_manager=level_manager;

		if( m_pop_up_menu )
		{
			m_pop_up_menu.init( game
								, this
								, m_prizes_screen
								, m_puzzle_ui_manager);
		}

		// Hides the high-score glow up front; the check below turns it back on only when the
		// current score already equals a positive high score.
		reset_high_score_animation(BonusItemMiss.MissType.RESET_SCORE, false, 0f, 1f);

		if(game != null)
		{
			game.on_miss_collected_event += reset_high_score_animation;
			game.on_new_high_score_event += play_high_score_animation;
			game.on_multiplier_changed_event += pulsate_multiplier_text;
		
			// For example, high score 500 and current 500 play the glow; a high score of 0 keeps
			// it hidden even when the current score is also 0.
			if( game.get_high_score() > 0f &&
				game.get_high_score() == game.get_current_score() &&
				m_high_score_background )
			{
				UnityHelper.set_renderer_recursively(m_high_score_background.transform, true);
				m_high_score_background.PlayAnim(0);
			}

			// On a game with zero recorded runs the banner is hidden and the tutorial spawned; the
			// run counter is incremented only on the else branch.
			if(game.get_number_of_runs() == 0 && m_start_up_tutorial_prefab)
			{
				AdSystem.hide_banner();

				m_tutorial_pop_up = Instantiate(m_start_up_tutorial_prefab) as StartupTutorialPopUp;
				m_tutorial_pop_up.init(this, game);
			}
			else
			{
				game.increment_number_of_runs();
			}
		}

		if( m_puzzle_ui_manager )
		{
			m_puzzle_ui_manager.init( this, puzzle_manager, m_help_tip_manager, m_shop_screen );
		}
		if( m_puzzle_menu_screen )
		{
			m_puzzle_menu_screen.init( puzzle_manager, m_puzzle_ui_manager );
		}
		if( m_respawn_screen )
		{
			m_respawn_screen.init(spawner, game, player);
		}
		if( m_welcome_screen && m_star_manager)
		{
			// The welcome screen is initialised only on non-first runs, while the star manager is
			// initialised whenever both references exist.
			if(!game.is_first_run())
			{
				m_welcome_screen.init( player, m_star_manager );
			}

			m_star_manager.init(game, spawner, m_level_up_hud);
		}

		m_bonus_manager = bonus_manager;

		if(m_mission_screen)
		{
			m_mission_screen.init();
		}

		if( m_exit_popup )
		{
			// The exit popup cannot quit until this countdown has used up
			// m_quit_availability_timer.
			StartCoroutine(quit_availability_countdown());
		}

		// Returning to the main panel closes shop popups; switching to any of the panels below
		// closes the misc popups and pauses the game via close_misc_pop_ups.
		register_panel_change_delegate( close_shop_pop_ups, PanelChange.PANEL_MAIN );
		register_panel_change_delegate( close_misc_pop_ups, PanelChange.PANEL_SHOP );
		register_panel_change_delegate( close_misc_pop_ups, PanelChange.PANEL_PRIZE );
		register_panel_change_delegate( close_misc_pop_ups, PanelChange.PANEL_PUZZLE );
		register_panel_change_delegate( close_misc_pop_ups, PanelChange.PANEL_PUZZLE_MENU );
		register_panel_change_delegate( close_misc_pop_ups, PanelChange.PANEL_HELP);
		register_panel_change_delegate( close_misc_pop_ups, PanelChange.PANEL_OPTIONS);
		register_panel_change_delegate( close_misc_pop_ups, PanelChange.PANEL_ACHIEVEMENTS);
		// Banner show/hide delegates are registered after the popup-closing ones.
		init_panel_ad_visibility();

		
		player.register_level_gain_handler( check_for_display_rate_us_dialog );

		// Removing before adding keeps a repeated init from subscribing twice to this static
		// event; OnDestroy removes it so the static event stops calling into this instance.
		FreeConsumablesButton.on_free_consumables_pressed_event -= on_free_consumables_pressed_listener;
		FreeConsumablesButton.on_free_consumables_pressed_event += on_free_consumables_pressed_listener;
		player.on_balls_gained_event += on_balls_gained_listener;

		PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();
		if(paplinko_manager != null)
		{
			paplinko_manager.on_ball_dropped_event += on_ball_dropped_listener;
		}

		// Forces the next update to redraw the dots for the new dot array.
		m_last_available_spawns = -1;
		init_spawn_dots();

		// An A/B flag reroutes the shop button so it opens the IAP tab through
		// switch_to_iap_panel.
		if(ABVariables.DEFAULT_TO_IAP_SHOP_SCREEN.Value)
		{
			m_shop_button.methodToInvoke = "switch_to_iap_panel";
		}

		// Sets the free-balls alert from the current ball count right away instead of waiting for
		// a ball event.
		refresh_free_grabs_alert();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		FreeConsumablesButton.on_free_consumables_pressed_event -= on_free_consumables_pressed_listener;
	}

	public override void init_panel_descriptions()
	{
		// Sized for 11 entries indexed by PanelChange value; every value used below must be under
		// 11 or the assignment throws IndexOutOfRangeException.
		m_panel_description_array = new string[11];
		m_panel_description_array[(int)PanelChange.PANEL_MAIN] = "Main";
		m_panel_description_array[(int)PanelChange.PANEL_PRIZE] = "Prize";
		m_panel_description_array[(int)PanelChange.PANEL_PUZZLE] = "Puzzle";
		m_panel_description_array[(int)PanelChange.PANEL_PUZZLE_MENU] = "PuzzleMenu";
		m_panel_description_array[(int)PanelChange.PANEL_SHOP] = "Shop";
		m_panel_description_array[(int)PanelChange.PANEL_HELP] = "Help";
		m_panel_description_array[(int)PanelChange.PANEL_ACHIEVEMENTS] = "Achievement";
		m_panel_description_array[(int)PanelChange.PANEL_QUIT_TO_MAIN] = "Quit";
		m_panel_description_array[(int)PanelChange.PANEL_SUB_MISSION_MENU] = "Mission";
		m_panel_description_array[(int)PanelChange.PANEL_OPTIONS] = "Options";
		m_panel_description_array[(int)PanelChange.PANEL_SUB_MENU] = "PopOut";
	}

	/// <summary>
	/// The main panel gets the banner only when the current aspect ratio is in
	/// m_main_panel_ad_aspect_ratios, otherwise it hides it; the two serialized lists then add show
	/// or hide delegates for further panels.
	/// </summary>
	public void init_panel_ad_visibility()
	{
		bool add_banner = false;
		foreach(MPTKAspectRatio ratio in m_main_panel_ad_aspect_ratios)
		{
			if(AspectRatios.GetAspectRatio() == ratio)
			{
				add_banner = true;
				break;
			}
		}

		if(add_banner)
		{
			register_panel_change_delegate( show_ad_banner, PanelChange.PANEL_MAIN );
		}
		else
		{
			register_panel_change_delegate( hide_ad_banner, PanelChange.PANEL_MAIN );
		}

		foreach(PanelChange panel in m_panels_to_show_ads)
		{
			register_panel_change_delegate(show_ad_banner, panel);
		}

		foreach(PanelChange panel in m_panels_to_hide_ads)
		{
			register_panel_change_delegate(hide_ad_banner, panel);
		}
	}

	/// <summary>
	/// Falls back to 4 slots when no game instance exists. Each dot and background is placed at i
	/// times the spread plus the prefab's own local x, then the parent is shifted left by half the
	/// row width. For example, spread 0.5 and 4 slots give offsets 0, 0.5, 1.0, 1.5, and the parent
	/// moves 0.75 left so the row spans -0.75 to 0.75 around its old position.
	/// </summary>
	private void init_spawn_dots()
	{
		int max_consumable = 4;
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		if(game != null)
		{
			max_consumable = game.get_max_spawnable_consumables();
		}

		m_available_spawn_dots = new PackedSprite[max_consumable];
		for(int i = 0; i < max_consumable; i++)
		{
			GameObject spawn_dot = Instantiate(m_spawn_dot) as GameObject;
			GameObject spawn_dot_background = Instantiate(m_spawn_dot_background) as GameObject;
			// The y and z come from the fresh, unparented instance, whose world position equals
			// its prefab position, and are reused as local coordinates under the parent.
			Vector3 pos = spawn_dot.transform.position;
			pos.x = (i*m_spawn_dots_spread) + spawn_dot.transform.localPosition.x;
			spawn_dot.transform.parent = m_spawn_dots_parent.transform;
			spawn_dot.transform.localPosition = pos;
			pos = spawn_dot_background.transform.position;
			pos.x = (i*m_spawn_dots_spread) + spawn_dot_background.transform.localPosition.x;
			spawn_dot_background.transform.parent = m_spawn_dots_parent.transform;
			spawn_dot_background.transform.localPosition = pos;
			// Only the foreground dot's PackedSprite is kept; the backgrounds stay visible at all
			// times.
			m_available_spawn_dots[i] = spawn_dot.GetComponent(typeof(PackedSprite)) as PackedSprite;
		}

		Vector3 middle_pos = m_spawn_dots_parent.transform.localPosition;
		middle_pos.x = middle_pos.x - (m_spawn_dots_spread/2f*(max_consumable-1)); 
		m_spawn_dots_parent.transform.localPosition = middle_pos;
	}

	public override void update( GameBase game, Player player, LevelManager lvl_mgr )
	{
		base.update( game, player, lvl_mgr );

		if( m_puzzle_ui_manager )
		{
			m_puzzle_ui_manager.update();
		}
		if( m_respawn_screen )
		{
			m_respawn_screen.update();
		}
		if( m_star_manager )
		{
			m_star_manager.update();
		}

		// Redraws only when the reported count differs from the last one. With 4 dots and a count
		// of 2, dots 0 and 1 are enabled and 2 and 3 disabled; a count above the dot count lights
		// all of them, and a count of 0 or less lights none.
		if(m_get_current_available_spawns != null && m_last_available_spawns != m_get_current_available_spawns())
		{
			m_last_available_spawns = m_get_current_available_spawns();
			int i = 0;
			for(; i < m_get_current_available_spawns() && i < m_available_spawn_dots.Length; i++)
			{
				if(m_available_spawn_dots[i])
				{
					m_available_spawn_dots[i].GetComponent<Renderer>().enabled = true;
				}
			}

			for(; i < m_available_spawn_dots.Length; i++)
			{
				if(m_available_spawn_dots[i])
				{
					m_available_spawn_dots[i].GetComponent<Renderer>().enabled = false;
				}
			}
		}
	}
	/// <summary>
	/// True only when the main panel is current and none of the listed popups is showing. The exit,
	/// mission, welcome and daily checks dereference their serialized references directly, so those
	/// fields must be assigned.
	/// </summary>
	public bool is_main_panel_current_and_popups_closed()
	{
		bool is_blocked = false;
		if(CurrentPanel != m_main_panel)
		{
			is_blocked = true;
		}
		else if(is_exit_popup_displaying())
		{
			is_blocked = true;
		}
		else if(is_mission_screen_displaying())
		{
			is_blocked = true;
		}
		else if(is_welcome_popup_displaying())
		{
			is_blocked = true;
		}
		else if(is_daily_popup_displaying())
		{
			is_blocked = true;
		}
		else if(is_tutorial_popup_displaying())
		{
			is_blocked = true;
		}
		else if (PopUpContainer.get_instance().GenericPopup.IsShowing)
		{
			is_blocked = true;
		}
		return !is_blocked;
	}

	public override void pause_hide_game_ui_logic(bool pause)
	{ 
		if( m_pop_up_manager )
		{
			m_pop_up_manager.pause_hide_pop_ups(pause);
		}
	}

	public override void pause_game_ui_logic(bool pause)
	{
		if(m_star_manager)
		{
			// Show stars on top on pause, on bottom on unpause
			m_star_manager.set_layer_to( pause ? 9 : 8);
		}
	}

	/// <summary>
	/// The menu key opens the pop-out menu only when nothing blocks the main panel.
	/// </summary>
	public override void android_menu_logic()
	{
		if(is_main_panel_current_and_popups_closed())
		{
			m_pop_up_menu.toggle_menu(true);
		}
	}

	/// <summary>
	/// Back is handled in priority order: exit popup, startup tutorial, puzzle popups, welcome
	/// screen or other popups, pop-out menu, then exit prompt or return to the main panel. Each
	/// step that handles the press returns or ends the chain.
	/// </summary>
	public override void android_back_logic()
	{ 
		bool exit_popup_displaying = is_exit_popup_displaying();
		if( exit_popup_displaying )
		{
			m_exit_popup.dismiss_popup();
			return;
		}
		// Back does nothing else while a tutorial instance is alive, even when close_tutorial
		// reports that nothing was closed.
		if( close_startup_tutorial() || m_tutorial_pop_up )
		{
			return;
		}
		// With no puzzle popup closed, the press is consumed only when the selected puzzle is
		// complete; otherwise it falls through to the general handling below.
		if(curPanel.name.Contains("Puzzle"))
		{
			if(!close_open_puzzle_pop_ups(true))
			{
				//reward_screen is active.
				if(m_puzzle_ui_manager != null && m_puzzle_ui_manager.check_selected_puzzle_complete())
				{
					m_back_button_sound.Play();
					return;
				}
			}
			else
			{
				m_back_button_sound.Play();
				return;
			}
		}
		// The || short-circuits, so closing the welcome screen leaves the other popups untouched
		// on this press.
		if(close_open_welcome_screen() == true || close_pop_ups(true) == true)
		{
			m_back_button_sound.Play();
		}
		else if(is_main_panel_current_and_active())
		{
			// On the main panel, back first closes an open pop-out menu and only otherwise shows
			// the exit prompt, without the back sound.
			if(!dismiss_pop_up_menu())
			{
				m_exit_popup.show_popup();
			}
		}
		else
		{
			m_back_button_sound.Play();
			BringIn("MainPanel");
		}
	}

	/// <summary>
	/// Runs all four groups on every call. close_top_only limits each group on its own, not across
	/// them, so one call can close a shop popup and a misc popup together; the shop group ignores
	/// the flag.
	/// </summary>
	public bool close_pop_ups(bool close_top_only)
	{
		bool popup_closed = false;
		if(close_open_shop_pop_ups())
		{
			popup_closed = true;
		}
		if(close_open_prize_pop_ups(close_top_only))
		{
			popup_closed = true;
		}
		if(close_open_puzzle_pop_ups(close_top_only))
		{
			popup_closed = true;
		}
		if(close_open_misc_pop_ups(close_top_only))
		{
			popup_closed = true;
		}
		return popup_closed;
	}

	public bool is_daily_popup_displaying()
	{
		return m_daily_bonus_manager.gameObject.activeInHierarchy;
	}

	public bool is_exit_popup_displaying()
	{
		return m_exit_popup.gameObject.activeInHierarchy;
	}

	public bool is_mission_screen_displaying()
	{
		return m_mission_screen.gameObject.activeInHierarchy;
	}

	public bool is_welcome_popup_displaying()
	{
		return m_welcome_screen.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Unlike the checks above, this tolerates a missing or destroyed tutorial instance.
	/// </summary>
	public bool is_tutorial_popup_displaying()
	{
		if(m_tutorial_pop_up != null && m_tutorial_pop_up.gameObject.activeInHierarchy)
			return true;
		return false;
	}

	public void close_exit_popup()
	{
		if( m_exit_popup )
		{
			m_exit_popup.dismiss_popup();
		}
	}

	/// <summary>
	/// Gives close_open_shop_pop_ups a void, parameterless form so it can be registered as a
	/// panel-change delegate.
	/// </summary>
	private void close_shop_pop_ups()
	{
		close_open_shop_pop_ups();
	}

	private bool close_open_shop_pop_ups()
	{
		if( m_shop_screen )
		{
			return m_shop_screen.close_open_pop_ups();
		}
		return false;
	}

	private bool close_startup_tutorial()
	{
		if (m_tutorial_pop_up)
		{
			return m_tutorial_pop_up.close_tutorial();
		}
		return false;
	}

	private bool close_open_prize_pop_ups(bool close_top_only)
	{
		if( m_prizes_screen )
		{
			return m_prizes_screen.close_open_pop_ups(close_top_only);
		}
		return false;
	}

	/// <summary>
	/// close_top_only is not passed on; the puzzle UI manager decides how many popups it closes.
	/// </summary>
	private bool close_open_puzzle_pop_ups(bool close_top_only)
	{
		if(m_puzzle_ui_manager != null)
		{
			return m_puzzle_ui_manager.close_open_pop_ups();
		}
		return false;
	}

	private bool close_open_welcome_screen()
	{
		bool popup_closed = false;
		if( m_welcome_screen.gameObject.activeInHierarchy )
		{
			m_welcome_screen.dismiss_welcome_screen();
			popup_closed = true;
		}
		return popup_closed;
	}

	/// <summary>
	/// Used as a panel-change delegate: closes every misc popup, then pauses the game when a game
	/// instance exists.
	/// </summary>
	private void close_misc_pop_ups()
	{
		close_open_misc_pop_ups(false);

		if(GameBase.get_instance())
		{
			GameBase.get_instance().pause_game();
		}
	}

	/// <summary>
	/// Checks popups in a fixed order. With close_top_only the first one found is closed and the
	/// method returns true at once; without it, all open ones are closed.
	/// </summary>
	private bool close_open_misc_pop_ups(bool close_top_only)
	{
		bool popup_closed = false;

		if(m_no_internet_connection_popup_instance != null && m_no_internet_connection_popup_instance.gameObject.activeInHierarchy)
		{
			hide_no_internet_connection_message();
			popup_closed = true;
			if(close_top_only)
			{
				return true;
			}
		}

		if (PopUpContainer.get_instance ().GenericPopup.IsShowing) 
		{
			PopUpContainer.get_instance ().GenericPopup.dismiss ();
			popup_closed = true;
			if (close_top_only) 
			{
				return true;
			}
		}

		if( m_options_screen.gameObject.activeInHierarchy)
		{
			m_options_screen.close_options_menu();
			popup_closed = true;
			if(close_top_only)
			{
				return true;
			}
		}

		if(m_daily_bonus_manager.gameObject.activeInHierarchy)
		{
			m_daily_bonus_manager.dismiss_pressed();
			popup_closed = true;
			if(close_top_only)
			{
				return true;
			}
		}

		if(m_respawn_screen.gameObject.activeInHierarchy)
		{
			m_respawn_screen.dismiss_respawn_popup(false);
			popup_closed = true;
			if(close_top_only)
			{
				return true;
			}
		}

		if( m_mission_screen.gameObject.activeInHierarchy)
		{
			m_mission_screen.close_mission_screen();
			popup_closed = true;
			if(close_top_only) 
			{
				return true;
			}
		}

		if( m_exit_popup.gameObject.activeInHierarchy)
		{
			m_exit_popup.dismiss_popup();
			popup_closed = true;
			if(close_top_only)
			{
				return true;
			}
		}
	
		if( m_rate_us_popup.gameObject.activeInHierarchy)
		{
			m_rate_us_popup.dismiss_pressed();
			popup_closed = true;
			if(close_top_only)
			{
				return true;
			}
		}

		// The mystery reward popup is considered only when closing the top popup, so full closes
		// with close_top_only false leave it open.
		if (close_top_only && PopUpContainer.get_instance().MysteryRewardPopup.IsShowing)
		{
			PopUpContainer.get_instance().MysteryRewardPopup.dismiss_pressed();
			popup_closed = true;
			if(close_top_only)
			{
				return true;
			}
		}
		return popup_closed;
	}

	/// <summary>
	/// Returns true only when the menu was open and has been dismissed.
	/// </summary>
	public bool dismiss_pop_up_menu()
	{
		if(m_pop_up_menu.is_menu_open())
		{
			m_pop_up_menu.dismiss_menu();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the ball and forwards the resume to the mission screen and menu, then tries the
	/// welcome screen. If it is not shown and the main panel is active, the game is unpaused and
	/// the daily bonus checked. If it is shown, all other popups are fully closed so the welcome
	/// screen stands alone.
	/// </summary>
	public void return_from_pause(Player player)
	{
		PaplinkoManager paplinko = PaplinkoManager.get_instance();
		if(paplinko != null)
		{
			paplinko.return_ball();
		}

		if( m_mission_screen )
		{
			m_mission_screen.return_from_pause();
		}
		if( m_pop_up_menu )
		{
			m_pop_up_menu.return_from_pause();
		}

		if(m_welcome_screen )
		{
			if( m_welcome_screen.display_welcome_screen(player, this, false) == false )
			{
				if(is_main_panel_current_and_active() && is_welcome_popup_displaying() == false)
				{
					GamePaplinko game = GamePaplinko.get_instance_paplinko();
					if(game != null)
					{
						game.unpause_game();
					}

					m_daily_bonus_manager.init();
				}
			}
			else
			{
				close_pop_ups(false);
			}
		}
	}

	/// <summary>
	/// The daily bonus manager is initialised before it is displayed.
	/// </summary>
	public void display_daily_bonus_screen()
	{
		if(m_daily_bonus_manager)
		{
			m_daily_bonus_manager.init();
			m_daily_bonus_manager.display_daily_bonus_manager(this);
		}
	}

	/// <summary>
	/// Subtracts Time.deltaTime once per frame, waiting for each frame's end, so the default 2
	/// seconds lasts about 120 frames at 60 fps before quitting is enabled.
	/// </summary>
	private IEnumerator quit_availability_countdown()
	{
		while(m_quit_availability_timer > 0f)
		{
			m_quit_availability_timer += -Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		if(m_exit_popup != null)
		{
			m_exit_popup.set_can_quit(true);
		}
	}

	// These delegates are used to set ball icons and starting ball in GameBase and Player
	public void register_get_current_available_spawns_delegate(GameBase.GetIntDelegate get_current_available_spawns)
	{
		m_get_current_available_spawns = get_current_available_spawns;
	}

	/// <summary>
	/// A null prefab or missing anchor leaves the current icon untouched; otherwise the old icon is
	/// destroyed and the new one is centred under the anchor with no rotation.
	/// </summary>
	public void switch_ball_icons(GameObject prefab)
	{
		if(prefab != null && m_ball_icon_spawn != null)
		{
			if(m_current_ball_icon != null)
			{
				GameObject.Destroy(m_current_ball_icon);
			}

			m_current_ball_icon = GameObject.Instantiate(prefab) as GameObject;
			m_current_ball_icon.transform.parent = m_ball_icon_spawn.transform;
			m_current_ball_icon.transform.localPosition = Vector3.zero;
			m_current_ball_icon.transform.localRotation = Quaternion.identity;
		}
	}

// Score Background animations
	public void play_high_score_animation()
	{
		if(m_high_score_background)
		{
			UnityHelper.set_renderer_recursively(m_high_score_background.transform, true);
			m_high_score_background.PlayAnim(0);
		}   
		pulsate_text_of_type(TextMeshType.CURRENT_SCORE_COUNT, 1.0f);
	}

	/// <summary>
	/// Only score-resetting miss types stop and hide the glow; other miss types leave it as it is.
	/// </summary>
	private void reset_high_score_animation(BonusItemMiss.MissType miss_type, bool toggle, float previous_score, float previous_multiplier)
	{
		if(miss_type == BonusItemMiss.MissType.RESET_SCORE || miss_type == BonusItemMiss.MissType.RESET_BOTH)
		{
			if(m_high_score_background != null)
			{
				m_high_score_background.RevertToStatic();
				//Hide renderers or we will still see the glow
				UnityHelper.set_renderer_recursively(m_high_score_background.transform, false);
			}
		}
	}

	/// <summary>
	/// Pulses only for positive values, so a multiplier change to 0 gives no pulse.
	/// </summary>
	public void pulsate_multiplier_text(float new_value)
	{
		if(new_value > 0f)
		{
			pulsate_text_of_type(TextMeshType.SCORE_MULTIPLIER, 1.0f);
		}
	}

	public StarManager get_star_manager()
	{
		return m_star_manager;
	}

	public void add_star_event(StarManager.HelpItemType type)
	{
		if(m_star_manager)
		{
			m_star_manager.add_star_event(type);
		}
	}

	public void enable_menu_notification(PopOutMenu.PopOutMenuButtonType type)
	{
		m_pop_up_menu.toggle_menu_notification(type, true);
	}

	public void show_ad_banner()
	{
		AdSystem.show_banner();
	}

	public void hide_ad_banner()
	{
		AdSystem.hide_banner();
	}

	/// <summary>
	/// More games open only when the connection check returns false, meaning no no-connection
	/// message was shown.
	/// </summary>
	public void show_more_games()
	{
		if(!check_and_display_no_internet_connection_message())
		{
			AdSystemForPaplinko.show_more_games();	
		}
	}	

	public GameObject popup_event( PopUpManager.PopUpEvent pop_up_event)
	{
		return popup_event(pop_up_event, null);
	}

	public GameObject popup_event( PopUpManager.PopUpEvent pop_up_event, PackedSprite pop_up_icon )
	{
		return popup_event(pop_up_event, pop_up_icon, null);
	}

	public GameObject popup_event( PopUpManager.PopUpEvent pop_up_event, PackedSprite pop_up_icon, Func<GameObject, bool> destroy_action)
	{
		return popup_event(pop_up_event, pop_up_icon, destroy_action, SoundItemPaplinko.SoundEnum.SOUND_NONE);
	}

	/// <summary>
	/// Uses the first entry in m_event_pop_ups whose event matches; None or no match returns null.
	/// The instance is pushed 8 units along z, and an optional icon is parented just in front of it
	/// at 60% scale. long_popup picks the long-wait centre destination.
	/// </summary>
	public GameObject popup_event( PopUpManager.PopUpEvent pop_up_event, PackedSprite pop_up_icon, Func<GameObject, bool> destroy_action, SoundItemPaplinko.SoundEnum popup_sound)
	{
		GameObject popup_object = null;
		if(pop_up_event != PopUpManager.PopUpEvent.None)
		{
			foreach(PopUpManager.EventPopUp event_popup in m_event_pop_ups)
			{
				if(event_popup.popup_event == pop_up_event)
				{
					popup_object = Instantiate(event_popup.popup_prefab) as GameObject;
					popup_object.transform.localPosition += new Vector3(0, 0, 8f);

					if(pop_up_icon != null)
					{
						PackedSprite icon_sprite = Instantiate(pop_up_icon) as PackedSprite;
						icon_sprite.transform.parent = popup_object.transform;
						icon_sprite.transform.localPosition = Vector3.back*0.05f;
						icon_sprite.transform.localScale = new Vector3(0.6f,0.6f,0.6f);
					}

					if(event_popup.long_popup)
					{
						make_object_into_popup(popup_object
											, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION
											, PopUpDescriptions.DestinationLocations.CENTER_EVENT_LONG_WAIT
											, destroy_action
											, null
											, popup_sound
											, true
											, event_popup.skip_to_front_of_queue); // Use the instance specific override
					}
					else
					{
						make_object_into_popup(popup_object
											, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION
											, PopUpDescriptions.DestinationLocations.CENTER_EVENT
											, destroy_action
											, null
											, popup_sound
											, true
											, event_popup.skip_to_front_of_queue); // Use the instance specific override
					}
					break;
				}
			}
		}
		return popup_object;
	}

	/// <summary>
	/// Forwards to the popup manager without a null check, so m_pop_up_manager must exist.
	/// </summary>
	public void destroy_active_popup(GameObject popup)
	{
		m_pop_up_manager.destroy_active_popup(popup);
	}

	public void add_popup_queue_empty_delegate(Action queue_empty)
	{
		m_pop_up_manager.add_popup_queue_empty_delegate(queue_empty);
	}

	public void remove_popup_queue_empty_delegate(Action queue_empty)
	{
		m_pop_up_manager.remove_popup_queue_empty_delegate(queue_empty);
	}

	/// <summary>
	/// Removing before adding keeps repeated level-ups from queuing the dialog more than once.
	/// </summary>
	private void check_for_display_rate_us_dialog(int current_level)
	{
		if(RateUsPopup.can_show_rate_us())
		{
			remove_popup_queue_empty_delegate(display_rate_us_dialog); add_popup_queue_empty_delegate(display_rate_us_dialog);
		}
	}

	/// <summary>
	/// Removes itself after showing, so each registration displays the dialog once when the popup
	/// queue empties.
	/// </summary>
	private void display_rate_us_dialog()
	{
		if(m_rate_us_popup != null)
		{
			m_rate_us_popup.show_popup();
		}
		remove_popup_queue_empty_delegate(display_rate_us_dialog);
	}

	public void show_respawn_popup()
	{
		// No null check, so m_respawn_screen must be assigned.
		m_respawn_screen.show_respawn_popup();
	}
		
	public void register_panel_scene_loaded_delegate(Action<string> panel_scene_delegate)
	{
		panel_scene_loaded += panel_scene_delegate;
	}

	public void unregister_panel_scene_loaded_delegate(Action<string> panel_scene_delegate)
	{
		panel_scene_loaded -= panel_scene_delegate;
	}

	/// <summary>
	/// Subscribers receive the name of the scene that finished loading; nothing happens when none
	/// are registered.
	/// </summary>
	public void invoke_panel_scene_loaded(string scene_name)
	{
		if(panel_scene_loaded != null)
		{
			panel_scene_loaded(scene_name);
		}
	}

	// call this function to load the shop and bring it in, if called when loaded and bring_in is false it will never come in
	public void load_shop_panel_and_bring_in()
	{
		load_shop_panel(true);
	}

	/// <summary>
	/// State 0 with no shop screen starts the additive load and records the bring-in request. In
	/// state 1 a later true request is kept, and state 2 brings the panel in at once. For example,
	/// load_shop_panel(false) then load_shop_panel_and_bring_in() during loading shows the shop
	/// when it arrives.
	/// </summary>
	public void load_shop_panel(bool bring_in)
	{
		if(m_shop_panel_loaded == 0 && m_shop_screen == null)
		{
			m_shop_panel_loaded = 1;
			SceneManager.LoadSceneAsync("Shop_Panel", LoadSceneMode.Additive);
			register_panel_scene_loaded_delegate(new_panel_scene_loaded);
			m_bring_in_shop = bring_in;
		}
		else if(m_shop_panel_loaded == 1 && bring_in )
		{
			m_bring_in_shop = bring_in;
		}
		else if(m_shop_panel_loaded == 2)
		{
			BringIn("ShopPanel");
		}
	}

	public void new_panel_scene_loaded(string scene_name)
	{
		// Ignores other scenes and runs only until the shop screen is set. If ShopPanel is
		// missing, the state stays at 1 and the subscription remains for a later event.
		if(scene_name == "Shop_Panel" && m_shop_screen == null)
		{
			GameObject shop_screen = ShopPanelMain.get_instance().ShopPanel;
			if(shop_screen)
			{
				m_shop_panel_loaded = 2;
				m_shop_screen = shop_screen.GetComponent<ShopScreen>();
				if(m_shop_screen)
				{
					m_shop_screen.attach_popups();			// Attach the popups in the shop screen panel BEFORE init
					// Instance data is loaded before init, after the popups are attached.
					load_shop_instance_data(0);
					m_shop_screen.init(this, m_level_manager);
					// The puzzle UI manager is given the new shop screen because it was
					// initialised before the shop existed.
					m_puzzle_ui_manager.shop_screen = m_shop_screen;

				}
				m_effects_screen = ShopPanelMain.get_instance().EffectsScreenInstance;
				if(m_effects_screen)
				{
					m_effects_screen.init(m_bonus_manager, Player.get_instance(), this);
				}
				// Unsubscribed once wiring is done, so later scene loads do not run this again.
				unregister_panel_scene_loaded_delegate(new_panel_scene_loaded);

				if(m_bring_in_shop == true)
				{
					BringIn("ShopPanel");
					m_bring_in_shop = false;
				}
				// Applies an IAP-tab request made with switch_to_iap_panel while the scene was
				// still loading.
				if(m_switch_to_shop_iap == true)
				{
					m_shop_screen.switch_to_iap_panel();
					m_switch_to_shop_iap = false;
				}
			}
		}
	}

	/// <summary>
	/// Starts or reuses the shop load with bring-in. A loaded shop switches tabs now; otherwise the
	/// switch waits in a flag for new_panel_scene_loaded.
	/// </summary>
	public void switch_to_iap_panel()
	{
		load_shop_panel_and_bring_in();
		if(m_shop_screen != null)
		{
			m_shop_screen.switch_to_iap_panel();
		}
		else
		{
			m_switch_to_shop_iap = true;
		}
	}

	/// <summary>
	/// Only the serialized show list is checked; the main panel's aspect-ratio banner rule is not
	/// considered here.
	/// </summary>
	public bool panel_can_show_ads()
	{
		bool return_value = false;
		foreach(PanelChange panel in m_panels_to_show_ads)
		{
			if(panel == CurrPanel)
			{
				return_value = true;
				break;
			}
		}
		return return_value;
	}

	///---------------------------------------------------------------------------
	/// Free Balls button methodology
	///---------------------------------------------------------------------------
	private void on_free_consumables_pressed_listener()
	{
		set_free_balls_alert_status(false);
	}

	private void on_balls_gained_listener(int amount)
	{
		refresh_free_grabs_alert();
	}

	private void on_ball_dropped_listener()
	{
		refresh_free_grabs_alert();
	}

	/// <summary>
	/// Uses two thresholds: above the deactivate threshold the flag clears, at or below the
	/// activate threshold it sets, and in between it keeps its last value. With thresholds 3 and
	/// 10, counts 2 then 5 keep it on, 11 turns it off, and a later 5 keeps it off.
	/// </summary>
	private void refresh_free_grabs_alert()
	{
		Player player = Player.get_instance();
		if(player == null)
		{
			return;
		}

		if(player.get_current_consumable_count() > ABVariables.FREE_BALLS_HIGHLIGHT_DEACTIVATE_THRESHOLD.Value)
		{
			m_free_balls_alert_flag = false;
		}
		// Once the Highlight is turned on, it should stay on
		else if(player.get_current_consumable_count() <= ABVariables.FREE_BALLS_HIGHLIGHT_ACTIVATE_THRESHOLD.Value && m_free_balls_alert_flag == false)
		{
			
			m_free_balls_alert_flag = true;
		}

		// The result is applied through the singleton returned by get_instance_paplinko.
		GameUIManagerPaplinko paplinko_game_ui = GameUIManagerPaplinko.get_instance_paplinko();
		if(paplinko_game_ui != null)
		{
			paplinko_game_ui.set_free_balls_alert_status(m_free_balls_alert_flag);
		}
	}

	/// <summary>
	/// Turning on an alert that is already active adds no further star event; turning it off never
	/// adds one.
	/// </summary>
	public void set_free_balls_alert_status(bool enabled)
	{
		// If we are about to activate the alert, indicate that a context sensitive star
		// should be unlocked
		if(m_free_balls_button_alert.activeSelf == false && enabled)
		{
			add_star_event(StarManager.HelpItemType.CONTEXT_SENSITIVE_TIP);
		}

		if(m_free_balls_button_alert != null)
		{
			m_free_balls_button_alert.SetActive(enabled);
		}
	}
}
