/*
 * Base for rewarded-ad handlers: each gives its type, its default amount, and what happens on
 * success or failure.
 */
using UnityEngine;

public abstract class IncentiveReward : MonoBehaviour 
{
    public string Reward { get; protected set; }
	
	public abstract IncentiveRewardType Identifier { get; }
     
	public abstract int DefaultReward { get; }
	
	public abstract void on_success(int reward);

	public abstract void on_failure();
}
