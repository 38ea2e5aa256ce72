/*
 * Holds the player's level, XP, consumable count and two currencies, persists them through
 * SaveSystem and raises events when they change. init wires in the level manager and UI text
 * sources and must run before load_instance_data, which restores one scene's saved values and
 * applies pending bonus XP through gain_xp. Currency and consumable changes set the real value at
 * once, then coroutines ease a separate float display value toward it for the UI. Level, XP and
 * consumables use per-scene keys, while both currencies use scene-independent keys.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
	[SerializeField]
	private int m_starting_premium_currency_amounts = 0;

	/// <summary>
	/// Loaded and saved under its own key alongside the currencies, and checked on every bonus
	/// currency gain through check_coin_achievement.
	/// </summary>
	[SerializeField]
	private AchievementSystem.AchievementCallDescription m_coin_achievements;
    [SerializeField]
    private int m_starting_bonus_currency_amounts = 30;
    
    public delegate void LevelChangedDelegate(int new_level, int xp_earned_over_last_level);
	public delegate void LevelCallback(int cur_lvl, float exp_gained, float cur_exp, float xp_to_next_level);
	
	private const float PREMIUM_CONSUMABLE_MODIFIER = 0.65f;

	public event LevelChangedDelegate on_level_changed_event;
	public event Action< int > on_balls_gained_event;
	public event Action on_last_consumable_used_event;
	public event LevelCallback on_exp_gained_event;
	public event Action< int > on_level_gained_event;
    public event Action< int, bool > on_bonus_currency_gained_event;
	public event Action< int > on_coins_spent_event;
	public event Action< int > on_premium_currency_gained_event;
	public event Action< int > on_premium_currency_spent_event;

	private LevelManager m_level_manager;

	private int m_current_scene = 0;
	
	private int m_current_level = 1;
	private float m_current_xp = 0f;
	/// <summary>
	/// These defaults stand until init reads the start value and limit from the game base and
	/// load_instance_data replaces them with saved values.
	/// </summary>
	private int m_current_consumables_count = 40;
	private int m_premium_consumables_count = 0;
	private int m_consumable_limit = 999999;

	private int m_num_consumables_regened_offline = 0;

	private bool m_has_run_out_of_consumables = false;

	private int m_bonus_currency = 30;
	private int m_premium_currency = 0;

	/// <summary>
	/// Set by Awake, so get_instance returns whichever Player woke last, and null before any has.
	/// </summary>
	private static Player s_instance = null;
	
	/// <summary>
	/// Float copies shown by the UI; the easing coroutines move them toward the real integer
	/// values, and the display getters floor them.
	/// </summary>
	private float m_current_consumable_display_count;

	private float m_bonus_display_currency = 0;
	private float m_premium_display_currency = 0;

	private bool m_cross_promo_lock = false;

	private bool m_has_loaded = false;

	/// <summary>
	/// Static, so it blocks re-entrant gain_xp calls across every Player instance, not just this
	/// one.
	/// </summary>
	private static bool s_gained_xp_guard = false;


	#region Display Values

	/// <summary>
	/// Each easing coroutine stores its latest target here, so a second request while one is
	/// running only retargets it; -1 means none has run yet.
	/// </summary>
	private int m_bonus_currency_target_val = -1;
	[SerializeField]
	private float m_change_bonus_currency_delta_value = 0.05f;
	private int m_premium_currency_target_val = -1;
	[SerializeField]
	private float m_change_premium_currency_delta_value = 0.05f;
	private int m_consumable_amount_target_val = -1;
	[SerializeField]
	private float m_change_consumable_amount_delta_value = 0.05f;

	private bool m_changing_bonus_currency = false;
	private bool m_changing_premium_currency = false;
	private bool m_changing_consumable_amount = false;

	#endregion

	public void Awake()
	{
		s_instance = this;
	}

	public static Player get_instance()
	{
		return s_instance;
	}

	public void init( GameUIManager game_ui_manager, LevelManager level_manager, GameBase game_base )
	{

		// Stored as 1 once consumables first hit zero, so the flag survives restarts.
		m_has_run_out_of_consumables = SaveSystem.GetInt( "HasRunOutOfConsumables::", 0 ) == 1;

		if( game_base )
		{
			m_current_consumables_count = game_base.get_consumable_start();
			m_current_consumable_display_count = m_current_consumables_count;
			m_consumable_limit = game_base.get_consumable_limit();
		}
		// These starting values stand until load_instance_data reads the saved currencies.
		m_bonus_currency = m_starting_bonus_currency_amounts;
		m_premium_currency = m_starting_premium_currency_amounts;

		m_level_manager = level_manager;

		if( game_ui_manager )
		{
			// The UI is handed getters, not values, so it reads the floored display counts
			// whenever it refreshes.
			game_ui_manager.add_ui_text_mesh_from_enum( GameUIManager.TextMeshType.CONSUMABLE_COUNT, get_current_consumable_display_count );
			game_ui_manager.add_ui_text_mesh_from_enum( GameUIManager.TextMeshType.CURRENCY_COUNT, get_current_bonus_display_currency );
			game_ui_manager.add_ui_text_mesh_from_enum( GameUIManager.TextMeshType.PREMIUM_CURRENCY_COUNT, get_current_premium_display_currency );
		}

		// Subscribed on every init call: coin gains feed the achievement check, and level gains
		// feed the one-time level-4 report.
		register_bonus_currency_gained_callback( check_coin_achievement );
		register_level_gain_handler( check_tapjoy_level_completed );
	}

	public void update()
	{
	}

	public bool has_consumables()
	{
		return m_current_consumables_count > 0;
	}

	public int get_current_consumable_count()
	{
		return m_current_consumables_count;
	}

	public int get_current_consumable_display_count()
	{
		return Mathf.FloorToInt( m_current_consumable_display_count );
	}

	public int get_current_bonus_currency()
	{
		return m_bonus_currency;
	}

	public int get_current_premium_currency()
	{
		return m_premium_currency;
	}

	public int get_current_bonus_display_currency()
	{
		return Mathf.FloorToInt( m_bonus_display_currency );
	}

	public int get_current_premium_display_currency()
	{
		return Mathf.FloorToInt( m_premium_display_currency );
	}

	/// <summary>
	/// Clamps at zero, e.g. a count of 3 minus 5 gives 0. The last-consumable event fires every
	/// time the result is 0, even if it was already 0, while the saved flag is written only once.
	/// The display snaps to the new count without easing.
	/// </summary>
	public void decrement_current_consumable( int amount )
	{
		m_current_consumables_count -= amount;
		if( m_current_consumables_count < 0 )
		{
			m_current_consumables_count = 0;
		}

		if( m_current_consumables_count == 0 )
		{
			if( !m_has_run_out_of_consumables )
			{
				m_has_run_out_of_consumables = true;
				SaveSystem.SetInt( "HasRunOutOfConsumables::", 1 );
			}

			if( on_last_consumable_used_event != null )
			{
				on_last_consumable_used_event();
			}
		}
		m_current_consumable_display_count = m_current_consumables_count;
		SaveSystem.SetInt( "scene" + m_current_scene + "::m_current_consumable_count", m_current_consumables_count );
	}

	/// <summary>
	/// At most one runs at a time: a second start while the lock is held returns at once, and the
	/// lock clears after the five-second wait.
	/// </summary>
	IEnumerator start_cross_promo()
	{
		if( m_cross_promo_lock )
		{
			yield break;
		}
		m_cross_promo_lock = true;

		yield return new WaitForSeconds( 5.0f );

		GameBase game = GameBase.get_instance();
		if( game && !game.is_first_run() && game.get_consumable_timer() > 25f )
		{
		}

		m_cross_promo_lock = false;
	}

	public bool increment_current_consumable( int amount, bool use_limit, bool update_display )
	{
		if( amount <= 0 )
		{
			return false;
		}

		// Caps the gain at the room left: with limit 100, count 95 and amount 10, amount becomes
		// 5. If the count already exceeds the limit, amount becomes 0, the event still fires with
		// 0 and the method returns false.
		if( use_limit && m_current_consumables_count + amount > m_consumable_limit )
		{
			amount = Mathf.Max( 0, m_consumable_limit - m_current_consumables_count );
		}

		m_current_consumables_count += amount;

		if( on_balls_gained_event != null )
		{
			on_balls_gained_event( amount );
		}

		if( update_display )
		{
			// Gains of more than one ease the display upward; a single gain snaps it.
			if( amount > 1 )
			{
				StartCoroutine( change_consumable_amount( m_current_consumables_count ) );
			}
			else
			{
				m_current_consumable_display_count = m_current_consumables_count;
			}
		}
		SaveSystem.SetInt( "scene" + m_current_scene + "::m_current_consumable_count", m_current_consumables_count );
		return amount > 0;
	}

	public void update_consumable_display()
	{
		StartCoroutine( change_consumable_amount( m_current_consumables_count ) );
	}

	/// <summary>
	/// With increment_total_consumables false, only the premium count grows, with no event or save;
	/// load_instance_data relies on this to restore the saved premium count without adding it to
	/// the total again.
	/// </summary>
	public void increment_premium_consumables( int amount, bool increment_total_consumables )
	{
		if( amount > 0 )
		{
			if( m_premium_consumables_count <= 0 )
			{
			}

			m_premium_consumables_count += amount;
			
			if( increment_total_consumables )
			{
				m_current_consumables_count += amount;

				if( on_balls_gained_event != null )
				{
					on_balls_gained_event( amount );
				}
				
				if( amount > 1 )
				{
					StartCoroutine( change_consumable_amount( m_current_consumables_count ) );
				}
				else
				{
					m_current_consumable_display_count = m_current_consumables_count;
				}

				SaveSystem.SetInt( "scene" + m_current_scene + "::m_current_consumable_count", m_current_consumables_count );
				SaveSystem.SetInt( "scene" + m_current_scene + "::m_premium_consumable_count", m_premium_consumables_count );
			}

		}
	}

	private void decrement_premium_consumable()
	{
		if( m_premium_consumables_count > 0 )
		{
			if( ( --m_premium_consumables_count ) <= 0 )
			{
			}
		}
	}

	public int get_max_consumable_limit()
	{
		return m_consumable_limit;
	}

	public void increment_max_consumable_limit( int increment_amount )
	{
		m_consumable_limit += increment_amount;
		SaveSystem.SetInt( "scene" + m_current_scene + "::max_consumables", m_consumable_limit );
	}

	/// <summary>
	/// Does nothing until load_instance_data has finished once, so defaults cannot overwrite saved
	/// data before it is read; this also makes the save inside gain_xp a no-op during loading.
	/// </summary>
	public void save_instance_data( int scene )
	{
		if( m_has_loaded )
		{
			SaveSystem.SetFloat( "scene" + scene + "::m_current_xp", m_current_xp );
			SaveSystem.SetInt( "scene" + scene + "::m_current_level", m_current_level );
			SaveSystem.SetInt( "scene" + scene + "::m_current_consumable_count", m_current_consumables_count );
			SaveSystem.SetInt( "scene" + scene + "::m_premium_consumable_count", m_premium_consumables_count );
			SaveSystem.SetInt( "scene" + scene + "::max_consumables", m_consumable_limit );
			SaveSystem.SetInt( "Player::bonus_currency", m_bonus_currency );
			SaveSystem.SetInt( "Player::premium_currency", m_premium_currency );
			m_coin_achievements.save_instance_data( "Player::tot_cur" );
		}
	}

	public void load_instance_data( int scene )
	{
		m_current_scene = scene;
		m_current_xp = SaveSystem.GetFloat( "scene" + scene + "::m_current_xp", m_current_xp );
		m_current_level = Mathf.Max( SaveSystem.GetInt( "scene" + scene + "::m_current_level", m_current_level ), 1 );
		// The saved limit can only raise the limit set from the game base, never lower it: base 50
		// and saved 80 gives 80, while saved 30 keeps 50.
		m_consumable_limit = Mathf.Max( SaveSystem.GetInt( "scene" + m_current_scene + "::max_consumables", m_consumable_limit ), m_consumable_limit );
		m_current_consumables_count = SaveSystem.GetInt( "scene" + scene + "::m_current_consumable_count", m_current_consumables_count );
		m_current_consumable_display_count = m_current_consumables_count;
		// A negative saved value is raised to 0 before being added to the in-memory premium count.
		int prem_consumables_count = Mathf.Max( SaveSystem.GetInt( "scene" + scene + "::m_premium_consumable_count", m_premium_consumables_count ), 0 );
		increment_premium_consumables( prem_consumables_count, false );

		m_bonus_currency = SaveSystem.GetInt( "Player::bonus_currency", m_starting_bonus_currency_amounts );
		m_bonus_display_currency = m_bonus_currency;
		m_coin_achievements.load_instance_data( "Player::tot_cur", m_starting_bonus_currency_amounts );
		m_premium_currency = SaveSystem.GetInt( "Player::premium_currency", m_starting_premium_currency_amounts );
		m_premium_display_currency = m_premium_currency;


		// Pending bonus XP stored for this scene is applied once and then zeroed; gain_xp needs
		// the level manager set by init.
		int bonus_xp = SaveSystem.GetInt( "scene" + scene + "::bonus_xp", 0 );
		if( bonus_xp > 0 )
		{
			gain_xp( bonus_xp , false );
			SaveSystem.SetInt( "scene" + scene + "::bonus_xp", 0 );
		}

		//if this is the first time we're loading, we need to manually call the level code
		if( LevelManager.get_instance() )
		{
			// Pushes the restored level to the level manager.
			LevelManager.get_instance().set_current_level( m_current_level );
		}
		
		m_has_loaded = true;
	}

	public void check_tapjoy_level_completed( int current_level )
	{
		//track that the user hit level 4
		if( current_level >= 4 )
		{
			// The saved flag makes the report happen once across sessions. The handler
			// unsubscribes itself once the level is 4 or more, which is allowed during the event
			// because C# invokes a snapshot of the delegate list.
			if( !SaveSystem.GetBool( "tapjoy_level_complete", false ) )
			{
				IncentivizedManager.tapjoy_action_complete( AppIDs.get_string_id( ValidAppIDs.TAPJOY_BATTLE_FOR_UKUMI ) );
				SaveSystem.SetBool( "tapjoy_level_complete", true );
			}

			unregister_level_gain_handler( check_tapjoy_level_completed );
		}
	}

	public void gain_xp( float gained_xp, bool can_be_double )
	{
		// A call made while another is running, for example from a level-change handler, returns
		// at once and its XP is dropped, not queued.
		if( Player.s_gained_xp_guard )
		{
			return;
		}
		Player.s_gained_xp_guard = true;

		m_current_xp += gained_xp;

		float xp_level_bar = m_level_manager.get_xp_to_next( m_current_level );
		// An xp_to_next of 0 ends leveling: the XP is still added, but no UI update, events or
		// save follow.
		if( xp_level_bar == 0 )
		{
			Player.s_gained_xp_guard = false;
			return;
		}
		int level_up_count = 0;

		GameUIManager game_ui_manager = GameUIManager.get_instance();
		game_ui_manager.gain_xp( gained_xp, m_level_manager, m_current_level );
	
		// Carries overflow across several levels: with 30 XP, a bar of 100 and 180 gained, XP
		// reaches 210, one level is gained leaving 110, and the loop continues only if the next
		// bar is at most 110. activate_level_effect runs with the level being left, before it is
		// incremented.
		while( xp_level_bar != 0 && m_current_xp >= xp_level_bar )
		{
			m_level_manager.activate_level_effect( this, m_current_level  );
			m_current_level ++;
			if( on_level_changed_event != null )
			{
				on_level_changed_event( m_current_level, Mathf.FloorToInt( xp_level_bar ) );
			}
			m_current_xp -= xp_level_bar;
			level_up_count ++;

			xp_level_bar = m_level_manager.get_xp_to_next( m_current_level );
		}

		// Fires once with the final level, however many levels were gained.
		if( level_up_count > 0 && on_level_gained_event != null )
		{
			on_level_gained_event( m_current_level );
		}

		// Cleared before the XP event so its handlers may call gain_xp again.
		Player.s_gained_xp_guard = false;

		if( on_exp_gained_event != null )
		{
			on_exp_gained_event( m_current_level, gained_xp, m_current_xp, xp_level_bar );
		}

		save_instance_data( m_current_scene );
	}

	public int get_current_level()
	{
		return m_current_level;
	}

	public float get_current_xp()
	{
		return m_current_xp;
	}

	public float get_xp_to_next()
	{
		return m_level_manager.get_xp_to_next( m_current_level );
	}

	public float get_xp_ratio()
	{
		// Returns 0 when the level manager reports no XP needed, avoiding a division by zero.
		float exp_to_next = get_xp_to_next();
		if( exp_to_next == 0 )
			return 0f;
		return get_current_xp() / exp_to_next;
	}

	public void register_level_gain_handler( Action< int > cb )
	{
		on_level_gained_event += cb;
	}

	public void unregister_level_gain_handler( Action< int > cb )
	{
		on_level_gained_event -= cb;
	}

	public void process_logon_update( int scene )
	{

	}

	/// <summary>
	/// Stores the current time as two ints under per-scene keys.
	/// </summary>
	public static void set_log_off_time( int scene )
	{
		TimeHelper.TimeStruct current_ts = TimeHelper.get_current_time_struct();
		SaveSystem.SetInt( "scene" + scene + "::last_logoff_top", current_ts.top_half );
		SaveSystem.SetInt( "scene" + scene + "::last_logoff_bot", current_ts.bottom_half );
	}

	public int get_num_consumables_regenerated_offline()
	{
		return m_num_consumables_regened_offline;
	}

	public void register_bonus_currency_gained_callback( Action< int, bool > cb )
	{
		on_bonus_currency_gained_event += cb;
	}

	public void unregister_bonus_currency_gained_callback( Action< int, bool > cb )
	{
		on_bonus_currency_gained_event -= cb;
	}

	/// <summary>
	/// The same callback joins both events and gets a positive amount either way, so it cannot tell
	/// a gain from a spend by its argument.
	/// </summary>
	public void register_premium_currency_changed_callback( Action< int > cb )
	{
		on_premium_currency_gained_event += cb;
		on_premium_currency_spent_event += cb;
	}

	public void unregister_premium_currency_changed_callback( Action< int > cb )
	{
		on_premium_currency_gained_event -= cb;
		on_premium_currency_spent_event -= cb;
	}

	public bool change_current_bonus_currency( int delta, bool can_be_double, bool counts_for_mission, bool update_display )
	{
		// A change that would make the balance negative is refused with no state change, and false
		// is returned. Otherwise a positive delta raises the gain event, a negative one raises the
		// spent event with the positive amount, and the new balance is saved immediately.
		if( m_bonus_currency + delta >= 0 )
		{
			m_bonus_currency += delta;
			if( delta > 0 )
			{
				if( on_bonus_currency_gained_event != null )
				{
					on_bonus_currency_gained_event( delta, counts_for_mission );
				}
			}
			else if( delta < 0 )
			{
				if( on_coins_spent_event != null )
				{
					on_coins_spent_event( -delta );
				}
			}
			SaveSystem.SetInt( "Player::bonus_currency", m_bonus_currency );

			if( update_display )
			{
				StartCoroutine( change_bonus_currency( m_bonus_currency ) );
			}

			return true;
		}

		return false;
	}

	public void update_bonus_currency_display()
	{
		StartCoroutine( change_bonus_currency( m_bonus_currency ) );
	}

	public bool can_spend_bonus_currency_amount( int amount )
	{
		if( amount > m_bonus_currency )
		{
			return false;
		}

		return true;
	}

	public void actually_spend_bonus_amount( int amount )
	{
		change_current_bonus_currency( -amount, false, true, true );
	}

	/// <summary>
	/// Eases the display value toward the target in fixed-update steps. Only one run exists at a
	/// time: a later call just replaces the target and exits, and the running loop picks up the new
	/// target.
	/// </summary>
	private IEnumerator change_bonus_currency( int target_val )
	{
		m_bonus_currency_target_val = target_val;

		if( m_changing_bonus_currency )
		{
			yield break;
		}

		m_changing_bonus_currency = true;

		GameUIManager game_ui_manager = GameUIManager.get_instance();
		if( game_ui_manager )
		{
			game_ui_manager.set_currency_sprite_animating( true );
		}

		while( true )
		{
			float delta_val = m_bonus_currency_target_val - m_bonus_display_currency;
			// Mathf.Sign returns 1 for 0, so a display already equal to the target takes the
			// second branch and stops at once. When rising, the loop stops once the display rounds
			// up to the target; when falling, once it rounds down to it.
			if( Mathf.Sign( delta_val ) < 0f && Mathf.FloorToInt( m_bonus_display_currency ) == m_bonus_currency_target_val ||
				Mathf.Sign( delta_val ) > 0f && Mathf.CeilToInt( m_bonus_display_currency ) == m_bonus_currency_target_val )
			{
				break;
			}

			// Each step covers a fixed fraction of the remaining gap. With fraction 0.05, display
			// 0 and target 100, the steps are 5, 4.75, about 4.51 and so on, shrinking by 5% each
			// time until the display passes 99.
			m_bonus_display_currency += Mathf.Sign( delta_val ) * Mathf.Min( m_change_bonus_currency_delta_value * Mathf.Abs( delta_val ), Mathf.Abs( delta_val ) );
			yield return new WaitForFixedUpdate();
		}

		// Snaps to the exact target so the floored getter shows it.
		m_bonus_display_currency = m_bonus_currency_target_val;
		m_changing_bonus_currency = false;
	}

	public bool change_current_premium_currency( int delta, bool update_display )
	{
		if( m_premium_currency + delta >= 0 )
		{
			m_premium_currency += delta;
			SaveSystem.SetInt( "Player::premium_currency", m_premium_currency );
			if( delta > 0 )
			{
				if( on_premium_currency_gained_event != null )
				{
					on_premium_currency_gained_event( delta );
				}
			}
			else if( delta < 0 )
			{
				if( on_premium_currency_spent_event != null )
				{
					on_premium_currency_spent_event( -delta );
				}
			}

			if( update_display )
			{
				StartCoroutine( change_premium_currency( m_premium_currency ) );
			}

			return true;
		}

		return false;
	}

	public bool can_spend_premium_currency_amount( int amount )
	{
		if( amount > m_premium_currency )
		{
			return false;
		}

		return true;
	}

	public void update_premium_currency_display()
	{
		StartCoroutine( change_premium_currency( m_premium_currency ) );
	}

	public void actually_spend_premium_amount( int amount )
	{
		change_current_premium_currency( -amount, true );
	}

	/// <summary>
	/// Same easing as the bonus currency, applied to the premium display value.
	/// </summary>
	private IEnumerator change_premium_currency( int target_val )
	{
		m_premium_currency_target_val = target_val;
		
		if( m_changing_premium_currency )
		{
			yield break;
		}
		
		m_changing_premium_currency = true;
		
		GameUIManager game_ui_manager = GameUIManager.get_instance();
		if( game_ui_manager )
		{
			game_ui_manager.set_currency_sprite_animating( true );
		}
		
		while( true )
		{
			float delta_val = m_premium_currency_target_val - m_premium_display_currency;
			if( Mathf.Sign( delta_val ) < 0f && Mathf.FloorToInt( m_premium_display_currency ) == m_premium_currency_target_val ||
				Mathf.Sign( delta_val ) > 0f && Mathf.CeilToInt( m_premium_display_currency ) == m_premium_currency_target_val )
			{
				break;
			}
			
			m_premium_display_currency += Mathf.Sign( delta_val ) * Mathf.Min( m_change_premium_currency_delta_value * Mathf.Abs( delta_val ), Mathf.Abs( delta_val ) );
			yield return new WaitForFixedUpdate();
		}
		
		m_premium_display_currency = m_premium_currency_target_val;
		m_changing_premium_currency = false;
	}
	
	/// <summary>
	/// Same easing for the consumable count; unlike the currencies, it does not set the currency
	/// sprite animating.
	/// </summary>
	private IEnumerator change_consumable_amount( int target_val )
	{
		m_consumable_amount_target_val = target_val;
		
		if( m_changing_consumable_amount )
		{
			yield break;
		}
		
		m_changing_consumable_amount = true;
		
		while( true )
		{
			float delta_val = m_consumable_amount_target_val - m_current_consumable_display_count;
			if( Mathf.Sign( delta_val ) < 0f && Mathf.FloorToInt( m_current_consumable_display_count ) == m_consumable_amount_target_val ||
				Mathf.Sign( delta_val ) > 0f && Mathf.CeilToInt( m_current_consumable_display_count ) == m_consumable_amount_target_val )
			{
				break;
			}
			
			m_current_consumable_display_count += Mathf.Sign( delta_val ) * Mathf.Min( m_change_consumable_amount_delta_value * Mathf.Abs( delta_val ), Mathf.Abs( delta_val ) );
			yield return new WaitForFixedUpdate();
		}
		
		m_current_consumable_display_count = m_consumable_amount_target_val;
		m_changing_consumable_amount = false;
	}

	private void check_coin_achievement( int added_amount, bool counts_for_mission )
	{
		AchievementSystem.check_achievement( added_amount, m_coin_achievements );
	}

	
	public void update_all_display_values()
	{
		update_consumable_display();
		update_bonus_currency_display();
	}

	/// <summary>
	/// points is treated as a running total, and only the part above the stored total is granted.
	/// For example, stored 30 and points 50 gives 20 consumables, ignoring the limit, and then 50
	/// is stored.
	/// </summary>
	public void redeem_crosspromo_points( int points )
	{
		string keyName = "CrossPromo Points Used";
		int pointsUsed = SaveSystem.GetInt( keyName, 0 );
		int pointsToGive = Mathf.Max( points - pointsUsed, 0 );
		
		increment_current_consumable( pointsToGive, false, true );
		SaveSystem.SetInt( keyName, points );
	}
}
