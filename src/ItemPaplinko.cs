/*
 * A collectible item that lands in a Paplinko bucket. init plays optional spawn effects, can drop
 * the item in from an offset, and then runs a grow-and-shrink scale pop, after which the item
 * becomes redeemable. resolve_object grants the reward for the item's type. It then either hands
 * off to the base class or flies the item as a pop-up to a UI destination, hiding its renderers
 * while other panels are open. The puzzle piece count is kept in SaveSystem until the item is
 * collected, and the bucket index is written and read as a 16-bit value.
 */
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System; // Required for Action

using Random = UnityEngine.Random;

public class ItemPaplinko : ItemBase {

    /// <summary>
    /// Only can_spawn compares against this value, to apply the daily mystery box cap.
    /// </summary>
    public const int MYSTERY_BOX_ITEM_IDENTIFIER = 8; // In the tsv file of items.

    /// <summary>
    /// init adds this to Time.time, so can_be_collected stays false for at least one second even if
    /// the scale pop has already finished.
    /// </summary>
    private const float TIME_BEFORE_COLLECTION = 1.0f;
    /// <summary>
    /// The SmoothDamp smooth times for the rainbow and item drops, and the length of each of the
    /// two scale legs in init_scale, which works out to 1 / 0.25 = 4 units of t per second.
    /// </summary>
    private const float TIME_TO_MOVE_RAINBOW = 0.35f;
    private const float TIME_TO_MOVE = 1.3f;
    private const float HALF_TIME_TO_SCALE = 0.25f;

    /// <summary>
    /// NONE sends collection through base.resolve_object. Any other value turns the item into a
    /// pop-up that flies to this location.
    /// </summary>
    [SerializeField] private PopUpDescriptions.DestinationLocations m_destination = PopUpDescriptions.DestinationLocations.MENU_BUTTON;
    [SerializeField] private bool m_does_let_score_display_on_collect = true;
    [SerializeField] private bool m_go_to_center_first;
    [SerializeField] private bool m_stop_particle_system_upon_collection;
    [SerializeField] private GameObject m_collection_effect;
    [SerializeField] private GameObject m_delayed_collection_effect;
    /// <summary>
    /// When true and the game has started, the item drops from m_start_relative_position, and any
    /// special bucket effect waits until the rainbow has finished moving.
    /// </summary>
    [SerializeField] private bool m_move_to_bucket_on_spawn;
    /// <summary>
    /// The peak multiplier of the scale pop. For example, a scale of 1 grows toward 1.25 and then
    /// returns toward 1.
    /// </summary>
    [SerializeField] private float m_max_scale_for_scale = 1.25f;
    [SerializeField] private GameObject m_start_particle_pop_up;
    [SerializeField] private GameObject m_prize_time_rainbow;
    [SerializeField] private float m_time_to_delay_collection_effect = 2.0f;
    /// <summary>
    /// Offset from the item's resting localPosition where the drop starts. The rainbow also starts
    /// from this offset.
    /// </summary>
    [SerializeField] private Vector3 m_start_relative_position = Vector3.zero;
    [SerializeField] private SoundItemPaplinko.SoundEnum m_start_sound = SoundItemPaplinko.SoundEnum.SOUND_NONE;
    /// <summary>
    /// Inclusive upper bound of the random number of puzzle pieces given.
    /// </summary>
    [SerializeField] private int m_max_puzzle_pieces_on_collect = 5;

    private GameObject m_start_particle_pop_up_instance;
    private GameObject m_prize_time_rainbow_instance;
    private TrailRenderer m_rainbow_trail;
    /// <summary>
    /// Stays -1 until init or load_game_specific_data sets it.
    /// </summary>
    private int m_paplinko_bucket = -1;
    /// <summary>
    /// Set by resolve_object. The drop and scale coroutines check it, so collection stops their
    /// animation early.
    /// </summary>
    private bool m_item_collected;
    /// <summary>
    /// Absolute Time.time threshold used by can_be_collected.
    /// </summary>
    private float m_real_time_before_collection;
    /// <summary>
    /// Stored by play_particle_effect_in_bucket and played either at once or at the end of
    /// move_rainbow_to_bucket.
    /// </summary>
    GameObject m_special_particle_effect_prefab;

    /// <summary>
    /// Mirrored in SaveSystem, so re-initialising an uncollected puzzle item reuses the same count
    /// instead of rolling again.
    /// </summary>
    private int m_puzzle_pieces_to_give;

    // The static event is here so game side doesn't have to subscribe to each item event when it spawns.
    public static event Action<ItemPaplinko, ItemCollectSource> on_item_collected_event;

    /// <summary>
    /// Base init runs first. The item is then kept unredeemable until init_scale finishes.
    /// </summary>
    public void init( LinkedListNode<ItemBase> nref, int paplinko_bucket ) {
        init ( nref );
        m_can_be_redeemed = false;
        m_paplinko_bucket = paplinko_bucket;

        m_real_time_before_collection = Time.time + TIME_BEFORE_COLLECTION;

        // The trail stays off during the drop and scale, and init_scale turns it on afterwards.
        m_rainbow_trail = GetComponentInChildren<TrailRenderer>();
        if ( m_rainbow_trail != null ) {
            m_rainbow_trail.enabled = false;
        }

        // Ensures init_scale is started exactly once, either at the end of this method or by
        // move_to_bucket after the drop.
        bool dropping_to_bucket = false;
        // Spawn effects, sound and the drop happen only once the game has started. Otherwise the
        // item only gets the scale pop.
        if ( GamePaplinko.has_game_started() ) {
            if ( m_start_particle_pop_up ) {
                // The pop-up effect is not parented. It is destroyed either when init_scale
                // finishes or when one of the seven listed panels opens, whichever comes first.
                m_start_particle_pop_up_instance = ( GameObject )Instantiate( m_start_particle_pop_up );
                GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
                if ( game_ui_manager ) {
                    game_ui_manager.register_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_HELP );
                    game_ui_manager.register_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_SHOP );
                    game_ui_manager.register_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PRIZE );
                    game_ui_manager.register_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PUZZLE );
                    game_ui_manager.register_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_OPTIONS );
                    game_ui_manager.register_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PUZZLE_MENU );
                    game_ui_manager.register_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS );
                }
            }
            
            // Start up effects which move are here.
            if ( m_prize_time_rainbow ) {
                // Parenting, zeroing the local position and unparenting again places the rainbow
                // at the item's world position while leaving it free of the item's transform.
                // After that, its localPosition is a world position.
                m_prize_time_rainbow_instance = ( GameObject )Instantiate( m_prize_time_rainbow );
                m_prize_time_rainbow_instance.transform.parent = transform;
                m_prize_time_rainbow_instance.transform.localPosition = Vector3.zero;
                m_prize_time_rainbow_instance.transform.parent = null;
            }

            // Start sound.
            if ( m_start_sound != SoundItemPaplinko.SoundEnum.SOUND_NONE ) {
                SoundManagerPaplinko.play_sound_static( m_start_sound );
            }

            if ( m_move_to_bucket_on_spawn ) {
                // Both coroutines run side by side. move_rainbow_to_bucket exits at once if no
                // rainbow was created.
                StartCoroutine( move_rainbow_to_bucket() );
                StartCoroutine( move_to_bucket() );

                // init_scale is not started below in this case. move_to_bucket
                // starts init_scale itself once the drop ends.
                dropping_to_bucket = true;
            }
        }

        if ( m_item_type == ItemType.ITEM_PUZZLE ) {

            // A nonzero saved value is reused. resolve_object writes 0 back after redeeming, which
            // forces a new roll next time.
            m_puzzle_pieces_to_give = SaveSystem.GetInt( "itmPplnko::puzzle_pieces_to_give", 0 );
            if ( m_puzzle_pieces_to_give < 1 ) {

                PuzzleManager puzzle_manager = PuzzleManager.get_instance();
                if ( puzzle_manager ) {
                    int remaining_pieces = puzzle_manager.remaining_pieces_for_current_puzzle();
                    // With no remaining pieces, the count stays 0 and is saved as 0. The displayed
                    // text then shows 1.
                    if ( remaining_pieces != 0 ) {

                        // The integer form of Random.Range excludes its maximum, hence the +1. For
                        // example, with a max of 5 and 3 pieces remaining, a roll of 4 is clamped
                        // to 3.
                        m_puzzle_pieces_to_give = Random.Range( 1, m_max_puzzle_pieces_on_collect + 1 );
                        if ( m_puzzle_pieces_to_give > remaining_pieces ) {
                            m_puzzle_pieces_to_give = remaining_pieces;
                        }
                    }
                }

                // Saved even when the count is 0 or no PuzzleManager exists.
                SaveSystem.SetInt( "itmPplnko::puzzle_pieces_to_give", m_puzzle_pieces_to_give );
            }

            set_puzzle_piece_count_text();
        }

        if ( !dropping_to_bucket ) {
            StartCoroutine( init_scale() );
        }
    }

    /// <summary>
    /// When a TextMesh child exists, this raises the stored count to at least 1. That raised value
    /// is the one resolve_object later redeems.
    /// </summary>
    public void set_puzzle_piece_count_text() {
        TextMesh text_mesh = GetComponentInChildren<TextMesh>();
        if ( text_mesh ) {
            if ( m_puzzle_pieces_to_give < 1 ) {
                m_puzzle_pieces_to_give = 1;
            }
            text_mesh.text = m_puzzle_pieces_to_give.ToString();
        }
    }

    /// <summary>
    /// With a spawn drop, the effect is deferred to the end of move_rainbow_to_bucket so it appears
    /// once the rainbow reaches the bucket.
    /// </summary>
    public void play_particle_effect_in_bucket( GameObject particle_effect_prefab ) {
        m_special_particle_effect_prefab = particle_effect_prefab;
        if ( !m_move_to_bucket_on_spawn ) {
            play_special_particle_effect();
        }
    }

    /// <summary>
    /// First destroys the game object of every ParticleSystem found by GetComponentsInChildren. The
    /// new instance's localPosition is read while it is unparented, i.e. its world spawn position,
    /// and reapplied after parenting so the prefab's position becomes an offset from the item.
    /// </summary>
    void play_special_particle_effect() {
        if ( m_special_particle_effect_prefab ) {
            // Remove all parented particle System children.
            ParticleSystem[] particle_systems = gameObject.GetComponentsInChildren<ParticleSystem>();
            for ( int i = 0; i < particle_systems.Length; ++i ) {
                Destroy( particle_systems[i].gameObject );
            }
            
            GameObject instance = ( GameObject )Instantiate( m_special_particle_effect_prefab );
            Vector3 pos = instance.transform.localPosition;
            instance.transform.parent = transform;
            instance.transform.localPosition = pos;
        }
    }

    IEnumerator move_rainbow_to_bucket() {

        if ( m_prize_time_rainbow_instance == null ) { yield break; }

        // Subtracting (0,0,-0.5) adds 0.5 to z. The rainbow starts at its spawn point plus the
        // start offset and ends 2.5 units below its spawn point, at that same z.
        Vector3 start_destination = m_prize_time_rainbow_instance.transform.localPosition + m_start_relative_position - new Vector3( 0,0,-0.5f );
        Vector3 final_destination = m_prize_time_rainbow_instance.transform.localPosition - new Vector3( 0, 2.5f, -0.5f );
        // Velocity is seeded at -1 so the loop condition holds on the first frame. The loop then
        // runs until the downward speed drops below 0.4 as SmoothDamp settles, or until the item
        // is collected, and the rainbow is then snapped to the end point.
        Vector3 velocity = new Vector3( 0, -1.0f, 0 );

        m_prize_time_rainbow_instance.transform.localPosition = start_destination;
        while ( !m_item_collected && velocity.y <= -0.4f ) {
            m_prize_time_rainbow_instance.transform.localPosition = Vector3.SmoothDamp( m_prize_time_rainbow_instance.transform.localPosition, final_destination, ref velocity, TIME_TO_MOVE_RAINBOW );
            yield return new WaitForEndOfFrame();
        }

        m_prize_time_rainbow_instance.transform.localPosition = final_destination;

        if ( m_special_particle_effect_prefab ) {
            play_special_particle_effect();
        }
    }

    /// <summary>
    /// The item is moved to its rest position plus the offset and eased back down. It is snapped to
    /// the rest position when it slows or is collected, and init_scale is then started, which is
    /// the only place it starts when dropping.
    /// </summary>
    IEnumerator move_to_bucket() {
        Vector3 start_destination = transform.localPosition + m_start_relative_position;
        Vector3 final_destination = transform.localPosition;
        Vector3 velocity = new Vector3( 0, -1.0f, 0 );

        transform.localPosition = start_destination;
        while ( !m_item_collected && velocity.y <= -0.4f ) {
            transform.localPosition = Vector3.SmoothDamp( transform.localPosition, final_destination, ref velocity, TIME_TO_MOVE );
            yield return new WaitForEndOfFrame();
        }

        transform.localPosition = final_destination;

        StartCoroutine( init_scale() );
    }

    /// <summary>
    /// Two legs: the first lerps from the current scale toward scale × m_max_scale_for_scale, then
    /// the ends are swapped and the second lerps back. Because t is advanced after each yield, the
    /// last applied t is below 1, so each leg stops just short of its target. If the item is
    /// already collected, both legs are skipped.
    /// </summary>
    IEnumerator init_scale() {
        Vector3 start_scale = transform.localScale;
        Vector3 end_scale = start_scale * m_max_scale_for_scale;
        float inverse_half_time = ( 1.0f / HALF_TIME_TO_SCALE );

        // Start the item off small and then grow it to slightly larger and back down to its stationary size.
        if ( !m_item_collected ) {
            for ( int i = 0; i < 2; i++ ) {
                for ( float t = 0; t < 1.0f; ) {
                    transform.localScale = Vector3.Lerp( start_scale, end_scale, t );
                    yield return new WaitForEndOfFrame();
                    t += inverse_half_time * Time.deltaTime;
                }
                end_scale = start_scale;
                start_scale = transform.localScale;
            }
        }

        // The item becomes redeemable here. can_be_collected still also waits for the one-second
        // threshold.
        m_can_be_redeemed = true;

        ParticleSystem particle_system = GetComponentInChildren<ParticleSystem>();
        if ( particle_system != null ) {
            particle_system.Play( true );
        }

        if ( m_rainbow_trail != null ) {
            m_rainbow_trail.enabled = true;
        }

        // Removes the start-up delegates registered in init, so the pop-up effect is no longer
        // torn down by panel changes once it has been destroyed below.
        GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if ( game_ui_manager ) {
            game_ui_manager.unregister_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_HELP );
            game_ui_manager.unregister_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_SHOP );
            game_ui_manager.unregister_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PRIZE );
            game_ui_manager.unregister_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PUZZLE );
            game_ui_manager.unregister_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_OPTIONS );
            game_ui_manager.unregister_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PUZZLE_MENU );
            game_ui_manager.unregister_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS );
        }

        if ( m_start_particle_pop_up_instance != null ) {
            Destroy( m_start_particle_pop_up_instance );
            m_start_particle_pop_up_instance = null;
        }

        // The rainbow is destroyed here whether or not it is still moving.
        if ( m_prize_time_rainbow_instance != null ) {
            Destroy( m_prize_time_rainbow_instance );
        }
    }
    /// <summary>
    /// Registered for seven panels in init. The first panel change unregisters all seven and
    /// destroys the start-up pop-up, so later panel changes do nothing.
    /// </summary>
    void change_panel_destroy_start_up() {
        GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if ( game_ui_manager ) {
            game_ui_manager.unregister_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_HELP );
            game_ui_manager.unregister_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_SHOP );
            game_ui_manager.unregister_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PRIZE );
            game_ui_manager.unregister_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PUZZLE );
            game_ui_manager.unregister_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_OPTIONS );
            game_ui_manager.unregister_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_PUZZLE_MENU );
            game_ui_manager.unregister_panel_change_delegate( change_panel_destroy_start_up, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS );
        }

        if ( m_start_particle_pop_up_instance != null ) {
            Destroy( m_start_particle_pop_up_instance );
            m_start_particle_pop_up_instance = null;
        }
    }

    public override void save_game_specific_data( BinaryWriter writer ) {
        // Written as Int16, and load_game_specific_data reads it back as Int16, so the width and
        // order of the two must match.
        writer.Write( ( Int16 )m_paplinko_bucket );
    }

    /// <summary>
    /// Reads the bucket index and reparents the item under that bucket's spawn parent. Any
    /// exception from the read or the spawner lookup destroys the item instead.
    /// </summary>
    public override void load_game_specific_data( BinaryReader reader ) {
        try {

            m_paplinko_bucket = reader.ReadInt16();

            // Parent the item to the correct bucket.
            SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
            transform.parent = spawner.get_item_spawn_parent( m_paplinko_bucket ).transform;
        }
        catch ( Exception ) {
            // If basic types don't match what they previously were, destroy game object to avoid crash.
            Destroy( gameObject ); // Destroy the game object.
        }
    }

    public override bool can_spawn() {
        // A negative cap means mystery boxes are unlimited. With a cap of 3 and 3 already
        // collected in the time limit, 3 > 3 is false, so the box can't spawn.
        if ( get_item_identifier() == MYSTERY_BOX_ITEM_IDENTIFIER && ABVariables.MYSTERY_BOX_DAILY_CAP.Value >= 0 ) {
            return ( ABVariables.MYSTERY_BOX_DAILY_CAP.Value > BonusItemRandom.TimesCollectedInTimeLimit );
        } else {
            return true;
        }
    }

    public int get_paplinko_bucket() {
        return m_paplinko_bucket;
    }

    public bool get_does_let_score_display_on_collect() {
        return m_does_let_score_display_on_collect;
    }
    public override bool can_be_collected() {
        // Both the end of the scale pop and the one-second delay after init are required.
        return m_can_be_redeemed && Time.time > m_real_time_before_collection;
    }
    /// <summary>
    /// The order of steps is: raise the static event, grant XP, mark the item collected, apply the
    /// reward for its type, then either base resolution or pop-up flight.
    /// </summary>
    public override void resolve_object( bool wait, ItemCollectSource collect_source = ItemCollectSource.Bucket ) {

        if ( on_item_collected_event != null ) {
            on_item_collected_event( this, collect_source );
        }

        // XP
        Player player = Player.get_instance();
        if ( player ) {
            player.gain_xp( get_xp_value(), true );
        }

        // Setting this ends any running drop loops and makes init_scale skip its scaling.
        m_item_collected = true;

        switch ( m_item_type ) {
            case ItemType.ITEM_CURRENCY:

                if ( player ) {
                    player.change_current_bonus_currency( m_item_identifier, false, true, false );
                }

                break;

            case ItemType.ITEM_PRIZE:

                // Increment # in collection.
                CollectionSetManager collection_manager = CollectionSetManager.get_instance();
                if ( collection_manager ) {
                    // For prizes, the item identifier is also the rarity. VERY_RARE selects the
                    // rare collection sound.
                    collection_manager.increment_prize( m_collection_identifier, ( CollectionSetManager.RarityTypes )m_item_identifier, 1, wait );
                }

                if ( m_item_identifier == (int)CollectionSetManager.RarityTypes.VERY_RARE ) {
                    SoundManagerPaplinko.play_sound_static( SoundItemPaplinko.SoundEnum.SOUND_RARE_PRIZE_COLLECTED );
                }
                else {
                    SoundManagerPaplinko.play_sound_static( SoundItemPaplinko.SoundEnum.SOUND_PRIZE_COLLECTED );
                }
                // Remove floater effect.
                foreach ( Transform tr in transform ) {
                    if ( tr != null && tr.GetComponent<TrailRenderer>() == null )
                        Destroy( tr.gameObject );
                }

                break;

            case ItemType.ITEM_BONUS:

                BonusItem bonus_item = gameObject.GetComponent<BonusItem>();
                if ( bonus_item != null ) {
                    BonusItemWithGenericReward bonus_with_generic_reward = gameObject.GetComponent<BonusItemWithGenericReward>();
                    // When both bonus components are present, the generic-reward one is used.
                    if ( bonus_with_generic_reward != null ) {
                        bonus_with_generic_reward.activate_bonus( 0, true );
                    }
                    else {
                        bonus_item.activate_bonus();
                    }
                }
                break;

            case ItemType.ITEM_PUZZLE:

                PuzzleManager puzzle_manager = PuzzleManager.get_instance();
                if ( puzzle_manager ) {
                    // Counts of 0 or 1 redeem a single piece. Larger counts redeem that many. The
                    // saved count is reset only when a PuzzleManager exists.
                    if ( m_puzzle_pieces_to_give <= 1 ) {
                        puzzle_manager.redeem_current_puzzle_piece();
                    }
                    else {
                        puzzle_manager.redeem_current_puzzle_pieces( m_puzzle_pieces_to_give );
                    }

                    SaveSystem.SetInt( "itmPplnko::puzzle_pieces_to_give", 0 );
                }

                SoundManagerPaplinko.play_sound_static( SoundItemPaplinko.SoundEnum.SOUND_PUZZLE_COLLECTED );

                break;
        }

        // Unless destruction is DO_NOTHING, the item is removed through the spawner, and the game
        // object itself becomes the pop-up.
        if ( m_destination == PopUpDescriptions.DestinationLocations.NONE ) {
            base.resolve_object( wait );
        }
        else {
            if ( m_destruction_behavior != DestroyBehavior.DO_NOTHING ) {
                SpawnerBase.get_instance().destroy_object( this, false );
            }

            if ( m_collection_effect ) {
                ParticleSystemManager.play_one_shot_effect_static( m_collection_effect, transform.localPosition, transform.parent );
            }
            if ( m_stop_particle_system_upon_collection ) {
                ParticleSystem particle_system = GetComponentInChildren<ParticleSystem>();
                if ( particle_system ) {
                    particle_system.Stop();
                }
            }

            if ( m_delayed_collection_effect ) {
                // Invoked by name, so the string must match the method name exactly.
                Invoke( "instantiate_delayed_collection_effect", m_time_to_delay_collection_effect );
            }

            // While the pop-up is in flight, opening any of seven panels hides the item and
            // returning to the main panel shows it again. pop_up_complete removes these delegates.
            GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
            if ( game_ui_manager ) {
                game_ui_manager.register_panel_change_delegate( enable_all_renderers, GameUIManager.PanelChange.PANEL_MAIN );
                game_ui_manager.register_panel_change_delegate( disable_all_renderers, GameUIManager.PanelChange.PANEL_HELP );
                game_ui_manager.register_panel_change_delegate( disable_all_renderers, GameUIManager.PanelChange.PANEL_SHOP );
                game_ui_manager.register_panel_change_delegate( disable_all_renderers, GameUIManager.PanelChange.PANEL_PRIZE );
                game_ui_manager.register_panel_change_delegate( disable_all_renderers, GameUIManager.PanelChange.PANEL_PUZZLE );
                game_ui_manager.register_panel_change_delegate( disable_all_renderers, GameUIManager.PanelChange.PANEL_OPTIONS );
                game_ui_manager.register_panel_change_delegate( disable_all_renderers, GameUIManager.PanelChange.PANEL_PUZZLE_MENU );
                game_ui_manager.register_panel_change_delegate( disable_all_renderers, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS );

                if ( m_go_to_center_first ) {
                    // A two-stage flight, first to CENTER_BACK and then to m_destination.
                    game_ui_manager.make_object_into_popup( gameObject, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION, PopUpDescriptions.DestinationLocations.CENTER_BACK, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION, m_destination, reached_destination, pop_up_complete );
                }
                else {
                    game_ui_manager.make_object_into_popup( gameObject, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION, m_destination, reached_destination, pop_up_complete );
                }

            }
        }
    }

    void instantiate_delayed_collection_effect() {
        if ( m_delayed_collection_effect ) {
            ParticleSystemManager.play_one_shot_effect_static( m_delayed_collection_effect, transform.localPosition, transform.parent );
        }
    }

    /// <summary>
    /// Destroys the pop-up object it is given. For prizes and puzzles, it enables the matching menu
    /// notification, removes the trail, runs the follow-up checks and returns false. Every other
    /// item type returns true.
    /// </summary>
    bool reached_destination( GameObject popup ) {
        Destroy( popup );

        // Hacktastic, but a polish thing.
        if ( m_item_type == ItemType.ITEM_PRIZE || m_item_type == ItemType.ITEM_PUZZLE ) {
            if ( GameUIManagerPaplinko.get_instance_paplinko() != null ) {
                GameUIManagerPaplinko.get_instance_paplinko().enable_menu_notification( m_item_type == ItemType.ITEM_PRIZE ? PopOutMenu.PopOutMenuButtonType.PRIZES : PopOutMenu.PopOutMenuButtonType.PUZZLES );
            }

            // Remove the trail.
            TrailRenderer trail_renderer = gameObject.GetComponentInChildren<TrailRenderer>();
            if ( trail_renderer != null ) {
                Destroy( trail_renderer.gameObject );
            }

            // Account for completing pop-up here or else we enable the indicator then disable it.
            if ( m_item_type == ItemType.ITEM_PRIZE ) {
                CollectionSetManager collection_manager = CollectionSetManager.get_instance();
                if ( collection_manager ) {
                    // These checks run here, after the notification is enabled, as the existing
                    // comment explains.
                    collection_manager.check_completed_pop_up( m_collection_identifier );
                    collection_manager.check_star_event( m_collection_identifier );
                }
            }
            else if ( m_item_type == ItemType.ITEM_PUZZLE ) {

                // Point to puzzle piece goals. (gained from these items).
                GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
                // The star is added only when help tips are on, and at most once, because the
                // SaveSystem flag is set afterwards.
                if ( game_ui_manager != null && game_ui_manager.helptips_enabled() && SaveSystem.GetInt( "ItmPplnk::star_pointed_to_puzzle_piece", 0 ) == 0 ) {
                    game_ui_manager.add_star_event( StarManager.HelpItemType.CONTEXT_SENSITIVE_TIP );
                    SaveSystem.SetInt( "ItmPplnk::star_pointed_to_puzzle_piece", 1 ); // Only point to it once.
                }
            }

            return false; // Don't do any more work.
        }

        return true;
    }
    /// <summary>
    /// Refreshes the consumable or currency display, removes the eight renderer delegates
    /// registered in resolve_object, and turns the renderers back on in case a panel left them
    /// hidden.
    /// </summary>
    void pop_up_complete() {
        // Pop up complete && enable renderers.
        Player player = Player.get_instance();
        if ( player != null ) {
            if ( m_item_type == ItemType.ITEM_BONUS ) {
                player.update_consumable_display();
            }
            else if ( m_item_type == ItemType.ITEM_CURRENCY ) {
                player.update_bonus_currency_display();
            }
        }

        GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if ( game_ui_manager ) {
            game_ui_manager.unregister_panel_change_delegate( enable_all_renderers, GameUIManager.PanelChange.PANEL_MAIN );
            game_ui_manager.unregister_panel_change_delegate( disable_all_renderers, GameUIManager.PanelChange.PANEL_HELP );
            game_ui_manager.unregister_panel_change_delegate( disable_all_renderers, GameUIManager.PanelChange.PANEL_SHOP );
            game_ui_manager.unregister_panel_change_delegate( disable_all_renderers, GameUIManager.PanelChange.PANEL_PRIZE );
            game_ui_manager.unregister_panel_change_delegate( disable_all_renderers, GameUIManager.PanelChange.PANEL_PUZZLE );
            game_ui_manager.unregister_panel_change_delegate( disable_all_renderers, GameUIManager.PanelChange.PANEL_OPTIONS );
            game_ui_manager.unregister_panel_change_delegate( disable_all_renderers, GameUIManager.PanelChange.PANEL_PUZZLE_MENU );
            game_ui_manager.unregister_panel_change_delegate( disable_all_renderers, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS );
        }

        enable_all_renderers();
    }

    /// <summary>
    /// Reports at least 1 without changing the stored count.
    /// </summary>
    public int puzzle_pieces_to_give() {
        return m_puzzle_pieces_to_give < 1 ? 1 : m_puzzle_pieces_to_give;
    }
    void disable_all_renderers() {
        UnityHelper.set_renderer_recursively( transform, false );
    }
    void enable_all_renderers() {
        UnityHelper.set_renderer_recursively( transform, true );
    }

    public bool has_destination() {
        // resolve_object uses this same test to choose between base resolution and the pop-up
        // flight.
        return ( m_destination != PopUpDescriptions.DestinationLocations.NONE );
    }
}
