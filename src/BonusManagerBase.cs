using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class is a singleton that holds references to all bonus items
/// in the game. It also is the interface for obtaining references to these
/// items as well as activating them.
/// </summary>
public abstract class BonusManagerBase : MonoBehaviour 
{
	#region Data Members

	[SerializeField]
	private GameObject m_power_bonus_parent = null;

	[SerializeField]
	private GameObject m_tradein_bonus_parent = null;

	[SerializeField]
	private TradeInRewardIconPair[] m_tradein_reward_icon_map = null;

	private BonusItem[] m_power_bonuses = null;

	private BonusItem[] m_tradein_bonuses = null;

	protected delegate IEnumerator WaitForInputCoroutineDelegate(GameObject target);

	private const float WAIT_FOR_INPUT_DISPLAY_INTERVAL = 45f; // Every 45 seconds, display messages to show players where to tap

	#endregion

	#region Enums and Delegates

	public enum BonusTypes
	{
		BONUS_NONE = -1,
		BONUS_GENERIC_REWARDS,
		BONUS_MISS,
		BONUS_OTHER,
		BONUS_SIZE
	};

	public enum BonusEvents
	{
		BONUS_USED = 0,
		BONUS_FINISHED,
		MANA_CHANGE_START,
		MANA_CHANGE_UPDATE,
		MANA_CHANGE_END,
		BONUSEVENTS_SIZE
	};

	public delegate void BonusCallback(BonusTypes bonus_types);
	/// <summary>
	/// Indexed by (int)BonusEvents, so one multicast slot per event; BONUSEVENTS_SIZE sizes the
	/// array and must stay last in the enum.
	/// </summary>
	private BonusCallback[] m_bonus_used = new BonusCallback[(int)BonusEvents.BONUSEVENTS_SIZE];

	/// <summary>
	/// Three slots, all filled with the same collected sound in init.
	/// </summary>
	private SoundItemPaplinko.SoundEnum[] m_powers_sounds = new SoundItemPaplinko.SoundEnum[3];

	#endregion

	#region Unity

	protected BonusManagerBase ()
	{
	}
	
	#endregion

	#region Singleton

	private static BonusManagerBase s_instance = null;

	public BonusItem[] BonusItems
	{
		get
		{
			return m_power_bonuses;
		}
	}

	public void Awake()
	{
		// The last manager to wake becomes the instance; an earlier one is replaced without
		// warning.
		s_instance = this;
	}

	public static BonusManagerBase get_instance()
	{
		return s_instance;
	}

	#endregion

	#region Abstract Functions

	public abstract void update(GameUIManager game_ui_manager);

	/// <summary>
	/// This is a function for inits that other game managers can use
	/// </summary>
	protected abstract void init_all_game_specific_bonuses();

	/// <summary>
	/// // This is to let the specific instances, handle any rules about what powers should be activated at a given time. 
	/// </summary>
	/// <returns></returns>
	protected abstract bool can_activate_power();

	#endregion

	#region Save System
	
	/// <summary>
	/// Requires init to have run first, since both arrays stay null until then.
	/// </summary>
	public virtual void save_instance_data(int scene)
	{
		foreach (var single_bonus in m_power_bonuses)
		{
			single_bonus.save_instance_data(scene);
		}

		foreach (var single_bonus in m_tradein_bonuses)
		{
			single_bonus.save_instance_data(scene);
		}
	}

	public virtual void load_instance_data(int scene)
	{
		foreach (var single_bonus in m_power_bonuses)
		{
			single_bonus.load_instance_data(scene);
		}

		foreach (var single_bonus in m_tradein_bonuses)
		{
			single_bonus.load_instance_data(scene);
		}
	}

	#endregion

	/// <summary>
	/// Initializes the BonusItem collection within the BonusManagerBase instance.
	/// </summary>
	public void init(CollectionSetManager csm, Player player)
	{
		// The loop follows the array length, so resizing m_powers_sounds needs no change here.
		for(int i = 0; i < m_powers_sounds.Length; i++) // Currently, there is only 1 reward sound for collecting powers
		{
			m_powers_sounds[i] = SoundItemPaplinko.SoundEnum.SOUND_BONUS_COLLECTED;
		}

        // A missing parent gives an empty array instead of null, so the lookups and save loops can
        // iterate without null checks.
        if (m_power_bonus_parent)
        {
            m_power_bonuses = m_power_bonus_parent.GetComponentsInChildren<BonusItem>();
		}
        else
        {
			m_power_bonuses = new BonusItem[0];
        }

		if (m_tradein_bonus_parent)
        {
            m_tradein_bonuses = m_tradein_bonus_parent.GetComponentsInChildren<BonusItem>();
		}
        else
        {
			m_tradein_bonuses = new BonusItem[0];
        }

        // Items are initialised after both arrays are filled, and the game specific hook runs last
        // so it can already look items up.
        init_bonus_array(m_power_bonuses);
		init_bonus_array(m_tradein_bonuses);

		init_all_game_specific_bonuses();
	}

	private void init_bonus_array(BonusItem[] bonus_array)
    {
		foreach (var single_bonus in bonus_array)
		{
			// Entries are skipped here when Unity reports them destroyed, but the lookups below do
			// not skip them.
			if (single_bonus)
			{
				single_bonus.init(this);
			}
		}
	}

	public BonusItem[] get_all_power_bonus_items()
	{
		return m_power_bonuses;
	}

	/// <summary>
	/// Returns the BonusItem instance equivalent to the one given - instances of which exist in the prefab instances themselves.
	/// Could be the same, but ideally the one you ask for should not be a prefab instance if you're doing it right.
	/// </summary>
	/// <returns>The bonus from prefab.</returns>
	/// <param name="bonus_item">Bonus item.</param>
	public BonusItem get_bonus_from_prefab(BonusItem bonus_item)
	{
		foreach (BonusItem single_bonus in m_power_bonuses)
		{
			// Matches on the exact runtime type, so a subclass instance does not match its base
			// type; the first match wins and power bonuses are searched before trade-in ones.
			if (single_bonus.GetType() == bonus_item.GetType())
			{
				return single_bonus;
			}
		}

		foreach (BonusItem single_bonus in m_tradein_bonuses)
		{
			if (single_bonus.GetType() == bonus_item.GetType())
			{
				return single_bonus;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the BonusItem instance whose type corresponds to the given type. It's basically a way to get a reference to a BonusItem prefab
	/// instance
	/// Returns null if it could not be found
	/// </summary>
	public BonusItem get_bonus_by_bonus_type(BonusTypes bonus_type)
	{
		// Power bonuses are searched first, so if both arrays hold the same type the power bonus
		// is returned.
		foreach (var single_bonus in m_power_bonuses)
		{
			if (single_bonus.get_bonus_type() == bonus_type)
			{
				return single_bonus;
			}
		}

		foreach (var single_bonus in m_tradein_bonuses)
		{
			if (single_bonus.get_bonus_type() == bonus_type)
			{
				return single_bonus;
			}
		}

		return null;
	}

	private BonusItem get_bonus_by_bonus_type(BonusTypes bonus_type, int which_array)
	{
		// 1 searches power bonuses, 2 searches trade-in bonuses; any other value returns null.
		if (which_array == 1) // Lazy 1, don't feel like typing this out everywhere
		{
			foreach (var single_bonus in m_power_bonuses)
			{
				if (single_bonus.get_bonus_type() == bonus_type)
				{
					return single_bonus;
				}
			}
		}
		else if (which_array == 2) // Lazy 2
		{
			foreach (var single_bonus in m_tradein_bonuses)
			{
				if (single_bonus.get_bonus_type() == bonus_type)
				{
					return single_bonus;
				}
			}
		}

		return null;
	}

	private BonusItem get_bonus_by_bonus_type(BonusTypes bonus_type, BonusItem[] bonus_array)
    {
		foreach (var single_bonus in bonus_array)
		{
			if (single_bonus.get_bonus_type() == bonus_type)
			{
				return single_bonus;
			}
		}

		return null;
	}
	/// <summary>
	/// Finds the collection set id for bonus type
	/// </summary>
	/// <returns>The collection set id for a given bonus type</returns>
	public int find_collection_set_id_for_bonus_type(BonusTypes bonus_type)
	{
		BonusItem bonus = get_bonus_by_bonus_type(bonus_type);
		if (bonus)
		{
			return bonus.get_associated_collection_id();
		}

		// -1 means no bonus of this type exists.
		return -1;
	}

	/// <summary>
	/// Finds the bonus for a collection set id
	/// </summary>
	/// <returns>The bonus for a given collection set id</returns>
	public BonusItem get_bonus_by_collection_set_id(int collection_set_id)
	{
		// If several items share a collection id, the first power bonus wins over any trade-in
		// bonus.
		foreach (var single_bonus in m_power_bonuses)
		{
			if (single_bonus.get_associated_collection_id() == collection_set_id)
			{
				return single_bonus;
			}
		}

		foreach (var single_bonus in m_tradein_bonuses)
		{
			if (single_bonus.get_associated_collection_id() == collection_set_id)
			{
				return single_bonus;
			}
		}

		return null;
	}

	/// <summary>
	/// Gets the sprite associated with a given trade in reward type. Useful for such things as displaying the unlocked reward image.
	/// </summary>
	/// <returns>The sprite to use for the unlock image</returns>
	/// <param name="reward_type">The reward type to lookup</param>
	public SpriteBase get_trade_in_icon_for_reward_type(BonusItemWithGenericReward.RewardTypes reward_type)
	{
		if (m_tradein_reward_icon_map != null)
		{
			foreach (var single_pair in m_tradein_reward_icon_map)
			{
				if (single_pair.m_reward_type == reward_type)
				{
					return single_pair.m_trade_in_icon;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Finds the bonus type for collection set id
	/// </summary>
	/// <returns>The bonus type for collection set id</returns>
	/// <param name="collection_set_id">Collection set id.</param>
	public BonusTypes find_bonus_type_for_collection_set_id(int collection_set_id)
	{
		BonusItem bonus = get_bonus_by_collection_set_id(collection_set_id);
		if (bonus)
		{
			return bonus.get_bonus_type();
		}

		// Returns BONUS_NONE both when no bonus has the id and when the found bonus itself reports
		// BONUS_NONE.
		return BonusTypes.BONUS_NONE;
	}

	public void register_bonus_used_handler(BonusCallback cb, BonusEvents bonus_event)
	{
		// Out of range events are ignored silently rather than throwing.
		if (MathHelper.within((int)bonus_event, 0, (int)BonusEvents.BONUSEVENTS_SIZE))
		{
			m_bonus_used[(int)bonus_event] += cb;
		}
	}

	public void unregister_bonus_used_handler(BonusCallback cb, BonusEvents bonus_event)
	{
		if (MathHelper.within((int)bonus_event, 0, (int)BonusEvents.BONUSEVENTS_SIZE))
		{
			m_bonus_used[(int)bonus_event] -= cb;
		}
	}

	private void call_bonus_used_handler(BonusEvents bonus_event, BonusTypes bonus_type)
	{
		// The null check is needed because invoking an empty multicast slot would throw.
		if (MathHelper.within((int)bonus_event, 0, (int)BonusEvents.BONUSEVENTS_SIZE) && m_bonus_used[(int)bonus_event] != null)
			m_bonus_used[(int)bonus_event](bonus_type);
	}

	/// <summary>
	/// Activates the bonus.
	/// </summary>
	/// <returns><c>true</c>, if bonus was activated, <c>false</c> otherwise.</returns>
	/// <param name="check_can_activate_power">Whether to check if a power can be activated.</param>
	public bool activate_bonus<BonusType>(bool check_can_activate_power)
	{
		// Search power bonuses
		foreach(var bonus_item in m_power_bonuses)
		{
			// Uses `is`, unlike get_bonus_from_prefab, so a subclass of BonusType also matches.
			if (bonus_item is BonusType)
			{
				return activate_bonus(bonus_item, check_can_activate_power);
			}
		}

		// Search trade in reward bonuses
		foreach(var bonus_item in m_tradein_bonuses)
		{
			if (bonus_item is BonusType)
			{
				return activate_bonus(bonus_item, check_can_activate_power);
			}
		}

		return false;
	}

	/// <summary>
	/// Activates the bonus.
	/// </summary>
	/// <returns>true if the bonus was started.</returns>
	public bool activate_bonus(GameObject game_object)
	{
		// A null BonusItem from GetComponent is passed on unchecked.
		BonusItem bonus_item = game_object.GetComponent<BonusItem>();
		return activate_bonus(bonus_item);
	}

	public virtual bool activate_bonus(BonusItem bonus_item)
	{
		return activate_bonus(bonus_item, false);
	}

	/// <summary>
	/// Activates the bonus
	/// </summary>
	/// <returns><c>true</c>, if bonus was activated, <c>false</c> otherwise.</returns>
	/// <param name="bonus_item">Bonus item.</param>
	public bool activate_bonus(BonusItem bonus_item, bool check_can_activate_power)
	{
		if (check_can_activate_power && !can_activate_power())
		{
			return false;
		}

		// Listeners hear BONUS_USED before activation and whether or not the bonus actually
		// starts.
		call_bonus_used_handler(BonusEvents.BONUS_USED, bonus_item.get_bonus_type());
				
		return bonus_item.activate_bonus();
	}

	private void deactivate_bonus(BonusItem bonus_item)
	{
		// Deactivation happens before BONUS_FINISHED fires, so listeners see the item already
		// stopped.
		bonus_item.deactivate_bonus();

		call_bonus_used_handler(BonusEvents.BONUS_FINISHED, bonus_item.get_bonus_type());
	}

	/// <summary>
	/// This script will display a message when needed informing the user how to activate abilities
	/// </summary>
	protected IEnumerator wait_for_input_coroutine(WaitForInputCoroutineDelegate wait_for_input_coroutine_delegate, MessageManager.MessageTypes message_type_to_display_constantly)
	{
		GameObject raycast_target = null;
		bool waiting_for_target = true;
		GameUIManager game_ui_manager = GameUIManager.get_instance();
		// The check uses >=, so starting at the interval shows the message on the first pass;
		// after that it repeats every 45 seconds of fixed time.
		float time = WAIT_FOR_INPUT_DISPLAY_INTERVAL; // Start off this high so we will immediately display

		while (waiting_for_target)
		{
			if (time >= WAIT_FOR_INPUT_DISPLAY_INTERVAL)
			{
				MessageManager.display_message_static(message_type_to_display_constantly);
				time = 0;
			}

			// If the game ui instance is not alive wait for input constantly. Also, we aren't sure whether the game ui will every activate.
			if (!game_ui_manager || (game_ui_manager && game_ui_manager.is_main_panel_current_and_active()))
			{
				// Check for touch completion. Ignore this if can't activate power. This is used mostly in fticle/ball launcher bonuses, and we don't want to be able to select a ball at certain times
				if (can_activate_power() && InputHelper.get_touch_count() > 0 && InputHelper.get_touch_phase(0) == TouchPhase.Began)
				{
					// Now check raycast
					Ray ray = InputHelper.get_screen_point_to_ray();
					RaycastHit raycastHit;
					// Layer mask 1 hits only the Default layer, so targets on other layers are
					// never selected.
					if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, 1))
					{
						raycast_target = raycastHit.collider.gameObject;
						waiting_for_target = false;
						// Breaking skips the final yield, so the follow-up coroutine starts in the
						// same fixed step as the tap.
						break;
					}
				}
			}

			yield return new WaitForFixedUpdate();
			// Counts in fixedDeltaTime because each loop pass waits for one fixed update.
			time += Time.fixedDeltaTime;
		}

		if (wait_for_input_coroutine_delegate != null)
		{
			// The follow-up is started on this manager, so it stops if this object is disabled or
			// destroyed.
			StartCoroutine(wait_for_input_coroutine_delegate(raycast_target));
		}
	}

	#region Helper Classes

	[Serializable]
	private class TradeInRewardIconPair
	{
		public SpriteBase m_trade_in_icon;
		public BonusItemWithGenericReward.RewardTypes m_reward_type = BonusItemWithGenericReward.RewardTypes.REWARD_NONE;
	}

	#endregion
}
