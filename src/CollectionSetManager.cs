/*
 * Tracks the prize collection sets found among this object's children, picks and spawns random
 * prizes, and turns trade-in and tier events from the sets into achievement progress. Awake
 * publishes the singleton. init must run next, because it fills the sorted set array that every
 * lookup indexes and builds the cumulative rarity table. post_init then attaches the tier-changed
 * handlers. Prize selection weighs each prize in the unlocked sets by its rarity and by how far
 * its lifetime count lags the most collected prize, then asks the spawner to create the chosen
 * one. Saving does nothing until load_instance_data has run once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CollectionSetManager : MonoBehaviour
{
    public enum RarityTypes
    {
        COMMON,
        NORMAL,
        RARE,
        VERY_RARE
    };

    /// <summary>
    /// Per-rarity weights indexed by the RarityTypes value, so the array needs an entry for each of
    /// the four rarities. init turns them into cumulative thresholds, and choose_random_prize adds
    /// them as each prize's base weight.
    /// </summary>
    [SerializeField] private int[] m_chance_to_spawn_prizes = { 40, 20, 20, 20 };
    /// <summary>
    /// Trade-in value per rarity, also indexed by the RarityTypes value, so it needs all four
    /// entries.
    /// </summary>
    [SerializeField] private int[] m_prize_trade_in_value = { 1, 1, 2, 3 };
    /// <summary>
    /// Trade-ins needed for each rank. The array length is the rank count and its sum is the rank
    /// cap.
    /// </summary>
    [SerializeField] private int[] m_rank_trade_in_tiers;
    /// <summary>
    /// Extra weight that a never-collected prize gets over the most collected one; see
    /// choose_random_prize.
    /// </summary>
    [SerializeField] private float m_prize_weight_factor = 25.0f;

    [SerializeField] private AchievementSystem.AchievementCallDescription m_prizes_collected_achievements;
    [SerializeField] private AchievementSystem.AchievementCallDescription m_prizes_traded_achievements;
    [SerializeField] private AchievementSystem.AchievementCallDescription m_prizelines_traded_achievements;
    [SerializeField] private AchievementSystem.AchievementCallDescription m_collection_tier_maxed_achievements;

    /// <summary>
    /// Running totals of m_chance_to_spawn_prizes. The last entry is the exclusive upper bound of
    /// the rarity roll.
    /// </summary>
    private int[] m_prize_percent_chance;
    private CollectionSet[] m_collection_sets;
    private SpawnerBase m_spawner_ref;
    private bool m_has_displayed_prize_line_collected_help = false;
    /// <summary>
    /// Identifier of the set that last received a prize in increment_prize. It stays 0 until the
    /// first prize arrives.
    /// </summary>
    private int m_last_prize_collected_id;
    private int m_times_gone_to_prize_screen = 0;
    private GameBase.NoArgumentDelegate m_prize_collected_delegate;

    private bool m_has_loaded = false;

    private static CollectionSetManager s_instance = null;

    public void Awake()
    {
        s_instance = this;
    }

    public static CollectionSetManager get_instance()
    {
        return s_instance;
    }

    public void init(SpawnerBase spawner, PuzzleManager puzzle_manager)
    {
        m_spawner_ref = spawner;
        // Sorting by identifier lets find_collection_script_with_id treat an identifier as an
        // array index. This holds when identifiers run from 0 without gaps.
        m_collection_sets = gameObject.GetComponentsInChildren<CollectionSet>();
        Array.Sort(m_collection_sets, (cset1, cset2) => cset1.get_identifier().CompareTo(cset2.get_identifier()));
        for (var i = 0; i < m_collection_sets.Length; i++)
        {
            if (m_collection_sets[i])
            {
                m_collection_sets[i].init(this, puzzle_manager);
                // Trade and tier events from each set feed the achievement counters handled at the
                // end of this class.
                m_collection_sets[i].register_prize_traded_handler(check_prize_traded);
                m_collection_sets[i].register_tier_spent_handler(check_collection_set_traded);
                m_collection_sets[i].register_trade_in_rank_changed_handler(check_collection_tier_advanced);
            }
        }

        // Example with the defaults {40, 20, 20, 20}: the table becomes {40, 60, 80, 100}.
        m_prize_percent_chance = new int[m_chance_to_spawn_prizes.Length];
        for (var i = 0; i < m_chance_to_spawn_prizes.Length; i++)
        {
            m_prize_percent_chance[i] = m_chance_to_spawn_prizes[i];
            if (i > 0)
            {
                m_prize_percent_chance[i] += m_prize_percent_chance[i - 1];
            }
        }
    }

    public void post_init()
    {
        // post_init must follow init, because it walks the array that init fills.
        foreach (var collection_set in m_collection_sets)
        {
            if (collection_set)
            {
                collection_set.register_tier_changed_handler(on_prize_line_collected);
            }
        }
    }

    private void on_prize_line_collected(int set_idx, int new_tier, int tier_delta)
    {
    }

    public CollectionSet[] get_collection_sets()
    {
        return m_collection_sets;
    }

    // Chances are as follows:
    // 40/100 -> Common
    // 20/100 -> Normal
    // 20/100 -> Rare
    // 20/100 -> Very Rare
    public RarityTypes compute_rarity_type()
    {
        // The int overload of Random.Range excludes its maximum, so with the default table the
        // roll runs from 0 to 99. A roll of 55 fails 55 < 40, passes 55 < 60 and gives NORMAL.
        int rolled_num = UnityEngine.Random.Range(0, m_prize_percent_chance[m_prize_percent_chance.Length - 1]);
        int rarity_int = 0;
        // The loop never tests the last threshold, so any roll that passes every earlier one, such
        // as 85, falls through as VERY_RARE.
        for (; rarity_int < (int)RarityTypes.VERY_RARE; rarity_int += 1)
        {
            if (rolled_num < m_prize_percent_chance[rarity_int])
            {
                break;
            }
        }
        return (RarityTypes)rarity_int;
    }

    /// <summary>
    /// Determines which prize to spawn
    /// </summary>
    public ItemBase create_random_prize(bool use_limit, bool choose_light_items)
    {
        // The result is null when no unlocked set yields a prize, so callers must check it.
        ItemBase.ItemDescription result = choose_random_prize();
        if (result != null)
        {
            return m_spawner_ref.spawn_item(result.item_type, result.collection_identifier, result.item_identifier, true, true, true);
        }
        else
        {
            return null;
        }
    }

    public ItemBase.ItemDescription choose_random_prize()
    {
        // Largest get_max_ever_collected across the unlocked sets. It scales the catch-up bonus
        // below.
        int max_ever_collected = 0;
        foreach (var collection_set in m_collection_sets)
        {
            if (!collection_set.is_collection_locked())
            {
                var most_ever_collected = collection_set.get_max_ever_collected();
                if (most_ever_collected > max_ever_collected)
                {
                    max_ever_collected = most_ever_collected;
                }
            }
        }
        float total_weight = 0.0f;
        float weight_factor;
        // With nothing collected yet, the bonus is zero and only the rarity base weights count.
        // This also avoids dividing by zero.
        if (max_ever_collected > 0)
        {
            weight_factor = m_prize_weight_factor / max_ever_collected;
        }
        else
        {
            weight_factor = 0.0f;
        }
        foreach (var collection_set in m_collection_sets)
        {
            if (!collection_set.is_collection_locked())
            {
                foreach (var prize in collection_set.get_prizes())
                {
                    // Weight is the prize's lag behind the leader times factor/leader, plus its
                    // rarity base. With factor 25, a leader of 10, and a COMMON prize collected 4
                    // times with base 40: (10 - 4) * 2.5 + 40 = 55. A never-collected prize gets
                    // the full +25.
                    float chance = (max_ever_collected - prize.get_total_ever_collected()) * weight_factor + m_chance_to_spawn_prizes[(int)prize.get_rarity_type()];
                    // Stored on the prize so the selection pass below reads the same weights.
                    prize.set_current_chance(chance);
                    total_weight += chance;
                }
            }
        }
        Prize chosen_prize = null;
        // Walks the prizes in the same order as the weighting pass, subtracting each weight until
        // the roll falls inside one. With weights 55 and 45 and a roll of 70, the first is skipped
        // (70 - 55 = 15) and the second is picked.
        float rolled_weight = UnityEngine.Random.Range(0.0f, total_weight);
        foreach (var collection_set in m_collection_sets)
        {
            if (!collection_set.is_collection_locked())
            {
                foreach (var prize in collection_set.get_prizes())
                {
                    if (rolled_weight < prize.get_current_chance())
                    {
                        chosen_prize = prize;
                        break;
                    }
                    rolled_weight -= prize.get_current_chance();
                }
                if (chosen_prize)
                {
                    break;
                }
            }
        }

        if (chosen_prize)
        {
            // The rarity value doubles as the item identifier, matching how the other spawn calls
            // in this class address prizes.
            return new ItemBase.ItemDescription { item_type = ItemBase.ItemType.ITEM_PRIZE, collection_identifier = chosen_prize.get_collection_id(), item_identifier = (int)chosen_prize.get_rarity_type() };
        }
        else
        {
            return null;
        }
    }

    public ItemBase create_random_prize_of_rarity(RarityTypes rarity)
    {
        // Picks a set uniformly among the unlocked ones, then a prize of the requested rarity in
        // it. Returns null if either is missing.
        var random_set = find_random_collection_set(false, false);
        if (!random_set)
        {
            return null;
        }
        var prize = random_set.find_prize_with_rarity(rarity);
        if (prize)
        {
            return m_spawner_ref.spawn_item(ItemBase.ItemType.ITEM_PRIZE, prize.get_collection_id(), (int)prize.get_rarity_type(), true, true, true);
        }
        else
        {
            return null;
        }
    }

    public ItemBase create_prize_with_name(string prize_name)
    {
        // Searches every set, locked or not, and spawns the first prize whose name matches. With
        // duplicate names, the set earliest in the sorted array wins.
        foreach (var collection_set in m_collection_sets)
        {
            if (!collection_set)
            {
                continue;
            }
            foreach (var prize in collection_set.get_prizes())
            {
                if (prize && prize.get_name() == prize_name)
                {
                    return m_spawner_ref.spawn_item(ItemBase.ItemType.ITEM_PRIZE, prize.get_collection_id(), (int)prize.get_rarity_type(), true, true, true);
                }
            }
        }
        return null;
    }

    public ItemBase create_prize_with_collection_id_and_prize_rarity(int collection_id, RarityTypes rarity)
    {
        // Only the id is range-checked. The spawn is made from the id and rarity alone, without
        // looking up a matching prize.
        if (MathHelper.within(collection_id, 0, m_collection_sets.Length))
        {
            return m_spawner_ref.spawn_item(ItemBase.ItemType.ITEM_PRIZE, collection_id, (int)rarity, true, true, true);
        }
        return null;
    }


    private CollectionSet find_random_collection_set(bool light_only, bool include_locked)
    {
        // Construct a filter list for random selection
        List <CollectionSet> valid_set = new List<CollectionSet>();
        for (int i = 0; i < m_collection_sets.Length; ++i)
        {
            // Refreshes each set's lock state before filtering, so the choice reflects current
            // unlocks.
            m_collection_sets[i].check_collection_locked();
            if (!m_collection_sets[i].is_collection_locked())
            {
                valid_set.Add(m_collection_sets[i]);
            }
        }

        if (valid_set.Count == 0)
        {
            return null;
        }

        // The int overload of Random.Range excludes the maximum, so every unlocked set is equally
        // likely.
        int chosen_index = UnityEngine.Random.Range(0, valid_set.Count);
        if (valid_set[chosen_index] != null)
        {
            return valid_set[chosen_index];
        }
        else
        {
            return null;
        }
    }

    public CollectionSet find_collection_set(int collection_set_id)
    {
        if (!MathHelper.within(collection_set_id, 0, m_collection_sets.Length))
        {
            return null;    
        }
        // The identifier is used as an array index; see init.
        return find_collection_script_with_id(collection_set_id);
    }

    public int find_collection_set_tier(int collection_set_id)
    {
        CollectionSet collection_script = find_collection_set(collection_set_id);
        if (collection_script)
        {
            return collection_script.current_tier();
        }
        else
        {
            // Unknown ids report tier 0.
            return 0;
        }
    }

    public int get_trade_in_rank_cap()
    {
        // Equals sum of m_rank_trade_in_tiers
        int sum = 0;
        // Example: tiers {5, 10, 20} give a cap of 35.
        for (int i = 0; i < m_rank_trade_in_tiers.Length; i++)
        {
            sum += m_rank_trade_in_tiers[i];
        }
        return sum;
    }

    public int get_number_of_trade_ins_rank(int rank)
    {
        if (MathHelper.within(rank, 0, m_rank_trade_in_tiers.Length))
        {
            return m_rank_trade_in_tiers[rank];
        }

        // A return of -1 marks a rank outside the configured tiers.
        return -1;
    }

    public int get_rank_count()
    {
        return m_rank_trade_in_tiers.Length;
    }

    public int get_prize_trade_in_value(RarityTypes rarity)
    {
        return m_prize_trade_in_value[(int)rarity];
    }

    public void check_completed_pop_up(int collection_id)
    {
        if (m_collection_sets.Length <= 0) { return; }

        CollectionSet collection_script = find_collection_script_with_id(collection_id);
        if (collection_script)
        {
            collection_script.check_completed_pop_up();
        }
    }

    public void increment_prize(int collection_id, RarityTypes prize_rarity, int amount, bool wait)
    {
        if (m_collection_sets.Length <= 0)
        {
            return;
        }

        // Lookup is by array index, relying on the sort done in init.
        CollectionSet collection_set = find_collection_script_with_id(collection_id);
        if (collection_set != null)
        {
            // Recorded before the increment, so page_number_of_last_collected_prize points at this
            // set.
            m_last_prize_collected_id = collection_id;
            collection_set.increment_prize_collected(prize_rarity, amount, wait);
            if (m_prize_collected_delegate != null)
            {
                // Listeners run after the count has changed, so they read the updated totals.
                m_prize_collected_delegate();
            }
            // Checked after every increment, so the metric is sent each time a prize lands in a
            // set that is complete at that point.
            if (collection_set.is_complete_set())
            {
                Singleton<MetricsManager>.Instance.track_event(new MetricEventData("Completed", "Collection", new Dictionary<string, string>{
                        {"CollectionName", UnityHelper.remove_whitespace(collection_set.get_display_name())},
                        {"CollectionType", "Prizeline"}}), MetricsLevel.LOW);
            }
        }
        // Counts toward the achievement even when no set matches the id.
        AchievementSystem.check_achievement(amount, m_prizes_collected_achievements);
    }

    public int page_number_of_last_collected_prize()
    {
        // Before any prize is collected the stored id is 0, so this reports the first set's page.
        var collection_set = find_collection_set(m_last_prize_collected_id);
        if (!collection_set)
        {
            return 0;
        }
        return collection_set.get_page_number();

    }

    public void check_star_event(int collection_id)
    {
        if (m_collection_sets.Length <= 0)
        {
            return;
        }

        CollectionSet collection_set = find_collection_script_with_id(collection_id);
        // The prize-line tip is queued at most once per manager instance. The flag is not among
        // the saved values, so it resets with a new instance.
        if (collection_set && collection_set.is_complete_set() && !m_has_displayed_prize_line_collected_help)
        {
            GameUIManagerPaplinko game_ui_manager_paplinko = GameUIManagerPaplinko.get_instance_paplinko();
            if (game_ui_manager_paplinko != null && game_ui_manager_paplinko.helptips_enabled())
            {
                game_ui_manager_paplinko.add_star_event(StarManager.HelpItemType.CONTEXT_SENSITIVE_TIP);
                m_has_displayed_prize_line_collected_help = true;
            }
        }

        //If this is the first collection awarded, provide more context on the enhancement modifier when the prize screen is closed.
        if (m_prizes_collected_achievements.get_current_amount() == 1)
        {
            // The flag above does not limit this tip, so one call can queue both tips.
            GameUIManagerPaplinko game_ui_manager_paplinko = GameUIManagerPaplinko.get_instance_paplinko();
            if (game_ui_manager_paplinko != null && game_ui_manager_paplinko.helptips_enabled())
            {
                game_ui_manager_paplinko.add_star_event(StarManager.HelpItemType.CONTEXT_SENSITIVE_TIP);
            }
        }
    }

    public void register_prize_changed_delegate(GameBase.NoArgumentDelegate prize_collected_delegate)
    {
        // Delegates are multicast, so registering the same handler twice makes it run twice, and
        // unregistering removes one copy.
        m_prize_collected_delegate += prize_collected_delegate;
    }

    public void unregister_prize_changed_delegate(GameBase.NoArgumentDelegate prize_collected_delegate)
    {
        m_prize_collected_delegate -= prize_collected_delegate;
    }

    public void save_instance_data(int scene_number)
    {
        // Nothing is saved before a load, so the zeroed counts of a fresh instance can't
        // overwrite stored progress.
        if (m_has_loaded)
        {
            foreach (var collection_set in m_collection_sets)
            {
                if (collection_set)
                {
                    collection_set.save_instance_data(scene_number);
                }
            }
            m_prizes_collected_achievements.save_instance_data("CSM::przs_coll");
            m_prizelines_traded_achievements.save_instance_data("CSM::prln_trd");
            m_prizes_traded_achievements.save_instance_data("CSM::przs_trd");
            m_collection_tier_maxed_achievements.save_instance_data("CSM::prln_mxd");
            SaveSystem.SetInt("CSM::tms_opnd", m_times_gone_to_prize_screen);
        }
    }

    public void load_instance_data(int scene_number)
    {
        foreach (var collection_set in m_collection_sets)
        {
            if (collection_set)
            {
                collection_set.load_instance_data(scene_number);
            }
        }
        // Keys that are not yet stored load as 0.
        m_prizes_collected_achievements.load_instance_data("CSM::przs_coll", 0);
        m_prizelines_traded_achievements.load_instance_data("CSM::prln_trd", 0);
        m_prizes_traded_achievements.load_instance_data("CSM::przs_trd", 0);
        m_collection_tier_maxed_achievements.load_instance_data("CSM::prln_mxd", 0);
        // Keeps the current count when no value is stored.
        m_times_gone_to_prize_screen = SaveSystem.GetInt("CSM::tms_opnd", m_times_gone_to_prize_screen);
        // Only after this point can save_instance_data write anything.
        m_has_loaded = true;
    }

    public CollectionSet find_collection_script(int collection_index)
    {
        // The caller must pass a valid index; an out-of-range one throws IndexOutOfRangeException.
        return m_collection_sets[collection_index];
    }

    public CollectionSet find_collection_script_with_id(int collection_id)
    {
        if (MathHelper.within(collection_id, 0, m_collection_sets.Length))
        {
            return m_collection_sets[collection_id];
        }

        return null;
    }

    public int get_last_collection_set_id()
    {
        return m_last_prize_collected_id;
    }

    void check_collection_set_traded(int rank)
    {
        // Each finished tier trade counts as one toward the prize-line trade achievement.
        AchievementSystem.check_achievement(1, m_prizelines_traded_achievements);
    }

    void check_prize_traded(int number_traded_in)
    {
        AchievementSystem.check_achievement(number_traded_in, m_prizes_traded_achievements);
    }

    void check_collection_tier_advanced(int rank, int level_within_rank, int max_levels_in_rank)
    {
        // Fires when a set enters the last rank at level 0, that is, the moment it reaches the top
        // rank. With three ranks, that is rank 2, level 0.
        if (rank == m_rank_trade_in_tiers.Length - 1 && level_within_rank == 0)
        {
            AchievementSystem.check_achievement(1, m_collection_tier_maxed_achievements);
        }
    }

    public void increment_times_gone_to_prize_screen()
    {
        // This counter is persisted by save_instance_data under its own key.
        m_times_gone_to_prize_screen++;
    }

    public int get_times_gone_to_prize_screen()
    {
        return m_times_gone_to_prize_screen;
    }
}
