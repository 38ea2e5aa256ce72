/*
 * Shop item locked by a collection set's trade-in level. It is trade-locked while the set's
 * current level is below m_trade_in_level_item_unlocks, and then gets a prize-line lock icon.
 */
using UnityEngine;

public class ShopItemCollectionSet : ShopItemUnlockable 
{
    [SerializeField] private CollectionSet m_collection_set_to_check_trade_in_level_of = null;
    [SerializeField] private int m_trade_in_level_item_unlocks = 1;
    
    public override void init(bool unlocked, LevelManager level_manager, ShopScreen shop_screen)
    {
        base.init(unlocked, level_manager, shop_screen);

        // Clears the level-lock text whenever a positive trade-in level is required.
        if (m_level_locked_text_mesh != null && m_trade_in_level_item_unlocks > 0)
        {
            m_level_locked_text_mesh.text = string.Empty;
        }
    }

    protected override void do_shop_set_up_check(int player_level)
    {
        if (m_collection_set_to_check_trade_in_level_of)
        {
            m_trade_in_level_locked = (m_collection_set_to_check_trade_in_level_of.current_trade_in_level() < m_trade_in_level_item_unlocks);
        }
    }

    protected override void instantiate_lock_prefab(ShopScreen shop_screen)
    {
        // Passes 0 because this check ignores player level.
        do_shop_set_up_check(0);

        if (m_trade_in_level_locked && shop_screen)
        {
            GameObject lock_prefab = shop_screen.get_locked_icon_prefab(ShopScreen.LockType.Prizeline_Locked);
            if (lock_prefab)
            {
                m_lock_gameobject = instantiate_object(lock_prefab, gameObject);
            }
        }
    }

    protected override bool check_unlocked_at_start()
    {
        // Unlocked at start only when the base check passes and the required level is negative;
        // zero or more returns false.
        if (base.check_unlocked_at_start() && m_trade_in_level_item_unlocks < 0)
            return true;
        return false;
    }
}
