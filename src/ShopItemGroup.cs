using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The ShopItemGroup class creates groups of items, like trail color. This keeps track of any containing UnlockedShopItem item and 
/// allows the system to deactivate them all or deactivate all but one, as well as adding a default item to the group.
/// </summary>

public class ShopItemGroup
{
    private int m_group_id;                                 // Id of the group, set by designers

    private static List<ShopItemGroup> s_groups = new List<ShopItemGroup>();                    // All the groups

    private List<UnlockedShopItem> m_shop_items = new List<UnlockedShopItem>();             // All the shop items added to this group
    private UnlockedShopItem m_default_item = null;                                         // What this item should default to in the group description - Where nothing else is currently selected.

    private ShopItemGroup(int id)
    {
        m_group_id = id;
        s_groups.Add(this);
    }

    /// <summary>
    /// The finalizer only runs once nothing references the group, but the static list keeps a
    /// reference, so groups are removed only by empty_static_variables.
    /// </summary>
    ~ShopItemGroup()
    {
        s_groups.Remove(this);
    }

    public static ShopItemGroup add_to_group(UnlockedShopItem shop_item, int group_id)
    {
        ShopItemGroup group = null;

        // Look for existing group
        foreach (ShopItemGroup temp_group in s_groups)
        {
            if (temp_group.m_group_id == group_id)
            {
                group = temp_group;
                break;
            }
        }

        // Need to create a new group
        if (group == null)
        {
            group = new ShopItemGroup(group_id);   // Adds itself to s_groups automatically
        }

        group.add_shop_item(shop_item);
        return group;
    }

    public static ShopItemGroup get_group(int group_id)
    {
        foreach (ShopItemGroup temp_group in s_groups)
        {
            if (temp_group.m_group_id == group_id)
            {
                return temp_group;                
            }
        }
        return null;
    }

    /// <summary>
    /// Duplicates are not checked, so an item added twice is stored twice.
    /// </summary>
    public void add_shop_item(UnlockedShopItem shop_item)
    {
        m_shop_items.Add(shop_item);
    }

    public void remove_shop_item(UnlockedShopItem shop_item)
    {
        if (m_shop_items.Contains(shop_item))
        {
            m_shop_items.Remove(shop_item);
        }
    }

    public void deactivate_all()
    {
        foreach (UnlockedShopItem item in m_shop_items)
        {
            item.set_icons_active(false);
        }
    }

    /// <summary>
    /// Hides the icons of every other member; the given item's icons are left as they are, not
    /// switched on.
    /// </summary>
    public void deactivate_all_but(UnlockedShopItem shop_item)
    {
        foreach (UnlockedShopItem item in m_shop_items)
        {
            if (item != shop_item)
            {
                item.set_icons_active(false);
            }            
        }
    }

    public void set_default(UnlockedShopItem default_item)
    {
        m_default_item = default_item;
    }
    
    public void activate_default()
    {
        if (m_default_item)
        {
            m_default_item.set_icons_active(true);
        }
    }

    /// <summary>
    /// Clears every group; groups built afterwards with a reused id start empty.
    /// </summary>
    public static void empty_static_variables()
    {
        s_groups.Clear();
    }
}
