using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class MissionSystemBase : MonoBehaviour
{
	#region Mission description delegate
	/// <summary>
	/// Receives the type of the mission that ended or was skipped.
	/// </summary>
	public delegate void MissionDelegate(MissionTypes mission_type);
	#endregion

	#region Enums
	/// <summary>
	/// The types of predetermined missions your mission system can have
	/// </summary>
	public enum MissionTypes
	{
		Ball_Score = 0,
		Ball_Hit,
		Coin,
		Multiplier,
		Peg,
		Prize,
		Point,
		Score,
		NON_GIMMICK_SIZE,
		/// <summary>
		/// Gimmick is explicitly 20, which keeps it and Tutorial outside the non-gimmick range that
		/// sizes the sorted table.
		/// </summary>
		Gimmick = 20,
		Tutorial,
	}
	#endregion

	#region Mission data
	/// <summary>
	/// Encodes a mission description
	/// </summary>
	[Serializable]
	protected class MissionDescription
	{
		/// <summary>
		/// The mission type
		/// </summary>
		public MissionTypes mission_type = MissionTypes.Gimmick;

		/// <summary>
		/// The mission description
		/// </summary>
		public string mission_description = string.Empty;

		/// <summary>
		/// The amount required to be completed to complete the mission the first time.
		/// </summary>
		public float start_completion_amount = 1.0f;

		/// <summary>
		/// The increment amount to be applied to the required completion mount after the mission is completed.
		/// </summary>
		public float increment_completion_amount = 1.0f;

		/// <summary>
		/// The maximum required completion amount to complete the mission.
		/// </summary>
		public float maximum_completion_amount = 20.0f;

		/// <summary>
		/// When the maximum amount is reached, the count will check to increment up to the maximum until it returns to this value.
		/// </summary>
		public float reset_completion_amount = 10.0f;

		/// <summary>
		/// The current required completion amount to complete the mission.
		/// </summary>
		[NonSerialized]
		public float current_completion_amount;

		/// <summary>
		/// The current amount completed in the mission.
		/// </summary>
		[NonSerialized]
		public float current_amount;
		
		/// <summary>
		/// The current amount to display in the Paplinko UI, or if this is equal to zero, show the completion amount.
		/// </summary>
		[NonSerialized]
		public float current_display_completion_amount;

		/// <summary>
		/// The number of times the mission was completed
		/// </summary>
		[NonSerialized]
		public int times_completed;

		/// <summary>
		/// The delegate used to register callbacks that updates the mission amount the current mission.
		/// </summary>
		[NonSerialized]
		public GameBase.NoArgumentDelegate set_up_mission_callbacks_delegate;

		/// <summary>
		/// Save the mission's count data.
		/// </summary>
		/// <param name="scene">The scene number this is being saved to.</param>
		public void save_instance_data(int scene)
		{
			SaveSystem.SetFloat("Mission::" + mission_type + "_curr_amount", current_amount);
			SaveSystem.SetInt("Mission::" + mission_type + "_times_comp", times_completed);
		}

		/// <summary>
		/// Load the mission's count data.
		/// </summary>
		/// <param name="scene">The scene number this is being loaded from.</param>
		public void load_instance_data(int scene)
		{
			current_amount = SaveSystem.GetFloat("Mission::" + mission_type + "_curr_amount", current_amount);
			times_completed = SaveSystem.GetInt("Mission::" + mission_type + "_times_comp", times_completed);
		}
	}
	#endregion
	
	#region Constants
	/// <summary>
	/// The current mission version.
	/// </summary>
	private const float MISSION_VERSION = 1.0f;
	#endregion

	#region Serialized Fields
	/// <summary>
	/// The amount levels the player must complete before missions are enabled.
	/// </summary>
	[SerializeField]
	protected int m_level_missions_start = 5;

	/// <summary>
	/// The loop of missions that can be completed in this mission system.
	/// </summary>
	[SerializeField]
	private MissionTypes[] m_mission_loop;

	/// <summary>
	/// The descriptions for the potential missions in this mission system.
	/// </summary>
	[SerializeField]
	private MissionDescription[] m_mission_descriptions;
	
	/// <summary>
	/// The archeivement amount to check against for this set of missions
	/// </summary>
	[SerializeField]
	private AchievementSystem.AchievementCallDescription m_mission_achievements;

	/// <summary>
	/// The maximum amount of missions before showing the skip mission button
	/// </summary>
	[SerializeField]
	private int m_missions_before_skip = 5;

	/// <summary>
	/// The amount of time between the current mission being completed and the time a new mission will start.
	/// </summary>
	[SerializeField]
	private float m_time_between_missions = 0.5f;

	/// <summary>
	/// The number of MissionPoints needed to get a PaplinkoBuck.
	/// </summary>
	[SerializeField]
	private int m_mission_points_per_paplinko_bucks = 10;

	/// <summary>
	/// All the gimmick missions the mission system will load and go through.
	/// </summary>
	[SerializeField]
	private GimmickMissionList m_gimmick_missions;
	#endregion

	#region Properties
	private static MissionSystemBase s_instance = null;
	#endregion

	#region Fields
	/// <summary>
	/// The current amount of mission points that are saved for buying PaplinkoBuck.
	/// </summary>
	private int m_mission_points;

	/// <summary>
	/// After each mission is completed, keep track of how many missions have been completed since the last skip.
	/// </summary>
	private int m_missions_since_skip;

	/// <summary>
	/// The index of the current mission data.
	/// </summary>
	private int m_current_mission_index;

	/// <summary>
	/// The amount of times any mission has completed.
	/// </summary>
	private int m_number_of_missions_completed;

	/// <summary>
	/// The amount of times to skip parsing the current mission near the beginning.
	/// </summary>
	private int m_missions_skipped_coming_from_init_mission;

	/// <summary>
	/// The mission descriptions sorted into an array based on their index of their MissionType.
	/// </summary>
	protected MissionDescription[] m_mission_descriptions_sorted;
	
	/// <summary>
	/// Has the mission system started.
	/// </summary>
	private bool m_mission_system_started;

	/// <summary>
	/// The delegate to call when a new mission starts.
	/// </summary>
	private GameBase.NoArgumentDelegate m_mission_started_delegate;

	/// <summary>
	/// The delegate to call when a new mission resumes.
	/// </summary>
	private GameBase.NoArgumentDelegate m_mission_resumed_delegate;

	/// <summary>
	/// The delegate to call when a new mission ends.
	/// </summary>
	private MissionDelegate m_mission_ended_delegate;

	/// <summary>
	/// The delegate to call when a mission is skipped.
	/// </summary>
	private MissionDelegate m_mission_skipped_delegate;

	/// <summary>
	/// The delegate to call when the current mission has updated.
	/// </summary>
	private GameBase.NoArgumentDelegate m_mission_updated_delegate;

	/// <summary>
	/// Call this delegate when a paplinko buck is gained from mission points.
	/// </summary>
	private GameBase.NoArgumentDelegate m_gained_paplinko_buck_delegate;

	/// <summary>
	/// Callback when the mission system actually begins
	/// </summary>
	private GameBase.NoArgumentDelegate m_mission_system_initialized_delegate;

	/// <summary>
	/// Calls this delegate when the current mission is skipped.
	/// </summary>
	protected GameBase.NoArgumentDelegate m_skipped_mission_behavior_delegate;

	/// <summary>
	/// The last mission description to be completed.
	/// </summary>
	private MissionDescription m_last_mission_completed;

	/// <summary>
	/// A timer to make missions unavailable until the next mission starts
	/// </summary>
	private float m_time_until_missions_register;
	#endregion

#region Constructors
	protected MissionSystemBase()
	{

	}
#endregion

#region Public Methods
	public void Awake()
	{
		// The most recently awakened instance becomes the one that get_instance returns.
		s_instance = this;
	}

	public static MissionSystemBase get_instance()
	{
		return s_instance;
	}

	/// <summary>
	/// Initialization method done after this object is created.
	/// </summary>
	public virtual void init()
	{
		// Sort the descriptions into an array so the mapping between MissionTypes val and index in array is same.
		m_mission_descriptions_sorted = new MissionDescription[(int)MissionTypes.NON_GIMMICK_SIZE];
		for (int i = 0; i < m_mission_descriptions.Length; i++)
		{
			// Only descriptions whose type lies in [0, NON_GIMMICK_SIZE) are placed in the sorted
			// table. If two entries share a type, the later one wins.
			if (MathHelper.within((int)m_mission_descriptions[i].mission_type, 0, (int)MissionTypes.NON_GIMMICK_SIZE))
			{
				m_mission_descriptions_sorted[(int)m_mission_descriptions[i].mission_type] = m_mission_descriptions[i];
			}
		}

		// Initialize the gimmick missions list.
		m_gimmick_missions.init(end_mission, call_mission_updated_delegate, can_update_mission);
	}

	/// <summary>
	/// Get the level at which the missions should start
	/// </summary>
	/// <returns>The level at which the missions should start</returns>
	public int get_level_missions_start()
	{
		return m_level_missions_start;
	}

	/// <summary>
	/// Start the current mission mission based on the current index.
	/// </summary>
	/// <param name="index">The index of the mission we want to start based on the missions that the user can earn.</param>
	private void start_mission(int index)
	{
		// Only types below NON_GIMMICK_SIZE index into m_mission_descriptions_sorted. Gimmick is
		// handled separately, and any other type, such as Tutorial, is skipped.
		if (MathHelper.within((int)m_mission_loop[m_current_mission_index], 0, (int)MissionTypes.NON_GIMMICK_SIZE))
		{
			// Start the current mission's values and delegate.
			MissionDescription current_mission = m_mission_descriptions_sorted[(int)m_mission_loop[m_current_mission_index]];
			// A loop entry with no matching description in the inspector is skipped instead of
			// started.
			if (current_mission == null)
			{
				// If every loop entry is skipped, go_to_next_mission and start_mission keep
				// calling each other with no end, so the loop needs at least one startable
				// mission.
				go_to_next_mission();
				return;
			}

			set_mission_completion_amount(current_mission);
			// A freshly started mission always begins from zero progress. resume_mission keeps the
			// loaded current_amount instead.
			current_mission.current_amount = 0.0f;
			if (current_mission.set_up_mission_callbacks_delegate != null)
			{
				current_mission.set_up_mission_callbacks_delegate();
			}
		}
		else if (m_mission_loop[m_current_mission_index] == MissionTypes.Gimmick)
		{
			// Start the current mission's values and delegate.
			if (!m_gimmick_missions.start_mission())
			{
				go_to_next_mission();
				return;
			}
			// Subscribed each time a gimmick mission starts; skip_mission clears it and
			// end_mission removes it, so the handler is not stacked.
			m_skipped_mission_behavior_delegate += m_gimmick_missions.skip_current_mission;
		}
		else
		{
			go_to_next_mission();
			return;
		}
		
		// Skips queued by skip_mission(true) during data init advance the loop silently. Each pass
		// consumes one queued skip, and only a non-skipped start saves the index and raises the
		// started popup.
		if (m_missions_skipped_coming_from_init_mission == 0)
		{
			SaveSystem.SetInt("Mission::current_index", m_current_mission_index);
			//handle new mission pop up
			if (m_mission_started_delegate != null)
			{
				m_mission_started_delegate();
			}
		}
		else
		{
			m_missions_skipped_coming_from_init_mission--;
		}
		// Clearing this lets set_update_mission accept progress again. It blocks only the
		// description that just finished, so the same type can be completed again when the loop
		// reaches it.
		m_last_mission_completed = null;
	}

	/// <summary>
	/// Resume the active mission with saved data.
	/// </summary>
	/// <param name="index">The index of the mission we want to resume based on the missions that the user can earn.</param>
	private void resume_mission(int index)
	{
		// The clamp guards against a saved index that no longer fits a shorter mission loop.
		m_current_mission_index = Mathf.Clamp(index, 0, m_mission_loop.Length - 1);
		if (MathHelper.within((int)m_mission_loop[m_current_mission_index], 0, (int)MissionTypes.NON_GIMMICK_SIZE))
		{
			// Start the current mission's values and delegate.
			MissionDescription current_mission = m_mission_descriptions_sorted[(int)m_mission_loop[m_current_mission_index]];
			
			if (current_mission == null)
			{
				go_to_next_mission();
				return;
			}

			set_mission_completion_amount(current_mission);

			if (current_mission.set_up_mission_callbacks_delegate != null)
			{
				current_mission.set_up_mission_callbacks_delegate();
			}
		}
		else if (m_mission_loop[m_current_mission_index] == MissionTypes.Gimmick)
		{
			// Start the current mission's values and delegate.
			if (!m_gimmick_missions.start_mission())
			{
				go_to_next_mission();
				return;
			}
			m_skipped_mission_behavior_delegate += m_gimmick_missions.skip_current_mission;
		}
		
		if (m_mission_resumed_delegate != null)
		{
			m_mission_resumed_delegate();
		}
	}

	/// <summary>
	/// Set the mission completion amount.
	/// </summary>
	/// <param name="mission">The mission to use.</param>
	private void set_mission_completion_amount(MissionDescription mission)
	{
		// Target schedule: rise from start by increment per completion, capped at maximum.
		// reset_index is the count of completions before the cap is reached. With start 1,
		// increment 1 and maximum 20 it is 20, so completions 0..19 give targets 1..20.
		int reset_index = Mathf.CeilToInt((mission.maximum_completion_amount - mission.start_completion_amount) / mission.increment_completion_amount) + 1;
		if (mission.times_completed < reset_index)
		{
			mission.current_completion_amount = Mathf.Min(mission.start_completion_amount + mission.increment_completion_amount * mission.times_completed, mission.maximum_completion_amount);
		}
		else
		{
			// Once times_completed reaches reset_index, the target climbs again from
			// reset_completion_amount, wrapping every delta_reset_amount completions. With start
			// 1, increment 1 and reset 10 it is 10, so the targets cycle 10..19 while the Min caps
			// them at maximum. A zero increment divides by zero here and in the line above.
			int delta_reset_amount = Mathf.CeilToInt((mission.reset_completion_amount - mission.start_completion_amount) / mission.increment_completion_amount) + 1;
			// The modulo is taken on completions past reset_index, so the first completion after
			// the cap gives exactly reset_completion_amount.
			mission.current_completion_amount = Mathf.Min(mission.reset_completion_amount + mission.increment_completion_amount * ((mission.times_completed - reset_index) % delta_reset_amount), mission.maximum_completion_amount);
		}
	}

	/// <summary>
	/// Skip the current mission and start the next one.
	/// </summary>
	/// <param name="coming_from_mission_init">Did this skip mission come from the mission data intialization?</param>
	public void skip_mission(bool coming_from_mission_init)
	{
		if (coming_from_mission_init)
		{
			m_missions_skipped_coming_from_init_mission++;
		}
		else
		{
			m_missions_since_skip = 0;

			if (m_skipped_mission_behavior_delegate != null)
			{
				m_skipped_mission_behavior_delegate();
				// Cleared after use so skip handlers registered for this mission never run again
				// for the next one.
				m_skipped_mission_behavior_delegate = null;
			}

			if (m_mission_skipped_delegate != null)
			{
				m_mission_skipped_delegate(m_mission_loop[m_current_mission_index]);
			}
		}
		
		// Progress is zeroed but times_completed is left alone, so a skip does not raise the next
		// target.
		if (MathHelper.within((int)m_mission_loop[m_current_mission_index], 0, (int)MissionTypes.NON_GIMMICK_SIZE))
		{
			m_mission_descriptions_sorted[(int)m_mission_loop[m_current_mission_index]].current_amount = 0.0f;
		}

		go_to_next_mission();
	}


	/// <summary>
	/// End the current mission and start the next one.
	/// </summary>
	protected void end_mission()
	{
		// Add mission points that will get converted to paplinko bucks.
		m_mission_points++;
		// Every m_mission_points_per_paplinko_bucks completed missions, for example 10 with the
		// default, convert into one premium currency unit. The remainder carries over.
		if (m_mission_points >= m_mission_points_per_paplinko_bucks)
		{
			// Points are deducted even when no Player exists, so the currency is lost in that
			// case, but the gained delegate still fires.
			m_mission_points -= m_mission_points_per_paplinko_bucks;

			Player player = Player.get_instance();
			if (player != null)
			{
				player.change_current_premium_currency(1, false);
				Singleton<MetricsManager>.Instance.track_event(new MetricEventData("Earned", "Resources", "PaplinkoBucks", new Dictionary<string, string>{{"Source", "MissionReward"}}, 1), MetricsLevel.menu);
			}

			if (m_gained_paplinko_buck_delegate != null)
			{
				m_gained_paplinko_buck_delegate();
			}
		}
		AchievementSystem.check_achievement(ref m_number_of_missions_completed, 1, m_mission_achievements);

		// Reset the current mission.
		if (MathHelper.within((int)m_mission_loop[m_current_mission_index], 0, (int)MissionTypes.NON_GIMMICK_SIZE))
		{
			m_mission_descriptions_sorted[(int)m_mission_loop[m_current_mission_index]].current_amount = 0.0f;
			// times_completed rises only for non-gimmick missions; gimmick completions are counted
			// inside GimmickMissionList. The count is saved right away so the next target survives
			// a restart.
			m_mission_descriptions_sorted[(int)m_mission_loop[m_current_mission_index]].times_completed++;
			m_mission_descriptions_sorted[(int)m_mission_loop[m_current_mission_index]].save_instance_data(GameBase.get_scene_number_static());
		}
		// Completions count toward showing the skip button; skip_mission resets this counter to 0.
		m_missions_since_skip++;
		SoundManagerPaplinko.play_sound_static(SoundItemPaplinko.SoundEnum.SOUND_MISSION_COMPLETE);

		// Execute the end of mission delegate
		if (m_mission_ended_delegate != null)
		{
			// Raised before go_to_next_mission, so listeners still see the finished mission's
			// index.
			m_mission_ended_delegate(m_mission_loop[m_current_mission_index]);
		}

		// A finished gimmick mission's skip handler must not run on a later skip.
		m_skipped_mission_behavior_delegate -= m_gimmick_missions.skip_current_mission;
		// Start the next mission.
		go_to_next_mission();
	}

	/// <summary>
	/// Call the mission updated delegate.
	/// </summary>
	protected void call_mission_updated_delegate()
	{
		if (m_mission_updated_delegate != null)
		{
			m_mission_updated_delegate();
		}
	}

	/// <summary>
	/// Increment the mission amount and check if it is completed.
	/// </summary>
	/// <param name="mission">The mission to update.</param>
	/// <param name="amount_gained">The increment amount.</param>
	/// <returns>Has the mission ended and on to the next one.</returns>
	protected bool increment_update_mission(MissionDescription mission, float amount_gained)
	{
		if (mission != null)
		{
			return set_update_mission(mission, mission.current_amount + amount_gained);
		}
		return false;
	}

	/// <summary>
	/// Set the mission amount and check if it is completed.
	/// </summary>
	/// <param name="mission">The mission to update.</param>
	/// <param name="amount">The amount to set.</param>
	/// <returns>Has the mission ended and on to the next one.</returns>
	protected bool set_update_mission(MissionDescription mission, float amount)
	{
		// The m_last_mission_completed check stops a second update from ending the same mission
		// twice. That could happen when several callbacks report in the same frame before the next
		// mission clears it.
		if (can_update_mission() && mission != null && (mission != m_last_mission_completed))
		{
			mission.current_amount = amount;
			call_mission_updated_delegate();
			if (mission.current_amount >= mission.current_completion_amount)
			{
				// Set before end_mission so re-entrant updates raised by its delegates are ignored
				// for this description.
				m_last_mission_completed = mission;
				end_mission();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Get the current mission string.
	/// </summary>
	/// <returns>The current mission string.</returns>
	public string get_current_mission_string()
	{
		if (MathHelper.within((int)m_mission_loop[m_current_mission_index], 0, (int)MissionTypes.NON_GIMMICK_SIZE))
		{
			MissionDescription current_mission = m_mission_descriptions_sorted[(int)m_mission_loop[m_current_mission_index]];
			if (current_mission != null)
			{
				string mission_desc = current_mission.mission_description;
				// A positive display amount overrides the real target in the "\total" token. Zero
				// means show the completion amount.
				if (current_mission.current_display_completion_amount > Mathf.Epsilon)
				{
					mission_desc = mission_desc.Replace("\\total", current_mission.current_display_completion_amount + "");
				}
				else
				{
					mission_desc = mission_desc.Replace("\\total", current_mission.current_completion_amount + "");
				}
				
				mission_desc = mission_desc.Replace("\\amount", current_mission.current_amount + "");

				// Seeing if current_completion_amount is 1.
				mission_desc = mission_desc.Replace("(s)", Mathf.Approximately(current_mission.current_completion_amount, 1.0f) ? string.Empty : "s");
				return mission_desc;
			}
		}
		else if (m_mission_loop[m_current_mission_index] == MissionTypes.Gimmick)
		{
			return m_gimmick_missions.get_mission_description();
		}

		return string.Empty;
	}

	/// <summary>
	/// Get the current mission values in a particular order.
	/// </summary>
	/// <param name="amount">The current mission's amount.</param>
	/// <param name="display_completion_amount">The current mission's display amount.</param>
	/// <param name="completion_amount">The current mission's completion amount.</param>
	public void get_current_mission_values(out float amount, out float display_completion_amount, out float completion_amount)
	{
		if (MathHelper.within((int)m_mission_loop[m_current_mission_index], 0, (int)MissionTypes.NON_GIMMICK_SIZE))
		{
			MissionDescription current_mission = m_mission_descriptions_sorted[(int)m_mission_loop[m_current_mission_index]];

			if (current_mission != null)
			{
				amount = current_mission.current_amount;
				completion_amount = current_mission.current_completion_amount;
				display_completion_amount = current_mission.current_display_completion_amount;
				return;
			}
		}
		else if (m_mission_loop[m_current_mission_index] == MissionTypes.Gimmick)
		{
			m_gimmick_missions.get_current_mission_values(out amount, out display_completion_amount, out completion_amount);
			return;
		}

		// Used when there is no active non-gimmick description and the type is not Gimmick.
		amount = 0;
		display_completion_amount = 0;
		completion_amount = 0;
	}

	/// <summary>
	/// Move onto the next mission in the mission loop.
	/// </summary>
	private void go_to_next_mission()
	{
		// Return the index back to 0 if it goes out range of the missions.
		if (++m_current_mission_index >= m_mission_loop.Length)
		{
			m_current_mission_index = 0;
		}

		// The pause is set before the next start, so progress in the next m_time_between_missions
		// seconds is ignored.
		set_mission_pause_for_time();
		start_mission(m_current_mission_index);
	}

	/// <summary>
	/// Get the number of times this mission type has been completed. Only works for non-gimmick missions.
	/// </summary>
	/// <param name="mission_type">The mission type to check.</param>
	/// <returns>The amount of times the mission has been completed.</returns>
	public int get_times_mission_type_completed(MissionTypes mission_type)
	{
		if (MathHelper.within((int)mission_type, 0, (int)MissionTypes.NON_GIMMICK_SIZE))
		{
			if (m_mission_descriptions_sorted[(int)mission_type] != null)
			{
				return m_mission_descriptions_sorted[(int)mission_type].times_completed;
			}
		}
		else if (mission_type == MissionTypes.Gimmick)
		{
			return m_gimmick_missions.get_times_completed();
		}

		return 0;
	}

	/// <summary>
	/// Get the current amount of mission points that will be converted to PaplinkoBucks.
	/// </summary>
	/// <returns>The current amount of mission points that will be converted to PaplinkoBucks.</returns>
	public int get_current_mission_points()
	{
		return m_mission_points;
	}

	/// <summary>
	/// Get the number of mission points it will take to get a paplinko buck.
	/// </summary>
	/// <returns>Number of mission points it will take to get a paplinko buck.</returns>
	public int get_mission_points_to_paplinko_buck()
	{
		return m_mission_points_per_paplinko_bucks;
	}

	/// <summary>
	/// Missions only register progress once the pause between missions has passed.
	/// </summary>
	/// <returns>Whether the current mission can be updated.</returns>
	public bool can_update_mission()
	{
		// Strictly greater, so progress is rejected until the pause has fully elapsed.
		return Time.time > m_time_until_missions_register;
	}

	/// <summary>
	/// Show the skip button
	/// </summary>
	/// <returns>Whether the skip button should be shown.</returns>
	public bool show_skip()
	{
		// The skip button appears once m_missions_before_skip missions have been completed since
		// the last skip.
		return m_missions_since_skip >= m_missions_before_skip;
	}

	/// <summary>
	/// Get the amount of time needed before the mission can change. 
	/// </summary>
	/// <returns>The amount of time needed before the mission can change/</returns>
	public float get_time_between_missions()
	{
		return m_time_between_missions;
	}

	/// <summary>
	/// Wait the given amount of seconds before starting the next mission
	/// </summary>
	private void set_mission_pause_for_time()
	{
		m_time_until_missions_register = Time.time + m_time_between_missions;
	}
#endregion

#region Delegate Registeration
	/// <summary>
	/// Register a callback for when a mission is started.
	/// </summary>
	/// <param name="mission_started">The callback.</param>
	public void register_mission_started_delegate(GameBase.NoArgumentDelegate mission_started)
	{
		m_mission_started_delegate += mission_started;
	}

	/// <summary>
	/// Unregister a callback for when a mission is started.
	/// </summary>
	/// <param name="mission_started">The callback.</param>
	public void unregister_mission_started_delegate(GameBase.NoArgumentDelegate mission_started)
	{
		m_mission_started_delegate -= mission_started;
	}

	/// <summary>
	/// Register a callback for when a mission is ended.
	/// </summary>
	/// <param name="mission_ended">The callback the callback.</param>
	public void register_mission_ended_delegate(MissionDelegate mission_ended)
	{
		m_mission_ended_delegate += mission_ended;
	}

	/// <summary>
	/// Unregister a callback for when a mission is ended.
	/// </summary>
	/// <param name="mission_ended">The callback.</param>
	public void unregister_mission_ended_delegate(MissionDelegate mission_ended)
	{
		m_mission_ended_delegate -= mission_ended;
	}

	/// <summary>
	/// Register a callback for when a mission is skipped.
	/// </summary>
	/// <param name="mission_skipped">The callback the callback.</param>
	public void register_mission_skipped_delegate(MissionDelegate mission_skipped)
	{
		m_mission_skipped_delegate += mission_skipped;
	}

	/// <summary>
	/// Unregister a callback for when a mission is skipped.
	/// </summary>
	/// <param name="mission_skipped">The callback.</param>
	public void unregister_mission_skipped_delegate(MissionDelegate mission_skipped)
	{
		m_mission_skipped_delegate -= mission_skipped;
	}

	/// <summary>
	/// Register a callback for when a mission is resumed.
	/// </summary>
	/// <param name="mission_resumed">The callback the callback.</param>
	public void register_mission_resumed_delegate(GameBase.NoArgumentDelegate mission_resumed)
	{
		m_mission_resumed_delegate += mission_resumed;
	}

	/// <summary>
	/// Unregister a callback for when a mission is resumed.
	/// </summary>
	/// <param name="mission_resumed">The callback.</param>
	public void unregister_mission_resumed_delegate(GameBase.NoArgumentDelegate mission_resumed)
	{
		m_mission_resumed_delegate -= mission_resumed;
	}
	/// <summary>
	/// Register a callback for when a mission updates each time.
	/// </summary>
	/// <param name="mission_updated">The callback.</param>
	public void register_mission_updated_delegate(GameBase.NoArgumentDelegate mission_updated)
	{
		m_mission_updated_delegate += mission_updated;
	}

	/// <summary>
	/// Unregister a callback for when a mission updates each time.
	/// </summary>
	/// <param name="mission_updated">The callback.</param>
	public void unregister_mission_updated_delegate(GameBase.NoArgumentDelegate mission_updated)
	{
		m_mission_updated_delegate -= mission_updated;
	}

	/// <summary>
	/// Register a callback for when PaplinkoBucks are gained.
	/// </summary>
	/// <param name="gained_paplinko_buck_delegate">The callback.</param>
	public void register_mission_gained_paplinko_buck_delegate(GameBase.NoArgumentDelegate gained_paplinko_buck_delegate)
	{
		m_gained_paplinko_buck_delegate += gained_paplinko_buck_delegate;
	}

	/// <summary>
	/// Unregister a callback for when PaplinkoBucks are gained.
	/// </summary>
	/// <param name="gained_paplinko_buck_delegate">The callback.</param>
	public void unregister_mission_gained_paplinko_buck_delegate(GameBase.NoArgumentDelegate gained_paplinko_buck_delegate)
	{
		m_gained_paplinko_buck_delegate -= gained_paplinko_buck_delegate;
	}

	/// <summary>
	/// Register a callback for when the mission system actually begins
	/// </summary>
	/// <param name="mission_system_initialized">The callback to be called</param>
	public void register_mission_system_initialized_delegate(GameBase.NoArgumentDelegate mission_system_initialized)
	{
		m_mission_system_initialized_delegate += mission_system_initialized;
	}
#endregion

#region Save/Load
	/// <summary>
	/// Save all the data from the mission system.
	/// </summary>
	/// <param name="scene">The scene number of the save.</param>
	public void save_instance_data(int scene)
	{
		SaveSystem.SetFloat("Mission::version", MISSION_VERSION);
		SaveSystem.SetInt("Mission::num_miss_completed", m_number_of_missions_completed);
		// The index is also saved each time a mission actually starts.
		SaveSystem.SetInt("Mission::current_index", m_current_mission_index);
		SaveSystem.SetInt("Mission::snc_skip", m_missions_since_skip);
		SaveSystem.SetInt("Mission::points", m_mission_points);

		// Each description's own counters are stored under keys built from its mission_type, so
		// two descriptions with the same type share save slots.
		foreach (MissionDescription mission in m_mission_descriptions)
		{
			mission.save_instance_data(scene);
		}

		m_gimmick_missions.save_instance_data(scene);
	}

	/// <summary>
	/// Load all the data for this mission system.
	/// </summary>
	/// <param name="scene">The scene number of the data to load from.</param>
	public void load_instance_data(int scene)
	{
		// A missing version key defaults to the current version, so first-run data is never
		// treated as outdated.
		float version = SaveSystem.GetFloat("Mission::version", MISSION_VERSION);
		if (version < MISSION_VERSION)
		{
			update_version(version);
		}

		m_number_of_missions_completed = SaveSystem.GetInt("Mission::num_miss_completed", m_number_of_missions_completed);
		// The loaded index is not range-checked here; resume_mission clamps it.
		m_current_mission_index = SaveSystem.GetInt("Mission::current_index", m_current_mission_index);
		m_missions_since_skip = SaveSystem.GetInt("Mission::snc_skip", m_missions_since_skip);
		m_mission_points = SaveSystem.GetInt("Mission::points", m_mission_points);

		foreach (MissionDescription mission in m_mission_descriptions)
		{
			mission.load_instance_data(scene);
		}

		m_gimmick_missions.load_instance_data(scene);
		// Seeds the achievement counter from the loaded total so later check_achievement calls
		// continue from it.
		m_mission_achievements.init(m_number_of_missions_completed);

		Player player = Player.get_instance();
		// Below the start level, the system waits for level_gained instead of resuming. With no
		// Player, missions resume at once.
		if (player && player.get_current_level() < m_level_missions_start)
		{
			player.register_level_gain_handler(level_gained);
		}
		else
		{
			// Resuming keeps the saved progress. start_mission would zero it.
			resume_mission(m_current_mission_index);
			m_mission_system_started = true;
		}
	}

	/// <summary>
	/// Has the mission system started.
	/// </summary>
	/// <returns>Whethe the mission system has started.</returns>
	public bool is_mission_system_started()
	{
		return m_mission_system_started;
	}
#endregion

#region Mission Points
	/// <summary>
	/// Get the current amount of mission points.
	/// </summary>
	/// <returns>The current amount of mission points.</returns>
	public int get_mission_points()
	{
		return m_mission_points;
	}

	/// <summary>
	/// Try to spend mission points
	/// </summary>
	/// <param name="points">The amount of points to try to spend.</param>
	/// <returns>Whether or not the player has enough mission points to spend.</returns>
	public bool try_spend_mission_points(int points)
	{
		// Negative points always pass and add to the balance.
		if (points <= m_mission_points)
		{
			m_mission_points -= points;

			if (m_mission_updated_delegate != null)
			{
				m_mission_updated_delegate();
			}
			return true;
		}
		return false;
	}
#endregion

#region Private Methods
	/// <summary>
	/// The callback when the player has gained a level.
	/// Start the mission if we reached the level at which missions start
	/// </summary>
	/// <param name="new_level">The player's new level.</param>
	private void level_gained(int new_level)
	{
		if (new_level >= m_level_missions_start)
		{
			// The first unlock uses start_mission, which zeroes the current progress.
			start_mission(m_current_mission_index);
			m_mission_system_started = true;

			GameUIManagerPaplinko game_ui = GameUIManagerPaplinko.get_instance_paplinko();
			if (game_ui)
			{
				game_ui.add_star_event(StarManager.HelpItemType.LEVEL_UP);
				game_ui.add_star_event(StarManager.HelpItemType.MISSION_TIP);
			}

			if (m_mission_system_initialized_delegate != null)
			{
				m_mission_system_initialized_delegate();
			}

			Player player = Player.get_instance();
			if (player)
			{
				// Unregistered once missions begin, so later level gains do not restart the
				// mission.
				player.unregister_level_gain_handler(level_gained);
			}
		}
	}

	/// <summary>
	/// Update the mission data version to the new version.
	/// </summary>
	/// <param name="old_version">The version of the save data.</param>
	private void update_version(float old_version)
	{
		// Set the new version!
		SaveSystem.SetFloat("Mission::version", MISSION_VERSION);
	}
#endregion
}
