/*
 * Abstract singleton base for a game scene. It keeps the consumable count regenerating on a timer,
 * tracks time spent in the main game panel, and handles pausing, save-data versioning and offline
 * regeneration. init reads the limits and regen rates from ABVariables and loads the saved run
 * count, and post_init builds cumulative currency spawn chances from a spawner. update, given the
 * player and UI manager, counts down the regen timer in seconds corrected for time dilation and
 * advances a static in-game clock only while the main panel is active with no pop-up. Subclasses
 * supply input toggling and pause_game_simulation, and pause changes notify registered delegates
 * before the simulation is paused.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
///  GameBase class is a utility class to store data and functions that may be accessed through this class.
/// </summary>
public abstract class GameBase : MonoBehaviour
{
    public enum GameVersion
    {
        BOTH = 0,
        RED = 1,
        BLUE = 2
    };
    
    public enum TimeUnits
    {
        second,
        minute,
        hour
    };

    protected const string CONSUMABLE_NAME = "Ball";

    [SerializeField]
    protected string m_game_name;

    private static float s_online_time_per_consumable;
    /// <summary>
    /// Online regen is counted in seconds and offline regen in minutes; no code here changes these
    /// units.
    /// </summary>
    private static TimeUnits s_online_time_unit = TimeUnits.second;
    private float m_online_regen_rate;

    private static float s_offline_time_per_consumable;
    private static TimeUnits s_offline_time_unit = TimeUnits.minute;
    private float m_offline_regen_rate;

    private int m_consumable_limit;
    private int m_consumable_start;

    [SerializeField]
    private GameObject m_parent_while_running;

    [SerializeField]
    protected AchievementSystem m_achievement_manager;

    protected Camera m_main_camera;
    protected static float s_version = 1.3f;

    private static float s_in_game_time = 0f;
    private static float s_in_game_delta_time = -1.0f; //a delta time which corresponds to the main panel activity
    /// <summary>
    /// Holds 1 / Time.timeScale as last set by set_game_time_dilation; get_real_delta_time
    /// multiplies by it to undo the dilation.
    /// </summary>
    private static float s_cached_inverse_time_dilation = 1.0f;
    /// <summary>
    /// Seconds left until the next consumable; reset to m_consumable_timer_start_val on each regen.
    /// </summary>
    protected float m_consumable_timer = 0f;
    protected float m_consumable_timer_start_val = 0f;
    protected int m_number_of_runs;
    protected static int s_scene_number;

    protected bool m_is_paused = false;
    protected Action<bool> m_paused_delegate;

    protected int[] m_currency_values;
    /// <summary>
    /// Running totals of the currency items' percent chances, filled by post_init.
    /// </summary>
    protected int[] m_currency_spawn_percentages;

    private static GameBase s_instance = null;
    protected UpdateVersionDelegate m_update_version_event;

    public abstract void enable_game_input();
    public abstract void disable_game_input();

    protected abstract void pause_game_simulation(bool pause, bool hide_game_objs);

    /// <summary>
    /// Each Awake overwrites the singleton, so get_instance returns the most recently woken
    /// instance.
    /// </summary>
    public void Awake()
    {
        s_instance = this;
    }

    /// <summary>
    /// Provide a static method to easily get the singleton instance for GameBase
    /// </summary>
    public static GameBase get_instance()
    {
        return s_instance;
    }

    public delegate bool GetBoolDelegate();
    public delegate int GetIntDelegate();
    public delegate string GetStringDelegate();
    public delegate float GetFloatDelegate();

    public delegate void BoolValueChangedDelegate(bool new_value);
    public delegate void IntValueChangedDelegate(int new_value);
    public delegate void IntValueChangedWithBoolDelegate(int new_value, bool toggle);
    public delegate void Int3ValueChangedDelegate(int new_value, int new_value2, int new_value3);
    public delegate void NoArgumentDelegate();
    public delegate void UpdateVersionDelegate(float from_version, float to_version);

    /// <summary>
    /// The limit is fixed at 30, while the start count and regen rates come from ABVariables. The
    /// online timer starts full, e.g. a rate of 20 gives 20 seconds, because the online unit is
    /// seconds. Setting s_in_game_delta_time to 0 ends the Time.deltaTime fallback in
    /// get_in_game_delta_time.
    /// </summary>
    public virtual void init(int scene_number)
    {
        m_consumable_limit = 30;
        m_consumable_start = ABVariables.STARTING_CONSUMABLES.Value;
        
        s_online_time_per_consumable = ABVariables.OnlineRegenRate;
        s_offline_time_per_consumable = ABVariables.OFFLINE_REGEN_RATE.Value;

        m_online_regen_rate = ABVariables.OnlineRegenRate;
        m_offline_regen_rate = ABVariables.OFFLINE_REGEN_RATE.Value;

        s_scene_number = scene_number;

        m_consumable_timer_start_val = calulate_online_consumable_rate_in_seconds();
        m_consumable_timer = m_consumable_timer_start_val;
        m_number_of_runs = SaveSystem.GetInt("GameBase::number_of_runs", 0);

        // Null unless a Camera is attached to this same object.
        m_main_camera = gameObject.GetComponent<Camera>();

        if (m_parent_while_running)
        {
            transform.parent = m_parent_while_running.transform;
        }
        
        if (m_achievement_manager)
        {
            m_achievement_manager.init();
        }

        s_in_game_delta_time = 0.0f;
    }

    public virtual void post_init(SpawnerBase spawner_base)
    {
        if (spawner_base)
        {
            ItemBase[] currency_items = spawner_base.get_item_base_array_of_type(ItemBase.ItemType.ITEM_CURRENCY);
            if (currency_items != null)
            {
                m_currency_values = new int[currency_items.Length];
                m_currency_spawn_percentages = new int[currency_items.Length];
                // Percentages are summed as the loop runs, so chances of 50, 30 and 20 become 50,
                // 80 and 100.
                for (int i = 0; i < currency_items.Length; ++i)
                {
                    m_currency_values[i] = currency_items[i].get_item_identifier();
                    m_currency_spawn_percentages[i] = currency_items[i].get_percent_chance();
                    if (i > 0)
                        m_currency_spawn_percentages[i] += m_currency_spawn_percentages[i - 1];
                }
            }
        }
    }

    public void increment_number_of_runs()
    {
        ++m_number_of_runs;
        SaveSystem.SetInt("GameBase::number_of_runs", m_number_of_runs);
    }

    public virtual void update(Player player, GameUIManager game_ui_mgr)
    {
        // The timer is skipped while time is nearly stopped (scale below 0.01); otherwise it runs
        // on real seconds. For example, at scale 0.5 Time.deltaTime is doubled back by the cached
        // inverse.
        if (Time.timeScale >= 0.01)
        {
            m_consumable_timer -= get_real_delta_time();
            if (m_consumable_timer <= 0.0f)
            {
                // Resets to the full period; any overshoot below zero is dropped.
                m_consumable_timer = m_consumable_timer_start_val;
                // Effects run only when increment_current_consumable returns true and a UI manager
                // was passed; the sound also needs the main panel active or a pop-up open.
                if (player && player.increment_current_consumable(1, true, true) && game_ui_mgr)
                {
                    if(GameUIManagerPaplinko.get_instance_paplinko() != null)
                    {
                        if(GameUIManagerPaplinko.get_instance_paplinko().is_main_panel_current_and_active() || GameUIManagerPaplinko.get_instance_paplinko().is_pop_up_open())
                        {
                            SoundManagerPaplinko.play_sound_static(SoundItemPaplinko.SoundEnum.SOUND_CONSUMABLE_REGENERATED);
                        }
                    }

                    game_ui_mgr.play_regen_animation();
                    game_ui_mgr.pulsate_text_of_type(GameUIManager.TextMeshType.CONSUMABLE_COUNT, 1.0f);
                }
            }
        }

        // Outside the main panel, or while a pop-up is open, the in-game delta is 0 and the clock
        // does not move.
        if (game_ui_mgr && game_ui_mgr.is_main_panel_current_and_active() && !game_ui_mgr.is_pop_up_menu_open())
        {
            s_in_game_delta_time = Time.deltaTime;
            s_in_game_time += s_in_game_delta_time;
        }
        else
        {
            s_in_game_delta_time = 0.0f;
        }
    }

    /// <summary>
    /// The no-argument pause passes false for hide_game_objs, while the no-argument unpause passes
    /// true.
    /// </summary>
    public void pause_game()
    {
        pause_game(false);
    }

    public void pause_and_hide_game(){
        pause_game(true);
    }

    public void unpause_game()
    {
        unpause_game(true);
    }

    /// <summary>
    /// Sets the flag and notifies delegates before the subclass pauses its simulation.
    /// </summary>
    public void pause_game(bool hide_game_objs)
    {
        m_is_paused = true;
        if (m_paused_delegate != null)
        {
            m_paused_delegate(true);
        }
        pause_game_simulation(true, hide_game_objs);
    }

    public void unpause_game(bool hide_game_objs)
    {
        m_is_paused = false;
        if (m_paused_delegate != null)
        {
            m_paused_delegate(false);
        }
        pause_game_simulation(false, hide_game_objs);
    }
    
    public bool is_paused()
    {
        return m_is_paused;
    }

    public void register_paused_delegate(Action<bool> paused_delegate)
    {
        m_paused_delegate += paused_delegate;
    }

    public void unregister_paused_delegate(Action<bool> paused_delegate)
    {
        m_paused_delegate -= paused_delegate;
    }

    //total time in game (excludes shop etc)
    public static float get_in_game_time()
    {
        return s_in_game_time;
    }

    //total time during last update
    public static float get_in_game_delta_time()
    {
        // Before init has run the stored delta is -1, so Time.deltaTime is returned instead.
        return (s_in_game_delta_time < 0.0f ? Time.deltaTime : s_in_game_delta_time);
    }

    /// <summary>
    /// Scales near 0 are ignored, which keeps the cached inverse finite; e.g. 0.25 sets the inverse
    /// to 4.
    /// </summary>
    public static void set_game_time_dilation(float new_scale)
    {
        if (!MathHelperExtensions.ApproxEqual(new_scale, 0.0f))
        {
            s_cached_inverse_time_dilation = 1.0f / new_scale;
            Time.timeScale = new_scale;
        }
    }

    public static float get_real_delta_time()
    {
        return Time.deltaTime * s_cached_inverse_time_dilation;
    }

    /// <summary>
    /// Coroutine that yields at each frame end until the in-game clock has moved forward by
    /// how_long. That clock stops outside the main panel, so the wait stops too.
    /// </summary>
    public IEnumerator wait_for_in_game_seconds(float how_long)
    {
        float end_timestamp = s_in_game_time + how_long;

        while (s_in_game_time < end_timestamp)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    public float calulate_online_consumable_rate_in_seconds()
    {
        return calculate_consumable_rate_in_seconds(get_online_time_per_consumable(), get_online_time_unit());
    }
    
    public float calulate_offline_consumable_rate_in_seconds()
    {
        return calculate_consumable_rate_in_seconds(get_offline_time_per_consumable(), get_offline_time_unit());
    }
    
    /// <summary>
    /// The enum value is used as a power of 60: second gives 1, minute 60 and hour 3600, so 5
    /// minutes becomes 300 seconds.
    /// </summary>
    public static float calculate_consumable_rate_in_seconds(float rate, TimeUnits unit)
    {
        float seconds_conversion_rate = Mathf.Pow(60.0f, (float)unit);
        return seconds_conversion_rate * rate;
    }

    public float get_online_time_per_consumable()
    {
        return m_online_regen_rate;
    }

    public static float get_default_online_time_per_consumable()
    {
        return s_online_time_per_consumable;
    }

    public static TimeUnits get_online_time_unit()
    {
        return s_online_time_unit;
    }

    public float get_offline_time_per_consumable()
    {
        return m_offline_regen_rate;
    }
    
    public static float get_default_offline_time_per_consumable()
    {
        return s_offline_time_per_consumable;
    }

    public static TimeUnits get_offline_time_unit()
    {
        return s_offline_time_unit;
    }

    public string get_game_name()
    {
        return m_game_name;
    }

    public static string get_consumable_name()
    {
        return CONSUMABLE_NAME;
    }

    public int get_consumable_limit()
    {
        return m_consumable_limit;
    }

    public int get_consumable_start()
    {
        return m_consumable_start;
    }

    public float get_consumable_timer()
    {
        return m_consumable_timer;
    }

    /// <summary>
    /// Rounds up, so 0.2 seconds left shows as 1.
    /// </summary>
    public int get_consumable_timer_int()
    {
        return Mathf.CeilToInt(m_consumable_timer);
    }

    public Camera get_main_camera()
    {
        return m_main_camera;
    }

    public int get_number_of_runs()
    {
        return m_number_of_runs;
    }

    public static int get_scene_number_static()
    {
        return s_scene_number;
    }

    public bool is_first_run()
    {
        return m_number_of_runs == 0;
    }

    public virtual void save_instance_data(int scene_number)
    {
        if (m_achievement_manager)
        {
            m_achievement_manager.save_instance_data(scene_number);
        }
    }
    
    public virtual void load_instance_data(int scene_number)
    {
        if (m_achievement_manager)
        {
            m_achievement_manager.load_instance_data(scene_number);
        }
    }

    /* Handle updates to the data version. */
    public void check_versioning()
    {
        float data_version = SaveSystem.GetFloat("game_version", 0f);
        if (data_version != s_version)
        {
            update_version(data_version, s_version);
            SaveSystem.SetFloat("game_version", s_version);
        }
    }

    public void register_update_version_delegate(UpdateVersionDelegate callback)
    {
        m_update_version_event += callback;
    }

    protected virtual void update_version(float from_version, float to_version)
    {
        if (m_update_version_event != null)
        {
            m_update_version_event(from_version, to_version);
        }
    }

    /// <summary>
    /// Applies regeneration for the time since a scene's last saved logoff and then saves the
    /// current time as the new logoff, so the same span is not counted again. Returns the
    /// consumable count, or -1 if none was ever saved.
    /// </summary>
    public static int regen_consumables(Player player, int scene, out int regened_consumables)
    {
        TimeHelper.TimeStruct time_stored = new TimeHelper.TimeStruct();
        TimeHelper.TimeStruct current_time = TimeHelper.get_current_time_struct();

        time_stored.top_half = SaveSystem.GetInt("scene" + scene + "::last_logoff_top", 0);
        time_stored.bottom_half = SaveSystem.GetInt("scene" + scene + "::last_logoff_bot", 0);

        // With no saved logoff the current time is used, which gives a difference of 0 and no
        // regen.
        if (time_stored.top_half == 0 && time_stored.bottom_half == 0)
        {
            time_stored = current_time;
        }

        float delta_time = TimeHelper.get_time_difference_in_seconds(time_stored);
        float regen_rate = ABVariables.OFFLINE_REGEN_RATE.Value;
        // Elapsed seconds are divided by the raw offline rate, e.g. 600 seconds at 120 gives 5; a
        // negative difference gives 0.
        regened_consumables = Mathf.Max(0, (int)(delta_time / regen_rate));
        int current_consumables = SaveSystem.GetInt("scene" + scene + "::m_current_consumable_count", -1);
        int max_consumables = SaveSystem.GetInt("scene" + scene + "::max_consumables", 0);

        // Regen applies only when a count was saved and it is below the saved maximum. Without a
        // player the gain is capped at that maximum, e.g. 8 of 10 plus 5 becomes 10.
        if (current_consumables >= 0 && current_consumables < max_consumables)
        {
            if (player)
            {
                player.increment_current_consumable(regened_consumables, true, true); //increment by 1 every x seconds
                current_consumables = player.get_current_consumable_count();
            }
            else
            {
                current_consumables += Mathf.Min(max_consumables - current_consumables, regened_consumables); //increment by 1 every x seconds
                SaveSystem.SetInt("scene" + scene + "::m_current_consumable_count", current_consumables);
            }
        }

        SaveSystem.SetInt("scene" + scene + "::last_logoff_top", current_time.top_half);
        SaveSystem.SetInt("scene" + scene + "::last_logoff_bot", current_time.bottom_half);

        return current_consumables;
    }
}
