/*
 * Bonus whose effect is a chosen tier of rewards (currency, premium currency, consumables,
 * experience, a higher consumable limit, a puzzle piece and a random spawned item) granted to the
 * player in activate_bonus. init calls set_up_bonus_icons, which reduces each tier to a single
 * reward type and count used for the trade-in icon and value text. Activating without a tier uses
 * tier 0, and the two-argument activate_bonus lets callers skip the display update.
 */
using UnityEngine;

public class BonusItemWithGenericReward : BonusItem 
{
	public enum RewardTypes
	{
		REWARD_NONE = -1,
		REWARD_CURRENCY = 0,
		REWARD_CONSUMABLE = 1,
		REWARD_EXPERIENCE = 2,
		REWARD_SHOP_ITEM_UNLOCK = 3,
		REWARD_MAX_ENERGY = 4,
        REWARD_MAX_CONSUMABLE = 5,
		REWARD_PUZZLE = 6,

		REWARD_SIZE
	}

	[System.Serializable]
	private class BonusRewardTier
	{
		[SerializeField] public int m_currency_amount;
		[SerializeField] public int m_premium_currency_amount;
		[SerializeField] public int m_consumable_amount;
        [SerializeField] public int m_max_consumable_amount;
    	[SerializeField] public float m_xp_amount;
		[SerializeField] public ItemBase.ItemType m_spawn_item_type;
		[SerializeField] public bool m_affected_by_double_bonus;
        [SerializeField] public bool m_reward_puzzle_piece = false;
		[SerializeField] public bool m_unlocks_shop_item = false;
	}

	[SerializeField] private BonusRewardTier[] m_reward_tiers;

	/// <summary>
	/// Both arrays are built by set_up_bonus_icons, one entry per tier, and stay null until it runs
	/// with a non-null tier list.
	/// </summary>
	private RewardTypes[] m_reward_types;
	private int[] m_number_of_reward;

	public override void init(BonusManagerBase bonus_mgr) 
	{
		base.init(bonus_mgr);
		set_up_bonus_icons();
	}

	public void set_up_bonus_icons()
	{
		if(m_reward_tiers == null)
		{
			return;
		}

		m_reward_types = new RewardTypes[m_reward_tiers.Length];
		m_number_of_reward = new int[m_reward_tiers.Length];
		// Picks one type per tier in a fixed priority: currency, consumables, experience, max
		// consumables, puzzle piece, shop unlock. E.g. currency 0, consumables 3, xp 50 gives
		// REWARD_CONSUMABLE with count 3; premium currency and spawned items are not considered,
		// so a tier with only premium currency gets REWARD_NONE and count 0.
		for(int i = 0; i < m_reward_types.Length; ++i)
		{
			BonusRewardTier tier = m_reward_tiers[i];
			if(tier == null)
			{
				m_reward_types[i] = RewardTypes.REWARD_NONE;
			}
			else if(tier.m_currency_amount > 0)
			{
				m_number_of_reward[i] = tier.m_currency_amount;
				m_reward_types[i] = RewardTypes.REWARD_CURRENCY;
			}
			else if(tier.m_consumable_amount > 0)
			{
				m_number_of_reward[i] = tier.m_consumable_amount;
				m_reward_types[i] = RewardTypes.REWARD_CONSUMABLE;
			}
			else if (tier.m_xp_amount > 0.0f)
			{
				// Experience is truncated, e.g. 12.7 becomes 12.
				m_number_of_reward[i] = (int)tier.m_xp_amount;
				m_reward_types[i] = RewardTypes.REWARD_EXPERIENCE;
			}
			else if(tier.m_max_consumable_amount > 0)
			{
				m_number_of_reward[i] = tier.m_max_consumable_amount;
				m_reward_types[i] = RewardTypes.REWARD_MAX_CONSUMABLE;
			}
			else if(tier.m_reward_puzzle_piece)
			{
				m_reward_types[i] = RewardTypes.REWARD_PUZZLE;
			}
			else if(tier.m_unlocks_shop_item)
			{
				m_reward_types[i] = RewardTypes.REWARD_SHOP_ITEM_UNLOCK;
			}
			else
			{
				m_reward_types[i] = RewardTypes.REWARD_NONE;
			}
		}
	}

	public void display_bonus_message(int trade_in_tier)
	{
		// Can post several messages for one tier, one for each positive reward amount it holds.
		if (MathHelper.within(trade_in_tier, 0, m_reward_tiers.Length) && get_bonus_type() == BonusManagerBase.BonusTypes.BONUS_GENERIC_REWARDS)
		{
			int currency_reward = m_reward_tiers[trade_in_tier].m_currency_amount;

			if (currency_reward > 0)
			{
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_EXTRA_CURRENCY);
			}

			if (m_reward_tiers[trade_in_tier].m_consumable_amount > 0)
			{
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_EXTRA_CONSUMABLES);
			}

			if (m_reward_tiers[trade_in_tier].m_xp_amount > 0.0f)
			{
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_EXTRA_XP);
			}

			if (m_reward_tiers[trade_in_tier].m_premium_currency_amount > 0)
			{
				MessageManager.display_message_static(MessageManager.MessageTypes.MSG_PREMIUM_CURRENCY_GAINED);
			}
		}
	}

	protected override void activate_bonus_logic() 
	{
		activate_bonus(0);
	}

	public override bool activate_bonus(int trade_in_tier) 
	{
		return activate_bonus(trade_in_tier, true);
	}

	public bool activate_bonus(int trade_in_tier, bool update_display) 
	{
		Player player = Player.get_instance();

		BonusRewardTier current_tier = m_reward_tiers[trade_in_tier];

		// Unlike the icon setup, every positive amount in the tier is granted, not just the first
		// by priority.
		if (current_tier.m_currency_amount > 0)
		{
			player.change_current_bonus_currency(current_tier.m_currency_amount, current_tier.m_affected_by_double_bonus, false, update_display);
		}

		if (current_tier.m_consumable_amount > 0)
		{
			player.increment_current_consumable(current_tier.m_consumable_amount, false, update_display);
			// Consumable rewards play the collect sound except on objects whose name contains
			// "Trade".
			if (!gameObject.name.Contains("Trade"))
			{
				SoundManagerPaplinko.play_sound_static(SoundItemPaplinko.SoundEnum.SOUND_BONUS_COLLECTED);
			}
		}

		if (current_tier.m_xp_amount > 0.0f)
		{
			player.gain_xp(current_tier.m_xp_amount, current_tier.m_affected_by_double_bonus);
		}

		if (current_tier.m_premium_currency_amount > 0)
		{
			player.change_current_premium_currency(current_tier.m_premium_currency_amount, update_display);
		}

		if(current_tier.m_max_consumable_amount > 0)
		{
            player.increment_max_consumable_limit(current_tier.m_max_consumable_amount);
		}
		
		if(current_tier.m_reward_puzzle_piece && PuzzleManager.get_instance())
		{
			PuzzleManager.get_instance().redeem_current_puzzle_piece();
		}

		if (current_tier.m_spawn_item_type != ItemBase.ItemType.ITEM_NONE)
		{
			SpawnerBase spawner =SpawnerBase.get_instance();
			// Spawning is skipped when no spawner instance exists.
			if (spawner)
			{
				spawner.spawn_random_item_of_type(current_tier.m_spawn_item_type, true, false, false);
			}			
		}
		return true;
	}

	public override int get_num_trade_in_tiers()
	{
		if (m_reward_tiers == null)
		{
			return 0;
		}
		return m_reward_tiers.Length;
	}

	public override string get_trade_in_value_string(int trade_in_level)
	{
		// Objects whose name contains "BallLimit" never show a value.
		if(gameObject.name.Contains("BallLimit"))
		{
			return string.Empty;
		}

		// Shows the count chosen by set_up_bonus_icons; a count of 0, as for puzzle or shop-unlock
		// tiers, gives an empty string.
		if(m_number_of_reward[trade_in_level] > 0)   
		{
			return m_number_of_reward[trade_in_level].ToString();
		}
		return string.Empty;
	}

	public override string get_custom_description(int tier)
	{
		if(MathHelper.within(tier, 0, m_custom_description.Length))
		{
			return m_custom_description[tier];
		}
		return string.Empty;
	}

	public override string get_trade_in_text(int trade_in_tier)
	{
		if(MathHelper.within(trade_in_tier, 0, m_reward_tiers.Length))
		{
			// Shows the largest of the tier's amounts, e.g. currency 50 and xp 120 gives "120",
			// whichever reward it belongs to.
			return Mathf.Max(new float[]{m_reward_tiers[trade_in_tier].m_currency_amount, 
				                         m_reward_tiers[trade_in_tier].m_consumable_amount,
				                         m_reward_tiers[trade_in_tier].m_xp_amount,
				                         m_reward_tiers[trade_in_tier].m_premium_currency_amount,
										 m_reward_tiers[trade_in_tier].m_max_consumable_amount}).ToString();
		}
		
		return null;
	}

	public override SpriteBase get_trade_in_icon_prefab(int trade_in_tier)
	{
		// Falls back to the base icon when icons were never set up, the tier is out of range or
		// there is no bonus manager.
		if (m_reward_types != null && MathHelper.within(trade_in_tier, 0, m_reward_types.Length) && m_bonus_manager)
		{
			return m_bonus_manager.get_trade_in_icon_for_reward_type(m_reward_types[trade_in_tier]);
		}

		return base.get_trade_in_icon_prefab(trade_in_tier);
	}
}
