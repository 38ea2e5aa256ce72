/*
 * Grants a fixed amount of premium currency that initialize parses from the offer value. On
 * purchase it credits the player and records an earned-resources metric with source IAP.
 */
using UnityEngine;
using System.Collections.Generic;

[IAPOfferActionName("Bucks")]
public class Offer_PaplinkoBucks : IAPOfferActionConsumable
{
	[SerializeField] private int m_num_bucks = 0;

	public override bool initialize( string val )
	{	
		return int.TryParse(val, out m_num_bucks);
	}

	public override void unlock_from_purchase()
	{	
		Player player = Player.get_instance();

		// Without a player instance, neither the currency nor the metric is recorded.
		if( player == null )
		{
			return;
		}
		
		player.change_current_premium_currency( m_num_bucks, true );

		MetricsManager.Instance.track_event(new MetricEventData( "Earned", "Resources", "PaplinkoBucks", new Dictionary<string, string>() { { "Source", "IAP" }, }, m_num_bucks), MetricsLevel.DEFAULT);
	}

	public override int get_num_consumables()
	{
		return m_num_bucks;
	}
}
