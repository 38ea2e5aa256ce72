using System.Collections.Generic;
using System;
using UnityEngine;

public class ShopScreen : MonoBehaviour
{
    public delegate void ShopItemPurchasedDelegate(ShopItemBase shop_item);

    public enum LockType
    {
        Level_Locked,
        Prizeline_Locked,
        Puzzle_Locked,
        Paplinko_Buck_Locked,
        Power_Locked,
    }

    private const float PROCESSING_SHOP_REQUEST_TIMEOUT = 70.0f;
    /// <summary>
    /// This is measured in viewport widths per second. on_any_input multiplies it by
    /// Time.deltaTime.
    /// </summary>
    private const float DRAG_SPEED_THRESHOLD_FOR_SWITCHING = 3.0f;

	//The Controllers
    private GameUIManager		m_game_ui_manager				= null;
    
    //Shop Vars
	private ShopItemBase[]		m_shop_buttons					= null;
	private UIButton			m_return_button					= null;
	private UIPanelBase[]		m_child_ui_panels				= null;
	private ShopHelp[]			m_shop_help_buttons				= null;
    private GameObject          m_currently_selected_icon		= null;
	private ShopItemBase		m_currently_selected_item		= null;

	//External Variables
    [SerializeField] private ShopButtonHookups          m_shop_button_hookups;
    [SerializeField] private PackedSprite               m_loading_sprite;
    [SerializeField] private TextMesh                   m_shop_title_text_mesh;
    [SerializeField] private ShopScreenPanel[]          m_shop_panels;
    [SerializeField] private string[]                   m_shop_panel_names;
    [SerializeField] private UIBtnChangePanel[]         m_shop_tab_buttons;
    [SerializeField] private ShopScreenPopUpConfirmPurchase	m_confirm_purchase_item_screen;
    [SerializeField] private ShopScreenPopUpCannotAfford        m_cannot_afford_item_screen;
    [SerializeField] private ShopScreenPopUpItemLocked          m_item_locked_screen;
    [SerializeField] private PrizeLineTradeInLockedScreen       m_puzzle_lock_screen;
    [SerializeField] private ShopScreenPopUpPurchaseSuccessful  m_purchase_successful_screen;
    [SerializeField] private Camera                             m_gui_camera;
    [SerializeField] private ShopItemBase                       m_remove_ads_item;
    [SerializeField] private ShopItemBase                       m_unlock_second_machine_item;
    [SerializeField] private GameObject                         m_level_lock_icon_prefab;
    [SerializeField] private GameObject                         m_prize_lock_icon_prefab;
    [SerializeField] private GameObject                         m_puzzle_lock_icon_prefab;

    //Shop Item delegates
    private ShopItemPurchasedDelegate m_shop_item_purchased_delegates;

	//Member data
    private uint128[]  m_saved_unlocks = new uint128[(int)UnlockedShopItem.UnlockTypes.UNLOCK_SIZE];

    [SerializeField] private GameObject m_purchase_cancelled_popup;
    [SerializeField] private AudioSource m_purchase_cancelled_popup_sound;
    [SerializeField] private GameObject m_connecting_to_itunes_popup;
    [SerializeField] private GameObject m_iap_removes_ads_text_object;
    private ITransactionInfo m_current_transaction;

    /// <summary>
    /// Whether or not this screen is currently displaying any sort of pop-up screen.
    /// </summary>
    private bool m_displaying_pop_ups = false;

	public void init(GameUIManager gui_manager, LevelManager level_manager)
	{
		// Initialize all the panels.
		for ( int i = 0; i < m_shop_panels.Length; ++i )
		{
			m_shop_panels[ i ].init( );
		}
		
		// GetComponentsInChildren skips inactive objects by default, so the screen must be active
		// before the three lookups below, or items on hidden panels would be missed.
		gameObject.SetActive(true);
		m_shop_buttons = gameObject.GetComponentsInChildren<ShopItemBase>();
		m_child_ui_panels = gameObject.GetComponentsInChildren<UIPanelBase>();
        m_shop_help_buttons = gameObject.GetComponentsInChildren<ShopHelp>();

        gui_manager.register_panel_change_delegate(shop_open_set_up, GameUIManager.PanelChange.PANEL_SHOP);

        if (m_confirm_purchase_item_screen)
        {
            m_confirm_purchase_item_screen.init(this);
        }

        if (m_purchase_successful_screen)
        {
            m_purchase_successful_screen.init(this);
        }

        if (m_item_locked_screen)
        {
            m_item_locked_screen.init(this);
        }

        if (m_puzzle_lock_screen)
        {
            m_puzzle_lock_screen.init(this);
        }

        if (m_cannot_afford_item_screen)
        {
            m_cannot_afford_item_screen.init(this);
        }

        // The tab buttons and the panel names are swapped together so that index i still pairs a
        // tab with its title, because TabChangeDelegate and bring_in_sub_panel look both up by the
        // same i. The positions are swapped too, so the tabs also change places on screen.
        if (ABVariables.DEFAULT_TO_IAP_SHOP_SCREEN.Value)
        {
            //Swap the first and last buttons around
            UIBtnChangePanel tempBtn = m_shop_tab_buttons[0];
            m_shop_tab_buttons[0] = m_shop_tab_buttons[m_shop_tab_buttons.Length - 1];
            m_shop_tab_buttons[m_shop_tab_buttons.Length - 1] = tempBtn;

            //Then swap the names
            string tempName = m_shop_panel_names[0];
            m_shop_panel_names[0] = m_shop_panel_names[m_shop_panel_names.Length - 1];
            m_shop_panel_names[m_shop_panel_names.Length - 1] = tempName;

            //Then swap the button positions
            Vector3 tempPosition = m_shop_tab_buttons[0].transform.localPosition;
            m_shop_tab_buttons[0].transform.localPosition = m_shop_tab_buttons[m_shop_tab_buttons.Length - 1].transform.localPosition;
            m_shop_tab_buttons[m_shop_tab_buttons.Length - 1].transform.localPosition = tempPosition;
        }

        //Set up the tabs, if they are active.
        if (m_shop_buttons[0])
        {
            m_shop_tab_buttons[0].gameObject.SetActive(true);

            //Disable the first tab, because we are in it.
            m_shop_tab_buttons[0].controlIsEnabled = false;
        }

        // Hook them up!
        foreach (UIBtnChangePanel shop_tab in m_shop_tab_buttons)
        {
            shop_tab.SetInputDelegate(TabChangeDelegate);
        }

		// Set up the Shop Items!
		foreach (ShopItemBase shop_item in m_shop_buttons)
		{
			// Only unlock-once items that are not store purchases get their saved unlock bit.
			// Repeatable items start as not owned. The remove-ads and second-machine items, and
			// unlock-once store items, are not initialised here, but every item still gets the tap
			// delegate.
			if (shop_item.does_unlock_once())
			{
                if (!shop_item.uses_storekit())
                {
					int unlock_type = (int) shop_item.get_unlock_type( );
					int identifier = shop_item.get_unlocked_identifier( );
					// This reads the bit for this item's identifier from its unlock type's 128-bit
					// field, as m_saved_unlocks holds it at this moment.
					shop_item.init( m_saved_unlocks[ unlock_type ].get_index( identifier ), level_manager, this );
                }
			}
			else
			{
                if (shop_item != m_remove_ads_item && shop_item != m_unlock_second_machine_item)
                {
                    shop_item.init(false, level_manager, this);
                }
			}

			shop_item.get_shop_button().AddInputDelegate(ButtonDelegate);
        }
        
        //Set up the help buttons and their icons
        foreach (ShopHelp shop_help in m_shop_help_buttons)
        {
            shop_help.init();
            shop_help.get_shop_help_button().AddInputDelegate(ButtonHelpDelegate);
        }

        //Set up the name to be the first shop panel
	    if (m_shop_title_text_mesh && m_shop_panel_names.Length > 0)
	    {
            m_shop_title_text_mesh.text = m_shop_panel_names[0];
	    }


        if (m_shop_button_hookups)
        {
            m_shop_button_hookups.init();
        }

        // A change in premium currency re-runs shop_open_set_up, so the item states follow the new
        // balance.
        Player.get_instance().register_premium_currency_changed_callback(premium_currency_changed_delegate);

        //On the first run, start the cooldowns of the offers that begin cooled down
        GamePaplinko paplinko = GamePaplinko.get_instance_paplinko();
        // This runs only on the first run (run count 0). clear_timer before add_date_timer
        // replaces any timer already using the same name. For example, a cooldown of 3600 ends one
        // hour after now in UTC.
        if (paplinko != null && paplinko.get_number_of_runs() == 0)
        {
            foreach (string offer_id in IAPManager.Instance.all_offer_ids)
            {
                if (!string.IsNullOrEmpty(offer_id))
                {
                    IAPOffer offer = IAPManager.Instance.get_offer_by_offer_id(offer_id);
                    if (offer != null && ABVariables.get_iap_cooldown_enabled_at_start(offer.Name))
                    {
                        float cooldown = ABVariables.get_iap_cooldown(offer.Name);
                        if (cooldown > 0f)
                        {
                            CoreTech.TimerManager.clear_timer(offer.Name + "_Cooldown");
                            CoreTech.TimerManager.add_date_timer(offer.Name + "_Cooldown", DateTime.UtcNow.AddSeconds(cooldown), true);
                        }
                    }
                }
            }
        }

        if (m_iap_removes_ads_text_object != null)
        {
            // The "removes ads" text shows only until any purchase has ever been made.
            m_iap_removes_ads_text_object.SetActive(!IAPManager.Instance.MadePurchaseEver);
        }

        // Turning the object off and on again makes Unity call OnDisable and then OnEnable on this
        // object and its active children, after all the setup above.
        gameObject.SetActive(false);
        gameObject.SetActive(true);

        // This is assigned last. on_any_input checks it, so drag switching does nothing until init
        // has finished.
        m_game_ui_manager = gui_manager;
	}

    public List<string> get_iap_item_skus()
    {
        // Only active IAP items are found, because inactive children are skipped.
        ShopItemIAP[] iap_items = gameObject.GetComponentsInChildren<ShopItemIAP>();
        List<string> result = new List<string>();
        foreach (ShopItemIAP item in iap_items)
        {
            result.Add(item.get_product_id());
        }
        return result;
    }

    private void TabChangeDelegate( ref POINTER_INFO ptr)
    {
        // Only taps are handled. The tab's index i also chooses the title in m_shop_panel_names,
        // so that array must have at least as many entries as there are tabs.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && m_shop_title_text_mesh && ptr.targetObj != null && ptr.targetObj.gameObject != null)
        {
            for (int i = 0; i < m_shop_tab_buttons.Length; i++)
            {
                //Compare the object names
                if (ptr.targetObj.gameObject == m_shop_tab_buttons[i].gameObject)
                {
                    // Items are refreshed before the new tab's title is shown.
                    shop_open_set_up();
                    m_shop_title_text_mesh.text = m_shop_panel_names[i];

                    if (m_shop_tab_buttons[i].soundOnClick != null)
                    {
                        m_shop_tab_buttons[i].soundOnClick.Play();
                    }

                    //Disable this button now.
                    m_shop_tab_buttons[i].controlIsEnabled = false;
                }
                else
                {
                    //Enable all the others
                    m_shop_tab_buttons[i].controlIsEnabled = true;
                }
            }
        }
    }

    public void bring_in_sub_panel(string panel_name)
    {
        for (int i = 0; i < m_shop_tab_buttons.Length; i++)
        {
            // Try to find the panel to bring
            if (m_shop_tab_buttons[i].panel.Contains(panel_name))
            {
                // Found it, now bring it up!
                if (m_shop_tab_buttons[i].panelManager != null)
                {
                    m_shop_title_text_mesh.text = m_shop_panel_names[i];

                    //Disable this button now.
                    m_shop_tab_buttons[i].controlIsEnabled = false;

                    m_shop_tab_buttons[i].panelManager.BringIn(m_shop_tab_buttons[i].panel);
                }
            }
            else
            {
                //Enable all the others
                m_shop_tab_buttons[i].controlIsEnabled = true;
            }
        }
    }

	private void ButtonDelegate( ref POINTER_INFO ptr)
    {
        int i = 0;
    	for(; i < m_shop_buttons.Length; ++i)
    	{
            // The loop leaves i at the index of the tapped button, and the tap check below uses
            // that same index.
            if ((UIButton)ptr.targetObj == m_shop_buttons[i].get_shop_button())
            {
                m_shop_buttons[i].SetActive(ptr.active);
                break;
            }
    	}

		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && (UIButton)ptr.targetObj == m_shop_buttons[i].get_shop_button())
		{
            set_currently_selected_item(m_shop_buttons[i]);
            if (m_shop_buttons[i].uses_storekit())
            {
                // Only one store transaction may run at a time. purchase_complete, purchase_failed
                // and purchase_cancelled_event set this back to null.
                if (m_current_transaction != null)
                {
                    return;
                }
                IAPOffer item_offer = m_shop_buttons[i].get_offer();

                // Offers still on cooldown ignore taps. The timer key "<offer name>_Cooldown" is
                // shared with the first-run setup in init and with purchase_complete.
                var timeLeft = CoreTech.TimerManager.get_time_remaining(item_offer.Name + "_Cooldown");

                if (timeLeft.TotalSeconds > 0)
                {
                    return;
                }

                GameUIManager ui_manager = GameUIManager.get_instance();
                if (ui_manager != null && ui_manager.check_and_display_no_internet_connection_message() == false)
                {
                    if (m_loading_sprite)
                    {
                        // The loading sprite shows the DISABLED state while a purchase is pending.
                        // purchase_failed puts it back to ACTIVE and purchase_complete stops the
                        // animation.
                        m_loading_sprite.PlayAnim((int)PackedSprite.UIButtonStates.DISABLED);
                    }
                    // These handlers are added on each purchase attempt and removed in both
                    // purchase_complete and purchase_failed, so one attempt leaves no subscription
                    // behind once either event fires.
                    item_offer.on_purchase_successful_event += purchase_complete;
                    item_offer.on_purchase_failed_event += purchase_failed;

                    Singleton<MetricsManager>.Instance.refresh_global_game_data();

                    show_connecting_to_itunes();
                    m_current_transaction = item_offer.purchase(null);
                }
            }
            else
            {
                try_to_purchase_item();
            }//end of if
		}//end of if
	}

    void show_connecting_to_itunes()
    {
        if (m_connecting_to_itunes_popup)
        {
            m_connecting_to_itunes_popup.SetActive(true);

            set_display_pop_up_screen(true);
        }
    }

    void hide_connecting_to_itunes()
    {
        if (m_connecting_to_itunes_popup)
        {
            m_connecting_to_itunes_popup.SetActive(false);

            set_display_pop_up_screen(false);
        }
    }

    private void ButtonHelpDelegate(ref POINTER_INFO ptr)
    {
        int shopHelpsCount = m_shop_help_buttons.Length;
        // Length stands for "not found". If more than one help button matched, the last one wins.
        // All non-matching helps are hidden even when none matched.
        int index = shopHelpsCount;
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            for (int i = 0; i < m_shop_help_buttons.Length; ++i)
            {
                if ((UIButton)ptr.targetObj != m_shop_help_buttons[i].get_shop_help_button())
                {
                    m_shop_help_buttons[i].hideHelp();
                }
                else
                {
                    index = i;
                }
            }
            // Only if we find a shop_help_button found do we show the shop help.
            if (index < shopHelpsCount)
            {
                m_shop_help_buttons[index].showHelp();
            }
        }
    }


    private void on_any_input(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG &&
            m_gui_camera)
        {
            // Subtracting the viewport point of the origin strips the offset from the conversion,
            // leaving only the drag delta as a fraction of the viewport width. Only a positive,
            // rightward x counts.
            float drag_speed = m_gui_camera.ScreenToViewportPoint(ptr.inputDelta).x - m_gui_camera.ScreenToViewportPoint(Vector3.zero).x;
            // The threshold is scaled by the frame time. At 60 fps it is 3.0 * 0.0167, about 0.05
            // of the viewport width per frame, which is 3 widths per second.
            if (drag_speed > ShopScreen.DRAG_SPEED_THRESHOLD_FOR_SWITCHING * Time.deltaTime &&
                m_game_ui_manager)
            {
                //We are dragging fast enough to the right to shift over to the previous UI Panel (the main one in this case)
                m_game_ui_manager.BringIn("MainPanel", UIPanelManager.MENU_DIRECTION.Auto);
            }
        }
    }

	public void register_shop_item_purchased_delegate( ShopItemPurchasedDelegate shop_item_purchased_delegate )
	{
		m_shop_item_purchased_delegates += shop_item_purchased_delegate;
	}
	
	public void unregister_shop_item_purchased_delegate( ShopItemPurchasedDelegate shop_item_purchased_delegate )
	{
		m_shop_item_purchased_delegates -= shop_item_purchased_delegate;
	}

    public void premium_currency_changed_delegate(int delta)
    {
        shop_open_set_up();
    }

	private void activate_shop_item_purchased_delegate( ShopItemBase shop_item )
	{
		if ( m_shop_item_purchased_delegates != null )
		{
			m_shop_item_purchased_delegates( shop_item );
		}
	}

    /// <summary>
    /// Called when this screen is loaded
    /// </summary>
    public void shop_open_set_up()
    {
        Player player = Player.get_instance();
        // This returns early before init has filled m_shop_buttons, so an early currency callback
        // has no effect.
        if (m_shop_buttons == null || player == null)
        {
            return;
        }

        for (int i = 0; i < m_shop_buttons.Length; ++i)
        {
            if (m_shop_buttons[i] && !m_shop_buttons[i].uses_storekit())
            {
                // Update all non-IAP shop buttons
                m_shop_buttons[i].shop_open_set_up(player.get_current_level());
            }
        }
    }

    /// <summary>
    /// Checks shop items to see if any need to pop up
    /// </summary>
    /// <param name="player_level">Current level of the player</param>
    /// <param name="unlock_id">Unlock id of the item that is requesting to pop up</param>
    public void check_shop_unlocked_pop_ups(int player_level, int unlock_id)
    {
        //Loop through all the shop items
        for (int i = 0; i < m_shop_buttons.Length; ++i)
        {
            if (m_shop_buttons[i] && !m_shop_buttons[i].uses_storekit())
            {
                m_shop_buttons[i].check_unlocked_pop_up(player_level, unlock_id);
            }
        }//end of shop item loop
    }//end of function check_shop_unlocked_pop_ups

    /// <summary>
    /// Gets the type of unlock that the shop item is
    /// </summary>
    /// <param name="unlock_id">Unlock id of the item to get</param>
    /// <returns>UNLOCK_NONE if nothing found, or the proper unlock type if found</returns>
    public UnlockedShopItem.UnlockTypes get_unlock_type(int unlock_id)
    {
        for (int i = 0; i < m_shop_buttons.Length; ++i)
        {
            if (m_shop_buttons[i] && !m_shop_buttons[i].uses_storekit())
            {
                // The first non-storekit item that reports a type decides the result.
                UnlockedShopItem.UnlockTypes unlock_type = m_shop_buttons[i].get_unlock_type(unlock_id);

                // We found a match, return it and end our search
                if (unlock_type != UnlockedShopItem.UnlockTypes.UNLOCK_NONE)
                {
                    return unlock_type;
                }
            }
        }//end of shop item loop

        //Nothing found, return the default
        return UnlockedShopItem.UnlockTypes.UNLOCK_NONE;
    }//end of function get_unlock_type

    /// <summary>
    /// Used for determining whether a panel belongs to the shop panels.
    /// </summary>
    /// <param name="panel">The panel to check.</param>
    /// <returns>True if the panel is a shop panel or false for not.</returns>
    public bool is_shop_panel(UIPanelBase panel)
    {
        // This uses the snapshot of panels taken in init, and returns false before init.
        if (m_child_ui_panels != null)
        {
            for (int i = 0; i < m_child_ui_panels.Length; ++i)
            {
                if (panel == m_child_ui_panels[i])
                {
                    return true;
                }
            }
        }
        return false;
    }

	// If we can afford an item, pull up the confirm purchase item screen
    private void try_to_purchase_item()
    {
        // While any pop-up is up, taps do not open another.
        if (!m_displaying_pop_ups)
        {
            ShopItemBase shop_item = get_currently_selected_item();
            // The order of the checks sets which message wins. The level lock comes first, then
            // the puzzle lock (items with a ShopItemPuzzleLock), then the generic trade lock, and
            // only then affordability. This needs a selected item, which ButtonDelegate sets
            // before calling.
            if (shop_item.is_item_level_locked())
            {
                //The item is locked, because the user doesn't have the proper level to get access to it.
                //So warn them of this
                if (m_item_locked_screen)
                {
                    m_item_locked_screen.display_item_locked(ShopScreen.LockType.Level_Locked, shop_item.get_level_item_unlocks());
                }
            }
            else if (shop_item.GetComponent<ShopItemPuzzleLock>() != null && shop_item.is_item_trade_locked())
            {
                if (m_puzzle_lock_screen)
                {
                    Puzzle puzzle_to_use = shop_item.GetComponent<ShopItemPuzzleLock>().get_puzzle();
                    m_puzzle_lock_screen.show_screen(puzzle_to_use);
                }
            }
            else if (shop_item.is_item_trade_locked())
            {
                //The item is locked because you do not own it yet.
                if (m_item_locked_screen)
                {
                    // The required level is 0 because this lock does not depend on level.
                    m_item_locked_screen.display_item_locked(ShopScreen.LockType.Prizeline_Locked, 0, "PRIZELINE");
                }
            }
            else if (can_afford_item(shop_item))
            {
                if (m_confirm_purchase_item_screen != null)
                {
                    set_up_icon(shop_item);
                    m_confirm_purchase_item_screen.display_confirm_purchase_item(shop_item.get_currency_cost(), shop_item.get_currency_type());
                }
            }
            else
            {
                //The item can be locked because of the amount the player has, so warn them of this
                if (m_cannot_afford_item_screen)
                {
                    m_cannot_afford_item_screen.display_cannot_afford_screen(shop_item.get_currency_type());
                }
            }
        }
    }//end of function try_to_purchase_item

    public void display_item_locked(LockType lock_type, int required_level, string required_name)
    {
        if (!m_displaying_pop_ups)
        {
            if (m_item_locked_screen)
            {
                m_item_locked_screen.display_item_locked(lock_type, required_level, required_name);
            }
        }
    }

    /// <summary>
    /// Any currency type other than bonus or premium is never affordable, so it leads to the
    /// cannot-afford screen. A cost equal to the balance is affordable.
    /// </summary>
    private bool can_afford_item(ShopItemBase shop_item)
    {
        bool can_afford = false;
        if (shop_item.get_currency_type() == ShopItemBase.CurrencyType.BONUS_CURRENCY)
        {
            Player player = Player.get_instance();
            if (player)
            {
                can_afford = (shop_item.get_currency_cost() <= player.get_current_bonus_currency());
            }
        }
        else if (shop_item.get_currency_type() == ShopItemBase.CurrencyType.PREMIUM_CURRENCY)
        {
            Player player = Player.get_instance();
            if (player)
            {
                can_afford = (shop_item.get_currency_cost() <= player.get_current_premium_currency());
            }
        }
        return can_afford;
    }

    public void set_display_pop_up_screen(bool pop_up_showing)
    {
        // This is a single flag, not a count, so hiding any one pop-up clears it.
        m_displaying_pop_ups = pop_up_showing;
    }

    /// <summary>
    /// The item has been purchased, update everything!
    /// </summary>
    public void confirm_purchase_item()
    {
        // Listeners run before the save, so any unlock bits they set through set_saved_unlock are
        // written. The refresh runs last so the buttons reflect the new state.
        activate_shop_item_purchased_delegate(m_currently_selected_item);

        if (m_purchase_successful_screen)
        {
            m_purchase_successful_screen.activate_purchase_successful();
        }

        //We have purchased a shopping item, so go ahead and save the state we are
        //in for the shop screen.
        save_instance_data(GameBase.get_scene_number_static());

        //Reset all the logic for the shop screen.
        shop_open_set_up();
    }

    public void set_saved_unlock(ShopItemBase selected_item, bool unlock_state)
    {
        // The item's unlocked identifier is the bit index inside the uint128 for its unlock type.
        m_saved_unlocks[(int)selected_item.get_unlock_type()].set_index(selected_item.get_unlocked_identifier(), unlock_state);
    }

    public void purchase_complete(IAPOffer offer)
    {
        hide_connecting_to_itunes();

        if (m_loading_sprite)
        {
            m_loading_sprite.StopAnim();
        }

        // A successful purchase restarts the offer's cooldown under the same "<name>_Cooldown" key
        // that ButtonDelegate checks.
        float cooldown = ABVariables.get_iap_cooldown(offer.Name);

        if (cooldown > 0f)
        {
            CoreTech.TimerManager.clear_timer(offer.Name + "_Cooldown");
            CoreTech.TimerManager.add_date_timer(offer.Name + "_Cooldown", DateTime.UtcNow.AddSeconds(cooldown), true);
        }

        offer.on_purchase_successful_event -= purchase_complete;
        offer.on_purchase_failed_event -= purchase_failed;

        m_current_transaction = null;

        if (m_iap_removes_ads_text_object != null)
        {
            m_iap_removes_ads_text_object.SetActive(false);
        }
        // Any completed store purchase turns ads off for good, whichever offer it was.
        m_game_ui_manager.set_ads_permanently_disabled();
    }

    public void purchase_failed(IAPOffer offer, string error)
    {
        hide_connecting_to_itunes();

        if (m_loading_sprite)
        {
            m_loading_sprite.PlayAnim((int)PackedSprite.UIButtonStates.ACTIVE);
        }

        if (m_purchase_cancelled_popup)
        {
            if (m_purchase_cancelled_popup_sound)
            {
                m_purchase_cancelled_popup_sound.Play();
            }

            m_purchase_cancelled_popup.SetActive(true);

            set_display_pop_up_screen(true);
        }

        offer.on_purchase_successful_event -= purchase_complete;
        offer.on_purchase_failed_event -= purchase_failed;

        m_current_transaction = null;
    }

    private void set_up_icon(ShopItemBase shop_item)
    {
        // Hook up the icon
        if (m_confirm_purchase_item_screen)
        {
            GameObject main_icon = shop_item.get_main_icon();
            if (main_icon)
            {
                if (m_currently_selected_icon)
                {
                    GameObject.Destroy(m_currently_selected_icon);
                }
                // Any earlier clone is destroyed first, so only one selected icon exists at a
                // time.
                m_currently_selected_icon = GameObject.Instantiate(main_icon) as GameObject;
                if (m_currently_selected_icon)
                {
                    // Setting transform.parent keeps the world scale by changing localScale, so
                    // the prefab's own local scale is put back after reparenting.
                    Vector3 original_icon_scale = m_currently_selected_icon.transform.localScale;
                    m_currently_selected_icon.transform.parent = m_confirm_purchase_item_screen.get_icon_location().transform;
                    m_currently_selected_icon.transform.localPosition = Vector3.zero;
                    m_currently_selected_icon.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    m_currently_selected_icon.transform.localScale = original_icon_scale;
                }
            }
        }//end of if
    }

    public ShopItemBase get_currently_selected_item()
    {
        return m_currently_selected_item;
    }

    /// <summary>
    /// Paplinko_Buck_Locked and Power_Locked have no icon and return null.
    /// </summary>
    public GameObject get_locked_icon_prefab(LockType lock_type)
    {
        if (lock_type == LockType.Level_Locked)
        {
            return m_level_lock_icon_prefab;
        }
        
        if (lock_type == LockType.Prizeline_Locked)
        {
            return m_prize_lock_icon_prefab;
        }

        if (lock_type == LockType.Puzzle_Locked)
        {
            return m_puzzle_lock_icon_prefab;
        }

        return null;
    }

    /// <summary>
    /// This closes at most one pop-up per call, the first one found in the order below. It returns
    /// true whenever the pop-up flag was set, even if nothing matched.
    /// </summary>
    public bool close_open_pop_ups()
    {
        bool pop_up_handled = false;

        // If false, there are no pop-ups displaying so we don't do anything!
        if (m_displaying_pop_ups)
        {
            // Ordering is extremely important here! There are some weird interactions with respect to the layering of these
            // pop-ups that can cause this!
            if (m_cannot_afford_item_screen && m_cannot_afford_item_screen.gameObject.activeInHierarchy)
            {
                m_cannot_afford_item_screen.dismiss_screen();
            }
            else if (m_item_locked_screen && m_item_locked_screen.gameObject.activeInHierarchy)
            {
                m_item_locked_screen.dismiss_screen();
            }
            else if (m_confirm_purchase_item_screen && m_confirm_purchase_item_screen.gameObject.activeInHierarchy)
            {
                m_confirm_purchase_item_screen.cancel_purchase_item();
            }
            else if (m_purchase_successful_screen && m_purchase_successful_screen.gameObject.activeInHierarchy)
            {
                m_purchase_successful_screen.deactivate_screen();
            }
            else if (m_puzzle_lock_screen && m_puzzle_lock_screen.gameObject.activeInHierarchy)
            {
                m_puzzle_lock_screen.dismiss_screen();
            }
            else if (m_purchase_cancelled_popup && m_purchase_cancelled_popup.activeInHierarchy)
            {
                close_purchase_cancelled_popup();
            }
            else if (m_connecting_to_itunes_popup && m_connecting_to_itunes_popup.activeInHierarchy)
            {
                m_connecting_to_itunes_popup.SetActive(false);
            }

            pop_up_handled = true;
        }

        return pop_up_handled;
    }

    public void set_currently_selected_item(ShopItemBase item)
    {
        m_currently_selected_item = item;
    }

    public GameObject get_currently_selected_icon()
    {
        return m_currently_selected_icon;
    }
    public void move_currently_selected_icon(GameObject parent)
    {
        if (m_currently_selected_icon && parent)
        {
            m_currently_selected_icon.transform.parent = parent.transform;
        }
    }
    public void destroy_currently_selected_icon()
    {
        if (m_currently_selected_icon)
        {
            UnityEngine.Object.Destroy(m_currently_selected_icon);
            m_currently_selected_icon = null;
        }
    }
    public void save_instance_data(int scene)
    {
        //Save all the bit fields we have, for each category of available choice
        for (UnlockedShopItem.UnlockTypes unlock_type = UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND; unlock_type < UnlockedShopItem.UnlockTypes.UNLOCK_SIZE; ++unlock_type)
        {
            // Each uint128 is stored as 4 uint words, 32 bits each, 128 bits in all. The key is
            // "Store<scene>::<enum member name>::<word>", so renaming an UnlockTypes member leaves
            // its old data unread.
            for (int i = 0; i < 4; ++i)
            {
                // In the default unchecked context the uint-to-int cast keeps the bits, so
                // 0xFFFFFFFF is saved as -1 and read back as 0xFFFFFFFF by load_instance_data.
                SaveSystem.SetInt(("Store" + scene + "::" + unlock_type + "::" + i), (int)m_saved_unlocks[(int)unlock_type].value_array[i]);
            }//end of for each bit entry of each item type
        }//end of data of shop
    }//end of save instance data

    public void load_instance_data(int scene, bool ads_disabled)
    {
        //Clear out any previously loaded bit fields
        for (int i = 0; i < (int)UnlockedShopItem.UnlockTypes.UNLOCK_SIZE; ++i)
        {
            // Every field is reset first, so types the load loop skips start at zero rather than
            // keeping old bits.
            m_saved_unlocks[i] = new uint128();
        }

        //Load all the bit fields we have, for each category of available choice
        for (UnlockedShopItem.UnlockTypes unlock_type = UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND; unlock_type < UnlockedShopItem.UnlockTypes.UNLOCK_SIZE; ++unlock_type)
        {
            for (int i = 0; i < 4; ++i)
            {
                // Keys that are missing read as 0, meaning nothing unlocked.
                m_saved_unlocks[(int)unlock_type].value_array[i] = (uint)SaveSystem.GetInt(("Store" + scene + "::" + unlock_type + "::" + i), 0);
            }//end of for each bit entry of each item type
        }//end of load types of shop
    }//end of load_instance_data

    /// <summary>
    /// Switches to the IAP panel, called from the out of balls dialog
    /// </summary>
    public void switch_to_iap_panel()
    {
        Singleton<MetricsManager>.Instance.track_event(new MetricEventData("ButtonPressed", "UI", new Dictionary<string, string>() { { "ButtonName", "OutOfBallsSwitchToShop" }, { "Location", "Popup" } }), MetricsLevel.High);

        close_open_pop_ups();
        bring_in_sub_panel("IAP_Panel");
    }

    /// <summary>
    /// Called when the second machine is unlocked (due to coin promo, or just winning it normally)
    /// </summary>
    public void second_machine_unlocked()
    {
        if (m_unlock_second_machine_item)
        {
            m_unlock_second_machine_item.gameObject.SetActive(true);
            // The item is shown, but its button is disabled so it cannot be tapped.
            m_unlock_second_machine_item.get_shop_button().controlIsEnabled = false;
        }
    }

    // Switches to the IAP panel. Called from the start page.
    public void buy_consumables_button()
    {
        for( int i = 0; i < m_shop_tab_buttons.Length; ++i )
        {
            // This matches on the exact panel title "In App Store". It only updates the title and
            // the tab enabled states and does not bring the panel in.
            if (m_shop_panel_names[i] == "In App Store")
            {
                m_shop_title_text_mesh.text = m_shop_panel_names[i];
                m_shop_tab_buttons[i].controlIsEnabled = false;
            }
            else
            {
                //Enable all the others
                m_shop_tab_buttons[i].controlIsEnabled = true;
            }
        }
    }
    /// <summary>
    /// Shows the purchase cancelled pop-up when the purchase screen fails
    /// </summary>
    /// <param name="error"></param>
    public void purchase_cancelled_event(string error)
    {
        hide_connecting_to_itunes();

        if (m_purchase_cancelled_popup)
        {
            if (m_purchase_cancelled_popup_sound)
            {
                m_purchase_cancelled_popup_sound.Play();
            }
            m_purchase_cancelled_popup.SetActive(true);

            set_display_pop_up_screen(true);
        }

        m_current_transaction = null;
    }

    public void close_purchase_cancelled_popup()
    {
        if (m_purchase_cancelled_popup)
        {
            m_purchase_cancelled_popup.SetActive(false);

            set_display_pop_up_screen(false);
        }
    }

    public void attach_popups()
    {
        PopUpContainer popup_container = PopUpContainer.get_instance();

        if (popup_container != null)
        {
            // These replace the serialized pop-up references. init only calls init(this) on the
            // pop-ups referenced when it runs.
            m_confirm_purchase_item_screen = popup_container.ShopConfirmPurchase;
            m_cannot_afford_item_screen = popup_container.ShopCannotAfford;
            m_item_locked_screen = popup_container.ShopItemLocked;
            m_puzzle_lock_screen = popup_container.PrizelineTradeInLocked;
            m_purchase_cancelled_popup = popup_container.PurchaseCancelled;
            m_connecting_to_itunes_popup = popup_container.ConnectingToiTunes;
        }
    }
}
