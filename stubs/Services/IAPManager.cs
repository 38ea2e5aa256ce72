// Stands in for the store-billing SDK: the offers, their actions (the game's Offer_* classes, found
// by their IAPOfferActionName) and purchases. The store answers unpaid: a purchase fails unless a
// test called IAPManager.pay_next_purchase() before it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// IAPManager builds its offers from OFFERS once, and initialize must run before any purchase, or
/// each offer, having no action, fails with "Offer not available". initialize maps each
/// IAPOfferActionName name to its class (a later duplicate wins), and each offer keeps a new
/// instance only if that instance's initialize accepts the action value. A paid purchase unlocks
/// the action, then raises the manager's success event before the offer's; the pay flag is spent
/// only once an offer has an action.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class IAPOfferActionName : Attribute
{
	public readonly string m_name;

	public IAPOfferActionName(string name)
	{
		m_name = name;
	}
}

public abstract class IAPOfferActionConsumable
{
	public abstract bool initialize(string val);

	public abstract void unlock_from_purchase();

	public abstract int get_num_consumables();
}

public interface ITransactionInfo
{
}

public class IAPOffer
{
	private readonly string m_action_name;
	private readonly string m_action_value;
	private readonly string m_consumable_name;
	private IAPOfferActionConsumable m_action;

	public event Action<IAPOffer> on_purchase_successful_event;
	public event Action<IAPOffer, string> on_purchase_failed_event;

	public string OfferID { get; }

	public string Name { get; }

	public Dictionary<string, int> consumable_info
	{
		get
		{
			Dictionary<string, int> info = new Dictionary<string, int>();
			if (m_action != null)
			{
				info[m_consumable_name] = m_action.get_num_consumables();
			}
			return info;
		}
	}

	internal IAPOffer(string offer_id, string name, string action_name, string action_value, string consumable_name)
	{
		OfferID = offer_id;
		Name = name;
		m_action_name = action_name;
		m_action_value = action_value;
		m_consumable_name = consumable_name;
	}

	internal void bind_action(Dictionary<string, Type> action_types)
	{
		Type type;
		m_action = null;
		if (action_types.TryGetValue(m_action_name, out type))
		{
			IAPOfferActionConsumable action = (IAPOfferActionConsumable)Activator.CreateInstance(type);
			if (action.initialize(m_action_value))
			{
				m_action = action;
			}
		}
	}

	// The store answers at once, so no transaction is left pending and none is returned.
	public ITransactionInfo purchase(string developer_payload)
	{
		if (m_action == null)
		{
			on_purchase_failed_event?.Invoke(this, "Offer not available");
		}
		else if (!IAPManager.take_payment())
		{
			on_purchase_failed_event?.Invoke(this, "Payment declined");
		}
		else
		{
			m_action.unlock_from_purchase();
			IAPManager.Instance.record_purchase(this);
			on_purchase_successful_event?.Invoke(this);
		}
		return null;
	}
}

public class IAPManager
{
	private const string MADE_PURCHASE_EVER_KEY = "IAPManager::MadePurchaseEver";

	// The store's offers: id, name, action (an IAPOfferActionName), action value, consumable. The
	// names are the lookup keys of ABVariables.get_iap_reward_amount.
	private static readonly string[][] OFFERS =
	{
		new[] { "com.dalratec.paplinko.balls_small", "balls_small", "Balls", "100", "Balls" },
		new[] { "com.dalratec.paplinko.balls_large", "balls_large", "BallsVariable", "balls_large", "Balls" },
		new[] { "com.dalratec.paplinko.bucks_small", "bucks_small", "Bucks", "10", "Bucks" },
		new[] { "com.dalratec.paplinko.bucks_large", "bucks_large", "BucksVariable", "bucks_large", "Bucks" }
	};

	private static IAPManager s_instance;
	private static bool s_pay_next_purchase;

	private readonly List<IAPOffer> m_offers = new List<IAPOffer>();

	public event Action<IAPOffer> on_purchase_successful_event;

	public static IAPManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new IAPManager();
			}
			return s_instance;
		}
	}

	public bool MadePurchaseEver
	{
		get { return PlayerPrefs.GetInt(MADE_PURCHASE_EVER_KEY, 0) == 1; }
	}

	public IEnumerable<string> all_offer_ids
	{
		get
		{
			foreach (IAPOffer offer in m_offers)
			{
				yield return offer.OfferID;
			}
		}
	}

	private IAPManager()
	{
		foreach (string[] row in OFFERS)
		{
			m_offers.Add(new IAPOffer(row[0], row[1], row[2], row[3], row[4]));
		}
	}

	// Test hook: the next purchase is paid for.
	public static void pay_next_purchase()
	{
		s_pay_next_purchase = true;
	}

	internal static bool take_payment()
	{
		bool paid = s_pay_next_purchase;
		s_pay_next_purchase = false;
		return paid;
	}

	// Binds each offer to the action class that names it, in the assemblies that use this SDK.
	public void initialize()
	{
		string sdk_name = typeof(IAPManager).Assembly.GetName().Name;
		Dictionary<string, Type> action_types = new Dictionary<string, Type>();
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			if (!Array.Exists(assembly.GetReferencedAssemblies(), reference => reference.Name == sdk_name))
			{
				continue;
			}
			foreach (Type type in assembly.GetTypes())
			{
				IAPOfferActionName action_name = type.GetCustomAttribute<IAPOfferActionName>();
				if (action_name != null)
				{
					action_types[action_name.m_name] = type;
				}
			}
		}

		foreach (IAPOffer offer in m_offers)
		{
			offer.bind_action(action_types);
		}
	}

	public IAPOffer get_offer_by_offer_id(string offer_id)
	{
		return m_offers.Find(offer => offer.OfferID == offer_id);
	}

	public IAPOffer get_offer_by_name(string name)
	{
		return m_offers.Find(offer => offer.Name == name);
	}

	internal void record_purchase(IAPOffer offer)
	{
		PlayerPrefs.SetInt(MADE_PURCHASE_EVER_KEY, 1);
		PlayerPrefs.Save();
		on_purchase_successful_event?.Invoke(offer);
	}
}
