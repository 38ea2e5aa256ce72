using UnityEngine;

/// <summary>
/// The purpose of this class is to create a shop item that has a method delegate.  Actually that's it.
/// </summary>

public class ShopItemWithDelegate : ShopItemGeneric
{
    /// <summary>
    /// The callback receives the shop item that invoked it.
    /// </summary>
    public delegate void ShopItemDelegate(ShopItemBase shop_item);
    private ShopItemDelegate m_shop_item_delegate = null;

    /// <summary>
    /// Replaces any earlier delegate instead of adding to it; with none registered invoke_method
    /// does nothing.
    /// </summary>
    public void register_delegate(ShopItemDelegate shop_item_delegate)
    {
        m_shop_item_delegate = shop_item_delegate;
    }

    public override void invoke_method()
    {
        if (m_shop_item_delegate != null)
        {
            m_shop_item_delegate(this);
        }
    }
}
