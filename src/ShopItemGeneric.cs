/*
 * Gives a shop entry its level lock, price display, purchase button state and unlock popup. init
 * fills the cost and description text and places a lock icon under the item when the player is
 * below the unlock level. For items whose product name contains "Paplinko Balls", init also
 * subscribes to bonus currency gains. Each time the shop opens, shop_open_set_up recomputes the
 * lock through the overridable do_shop_set_up_check, hides the lock icon once no lock remains, and
 * animates the purchase button only if the player can afford the price. check_unlocked_pop_up and
 * item_unlock_popup_button_action together announce a newly reached unlock level and take the
 * player to the item's page.
 */
using UnityEngine;
using System.Collections;

public abstract class ShopItemGeneric : ShopItemBase
{
    [SerializeField]
    protected int m_level_item_unlocks = 0;									// Level the Item will becomes unlocked - Designated by Designer

    [SerializeField]
    protected TextMesh m_description_text_mesh = null;						// The text piece for the description. Designated by Designer.
    [SerializeField]
    protected float m_lock_item_displacement = -4.4f;			// Orientation offset from the item to keep it from blocking the view of the item. Designated by Designer.
    [SerializeField]
    protected float m_lock_item_depth = -4.0f;							// Depth the lock icon is placed at.

    [SerializeField]
    protected int m_currency_cost = 0;										// Currency cost of the item. Designated by Designer
    [SerializeField]
    protected CurrencyType m_currency_type = CurrencyType.BONUS_CURRENCY;		// Type of currency used to purchase this item - bonus or premium. Designated by Designer

    [SerializeField]
    protected TextMesh m_cost_text_mesh = null;								// Text piece for the cost of the item - currency cost. Designated by Designer.

    [SerializeField]
    protected PackedSprite m_purchase_button = null;						// Used for when there is a purchase button involved for this shop item. Designated by Designer.
    [SerializeField]
	protected string[] m_item_description = new string[] { "Description of the item", "each line is represented by", "a new element in the array" };        // Description of the item - each element is a new line

    protected GameObject m_lock_gameobject = null;                          // Object that is used to signify the item isn't unlocked yet
    /// <summary>
    /// Set once the shop help tip fires and cleared when the bonus balance drops below the cost
    /// again, so the tip can fire a second time.
    /// </summary>
    protected bool m_helptip_been_shown = false;							// Flag for the helptip not being shown yet.

    /// <summary>
    /// Popup opened by check_unlocked_pop_up, kept so item_unlock_popup_button_action can destroy
    /// that same popup.
    /// </summary>
    protected GameObject m_active_popup = null;							

    protected ShopItemGeneric()
    {
    }


    public override void init(bool unlocked, LevelManager level_manager, ShopScreen shop_screen)
    {
        base.init(unlocked, level_manager, shop_screen);
        if (m_cost_text_mesh != null)
        {
            // Concatenating with string.Empty turns the int cost into text, e.g. 250 becomes
            // "250".
            m_cost_text_mesh.text = string.Empty + m_currency_cost;
        }

        if (m_description_text_mesh)
        {
            // When the description array is empty the consolidated text is null, and concatenating
            // null yields an empty string.
            m_description_text_mesh.text = string.Empty + get_description_consolidated();
        }
        // Subclasses override this to choose which lock icon, if any, is placed.
        instantiate_lock_prefab(shop_screen);

        // Only items whose product name contains this text listen for bonus currency from the
        // start; other items subscribe later through register_currency_gained_delegate when their
        // unlock popup appears.
        if (get_product_name().Contains("Paplinko Balls"))
        {
            Player player = Player.get_instance();
            if (player != null)
            {
                player.register_bonus_currency_gained_callback(currency_gained);
            }
        }
    }

    /// <summary>
    /// Paired with unregister_currency_gained_delegate, which ShopItemUnlockable.set_unlock_state
    /// calls once the item is unlocked.
    /// </summary>
    public void register_currency_gained_delegate()
    {
        Player player = Player.get_instance();
        if (player != null)
        {
            player.register_bonus_currency_gained_callback(currency_gained);
        }
    }

    public void unregister_currency_gained_delegate()
    {
        Player player = Player.get_instance();
        if (player != null)
        {
            player.unregister_bonus_currency_gained_callback(currency_gained);
        }
    }

    /// <summary>
    /// Bonus currency callback that only acts on gains flagged by counts. It posts the shop help
    /// tip once, when the bonus balance first reaches this item's cost, and only for background and
    /// consumable unlock types.
    /// </summary>
    public void currency_gained(int amount, bool counts)
    {
        if (counts)
        {
            Player player = Player.get_instance();

            if (m_helptip_been_shown == false && player != null && player.get_current_bonus_currency() >= get_currency_cost())
            {
                GameUIManagerPaplinko temp_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
                if (temp_ui_manager != null && temp_ui_manager.helptips_enabled() && get_unlock_type() != UnlockedShopItem.UnlockTypes.UNLOCK_NONE)
                {

                    if (get_unlock_type() == UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND)
                    {
                        temp_ui_manager.add_star_event(StarManager.HelpItemType.SHOP_TIP);
                        m_helptip_been_shown = true;
                    }
                    else if (get_unlock_type() == UnlockedShopItem.UnlockTypes.UNLOCK_CONSUMABLE)
                    {
                        temp_ui_manager.add_star_event(StarManager.HelpItemType.SHOP_TIP);
                        m_helptip_been_shown = true;
                    }
                }
                
            }
            else if (m_helptip_been_shown && player != null && player.get_current_bonus_currency() < get_currency_cost())
            {
                // Re-arms the tip after the balance falls below the cost, e.g. cost 500: rising
                // from 480 to 520 posts the tip, dropping to 450 re-arms it, and reaching 500
                // again posts it again.
                m_helptip_been_shown = false;
            }
        }
    }



    /// <summary>
    /// Called when the shop opens, with the player's level. This method only hides the lock icon;
    /// it never shows it again.
    /// </summary>
    public override void shop_open_set_up(int player_level)
    {
        do_shop_set_up_check(player_level);

        if (m_level_locked == false && m_trade_in_level_locked == false)
        {
            if (m_lock_gameobject)
            {                
                UnityHelper.set_renderer_recursively(m_lock_gameobject.transform, false);
            }
        }


        if (m_purchase_button != null)
        {
            if (Player.get_instance() != null)
            {
                bool purchase_enabled = false;
                // The button animates only when the balance of the item's own currency type covers
                // the cost, e.g. cost 300 with 300 premium currency enables it.
                if (m_currency_type == CurrencyType.BONUS_CURRENCY)
                {
                    if (m_currency_cost <= Player.get_instance().get_current_bonus_currency())
                    {
                        m_purchase_button.PlayAnim(0);
                        purchase_enabled = true;
                    }
                }
                else if (m_currency_type == CurrencyType.PREMIUM_CURRENCY)
                {
                    if (m_currency_cost <= Player.get_instance().get_current_premium_currency())
                    {
                        m_purchase_button.PlayAnim(0);
                        purchase_enabled = true;
                    }
                }
                
                if (purchase_enabled == false)
                {
                    // Resets the button to its static frame when the item is unaffordable or its
                    // currency type matches neither branch.
                    m_purchase_button.RevertToStatic();
                }
            }
        }
    }

    protected virtual void do_shop_set_up_check(int player_level)
    {
        // Locked while the player's level is below the unlock level, e.g. unlock level 5 is locked
        // at level 4 and open at level 5.
        m_level_locked = player_level < m_level_item_unlocks;
    }

    public override void check_unlocked_pop_up(int player_level, int unlock_id)
    {
        // Exact equality means the popup appears only when the player reaches the unlock level,
        // not on any later level.
        if (player_level == m_level_item_unlocks)
        {
            // Item is newly unlocked - post notification.				
            if (GameUIManagerPaplinko.get_instance_paplinko() != null && m_icon_prefab != null)
            {
                // Starts listening for bonus currency so the help tip can fire for the newly
                // available item.
                register_currency_gained_delegate();

                GameObject popup = GameUIManagerPaplinko.get_instance_paplinko().popup_event(PopUpManager.PopUpEvent.Item_Unlock, m_icon_prefab.GetComponent<PackedSprite>());
                m_active_popup = popup;
                UIActionBtn action_button = null;
                // Searches direct children only, and wires the first one whose name contains
                // "Button".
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
                    // The button calls the method by this name string, so renaming
                    // item_unlock_popup_button_action breaks the popup link.
                    action_button.methodToInvoke = "item_unlock_popup_button_action";
                }
            }
        }
    }

    /// <summary>
    /// Closes the unlock popup, brings in the shop panel, opens the item's sub-panel by its parent
    /// panel's object name, and scrolls the list to the item's page.
    /// </summary>
    public void item_unlock_popup_button_action()
    {
        GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if (game_ui_manager != null)
        {
            game_ui_manager.destroy_active_popup(m_active_popup);
            game_ui_manager.BringIn("ShopPanel");
            if (m_parent_panel != null)
            {
                ShopScreen shop_screen = game_ui_manager.get_shop_screen();
                if (shop_screen != null)
                {
                    shop_screen.bring_in_sub_panel(m_parent_panel.gameObject.name);
                }
            }

            if (m_parent_scroll_list != null)
            {
                m_parent_scroll_list.ScrollToItem(m_page_number);
            }
        }
    }

    protected virtual void instantiate_lock_prefab(ShopScreen shop_screen)
    {
        Player player = Player.get_instance();
        // Players at or above the unlock level get no lock icon, so m_lock_gameobject stays null.
        if (player && player.get_current_level() < m_level_item_unlocks && shop_screen)
        {
            GameObject locked_icon_load = shop_screen.get_locked_icon_prefab(ShopScreen.LockType.Level_Locked);
            if (locked_icon_load)
            {
                m_lock_gameobject = instantiate_object(locked_icon_load, this.gameObject);
                m_level_locked_text_mesh = m_lock_gameobject.gameObject.GetComponentInChildren<TextMesh>();
                if (m_level_locked_text_mesh)
                {
                    // e.g. unlock level 5 shows "Level 5".
                    m_level_locked_text_mesh.text = "Level " + m_level_item_unlocks;
                }
            }
        }
    }

    protected GameObject instantiate_object(GameObject target_obj, GameObject parent)
    {

        GameObject instantiated_gameobject = (GameObject)GameObject.Instantiate(target_obj);

        // Assigning transform.parent keeps the world transform, which changes the local scale and
        // rotation under a scaled or rotated parent; saving and restoring them keeps the prefab's
        // own values.
        Vector3 original_scale = instantiated_gameobject.transform.localScale;
        Quaternion original_rotation = instantiated_gameobject.transform.localRotation;

        instantiated_gameobject.transform.parent = parent.transform;
        instantiated_gameobject.transform.localScale = original_scale;
        // With the default values this gives local position (0, -4.4, -4.0): y comes from the
        // displacement and z from the depth.
        instantiated_gameobject.transform.localPosition = Vector3.up * m_lock_item_displacement + Vector3.forward * m_lock_item_depth;
        instantiated_gameobject.transform.localRotation = original_rotation;

        return instantiated_gameobject;
    }

    public void OnEnable()
    {
        // An already unlocked item keeps this locked entry hidden whenever it is re-enabled.
        if (m_unlocked_state)
        {
            gameObject.SetActive(false);
        }
    }

    public void OnDisable()
    {
        // Clearing the flag lets a later start of the fade coroutine get past its guard.
        m_locked_icon_fade_coroutine_running = false;
    }

    private bool m_locked_icon_fade_coroutine_running = false;
    private const float c_locked_icon_fade_half_pulse_time = 2.5f;
    /// <summary>
    /// Pulses the lock icon and its level text between alpha 1 and 0.2 until the running flag is
    /// cleared. A second start while one is running exits at once. t grows by fixedDeltaTime times
    /// 0.4, so each sweep takes 1 / 0.4 = 2.5 seconds of fixed time.
    /// </summary>
    private IEnumerator locked_icon_fade_coroutine()
    {
        if (m_locked_icon_fade_coroutine_running)
        {
            yield break;
        }

        m_locked_icon_fade_coroutine_running = true;
        float inverse_multiplier = 0.4f;
        float start = 1;
        float end = 0.2f;
        while (m_locked_icon_fade_coroutine_running)
        {
            float t = 0f;
            while (t < 1f)
            {
                if(m_lock_gameobject == null)
                {
                    break;
                }
                float alpha = Mathf.Lerp(start, end, t);
                Color temp_color = m_lock_gameobject.GetComponent<Renderer>().material.color;
                Color new_color = new Color(temp_color.r, temp_color.g, temp_color.b, alpha);
                m_lock_gameobject.GetComponent<Renderer>().material.color = new_color;

                // The level text stays black and only follows the fading alpha.
                new_color = new Color(0f, 0f, 0f, alpha);
                if (m_level_locked_text_mesh)
                {
                    m_level_locked_text_mesh.GetComponent<Renderer>().material.color = new_color;
                }

                yield return new WaitForFixedUpdate();
                t += Time.fixedDeltaTime * inverse_multiplier;
            }

            // Swapping the ends reverses direction, so the alpha goes from 1 to 0.2, then from 0.2
            // to 1, and so on.
            float temp = start;
            start = end;
            end = temp;
        }
    }


    // /////////////////////////////////////////////////////
    // GETTERS/ SETTERS
    // /////////////////////////////////////////////////////
    public override int get_level_item_unlocks()
    {
        return m_level_item_unlocks;
    }

    public override int get_currency_cost()
    {
        return m_currency_cost;
    }

    public override ShopItemBase.CurrencyType get_currency_type()
    {
        return m_currency_type;
    }

    public override string[] get_description()
    {
        return m_item_description;
    }

    /// <summary>
    /// Joins the description lines with newlines, e.g. { "A", "B" } gives "A\nB"; an empty array
    /// returns null.
    /// </summary>
    public override string get_description_consolidated()
    {
        if (m_item_description.Length > 0)
        {
            string final_text = m_item_description[0];
            for (int i = 1; i < m_item_description.Length; ++i)
            {
                final_text += "\n" + m_item_description[i];
            }
            return final_text;
        }
        return null;
    }
}
