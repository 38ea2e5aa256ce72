/*
 * Turns a player level into XP costs and level-up rewards from a serialized table, where level n
 * reads entry n - 1. Levels beyond the table reuse its tail from m_continuous_repeat_level_index
 * onward through convert_level_to_repeat_index, and their XP cost keeps climbing from the last
 * entry's. The reward getters and activate_level_effect resolve a level to an entry that way. For
 * display they match the entry's reward type against m_level_up_display_hookups. Awake publishes
 * the instance for get_instance.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
	[SerializeField]
	private LevelUpInfo[] m_level_up_info = new LevelUpInfo[1];
	[SerializeField]
	private AchievementSystem.AchievementCallDescription m_level_up_achievements;
	
	[SerializeField]
	private LevelUpItemInfo[] m_level_up_display_hookups = new LevelUpItemInfo[(int)LevelUpRewards.SIZE];
	/// <summary>
	/// Not serialized; it is built on the first register_level_item_unlocks call, with one slot per
	/// table entry.
	/// </summary>
	private UnlockedShopItem.UnlockTypes[] m_level_items_unlock;
	
	[SerializeField]	
	private int		m_continuous_repeat_level_index = 39;
	[SerializeField]
	private int		m_continuous_xp_to_next_increase = 1;

    public enum LevelUpRewards
    {
        CURRENCY,
        CONSUMABLES,
        MAX_CONSUMABLES,
        PREMIUM_CURRENCY,
        SPAWN_A_PRIZE,
        SPAWN_A_PUZZLE_PIECE,
        UNLOCK_MACHINE_TWO,
        MAX_LEVEL,
        SIZE,
    }

	static private LevelManager s_instance = null;
	
	[System.Serializable]
	private class LevelUpInfo
	{
		public LevelUpRewards level_reward_bonus;
		public float xp_to_next_level = 1;
		public int amount_gained_if_applicable = 1;
	}

	[System.Serializable]
	private class LevelUpItemInfo
	{
		public LevelUpRewards level_reward_bonus;
		public PopUpDescriptions.DestinationLocations destination = PopUpDescriptions.DestinationLocations.NONE;
		public PackedSprite display_sprite = null;
	}
	
	// ----------------- INIT ----------------------
	
	public void Awake()
	{
		// The last instance to run Awake is the one get_instance returns; before any Awake it
		// returns null.
		s_instance = this;
	}
	
	// ----------------- MANAGERS ----------------------
	
	static public LevelManager get_instance()
	{
		return s_instance;
	}
	
	// ----------------- METHODS -----------------------
	
	public void set_current_level( int level )
	{
		m_level_up_achievements.init( level );	
    }
	
	public void register_level_item_unlocks( int level, UnlockedShopItem.UnlockTypes unlock_type )
	{
		if( m_level_items_unlock == null )
		{
			// Slots start as UNLOCK_NONE, so levels never registered report no unlock.
			m_level_items_unlock = new UnlockedShopItem.UnlockTypes[ m_level_up_info.Length ];
			for( int i = 0; i < m_level_items_unlock.Length; i++ )
			{
				m_level_items_unlock[i] = UnlockedShopItem.UnlockTypes.UNLOCK_NONE;
			}
		}
		
		// The level is 1-based; the write happens only when MathHelper.within accepts level - 1
		// against the table length, otherwise the call does nothing.
		if( MathHelper.within( level - 1, 0, m_level_items_unlock.Length ) )
		{
			m_level_items_unlock[ level - 1 ] = unlock_type;
		}
	}
	
	public UnlockedShopItem.UnlockTypes type_unlocked_at_level( int level )
	{
		// Needs register_level_item_unlocks to have run at least once, since that creates the
		// array, and takes a 1-based level.
		return m_level_items_unlock[ level - 1 ];
	}

	public int convert_level_to_repeat_index( int current_level )
	{
		// Length of the repeating tail. With 50 entries and repeat index 39, level 61 gives 39 +
		// 10 % 11 = 49, the last entry, and level 62 starts the cycle again.
		int distance_from_max = m_level_up_info.Length - m_continuous_repeat_level_index;
		
		if( current_level < 1 )
		{
			return -1;
		}
		else if( current_level > m_level_up_info.Length )
		{
			// Example with Length 50 and repeat index 39: the tail holds 11 entries. Level 51
			// gives 39 + (0 % 11) = 39, level 62 gives 39 again.
			return m_continuous_repeat_level_index + (current_level - 1 - m_level_up_info.Length) % distance_from_max;
		}
		else
		{
			return current_level - 1;
		}
	}
	
	/// <summary>
	/// Returns -1 for levels below 1. Past the table, the last entry's cost is raised by the XP
	/// step for each level past the table's end.
	/// </summary>
	public float get_xp_to_next( int current_level )
	{
		if( current_level < 1 )
		{
			return -1;
		}
		else if( current_level > m_level_up_info.Length )
		{
			// Example with 50 entries, a last cost of 1000 and a step of 1: level 53 costs 1000 +
			// 3 * 1 = 1003, while level 50 itself reads 1000 from the table.
			return m_level_up_info[ m_level_up_info.Length - 1 ].xp_to_next_level + ((current_level - m_level_up_info.Length) * m_continuous_xp_to_next_increase);
		}
		else
		{
			return m_level_up_info[ current_level - 1 ].xp_to_next_level;
		}
	}
	
	public PopUpDescriptions.DestinationLocations get_bonus_destination( int current_level )
	{
		// Returns the first hookup whose reward type matches the level's entry, or NONE if none
		// matches. A level below 1 maps to index -1, so callers must pass 1 or higher.
		foreach( LevelUpItemInfo item_info in m_level_up_display_hookups )
		{
			if( m_level_up_info[ convert_level_to_repeat_index( current_level ) ].level_reward_bonus == item_info.level_reward_bonus )
			{
				return item_info.destination;
			}
		}
		
		return PopUpDescriptions.DestinationLocations.NONE;
	}
	
	public int get_bonus_amount( int current_level )
	{
		// MAX_CONSUMABLES reports 0 here, while activate_level_effect still raises the limit by
		// the entry's stored amount.
		if( m_level_up_info[ convert_level_to_repeat_index( current_level ) ].level_reward_bonus == LevelUpRewards.MAX_CONSUMABLES )
		{
			return 0;
		}
		
		return m_level_up_info[ convert_level_to_repeat_index( current_level ) ].amount_gained_if_applicable;
	}
	
	public PackedSprite get_bonus_icon( int level )
	{
		foreach( LevelUpItemInfo item_info in m_level_up_display_hookups )
		{
			if( m_level_up_info[ convert_level_to_repeat_index( level ) ].level_reward_bonus == item_info.level_reward_bonus )
			{
				return item_info.display_sprite;
			}
		}
		
		return null;
	}

	public void activate_level_effect( Player player_ref, int level )
	{
		// Reward types without a case here get no effect, but the achievement check and store
		// display below still run. A null player skips both the reward and its message.
		switch( m_level_up_info[ convert_level_to_repeat_index( level ) ].level_reward_bonus )
		{
		case LevelUpRewards.CURRENCY:
			
			if( player_ref )
			{
				player_ref.change_current_bonus_currency( m_level_up_info[ convert_level_to_repeat_index( level ) ].amount_gained_if_applicable, false, true, false );
				MessageManager.display_message_static( MessageManager.MessageTypes.MSG_EXTRA_CURRENCY );
			}
			
			break;
		case LevelUpRewards.CONSUMABLES:

			if( player_ref )
			{
				player_ref.increment_current_consumable( m_level_up_info[ convert_level_to_repeat_index( level ) ].amount_gained_if_applicable, false, false );
				MessageManager.display_message_static( MessageManager.MessageTypes.MSG_EXTRA_CONSUMABLES );
			}
			
			break;
		case LevelUpRewards.MAX_CONSUMABLES:

			if( player_ref )
			{
				player_ref.increment_max_consumable_limit( m_level_up_info[ convert_level_to_repeat_index( level ) ].amount_gained_if_applicable );
				MessageManager.display_message_static( MessageManager.MessageTypes.MSG_MAX_CONSUMABLE_INCREASE );				
			}
			
			break;
		case LevelUpRewards.PREMIUM_CURRENCY:
			
			if( player_ref )
			{
				player_ref.change_current_premium_currency( m_level_up_info[ convert_level_to_repeat_index( level ) ].amount_gained_if_applicable, true );
				MessageManager.display_message_static( MessageManager.MessageTypes.MSG_PREMIUM_CURRENCY_GAINED );
			}
			
			break;
		case LevelUpRewards.SPAWN_A_PRIZE:
			CollectionSetManager setmanager_ref = CollectionSetManager.get_instance();
			
			if( setmanager_ref )
			{
				setmanager_ref.create_random_prize( false,false );
			}
			
            break;
		}
		// level is passed by ref, so whatever check_achievement leaves in it is what
		// display_store_item_unlocked receives.
		AchievementSystem.check_achievement( ref level, 1, m_level_up_achievements );
        
		display_store_item_unlocked( level );
	}
    
    private void display_store_item_unlocked(int level)
    {
    }
}
