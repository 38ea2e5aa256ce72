/*
 * A singleton that owns the active peg board and the special pegs spawned on it. init gives
 * spawning a short 0.5 second cooldown for the first five seconds, sets up the default board and
 * starts spawning. Special prefabs unlock by player level through check_special_peggle_unlocks,
 * which adds them to a weighted pool. A coroutine spawns special pegs by weighted random choice
 * and tracks a count per type. When a special peg is turned off, it is removed, the collected
 * delegate fires (which also drives achievements), and spawning restarts. A plain peg destroyed by
 * hits is removed from the board, and a pooled one is placed at a random location in its stead.
 * get_instance returns null until Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class PeggleManager : MonoBehaviour
{
    /// <summary>
    /// SIZE is not a peg type. It sizes the per-type count array.
    /// </summary>
    public enum SpecialPeggleTypes
    {
        BOMB,
        BONUS,
        CHOP,
        GRAVITY,
        MULTIPLIER,
        PHANTOM,
        SPONGE,
        TREASURE,
        SHIELD,
        PORTAL,
        TURRET,
        BUBBLE,
        SLIME,

        SIZE
    }

    public delegate void PeggleCollectedDelegate(SpecialPeggleTypes special_peg);

    [SerializeField]
    private PeggleBoard m_default_peggle_board;
    [SerializeField]
    private PeggleBase m_default_peggle_prefab;
    [SerializeField]
    private PeggleSpecialBubble m_bubble_peggle_prefab;
    [SerializeField]
    private int m_special_peggles_in_scene = 3;           //How many special peggles are allowed to be active at one time
    [SerializeField]
    private float m_special_peggle_cooldown = 1f;           //How how often do we have a new peg appear?

    /// <summary>
    /// added_to_list and wait_to_spawn live only at runtime. wait_to_spawn counts down unique spawn
    /// attempts, not seconds, after a peg of that type is turned off.
    /// </summary>
    [System.Serializable]
    private class SpecialPegglePrefab
    {
        public PeggleSpecialBase peggle_prefab;
        public SpecialPeggleTypes peggle_type = SpecialPeggleTypes.MULTIPLIER;
        public bool only_allow_one_during_peg_explosion = false;

        [System.NonSerialized]
        public bool added_to_list = false;
        [System.NonSerialized]
        public int wait_to_spawn = 0;
    }

    [SerializeField]
    private SpecialPegglePrefab[] m_peggle_prefabs;
    [SerializeField]
    private Material[] m_peg_materials_healthy_to_broken;
    [SerializeField]
    private Material m_indestructable_peg;

    private List<SpecialPegglePrefab> m_unlocked_special_peggle_prefabs;
    private List<PeggleSpecialBase> m_instantiated_special_peggles = new List<PeggleSpecialBase>(6);
    /// <summary>
    /// Sum of spawn chances of every unlocked prefab. It only grows as prefabs unlock.
    /// </summary>
    private float m_total_percent_chance;
    private float m_starting_special_peggle_cooldown;
    private int[] m_number_of_peggle_in_scene = new int[(int)SpecialPeggleTypes.SIZE];       //how many special peggles are there in the scene?

    /// <summary>
    /// switch_peggle_boards always sets this back to -1.
    /// </summary>
    private int m_current_peggle_board_index = -1;

    private PeggleBoard m_current_peggle_board;

    /// <summary>
    /// Help item types already spawned this session. The first spawn of each type can show a help
    /// tip.
    /// </summary>
    private List<int> m_peggles_already_run;
    /// <summary>
    /// NONE lets each peg keep its own score colour.
    /// </summary>
    private PopUpManager.FontColors m_forced_score_font_color = PopUpManager.FontColors.NONE;
    private PeggleCollectedDelegate m_peggle_collected_delegate;
    private GameBase.NoArgumentDelegate m_peggle_hit_delegate;
    /// <summary>
    /// While set, reset_special_peggle_cooldown leaves the cooldown as it is.
    /// </summary>
    private bool m_special_peg_spawn_time_being_modded = false;

    private PeggleSpecialBubble m_current_bubble;

    [System.Serializable]
    private class PeggleAchievementDescription
    {
        public AchievementSystem.AchievementCallDescription achievement_description;
        public SpecialPeggleTypes peggle_type = SpecialPeggleTypes.BONUS;
    }

    [SerializeField]
    private PeggleAchievementDescription[] m_peggle_achievements;

    private static PeggleManager s_instance = null;

    public void Awake()
    {
        s_instance = this;
    }

    public static PeggleManager get_instance()
    {
        return s_instance;
    }

    /// <summary>
    /// Must run before any spawning, because it creates the lists that every other spawn method
    /// uses. The cooldown restore is invoked by method name, so renaming
    /// reset_special_peggle_cooldown stops that restore from happening.
    /// </summary>
    public void init(Player player)
    {
        if (player)
        {
            player.register_level_gain_handler(check_special_peggle_unlocks);
        }

        m_starting_special_peggle_cooldown = m_special_peggle_cooldown;
        m_special_peggle_cooldown = 0.5f;
        Invoke("reset_special_peggle_cooldown", 5f);

        //Setup the peggle prefabs
        m_unlocked_special_peggle_prefabs = new List<SpecialPegglePrefab>(m_peggle_prefabs.Length);
        m_peggles_already_run = new List<int>(m_peggle_prefabs.Length);
        register_peggle_collected_delegate(check_peggle_achievement);
        // The index argument is ignored, and the default board is always used.
        switch_peggle_boards(m_current_peggle_board_index);
    }

    public void set_special_peg_time_being_modded(bool on_off)
    {
        m_special_peg_spawn_time_being_modded = on_off;
    }

    public void reset_special_peggle_cooldown()
    {
        if (m_special_peg_spawn_time_being_modded)
        {
            return;
        }

        m_special_peggle_cooldown = m_starting_special_peggle_cooldown;
    }

    /// <summary>
    /// Board setup and the special-peg reset happen only when the default board is not yet
    /// instantiated. Calling this again has no further effect beyond resetting the index.
    /// </summary>
    public void switch_peggle_boards(int index)
    {
        m_current_peggle_board_index = -1;
        m_current_peggle_board = m_default_peggle_board;

        //Set up the new dispensers
        if (m_default_peggle_board && !m_default_peggle_board.is_instantiated())
        {
            m_current_peggle_board.set_up_peggles(m_default_peggle_prefab);
            reset_special_peggles();
        }
    }

    /// <summary>
    /// Forgets tracked special pegs and zeroes every per-type count, then starts the spawn
    /// coroutine.
    /// </summary>
    private void reset_special_peggles()
    {
        m_instantiated_special_peggles.Clear();
        for (int i = 0; i < (int)SpecialPeggleTypes.SIZE; ++i)
        {
            m_number_of_peggle_in_scene[i] = 0;       //set all the special peggles to not be in the scene

        }

        //Instantiate Special Peggles
        StartCoroutine(instantiate_special_peggles());
    }

    private int total_special_peggles_in_scene()
    {
        int total = 0;
        for (int i = 0; i < (int)SpecialPeggleTypes.SIZE; ++i)
        {
            total += m_number_of_peggle_in_scene[i];
        }
        return total;
    }

    /// <summary>
    /// Weighted random pick. In unique mode, only unlocked types with no peg present are
    /// considered, and each such type's wait_to_spawn is decremented. Only types whose counter
    /// drops below zero enter the list, and their chances are summed. Example: chances 10 and 30
    /// give a draw in [0,40). A draw of 25 skips the first (25-10=15), and 15&lt;30 picks the
    /// second. Entries skipped by the checks below do not subtract their weight, so a draw can fall
    /// through and spawn nothing.
    /// </summary>
    public void turn_on_random_peggle(bool only_allow_uniques)
    {
        //Check the percent chance
        float percentChance;
        List<SpecialPegglePrefab> listToUse;
        if (only_allow_uniques)
        {
            listToUse = new List<SpecialPegglePrefab>(m_unlocked_special_peggle_prefabs.Count);
            percentChance = 0f;
            foreach (SpecialPegglePrefab prefab in m_unlocked_special_peggle_prefabs)
            {
                if (prefab.peggle_prefab && m_number_of_peggle_in_scene[(int)prefab.peggle_type] == 0)
                {
                    prefab.wait_to_spawn--;
                    if (prefab.wait_to_spawn < 0)
                    {
                        listToUse.Add(prefab);
                        percentChance += prefab.peggle_prefab.get_chance_to_spawn();
                    }
                }
            }
        }
        else
        {
            listToUse = m_unlocked_special_peggle_prefabs;
            percentChance = m_total_percent_chance;
        }

        float randomGeneratedNumber = Random.Range(0f, percentChance);
        foreach (SpecialPegglePrefab specialPeggle in listToUse)
        {
            if ((only_allow_uniques || specialPeggle.only_allow_one_during_peg_explosion) && m_number_of_peggle_in_scene[(int)specialPeggle.peggle_type] > 0)
            {
                continue;
            }
            // A portal spawns only while the total special pegs present is at most the limit minus
            // 2. With a limit of 3, that means at most one present.
            if (specialPeggle.peggle_type == SpecialPeggleTypes.PORTAL && total_special_peggles_in_scene() > (m_special_peggles_in_scene - 2))
            {
                continue;
            }

            if (randomGeneratedNumber < specialPeggle.peggle_prefab.get_chance_to_spawn())
            {
                create_peggle(specialPeggle.peggle_prefab, specialPeggle.peggle_type);
                break;
            }
            else
            {
                randomGeneratedNumber -= specialPeggle.peggle_prefab.get_chance_to_spawn();
            }
        }
    }

    /// <summary>
    /// Searches all prefabs, not only unlocked ones, so a locked type can still be spawned here.
    /// </summary>
    public PeggleSpecialBase turn_on_random_peggle_of_type(SpecialPeggleTypes type)
    {
        PeggleSpecialBase specialPeggle = find_special_peggle(type);
        if (specialPeggle)
        {
            return create_peggle(specialPeggle, type);
        }
        return null;
    }

    /// <summary>
    /// Before destruction, the matching unlocked description gets the peg's spawn cooldown,
    /// delaying that type in unique spawning. A peg not in the tracked list is ignored.
    /// </summary>
    public void turn_off_peggle(PeggleSpecialBase peggle_to_turn_off)
    {
        foreach (PeggleSpecialBase peggleSpecial in m_instantiated_special_peggles)
        {
            if (peggleSpecial == peggle_to_turn_off)
            {
                //We found the peggle to turn off
                SpecialPegglePrefab found_description = m_unlocked_special_peggle_prefabs.Find(delegate (SpecialPegglePrefab peggle_description) { return peggle_description.peggle_type == peggleSpecial.get_peggle_type(); });
                if (found_description != null)
                {
                    found_description.wait_to_spawn = peggleSpecial.get_spawn_cool_down();
                }
                destroy_peggle_special(peggleSpecial);
                break;
            }
        }
    }

    /// <summary>
    /// If a board exists and cannot place the peg, the instance is destroyed and null is returned.
    /// First appearance is tracked by help item type, so types that share one help type share a
    /// single first appearance.
    /// </summary>
    private PeggleSpecialBase create_peggle(PeggleSpecialBase peggle_prefab, SpecialPeggleTypes type)
    {
        if (peggle_prefab)
        {
            PeggleSpecialBase temp_peggle = (PeggleSpecialBase)GameObject.Instantiate(peggle_prefab);
            if (m_current_peggle_board && !m_current_peggle_board.init_peggle_to_random_location(temp_peggle, m_forced_score_font_color))
            {
                Destroy(temp_peggle.gameObject);
                return null;
            }
            bool first_appearance = false;
            if (!m_peggles_already_run.Contains((int)temp_peggle.get_help_item_type()))
            {
                m_peggles_already_run.Add((int)temp_peggle.get_help_item_type());
                first_appearance = true;
            }
            temp_peggle.init(type, first_appearance);
            m_instantiated_special_peggles.Add(temp_peggle);
            m_number_of_peggle_in_scene[(int)type]++;
            return temp_peggle;
        }
        return null;
    }

    /// <summary>
    /// Refills the board with a pooled plain peg at a random location. If no location is found, the
    /// peg goes straight back to the pool.
    /// </summary>
    private void create_peggle_base()
    {
        if (m_current_peggle_board)
        {
            PeggleBase tempPeggle = m_current_peggle_board.get_peggle_from_pool();
            if (!m_current_peggle_board.init_peggle_to_random_location(tempPeggle, m_forced_score_font_color))
            {
                m_current_peggle_board.return_peggle_to_pool(tempPeggle.gameObject);
            }
        }
    }

    public PeggleBase replace_random_existing_peg(PeggleBase peggle_to_replace, GameBase.NoArgumentDelegate peggle_destroy_callback)
    {
        if (m_current_peggle_board && peggle_to_replace)
        {
            // Picks a random slot and then steps forward, wrapping around, until it finds a plain
            // destructible default peg. If no slot holds one, nothing is replaced.
            PeggleBase[] peggleBaseArray = m_current_peggle_board.get_peggle_list();
            int index = Random.Range(0, peggleBaseArray.Length);
            int checked_count = 0;
            // Only slots whose exact runtime type matches the default prefab qualify, so
            // subclasses of it never do.
            while (checked_count < peggleBaseArray.Length && (peggleBaseArray[index] == null || peggleBaseArray[index].GetType() != m_default_peggle_prefab.GetType() || !peggleBaseArray[index].is_destructible_peggle()))
            {
                index = (index + 1) % peggleBaseArray.Length;
                ++checked_count;
            }
            if (checked_count >= peggleBaseArray.Length)
            {
                return null;
            }

            // The replacement is a fresh instance initialised with a null pool, so its own destroy
            // uses Destroy. It takes the slot index as its id. The old peg's destroy fires its
            // callbacks before the slot is overwritten.
            PeggleBase tempReplacePeggle = (PeggleBase)GameObject.Instantiate(peggle_to_replace);
            tempReplacePeggle.transform.parent = m_current_peggle_board.transform;
            tempReplacePeggle.transform.localPosition = peggleBaseArray[index].transform.localPosition;
            tempReplacePeggle.set_destructible_peggle(true);
            tempReplacePeggle.init(index, m_forced_score_font_color, null);
            tempReplacePeggle.register_peggle_destroyed_callback(peggle_destroy_callback);
            peggleBaseArray[index].destroy();
            peggleBaseArray[index] = tempReplacePeggle;
            return tempReplacePeggle;
        }

        return null;
    }

    /// <summary>
    /// The peg's id is used as the slot index. The old object is removed with Destroy directly,
    /// bypassing PeggleBase.destroy, so its destroyed callbacks, loop-sound stop and pool return do
    /// not run.
    /// </summary>
    public void return_peg_to_peggle_base(PeggleBase peggle_to_replace)
    {
        if (m_current_peggle_board && peggle_to_replace)
        {
            PeggleBase[] peggleBaseArray = m_current_peggle_board.get_peggle_list();
            int index = peggle_to_replace.get_peggle_id();
            PeggleBase tempReplacePeggle = m_current_peggle_board.instantiate_peggle_from_pool(peggleBaseArray[index].transform.localPosition, index, true, m_forced_score_font_color);

            Destroy(peggleBaseArray[index].gameObject);

            peggleBaseArray[index] = tempReplacePeggle;
        }
    }

    public void register_peggle_collected_delegate(PeggleCollectedDelegate peggle_collected_delegate)
    {
        m_peggle_collected_delegate += peggle_collected_delegate;
    }

    public void unregister_peggle_collected_delegate(PeggleCollectedDelegate peggle_collected_delegate)
    {
        m_peggle_collected_delegate -= peggle_collected_delegate;
    }

    public void register_peggle_hit_delegate(GameBase.NoArgumentDelegate peggle_hit_delegate)
    {
        m_peggle_hit_delegate += peggle_hit_delegate;
    }

    public void unregister_peggle_hit_delegate(GameBase.NoArgumentDelegate peggle_hit_delegate)
    {
        m_peggle_hit_delegate -= peggle_hit_delegate;
    }

    public void call_peggle_hit_delegate()
    {
        if (m_peggle_hit_delegate != null)
        {
            m_peggle_hit_delegate();
        }
    }

    /// <summary>
    /// Stores the colour for pegs placed later and applies it to every peg present. NONE makes each
    /// peg fall back to its own colour.
    /// </summary>
    public void set_peggle_score_text_color(PopUpManager.FontColors new_color)
    {
        m_forced_score_font_color = new_color;
        PeggleBase[] peggle_list = m_current_peggle_board.get_peggle_list();
        foreach (PeggleBase peggle in peggle_list)
        {
            if (peggle)
            {
                peggle.set_peggle_score_text_color(new_color);
            }
        }
    }

    /// <summary>
    /// Keeps at most one bubble. An existing one is destroyed before the new one is parented under
    /// the manager.
    /// </summary>
    public void create_bubble_at(Vector3 spawn_position)
    {
        if (m_bubble_peggle_prefab)
        {
            if (m_current_bubble)
            {
                m_current_bubble.destroy();
            }
            m_current_bubble = (PeggleSpecialBubble)GameObject.Instantiate(m_bubble_peggle_prefab);
            m_current_bubble.transform.parent = transform;
            m_current_bubble.transform.position = spawn_position;
        }
    }

    /// <summary>
    /// The board slot is cleared by id before destroy runs. A replacement plain peg is then
    /// requested, even when the argument is null.
    /// </summary>
    public void destroy_peggle_base(PeggleBase peggle)
    {
        if (peggle)
        {
            if (m_current_peggle_board)
            {
                m_current_peggle_board.remove_peggle(peggle.get_peggle_id());
            }

            peggle.destroy();
        }

        create_peggle_base();
    }

    /// <summary>
    /// The count is decremented, the peg is destroyed, and only then does the collected delegate
    /// fire with its type. Spawning restarts afterwards, or does nothing if the spawn coroutine is
    /// already running.
    /// </summary>
    private void destroy_peggle_special(PeggleSpecialBase peggle)
    {
        if (peggle)
        {
            m_instantiated_special_peggles.Remove(peggle);
            m_number_of_peggle_in_scene[(int)peggle.get_peggle_type()]--;

            if (m_current_peggle_board)
            {
                m_current_peggle_board.remove_peggle(peggle.get_peggle_id());
            }

            peggle.destroy();

            if (m_peggle_collected_delegate != null)
            {
                m_peggle_collected_delegate(peggle.get_peggle_type());
            }

            StartCoroutine(instantiate_special_peggles());
        }
    }

    private PeggleSpecialBase find_special_peggle(SpecialPeggleTypes type)
    {
        foreach (SpecialPegglePrefab specialpeggle in m_peggle_prefabs)
        {
            if (type == specialpeggle.peggle_type)
            {
                return specialpeggle.peggle_prefab;
            }
        }

        return null;
    }

    public int get_current_index()
    {
        return m_current_peggle_board_index;
    }

    public PeggleBase[] get_peggle_list()
    {
        if (m_current_peggle_board)
        {
            return m_current_peggle_board.get_peggle_list();
        }

        return null;
    }

    /// <summary>
    /// Saving is skipped until load_instance_data has run once. Keys take the form
    /// "s&lt;scene&gt;::PegMgr::&lt;type&gt;_hit".
    /// </summary>
    private bool m_has_loaded = false;
    public void save_instance_data(int scene)
    {
        if (m_has_loaded)
        {
            foreach (PeggleAchievementDescription peggle_achievement_desc in m_peggle_achievements)
            {
                peggle_achievement_desc.achievement_description.save_instance_data("s" + scene + "::PegMgr::" + peggle_achievement_desc.peggle_type + "_hit");
            }
        }
    }

    /// <summary>
    /// Also unlocks prefabs for the player's current level, which starts spawning.
    /// </summary>
    public void load_instance_data(int scene)
    {
        Player player = Player.get_instance();
        if (player)
        {
            check_special_peggle_unlocks(player.get_current_level());
        }

        foreach (PeggleAchievementDescription peggle_achievement_desc in m_peggle_achievements)
        {
            peggle_achievement_desc.achievement_description.load_instance_data("s" + scene + "::PegMgr::" + peggle_achievement_desc.peggle_type + "_hit", 0);
        }

        m_has_loaded = true;
    }

    /// <summary>
    /// Each prefab is added at most once, since added_to_list blocks repeats, and its chance is
    /// added to the running total.
    /// </summary>
    private void check_special_peggle_unlocks(int new_level)
    {
        foreach (SpecialPegglePrefab peggle in m_peggle_prefabs)
        {
            if (!peggle.added_to_list && peggle.peggle_prefab && peggle.peggle_prefab.get_level_unlocked() <= new_level)
            {
                //turn on the ability to use the peggle
                m_total_percent_chance += peggle.peggle_prefab.get_chance_to_spawn();
                m_unlocked_special_peggle_prefabs.Add(peggle);
                peggle.added_to_list = true;
            }
        }
        StartCoroutine(instantiate_special_peggles());
    }

    /// <summary>
    /// Ensures that only one spawn coroutine runs at a time. Extra calls end immediately.
    /// </summary>
    private bool m_instantiating_special_peggles = false;
    private System.Collections.IEnumerator instantiate_special_peggles()
    {
        if (!m_instantiating_special_peggles)
        {
            m_instantiating_special_peggles = true;
            // index starts at the current count and rises with every attempt, failed or not. With
            // a limit of 3 and one peg present, at most two attempts follow. The loop also stops
            // once tracked pegs equal the number of unlocked prefabs. The cooldown is read before
            // each attempt, so changes apply mid-run.
            int index = m_instantiated_special_peggles.Count;
            while (m_instantiated_special_peggles.Count < m_unlocked_special_peggle_prefabs.Count && index < m_special_peggles_in_scene)
            {
                yield return new WaitForSeconds(m_special_peggle_cooldown);
                //Turn on a random peggle and allow it to grab a unique 
                turn_on_random_peggle(true);
                index++;
            }
            m_instantiating_special_peggles = false;
        }
    }

    /// <summary>
    /// Not guarded by the running flag and uses non-unique spawning. It makes count minus the
    /// current tracked count attempts, each after waiting time seconds.
    /// </summary>
    public void instantiate_special_peggles(int count, float time)
    {
        StartCoroutine(instantiate_special_peggles_coroutine(count, time));
    }

    private System.Collections.IEnumerator instantiate_special_peggles_coroutine(int count, float time)
    {
        int index = m_instantiated_special_peggles.Count;
        while (index < count)
        {
            yield return new WaitForSeconds(time);
            turn_on_random_peggle(false);
            ++index;
        }
    }

    public int get_special_peggles_in_scene()
    {
        return m_special_peggles_in_scene;
    }

    public void set_special_peggles_in_scene(int special_peggles_in_scene)
    {
        m_special_peggles_in_scene = special_peggles_in_scene;
    }

    public void set_special_peggle_cooldown(float special_peggle_cooldown)
    {
        m_special_peggle_cooldown = special_peggle_cooldown;
    }

    public Material get_indestructable_material()
    {
        return m_indestructable_peg;
    }

    /// <summary>
    /// The hit number is clamped into range. With 3 materials, hit 5 gives index 2 and a negative
    /// hit gives index 0. Returns null when the array is empty.
    /// </summary>
    public Material get_broken_material_at_hit_number(int hit_number)
    {
        if (m_peg_materials_healthy_to_broken.Length > 0)
        {
            hit_number = Mathf.Clamp(hit_number, 0, (m_peg_materials_healthy_to_broken.Length - 1));
            return m_peg_materials_healthy_to_broken[hit_number];
        }

        return null;
    }

    /// <summary>
    /// Only the first description matching the type is advanced, by 1.
    /// </summary>
    private void check_peggle_achievement(SpecialPeggleTypes peggle_type)
    {
        foreach (PeggleAchievementDescription peggle_achievement_desc in m_peggle_achievements)
        {
            if (peggle_achievement_desc.peggle_type == peggle_type)
            {
                AchievementSystem.check_achievement(1, peggle_achievement_desc.achievement_description);
                break;
            }
        }
    }
}
