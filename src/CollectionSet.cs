/*
 * Groups the Prize components under this object into one collection and tracks its progress. The
 * set's tier is the lowest collected count among its prizes. Trading in a tier removes one of each
 * prize, activates the associated bonus at the current trade-in level, then raises that level and
 * moves progress through the named ranks. Registered handlers are notified through events, and the
 * state is saved and loaded through SaveSystem keys built from the scene number and the
 * identifier. init must run first, because the prize array stays null until it does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollectionSet : MonoBehaviour, IEnumerable 
{
    [SerializeField] private string m_name = "Default Collection Set name";
	[SerializeField] private int m_identifier = -1;
	[SerializeField] private BonusItem m_associated_bonus = null;
	public bool m_enable_rank_texture = true;
	[SerializeField] private string[] m_trade_in_rank_names = null;
    /// <summary>
    /// Only this puzzle's id is read; init resolves it to the instance held by the PuzzleManager,
    /// and the lock checks use that instance.
    /// </summary>
    [SerializeField] private Puzzle m_puzzle_to_check_for_lock = null;
    [SerializeField] private bool m_locked_by_default = false;

	/// <summary>
	/// -1 means the cap has not been fetched from the CollectionSetManager yet.
	/// </summary>
	private int m_trade_in_rank_cap = -1;
	private Puzzle m_puzzle_to_check_for_lock_instance = null;
	private Prize[] m_prizes = null;
	/// <summary>
	/// The prefab behind the current icon copy; comparing against it lets repeated calls reuse the
	/// copy instead of instantiating again.
	/// </summary>
	private SpriteBase m_trade_in_icon_prefab = null;
	private SpriteBase m_trade_in_icon_copy = null;
	/// <summary>
	/// Last tier computed by refresh_tier; handlers get the change relative to this value.
	/// </summary>
	private int m_cached_tier = 0;
	private int m_trade_in_bonus_level = 0;
	private int m_num_times_traded_in = 0;
	/// <summary>
	/// Rank progress: the rank index, the trade-ins made within that rank, and the trade-ins that
	/// rank requires.
	/// </summary>
	private int m_current_rank_index = -1;
	private int m_current_rank_level = -1;
	private int m_current_rank_max = -1;
    private bool m_collection_locked = true;
    private UIScrollList m_parent_scroll_list = null;
    private int m_page_number = -1;
    /// <summary>
    /// Keeps the set-complete popup from showing more than once until the set stops being complete.
    /// </summary>
    private bool m_set_complete_popped_up = false;

    private GameObject m_active_popup = null;
	
	/// <summary>
	/// Tier-changed handlers receive the identifier, the new tier and the signed change.
	/// </summary>
	private event GameBase.Int3ValueChangedDelegate m_tier_value_changed = null;
    private event GameBase.IntValueChangedDelegate m_tier_spent = null;
    private event GameBase.IntValueChangedDelegate m_trade_in_level_changed = null;
	private event GameBase.Int3ValueChangedDelegate m_trade_in_rank_changed = null;
    private event GameBase.IntValueChangedDelegate m_prize_traded_delegate = null;
	
	/// <summary>
	/// Must run before any method that reads m_prizes. Rank progress starts from zero trade-ins,
	/// and load_instance_data later rebuilds it from the saved count.
	/// </summary>
	public void init(CollectionSetManager collection_set_mgr, PuzzleManager puzzle_manager)
	{
		//hook up event to each child prize
		m_prizes = gameObject.GetComponentsInChildren<Prize>();
        m_collection_locked = m_locked_by_default;

		for (int i = 0; i < m_prizes.Length; i++)
		{
			if (m_prizes[i] != null)
			{			
				m_prizes[i].init(this);
			}
		}

		// The level and max out-values go straight into the rank fields that trade_in_tier
		// advances.
		m_current_rank_index = setup_tier_rank_and_get_index(0, out m_current_rank_level, out m_current_rank_max);

        if (m_puzzle_to_check_for_lock != null && puzzle_manager != null)
        {
            // Looks up the manager's puzzle with the same id, so lock checks read that puzzle's
            // completion count rather than the serialized reference's.
            m_puzzle_to_check_for_lock_instance = puzzle_manager.get_puzzle(m_puzzle_to_check_for_lock.get_puzzle_id());
        }
	}
	
	/// <summary>
	/// Keeps one icon copy per prefab: if the bonus maps this level to the prefab already copied,
	/// the cached copy is returned; otherwise a new copy is made. A missing bonus or prefab gives
	/// null.
	/// </summary>
	public SpriteBase get_trade_in_icon_copy(int trade_in_level)
	{
		if (m_associated_bonus == null)
			return null;

		if (m_trade_in_icon_prefab == m_associated_bonus.get_trade_in_icon_prefab(trade_in_level))
			return m_trade_in_icon_copy;

		m_trade_in_icon_prefab = m_associated_bonus.get_trade_in_icon_prefab(trade_in_level);

		if (m_trade_in_icon_prefab == null)
			return null;

		m_trade_in_icon_copy = (SpriteBase)Instantiate(m_trade_in_icon_prefab);
	
		UnityHelper.set_renderer_recursively(m_trade_in_icon_copy.transform, true);

		// Only direct children are visited; each child with a TextMesh gets the level's value text
		// unless that string is empty.
		foreach(Transform child in m_trade_in_icon_copy.transform)
		{
			TextMesh textmesh_value = child.gameObject.GetComponent<TextMesh>();
			if (textmesh_value == null)
				continue;

			string trade_in_value_string = m_associated_bonus.get_trade_in_value_string(trade_in_level);

			if (trade_in_value_string != string.Empty)
			{
				textmesh_value.text = trade_in_value_string;
			}
		}

		return m_trade_in_icon_copy;
	}

	public SpriteBase get_trade_in_icon_copy()
	{
		return get_trade_in_icon_copy(current_trade_in_level());
	}

	/// <summary>
	/// Turns a total trade-in count into a rank by subtracting each rank's requirement in order.
	/// Example: requirements 3, 5, 8 and a total of 6 leave 3 after rank 0, which is below 5, so
	/// the result is index 1 with level 3 and max 5. A total of 20 runs past every rank and returns
	/// the last index, full (level 8, max 8). Without a manager or rank names, all three values are
	/// -1.
	/// </summary>
	public int setup_tier_rank_and_get_index(int total_trade_ins, out int rank_level, out int rank_max)
	{
		if (m_trade_in_rank_names == null)
		{
			rank_level = -1;
			rank_max = -1;
			return -1;
		}

		int number_of_trade_ins_rank = 1; // avoid divide by zero if something goes wrong

		CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();
		if (collection_set_manager)
		{
			for (int i = 0; i < m_trade_in_rank_names.Length; i++)
			{
				number_of_trade_ins_rank = collection_set_manager.get_number_of_trade_ins_rank(i);

				if (total_trade_ins < number_of_trade_ins_rank)
				{
					rank_level = total_trade_ins; 
					rank_max = number_of_trade_ins_rank;
					return i; // return rank index
				}
				else
				{
					total_trade_ins -= number_of_trade_ins_rank;
				}
			}

			// Reached only when the total covers every rank, so the last rank is reported as
			// complete.
			if (m_trade_in_rank_names.Length > 0)
			{
				number_of_trade_ins_rank = collection_set_manager.get_number_of_trade_ins_rank(m_trade_in_rank_names.Length - 1);
				rank_level = number_of_trade_ins_rank; 
				rank_max = number_of_trade_ins_rank; 
				return m_trade_in_rank_names.Length - 1; // max rank in list
			}
		}

		rank_level = -1;
		rank_max = -1;
		return -1; // something went wrong, or there's no rank names
	}

	/// <summary>
	/// Fetched once and cached. While no manager exists the value stays -1, and the lookup is
	/// retried on the next call.
	/// </summary>
	public int get_trade_in_rank_cap()
	{
		if (m_trade_in_rank_cap == -1)
		{
			CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();
			if (collection_set_manager)
			{
				m_trade_in_rank_cap = collection_set_manager.get_trade_in_rank_cap();
			}
		}

		return m_trade_in_rank_cap;
	}

	private bool can_advance_rank(int rank_index)
	{
		// within excludes its upper bound, so only the ranks below the last one can advance.
		return (m_trade_in_rank_names != null) && MathHelper.within(rank_index, 0, m_trade_in_rank_names.Length - 1);
	}

	/// <summary>
	/// On success, rank_index moves up by one and rank_max becomes the new rank's requirement. At
	/// the last rank the index is unchanged and rank_max is re-read for it. Without a manager,
	/// rank_max is -1 and false is returned.
	/// </summary>
	public bool try_advancing_rank(ref int rank_index, out int rank_max)
	{
		CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();
		if (collection_set_manager)
		{
			if (can_advance_rank(rank_index))
			{
				rank_index += 1;
				rank_max = collection_set_manager.get_number_of_trade_ins_rank(rank_index);
				return true;
			}
			else
			{
				rank_max = collection_set_manager.get_number_of_trade_ins_rank(rank_index);
			}
		}
		else
		{
			rank_max = -1;
		}

		return false;
	}

    /// <summary>
    /// Counts prizes with at least one collected; the set counts as complete once four or more do.
    /// </summary>
    public bool is_complete_set()
    {
        int num_completed=0;

        for (int i = 0; i < m_prizes.Length; i++)
        {
            num_completed += (m_prizes[i].get_num_collected() > 0) ? 1 : 0;
        }

        return num_completed >= 4;
    }

    /// <summary>
    /// The popup is shown once per completion; refresh_tier clears the flag when the set is no
    /// longer complete. The flag is set even if no UI manager exists.
    /// </summary>
    public void check_completed_pop_up()
    {
        if (is_complete_set() && m_set_complete_popped_up == false)
        {
            GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
            if (game_ui_manager != null)
            {
                GameObject popup = game_ui_manager.popup_event(PopUpManager.PopUpEvent.Prize_Line_Complete);
                m_active_popup = popup;
                UIActionBtn popup_button = null;

                // Only direct children of the popup are searched, and the first whose name
                // contains "Button" is used.
                foreach (Transform child in popup.transform)
                {
                    if (child.name.Contains("Button"))
                    {
                        popup_button = child.gameObject.GetComponent<UIActionBtn>();
                        break;
                    }
                }

                if (popup_button != null)
                {
                    // The button calls by method name, so this string must match the handler below
                    // if that method is renamed.
                    popup_button.scriptWithMethodToInvoke = this;
                    popup_button.methodToInvoke = "prizeline_complete_popup_button_action";
                }
            }

            m_set_complete_popped_up = true;
        }
    }

    /// <summary>
    /// Closes the popup saved by check_completed_pop_up and opens the prizes panel. If a scroll
    /// list was given, it scrolls to this set's page number.
    /// </summary>
    public void prizeline_complete_popup_button_action()
    {
        GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if (game_ui_manager != null)
        {
            game_ui_manager.destroy_active_popup(m_active_popup);
            game_ui_manager.BringIn("PrizesPanel");

            if (m_parent_scroll_list != null)
            {
                m_parent_scroll_list.ScrollToItem(m_page_number,0);
            }
        }
    }

	public string get_rank_name(int rank_index)
	{
		// within excludes its upper bound, so an index of Length or more gives null.
		return ((m_trade_in_rank_names != null) && MathHelper.within(rank_index, 0, m_trade_in_rank_names.Length)) ? m_trade_in_rank_names[rank_index] : null;
	}

	public string get_display_name()
	{
		return m_name;
	}

	public string get_internal_name()
	{
		// Part of every save key, so changing the identifier detaches the set from its saved data.
		return "CS" + m_identifier;
	}

	public int get_identifier()
	{
		return m_identifier;
	}

	public BonusItem get_associated_bonus()
	{
		return m_associated_bonus;
	}

	public BonusManagerBase.BonusTypes get_associated_bonus_type()
	{
        return m_associated_bonus.get_bonus_type();
	}

	public Prize[] get_prizes()
	{
		return m_prizes;
	}

	public bool get_has_traded_once()
	{
		return (m_num_times_traded_in > 0);
	}

    public Puzzle get_lock_puzzle()
    {
        return m_puzzle_to_check_for_lock_instance;
    }

	public void register_tier_changed_handler(GameBase.Int3ValueChangedDelegate cb)
	{
		m_tier_value_changed += cb;
	}

	public void unregister_tier_changed_handler(GameBase.Int3ValueChangedDelegate cb)
	{
		m_tier_value_changed -= cb;
	}
	
	public void register_trade_in_level_changed_handler(GameBase.IntValueChangedDelegate cb)
	{
		m_trade_in_level_changed += cb;
	}
	
	public void register_trade_in_rank_changed_handler(GameBase.Int3ValueChangedDelegate cb)
	{
		m_trade_in_rank_changed += cb;
	}

	public void register_tier_spent_handler(GameBase.IntValueChangedDelegate cb)
	{
		m_tier_spent += cb;
	}

	public void unregister_tier_spent_handler(GameBase.IntValueChangedDelegate cb)
	{
		m_tier_spent -= cb;
	}

    public void register_prize_traded_handler(GameBase.IntValueChangedDelegate cb)
    {
        m_prize_traded_delegate += cb;
    }

    public void unregister_prize_traded_handler(GameBase.IntValueChangedDelegate cb)
    {
        m_prize_traded_delegate -= cb;
    }

	public int current_tier()
	{
		return m_cached_tier;
	}
	
	public int current_trade_in_level()
	{
		return m_trade_in_bonus_level;
	}
	
	public int get_max_ever_collected()
	{
		int max_ever = 0;
		
		foreach(Prize prize in m_prizes)
		{
			if (prize.get_total_ever_collected() > max_ever)
			{
				max_ever = prize.get_total_ever_collected();
			}
		}
		
		return max_ever;
	}

    /// <summary>
    /// Fires the tier-changed event only when the recomputed tier differs. Example: a cached tier
    /// of 2 and a new tier of 1 give the arguments (identifier, 1, -1).
    /// </summary>
    public void refresh_tier(bool wait)
    {
        int temp_current_tier = calc_current_tier();

        if (m_cached_tier != temp_current_tier)
        {
            int oldValue = m_cached_tier;
            m_cached_tier = temp_current_tier;

            if (m_tier_value_changed != null)
            {
                m_tier_value_changed(m_identifier, temp_current_tier, temp_current_tier - oldValue);
            }
        }

        //Just in case one loses a collectable from a full set
        if (is_complete_set() == false)
        {
            m_set_complete_popped_up = false;
        }
    }

    /// <summary>
    /// Runs only when started as a coroutine. It delays the completion check by five seconds of
    /// scaled game time.
    /// </summary>
    IEnumerator wait_to_check_popup()
    {
        yield return new WaitForSeconds(5f);

        check_completed_pop_up();        
    }

	/// <summary>
	/// The tier is the lowest count among non-null prizes. Example: counts 3, 1 and 2 give tier 1.
	/// With no non-null prizes the sentinel is left untouched and the result is 0.
	/// </summary>
	private int calc_current_tier()
	{
		if (m_prizes.Length <= 0)
			return 0;

		int min = 999999;

		foreach (Prize member in m_prizes)
		{
			if (member == null)
				continue;
			
			if (member.get_num_collected() < min)
			{
				min = member.get_num_collected();
			}
		}

		//we didn't find any
		if (min == 999999)
			return 0;

		return min;
	}

	/// <summary>
	/// Only the first prize with the matching rarity receives the amount; later matches are
	/// ignored.
	/// </summary>
	public void increment_prize_collected(CollectionSetManager.RarityTypes prize_rarity, int amount, bool wait)
	{
		foreach (Prize member in m_prizes)
		{
			if (member == null)
				continue;
			
			if (member.get_rarity_type() == prize_rarity)
			{
				member.increment_num_collected(amount, wait);

				break;
			}
		}
	}

    /// <summary>
    /// Takes the rarity the manager picks and returns the first prize of that rarity, or null if
    /// the set has none.
    /// </summary>
    public Prize find_random_prize()
    {
        CollectionSetManager collection_mgr = CollectionSetManager.get_instance();

        if (collection_mgr)
        {
            CollectionSetManager.RarityTypes rarity = collection_mgr.compute_rarity_type();

            foreach (Prize member in m_prizes)
            {
                if (member == null)
                    continue;

                if (member.get_rarity_type() == rarity)
                {
                    return member;
                }
            }
        }

        return null;
    }

	/// <summary>
	/// Order matters: the bonus is activated at the level reached before this trade-in, and only
	/// then is the level raised.
	/// </summary>
	public void trade_in_tier(bool cheat_trade_in_tier)
	{
        // The cheat flag skips only this check; decrement_tier still leaves counts alone when the
        // tier is 0, but the bonus and the rank still advance.
        if ((cheat_trade_in_tier == false) && (current_tier() <= 0))
		{
			return;
		}

		decrement_tier();

		if (m_associated_bonus)
		{
			m_associated_bonus.activate_bonus(m_trade_in_bonus_level);
		}

        if (m_tier_spent != null)
        {
            m_tier_spent(current_tier());
        }

		// The level rises by one and stops at the bonus's last tier. Example: with 3 tiers the
		// levels go 0, 1, 2, then stay at 2.
		int temp_trade_in_bonus_level = Mathf.Min(m_trade_in_bonus_level + 1, get_max_trade_in_level() - 1);

		if ((m_trade_in_bonus_level != temp_trade_in_bonus_level) && (m_trade_in_level_changed != null))
		{
			m_trade_in_level_changed(temp_trade_in_bonus_level);
		}

		m_trade_in_bonus_level = temp_trade_in_bonus_level;

		// Example: level 2 of max 5 becomes 3 and the rank-changed event fires. Level 4 of 5
		// reaches the max, so the next step tries to advance the rank.
		int temp_rank_level = Mathf.Min(m_current_rank_level + 1, m_current_rank_max);

		if (temp_rank_level == m_current_rank_max)
		{
			// After an advance, progress restarts at 0 within the new rank, whose requirement
			// replaces m_current_rank_max. At the last rank no advance happens and the level stays
			// at the max.
			if (try_advancing_rank(ref m_current_rank_index, out m_current_rank_max))
			{
				temp_rank_level = 0;

				if (m_trade_in_rank_changed != null)
				{
					m_current_rank_level = temp_rank_level;

					m_trade_in_rank_changed(m_current_rank_index, temp_rank_level, m_current_rank_max);
				}
			}
		}

		// When an advance already fired the event, the stored level already equals the new value,
		// so the event does not fire a second time.
		if ((m_current_rank_level != temp_rank_level) && (m_trade_in_rank_changed != null))
		{
			m_current_rank_level = temp_rank_level;

			m_trade_in_rank_changed(m_current_rank_index, temp_rank_level, m_current_rank_max);
		}
		else
		{
			m_current_rank_level = temp_rank_level;
		}

		// Total trade-ins made; save and load clamp it to the rank cap before it rebuilds rank
		// progress.
		m_num_times_traded_in++;
	}

    /// <summary>
    /// Only the first prize of that rarity is checked.
    /// </summary>
    public bool have_collected_any_of_prize(CollectionSetManager.RarityTypes rarity)
    {
        foreach (Prize member in m_prizes)
        {
            if (member.get_rarity_type() == rarity)
            {
                if (member.get_num_collected() > 0)
                {
                    return true;
                }

                break;
            }
        }

        return false;
    }

    /// <summary>
    /// Sells the given number of the first prize with that rarity for bonus currency. It fails if
    /// the player or the manager is missing, if no prize has that rarity, or if fewer than the
    /// requested number are held.
    /// </summary>
    public bool trade_in_prize(CollectionSetManager.RarityTypes rarity, int number_of_prizes)
    {
        Player player_instance = Player.get_instance();
        CollectionSetManager collection_set_instance = CollectionSetManager.get_instance();

        if(player_instance && collection_set_instance)
        {
            foreach (Prize member in m_prizes)
            {
                if (member.get_rarity_type() == rarity)
                {
                    if (member.get_num_collected() < number_of_prizes)
                    {
                        break;
                    }

                    int trade_in_value = collection_set_instance.get_prize_trade_in_value(rarity);
                    member.decrement_num_collected(number_of_prizes);
                    // The payout is the per-prize value times the count. Example: a value of 10
                    // and 3 prizes credit 30.
                    player_instance.change_current_bonus_currency(trade_in_value * number_of_prizes, false, false, true);

                    if (m_prize_traded_delegate != null)
                    {
                        m_prize_traded_delegate(number_of_prizes);
                    }

                    return true;
                }
            }
        }

        return false;
    }

	/// <summary>
	/// The percentage comes from the level divided by the max, formatted as a whole percent.
	/// Example: level 3 of max 5 gives the rank name followed by " (60%)".
	/// </summary>
	public string get_trade_in_rank_display_string()
	{
		if (m_current_rank_max > 0)
		{
			return get_rank_name(m_current_rank_index) + string.Format(" ({0:0%})", (float)m_current_rank_level / (float)m_current_rank_max);
		}
		else
		{
			return get_rank_name(m_current_rank_index);
		}
	}

	/// <summary>
	/// Returns the rank index, not the progress within that rank.
	/// </summary>
	public int get_trade_in_rank_level()
	{
		return m_current_rank_index;
	}
	
	public int get_max_trade_in_level()
	{
		if (m_associated_bonus)
		{	
			return m_associated_bonus.get_num_trade_in_tiers();

		}
		else
		{
			return 0;
		}
	}

    public bool is_collection_locked()
    {
        return m_collection_locked;
    }

    public void unlock_collection_set()
    {
        m_collection_locked = false;
    }

    /// <summary>
    /// Changes the lock only when the lock puzzle was found. The set unlocks once that puzzle has
    /// been completed at least once, and locks again while its count is zero.
    /// </summary>
    public void check_collection_locked()
    {
        if (m_puzzle_to_check_for_lock_instance != null)
        {
            if (m_puzzle_to_check_for_lock_instance.get_times_completed_puzzle() > 0)
            {
                m_collection_locked = false;
            }
            else
            {
                m_collection_locked = true;
            }
        }
    }

    /// <summary>
    /// Registers each prize's item with the spawner as an ITEM_PRIZE entry, in prize-array order.
    /// </summary>
    public void add_prizes_to_spawner()
    {
        SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();

        if (spawner)
        {
            ItemBase[] items = new ItemBase[m_prizes.Length];

            for (int i = 0; i < items.Length; i++)
            {
                items[i] = m_prizes[i].get_item();
            }

            spawner.add_item_to_spawnable_items_array(ItemBase.ItemType.ITEM_PRIZE, items);
        }
    }
	
	#region Private Methods
	
	/// <summary>
	/// Removes one from each non-null prize, which lowers the minimum count, and so the tier, by
	/// one. It does nothing when the tier is already 0.
	/// </summary>
	private void decrement_tier()
	{
		if (current_tier() <= 0)
		{
			return;
		}

		foreach (Prize member in m_prizes)
		{
			if (member == null)
				continue;

			member.decrement_num_collected(1);
		}
	}

    /// <summary>
    /// Returns the first match, so if several prizes share a rarity, the later ones can never be
    /// reached through this method or the enumerator.
    /// </summary>
    public Prize find_prize_with_rarity(CollectionSetManager.RarityTypes rarity_type)
    {
        foreach (Prize prize in m_prizes)
        {
            if (prize == null)
                continue;

            if (prize.get_rarity_type() == rarity_type)
            {                
                return prize;
            }
        }

        return null;
    }
	#endregion		

	#region IO

	/// <summary>
	/// Keys take the form "s" + scene + "::" + internal name + "::" + field. load_instance_data
	/// must build the same strings.
	/// </summary>
	public void save_instance_data(int scene_number)
	{
		for (int i = 0; i < m_prizes.Length; i++)
		{
			if (m_prizes[i] != null)
			{
				m_prizes[i].save_instance_data(scene_number);
			}
		}

		SaveSystem.SetInt("s" + scene_number + "::" + get_internal_name() + "::m_trade_level", m_trade_in_bonus_level);
		// The saved trade-in count is clamped to the rank cap.
		SaveSystem.SetInt("s" + scene_number + "::" + get_internal_name() + "::m_times_traded", Mathf.Min(m_num_times_traded_in, get_trade_in_rank_cap()));
		SaveSystem.SetInt("s" + scene_number + "::" + get_internal_name() + "::m_set_complete_popped_up", (m_set_complete_popped_up == true ? 1 : 0));
	}

	public void load_instance_data(int scene_number)
	{
		for (int i = 0; i < m_prizes.Length; i++)
		{
			if (m_prizes[i] != null)
			{
				m_prizes[i].load_instance_data(scene_number);
			}
		}

		// Each read defaults to the current value, so a missing key leaves that field unchanged.
		// The popup flag defaults to 0, which means false.
		m_trade_in_bonus_level = SaveSystem.GetInt("s" + scene_number + "::" + get_internal_name() + "::m_trade_level", m_trade_in_bonus_level);

		int temp_num_times_traded_in = SaveSystem.GetInt("s" + scene_number + "::" + get_internal_name() + "::m_times_traded", m_num_times_traded_in);
		
		m_num_times_traded_in = Mathf.Min(temp_num_times_traded_in, get_trade_in_rank_cap());

		m_set_complete_popped_up = (SaveSystem.GetInt("s" + scene_number + "::" + get_internal_name() + "::m_set_complete_popped_up", 0) == 0) ? false : true;

		// Runs after the prizes have loaded so the tier reflects their loaded counts; this can
		// fire the tier-changed event.
		refresh_tier(false);

		// Rank progress is not saved; it is rebuilt here from the clamped trade-in count.
		m_current_rank_index = setup_tier_rank_and_get_index(m_num_times_traded_in, out m_current_rank_level, out m_current_rank_max);
	}

	#endregion

	#region Get Prizes

	public GameObject get_prize_game_object_by_index(int prize_index)
	{
		Prize script = get_prize_script_by_index(prize_index);

		if (script)
		{
			return script.gameObject;
		}

		return null;
	}

	public Prize get_prize_script_by_index(int prize_index)
	{
		if (GameHelper.is_index_valid(m_prizes, prize_index))
		{
			return m_prizes[prize_index];
		}

		return null;
	}

	public GameObject get_prize_game_object_by_name(string name)
	{
		Prize script = get_prize_script_by_name(name);

		if (script)
		{
			return script.gameObject;
		}

		return null;
	}

	public Prize get_prize_script_by_name(string name)
	{
		foreach (Prize prize in m_prizes)
		{
			if (prize.get_name() == name)
			{
				return prize;
			}
		}

		return null;
	}

    public void set_parent_scroll_list(UIScrollList parent_scroll_list)
    {
        m_parent_scroll_list = parent_scroll_list;
    }

    public void set_page_number(int page_number)
    {
        m_page_number = page_number;
    }

    public int get_page_number()
    {
        return m_page_number;
    }

	#endregion

    private RarityEnumerator rarity_enumerator_instance = null;

    /// <summary>
    /// Every call resets and returns the same enumerator instance, so two enumerations in progress
    /// over one set share a single position.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        if (rarity_enumerator_instance == null)
            rarity_enumerator_instance = new RarityEnumerator(this);
        else 
            rarity_enumerator_instance.Reset();

        return rarity_enumerator_instance;        
    }

    private class RarityEnumerator : IEnumerator
    {
        private CollectionSet m_set_instance = null;
        /// <summary>
        /// Starts one below COMMON so that the first MoveNext lands on COMMON.
        /// </summary>
        private CollectionSetManager.RarityTypes m_current_rarity = CollectionSetManager.RarityTypes.COMMON - 1;

        public RarityEnumerator(CollectionSet set_instance)
        {
            m_set_instance = set_instance;
        }

        public bool MoveNext()
        {
            m_current_rarity += 1;

            // Relies on the rarity enum values running consecutively from COMMON - 1 to
            // VERY_RARE.
            return m_current_rarity <= CollectionSetManager.RarityTypes.VERY_RARE;
        }

        public void Reset()
        {
            m_current_rarity = CollectionSetManager.RarityTypes.COMMON - 1;
        }
            
        /// <summary>
        /// Yields the set's prize for the current rarity, or null when the set has no prize of that
        /// rarity.
        /// </summary>
        public object Current
        {
            get
            {
                return m_set_instance.find_prize_with_rarity(m_current_rarity);
            }
        }
    }
}
