/*
 * Grants consumables for shop buttons. init registers redeem_consumables with each assigned item,
 * and a redeem adds the paired m_value to the player for every pair whose item matches the one
 * passed in.
 */
using UnityEngine;

public class ShopButtonHookups : MonoBehaviour 
{
    [System.Serializable]
    protected class ValueButtonPair
    {
        public int m_value = 0;
        public ShopItemWithDelegate m_shop_item = null;
    }
    /// <summary>
    /// Pairs with no shop item are skipped at registration.
    /// </summary>
    [SerializeField] ValueButtonPair[] m_buy_consumable_buttons = new ValueButtonPair[4];

    public void init()
    {
        foreach(ValueButtonPair value_button_pair in m_buy_consumable_buttons)
        {
            if (value_button_pair.m_shop_item)
            {
                value_button_pair.m_shop_item.register_delegate(redeem_consumables);
            }
        }
    }

    public void redeem_consumables(ShopItemBase shop_item)
    {
        foreach (ValueButtonPair value_button_pair in m_buy_consumable_buttons)
        {
            if (value_button_pair.m_shop_item == shop_item)
            {
                Player player = Player.get_instance();
                if (player)
                {
                    player.increment_current_consumable(value_button_pair.m_value, false, true);
                }
            }
        }
    }
}
