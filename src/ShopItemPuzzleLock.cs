/*
 * Locks a shop item behind completing a puzzle instead of reaching a level. Only the serialized
 * puzzle's id is used. The runtime puzzle is fetched from PuzzleManager by that id and cached, and
 * each method that needs it does the lookup when it is still missing, so these methods can run in
 * any order. The lock result goes into m_trade_in_level_locked, which the base shop_open_set_up
 * reads together with the level lock. The unlock popup fires on the first completion of that
 * puzzle.
 */
using UnityEngine;

public class ShopItemPuzzleLock : ShopItemUnlockable
{
    [SerializeField]
    private Puzzle m_puzzle_to_check_for_lock = null;					// This is the puzzle (which acts as a store for puzzle session information) that this shop item is tied to completing.
    /// <summary>
    /// Runtime puzzle matching the serialized one's id; it is null until first looked up and stays
    /// null if PuzzleManager returns none.
    /// </summary>
    private Puzzle m_puzzle_to_check_for_lock_instance = null;
    public override void init(bool unlocked, LevelManager level_manager, ShopScreen shop_screen)
    {
        base.init(unlocked, level_manager, shop_screen);

        if (m_level_locked_text_mesh != null && m_puzzle_to_check_for_lock != null)
        {
            // Blanks any level requirement text, since this lock depends on the puzzle.
            m_level_locked_text_mesh.text = string.Empty;
        }
    }

    /// <summary>
    /// player_level plays no part here. The item stays locked until the puzzle has been completed
    /// at least once, and the lock is left unchanged when no puzzle is found.
    /// </summary>
    protected override void do_shop_set_up_check(int player_level)
    {
        if (m_puzzle_to_check_for_lock_instance == null)
        {
            m_puzzle_to_check_for_lock_instance = PuzzleManager.get_puzzle_static(m_puzzle_to_check_for_lock.get_puzzle_id());
        }

        if (m_puzzle_to_check_for_lock_instance != null)
        {
            m_trade_in_level_locked = m_puzzle_to_check_for_lock_instance.get_times_completed_puzzle() < 1;
        }
    }

    public override void check_unlocked_pop_up(int player_level, int unlock_id)
    {
        if (m_puzzle_to_check_for_lock_instance == null)
        {
            m_puzzle_to_check_for_lock_instance = PuzzleManager.get_puzzle_static(m_puzzle_to_check_for_lock.get_puzzle_id());
        }

        // Requires a completion count of exactly 1 and an unlock event for this puzzle, so the
        // popup shows on the first completion alone.
        if (m_puzzle_to_check_for_lock_instance != null && m_puzzle_to_check_for_lock_instance.get_times_completed_puzzle() == 1 && m_puzzle_to_check_for_lock_instance.get_puzzle_id() == unlock_id)
        {
            // Item is newly unlocked - post notification.				
            if (GameUIManagerPaplinko.get_instance_paplinko() != null && m_icon_prefab != null)
            {
                GameObject popup = GameUIManagerPaplinko.get_instance_paplinko().popup_event(PopUpManager.PopUpEvent.Item_Unlock, m_icon_prefab.GetComponent<PackedSprite>());
                UIActionBtn action_button = null;
                foreach (Transform target in popup.transform)
                {
                    if (target.name.Contains("Button"))
                    {
                        action_button = target.gameObject.GetComponent<UIActionBtn>();
                        break;
                    }
                }

                if (action_button != null)
                {
                    action_button.scriptWithMethodToInvoke = this;
                    action_button.methodToInvoke = "item_unlock_popup_button_action";
                }
            }
        }
    }

    /// <summary>
    /// Reports the linked button's unlock type only for this puzzle's id; any other id gives
    /// UNLOCK_NONE.
    /// </summary>
    public override UnlockedShopItem.UnlockTypes get_unlock_type(int unlock_id)
    {
        if (m_puzzle_to_check_for_lock_instance == null)
        {
            m_puzzle_to_check_for_lock_instance = PuzzleManager.get_puzzle_static(m_puzzle_to_check_for_lock.get_puzzle_id());
        }

        if (m_puzzle_to_check_for_lock_instance != null && m_puzzle_to_check_for_lock_instance.get_puzzle_id() == unlock_id)
        {
            return m_unlocked_button.get_unlock_item_type();
        }
        return UnlockedShopItem.UnlockTypes.UNLOCK_NONE;
    }

    protected override void instantiate_lock_prefab(ShopScreen shop_screen)
    {
        // This class's check does not use the argument; the call fills m_trade_in_level_locked
        // before deciding whether to place a puzzle lock icon.
        do_shop_set_up_check(0);
        if (m_trade_in_level_locked && shop_screen)
        {
            GameObject locked_icon_load = shop_screen.get_locked_icon_prefab(ShopScreen.LockType.Puzzle_Locked);
            if (locked_icon_load)
            {
                m_lock_gameobject = instantiate_object(locked_icon_load, this.gameObject);
            }
        }
    }

    /// <summary>
    /// Unlocked at start only when the base conditions hold, a puzzle is assigned and that puzzle has
    /// been completed at least once.
    /// </summary>
    protected override bool check_unlocked_at_start()
    {
        // Together with the base rule this needs an unlock level below 2 and a cost of zero or
        // less, e.g. level 1, cost 0 and a puzzle completed twice gives an item unlocked at start.
        if (!base.check_unlocked_at_start() || m_puzzle_to_check_for_lock == null)
        {
            return false;
        }

        if (m_puzzle_to_check_for_lock_instance == null)
        {
            m_puzzle_to_check_for_lock_instance = PuzzleManager.get_puzzle_static(m_puzzle_to_check_for_lock.get_puzzle_id());
        }

        return m_puzzle_to_check_for_lock_instance != null && m_puzzle_to_check_for_lock_instance.get_times_completed_puzzle() >= 1;
    }

    // /////////////////////////////////////////////////////
    // GETTERS/ SETTERS
    // /////////////////////////////////////////////////////
    public string get_puzzle_name()
    {
        return m_puzzle_to_check_for_lock.get_name();
    }

    public Puzzle get_puzzle()
    {
        // Returns the serialized puzzle, not the cached runtime instance.
        return m_puzzle_to_check_for_lock;
    }
}
