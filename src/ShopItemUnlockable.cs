using UnityEngine;

/// <summary>
/// Shop item unlockable.  This class acts as a base for a variety of shop items.  
/// </summary>

public class ShopItemUnlockable : ShopItemGeneric
{
    // All shop items ise a unlocked_shop_item attached to the object that acts like a shop item
    // there fore it needs to have both the item button and the unlocked_shop_item

    // All this shop item will do is check the the UnlockedShopItem (the object that acts as a shop item) and lock up that shop item.  
    // It's UnlockedShopItem that does the work required to differentiate between locked and unlocked items

    [SerializeField]
    protected UnlockedShopItem m_unlocked_button = null;						// This is the UnlockedShopItem object that's intertwined with the system to unlock items (handles the vast majority of all the work) - Designated by Designer

    /// <summary>
    /// Registers the unlock level with the level manager, then decides the start state and hands
    /// over to the linked UnlockedShopItem.
    /// </summary>
    public override void init(bool unlocked, LevelManager level_manager, ShopScreen shop_screen)
    {
        base.init(unlocked, level_manager, shop_screen);

        if (m_unlocked_button)
        {
            // Levels 0 and 1 are not registered, matching check_unlocked_at_start, which treats
            // them as open from the start.
            if (level_manager && m_level_item_unlocks > 1)
            {
                level_manager.register_level_item_unlocks(m_level_item_unlocks, m_unlocked_button.get_unlock_item_type());
            }

            // A default item or a free item at level 1 or below starts unlocked whatever the saved
            // state says.
            if (m_unlocked_button.is_default() || check_unlocked_at_start())
            {
                unlocked = true;
            }

            set_unlock_state(unlocked);
            if (unlocked)
            {
                m_unlocked_button.check_checkbox();
            }
        }
    }

    /// <summary>
    /// Only one of the pair stays visible: the locked entry while locked, the linked
    /// UnlockedShopItem once unlocked.
    /// </summary>
    public override void set_unlock_state(bool unlocked)
    {
        m_unlocked_state = unlocked;
        if (m_unlocked_button)
        {
            gameObject.SetActive(!unlocked);
            m_unlocked_button.set_active(unlocked);
            m_unlocked_button.gameObject.SetActive(unlocked);
            if (unlocked)
            {
                // Once unlocked, the currency tip is no longer needed.
                unregister_currency_gained_delegate();
                m_unlocked_button.init(m_product_name);
            }
        }

    }

    protected virtual bool check_unlocked_at_start()
    {
        // Free items with an unlock level below 2 count as unlocked; cost 0 at level 1 opens, cost
        // 10 at level 1 does not.
        return m_level_item_unlocks < 2 && m_currency_cost <= 0;
    }

    public override bool does_unlock_once()
    {
        return true;
    }

    public override int get_unlocked_index()
    {
        if (m_unlocked_button)
        {
            return m_unlocked_button.get_unlocked_item_index();
        }
        return base.get_unlocked_index();
    }

    public override void turn_on()
    {
        if (m_unlocked_button)
        {
            m_unlocked_button.turn_on_off_item();
        }
    }

    // /////////////////////////////////////////////////////
    // GETTERS/ SETTERS
    // /////////////////////////////////////////////////////
    public override int get_unlocked_identifier()
    {
        if (m_unlocked_button)
        {
            return m_unlocked_button.get_unlocked_item_identifier();
        }
        return base.get_unlocked_identifier();
    }

    public override UnlockedShopItem.UnlockTypes get_unlock_type()
    {
        if (m_unlocked_button)
        {
            return m_unlocked_button.get_unlock_item_type();
        }
        return UnlockedShopItem.UnlockTypes.UNLOCK_NONE;
    }

    public void set_unlocked_button(UnlockedShopItem unlocked_button)
    {
        m_unlocked_button = unlocked_button;
    }
}
