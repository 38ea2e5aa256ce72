using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// contains logic and hooks for game ui common used in any of the games.

public abstract class GameUIManager : UIPanelManager
{
    // serialize fields
    [SerializeField] protected SubPanelManagerBase[] m_sub_panel_managers = null;
    [SerializeField] protected PopUpManager m_pop_up_manager = null;
    [SerializeField] protected LevelUpHUD m_level_up_hud = null;
    [SerializeField] protected ShopScreen m_shop_screen = null;
    [SerializeField] protected PrizesScreen m_prizes_screen = null;
    [SerializeField] protected HelpScreen m_help_screen = null;
    [SerializeField] protected HelpTipManager m_help_tip_manager = null;
    [SerializeField] protected OptionsScreen m_options_screen = null;
    [SerializeField] protected PopOutMenu m_pop_up_menu = null;    
    [SerializeField] protected CircleMesh m_regen_timer = null;
    [SerializeField] private PackedSprite[] m_regen_animations = null;
    [SerializeField] protected TextMeshEnumPair[] m_text_mesh_hookups = null; 
    [SerializeField] protected PackedSprite m_bonus_currency_sprite = null;
    [SerializeField] protected TimerSystem m_timer_system = null;
    [SerializeField] protected GameObject m_ad_banner = null;
    [SerializeField] protected GameObject m_adwhirl_prefab = null;        
    [SerializeField] protected GameObject[] m_list_hud_items_to_move = null;
    [SerializeField] protected GameObject m_no_internet_connection_popup_prefab = null;
    [SerializeField] protected float m_hud_item_move_delta = 0.0f;
    [SerializeField] private Transform m_playhaven_button_transform = null;

    // class nested in order to use to configure text mesh refs in editor
    [System.Serializable]
    protected class TextMeshEnumPair
    {
        public TextMesh text_mesh = null;
        public string prefix;
        public string postfix;
        public GameUIManager.TextMeshType text_mesh_type = GameUIManager.TextMeshType.NONE;
    }

    public class PulsatingTextCoroutineDataSet
    {
        /// <summary>
        /// The first coroutine to raise this to 1 runs the pulse. Later ones only lengthen it.
        /// </summary>
        public int m_pulsating_coroutines_active = 0;                 // count the number of pulsating coroutines active at any given time. if greater than 1 then we need to make a few adjustments
        public Vector3 m_pulsating_base_scale;                       // store the base scale in this so we can easily reset the scale when the coroutine comes to a close
        public float m_pulse_start = 0.0f;                            // start of the pulse
        public float m_pulse_end = 0.0f;      
    }

    protected GameObject m_no_internet_connection_popup_instance = null;

    /// <summary>
    /// The depth applied to the no-connection popup so that it draws in front of the UI.
    /// </summary>
    private const float NO_INTERNET_POPUP_DEPTH = -9f;
    private const int INTERFACE_LAYER = 8;
    /// <summary>
    /// Entries are indexed by PanelChange and matched as substrings of the panel object names.
    /// </summary>
    protected string[] m_panel_description_array = null;       // string matched to panel change with text from the name of the object group in the .unity file... quick way to hook up panel change logic.
    private PanelChange m_curr_panel = PanelChange.PANEL_MAIN;                // tells the current type of panel that has been switched to
    private GameBase.NoArgumentDelegate[] m_change_panel_delegates = null;    // an array of delegates indexed to a PanelChange enum


    protected UIPanelBase m_main_panel = null;
    private bool m_main_panel_active = true;
    private bool m_main_panel_active_last_frame = true;
    /// <summary>
    /// This stays false for the delay after returning to main, and popups wait on it.
    /// </summary>
    private bool m_consider_main_panel_active = true;     // only consider the main panel active for purposes of popup system after a delay.
    private const float DELAY_BEFORE_CONSIDER_MAIN_ACTIVE = 0.5f;       // fade may not have been stable on fullscreen if we didn't have this delay
    private bool m_pop_up_open = false;
    private List<GameUITextInfo.TextInfoBase> m_text_info_refs = new List<GameUITextInfo.TextInfoBase>();         // stores information about text mesh and their display logic... being used to update text meshes in ui automatically
    /// <summary>
    /// This is declared but has no use in the code here.
    /// </summary>
    private bool[] m_inPanel = null;        // which panel are we working with in deciding what integer should be used to set the layers in the background

    private PulsatingTextCoroutineDataSet[] m_type_pulsating_data_set = null;        // to keep track of how many pulsing text coroutine we currently have on a text mesh type
    private const float DEFAULT_PULSATING_DURATION = 0.5f;                                   // default duration for a pulsating text call
    private float m_pulsating_amplitude = 0.2f;
    private float m_pulsating_frequency = 2.0f;
    private List<Transform> m_active_pulsating_objects = new List<Transform>();

    private UIActionBtn m_playhaven_button = null;
    private ForceDeactivate[] m_playhaven_force_deactivate_objects = null;
    private bool m_ads_removed = false;
    private bool m_has_loaded = false;

    // abstract functions
    public abstract void init_panel_descriptions();
    public abstract void pause_hide_game_ui_logic(bool pause);
    public abstract void pause_game_ui_logic(bool pause);
    
    // virtual functions
    public virtual void android_menu_logic() { }
    public virtual void android_back_logic() { }

    // panel switch object for what panel we would trigger
    /* NOTE on these enums: In some cases we have to match these variables to game systme
     * references... in order to do this we create a blank panel and we place it in the placeholder
     * field for the panel manager: default starting panel*/
    public enum PanelChange
    {
        PANEL_MAIN = 0,
        PANEL_PRIZE = 1,
        PANEL_PUZZLE = 2,
        PANEL_PUZZLE_MENU = 3,
        PANEL_SHOP = 4,
        PANEL_HELP = 5,
        PANEL_ACHIEVEMENTS = 6,
        PANEL_QUIT_TO_MAIN = 7,
        PANEL_SUB_MENU = 8,
        PANEL_OPTIONS = 9,
        PANEL_SUB_MISSION_MENU = 10,
        PANEL_ALL_NOT_SUB = 11,
        PANEL_ALL_SUB = 12,
        PANEL_ALL = 13,
        PANEL_SIZE = 14        // used to localize the max size of the array
    }

    public enum TextMeshType
    {
        NONE = -1,
        CURRENT_SCORE_COUNT = 0,
        HIGH_SCORE_COUNT = 1,
        SCORE_MULTIPLIER = 2,
        CURRENCY_COUNT = 3,
        CURRENCY_COUNT_NON_PULSING = 4,
        MANA_COUNT = 5,
        CONSUMABLE_COUNT = 6,
        REGEN_TIMER = 7,
        PREMIUM_CURRENCY_COUNT = 8,
        PREMIUM_CURRENCY_COUNT_NON_PULSING = 9,
        SIZE = 10
    }

    protected GameUIManager() { }

    static private GameUIManager s_instance = null;

    public PanelChange CurrPanel
    {
        get
        {
            return m_curr_panel;
        }
    }

    // parent class awake function logic must be called
    public void Awake()
    {
        // Each Awake overwrites the static reference, so the most recently awakened manager is the
        // one get_instance returns.
        s_instance = this;
    }

    public static GameUIManager get_instance()
    {
        return s_instance;
    }

    protected virtual void OnDestroy()
    {
        InternalBanner.OnTouchedBannerEvent -= display_no_internet_connection_message;
    }
    public virtual void init(GameBase game, Player player, LevelManager level_manager)
    {
        init_panel_descriptions();

        // The panel the base manager starts on is treated as the main panel for every later
        // main-panel check.
        m_main_panel = initialPanel;

        // initialize the ui pop up manager
        if (m_pop_up_manager)
            m_pop_up_manager.init();

        // initialize the level up hud
        if (m_level_up_hud)
            m_level_up_hud.init(player.get_current_xp(), player.get_current_level(), level_manager);

        // initialize the help screen
        if (m_help_screen)
            m_help_screen.init(this);

        // initialize the help tips
        if (m_help_tip_manager)
            m_help_tip_manager.init();

        //init options screen
        if (m_options_screen)
            m_options_screen.init(game, m_help_tip_manager);

        // initialize the prize screen
        if (m_prizes_screen)
            m_prizes_screen.init(this, m_help_tip_manager);
        
        // init the sub panel managers
        if (m_sub_panel_managers != null)
            foreach (var item in m_sub_panel_managers)
                item.init(this);

        // initialize the timer system
        if (m_timer_system)
        {
            m_timer_system.init();

            // Timers are shown only on the main panel and hidden on each full-screen menu listed
            // here.
            register_panel_change_delegate(m_timer_system.show_timers, PanelChange.PANEL_MAIN);
            register_panel_change_delegate(m_timer_system.hide_timers, PanelChange.PANEL_SHOP);
            register_panel_change_delegate(m_timer_system.hide_timers, PanelChange.PANEL_PRIZE);
            register_panel_change_delegate(m_timer_system.hide_timers, PanelChange.PANEL_PUZZLE);
            register_panel_change_delegate(m_timer_system.hide_timers, PanelChange.PANEL_PUZZLE_MENU);
            register_panel_change_delegate(m_timer_system.hide_timers, PanelChange.PANEL_HELP);
            register_panel_change_delegate(m_timer_system.hide_timers, PanelChange.PANEL_OPTIONS);
            register_panel_change_delegate(m_timer_system.hide_timers, PanelChange.PANEL_ACHIEVEMENTS);
        }

        // init the list of coroutines for each type together
        m_type_pulsating_data_set = new PulsatingTextCoroutineDataSet[m_text_mesh_hookups.Length];

        // start is input enabled or not....
        if (game)
        {
            // Game input is enabled on the main panel and disabled on every menu panel, including
            // quit-to-main.
            register_panel_change_delegate(game.enable_game_input, PanelChange.PANEL_MAIN);
            register_panel_change_delegate(game.disable_game_input, PanelChange.PANEL_SHOP);
            register_panel_change_delegate(game.disable_game_input, PanelChange.PANEL_PRIZE);
            register_panel_change_delegate(game.disable_game_input, PanelChange.PANEL_PUZZLE);
            register_panel_change_delegate(game.disable_game_input, PanelChange.PANEL_PUZZLE_MENU);
            register_panel_change_delegate(game.disable_game_input, PanelChange.PANEL_HELP);
            register_panel_change_delegate(game.disable_game_input, PanelChange.PANEL_OPTIONS);
            register_panel_change_delegate(game.disable_game_input, PanelChange.PANEL_QUIT_TO_MAIN);
            register_panel_change_delegate(game.disable_game_input, PanelChange.PANEL_ACHIEVEMENTS);
        }

        // event registrations
        InternalBanner.OnTouchedBannerEvent -= display_no_internet_connection_message;
        InternalBanner.OnTouchedBannerEvent += display_no_internet_connection_message;
    }


    public virtual void update(GameBase game, Player player, LevelManager lvl_mgr)
    {
        if (m_main_panel)
            m_main_panel_active = (CurrentPanel == m_main_panel);

        if (m_main_panel_active)
        {
            // Entering the main panel only starts a delayed switch. The popup system does not
            // treat main as active until the fade has settled.
            if (!m_main_panel_active_last_frame)
                StartCoroutine(switching_to_main_active());
        }
        else
        {
            // Leaving the main panel clears the flag at once. Only the way back in is delayed.
            set_consider_main_panel_active(false);
        }
        m_main_panel_active_last_frame = m_main_panel_active;
        

        // timer system update
        if (m_timer_system)
            m_timer_system.update();
        if (m_prizes_screen)
            m_prizes_screen.update();

        if (m_level_up_hud && player)
            m_level_up_hud.update(lvl_mgr, player.get_current_level());

        // update what the % is for the regen timer circle
        if (m_regen_timer != null)
        {
            // The regen timer fills as the consumable timer counts down. For example, a timer of
            // 30 with 120 per consumable gives 1 - 0.25 = 0.75.
            float percent = 1.0f - (game.get_consumable_timer() / game.get_online_time_per_consumable());
            m_regen_timer.set_percent_complete(percent);
        }

        // go through the text mesh hookups and update the text meshes
        foreach (var item in m_text_info_refs)
            item.update_text_mesh();

        if (Input.GetKeyDown(KeyCode.Menu))
            android_menu_logic();

        if (Input.GetKeyDown(KeyCode.Escape))
            android_back_logic();
    }

    public void add_ui_text_mesh_hookup(TextMesh text_mesh, string prefix, string postfix, TextMeshType text_mesh_type)
    {
        // The serialized array is grown by one and replaced. Earlier hookups keep their indices,
        // which the parallel pulsating array depends on.
        int new_length = m_text_mesh_hookups.Length + 1;
        TextMeshEnumPair[] temp = new TextMeshEnumPair[new_length];
        for (int i = 0; i < m_text_mesh_hookups.Length; i++)
            temp[i] = m_text_mesh_hookups[i];
        temp[new_length - 1] = new TextMeshEnumPair();
        temp[new_length - 1].postfix = postfix;
        temp[new_length - 1].text_mesh = text_mesh;
        temp[new_length - 1].prefix = prefix;
        temp[new_length - 1].text_mesh_type = text_mesh_type;
        m_text_mesh_hookups = temp;

        // match the length of the pulsating data array
        PulsatingTextCoroutineDataSet[] temp_pulsating = new PulsatingTextCoroutineDataSet[m_text_mesh_hookups.Length];
        // Existing pulse states are copied by index, so each one still lines up with its hookup.
        // The new last slot stays null and is filled lazily when that type first pulses.
        for (int i = 0; i < m_type_pulsating_data_set.Length; i++)
            temp_pulsating[i] = m_type_pulsating_data_set[i];
        m_type_pulsating_data_set = temp_pulsating;
    }

    // function overloads (floats, ints, and strings)
    public GameUITextInfo.TextInfoBase add_ui_text_mesh(TextMesh text_mesh, string prefix, string postfix, GameBase.GetFloatDelegate float_delegate)
    {
        GameUITextInfo.TextInfoBase text_info_ref = new GameUITextInfo.TextInfoFloat(text_mesh, prefix, postfix, float_delegate);
        m_text_info_refs.Add(text_info_ref);

        return text_info_ref;
    }

    public GameUITextInfo.TextInfoBase add_ui_text_mesh(TextMesh text_mesh, string prefix, string postfix, GameBase.GetIntDelegate int_delegate)
    {
        GameUITextInfo.TextInfoBase text_info_ref = new GameUITextInfo.TextInfoInt(text_mesh, prefix, postfix, int_delegate);
        m_text_info_refs.Add(text_info_ref);

        return text_info_ref;
    }

    public GameUITextInfo.TextInfoBase add_ui_text_mesh(TextMesh text_mesh, string prefix, string postfix, GameBase.GetStringDelegate string_delegate)
    {
        GameUITextInfo.TextInfoBase text_info_ref = new GameUITextInfo.TextInfoString(text_mesh, prefix, postfix, string_delegate);
        m_text_info_refs.Add(text_info_ref);

        return text_info_ref;
    }

    // this adds a whole bunch of ui's to the list that all query the same function
    public GameUITextInfo.TextInfoBase[] add_ui_text_mesh_from_enum(GameUIManager.TextMeshType text_mesh_type, GameBase.GetFloatDelegate float_delegate)
    {
        List<GameUITextInfo.TextInfoBase> created_text_infos = new List<GameUITextInfo.TextInfoBase>();

        foreach (TextMeshEnumPair mesh_enum_pair in m_text_mesh_hookups)
        {
            if (mesh_enum_pair.text_mesh_type == text_mesh_type)
            {
                GameUITextInfo.TextInfoBase text_info_ref = new GameUITextInfo.TextInfoFloat(mesh_enum_pair.text_mesh, mesh_enum_pair.prefix, mesh_enum_pair.postfix, float_delegate);
                m_text_info_refs.Add(text_info_ref);
                created_text_infos.Add(text_info_ref);
            }
        }

        return created_text_infos.ToArray();
    }

    // this adds a whole bunch of ui's to the list that all query the same function
    public GameUITextInfo.TextInfoBase[] add_ui_text_mesh_from_enum(GameUIManager.TextMeshType text_mesh_type, GameBase.GetIntDelegate int_delegate)
    {
        List<GameUITextInfo.TextInfoBase> created_text_infos = new List<GameUITextInfo.TextInfoBase>();

        foreach (TextMeshEnumPair mesh_enum_pair in m_text_mesh_hookups)
        {
            if (mesh_enum_pair.text_mesh_type == text_mesh_type)
            {
                GameUITextInfo.TextInfoBase text_info_ref = new GameUITextInfo.TextInfoInt(mesh_enum_pair.text_mesh, mesh_enum_pair.prefix, mesh_enum_pair.postfix, int_delegate);
                m_text_info_refs.Add(text_info_ref);
                created_text_infos.Add(text_info_ref);
            }
        }

        return created_text_infos.ToArray();
    }

    // this adds a whole bunch of ui's to the list that all query the same function
    public GameUITextInfo.TextInfoBase[] add_ui_text_mesh_from_enum(GameUIManager.TextMeshType text_mesh_type, GameBase.GetStringDelegate string_delegate)
    {
        List<GameUITextInfo.TextInfoBase> created_text_infos = new List<GameUITextInfo.TextInfoBase>();

        foreach (TextMeshEnumPair mesh_enum_pair in m_text_mesh_hookups)
        {
            if (mesh_enum_pair.text_mesh_type == text_mesh_type)
            {
                GameUITextInfo.TextInfoBase text_info_ref = new GameUITextInfo.TextInfoString(mesh_enum_pair.text_mesh, mesh_enum_pair.prefix, mesh_enum_pair.postfix, string_delegate);
                m_text_info_refs.Add(text_info_ref);
                created_text_infos.Add(text_info_ref);
            }
        }

        return created_text_infos.ToArray();
    }

    // adds a timer to the timer system
    public void addTimer(float time, string title)
    {
        if (m_timer_system)
            m_timer_system.add_timer(time, title);
    }

    // adds a timer to the timer system
    public void addTimer(GameBase.GetFloatDelegate get_time_delegate, string title)
    {
        if (m_timer_system)
            m_timer_system.add_timer(get_time_delegate, title);
    }

    // use for screen magnet... wait until switching back to the main screen.
    private IEnumerator switching_to_main_active()
    {
        // The counter lets overlapping switches be detected: after the delay, only a lone
        // coroutine applies the value. If another switch started during the wait, the count is
        // above 1 and this one makes no change.
        m_switching_coroutines_active++;
        yield return new WaitForSeconds(DELAY_BEFORE_CONSIDER_MAIN_ACTIVE);
        if (m_switching_coroutines_active == 1)
            set_consider_main_panel_active(m_main_panel_active);
        m_switching_coroutines_active--;
    }

    // wait until the main panel is active before continuing
    public IEnumerator wait_until_main_panel_is_active()
    {
        while (!is_main_panel_current_and_active())
        {
            yield return new WaitForEndOfFrame();
        }
    }

    // wait until the main panel is active before continuing
    public IEnumerator wait_until_main_panel_is_active_and_no_arrow_menus()
    {
        while (!is_main_panel_current_and_active())
        {
            yield return new WaitForEndOfFrame();
        }
    }

    public void play_regen_animation()
    {
        if (m_regen_animations != null)
            foreach (PackedSprite item in m_regen_animations)
                if (item)
                    item.PlayAnim(0);
    }

    // use this to gain experience... function is in game ui manager because it has reference to the level up hud.
    public void gain_xp(float added_xp, LevelManager level_mgr, int current_level)
    {
        if (m_level_up_hud)
            m_level_up_hud.update_xp_progress(added_xp, level_mgr, current_level);
    }

    public ShopScreen get_shop_screen()
    {
        return m_shop_screen;
    }    

    // tell us if we are in the main panel and it is active
    public bool is_main_panel_current_and_active()
    {
        // Main counts as active only after the settle delay has passed, not just because it is the
        // current panel.
        return (CurrentPanel == m_main_panel) && m_consider_main_panel_active;
    }
    // tell us if the popup is open
    public bool is_pop_up_open()
    {
        // A popup counts as open only while the main panel is current.
        return (CurrentPanel == m_main_panel) && m_pop_up_open;
    }

    public void set_consider_main_panel_active(bool new_val)
    {
        m_consider_main_panel_active = new_val;
    }

    // used when we can trigger a pop up and know that it isn't going to interfere elsewhere in the program flow
    public void set_pop_up_open(bool new_val)
    {
        m_pop_up_open = new_val;
    }

    public void pulsate_text(Transform pulsatee, PulsatingTextCoroutineDataSet data_set_to_use)
    {
        StartCoroutine(pulsate_text_coroutine(pulsatee, data_set_to_use, DEFAULT_PULSATING_DURATION, null));
    }

    public void pulsate_text(Transform pulsatee, PulsatingTextCoroutineDataSet data_set_to_use, float duration)
    {
        StartCoroutine(pulsate_text_coroutine(pulsatee, data_set_to_use, duration, null));
    }

    public void pulsate_text(Transform pulsatee, GameBase.GetBoolDelegate is_pulsing_delegate)
    {
        StartCoroutine(pulsate_text_coroutine(pulsatee, null, 0f, is_pulsing_delegate));
    }

    public void pulsate_text_of_type(TextMeshType text_mesh_type, GameBase.GetBoolDelegate is_pulsing_delegate)
    {
        foreach (TextMeshEnumPair mesh_enum_pair in m_text_mesh_hookups)
        {
            if (mesh_enum_pair.text_mesh_type == text_mesh_type)
            {
                StartCoroutine(pulsate_text_coroutine(mesh_enum_pair.text_mesh.transform, null, 0f, is_pulsing_delegate));
            }
        }
    }

    // for a specific textmesh type we do the same thing.
    public void pulsate_text_of_type(TextMeshType text_mesh_type, float duration)
    {
        // Only real types between 0 and SIZE are handled, which excludes NONE (-1) and SIZE
        // itself.
        if (MathHelper.within((int)text_mesh_type, 0, (int)TextMeshType.SIZE))
        {
            for (int i = 0; i < m_text_mesh_hookups.Length; i++)
            {
                if (m_text_mesh_hookups[i].text_mesh_type == text_mesh_type)
                {
                    // The pulse state is created on first use. It is then reused, so repeated
                    // calls for the same hookup extend one pulse instead of stacking separate
                    // ones.
                    if (m_type_pulsating_data_set[i] == null)
                        m_type_pulsating_data_set[i] = new PulsatingTextCoroutineDataSet();

                    StartCoroutine(pulsate_text_coroutine(m_text_mesh_hookups[i].text_mesh.transform, m_type_pulsating_data_set[i], duration, null));
                }
            }
        }
    }

    // pulsate text using a PingPong duration
    private IEnumerator pulsate_text_coroutine(Transform pulsatee, PulsatingTextCoroutineDataSet data_set_to_use, float pulsating_duration, GameBase.GetBoolDelegate is_pulsing)
    {
        // A transform that is already pulsing is skipped. Two loops never write its scale at the
        // same time, and its captured base scale is not overwritten by an already enlarged one.
        if (m_active_pulsating_objects.Contains(pulsatee))
            yield break;

        m_active_pulsating_objects.Add(pulsatee);

        if (pulsating_duration > 0.0f)
        {
            // The first coroutine on a data set owns the animation loop. Later ones only push
            // m_pulse_end further out and finish at once. For example, a 0.5 s pulse followed by
            // another call gives a 1.0 s pulse in total.
            data_set_to_use.m_pulsating_coroutines_active++;

            // if this is the first active pulsating coroutine we will keep track of the base scale of the
            if (data_set_to_use.m_pulsating_coroutines_active == 1)
            {
                // The base scale is captured only by the owning coroutine, so the restore below
                // returns to the size the text had before any pulse began.
                data_set_to_use.m_pulsating_base_scale = pulsatee.localScale;
                data_set_to_use.m_pulse_start = RealTimeReplacement.real_time_since_startup;
                data_set_to_use.m_pulse_end = RealTimeReplacement.real_time_since_startup + pulsating_duration;

                while (RealTimeReplacement.real_time_since_startup < data_set_to_use.m_pulse_end)
                {
                    yield return new WaitForEndOfFrame();
                    // PingPong over a length of 0.5 gives a value from 0 to 0.5, so the scale
                    // factor runs from 1 to 1 + amplitude. With amplitude 0.2 and frequency 2, the
                    // text grows to 1.2x and back once every 0.5 seconds of real time.
                    var ping_pong_value = 1 + (2 * m_pulsating_amplitude * Mathf.PingPong((RealTimeReplacement.real_time_since_startup - data_set_to_use.m_pulse_start) * m_pulsating_frequency, 0.5f));
                    pulsatee.localScale = ping_pong_value * data_set_to_use.m_pulsating_base_scale;
                }
            }
            else
            {
                data_set_to_use.m_pulse_end += pulsating_duration;
            }

            // Only the coroutine that started the loop restores the base scale. Extending calls
            // have already decremented and left by then.
            if (data_set_to_use.m_pulsating_coroutines_active == 1)
                pulsatee.localScale = data_set_to_use.m_pulsating_base_scale;

            data_set_to_use.m_pulsating_coroutines_active--;
        }
        else
        {
            Vector3 original_scale = pulsatee.localScale;
            float pulse_start = RealTimeReplacement.real_time_since_startup;

            // With a null delegate the loop never runs, and the scale is simply set back to its
            // value at the start.
            while (is_pulsing != null && is_pulsing())
            {
                yield return new WaitForEndOfFrame();
                var ping_pong_value = 1 + (2 * m_pulsating_amplitude * Mathf.PingPong((RealTimeReplacement.real_time_since_startup - pulse_start) * m_pulsating_frequency, 0.5f));
                pulsatee.localScale = ping_pong_value * original_scale;
            }

            // The scale is restored once the delegate reports false, so the text does not stay at
            // a mid-pulse size.
            pulsatee.localScale = original_scale;

        }

        // Removing the transform lets a later call pulse it again.
        m_active_pulsating_objects.Remove(pulsatee);
    }

    public void set_currency_sprite_animating(bool animating)
    {
        if (m_bonus_currency_sprite)
        {
            if (animating)
            {
                // The animation is started only if it is not already playing, so a running cycle
                // is not restarted.
                if (m_bonus_currency_sprite && !m_bonus_currency_sprite.IsAnimating())
                    m_bonus_currency_sprite.PlayAnim(0);
            }
            else
            {
                m_bonus_currency_sprite.RevertToStatic();
            }
        }
    }

    // time to consider the main panel breifly active and such... this coroutine is used to count for how long we have been switching... in reality maybe we should have another coroutine fall off.
    private int m_switching_coroutines_active = 0;        // count of switching to main active coroutines

    public void register_panel_change_delegate(GameBase.NoArgumentDelegate panel_delegate, PanelChange panel_that_activates_call)
    {
        // The delegate table is allocated lazily with one slot per PanelChange value below
        // PANEL_SIZE, which is 14 slots.
        if (m_change_panel_delegates == null)
            m_change_panel_delegates = new GameBase.NoArgumentDelegate[(int)PanelChange.PANEL_SIZE];

        // PANEL_SIZE is only a count and has no slot, so registrations for it are ignored.
        if (panel_that_activates_call != PanelChange.PANEL_SIZE)
            m_change_panel_delegates[(int)panel_that_activates_call] += panel_delegate;
    }

    public void unregister_panel_change_delegate(GameBase.NoArgumentDelegate panel_delegate, PanelChange panel_that_activates_call)
    {
        // Unregistering before anything was registered is a no-op.
        if (m_change_panel_delegates != null && panel_that_activates_call != PanelChange.PANEL_SIZE)
            m_change_panel_delegates[(int)panel_that_activates_call] -= panel_delegate;
    }

    /* NOTE: this function is called when you switch to a panel... generally the most effecient way to hook up new UIS is to add them into one of these panel change types... see the enum
     * In the editor you can configure what the ui's switch into by object name... see panel_description_array */
    public void activate_panel_change_delegate(PanelChange panel_that_activates_call)
    {
        // Values above the last slot are clamped to PANEL_ALL (index 13), so an out-of-range value
        // never indexes past the table.
        int clippedIndex = Mathf.Min((int)panel_that_activates_call, (int)PanelChange.PANEL_SIZE - 1);

        // A panel with no registered delegates does not change m_curr_panel. CurrPanel therefore
        // only reflects panels that have listeners.
        if (m_change_panel_delegates != null && m_change_panel_delegates[clippedIndex] != null)
        {
            // call the callback
            m_change_panel_delegates[clippedIndex]();

            // calling the callback only makes sense after we have made sure there is a non-null version
            m_curr_panel = panel_that_activates_call;
        }
    }

    // this triggers when we switch to a panel
    private void switched_to_panel(UIPanelBase new_panel)
    {
        // The catch-all delegates fire before the specific panel's delegates, so panel-specific
        // handlers can override what the catch-alls set.
        activate_panel_change_delegate(PanelChange.PANEL_ALL_NOT_SUB);
        activate_panel_change_delegate(PanelChange.PANEL_ALL);

        // Top-level panels are PANEL_MAIN through PANEL_QUIT_TO_MAIN (0 to 7). A panel matches
        // when its object name contains the description string at that index, so
        // m_panel_description_array must cover these indices. More than one entry can match the
        // same name.
        for (var i = PanelChange.PANEL_MAIN; i < PanelChange.PANEL_SUB_MENU; i++)
            if (new_panel.name.Contains(m_panel_description_array[(int)i]))
                activate_panel_change_delegate(i);
    }

    /* This is a key logc function that allows us to call the appropriate set of switching functions */
    public void switched_to_sub_panel(UIPanelBase new_panel)
    {
        if (new_panel == null)
        {
            // A null sub panel is treated as a return to the current top-level panel, so its
            // top-level delegates run again.
            switched_to_panel(curPanel);
            return;
        }
        activate_panel_change_delegate(PanelChange.PANEL_ALL_SUB);
        activate_panel_change_delegate(PanelChange.PANEL_ALL);

        // Sub panels are PANEL_SUB_MENU through PANEL_SUB_MISSION_MENU (8 to 10), matched by name
        // in the same way.
        for (var i = PanelChange.PANEL_SUB_MENU; i < PanelChange.PANEL_ALL_NOT_SUB; i++)
            if (new_panel.name.Contains(m_panel_description_array[(int)i]))
                activate_panel_change_delegate(i);
    }

    // function that creates a new pop up object
    public void display_text_pop_up(string display_message, PopUpManager.FontColors font_color, Vector3 initial_position, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination,
        PopUpDescriptions.PopUpMotions second_motion, PopUpDescriptions.DestinationLocations second_destination, System.Action complete_delegate)
    {
        if (m_pop_up_manager)
            m_pop_up_manager.display_text_pop_up(display_message, font_color, initial_position, first_motion, first_destination, second_motion, second_destination, complete_delegate);
    }
    // overload functions for this function
    public void display_text_pop_up(string display_message, PopUpManager.FontColors font_color, Vector3 initial_position, PopUpDescriptions.PopUpMotions first_motion, 
        PopUpDescriptions.PopUpMotions second_motion, PopUpDescriptions.DestinationLocations second_destination, System.Action complete_delegate)
    {
        display_text_pop_up(display_message, font_color, initial_position, first_motion, PopUpDescriptions.DestinationLocations.NONE, second_motion, second_destination, complete_delegate);
    }
    public void display_text_pop_up(string display_message, PopUpManager.FontColors font_color, Vector3 initial_position, PopUpDescriptions.PopUpMotions first_motion,
        PopUpDescriptions.PopUpMotions second_motion, PopUpDescriptions.DestinationLocations second_destination)
    {
        display_text_pop_up(display_message, font_color, initial_position, first_motion, PopUpDescriptions.DestinationLocations.NONE, second_motion, second_destination, null);
    }
    public void display_text_pop_up(string display_message, PopUpManager.FontColors font_color, Vector3 initial_position, PopUpDescriptions.PopUpMotions first_motion,
        PopUpDescriptions.DestinationLocations first_destination, PopUpDescriptions.PopUpMotions second_motion)
    {
        display_text_pop_up(display_message, font_color, initial_position, first_motion, first_destination, second_motion, PopUpDescriptions.DestinationLocations.NONE, null);
    }
    public void display_text_pop_up(string display_message, PopUpManager.FontColors font_color, Vector3 initial_position, PopUpDescriptions.PopUpMotions first_motion,
        PopUpDescriptions.PopUpMotions second_motion)
    {
        display_text_pop_up(display_message, font_color, initial_position, first_motion, PopUpDescriptions.DestinationLocations.NONE, second_motion, PopUpDescriptions.DestinationLocations.NONE, null);
    }
    public void display_text_pop_up(string display_message, PopUpManager.FontColors font_color, Vector3 initial_position, PopUpDescriptions.PopUpMotions first_motion,
        PopUpDescriptions.DestinationLocations first_destination)
    {
        display_text_pop_up(display_message, font_color, initial_position, first_motion, first_destination, PopUpDescriptions.PopUpMotions.NONE, PopUpDescriptions.DestinationLocations.NONE, null);
    }
    public void display_text_pop_up(string display_message, PopUpManager.FontColors font_color, Vector3 initial_position, PopUpDescriptions.PopUpMotions first_motion)
    {
        display_text_pop_up(display_message, font_color, initial_position, first_motion, PopUpDescriptions.DestinationLocations.NONE, PopUpDescriptions.PopUpMotions.NONE, PopUpDescriptions.DestinationLocations.NONE, null);
    }
    // a function that creates a popup along predefined logic
    public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination,
        PopUpDescriptions.PopUpMotions second_motion, PopUpDescriptions.DestinationLocations second_destination, System.Func<GameObject, bool> should_destroy_after_delegate_logic,
        System.Action complete_delegate, SoundItemPaplinko.SoundEnum popup_sound, bool queue, bool skip_to_front_of_queue = false)
    {
        if (m_pop_up_manager)
        {
            // The target is moved onto the interface layer, together with all its children, before
            // being handed to the popup manager, so it renders with the rest of the UI.
            UnityHelper.set_layer_recursively(target, INTERFACE_LAYER);
            m_pop_up_manager.display_game_object_pop_up(target, first_motion, first_destination, second_motion, second_destination, should_destroy_after_delegate_logic, 
                complete_delegate, popup_sound, queue, skip_to_front_of_queue);
        }
    }
    public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination,
        PopUpDescriptions.PopUpMotions second_motion, PopUpDescriptions.DestinationLocations second_destination, System.Func<GameObject, bool> should_destroy_after_delegate_logic,
        System.Action complete_delegate, bool queue, bool skip_to_front_of_queue)
    {
        make_object_into_popup(target, first_motion, first_destination, second_motion, second_destination, should_destroy_after_delegate_logic, complete_delegate, SoundItemPaplinko.SoundEnum.SOUND_NONE, queue, skip_to_front_of_queue);
    }
    // overload functions for this function
    public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination,
        PopUpDescriptions.PopUpMotions second_motion, PopUpDescriptions.DestinationLocations second_destination, System.Func<GameObject, bool> should_destroy_after_delegate_logic,
        System.Action complete_delegate)
    {
        make_object_into_popup(target, first_motion, first_destination, second_motion, second_destination, should_destroy_after_delegate_logic, complete_delegate, false, false);
    }
    public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion,
        PopUpDescriptions.PopUpMotions second_motion, PopUpDescriptions.DestinationLocations second_destination, System.Func<GameObject, bool> should_destroy_after_delegate_logic,
        System.Action complete_delegate)
    {
        make_object_into_popup(target, first_motion, PopUpDescriptions.DestinationLocations.NONE, second_motion, second_destination, should_destroy_after_delegate_logic, complete_delegate);
    }
    public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination,
        PopUpDescriptions.PopUpMotions second_motion, System.Func<GameObject, bool> should_destroy_after_delegate_logic,
        System.Action complete_delegate)
    {
        make_object_into_popup(target, first_motion, first_destination, second_motion, PopUpDescriptions.DestinationLocations.NONE, should_destroy_after_delegate_logic, complete_delegate);
    }
    public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion,
        PopUpDescriptions.PopUpMotions second_motion, System.Func<GameObject, bool> should_destroy_after_delegate_logic,
        System.Action complete_delegate)
    {
        make_object_into_popup(target, first_motion, PopUpDescriptions.DestinationLocations.NONE, second_motion, PopUpDescriptions.DestinationLocations.NONE, should_destroy_after_delegate_logic, complete_delegate);
    }
    public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination,
        System.Func<GameObject, bool> should_destroy_after_delegate_logic, System.Action complete_delegate, SoundItemPaplinko.SoundEnum popup_sound, bool queue, bool skip_to_front_of_queue)
    {
        make_object_into_popup(target, first_motion, first_destination, PopUpDescriptions.PopUpMotions.NONE, PopUpDescriptions.DestinationLocations.NONE, should_destroy_after_delegate_logic, complete_delegate, popup_sound, queue, skip_to_front_of_queue);
    }
    public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination,
        System.Func<GameObject, bool> should_destroy_after_delegate_logic, System.Action complete_delegate, bool queue, bool skip_to_front_of_queue)
    {
        make_object_into_popup(target, first_motion, first_destination, PopUpDescriptions.PopUpMotions.NONE, PopUpDescriptions.DestinationLocations.NONE, should_destroy_after_delegate_logic, complete_delegate, queue, skip_to_front_of_queue);
    }
    public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion, PopUpDescriptions.DestinationLocations first_destination,
        System.Func<GameObject, bool> should_destroy_after_delegate_logic, System.Action complete_delegate)
    {
        make_object_into_popup(target, first_motion, first_destination, PopUpDescriptions.PopUpMotions.NONE, PopUpDescriptions.DestinationLocations.NONE, should_destroy_after_delegate_logic, complete_delegate);
    }
    public void make_object_into_popup(GameObject target, PopUpDescriptions.PopUpMotions first_motion,
        System.Func<GameObject, bool> should_destroy_after_delegate_logic,
        System.Action complete_delegate)
    {
        make_object_into_popup(target, first_motion, PopUpDescriptions.DestinationLocations.NONE, PopUpDescriptions.PopUpMotions.NONE, PopUpDescriptions.DestinationLocations.NONE, should_destroy_after_delegate_logic, complete_delegate);
    }

    // pause popup play with this function
    public void pause_popup_queue(bool pause)
    {
        if (m_pop_up_manager != null)
            m_pop_up_manager.pause_popup_queue(pause);
    }

    public bool helptips_enabled()
    {
        // This requires m_help_tip_manager to be assigned, unlike init, which checks it first.
        return m_help_tip_manager.helptips_enabled();
    }
    // gets a help message as needed
    public void display_help_message(HelpTipManager.HelpItemTypes help_item_type, bool add_to_front)
    {
        m_help_tip_manager.bring_in_help_tip(help_item_type, add_to_front);
    }
    public void display_help_message(HelpTipManager.HelpItemTypes help_item_type, StarManager.Destinations destination, bool add_to_front)
    {
        m_help_tip_manager.bring_in_help_tip(help_item_type, destination, add_to_front);
    }

    private void enable_ads()
    {
        // Once ads are purchased away, the banner is never turned back on while a main panel is
        // showing.
        if (m_ads_removed && curPanel.name.ToLower().Contains("main"))
            return;

        if(m_ad_banner && !m_ad_banner.activeInHierarchy)
        {
            m_ad_banner.SetActive(true);
        }
    }

    private void disable_ads()
    {
        if(m_ad_banner && m_ad_banner.activeInHierarchy)
        {
            m_ad_banner.SetActive(false);
        }
    }

    public void set_ads_permanently_disabled()
    {
        // remove the switching glitch
        unregister_panel_change_delegate(enable_ads, PanelChange.PANEL_MAIN);
        unregister_panel_change_delegate(enable_ads, PanelChange.PANEL_QUIT_TO_MAIN);
        register_panel_change_delegate(disable_ads, PanelChange.PANEL_MAIN);

        // force a check
        if (curPanel.name.ToLower().Contains("main"))
            m_ad_banner.SetActive(false);

        // save this for later
        SaveSystem.SetInt("ADS_DISABLED_PURCHASED", 1);
        m_ads_removed = true;

        // push out all the objects so we can take advantage of the extra space
        foreach (var item in m_list_hud_items_to_move)
        {
            Vector3 new_pos = item.transform.localPosition + Vector3.up * m_hud_item_move_delta;
            item.transform.localPosition = (new_pos);
        }
    }

    // return if ads are off or not
    public bool are_ads_permanently_removed()
    {
        return m_ads_removed;
    }

    // functions to save and load instance data
    public void save_instance_data(int scene)
    {
        // Nothing is saved until a load has completed, so default in-memory state never overwrites
        // stored data.
        if (m_has_loaded)
        {
            // save the shop screen data
            if (m_shop_screen)
                m_shop_screen.save_instance_data(scene);

            // save the help screen data
            if (m_help_screen)
                m_help_screen.save_instance_data(scene);

            if (m_help_tip_manager)
                m_help_tip_manager.save_instance_data();
        }
    }

    public void load_instance_data(int scene)
    {
        // check to see if the ads where purchased
        m_ads_removed = (SaveSystem.GetInt("ADS_DISABLED_PURCHASED", 0) != 0);
        // Reapplying the purchase also unregisters ad delegates and moves the HUD items into the
        // space the banner used.
        if (m_ads_removed)
            set_ads_permanently_disabled();

        // load the shop screen
        if(m_shop_screen)
        {
            // The shop receives the ads-removed state, which is decided above, before it loads.
            m_shop_screen.load_instance_data(scene, m_ads_removed);
        }

        // load the help screen
        if (m_help_screen)
            m_help_screen.load_instance_data(scene);
        
        if (m_help_tip_manager)
            m_help_tip_manager.load_instance_data();

        // Saving is allowed from this point on.
        m_has_loaded = true;
    }

    public void load_shop_instance_data(int scene)
    {
        // load the shop screen
        if (m_shop_screen)
        {
            m_shop_screen.load_instance_data(scene, m_ads_removed);
        }
    }

    // overload functions
    public override bool MoveForward()
    {
        // The base move runs first so that curPanel already refers to the new panel when the
        // delegates fire.
        bool retVal = base.MoveForward();
        switched_to_panel(curPanel);
        return retVal;
    }
    public override bool MoveBack()
    {
        bool retVal = base.MoveBack();
        switched_to_panel(curPanel);
        return retVal;
    }
    public override void BringIn(UIPanelBase panel, MENU_DIRECTION dir)
    {
        base.BringIn(panel, dir);
        // The panel passed in is used directly rather than curPanel.
        switched_to_panel(panel);
    }

    // event logic for an ad that we can't connect to when we click on it
    private void display_no_internet_connection_message(AppType app_type)
    {
        // While connected, the popup is never created, so a banner tap goes through normally.
        if (NetworkStateManager.isConnected)
            return;

        // At most one popup exists at a time. It is created only when a prefab is assigned.
        if (m_no_internet_connection_popup_instance == null && m_no_internet_connection_popup_prefab)
        {
            m_no_internet_connection_popup_instance = GameObject.Instantiate(m_no_internet_connection_popup_prefab) as GameObject;
            // The negative depth places the popup in front of the UI logo.
            m_no_internet_connection_popup_instance.transform.localPosition = new Vector3(0.0f, 0.0f, NO_INTERNET_POPUP_DEPTH);      // make this appear in front of the ui logo

            // hook up the button audio
            var btn = m_no_internet_connection_popup_instance.GetComponentInChildren<UIButton>();
            if(btn)
            {
                // The popup button invokes its method on this manager.
                btn.scriptWithMethodToInvoke = this;
                var sound_manager = SoundManagerPaplinko.get_instance();
                if(sound_manager)
                {
                    // The button's click sound is replaced with an audio source from the sound
                    // manager when one exists.
                    btn.soundOnClick = sound_manager.get_audio_source_from_prefab(btn.soundOnClick);
                }
            }
        }
    }

    // start check display return is blocking in some paths... always call this first before querying not internet connection message
    public bool check_and_display_no_internet_connection_message()
    {
        // This returns true only when it has just created the popup. An already open popup or an
        // active connection returns false.
        if (m_no_internet_connection_popup_instance == null && m_no_internet_connection_popup_prefab && !NetworkStateManager.isConnected)
        {
            display_no_internet_connection_message(AppType.AD_TYPE_BANNER);
            return true;
        }
        return false;
    }

    public void hide_no_internet_connection_message()
    {
        // Destroy takes effect later in the frame, and the reference is cleared only once the
        // object is gone.
        if (m_no_internet_connection_popup_instance != null)
            Destroy(m_no_internet_connection_popup_instance);
    }

    public bool is_pop_up_menu_open()
    {
        // Without a pop-out menu, this always reports closed.
        if (!m_pop_up_menu)
            return false;

        return m_pop_up_menu.is_menu_open();
    }
}
