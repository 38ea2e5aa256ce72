using UnityEngine;

/// <summary>
/// Specifies the different types of 
/// incentive reward that can
/// be offered to players.
/// </summary>
public enum IncentiveRewardType
{
	/// <summary>
	/// The invalid.
	/// </summary>
	Invalid 	    = 0,
	
	/// <summary>
	/// Offer of free balls.
	/// </summary>
	Balls 	    	= 1,
	
	/// <summary>
	/// The daily gift.
	/// </summary>
	DailyGift   	= 2,
	
	/// <summary>
	/// The mystery box offer.
	/// </summary>
	MysteryBox  	= 3,
}
