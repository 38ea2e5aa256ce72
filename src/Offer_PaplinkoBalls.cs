/*
 * Grants a fixed ball count that initialize parses from the offer value, and adds it to the
 * current player when a purchase unlocks.
 */
using UnityEngine;

[IAPOfferActionName("Balls")]
public class Offer_PaplinkoBalls : IAPOfferActionConsumable
{
	[SerializeField] private int m_num_balls = 0;

	public override bool initialize( string val )
	{		
		// On non-numeric text this returns false and leaves the count at zero.
		return int.TryParse(val, out m_num_balls);
	}

	public override void unlock_from_purchase()
	{	
		Player player = Player.get_instance();

		if( player == null )
		{
			return;
		}

		player.increment_current_consumable( m_num_balls, false, true );
	}

	public override int get_num_consumables()
	{
		return m_num_balls;
	}
}
