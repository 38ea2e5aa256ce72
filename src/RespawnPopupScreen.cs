/*
 * Runs the popup shown when the player runs out of consumables. init wires the player, spawner,
 * purchase and shop-button callbacks, then hides the object. When the player's last consumable is
 * used, it listens to the spawner until that consumable is collected, then shows the popup, pauses
 * the game and plays a delayed sound. The externally driven update closes the popup once the game
 * reports spawnable consumables again, and otherwise shows the countdown. The shop button hides
 * the popup without an interstitial and registers for the main panel's return so the popup can
 * reopen.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(TextMesh))]
public class RespawnPopupScreen : MonoBehaviour
{
    [SerializeField] private UIPanelManager m_main_panel_manager = null;
    [SerializeField] private string m_shop_panel_name = "ShopPanel";
    [SerializeField] private string m_consumables_sub_panel_name = "Ball_Panel";
    [SerializeField] private string m_IAP_sub_panel_name = "IAP_Panel";
    [SerializeField] private ShopScreen m_shop_screen = null;
    [SerializeField] private ShopItemBase m_cheapest_buy_grabs_button = null;
    [SerializeField] private bool m_buy_button_always_goes_to_iap = true;
    [SerializeField] private UIButton m_free_consumables_button = null;
    [SerializeField] private UIButton m_go_to_shop_button = null;
    [SerializeField] private UIButton m_like_us_button = null;
    [SerializeField] private TextMesh m_respawn_timer = null;
    [SerializeField] private float m_sound_delay_amount = 1.0f;
    [SerializeField] private PackedSprite m_star_sprite = null;

    private SpawnerPaplinko m_spawner = null;
    private GamePaplinko m_game = null;
    private Player m_player = null;

    /// <summary>
    /// True while last_consumable_collected is registered with the spawner. It blocks a second
    /// registration and tells dismiss_respawn_popup whether it must unregister.
    /// </summary>
    private bool m_already_registered_delegate = false;

    private const int CONSUMABLE_TOLERANCE = 5;

    public void init(SpawnerPaplinko spawner, GamePaplinko game, Player player)
    {
        m_spawner = spawner;
        m_game = game;

        // The shop delegate is added only when both the shop button and the cheapest-item
        // reference are set, because the delegate may read that item's currency cost.
        if (m_go_to_shop_button && m_cheapest_buy_grabs_button)
        {
            m_go_to_shop_button.AddInputDelegate(shop_button_delegate);
        }

        if (player != null)
        {
            m_player = player;
            m_player.on_last_consumable_used_event += last_consumable_used;
        }

        // Once the saved like flag is set, the like button is hidden and every renderer under it
        // is turned off.
        if (SaveSystem.GetBool("has_liked_us_facebook", false))
        {
            m_like_us_button.Hide(true);
            UnityHelper.set_renderer_recursively(m_like_us_button.transform, false);
        }

        IAPManager.Instance.on_purchase_successful_event += purchase_successful_event;

        // Starts hidden; show_respawn_popup is what reactivates it.
        gameObject.SetActive(false);
    }

    private void last_consumable_used()
    {
        if (m_spawner && !m_already_registered_delegate)
        {
            m_already_registered_delegate = true;
            m_spawner.register_delegate_consumable_collected(last_consumable_collected);
        }
    }

    private void last_consumable_collected()
    {
        // Shows the popup only when the spawner has at most one consumable left and the player
        // holds none. Otherwise it stays registered and checks again on the next collection.
        if (m_game && m_spawner && m_player &&
            m_spawner.get_current_consumables() <= 1 &&
            m_player.get_current_consumable_count() < 1)
        {
            // Unregisters before showing, so one empty-out produces one popup;
            // last_consumable_used must fire again to rearm it.
            m_spawner.unregister_delegate_consumable_collected(last_consumable_collected);
            m_already_registered_delegate = false;
            show_respawn_popup();
            StartCoroutine(wait_to_play_sound());
            m_star_sprite.PlayAnim(0);
        }
    }

    private IEnumerator wait_to_play_sound()
    {
        // The sound plays only if the popup is still active after the wait, so a popup closed
        // within m_sound_delay_amount seconds stays silent.
        yield return new WaitForSeconds(m_sound_delay_amount);

        //Make sure the respawn popup is still open.
        if (gameObject.activeInHierarchy)
        {
            SoundManagerPaplinko.play_sound_static(SoundItemPaplinko.SoundEnum.SOUND_NO_CONSUMABLES_POPUP);    
        }
    }

    // Hooked up in Inspector.
    public void dismiss_respawn_popup_button()
    {
        dismiss_respawn_popup();
    }

    /// <summary>
    /// The shop button passes false so that leaving for the shop never triggers an interstitial.
    /// </summary>
    public void dismiss_respawn_popup(bool should_check_for_interstial = true)
    {
        gameObject.SetActive(false);

        GameBase base_instance = GameBase.get_instance();
        if (base_instance)
        {
            base_instance.unpause_game();
        }
        if (m_game)
        {
            m_game.unpause_game();
        }

        GameUIManager ui_instance = GameUIManager.get_instance();
        if (ui_instance)
        {
            ui_instance.set_consider_main_panel_active(true);
            ui_instance.set_pop_up_open(false);
        }

        if (m_already_registered_delegate)
        {
            m_spawner.unregister_delegate_consumable_collected(last_consumable_collected);
            m_already_registered_delegate = false;
        }

        // If there is internet, we want to allow a user to play a bit at a time
        // and hit us up with ads whenver they try to spawn again.
        if (should_check_for_interstial)
        {
            // Needs m_game to be set. The ad shows only when the network is reachable and at least
            // one run has been played.
            if (Application.internetReachability != NetworkReachability.NotReachable && m_game.get_number_of_runs() > 0)
            {
                AdSystemForPaplinko.show_out_of_resource_interstitial();
            }
        }
    }

    public void shop_button_delegate(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            Player player = Player.get_instance();

            m_main_panel_manager.BringIn(m_shop_panel_name);
            // Opens the IAP sub panel when the flag forces it or when bonus currency is below the
            // cheapest item's cost, e.g. 30 against a cost of 50; otherwise it opens the
            // consumables panel.
            if (m_buy_button_always_goes_to_iap ||
               (player && player.get_current_bonus_currency() < m_cheapest_buy_grabs_button.get_currency_cost()))
            {
                m_shop_screen.bring_in_sub_panel(m_IAP_sub_panel_name);
            }
            else
            {
                m_shop_screen.bring_in_sub_panel(m_consumables_sub_panel_name);
            }

            GameUIManager ui_instance = GameUIManager.get_instance();
            if (ui_instance != null)
            {
                // On the main panel's return, show_respawn_popup_event unregisters itself and
                // reopens this popup.
                ui_instance.register_panel_change_delegate(show_respawn_popup_event, GameUIManager.PanelChange.PANEL_MAIN);
            }
            else
            {
                Debug.Log("GameUIManager instance null in show_button_delegate");
            }

            dismiss_respawn_popup(false);
        }
    }

    public void show_respawn_popup_event()
    {
        unregister_show_popup();
        show_respawn_popup();
    }

    /// <summary>
    /// A successful purchase cancels the pending reopen, so returning to the main panel after
    /// buying shows no popup.
    /// </summary>
    public void purchase_successful_event(IAPOffer offer)
    {
        unregister_show_popup();
    }

    public void unregister_show_popup()
    {
        GameUIManager ui_instance = GameUIManager.get_instance();
        if (ui_instance != null)
        {
            ui_instance.unregister_panel_change_delegate(show_respawn_popup_event, GameUIManager.PanelChange.PANEL_MAIN);
        }
    }

    public void show_respawn_popup()
    {
        GameUIManagerPaplinko ui_instance = GameUIManagerPaplinko.get_instance_paplinko();
        if (ui_instance)
        {
            // Closes other popups and marks the main panel inactive, the reverse of what
            // dismiss_respawn_popup restores.
            ui_instance.close_pop_ups(false);
            ui_instance.set_consider_main_panel_active(false);
            ui_instance.set_pop_up_open(true);
        }

        gameObject.SetActive(true);

        GameBase base_instance = GameBase.get_instance();
        if (base_instance)
        {
            // Only GameBase is paused here, while dismissal unpauses both GameBase and m_game.
            base_instance.pause_game();
        }
    }

    //hooked up in inspector
    public void like_us_button()
    {
        GameUIManager ui_instance = GameUIManager.get_instance();
        if ( (ui_instance != null) && (!ui_instance.check_and_display_no_internet_connection_message()) )
        {
            Player player_instance = Player.get_instance();
            if (player_instance != null)
            {
                // Grants 20 consumables only when the connection check passes. The saved flag then
                // hides the button, so the grant is not repeated.
                player_instance.increment_current_consumable(20, false, true);
            }

            SaveSystem.SetBool("has_liked_us_facebook", true);
            m_like_us_button.Hide(true);
            UnityHelper.set_renderer_recursively(m_like_us_button.transform, false);

            Application.OpenURL("http://www.facebook.com/pages/Example-Studio/100000000000000");
        }
    }

    /// <summary>
    /// Lowercase update is not a Unity message, so it runs only when some other code calls it.
    /// </summary>
    public void update()
    {
        if (gameObject.activeInHierarchy && m_game)
        {
            if (m_game.get_spawnable_consumables() > 0)
            {
                SoundManagerPaplinko.play_sound_static(SoundItemPaplinko.SoundEnum.SOUND_CONSUMABLE_REGENERATED);
                dismiss_respawn_popup();
            }
            else
            {//Set respawn timer
                // Formats the timer as "0:" plus two digits, e.g. 7 shows "0:07".
                m_respawn_timer.text = "0:" + Mathf.RoundToInt(m_game.get_consumable_timer_int()).ToString("00");
            }
        }
    }
}
