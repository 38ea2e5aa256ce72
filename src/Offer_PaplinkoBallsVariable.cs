/*
 * Grants balls on purchase. initialize only stores the offer value as a lookup key, and the amount
 * comes from ABVariables each time get_num_consumables is called.
 */
using UnityEngine;

[IAPOfferActionName("BallsVariable")]
public class Offer_PaplinkoBallsVariable : IAPOfferActionConsumable
{
	[SerializeField] protected string m_offer_lookup_key = string.Empty;

	public override bool initialize( string val )
	{	
		m_offer_lookup_key = val;

		// A null or empty key fails initialization.
		return ( string.IsNullOrEmpty(m_offer_lookup_key) == false );
	}


	public override void unlock_from_purchase()
	{
		Player player = Player.get_instance();

		if( player == null )
		{
			return;
		}
		
		player.increment_current_consumable( get_num_consumables(), false, true );		
	}

	public override int get_num_consumables()
	{
		return ABVariables.get_iap_reward_amount( m_offer_lookup_key );
	}
}
