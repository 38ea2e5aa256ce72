/*
 * Builds a development-only cheat list. Start maps button labels to actions in a dictionary, and
 * populate_scroll_list turns each pair into a list item whose click runs that action. A button
 * component on the same object shows and hides the list through toggle_menu. Most actions look up
 * game singletons on each call and do nothing when the lookup returns null. The serialized prefabs
 * are instantiated by the bonus cheats, and m_fps_text_mesh shows frame rates pushed by
 * FpsTracker's update event.
 */
using UnityEngine;

// Simple list-based cheat system usable only in development
// Designer -- Use the Inspector to adjust things in here

public class CheatMenu : MonoBehaviour
{
	[SerializeField] private UIScrollList m_scroll_list;
	[SerializeField] private UIListItem m_list_item_prefab;
	/// <summary>
	/// Moved by enable_bucket_spawn, along with its parent.
	/// </summary>
	[SerializeField] private Transform m_spawn_threshold;
	[SerializeField] private BonusItemBallSpill m_ball_spill_prefab;
	[SerializeField] private BonusItemStopper m_stopper_prefab;
	[SerializeField] private BonusItemPointBoost m_point_boost_prefab;
	[SerializeField] private BonusItemPegExplosion m_peg_explosion_prefab;
	/// <summary>
	/// Optional. When it is unassigned, Start subscribes no FPS listener and toggle_fps only flips
	/// tracking.
	/// </summary>
	[SerializeField] private TextMesh m_fps_text_mesh = null;

	/// <summary>
	/// In the editor or a debug build the menu survives scene loads. Anywhere else the object is
	/// switched off here, so Start and Update never run.
	/// </summary>
	private void Awake()
	{
		if( Application.isEditor || Debug.isDebugBuild == true )
		{
			DontDestroyOnLoad( this );
		}
		else
		{
			// Failsafe in case there's one in a release build
			gameObject.SetActive( false );
		}
	}

	private void Start()
	{
		// The button calls back by method name as a string, so renaming toggle_menu breaks the
		// menu without a compile error.
		UIActionBtn menu_button = GetComponent< UIActionBtn >();
		menu_button.scriptWithMethodToInvoke = this;
		menu_button.methodToInvoke = "toggle_menu";

		// Keys are the visible labels. Dictionary.Add throws on a repeated key, so each label must
		// be unique.
		System.Collections.Generic.Dictionary< string, System.Action > func_dict = new System.Collections.Generic.Dictionary< string, System.Action >();

		func_dict.Add( "Copy files int -> ext", copy_internal_files_to_external_storage );
		func_dict.Add( "Toggle FPS", toggle_fps );
		func_dict.Add( "Min Consumables", min_consumables );
		func_dict.Add( "Max Consumables", max_consumables );
		func_dict.Add( "100 Consumables", one_hundred_consumables );
		func_dict.Add( "Incentivized Reward Balls", incentivized_reward_balls );
		func_dict.Add( "Incentivized Reward Mystery Double", incentivized_reward_mystery );
		func_dict.Add( "Reset Mystery Box Cap", BonusItemRandom.debug_reset_mystery_box_cap );
		func_dict.Add( "Reset Mystery Popup Dismiss Cap", MysteryRewardPopup.debug_reset_mystery_box_dismiss_cap );
		func_dict.Add( "Add 1000 Coins", add_coins );
		func_dict.Add( "Add 5 Paplinko Bucks", add_paplinko_bucks );
		// Clear IAP Cooldowns is listed only when this platform flag is true at Start.
		if ( Platforms.IsAmazonUnlocked == true )
		{
			func_dict.Add( "Clear IAP Cooldowns", clear_iap_cooldowns );
		}
		func_dict.Add( "Level Up", level_up );
		func_dict.Add( "Almost Level Up", almost_level_up );
		func_dict.Add( "Enable Bucket Spawn", enable_bucket_spawn );
		func_dict.Add( "Add Puzzle Piece", add_puzzle_piece );
		func_dict.Add( "95% Puzzle", ninety_five_percent_puzzle );
		func_dict.Add( "Finish Curr Puzzle", complete_current_puzzle );
		func_dict.Add( "Slime Toggle", toggle_slimes );
		func_dict.Add( "Ball Spill", ball_spill );
        func_dict.Add( "Stopper", stopper );
		func_dict.Add( "Point Boost", point_boost );
        func_dict.Add( "Peg Explosion", peg_explosion );
		func_dict.Add( "Collect All", collect_all );
		// Each lambda binds a label to a fixed zero-based bucket index, so "Collect Bucket 1"
		// collects bucket 0.
		func_dict.Add( "Collect Bucket 1", () => { collect_bucket(0); } );
		func_dict.Add( "Collect Bucket 2", () => { collect_bucket(1); } );
		func_dict.Add( "Collect Bucket 3", () => { collect_bucket(2); } );
		func_dict.Add( "Collect Bucket 4", () => { collect_bucket(3); } );
		func_dict.Add( "Collect Bucket 5", () => { collect_bucket(4); } );
		func_dict.Add( "Spawn Random Box", spawn_random_box );
		func_dict.Add( "Spawn Random Prize", spawn_random_prize );
		func_dict.Add( "Spawn Rare Prize", spawn_rare_prize );
		func_dict.Add( "Spawn Puzzle Piece", spawn_puzzle_piece );
		func_dict.Add( "Spawn Slime", spawn_slime );
		func_dict.Add( "Spawn Prizeline 1", () => { spawn_prizeline(0); } );
		func_dict.Add( "Unlock Everything", unlock_everything );
		func_dict.Add( "Trade In Prizeline 1", trade_in_prizeline_1 );
		func_dict.Add( "Increase Multiplier", increase_multiplier );
		func_dict.Add( "Reset Multiplier", reset_multiplier );
		func_dict.Add( "Reset GameCenter", reset_game_center_achievements );
		func_dict.Add( "Fake Save Corrupt", fake_save_file_corruption );
		func_dict.Add( "Show welcome interstitial", show_welcome_interstitial );
		func_dict.Add( "Show out of balls interstitial", show_oor_interstitial );
		func_dict.Add( "Refresh Banner", refresh_banner );
		func_dict.Add( "Begin Restricted Drop", begin_automated_ball_drop_restricted );
		func_dict.Add( "Begin Infinite Drop", begin_automated_ball_drop_infinite );
		func_dict.Add( "Begin Restricted Launch", begin_automated_ball_launch_restricted );
		func_dict.Add( "Begin Infinite Launch", begin_automated_ball_launch_infinite );
		func_dict.Add( "End Ball Automation", end_automated_ball_drop );

		populate_scroll_list( m_scroll_list, func_dict );

		// Selects the first entry and then hides the list, so the menu starts closed until the
		// button is pressed.
		m_scroll_list.SetSelectedItem(0);
		m_scroll_list.gameObject.SetActive( false );

		// FPS tracking starts off and toggle_fps turns it on, while file logging is set up here in
		// every case.
		FpsTracker.Instance.FPSTrackingEnabled = false;
		FpsTracker.Instance.enable_fps_logging_to_file( "FpsSamples.csv" );
		if ( m_fps_text_mesh != null )
		{
			m_fps_text_mesh.gameObject.SetActive( false );
			// The listener is hooked up only when there is a text mesh to write to.
			FpsTracker.Instance.on_fps_update_event += fps_update_event_listener;
		}

		// Records in save data that the cheat menu has started.
		SaveSystem.SetBool( "cheats::has_used_cheat_menu", true );
	}

	private void Update()
	{
	}

	/// <summary>
	/// Creates a GameObject named CheatList holding a UIScrollList. view_x and view_y set its
	/// viewable area, and position is local to the parent's transform.
	/// </summary>
	public UIScrollList create_scroll_list( GameObject parent, Vector3 position, int view_x, int view_y )
	{
		GameObject list_game_object = new GameObject( "CheatList" );
		UIScrollList list = list_game_object.AddComponent< UIScrollList >();

		list.viewableArea.x = view_x;
		list.viewableArea.y = view_y;
		// Vertical list aligned to the top
		list.orientation = UIScrollList.ORIENTATION.VERTICAL;
		list.alignment = UIScrollList.ALIGNMENT.LEFT_TOP;

		list_game_object.transform.parent = parent.transform;
		list_game_object.transform.localPosition = position;

		return list;
	}

	/// <summary>
	/// Makes one item per dictionary entry, so an empty dictionary leaves the list empty.
	/// </summary>
	public void populate_scroll_list( UIScrollList scroll_list, System.Collections.Generic.Dictionary< string, System.Action > function_dictionary )
	{
		foreach( var pair in function_dictionary )
		{
			create_scroll_list_item( scroll_list, pair.Key, pair.Value );
		}
	}

	/// <summary>
	/// Instantiates the item prefab through m_scroll_list, stores method as the item's click
	/// action, and writes text into each direct child that has a TextMesh. Grandchildren are not
	/// searched.
	/// </summary>
	public UIListItem create_scroll_list_item( UIScrollList scroll_list, string text, System.Action method )
	{
		UIListItem item = (UIListItem)m_scroll_list.CreateItem( m_list_item_prefab.gameObject );

		item.actionToInvoke = method;
		foreach ( Transform child in item.gameObject.transform )
		{
			TextMesh mesh = child.GetComponent<TextMesh>();
			if ( mesh != null )
			{
				mesh.text = text;
			}
		}

		return item;
	}

	public void toggle_menu()
	{
		// Uses activeInHierarchy, so a list under an inactive parent reads as hidden and this call
		// activates it.
		m_scroll_list.gameObject.SetActive( !m_scroll_list.gameObject.activeInHierarchy );
	}

	public void copy_internal_files_to_external_storage()
	{
		DeviceUtilities.copy_internal_files_to_external_storage( null, null );
	}

	public void toggle_fps()
	{
		FpsTracker.Instance.FPSTrackingEnabled = !FpsTracker.Instance.FPSTrackingEnabled;
		if ( m_fps_text_mesh != null )
		{
			// Keeps the text mesh visible only while tracking is on.
			m_fps_text_mesh.gameObject.SetActive( FpsTracker.Instance.FPSTrackingEnabled );
		}
	}

	private void fps_update_event_listener( int FPS )
	{
		if ( m_fps_text_mesh != null )
		{
			// The "00" format pads to at least two digits: 7 becomes "07 FPS" and 120 stays "120
			// FPS".
			m_fps_text_mesh.text = FPS.ToString("00") + " FPS";
		}
	}

	public void min_consumables()
	{
		Player player = Player.get_instance();

		if (player != null)
		{
			// Passes the count minus one, so with 40 consumables it asks to remove 39.
			player.decrement_current_consumable(player.get_current_consumable_count() - 1);
		}
	}

	public void max_consumables()
	{
		Player player = Player.get_instance();

		if ( player != null )
		{
			player.increment_current_consumable( 9999, true, true );
		}
	}

	public void one_hundred_consumables()
	{
		Player player = Player.get_instance();

		if ( player != null )
		{
			player.increment_current_consumable( 100, false, true );
		}
	}

	public void incentivized_reward_balls()
	{
		IncentiveRewardBalls.Instance.on_success( 6 );
	}

	public void incentivized_reward_mystery()
	{
		IncentiveRewardMysteryBox.Instance.on_success( 1 );
	}

	public void add_coins()
	{
		Player player = Player.get_instance();

		if ( player != null )
		{
			// Adds 1000 of the bonus currency that the menu labels as coins.
			player.change_current_bonus_currency( 1000, false, false, true );
		}
	}

	public void add_paplinko_bucks()
	{
		Player player = Player.get_instance();

		if ( player != null )
		{
			player.change_current_premium_currency( 5, true );
		}
	}

	private void clear_iap_cooldowns()
	{
		// Skips null or empty offer ids and ids with no matching offer.
		foreach ( var offer_id in IAPManager.Instance.all_offer_ids )
		{
			if ( string.IsNullOrEmpty( offer_id ) == false )
			{
				IAPOffer offer = IAPManager.Instance.get_offer_by_offer_id( offer_id );
				if ( offer != null )
				{
					// A cooldown is a timer named after the offer with "_Cooldown" appended, so an
					// offer named X clears the timer "X_Cooldown".
					CoreTech.TimerManager.clear_timer( offer.Name + "_Cooldown" );
				}
			}
		}
	}

	public void level_up()
	{
		Player player = Player.get_instance();

		if ( player != null )
		{
			// Grants get_xp_to_next() XP in a single call.
			player.gain_xp( player.get_xp_to_next(), false );
		}
	}

	public void almost_level_up()
	{
		Player player = Player.get_instance();

		if ( player != null )
		{
			// With 500 to next and 120 current this grants 379. The guard skips the call when the
			// gap is one XP or less.
			var xp_needed = player.get_xp_to_next() - player.get_current_xp() - 1.0f;

			if (xp_needed > 0.0f)
			{
				player.gain_xp( xp_needed, false );
			}
		}
	}

	public void enable_bucket_spawn()
	{
		// Fixed local values: the threshold moves relative to its parent, and the parent is itself
		// repositioned and rescaled.
		m_spawn_threshold.localPosition = new Vector3( 0, -12.36f, 0 );
		m_spawn_threshold.parent.localPosition = new Vector3( 0, 2.46f, 0 );
		m_spawn_threshold.parent.localScale = new Vector3( 2.0f, 1.0127f, 0.777089f );
	}

	public void add_puzzle_piece()
	{
		if( PuzzleManager.get_instance() != null )
		{
			// The piece is calculated before it is redeemed, and each pair of calls adds one
			// piece.
			PuzzleManager.get_instance().calculate_current_puzzle_piece();
			PuzzleManager.get_instance().redeem_current_puzzle_piece();
		}
	}

	public void ninety_five_percent_puzzle()
	{
		if( PuzzleManager.get_instance() != null )
		{
			// The remaining fraction times 95, truncated. At a completion ratio of 0.5 this gives
			// 47 redeem passes.
			int pieces = (int)((1.0f - PuzzleManager.get_instance().get_completion_ratio()) * 95);

			for( int i = 0; i < pieces; i++ )
			{
				PuzzleManager.get_instance().calculate_current_puzzle_piece();
				PuzzleManager.get_instance().redeem_current_puzzle_piece();
			}
		}
	}

	public void complete_current_puzzle()
	{
		if( PuzzleManager.get_instance() != null )
		{
			// At a completion ratio of 0.25, 0.75 * 100 gives 75 passes.
			int pieces = (int)((1.0f - PuzzleManager.get_instance().get_completion_ratio()) * 100);

			for( int i = 0; i < pieces; i++ )
			{
				PuzzleManager.get_instance().calculate_current_puzzle_piece();
				PuzzleManager.get_instance().redeem_current_puzzle_piece();
			}
		}
	}

	public void ball_spill()
	{
		// Each use creates a fresh instance of the prefab and activates its bonus at once.
		BonusItemBallSpill spill = Instantiate( m_ball_spill_prefab ) as BonusItemBallSpill;
		spill.activate_bonus();
		Destroy( spill.gameObject ); // Garbage collection cheat
	}

	public void stopper()
	{
		BonusItemStopper stopper = Instantiate( m_stopper_prefab ) as BonusItemStopper;
		stopper.activate_bonus();
		Destroy( stopper.gameObject ); // Garbage collection cheat
	}

	public void point_boost()
	{
		// Unlike the spill and stopper cheats, this instance is left in place after activation.
		BonusItemPointBoost boost = Instantiate( m_point_boost_prefab ) as BonusItemPointBoost;
		boost.activate_bonus();
	}

	public void spawn_peg( PeggleManager.SpecialPeggleTypes type )
	{
		PeggleManager man = PeggleManager.get_instance();
		// There is no null check here, so this needs a PeggleManager instance to exist.
		man.turn_on_random_peggle_of_type( type );
	}

	public void toggle_slimes()
	{
		// The cast throws if the current GameBase is not a GamePaplinko.
		GamePaplinko game = ( GamePaplinko )GameBase.get_instance();
		game.DEBUG_TOGGLE_SLIME_SPAWNING();
	}

	public void peg_explosion()
	{
		BonusItemPegExplosion cheat = Instantiate(m_peg_explosion_prefab) as BonusItemPegExplosion;
		cheat.activate_bonus();
	}

	public void collect_all()
	{
		if( SpawnerPaplinko.get_instance_paplinko() != null )
		{
			// Collects every bucket without the miss penalty.
			SpawnerPaplinko.get_instance_paplinko().collect_all_no_miss_penalty();
		}
	}

	public void collect_bucket( int index )
	{
		SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
		// Runs only when a spawner exists and MathHelper.within accepts the index. The menu passes
		// 0 to 4.
		if( spawner != null && MathHelper.within( index, 0, 5 ) == true )
		{
			spawner.collect_item_in_bucket( index );
		}
	}

	public void spawn_random_box()
	{
		if( SpawnerPaplinko.get_instance_paplinko() != null )
		{
			// Random.Range with int arguments excludes the upper bound, so one of buckets 0 to 4
			// is emptied to make room before the mystery box spawns.
			int id = Random.Range( 0, 5 );
			SpawnerPaplinko.get_instance_paplinko().collect_item_in_bucket( id );
			SpawnerPaplinko.get_instance_paplinko().spawn_item( ItemBase.ItemType.ITEM_BONUS, 0, ItemPaplinko.MYSTERY_BOX_ITEM_IDENTIFIER, true, true, true );
		}
	}

	public void spawn_random_prize()
	{
		if( SpawnerPaplinko.get_instance_paplinko() != null )
		{
			int id = Random.Range( 0, 5 );
			// Frees a random bucket from 0 to 4 before asking for the prize.
			SpawnerPaplinko.get_instance_paplinko().collect_item_in_bucket( id );

			if( CollectionSetManager.get_instance() != null )
			{
				CollectionSetManager.get_instance().create_random_prize( true, false );
			}
		}
	}

	public void spawn_prizeline( int index )
	{
		SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
		CollectionSetManager prize_man = CollectionSetManager.get_instance();
		// Needs both managers. If either is missing, nothing is cleared or spawned.
		if( spawner == null || prize_man == null )
		{
			return;
		}

		// Clear current spawner so we have a place to spawn prizes
		for( int i = 0; i < 5; i++ )
		{
			spawner.collect_item_in_bucket( i );
		}

		// Spawn some prizes.
		foreach ( CollectionSetManager.RarityTypes prize_rarity in System.Enum.GetValues( typeof( CollectionSetManager.RarityTypes ) ) )
		{
			// Creates one prize per RarityTypes value, all from collection index, so adding a
			// rarity adds a prize here.
			prize_man.create_prize_with_collection_id_and_prize_rarity( index, prize_rarity );
		}
	}

	public void spawn_rare_prize()
	{
		if( SpawnerPaplinko.get_instance_paplinko() != null )
		{
			int id = Random.Range( 0, 5 );
			// Frees a random bucket, then requests a VERY_RARE prize.
			SpawnerPaplinko.get_instance_paplinko().collect_item_in_bucket( id );

			if( CollectionSetManager.get_instance() != null )
			{
				CollectionSetManager.get_instance().create_random_prize_of_rarity( CollectionSetManager.RarityTypes.VERY_RARE );
			}
		}
	}

	public void spawn_puzzle_piece()
	{
		if( SpawnerPaplinko.get_instance_paplinko() != null )
		{
			int id = Random.Range( 0, 5 );
			SpawnerPaplinko.get_instance_paplinko().collect_item_in_bucket( id );

			if( PuzzleManager.get_instance() != null )
			{
				// Picks the piece on the current puzzle before the spawner creates a puzzle item.
				PuzzleManager.get_instance().get_current_puzzle().calculate_current_puzzle_piece();
			}

			SpawnerPaplinko.get_instance_paplinko().spawn_random_item_of_type( ItemBase.ItemType.ITEM_PUZZLE );
		}
	}

	public void spawn_slime()
	{
		if( SpawnerPaplinko.get_instance_paplinko() != null )
		{
			int id = Random.Range( 0, 5 );
			// Frees a random bucket from 0 to 4 before the bonus spawn.
			SpawnerPaplinko.get_instance_paplinko().collect_item_in_bucket( id );
			SpawnerPaplinko.get_instance_paplinko().spawn_item( ItemBase.ItemType.ITEM_BONUS, 0, false, false, false );
		}
	}

	public void unlock_everything()
	{
		// Set level to the last level.
		Player player = Player.get_instance();
		if( player != null )
		{
			// Grants a full level's XP on each pass until the level reaches 27, so it relies on
			// each gain_xp call raising the level.
			while( player.get_current_level() < 27 )
			{
				player.gain_xp( Player.get_instance().get_xp_to_next(), false );
			}
		}

		// Solve all the puzzles
		PuzzleManager puzzle_man = PuzzleManager.get_instance();
		// Unity's object-to-bool conversion is false for a null or destroyed manager.
		if( puzzle_man )
		{
			// Six passes. Each one completes the current puzzle with the same 100-based piece
			// count as complete_current_puzzle, then makes the next uncompleted puzzle current.
			for( int i = 0; i < 6; ++i )
			{
				// recalculate puzzle/set current
				int pieces = (int)((1.0f - puzzle_man.get_completion_ratio()) * 100);
				for( int j = 0; j < pieces; j++ )
				{
					puzzle_man.calculate_current_puzzle_piece();
					puzzle_man.redeem_current_puzzle_piece();
				}
				puzzle_man.set_next_uncompleted_puzzle_as_current();
			}
		}
	}

	private void trade_in_prizeline_1()
	{
		CollectionSetManager man = CollectionSetManager.get_instance();
		if( man )
		{
			// Always takes the first collection set, so an empty collection throws here.
			CollectionSet cs = man.get_collection_sets()[0];
			cs.trade_in_tier( true );
		}
	}

	private void increase_multiplier()
	{
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		if( game )
		{
			// Adds 1 to the score multiplier and passes true as the second argument.
			game.add_to_score_multiplier( 1, true );
		}
	}

	private void reset_multiplier()
	{
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		if( game )
		{
			game.reset_multiplier();
			// Refreshes the display after the reset so the shown value matches.
			game.update_multiplier_display();
		}
	}

	public void reset_game_center_achievements()
	{
		// Attempted only for an authenticated local user, and the reset result is ignored.
		if( Social.localUser.authenticated == true )
		{
			UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ResetAllAchievements( resetResult => {  } );
		}
	}

	/// <summary>
	/// Zeroing the run counter is the whole cheat, and no other key is touched.
	/// </summary>
	private void fake_save_file_corruption()
	{
		// This is the same key that GCProfilerScript names NUMBER_OF_RUNS_KEY.
		PlayerPrefs.SetInt( "GameBase::number_of_runs", 0 );
	}

	private void show_welcome_interstitial()
	{
		AdSystemForPaplinko.show_game_launch_interstitial();
	}

	private void show_oor_interstitial()
	{
		AdSystemForPaplinko.show_out_of_resource_interstitial();
	}

	private void refresh_banner()
	{
		AdSystem.next_banner();
	}

	private void begin_automated_ball_drop_restricted()
	{
		// The bool picks the variant: false for restricted, true for infinite, in both the DROP
		// and LAUNCH modes.
		PaplinkoManager.get_instance().begin_ball_automation(PaplinkoManager.AUTOMATED_MODE.DROP, false);
	}

	private void begin_automated_ball_drop_infinite()
	{
		PaplinkoManager.get_instance().begin_ball_automation(PaplinkoManager.AUTOMATED_MODE.DROP, true);
	}

	private void begin_automated_ball_launch_restricted()
	{
		PaplinkoManager.get_instance().begin_ball_automation(PaplinkoManager.AUTOMATED_MODE.LAUNCH, false);
	}

	private void begin_automated_ball_launch_infinite()
	{
		PaplinkoManager.get_instance().begin_ball_automation(PaplinkoManager.AUTOMATED_MODE.LAUNCH, true);
	}

	private void end_automated_ball_drop()
	{
		// Ends automation whichever mode started it.
		PaplinkoManager.get_instance().end_ball_automation();
	}
}
