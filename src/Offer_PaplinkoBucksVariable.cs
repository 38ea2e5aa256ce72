/*
 * Grants premium currency whose amount ABVariables returns for the key stored by initialize. A
 * purchase credits the player and logs an earned-resources metric.
 */
using UnityEngine;
using System.Collections.Generic;

[IAPOfferActionName("BucksVariable")]
public class Offer_PaplinkoBucksVariable : IAPOfferActionConsumable
{
	[SerializeField] protected string m_offer_lookup_key = string.Empty;

	public override bool initialize( string val )
	{	
		m_offer_lookup_key = val;
		return ( string.IsNullOrEmpty(m_offer_lookup_key) == false );
	}

	public override void unlock_from_purchase()
	{	
		Player player = Player.get_instance();

		if( player == null )
		{
			return;
		}
		
		player.change_current_premium_currency( get_num_consumables(), true );
		
		// get_num_consumables is called again here rather than reusing the credited value, so the
		// metric comes from a second lookup.
		MetricsManager.Instance.track_event(new MetricEventData( "Earned", "Resources", "PaplinkoBucks", new Dictionary<string, string>() { { "Source", "IAP" }, }, get_num_consumables()), MetricsLevel.DEFAULT);
	}

	public override int get_num_consumables()
	{
		return ABVariables.get_iap_reward_amount( m_offer_lookup_key );
	}
}
