/*
 * Boots the scene and owns its save cycle. Start records the logon time, fetches each manager's
 * singleton and runs their init calls in a fixed order. It then restores saved state, runs the
 * inits that depend on that state and sets m_has_inited. Update drives the game, board and UI
 * managers every frame. Pausing or quitting writes the managers' data for m_scene_number and
 * flushes the save queue, and resuming re-checks the puzzle and returns the UI. Every manager call
 * in save and load is skipped when its reference is null or destroyed.
 */
using UnityEngine;
using System.Collections;

public class Main : MonoBehaviour
{
	[SerializeField]
	private int m_scene_number;
	
	private Player m_player;
	private LevelManager m_level_manager;
	private PaplinkoManager m_paplinko_manager;
	private PeggleManager m_peggle_manager;
	private GamePaplinko m_game_paplinko = null;
	private SpawnerPaplinko m_spawner_paplinko;
	private BackgroundManager m_background_manager;
	private CollectionSetManager m_collection_set_manager;
	private BonusManagerPaplinko m_bonus_manager_paplinko;
	private PuzzleManager m_puzzle_manager;
	private CameraEffectManager m_camera_effect_manager;
	private ParticleSystemManager m_particle_system_manager;
	private MissionSystemBase m_mission_system;
	private GameUIManagerPaplinko m_game_ui_manager;
	private SoundManagerPaplinko m_sound_manager;
	private DeviceSpecificsManager m_device_specifics_manager;
	/// <summary>
	/// Guards the pause handler, so nothing is saved or resumed before Start has finished wiring
	/// the managers.
	/// </summary>
	private bool m_has_inited = false;
	
	
	public void Start ()
	{	
		RealTimeReplacement.set_start_time();
		
		// Debug builds log everything, release builds only errors.
		if( Debug.isDebugBuild )
		{
			DebugManager.LogLevel = LogLevel.Verbose;	
		}
		else
		{
			DebugManager.LogLevel = LogLevel.Error;
		}
		
		// The current time is stored as two separate ints under the logon keys.
		TimeHelper.TimeStruct current_time = TimeHelper.get_current_time_struct();
		SaveSystem.SetInt( "logon_top_half", current_time.top_half );
		SaveSystem.SetInt( "logon_bottom_half", current_time.bottom_half );

	    // LevelManager sets its instance in Awake, which Unity runs on scene objects before any
	    // Start; the other lookups likewise need their instances set by this point.
	    m_player = Player.get_instance();

        m_level_manager = LevelManager.get_instance();

        // storage managers
        m_collection_set_manager = CollectionSetManager.get_instance();
        
        // running managers
		m_bonus_manager_paplinko = BonusManagerPaplinko.get_instance_paplinko();
		m_spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
		m_game_paplinko = GamePaplinko.get_instance_paplinko();
		m_paplinko_manager = PaplinkoManager.get_instance();
		m_game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
		m_background_manager = BackgroundManager.get_instance();
		m_peggle_manager = PeggleManager.get_instance();
		m_puzzle_manager = PuzzleManager.get_instance();
		m_camera_effect_manager = CameraEffectManager.get_instance();
		m_particle_system_manager = ParticleSystemManager.get_instance();
		m_mission_system = MissionSystemBase.get_instance();
		m_sound_manager = SoundManagerPaplinko.get_instance();
		m_device_specifics_manager = DeviceSpecificsManager.get_instance();
		
		AdSystem.enable_banner( "default" );
		
		m_device_specifics_manager.init();
		m_game_paplinko.init( m_scene_number, m_spawner_paplinko, m_game_ui_manager, m_paplinko_manager );
		m_player.init( m_game_ui_manager, m_level_manager, m_game_paplinko );
		m_paplinko_manager.init( m_game_ui_manager );
		m_bonus_manager_paplinko.init( m_collection_set_manager, m_player );
		m_puzzle_manager.init();
		m_spawner_paplinko.init( m_paplinko_manager );
		m_sound_manager.init();
		m_collection_set_manager.init( m_spawner_paplinko, m_puzzle_manager );
		m_peggle_manager.init( m_player );
		m_mission_system.init();
		m_camera_effect_manager.init();
		m_particle_system_manager.init();
		
		load_instance_data(); // NOTE must be done after these initial inits
		
		// Metrics handlers, the UI init and post_init run after the load, so they start from
		// restored values.
		Singleton<MetricsManager>.Instance.set_handlers( m_player, m_game_paplinko, m_paplinko_manager, m_spawner_paplinko, m_puzzle_manager, m_mission_system );
		m_game_ui_manager.init( m_game_paplinko,m_player,m_level_manager, m_puzzle_manager, m_spawner_paplinko, m_bonus_manager_paplinko );
		m_game_paplinko.post_init( m_spawner_paplinko );
		
		if( m_game_paplinko.is_first_run() )
		{
			// The device's advertiser id is sent for install tracking, once obtained, and only on
			// a first run.
			DeviceUtilities.OnAdvertiserIDObtained += (device_id) => { inmobi_install_tracking( device_id ); };
		}
		
		m_has_inited = true;

        IAPManager.Instance.initialize();
        
		StartCoroutine( scene_first_render() );
	}

	// Update is called once per frame
	private void Update()
	{	
		// Each manager is checked with Unity's object test, so a destroyed one is skipped for the
		// frame.
		if( m_game_paplinko )
		{
			m_game_paplinko.update( m_player, m_game_ui_manager, m_spawner_paplinko, m_puzzle_manager );
		}
		
		if( m_paplinko_manager )
		{
			m_paplinko_manager.update();
		}
		
		if( m_game_ui_manager )
		{
			m_game_ui_manager.update( m_game_paplinko, m_player, m_level_manager );
		}
	}
	
	private void OnApplicationPause( bool pause )
	{
		// Pausing saves first, then pauses play unless this is the first run. If a game had
		// started, the run counter goes up and the game is told about the pause.
		if( pause == true )
		{
			if( m_has_inited )
			{
				save_instance_data();
				
				if( m_game_paplinko.is_first_run() == false )
				{
					m_game_paplinko.pause_game();
				}

				if( GamePaplinko.has_game_started() )
				{
					m_game_paplinko.increment_number_of_runs();
					m_game_paplinko.application_paused_or_quit();
				}
			}
		}
		else
		{
			// Resuming re-checks the puzzle and restores the UI only outside the first run.
			if( m_has_inited )
			{
				if( m_puzzle_manager != null && m_game_paplinko.is_first_run() == false )
				{
					m_puzzle_manager.check_current_puzzle_completed();
				}
				
			    if( m_game_ui_manager != null && m_game_paplinko.is_first_run() == false )
			    {
				    m_game_ui_manager.return_from_pause( m_player );
			    }
            }
		}
	}

	private void OnApplicationQuit()
	{
		save_instance_data();
		m_game_paplinko.application_paused_or_quit();
	}
	
	private void save_instance_data()
	{
		// The log-off time is written before any manager saves.
		Player.set_log_off_time( m_scene_number );
		
		if( m_player )
	    {
		    m_player.save_instance_data( m_scene_number ); // DO NOT CHANGE THE ORDER OF THIS LIST BECAUSE SAVE DATA MUST LOAD IN EXACT SAME ORDER
		}
		
		if( m_game_paplinko )
		{
			m_game_paplinko.save_instance_data( m_scene_number ); 
		}
	
		if( m_collection_set_manager )
		{
			m_collection_set_manager.save_instance_data( m_scene_number ); 
		}
		
		if( m_puzzle_manager )
		{
			m_puzzle_manager.save_instance_data( m_scene_number ); 
		}
		
		if( m_spawner_paplinko )
		{
			m_spawner_paplinko.save_instance_data( m_scene_number ); 
		}
		
		if( m_peggle_manager )
		{
			m_peggle_manager.save_instance_data( m_scene_number ); 
		}

		if( m_mission_system )
		{
			m_mission_system.save_instance_data( m_scene_number ); 
		}
		
		if( m_game_ui_manager )
		{
			m_game_ui_manager.save_instance_data( m_scene_number );
		}
		
		if( m_bonus_manager_paplinko )
		{
			m_bonus_manager_paplinko.save_instance_data( m_scene_number ); 
		}
		
		if( m_background_manager )
		{
			m_background_manager.save_instance_data( m_scene_number ); 
		}
		
		if( m_paplinko_manager )
		{
			m_paplinko_manager.save_instance_data( m_scene_number ); 
		}
		
		if( m_sound_manager )
		{
			// The sound manager's save takes no scene number.
			m_sound_manager.save_instance_data(); 
		}
		
		BonusItemStopper.save_static_stoppers_stored(m_scene_number);
		
		Singleton<MetricsManager>.Instance.save_data();
		
		// Runs last, so the flush covers every write made above.
		SaveSystem.force_save_queue();
	}
	
	private void load_instance_data()
	{
		// Runs from Start after the first inits and before the UI init; metrics are not loaded
		// here and nothing is flushed.
		if( m_game_paplinko )
		{
			m_game_paplinko.load_instance_data( m_scene_number ); 
		}
		
		if( m_player )
		{
			m_player.load_instance_data( m_scene_number ); 
		}
		
		if( m_collection_set_manager )
		{
			m_collection_set_manager.load_instance_data( m_scene_number ); 
		}
		
		if( m_puzzle_manager )
		{
			m_puzzle_manager.load_instance_data( m_scene_number );
		}
		
		if( m_paplinko_manager )
		{
			m_paplinko_manager.load_instance_data( m_scene_number );
		}
		
		if( m_spawner_paplinko )
		{
			m_spawner_paplinko.load_instance_data( m_scene_number );
		}
		
		if( m_peggle_manager )
		{
			m_peggle_manager.load_instance_data( m_scene_number );
		}
		
		if( m_mission_system )
		{
			m_mission_system.load_instance_data( m_scene_number );
		}
		
		if( m_game_ui_manager )
		{
			m_game_ui_manager.load_instance_data( m_scene_number ); 
		}
		
		if( m_bonus_manager_paplinko )
		{
			m_bonus_manager_paplinko.load_instance_data( m_scene_number );
		}
		
		if( m_background_manager )
		{
			m_background_manager.load_instance_data( m_scene_number ); 
		}
		
		if( m_sound_manager )
		{
			m_sound_manager.load_instance_data(); 
		}
		
		// Static stopper data is restored after every manager.
		BonusItemStopper.load_static_stoppers_stored(m_scene_number);
	}

	private IEnumerator scene_first_render()
	{
		// Waits for the end of the current frame, so the log line and shop panel load come after
		// the first frame is drawn.
		yield return new WaitForEndOfFrame();
		
		Automation.log("----- Main init finished -----");
		
		m_game_ui_manager.load_shop_panel( false );
	}

	private void inmobi_install_tracking( string device_id )
	{
		// Builds a form with the device id and fixed app fields and posts it; Unity's WWW starts
		// the request when constructed, and the result is not read.
		WWWForm form = new WWWForm();
		
		form.AddField( "adv_id", "YOUR_ADVERTISER_ID" );
		form.AddField( "udid", device_id );
		form.AddField( "app_id", "com.dalratec.Paplinko" );
		form.AddField( "platform", "android" );
			
		WWW www = new WWW ("http://ma.mkhoj.com/downloads/trackerV1", form);
	}
}
