using UnityEngine;

/// <summary>
/// The mission popup: the current mission, its progress and the mission points towards the next
/// Paplinko Buck, with a skip button once the mission system allows a skip.
/// </summary>
public class MissionScreen : MonoBehaviour
{
	[SerializeField] private TextMesh m_mission_text = null;
	[SerializeField] private TextMesh m_progress_text = null;
	[SerializeField] private TextMesh m_mission_points_text = null;
	[SerializeField] private UIButton m_skip_button = null;

	private MissionSystemBase m_mission_system;

	public void init()
	{
		m_mission_system = MissionSystemBase.get_instance();
		if (m_mission_system)
		{
			m_mission_system.register_mission_started_delegate(refresh);
			m_mission_system.register_mission_resumed_delegate(refresh);
			m_mission_system.register_mission_updated_delegate(refresh);
			m_mission_system.register_mission_gained_paplinko_buck_delegate(buck_gained);
			m_mission_system.register_mission_ended_delegate(mission_ended);
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Scene-wired to the mission button.
	/// </summary>
	public void open_mission_screen()
	{
		gameObject.SetActive(true);
		refresh();
	}

	public void close_mission_screen()
	{
		gameObject.SetActive(false);
	}

	public void return_from_pause()
	{
		refresh();
	}

	/// <summary>
	/// Scene-wired to the skip button.
	/// </summary>
	public void skip_mission_pressed()
	{
		if (m_mission_system && m_mission_system.show_skip())
		{
			m_mission_system.skip_mission(false);
			refresh();
		}
	}

	private void mission_ended(MissionSystemBase.MissionTypes mission_type)
	{
		refresh();
	}

	// The mission system adds the buck without updating the display; the HUD shows it here.
	private void buck_gained()
	{
		Player player = Player.get_instance();
		if (player)
		{
			player.update_premium_currency_display();
		}
		refresh();
	}

	private void refresh()
	{
		if (!m_mission_system || !gameObject.activeInHierarchy)
		{
			return;
		}

		bool started = m_mission_system.is_mission_system_started();
		if (m_mission_text)
		{
			m_mission_text.text = started ? m_mission_system.get_current_mission_string()
				: "Missions start at level " + m_mission_system.get_level_missions_start();
		}

		if (m_progress_text)
		{
			m_progress_text.text = string.Empty;
			if (started)
			{
				float amount, display_completion_amount, completion_amount;
				m_mission_system.get_current_mission_values(out amount, out display_completion_amount, out completion_amount);
				// A display amount above zero stands in for the target, as in the mission string.
				float total = display_completion_amount > Mathf.Epsilon ? display_completion_amount : completion_amount;
				m_progress_text.text = amount + "/" + total;
			}
		}

		if (m_mission_points_text)
		{
			m_mission_points_text.text = m_mission_system.get_current_mission_points() + "/" + m_mission_system.get_mission_points_to_paplinko_buck();
		}

		if (m_skip_button)
		{
			m_skip_button.gameObject.SetActive(started && m_mission_system.show_skip());
		}
	}
}
