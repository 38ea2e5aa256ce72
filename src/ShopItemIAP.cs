using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shop item IAP.  The class makes shop items that give only IAP awards, and querys the IAP manager for offer details
/// </summary>

public class ShopItemIAP : ShopItemBase
{
    private IAPOffer m_offer;

    [SerializeField]
    private string m_offer_name = string.Empty;

    public ShopItemIAP()
    { }
	
    /// <summary>
    /// The offer is looked up once on Awake; if no offer has that name, the getters below fail when
    /// they read m_offer.
    /// </summary>
    private void Awake()
    {
        // grab current offer
        m_offer = IAPManager.Instance.get_offer_by_name(m_offer_name);
    }

    public override bool uses_storekit()
    {
        return true;
    }

    // return product id data
    public override string get_product_id()
    {
        return m_offer.OfferID;
    }

    // get consumable info
    public override Dictionary<string, int> get_consumable_info()
    {
        return m_offer.consumable_info;
    }

    public override IAPOffer get_offer()
    {
        return m_offer;
    }


}
