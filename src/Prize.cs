/*
 * Holds one prize's counts: a current count that decrements can lower, and a lifetime total that
 * only grows and drives the manager's catch-up weighting. init must run before any count change or
 * save, because those go through the parent set. Each change notifies listeners, asks the parent
 * to refresh its tier, and writes both counts straight to the save system under keys built from
 * the scene, the parent's internal name and the prize index.
 */
using UnityEngine;

public class Prize : MonoBehaviour
{
    [SerializeField] private CollectionSetManager.RarityTypes m_rarity;
    [SerializeField] private string m_name = "Default Prize Name";
    [SerializeField] private ItemBase m_item_base;
    [SerializeField] private string m_description = "Default Prize Description";

    private CollectionSet m_parent_collection;
    private int m_prize_index;
    /// <summary>
    /// Weight written by CollectionSetManager.choose_random_prize and read back in its selection
    /// pass.
    /// </summary>
    private float m_current_chance;
    private int m_num_collected;
    private int m_total_ever_collected;
    private event GameBase.IntValueChangedDelegate m_num_collected_changed;
    
    public void init(CollectionSet parent_collection_set)
    {
        // The index is taken from the rarity, so save keys and get_index_in_collection_set are per
        // rarity within a set.
        m_prize_index = (int)m_rarity;
        m_parent_collection = parent_collection_set;
    }

    public int get_num_collected()
    {
        return m_num_collected;
    }

    public int get_total_ever_collected()
    {
        return m_total_ever_collected;
    }

    public float get_current_chance()
    {
        return m_current_chance;
    }

    public void set_current_chance(float chance)
    {
        m_current_chance = chance;
    }

    public void register_num_collected_changed_handler(GameBase.IntValueChangedDelegate handler)
    {
        m_num_collected_changed += handler;
    }

    public void increment_num_collected(int increment_number, bool wait)
    {
        // Zero or negative amounts change nothing and save nothing.
        if (increment_number > 0)
        {
            m_num_collected += increment_number;
            m_total_ever_collected += increment_number;
            if (m_num_collected_changed != null)
            {
                m_num_collected_changed(m_num_collected);
            }
            m_parent_collection.refresh_tier(wait);
            // Saved at once, so the count persists without waiting for a full save.
            save_instance_data(GameBase.get_scene_number_static());
        }
    }

    public void decrement_num_collected(int decrement_number)
    {
        if (decrement_number > 0)
        {
            m_num_collected -= decrement_number;
            // Clamped so that spending more than is held leaves 0. The lifetime total is left
            // alone, so catch-up weighting still counts past collections.
            m_num_collected = Mathf.Max(0, m_num_collected);
            if (m_num_collected_changed != null)
            {
                m_num_collected_changed(m_num_collected);
            }
            m_parent_collection.refresh_tier(false);
            save_instance_data(GameBase.get_scene_number_static());
        }
    }

    public CollectionSetManager.RarityTypes get_rarity_type()
    {
        return m_rarity;
    }

    public string get_name()
    {
        return m_name;
    }

    public ItemBase get_item()
    {
        return m_item_base;
    }

    public string get_prize_description()
    {
        return m_description;
    }

    public int get_collection_id()
    {
        return m_parent_collection.get_identifier();
    }

    public CollectionSet get_collection_set()
    {
        return m_parent_collection;
    }

    public int get_index_in_collection_set()
    {
        return m_prize_index;
    }

    public void load_instance_data(int scene_number)
    {
        // Example: scene 2, internal name X and index 1 read the key s2::X::1::m_num. Missing keys
        // give 0.
        m_num_collected = SaveSystem.GetInt("s" + scene_number + "::" + m_parent_collection.get_internal_name() + "::" + m_prize_index + "::m_num", 0);
        m_total_ever_collected = SaveSystem.GetInt("s" + scene_number + "::" + m_parent_collection.get_internal_name() + "::" + m_prize_index + "::tot", 0);
    }

    public void save_instance_data(int scene_number)
    {
        SaveSystem.SetInt("s" + scene_number + "::" + m_parent_collection.get_internal_name() + "::" + m_prize_index + "::m_num", m_num_collected);
        SaveSystem.SetInt("s" + scene_number + "::" + m_parent_collection.get_internal_name() + "::" + m_prize_index + "::tot", m_total_ever_collected);
    }
}
