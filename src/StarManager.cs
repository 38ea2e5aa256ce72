/*
 * Drives an animated star character that walks between five bucket waypoints or flies to two top
 * waypoints, plays a queued help animation on arrival, and otherwise loops an idle animation
 * broken up by random interrupt animations. Game, spawner, HUD and UI events feed help events into
 * m_help_event_list through the add_to_help_event_queue methods. The public update method is not
 * Unity's Update, so it runs only when an owner calls it after init; it takes the head event,
 * moves the star there with move_to_destination or fly_to_destination, then plays the event's
 * animation. Sprite completion callbacks go through anim_complete_check, which picks the next
 * animation and clears the flags (m_doing_help_animation, m_doing_interrupt) that hold update
 * still. Facing is done by mirroring the local x scale, kept in step with m_current_direction by
 * force_opposite_direction.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class StarManager : MonoBehaviour
{ 
  /// <summary>
  /// Buckets are consecutive from 0, so walking moves by adding m_current_direction (+1 or -1) to
  /// the value. Anything above BUCKET5 (TOP_LEFT 5, TOP_RIGHT 6) is reached by flying. NONE means
  /// no movement, and SIZE (7) sizes m_waypoint_array and marks an invalid bucket.
  /// </summary>
  public enum Destinations : int
  {
    NONE = -1,
    BUCKET1 = 0,
    BUCKET2,
    BUCKET3,
    BUCKET4,
    BUCKET5,
    TOP_LEFT,
    TOP_RIGHT,
    SIZE
  }

  /// <summary>
  /// Each value indexes m_help_item_array, which SIZE (11) sizes; HIGH_SCORE is also gated so that
  /// only one can be pending at a time.
  /// </summary>
  public enum HelpItemType : int
  { 
    HIGH_SCORE = 0,
    RARE_PRIZE, 
    LEVEL_UP, 
    HELP, 
    HELP_ANIMATION, 
    MULT_MISS,
    SCORE_MISS,
    HIGH_SCORE_MISS,
    CONTEXT_SENSITIVE_TIP,
    SHOP_TIP,
    MISSION_TIP, 
    SIZE 
  }
  
  /// <summary>
  /// Listeners receive the destination of a help event at the moment the star arrives there, before
  /// that event leaves the queue.
  /// </summary>
  public delegate void StarDestinationDelegate( Destinations destination );
  private  StarDestinationDelegate m_destination_reached;
  /// <summary>
  /// Counts the five single-sprite instances created in init (idle loop, high-score idle loop,
  /// walk, fly and level-up text) when sizing m_star_animation_instances.
  /// </summary>
  private const int NUMBER_OF_NON_ARRAYED_ANIMATIONS = 5;

  /// <summary>
  /// Inspector pairing of a destination slot with the scene object whose localPosition is the
  /// star's target for that slot.
  /// </summary>
  [System.Serializable]
  private class Waypoint
  {
    [SerializeField] public Destinations       m_location_description = Destinations.TOP_LEFT;
    [SerializeField] public GameObject         m_destination_location;  
  }

  /// <summary>
  /// Inspector description of one help event: its type, default destination and prefab, plus the
  /// runtime sprite instance that init creates from that prefab.
  /// </summary>
  [System.Serializable]
  private class HelpItemInfo
  {
    /// <summary>
    /// Copies each field; the prefab and instance are references, so a copy shares the same sprite
    /// instance as the configured item, and the queue methods change only its destination.
    /// </summary>
    public HelpItemInfo( HelpItemInfo rhs )
    {
      bonus_type                = rhs.bonus_type;
      destination               = rhs.destination;
      help_animation_prefab     = rhs.help_animation_prefab;
      help_animation_instance   = rhs.help_animation_instance;
    }
    [SerializeField] public HelpItemType      bonus_type;
    /// <summary>
    /// Default destination used by the type-only queue methods. The appending path drops an item
    /// whose destination is NONE, while the immediate path resolves NONE to a nearby location.
    /// </summary>
    [SerializeField] public Destinations      destination = Destinations.BUCKET5;
    [SerializeField] public PackedSprite      help_animation_prefab;
    /// <summary>
    /// Filled in by init and not serialized, so it exists only after init has run.
    /// </summary>
    [NonSerialized]  public PackedSprite      help_animation_instance;
  }

  //-------------------------------------------------------------------------
  // Serialized data members available in the inspector.
  //-------------------------------------------------------------------------
  
  [SerializeField]
  private UIButton m_star_button;
  /// <summary>
  /// Particle effects that highlight the shop and context buttons. turn_on_button_fx plays one and
  /// moves it to z -2.5; the turn_off methods stop it and push it to z 10.
  /// </summary>
  [SerializeField]
  private GameObject m_shop_button_particle_fx;
  
  
  [SerializeField]
  private GameObject m_context_button_particle_fx;
   /// <summary>
   /// Its x scale is mirrored together with the star's in force_opposite_direction.
   /// </summary>
   [SerializeField]
  private GameObject m_message_parent;


  /// <summary>
  /// Seconds per walk leg between adjacent waypoints, and per whole flight. If this is zero or
  /// negative, init stops before the waypoints and help items are set up.
  /// </summary>
  [SerializeField] 
  private float              m_time_between_waypoints    = 1.0f;
  /// <summary>
  /// Seconds of idle looping before the next idle loop completion plays a random interrupt
  /// animation instead.
  /// </summary>
  [SerializeField] 
  private float              m_time_between_idle_interrupts = 20.0f;
  /// <summary>
  /// anim_complete_check holds the star on an animation whose loopCycles has reached this value,
  /// and star_button_touched reverts such an animation to static on a tap.
  /// </summary>
  [SerializeField] 
  private int                m_loops_for_tap = 6;
  
  /// <summary>
  /// Entries with a type outside the enum range are skipped when m_help_item_array is built; a
  /// later entry of the same type replaces an earlier one.
  /// </summary>
  [SerializeField] 
  private HelpItemInfo[]     m_help_items;
  /// <summary>
  /// Copied into m_waypoint_array by m_location_description; a later entry with the same
  /// description overwrites an earlier one.
  /// </summary>
  [SerializeField] 
  private Waypoint[]         m_waypoints;

  [SerializeField] 
  private PackedSprite       m_walk_animation_prefab;
  [SerializeField] 
  private PackedSprite       m_fly_animation_prefab;
  [SerializeField] 
  private PackedSprite       m_idle_loop_animation_prefab;
  [SerializeField] 
  private PackedSprite       m_high_score_idle_loop_animation_prefab;
  [SerializeField] 
  private PackedSprite[]     m_idle_interrupt_animation_prefabs;
  [SerializeField] 
  private PackedSprite[]     m_high_score_idle_interrupt_animation_prefabs;
  [SerializeField]
  private PackedSprite       m_level_up_text_anim_prefab;

  //-------------------------------------------------------------------------
  // Private data members.
  //-------------------------------------------------------------------------
  // Our private non packed sprite game objects.
  private PackedSprite                         m_walk_animation_instance;
  private PackedSprite                         m_fly_animation_instance;
  private PackedSprite                         m_idle_loop_animation_instance;
  private PackedSprite                         m_high_score_idle_loop_animation_instance;
  private PackedSprite                         m_level_up_text_anim_instance;
  private PackedSprite[]                       m_idle_interrupt_animation_instances;
  private PackedSprite[]                       m_high_score_idle_interrupt_animation_instances;
  private PackedSprite[]                       m_star_animation_instances;

  // Delegates.
  private GameBase.NoArgumentDelegate m_button_pressed_delegate;

  // Our sorted array of unique waypoint objects.
  private GameObject[]                      m_waypoint_array = new GameObject[(int)Destinations.SIZE];
  // Our help items indexed by type.
  private HelpItemInfo[]                    m_help_item_array = new HelpItemInfo[(int)HelpItemType.SIZE];
  // Our queue of pending help events.
  private List<HelpItemInfo>                m_help_event_list = new List<HelpItemInfo>();
  // Our increment value.
  private float                             m_lerp_step_value;
  // Where/when to play the idle_interrupt_timer.
  private float                             m_idle_interrupt_timer = 20.0f; 

  // Our current animation.
  private HelpItemInfo                      m_current_help_event;
  private PackedSprite                       m_sprite;
  /// <summary>
  /// The one animation instance currently shown. play_sprite_animation is the only place it
  /// changes, and anim_complete_check ignores completions from any other sprite.
  /// </summary>
  private PackedSprite                      m_current_sprite;
  
  /// <summary>
  /// While true, update neither starts a new help event nor walks home. update sets it when a help
  /// animation starts, and anim_complete_check sets it for held animations; anim_complete_check or
  /// go_to_start_then_next_event clear it.
  /// </summary>
  private bool                              m_doing_help_animation;
  /// <summary>
  /// Set while an idle interrupt animation plays, with the same holding effect on update as
  /// m_doing_help_animation; score and multiplier resets also clear it.
  /// </summary>
  private bool                              m_doing_interrupt;
  /// <summary>
  /// Chooses the high-score variants of the idle loop and interrupt animations; a high score sets
  /// it and a score-reset miss clears it.
  /// </summary>
  private bool                              m_in_high_score_mode;

  // Boolean to see if we have already moved to a destination, otherwise we need to find the 
  // best location to approach.
  private bool                              m_first_call_move = true;
  /// <summary>
  /// While true, update returns at once; init registers panel-change delegates that set and clear
  /// it.
  /// </summary>
  private bool                              m_star_paused;
  /// <summary>
  /// Records that a flip was made only to face an event, so the next completion of the current
  /// sprite in anim_complete_check flips back.
  /// </summary>
  private bool                              m_direction_forced;

  // Our current direction, initially pointing at final destination.
  private int                               m_current_direction   = 1;
  // Our interpolation tween value.
  private float                             m_current_t           = 1.0f;
  // Our locations.
  private Destinations                      m_current_location    = Destinations.BUCKET5;
  /// <summary>
  /// Where the current walk or flight is heading; a change here makes the move methods re-plan from
  /// the star's present position.
  /// </summary>
  private Destinations                      m_current_destination = Destinations.BUCKET5;
  /// <summary>
  /// The waypoint at the far end of the current leg; during a mid-leg reversal it becomes the new
  /// start, so the star retraces the same segment.
  /// </summary>
  private Destinations                      m_temp_destination;
  // Our vectors.
  private Vector3                           m_destination_position = Vector3.zero;
  private Vector3                           m_current_position     = Vector3.zero;
  /// <summary>
  /// The star's last interpolated local position. It is compared with the current location's
  /// waypoint to tell whether the star stands exactly on a waypoint or is between two.
  /// </summary>
  private Vector3                           m_current_vector;

  /// <summary>
  /// True while a help tip is on screen; anim_complete_check keeps m_doing_help_animation set until
  /// this is cleared.
  /// </summary>
  private bool m_help_tip_showing;
  /// <summary>
  /// True when no HIGH_SCORE event is pending. Queuing one clears it and update restores it when
  /// that event plays, so repeated high scores queue one event at a time.
  /// </summary>
  private bool m_no_high_score = true;
  /// <summary>
  /// Level last reported by the HUD, passed to the shop screen's unlock pop-up check after the
  /// level-up text finishes.
  /// </summary>
  private int  m_current_hud_level;
  /// <summary>
  /// Set when a LevelUp animation starts, so that its completion plays the level-up text and then
  /// triggers the shop pop-up check.
  /// </summary>
  private bool m_check_level_pop_ups;

  /// <summary>
  /// Wires the star to the game, UI, spawner and level HUD events, creates all animation instances,
  /// builds the waypoint and help-item lookups and starts the idle loop. A missing single prefab or
  /// an empty interrupt array makes it return early, leaving the later setup (movement step,
  /// lookups, first animation, star button) undone.
  /// </summary>
  public void init( GamePaplinko game, SpawnerPaplinko spawner, LevelUpHUD level_hud )
  {
    // Start a full interval before the first idle interrupt.
    m_idle_interrupt_timer = m_time_between_idle_interrupts;

    // Delegate registration.
    UIButton.register_button_pressed_delegate( turn_off_context_button_fx );

    if( game != null )
    {
      game.on_high_score_gained_event += set_in_high_score_mode;
      game.on_miss_collected_event    += add_reset_score_multiplier;
    }
    
    GameUIManager ui_manager = GameUIManager.get_instance();
    if( ui_manager )
    {
      // Showing the main panel resumes the star, and the help, prize, puzzle and shop panels pause
      // it; opening the shop also stops the shop button highlight.
      ui_manager.register_panel_change_delegate( set_star_unpaused, GameUIManager.PanelChange.PANEL_MAIN );
      ui_manager.register_panel_change_delegate( set_star_paused, GameUIManager.PanelChange.PANEL_HELP );
      ui_manager.register_panel_change_delegate( set_star_paused, GameUIManager.PanelChange.PANEL_PRIZE );
      ui_manager.register_panel_change_delegate( set_star_paused, GameUIManager.PanelChange.PANEL_PUZZLE );
      ui_manager.register_panel_change_delegate( set_star_paused, GameUIManager.PanelChange.PANEL_SHOP );
      ui_manager.register_panel_change_delegate( turn_off_shop_button_fx, GameUIManager.PanelChange.PANEL_SHOP );
    }
    
    if( spawner != null )
    {
      // Every spawned prize is checked for very-rare rarity so the star can walk to its bucket,
      // and collecting a prize can remove that walk again.
      spawner.register_delegate_for_item_spawned( 
        ItemBase.ItemType.ITEM_PRIZE,
        rare_prize_check );
      spawner.on_prize_collected_event += rare_prize_removal_check;
    }
    
    if( level_hud )
    {
      level_hud.register_level_up_delegate( level_up_check );
    }

    // Copy our prefabs.
    m_star_animation_instances        = new PackedSprite[ NUMBER_OF_NON_ARRAYED_ANIMATIONS 
                                                         + m_idle_interrupt_animation_prefabs.Length
                                                         + m_high_score_idle_interrupt_animation_prefabs.Length
                                                         + m_help_items.Length ];

    // Fills the shared array in this order: idle loop, high-score idle loop, walk, fly, both
    // interrupt sets, the level-up text, then one slot per help item.
    int instance_index = 0;
    // Idle loop anim.
    if( m_idle_loop_animation_prefab != null )
    {
      // Every instance starts with its renderers off; play_sprite_animation turns on the one being
      // shown.
      m_idle_loop_animation_instance     = instatiate_packed_sprite( m_idle_loop_animation_prefab, false );
      m_star_animation_instances[instance_index++]    = m_idle_loop_animation_instance;
    }
    else
    { return; }

    if( m_high_score_idle_loop_animation_prefab != null )
    {
      m_high_score_idle_loop_animation_instance        = instatiate_packed_sprite( m_high_score_idle_loop_animation_prefab, false );
      m_star_animation_instances[instance_index++]   = m_high_score_idle_loop_animation_instance;
    }
    else
    { return; }
      
    // Walk anim.
    if( m_walk_animation_prefab != null )
    {
      m_walk_animation_instance     = instatiate_packed_sprite( m_walk_animation_prefab, false );
      m_star_animation_instances[instance_index++]   = m_walk_animation_instance;
    }
    else
    { return; }
    
     // Fly anim.
    if( m_fly_animation_prefab != null )
    {
      m_fly_animation_instance     = instatiate_packed_sprite( m_fly_animation_prefab, false );
      m_star_animation_instances[instance_index++]   = m_fly_animation_instance;
    }
    else
    { return; }
    
    // Idle interrupt instances.
    if( m_idle_interrupt_animation_prefabs.Length > 0 )
    {
      m_idle_interrupt_animation_instances  = new PackedSprite[ m_idle_interrupt_animation_prefabs.Length ];
      for( int i = 0; i < m_idle_interrupt_animation_prefabs.Length; ++i )
      {
        m_idle_interrupt_animation_instances[i] = instatiate_packed_sprite( m_idle_interrupt_animation_prefabs[i], false );
        m_star_animation_instances[instance_index++] = m_idle_interrupt_animation_instances[i];
      }
    }
    else
    { return; }
    
    if( m_high_score_idle_interrupt_animation_prefabs.Length > 0 )
    {
      m_high_score_idle_interrupt_animation_instances  = new PackedSprite[ m_high_score_idle_interrupt_animation_prefabs.Length ];
      for( int i = 0; i < m_high_score_idle_interrupt_animation_prefabs.Length; ++i )
      {
        m_high_score_idle_interrupt_animation_instances[i] = instatiate_packed_sprite( m_high_score_idle_interrupt_animation_prefabs[i], false );
        m_star_animation_instances[instance_index++] = m_high_score_idle_interrupt_animation_instances[i];
      }
    }
    else
    { return; }

    if( m_level_up_text_anim_prefab == null )
    { return; }

    m_level_up_text_anim_instance = instatiate_packed_sprite( m_level_up_text_anim_prefab, false );
    m_star_animation_instances[instance_index++] = m_level_up_text_anim_instance;
    
    // Help item animation instances.
    foreach( HelpItemInfo item in m_help_items )
    {
      // Each configured help item gets its own instance, which every queued copy of that item
      // shares.
      item.help_animation_instance = instatiate_packed_sprite( item.help_animation_prefab, false );
      m_star_animation_instances[instance_index++] = item.help_animation_instance;
    }
    
    // Ensure we have a valid time between waypoints.
    if (m_time_between_waypoints <= 0)
    {
      return;
    }
    // Progress per second along one leg; for example, 1.0 / 0.5 seconds gives 2.0, so a leg
    // finishes in half a second.
    m_lerp_step_value = 1.0f / m_time_between_waypoints;
    
    
    // Populate our waypoint array with data and ignore duplicates.
    foreach (Waypoint waypoint in m_waypoints)
    {
      // Slots outside the enum range are ignored. A destination with no entry stays null, and
      // reading its position later throws, so every destination the star visits needs a waypoint.
      if (MathHelper.within((int)waypoint.m_location_description, 0, (int)Destinations.SIZE))
      {
        m_waypoint_array[(int)waypoint.m_location_description] = waypoint.m_destination_location;
      }
    }
    
    // Populate our help item array with data.
    foreach (HelpItemInfo help_item in m_help_items)
    {      
      if ( MathHelper.within( (int)help_item.bonus_type, 0, (int)HelpItemType.SIZE ) )
      {
        m_help_item_array[ (int)help_item.bonus_type ] = help_item;
      }
    }
    
    // m_current_direction starts at 1, so this leaves the star on direction -1 and mirrors its
    // scale and the message parent to match.
    force_opposite_direction(); 
    
    // Ensure world position is aligned.
    m_current_vector = get_vector_from_destination(m_current_location);

    // Initial animation.
    if( m_in_high_score_mode )
    {
      play_sprite_animation( m_high_score_idle_loop_animation_instance );
    }
    else
    {
      play_sprite_animation( m_idle_loop_animation_instance );
    }
    
    if ( m_star_button )
    {
      // Taps on the star button go to star_button_touched.
      m_star_button.AddInputDelegate(star_button_touched);
    }
  }

  public void set_star_paused()
  {
    m_star_paused = true;
  }

  /// <summary>
  /// The score argument is not read; entering the mode also queues a HIGH_SCORE event if none is
  /// pending.
  /// </summary>
  public void set_in_high_score_mode( float high_score )
  {
    m_in_high_score_mode = true;

    add_to_help_event_queue( HelpItemType.HIGH_SCORE );
  }


  /// <summary>
  /// Besides resuming, a LevelUp animation left on screen by a pause is stopped, moved back to a
  /// fixed local position and finished through anim_complete_check, so the star does not stay on
  /// it.
  /// </summary>
  public void set_star_unpaused()
  {
    m_star_paused = false;

    // Hack to fix level up text bug with it staying on bucket 5.
    if( m_current_sprite != null 
      && m_current_sprite.name.Contains( "LevelUp" ) )
    {
      m_current_sprite.StopAnim();
      m_current_sprite.transform.localPosition = new Vector3( -0.02466345f, -49.45938f, 13.26339f );
      anim_complete_check( m_current_sprite );
    }
  }

  /// <summary>
  /// A score reset moves a SCORE_MISS or HIGH_SCORE_MISS event to just behind the event in progress
  /// and leaves high-score mode; a multiplier reset does the same with MULT_MISS. Clearing
  /// m_doing_interrupt lets update start moving on its next call, even during an idle interrupt.
  /// </summary>
  public void add_reset_score_multiplier( BonusItemMiss.MissType miss_type, bool was_high_score, float previous_score, float previous_multiplier )
  {
    if( miss_type == BonusItemMiss.MissType.RESET_SCORE )
    {
      if( was_high_score )
      {
        add_to_help_event_queue_immediate( HelpItemType.HIGH_SCORE_MISS );
      }
      else
      {
        add_to_help_event_queue_immediate( HelpItemType.SCORE_MISS );
      }
      m_in_high_score_mode = false;
      m_doing_interrupt = false;
    }
    else if( miss_type == BonusItemMiss.MissType.RESET_MULTIPLIER )
    {
      add_to_help_event_queue_immediate( HelpItemType.MULT_MISS );
      m_doing_interrupt = false;
    }
  }

  public void add_star_event( HelpItemType type )
  {
    add_to_help_event_queue( type );
  }

  /// <summary>
  /// Appends an event with this destination overriding the item's default; passing NONE makes the
  /// event be dropped.
  /// </summary>
  public void add_star_event( HelpItemType type, Destinations destination )
  {
    add_to_help_event_queue( type, destination );
  }

  public void register_star_destination_reached( StarDestinationDelegate destination_delegate )
  {
    m_destination_reached += destination_delegate;
  }
  public void unregister_star_destination_reached( StarDestinationDelegate destination_delegate )
  {
    if( m_destination_reached != null )
    {
      m_destination_reached -= destination_delegate;
    }
  }

  public void register_star_button_touched( GameBase.NoArgumentDelegate button_touched_delegate )
  {
    m_button_pressed_delegate += button_touched_delegate;
  }

  public void unregister_star_button_touched( GameBase.NoArgumentDelegate button_touched_delegate )
  {
    if( m_button_pressed_delegate != null )
    {
      m_button_pressed_delegate -= button_touched_delegate;
    }
  }

  /// <summary>
  /// Only the current sprite's own renderer is toggled; its children and the other instances keep
  /// their state.
  /// </summary>
  public void display_star( bool show  )
  {
    if( m_current_sprite )
    {
      m_current_sprite.GetComponent<Renderer>().enabled = show;
    }
  }
  
  /// <summary>
  /// Assigns the layer to each instance created in init, but not to their children or to the star
  /// object itself.
  /// </summary>
  public void set_layer_to( int layer )
  {
    foreach( PackedSprite sprite in m_star_animation_instances )
    {
      sprite.gameObject.layer = layer;
    }
  }
  
  /// <summary>
  /// Clears the tip flag and re-runs the completion handler on the current sprite, which can now
  /// end the held help animation and let update continue.
  /// </summary>
  public void help_tip_dismissed()
  {
    m_help_tip_showing = false;
    anim_complete_check( m_current_sprite );
  }
  
  /// <summary>
  /// Hides the renderers of the current sprite's direct children while the tip is up;
  /// anim_complete_check turns them back on when the animation reaches its held state.
  /// </summary>
  public void help_tip_displayed()
  {
    m_help_tip_showing = true;
    foreach( Transform child in m_current_sprite.transform )
    {
      child.GetComponent<Renderer>().enabled = false;
    }
  }
  
  /// <summary>
  /// Sends the context-button effect to z 10 and stops it along with its child systems. If a sprite
  /// whose name contains Point is showing, the star leaves its held pose and heads home or to the
  /// next event.
  /// </summary>
  public void turn_off_context_button_fx()
  {
    m_context_button_particle_fx.transform.localPosition 
      = new Vector3( m_context_button_particle_fx.transform.localPosition.x,
        m_context_button_particle_fx.transform.localPosition.y,
        10.0f );
    m_context_button_particle_fx.GetComponent<ParticleSystem>().Stop( true );
    
    if (m_current_sprite != null 
      && m_current_sprite.name.Contains( "Point" ) )
    {
      go_to_start_then_next_event();
    }
  }
  
  /// <summary>
  /// Reacts only to buttons whose name contains ContextButton, then runs the parameterless version,
  /// which already makes the same Point check.
  /// </summary>
  public void turn_off_context_button_fx( GameObject button )
  {
    if (button.name.Contains( "ContextButton" ) )
    {
      turn_off_context_button_fx();
      
      if (m_current_sprite != null 
        && m_current_sprite.name.Contains( "Point" ) )
      {
        go_to_start_then_next_event();
      }
    }
  }
  
  /// <summary>
  /// Same as the context version but for the shop effect; init registers it to run whenever the
  /// shop panel opens.
  /// </summary>
  public void turn_off_shop_button_fx()
  {
    m_shop_button_particle_fx.transform.localPosition 
      = new Vector3( m_shop_button_particle_fx.transform.localPosition.x,
                     m_shop_button_particle_fx.transform.localPosition.y,
                     10.0f );
    m_shop_button_particle_fx.GetComponent<ParticleSystem>().Stop( true );
    
    if (m_current_sprite != null 
      && m_current_sprite.name.Contains( "Point" ) )
    {
      go_to_start_then_next_event();
    }
  }
 

  /// <summary>
  /// Called by update on arrival at a CONTEXT_SENSITIVE_TIP or SHOP_TIP event; other types leave
  /// both effects alone. m_current_help_event must already be set.
  /// </summary>
  public void turn_on_button_fx()
  {
    if (m_current_help_event.bonus_type == HelpItemType.CONTEXT_SENSITIVE_TIP )
    {
      m_context_button_particle_fx.GetComponent<ParticleSystem>().Play( true );
      m_context_button_particle_fx.transform.localPosition 
        = new Vector3( m_context_button_particle_fx.transform.localPosition.x,
                       m_context_button_particle_fx.transform.localPosition.y,
                       -2.5f );
    }
    else if (m_current_help_event.bonus_type == HelpItemType.SHOP_TIP )
    {
      m_shop_button_particle_fx.GetComponent<ParticleSystem>().Play( true );
      m_shop_button_particle_fx.transform.localPosition 
        = new Vector3( m_shop_button_particle_fx.transform.localPosition.x,
                       m_shop_button_particle_fx.transform.localPosition.y,
                       -2.5f );
    }
  }

  /// <summary>
  /// On a tap, an animation that ends by playing its default or has looped m_loops_for_tap times or
  /// more is reverted to its static frame and finished through anim_complete_check. Listeners are
  /// told of every tap either way.
  /// </summary>
  private void star_button_touched( ref POINTER_INFO ptr)
  {
    // Input delgate has its own internal switch, so ignore the input.
    if( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
    {
    
      UVAnimation cur_anim = m_current_sprite.GetCurAnim();
      if (cur_anim != null)
      {
        if (cur_anim.onAnimEnd == UVAnimation.ANIM_END_ACTION.Play_Default_Anim)
        {
          m_current_sprite.RevertToStatic(); 
          anim_complete_check(m_current_sprite);
        }
        else if(cur_anim.loopCycles >= m_loops_for_tap)
        {
          m_current_sprite.RevertToStatic(); 
          anim_complete_check(m_current_sprite);
        }
      }      
      
      if( m_button_pressed_delegate != null )
      {
        m_button_pressed_delegate();
      }
    }
  }

  /// <summary>
  /// Returns the configured item for the type, or null when the type is out of range or has no
  /// inspector entry.
  /// </summary>
  private HelpItemInfo get_help_item_by_type( HelpItemType type )
  {
    if (MathHelper.within((int)type, 0, (int)HelpItemType.SIZE))
    {
      return m_help_item_array[(int)type];
    }
    return null;
  }

  /// <summary>
  /// Returns the waypoint's local position. NONE and SIZE give Vector3.zero, while an in-range slot
  /// with no waypoint throws.
  /// </summary>
  private Vector3 get_vector_from_destination( Destinations destination )
  {
    if (MathHelper.within((int)destination, 0, (int)Destinations.SIZE))
    {
      return m_waypoint_array[(int)destination].transform.localPosition;
    }
    return Vector3.zero;
  }

  /// <summary>
  /// Maps a zero-based bucket index onto the consecutive bucket values; for example, 2 gives
  /// BUCKET1 + 2 = BUCKET3. Indexes the range check rejects give SIZE, which callers treat as no
  /// bucket.
  /// </summary>
  private Destinations get_bucket_from_index( int bucket_index )
  {
    if( MathHelper.within( bucket_index, 0, 5 ) )
    {
      return (Destinations)( (int)Destinations.BUCKET1 + bucket_index );
    }

    return Destinations.SIZE;
  }

  /// <summary>
  /// Queue-jumping variant, gated like the others so that only one HIGH_SCORE can be pending; it
  /// uses the item's configured destination.
  /// </summary>
  private void add_to_help_event_queue_immediate( HelpItemType type )
  {
    if( type != HelpItemType.HIGH_SCORE
      || m_no_high_score )
    {
      HelpItemInfo help_item = get_help_item_by_type( type );
      // get_help_item_by_type returns null when no help item of this type was configured. A missing
      // type is skipped here, since its destination cannot be read.
      if( help_item != null )
      {
        add_to_help_event_queue_immediate( help_item, help_item.destination );
      }
    }
  }

  /// <summary>
  /// Copies the item, resolves its destination and inserts it at index 1, just behind the head
  /// event that update is moving toward, or at index 0 when the queue is empty.
  /// </summary>
  private void add_to_help_event_queue_immediate( HelpItemInfo help_item, Destinations destination )
  {
    if ( help_item != null )
    {
      // Deep copy the help item so that bucket positional data can be updated.
      HelpItemInfo item_to_add        = new HelpItemInfo( help_item );
      // Update the help item's destination, input param goes as an override.
      if( destination == Destinations.NONE )
      {
        // NONE resolves to the destination of the event being pursued when one is still queued,
        // otherwise to where the star stands, so the star reacts without walking elsewhere first.
        if( m_current_help_event != null
          && m_help_event_list.Count > 0 )
        {
          item_to_add.destination = m_current_help_event.destination;
        }
        else
        {
          item_to_add.destination = m_current_location;
        }
      }
      else
      {
        item_to_add.destination = destination;
      }

      // If the array is empty just add it to the head of the queue.
      if( m_help_event_list.Count == 0 )
      {
        m_help_event_list.Add( item_to_add );      
      }
      else
      {
        // Insert always inserts of top of order so insert to the second position after the current help event.
        m_help_event_list.Insert( 1, item_to_add );
      }

      // Checks the configured item's type and closes the HIGH_SCORE gate until update plays that
      // event.
      if( help_item.bonus_type == HelpItemType.HIGH_SCORE )
      {
        m_no_high_score = false;
      }
    }  
  }


  /// <summary>
  /// Appends to the end of the queue using the item's configured destination; the overload below
  /// drops items configured with NONE.
  /// </summary>
  private void add_to_help_event_queue( HelpItemType type )
  {
    if( type != HelpItemType.HIGH_SCORE 
      || m_no_high_score )
    {
      HelpItemInfo help_item = get_help_item_by_type( type );
      // Same as above: a missing type is skipped before help_item.destination is read.
      if( help_item != null )
      {
        add_to_help_event_queue( help_item, help_item.destination );
      }
    }
  }

  /// <summary>
  /// An unknown type yields a null item, which the final overload ignores.
  /// </summary>
  private void add_to_help_event_queue( HelpItemType type, Destinations destination )
  {
    if ( type != HelpItemType.HIGH_SCORE
      || m_no_high_score )
    {

      add_to_help_event_queue( get_help_item_by_type( type ),  destination );
    }
  }

  /// <summary>
  /// Appends a copy with the given destination, so one item type can be pending for several buckets
  /// at once, for example two RARE_PRIZE events for BUCKET2 and BUCKET4.
  /// </summary>
  private void add_to_help_event_queue( HelpItemInfo help_item, Destinations destination )
  {
    if ( help_item != null && destination != Destinations.NONE )
    {
      // Deep copy the help item so that bucket positional data can be updated.
      HelpItemInfo item_to_add   = new HelpItemInfo( help_item );
      // Update the help item's destination, input param goes as an override.
      item_to_add.destination     = destination;

      m_help_event_list.Add( item_to_add );
                                    
      if( help_item.bonus_type == HelpItemType.HIGH_SCORE )
      {
        m_no_high_score = false;
      }
    }
  }

  // Forces star to travel in the opposite direction.
  private void force_opposite_direction()
  {
    // Flip our direction and scale to face the proper direction.
    m_current_direction *= -1;
    // The star and the message parent are mirrored together, so messages keep the star's facing;
    // calling this twice restores the original orientation.
    gameObject.transform.localScale = new Vector3( -1.0f * gameObject.transform.localScale.x,
                                                    gameObject.transform.localScale.y,
                                                    gameObject.transform.localScale.z );

    m_message_parent.transform.localScale = new Vector3( -1.0f * m_message_parent.transform.localScale.x,
                                                            m_message_parent.transform.localScale.y,
                                                            m_message_parent.transform.localScale.z );
  }
  
  /// <summary>
  /// Records the level for the later shop pop-up check, and queues LEVEL_UP unless this is the
  /// level at which missions start.
  /// </summary>
  private void level_up_check( int current_level )
  {
    m_current_hud_level = current_level;
    
    MissionSystemPaplinko missions_system = MissionSystemPaplinko.get_instance_paplinko();
    if( missions_system != null
      && current_level == missions_system.get_level_missions_start() )
    { return; }
    
    add_to_help_event_queue( HelpItemType.LEVEL_UP );  
  }

  /// <summary>
  /// Looks only in the interrupt set for the current mode, so a sprite from the other set returns
  /// false.
  /// </summary>
  private bool is_idle_interrupt_anim( PackedSprite comparison_anim )
  {
    if( m_in_high_score_mode )
    {
      foreach( PackedSprite idle_interrupt in m_high_score_idle_interrupt_animation_instances )
      {
        if( comparison_anim == idle_interrupt )
        {
          return true;
        }
      }
    }
    else
    {
      foreach( PackedSprite idle_interrupt in m_idle_interrupt_animation_instances )
      {
        if( comparison_anim == idle_interrupt )
        {
          return true;
        }
      }
    }
    return false;
  }

  // Our delegate.
  private void anim_complete_check( SpriteBase sprite )
  {
    // Runs from each instance's completion delegate and from direct calls. The first check that
    // applies returns: level-up sequencing, the held state for tap or tip animations, the end of a
    // help animation, then idle loop and interrupt cycling.
    PackedSprite send_packed_sprite = sprite as PackedSprite;

    if( send_packed_sprite == m_current_sprite )
    {
      // Reset orientation.
      if( m_direction_forced )
      {
        // Undoes a flip that was made only to face an event, restoring the walking orientation.
        force_opposite_direction();
        m_direction_forced = false;      
      }

      // A LevelUp completion whose name lacks Text chains into the text animation. The text's
      // completion runs the shop unlock pop-ups for m_current_hud_level, resumes the pop-up queue
      // paused in item_specific_animation_checks and clears the flag.
      if( m_check_level_pop_ups
        && sprite.name.Contains( "LevelUp") )
      {
        if( !sprite.name.Contains( "Text" ) )
        {
          play_sprite_animation( m_level_up_text_anim_instance );
          force_opposite_direction();
          return;
        }
        else
        {
          GameUIManager ui_manager = GameUIManager.get_instance();
          if( ui_manager != null
            && ui_manager.get_shop_screen() != null )
          {
            ui_manager.get_shop_screen().check_shop_unlocked_pop_ups( m_current_hud_level, -1 );
            ui_manager.pause_popup_queue( false );
          }
          force_opposite_direction();
          m_check_level_pop_ups = false;
        }
      }

      // Check for context sensitive animations.
      if( send_packed_sprite.GetCurAnim() != null )
      {
        // An animation that ends into its default or has looped enough is held: its children are
        // shown and m_doing_help_animation stays set, so update keeps the star in place.
        if( send_packed_sprite.GetCurAnim().loopCycles >= m_loops_for_tap
          || send_packed_sprite.GetCurAnim().onAnimEnd == UVAnimation.ANIM_END_ACTION.Play_Default_Anim )
        {
          foreach( Transform child in send_packed_sprite.transform )
          {
            if( child.GetComponent<Renderer>() )
            {
              child.GetComponent<Renderer>().enabled = true;
            }
          }
          
          m_doing_help_animation = true;
          return;
        }
      }

      // Check to see if we are showing a tip, only return if help animations are done and tip no showing.
      if( m_doing_help_animation && !m_help_tip_showing )
      {
        // A finished help animation with no tip showing releases update to take the next event.
        // With a tip showing, nothing further happens here and the star waits for
        // help_tip_dismissed.
        m_doing_help_animation = false;
        return;
      }

      // Loop idle_interrupt_timers.
      if( m_current_sprite == m_idle_loop_animation_instance 
        || m_current_sprite == m_high_score_idle_loop_animation_instance )
      {
        // Each completed idle loop either replays, or, once update has counted the timer down to
        // zero (after about 20 seconds by default), plays a random interrupt from the current
        // mode's set. Random.Range with int bounds excludes the upper bound, so any element can be
        // picked.
        if( m_idle_interrupt_timer <= 0 )
        {
          m_doing_interrupt = true;
          if( m_in_high_score_mode )
          {
            int index = UnityEngine.Random.Range( 0, m_high_score_idle_interrupt_animation_instances.Length );
            play_sprite_animation( m_high_score_idle_interrupt_animation_instances[index] );
          }
          else
          {
            int index = UnityEngine.Random.Range( 0, m_idle_interrupt_animation_instances.Length );
            play_sprite_animation( m_idle_interrupt_animation_instances[index] );
          }
        }
        else
        {
          if( m_in_high_score_mode )
          {
            play_sprite_animation( m_high_score_idle_loop_animation_instance );
          }
          else
          {
            play_sprite_animation( m_idle_loop_animation_instance );
          }
        }
      }
      else if( is_idle_interrupt_anim( m_current_sprite ) )
      {
        // After an interrupt, the timer restarts from the full interval and the idle loop resumes.
        m_doing_interrupt = false;
        m_idle_interrupt_timer = m_time_between_idle_interrupts;
        if( m_in_high_score_mode )
        {
          play_sprite_animation( m_high_score_idle_loop_animation_instance );
        }
        else
        {
          play_sprite_animation( m_idle_loop_animation_instance );
        }
      }
    }
  }

  // Layering functions to bring forward or backward button allowing for touches on the UIBonusGamesHUD.
  public void bring_forward_star_button()
  {
    if( m_star_button )
    {
      m_star_button.transform.localPosition = new Vector3( 0.0f, 0.0f, -0.1f  );
    }
  }

  public void dismiss_star_button()
  {
    if( m_star_button )
    {
      m_star_button.transform.localPosition = new Vector3( 0.0f, 0.0f,  10.0f  );
    }
  }
  
  // ex. with LevelUp animation, it has no status animation data. So special case and add code here.
  private void item_specific_animation_checks()
  {
    // Applies only when a LevelUp sprite starts while an event is still queued, as in update,
    // which removes the event after its animation starts. It pauses UI pop-ups, faces the star
    // (marking the flip for undoing), starts the child animations and sound, and arms
    // m_check_level_pop_ups.
    if(m_help_event_list.Count > 0
          && m_current_sprite != null 
          && m_current_sprite.name.Contains( "LevelUp" ) )
    {
      GameUIManager ui_manager = GameUIManager.get_instance();
      if( ui_manager != null )
      {
        ui_manager.pause_popup_queue( true );
      }
    
      // Uses the same facing rule as update on arrival: flip only while the x scale is positive.
      if( gameObject.transform.localScale.x > 0 )
      {
        force_opposite_direction(); 
        m_direction_forced = true;
      }
      
      foreach(Transform child in m_current_sprite.transform)
      {
        PackedSprite anim_sprite = child.GetComponent<PackedSprite>();
        if( anim_sprite )
        {
          anim_sprite.PlayAnim(0);           
        }
        if( child.GetComponent<Renderer>() )
        {
          child.GetComponent<Renderer>().enabled = true;
        }
        if( child.GetComponent<Animation>() )
        {
          child.GetComponent<Animation>().Play();
        }
      }

      SoundManagerPaplinko sound_manager = SoundManagerPaplinko.get_instance();
      if( sound_manager )
      {
        sound_manager.play_sound( SoundItemPaplinko.SoundEnum.SOUND_LEVEL_UP );
      }

      m_check_level_pop_ups = true;
    }
  }

  /// <summary>
  /// Stops and hides the old animation with its children, enables the new one's own renderer and
  /// plays its frame 0. Children of the new sprite stay hidden unless a later step enables them.
  /// Passing the current sprite restarts it.
  /// </summary>
  private void play_sprite_animation( PackedSprite new_sprite )
  {
    if( new_sprite )
    {
      // Stop and revert to first static frame our old animation.
      if( m_current_sprite )
      {
        m_current_sprite.StopAnim();
        UnityHelper.set_renderer_recursively( m_current_sprite.transform, false );
      }
      // Make sure our renderer for the new animation is viewable, then turn on the renderer.
      m_current_sprite = new_sprite;
      
      m_current_sprite.GetComponent<Renderer>().enabled = true;


      m_current_sprite.PlayAnim(0);
      
      item_specific_animation_checks();
      
      if( m_current_sprite.GetComponent<Animation>() )
      {
        m_current_sprite.GetComponent<Animation>().Play();
      }
    }
  }
  
  /// <summary>
  /// Reads the prefab's local position before reparenting and writes it back, since assigning
  /// transform.parent keeps the world position. Scale is reset to one and the completion delegate
  /// is wired to anim_complete_check.
  /// </summary>
  private PackedSprite instatiate_packed_sprite( PackedSprite prefab,  bool initial_renderer_state )
  {
    PackedSprite ret = (PackedSprite)Instantiate( prefab );
    Vector3 defaultPos = ret.transform.localPosition;
    ret.transform.parent = this.transform;
    ret.transform.localScale = Vector3.one;
    ret.transform.localPosition = defaultPos;
    ret.SetAnimCompleteDelegate( anim_complete_check );

    UnityHelper.set_renderer_recursively( ret.transform, initial_renderer_state );
    return ret;
  }
  
  // This can be used for bonus pickups or spawning wins.
  private void rare_prize_check( ItemBase item )
  {
    ItemPaplinko paplinko_item = item as ItemPaplinko;
    // Only very rare prizes whose bucket maps to a destination queue a RARE_PRIZE walk to that
    // bucket.
    if( paplinko_item.get_item_identifier() == (int)CollectionSetManager.RarityTypes.VERY_RARE )
    {
      Destinations destination = get_bucket_from_index( paplinko_item.get_paplinko_bucket() );
      if( destination != StarManager.Destinations.SIZE )
      {
        add_to_help_event_queue( HelpItemType.RARE_PRIZE, destination );
      }
    }      
  }
  
  // This is due to the fact that Shop Trophies have the same sprite identifier as rare prize.
  private void rare_prize_removal_check( CollectionSet collection_set,
    Prize prize,
    CollectionSetManager.RarityTypes type,
    int destination_index )
  {
    // Removes the first pending RARE_PRIZE event for the collected prize's bucket; if that was the
    // head being pursued, update moves on to the next event.
    if( type == CollectionSetManager.RarityTypes.VERY_RARE )
    {
      Destinations destination = get_bucket_from_index( destination_index );
      remove_first_from_event_queue( HelpItemType.RARE_PRIZE, destination );
    }
  }


  /// <summary>
  /// Removes only the first event matching both type and destination; with no match, the queue is
  /// unchanged.
  /// </summary>
  private void remove_first_from_event_queue( HelpItemType type, Destinations destination )
  {
    // This marks array for deletion that traverses star towards it.
    for( int i = 0; i < m_help_event_list.Count; ++i )
    {
      HelpItemInfo item = m_help_event_list[i];
      if ( item.bonus_type == type 
        && item.destination == destination )
      {
        m_help_event_list.RemoveAt(i);
        break;
      }
    }
  }

  /// <summary>
  /// At an edge waypoint while still facing outward (direction 1 at BUCKET5 or TOP_RIGHT, -1 at
  /// BUCKET1 or TOP_LEFT), the star turns inward, except while a context, shop or mission tip event
  /// is being handled. m_current_help_event must be set whenever the queue is non-empty.
  /// </summary>
  private void edge_waypoint_check()
  {
    if( ( m_current_direction == 1 && ( m_current_location == Destinations.BUCKET5 || m_current_location == Destinations.TOP_RIGHT ) ) 
      || ( m_current_direction == -1 && ( m_current_location == Destinations.BUCKET1 || m_current_location == Destinations.TOP_LEFT ) ) )
    {
      if( m_help_event_list.Count > 0 )
      {
        if( m_current_help_event.bonus_type == HelpItemType.CONTEXT_SENSITIVE_TIP
          || m_current_help_event.bonus_type == HelpItemType.SHOP_TIP
          || m_current_help_event.bonus_type == HelpItemType.MISSION_TIP )
        {
          return;
        }
      }
      force_opposite_direction();
    }
  }

  // Idle walk movement to a destination location.
  private bool move_to_destination( Destinations destination )
  {
    if( destination == Destinations.NONE )
    {
      // It's not going anywhere so we can say it's finished here.
      return true;
    }
    else if( destination > Destinations.BUCKET5 || m_current_location > Destinations.BUCKET5 )
    {
      // Any leg with a top waypoint at either end is flown as one straight segment instead of
      // walked.
      return fly_to_destination( destination );
    }
    // If we receive a new destination to walk to, save it and reset our first call lerp point.
    if( destination != m_current_destination )
    {
      m_current_destination = destination;
      m_first_call_move = true;
    }
    // Update our start and destination information.
    if( m_first_call_move )
    {
      // On a first call the star re-plans: if it is between waypoints and must reverse, it flips,
      // takes its former target as the new start and sets t to 1 - t. For example, at t 0.3 from
      // BUCKET2 toward BUCKET3 with destination BUCKET1, the start becomes BUCKET3, t becomes 0.7
      // and the leg runs BUCKET3 to BUCKET2, at the same point.
      if( m_current_vector != get_vector_from_destination( m_current_location ) )
      {
        if( ( ( m_current_direction != -1 && (int)destination < (int)m_current_location ) )
          // Second clause is for arriving at the same location the star is appearing at, need to turn it around. 
          || ( ( m_current_direction != 1 && (int)destination > (int)m_current_location ) ||  m_current_location == m_current_destination ) )
        {
          force_opposite_direction();
          m_current_location = m_temp_destination;
          m_current_t = 1.0f - m_current_t;
        }
      }
      else if( ( m_current_direction != -1 && (int)destination < (int)m_current_location ) 
        || ( m_current_direction != 1 && (int)destination > (int)m_current_location ) )
      {
        // Standing exactly on a waypoint, it only turns to face the destination before starting.
        force_opposite_direction(); 
      }
      
      // The next waypoint one step in the facing direction; it is recomputed below when t is
      // already 1.
      m_temp_destination = (Destinations)((int)m_current_location + m_current_direction);

      m_first_call_move      = false;
    }
    // If we are not at our destination, let's travel closer.
    if( m_current_location != m_current_destination )
    {
      // If we are not walking yet, let's come to a stop and walk.
      if( m_current_sprite != m_walk_animation_instance )
      {
        play_sprite_animation( m_walk_animation_instance );
      }

      // Have we reached our next waypoint.
      if( m_current_t == 1.0f )
      {
        // Finished one leg, now go to next.
        m_current_t = 0.0f;
        // Moving to the left, current direction is -1.
        m_temp_destination = (Destinations)Mathf.Clamp( ( (int)m_current_location ) + m_current_direction, 
                                                        (int)Destinations.BUCKET1, 
                                                        (int)Destinations.TOP_RIGHT );
      }

      // Get our vectors.
      m_destination_position   = get_vector_from_destination( m_temp_destination );
      // Each leg interpolates between adjacent waypoints. With m_time_between_waypoints at 1.0 and
      // 0.02 s frames, t grows by 0.02 a frame and a leg takes 50 frames, so BUCKET2 to BUCKET5
      // takes three legs of about a second each.
      m_current_position       = get_vector_from_destination( m_current_location );

      // Do our lerp step.
      m_current_t += Time.deltaTime * m_lerp_step_value;

      // If we have overstepped the bounds of the lerp set it to maximum and update our current position.
      if ( m_current_t >= 1.0f )
      {
        // The end of a leg advances the location by one step; t stays at 1, so the next call
        // starts a fresh leg from there.
        m_current_t = 1.0f;
        m_current_location = (Destinations)( (int)m_current_location + m_current_direction );
      }

      // Do our lerp calculation for temporary vectors and do the same for permanent vector.
      m_current_vector  = Vector3.Lerp( m_current_position, m_destination_position, m_current_t );

      gameObject.transform.localPosition = m_current_vector;
      return false;
    }
    else
    {
      // On arrival the star also turns inward if it reached an edge while facing outward.
      edge_waypoint_check();
      return true;
    }
  }

  // Idle fly movement to a destination location.
  private bool fly_to_destination( Destinations destination )
  {
    // If we receive a new destination to walk to, save it and reset our first call lerp point.
    if( destination != m_current_destination )
    {
      m_current_destination = destination;
      m_first_call_move = true;
    }
    // Update our start and destination information.
    if( m_first_call_move )
    {
      // Flight re-planning mirrors the walk case: heading to TOP_LEFT or leaving TOP_RIGHT counts
      // as leftward travel, heading to TOP_RIGHT or leaving TOP_LEFT as rightward, and the star
      // flips if it faces the other way.
      if( m_current_vector != get_vector_from_destination( m_current_location ) )
      {
        // Second clause comparisons: 
        // e.g. dest - TOP_LEFT and cur location - TOP_RIGHT for left movements.
        // e.g. dest - TOP_RIGHT and cur location - TOP_LEFT for right movements.
        // e.g. managing the situation where the star is taking into consideration the cur_dir turnaround.
        if( ( ( m_current_direction != -1 && ( destination == Destinations.TOP_LEFT || m_current_location == Destinations.TOP_RIGHT ) ) 
           || ( m_current_direction != 1  && ( destination == Destinations.TOP_RIGHT || m_current_location == Destinations.TOP_LEFT ) ) ) 
           || m_current_location == m_current_destination )
        {
          force_opposite_direction();
          m_current_location = m_temp_destination;
          m_current_t = 1.0f - m_current_t;
        }
      }
      else if( ( m_current_direction != -1 && (destination == Destinations.TOP_LEFT || m_current_location == Destinations.TOP_RIGHT  ) ) 
            || ( m_current_direction != 1  && (destination == Destinations.TOP_RIGHT || m_current_location == Destinations.TOP_LEFT ) ) ) 
        {
          force_opposite_direction(); 
        }
      
      // A flight is one leg straight to the destination, however many buckets lie between, and it
      // lasts one leg's time.
      m_temp_destination = m_current_destination;

      m_first_call_move      = false;
    }
    // If we are not at our destination, let's travel closer.
    if( m_current_location != m_current_destination )
    {
      // If we are not walking yet, let's come to a stop and walk.
      if( m_current_sprite != m_fly_animation_instance )
      {
        play_sprite_animation( m_fly_animation_instance );
      }

      // Have we reached our next waypoint.
      if( m_current_t == 1.0f )
      {
        // Finished one leg, now go to next.
        m_current_t = 0.0f;
      }

      // Get our vectors.
      m_destination_position   = get_vector_from_destination( m_current_destination );
      m_current_position       = get_vector_from_destination( m_current_location );

      // Do our lerp step.
      m_current_t += Time.deltaTime * m_lerp_step_value;

      // If we have overstepped the bounds of the lerp set it to maximum and update our current position.
      if ( m_current_t >= 1.0f )
      {
        m_current_t = 1.0f;
        // The location jumps straight to the destination when the flight ends.
        m_current_location = m_current_destination;
      }

      // Do our lerp calculation for temporary vectors and do the same for permanent vector.
      m_current_vector  = Vector3.Lerp( m_current_position, m_destination_position, m_current_t );

      gameObject.transform.localPosition = m_current_vector;
      
      return false;
    }
    else
    {
      edge_waypoint_check();
      return true;
    }
  }
 
  /// <summary>
  /// Ends the held or interrupt state. With an empty queue it also takes one movement step toward
  /// BUCKET5, after which update keeps walking home; with events pending, update starts the next
  /// one on its next call.
  /// </summary>
  public void go_to_start_then_next_event()
  {
     if( m_help_event_list.Count == 0 )
     {
       m_doing_help_animation = false;
       m_doing_interrupt = false;
       move_to_destination( Destinations.BUCKET5 );
       return;
     }
    
    m_doing_help_animation = false;
    m_doing_interrupt = false;
  }

//==============================================================================
  /// Update function for the external star bonus movement/animation control.
  public void update()
  {    
    if( m_star_paused )
    {
      return;
    }
    
    // Continue with help animation and/or sending the star off during help event.
    if( !m_doing_help_animation
      && !m_doing_interrupt )
    {
      if( m_help_event_list.Count > 0 )
      {
        // The head event stays queued while the star travels, so immediate events are inserted
        // behind it; it is removed only after arrival.
        m_current_help_event = m_help_event_list[0];
        // move_to_destination returns true only on arrival or for NONE. After that, the event's
        // animation plays and the star holds until anim_complete_check releases it.
        if( move_to_destination( m_current_help_event.destination ) )
        {
          if( m_current_help_event.bonus_type == HelpItemType.CONTEXT_SENSITIVE_TIP
            || m_current_help_event.bonus_type == HelpItemType.SHOP_TIP )
          {
            turn_on_button_fx();
          }
          
          play_sprite_animation( m_current_help_event.help_animation_instance );
          m_doing_help_animation = true;

          if( m_current_help_event.bonus_type == HelpItemType.HIGH_SCORE )
          {
            // Reopens the gate so that a later high score can queue another HIGH_SCORE.
            m_no_high_score = true;
          }
          // Inform the delegate we have arrived at our destination.
          if( m_destination_reached != null )
          {
            // If we arrive at our destination and we are facing the opposite direction, then reorient.
            if( gameObject.transform.localScale.x > 0 )
            {
              // The facing flip happens only when a listener is registered, and
              // anim_complete_check undoes it on the next completion.
              force_opposite_direction();
              m_direction_forced = true;
            }
            m_destination_reached( m_current_help_event.destination );
          }
          m_help_event_list.RemoveAt( 0 );
        }
      }
      else if( m_current_location != Destinations.BUCKET5 )
      {
        // With no events, the star walks back to BUCKET5 and turns inward when it gets there.
        move_to_destination( Destinations.BUCKET5 );

        if( m_current_location == Destinations.BUCKET5 )
        {
          edge_waypoint_check();
        }
      }
      else if( m_current_sprite && m_current_sprite.IsAnimating() )
      {
        // Once home, a leftover walk or fly animation is replaced by the idle loop; while the idle
        // loop plays, the interrupt timer counts down in seconds.
        if( m_current_sprite == m_walk_animation_instance
          || m_current_sprite == m_fly_animation_instance )
        {
          if( m_in_high_score_mode )
          {
            play_sprite_animation( m_high_score_idle_loop_animation_instance );
          }
          else
          {
            play_sprite_animation( m_idle_loop_animation_instance );
          }
        }
        else if( m_current_sprite == m_idle_loop_animation_instance
                || m_current_sprite == m_high_score_idle_loop_animation_instance )
        {
          m_idle_interrupt_timer -= Time.deltaTime;
        }
      }
    }


    // Keep idle animation going only if we arent playing a help animation.
    if( !m_current_sprite || !m_current_sprite.IsAnimating() )
    {
      // Any stopped animation falls back to idle: the idle loop itself is restarted, and anything
      // else, such as a finished help animation, is replaced by the current mode's idle loop.
      if( m_current_sprite 
        &&( (m_current_sprite == m_idle_loop_animation_instance )
        || (m_current_sprite == m_high_score_idle_loop_animation_instance) ) )
      {
        m_current_sprite.PlayAnim(0);
      }
      else
      {
        if( m_in_high_score_mode )
        {
          play_sprite_animation( m_high_score_idle_loop_animation_instance );
        }
        else
        {
          play_sprite_animation( m_idle_loop_animation_instance );
        }
      }
        
    }

    // Reorient text's animation.
    foreach( Transform child in gameObject.transform )
    {
      // Children tagged Text on Animation get the opposite x scale sign to the star, so the
      // mirrored parent cancels out and the text reads unmirrored; for example, a star at x -1
      // sets the child to -1, giving +1 overall.
      if( transform.localScale.x < 0
        && child.localScale.x > 0
        && child.gameObject.CompareTag( "Text on Animation" ) )
      {
        child.localScale = new Vector3( -1.0f, 1.0f, 1.0f );
      }
      else if ( transform.localScale.x > 0
        && child.localScale.x < 0
        && child.gameObject.CompareTag( "Text on Animation" ) )
      {
        child.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
      }
    }

  }
}
