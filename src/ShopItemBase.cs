/*
 * Abstract base for shop buttons. init caches the required UIButton and can make it shrink while
 * pressed. The class also holds the panel, scroll list, page and lock state that the shop sets.
 * Most virtual getters return neutral defaults for subclasses to override, and SetActive swaps
 * icon animations.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIButton))]
public abstract class ShopItemBase : MonoBehaviour
{
    public enum CurrencyType
    {
        BONUS_CURRENCY = 0,
        PREMIUM_CURRENCY
    }

    [SerializeField] protected string m_product_name = "default item name";

    [SerializeField] protected bool m_auto_set_depth_values = false;

    [SerializeField] protected bool m_should_shrink_on_tap = false;
    [SerializeField] protected GameObject m_icon_prefab = null;

    [SerializeField] protected PackedSprite[] m_icons = null;

	protected TextMesh m_level_locked_text_mesh = null;
	
    private UIButton m_shop_button;
    private const float BUTTON_SHRINK_FACTOR = 0.9f;
    protected Vector3 m_cached_local_scale = new Vector3();

	protected bool m_unlocked_state = false;
	/// <summary>
	/// Read through is_item_level_locked and is_item_trade_locked; subclasses set these flags.
	/// </summary>
	protected bool m_level_locked = false;
	protected bool m_trade_in_level_locked = false;
	protected ShopScreenPanel m_parent_panel = null;
    protected UIScrollList m_parent_scroll_list = null;
    protected int m_page_number = 0;

    public virtual void init(bool unlocked, LevelManager level_manager, ShopScreen shop_screen)
    {
        // get_shop_button returns null until init has run.
        m_shop_button = gameObject.GetComponent<UIButton>();

        if (m_should_shrink_on_tap)
        {
            m_shop_button.AddInputDelegate(shrink_button_on_tap);
            // The scale cached here is what a release restores, so later scale changes are
            // overwritten on the next tap.
            m_cached_local_scale = transform.localScale;
        }
    }

    public virtual void set_unlock_state(bool unlocked)
    {
    }

	public bool is_item_level_locked()
	{
		return m_level_locked;
	}
	
	public bool is_item_trade_locked()
	{
		return m_trade_in_level_locked;
	}

    public virtual void shop_open_set_up(int player_level)
    {
    }

    public virtual void check_unlocked_pop_up(int player_level, int unlock_id)
    {
    }

    public virtual UnlockedShopItem.UnlockTypes get_unlock_type(int unlock_id)
    {
        return UnlockedShopItem.UnlockTypes.UNLOCK_NONE;
    }
    
    public virtual int get_level_item_unlocks()
    {
        return 0;
    }

    public UIButton get_shop_button()
    {
        return m_shop_button;
    }

    public virtual string get_product_id()
    {
        return string.Empty;
    }

    public bool get_unlock_state()
    {
        return m_unlocked_state;
    }

    /// <summary>
    /// Items that don't override this report null rather than an empty dictionary.
    /// </summary>
    public virtual Dictionary<string, int> get_consumable_info()
    {
        return null;
    }

    public virtual bool uses_storekit()
    {
        return false;
    }

    public virtual int get_currency_cost()
    {
        return 0;
    }

    public virtual CurrencyType get_currency_type()
    {
        return CurrencyType.BONUS_CURRENCY;
    }

    public string get_product_name()
    {
        return m_product_name;
    }

    /// <summary>
    /// -1 here and in get_unlocked_identifier means no index.
    /// </summary>
    public virtual int get_unlocked_index()
    {
        return -1;
    }

    public virtual int get_unlocked_identifier()
    {
        return -1;
    }

    public virtual bool does_unlock_once()
    {
        return false;
    }

    public virtual UnlockedShopItem.UnlockTypes get_unlock_type()
    {
        return UnlockedShopItem.UnlockTypes.UNLOCK_NONE;
    }

    public virtual string[] get_description()
    {//used in popup window
        return null;
    }

    public virtual string get_description_consolidated()
    {
        return null;
    }

    public virtual void invoke_method()
    {
        return;
    }

    public virtual IAPOffer get_offer()
    {
        return null;
    }

    public virtual void turn_on()
    {
    }

    /// <summary>
    /// Does not activate the GameObject. It plays animation 1 when active and 0 when not, and only
    /// on icons with at least two animations.
    /// </summary>
    public void SetActive(bool active)
    {
        if (m_icons != null)
        {
            for (int i = 0; i < m_icons.Length; i++)
            {
                if (m_icons[i] && m_icons[i].animations.Length >= 2)
                {
                    if (active)
                    {
                        m_icons[i].PlayAnim(1);
                    }
                    else
                    {
                        m_icons[i].PlayAnim(0);
                    }
                }
            }
        }
    }

    public GameObject get_main_icon()
    {
        return m_icon_prefab;
    }

    /// <summary>
    /// A press scales to 0.9 of the cached scale, e.g. 1 becomes 0.9. A release, tap or release-off
    /// restores the cached scale.
    /// </summary>
    private void shrink_button_on_tap(ref POINTER_INFO p_info)
    {
        switch (p_info.evt)
        {
            case POINTER_INFO.INPUT_EVENT.PRESS:
                transform.localScale = BUTTON_SHRINK_FACTOR * m_cached_local_scale;
                break;
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
                transform.localScale = m_cached_local_scale;
                break;
            default:
                break;
        }
    }

    public void set_parent_panel(ShopScreenPanel parent_panel)
    {
        m_parent_panel = parent_panel;
    }

    public void set_parent_scroll_list(UIScrollList parent_scroll_list)
    {
        m_parent_scroll_list = parent_scroll_list;
    }

    public void set_page_number(int page_number)
    {
        m_page_number = page_number;
    }
}
