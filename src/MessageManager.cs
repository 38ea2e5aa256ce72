using UnityEngine;

/// <summary>
/// Shows a HUD message by type: it copies the message prefab of that type onto itself and counts
/// the live messages, which take themselves off the count when they end. It sits in the game scene.
/// </summary>
public class MessageManager : MonoBehaviour
{
	public enum MessageTypes
	{
		MSG_NONE,
		MSG_EXTRA_CURRENCY,
		MSG_EXTRA_CONSUMABLES,
		MSG_EXTRA_XP,
		MSG_PREMIUM_CURRENCY_GAINED,
		MSG_MAX_CONSUMABLE_INCREASE
	}

	public enum MessageLocations
	{
		LOC_CENTER
	}

	[SerializeField] private MessageItem[] m_message_prefabs = null;
	[SerializeField] private float m_start_scale = 0.75f;
	[SerializeField] private float m_max_scale = 1.5f;

	private int m_message_count = 0;

	private static MessageManager s_instance = null;

	public static MessageManager get_instance()
	{
		return s_instance;
	}

	private void Awake()
	{
		s_instance = this;
	}

	public static void display_message_static(MessageTypes message_type)
	{
		if (s_instance)
		{
			s_instance.display_message(message_type);
		}
	}

	public void decMessageCounter()
	{
		--m_message_count;
	}

	private void display_message(MessageTypes message_type)
	{
		foreach (MessageItem prefab in m_message_prefabs)
		{
			if (prefab.get_message_type() != message_type)
			{
				continue;
			}

			GameUIManager ui_manager = GameUIManager.get_instance();
			if (!prefab.can_pop_up_outside_main() && ui_manager && !ui_manager.is_main_panel_current_and_active())
			{
				return;
			}

			// Every message shows at the centre, where this manager stands.
			MessageItem message = Instantiate(prefab) as MessageItem;
			message.transform.parent = transform;
			message.transform.localPosition = Vector3.zero;
			message.init(m_start_scale, m_max_scale);
			++m_message_count;
			return;
		}
	}
}
