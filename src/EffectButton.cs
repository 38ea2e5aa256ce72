/*
 * Runs one purchasable power button. It shows the bonus's cost and icon, and greys itself out when
 * the bonus can't activate or the player can't afford it. A tap on an enabled button activates the
 * bonus and can start a cooldown countdown; a tap on a greyed-out button opens the shop's locked
 * message instead. init must come first, because update_button_state, the input delegate and
 * OnEnable all read the bonus, manager and player it stores.
 */
using System.Collections;
using UnityEngine;

public class EffectButton : MonoBehaviour
{
    [SerializeField]
    UIButton m_button = null;
    [SerializeField]
    TextMesh m_cost_text = null;
    [SerializeField]
    TextMesh m_cooldown_text = null;
    [SerializeField]
    PackedSprite m_cooldown_circle = null;
    [SerializeField]
    PackedSprite m_icon = null;
    [SerializeField]
    PackedSprite m_background = null;
    [SerializeField]
    PackedSprite m_deactivated_button = null;

    BonusItem m_bonus_item = null;
    BonusManagerPaplinko m_bonus_manager = null;
    Player m_player = null;

    [SerializeField]
    private AudioSource m_not_active_sound;
    [SerializeField]
    private AudioSource m_active_sound;

    /// <summary>
    /// Set only by update_button_state. The input delegate reads it to choose between activating
    /// the bonus and showing the locked message.
    /// </summary>
    bool m_control_is_enabled = true;

    public void init(BonusItem bonus_item, BonusManagerPaplinko bonus_manager, Player player)
    {
        m_bonus_manager = bonus_manager;
        m_player = player;
        // The bonus is stored before SetActive(true) below, so if the object was inactive, the
        // OnEnable that call triggers already sees the item.
        m_bonus_item = bonus_item;

        m_button.AddInputDelegate(button_delegate);
        m_cooldown_text.text = string.Empty;
        m_cooldown_circle.Hide(true);

        gameObject.SetActive(true);

        SoundManagerPaplinko audio_manager = SoundManagerPaplinko.get_instance();
        if (audio_manager != null)
        {
            // Swaps the click sound for the sound manager's shared source with the same clip, if
            // there is one, so the manager's sound toggle mutes it.
            m_button.soundOnClick = audio_manager.get_audio_source_from_prefab(m_button.soundOnClick);
        }

        m_cost_text.text = m_bonus_item.get_premium_bonus_cost().ToString();


        // Set Icon
        PackedSprite trade_in_icon = (PackedSprite)Instantiate(bonus_item.get_trade_in_icon_prefab(0));
        if (trade_in_icon != null)
        {
            trade_in_icon.transform.parent = transform;
            trade_in_icon.transform.localPosition = m_icon.transform.localPosition;
            trade_in_icon.transform.localScale = m_icon.transform.localScale;
            UnityHelper.set_renderer_recursively(trade_in_icon.transform, true);
        }
        if(m_icon != null)
        {
            m_icon.transform.parent = null;
            Destroy(m_icon.gameObject);
        }
        m_icon = trade_in_icon;

        update_button_state();
    }

    public void update_button_state()
    {
        // Disabled when the bonus reports it can't activate or the player's premium currency is
        // below its cost, e.g. 40 against a cost of 50. A disabled button shows the static
        // background and the deactivated overlay.
        if (m_bonus_item.can_activate_bonus() == false || m_player.get_current_premium_currency() < m_bonus_item.get_premium_bonus_cost())
        {
            m_background.RevertToStatic();

            if (m_deactivated_button)
            {
                m_deactivated_button.GetComponent<Renderer>().enabled = true;
            }

            m_control_is_enabled = false;
        }
        else
        {
            m_background.DoAnim(0);
            if (m_deactivated_button)
            {
                m_deactivated_button.GetComponent<Renderer>().enabled = false;
            }

            m_control_is_enabled = true;
        }
    }


    private void button_delegate(ref POINTER_INFO ptr)
    {
        if (m_control_is_enabled)
        {
            // Enabled: press and release switch the background between animations 1 and 0, and
            // only a tap spends currency.
            if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
            {
                m_background.DoAnim(1);
            }
            if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
            {
                m_background.DoAnim(0);
            }
            if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
            {
                m_background.DoAnim(0);
                m_bonus_manager.activate_bonus(m_bonus_item);

                // Logs the premium cost as spent currency, tagged with the bonus name, or with an
                // empty name when the bonus has none.
                MetricsManager.Instance.track_event(new MetricEventData("Spent", "Resources", "PaplinkoBucks", new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "Source","Power" },
                        { "Name", m_bonus_item.get_name() ?? string.Empty}
                    }, m_bonus_item.get_premium_bonus_cost()), MetricsLevel.Normal);

                if (m_active_sound)
                {
                    m_active_sound.PlayOneShot(m_active_sound.clip);
                }

                // Refreshed right after activation, so the button reflects the new balance and the
                // bonus's own state before any cooldown starts.
                update_button_state();
                BonusItemWithCooldown cooldown_bonus = m_bonus_item as BonusItemWithCooldown;

                // The countdown starts only for a bonus with a cooldown timer that is still
                // running.
                if (cooldown_bonus != null && cooldown_bonus.get_timer() > 0.0f)
                {
                    m_cooldown_circle.Hide(false);
                    StartCoroutine(cooldown_coroutine());
                }
            }
        }
        else
        {
            if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
            {
                GameUIManager ui_manager = GameUIManager.get_instance();
                if (ui_manager)
                {
                    ShopScreen shop_screen = ui_manager.get_shop_screen();
                    if (shop_screen)
                    {
                        if (m_not_active_sound)
                        {
                            m_not_active_sound.PlayOneShot(m_not_active_sound.clip);
                        }

                        // A disabled button with enough currency means can_activate_bonus failed,
                        // so the power-locked message is shown; otherwise the currency-locked one
                        // is.
                        if (m_player.get_current_premium_currency() >= m_bonus_item.get_premium_bonus_cost())
                        {
                            shop_screen.display_item_locked(ShopScreen.LockType.Power_Locked, 0, string.Empty);
                        }
                        else
                        {
                            shop_screen.display_item_locked(ShopScreen.LockType.Paplinko_Buck_Locked, 0, string.Empty);
                        }
                    }
                }
            }
        }
    }

    public IEnumerator cooldown_coroutine()
    {
        BonusItemWithCooldown bonus_cooldown = m_bonus_item as BonusItemWithCooldown;

        // Polls the bonus's timer once per frame instead of keeping its own count, and writes it
        // with two digits, e.g. 7.6 shows as 08. When the timer reaches zero, the circle and text
        // are cleared and the button state is refreshed, which may re-enable the button.
        float timer = bonus_cooldown.get_timer();

        while(timer > 0.0f)
        {
            timer = bonus_cooldown.get_timer();
            m_cooldown_text.text = timer.ToString("00");
            yield return new WaitForEndOfFrame();
        }

        m_cooldown_circle.Hide(true);
        m_cooldown_text.text = string.Empty;
        update_button_state();
    }

    /// <summary>
    /// Coroutines stop when the object is deactivated, so this restarts the countdown whenever the
    /// button becomes active again while its bonus is still cooling down.
    /// </summary>
    public void OnEnable()
    {
        BonusItemWithCooldown bonus_cooldown = m_bonus_item as BonusItemWithCooldown;

        if(bonus_cooldown != null)
        {
            if(bonus_cooldown.get_timer() > 0.0f)
            {
                m_cooldown_circle.Hide(false);
                StartCoroutine(cooldown_coroutine());
            }
            else
            {
                m_cooldown_circle.Hide(true);
                m_cooldown_text.text = string.Empty;
            }
        }
    }
    
}
