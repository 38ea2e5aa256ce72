/*
 * A mystery box that, when hit, opens and cycles through spawned copies of its configured bonuses,
 * then settles on one chosen by weighted chance. init shows a one-time tip pointing at the box's
 * bucket and starts an idle jiggle that lasts until the box opens. activate_bonus_logic builds a
 * spinner holding the copies, picks the winner, registers delegates that hide or show the box on
 * panel changes, and starts cycle_through_bonuses. That coroutine floats and grows the spinner
 * while cycling, shows the winner and turns it into a popup. The popup callback runs
 * clean_up_coroutine, which hands off or resolves the winner and destroys everything else. A saved
 * counter, paired with a one-day timer, tracks how many boxes were collected in the current day.
 */
using UnityEngine;
using System.Collections;
using CoreTech;
using System;

public class BonusItemRandom : BonusItem
{
	/// <summary>
	/// Returns the saved count only while the daily timer has time left; once it runs out this
	/// reports 0, though the stored value is unchanged until the next collection.
	/// </summary>
	public static int TimesCollectedInTimeLimit
	{
		get
		{
			// If the day wrapped around, return 0
			TimeSpan ts = TimerManager.get_time_remaining(DAILY_CAP_TIMER_ID);
			if (ts.TotalSeconds > 0)
				return SaveSystem.GetInt(DAILY_CAP_TIMES_COLLECTED_ID);
			return 0;
		}
	}

	[System.Serializable]
	private class BonusWithChance
	{
		[SerializeField] public ItemPaplinko m_bonus = null;
		[SerializeField] public int m_percent_chance = 0;
	}

	[SerializeField] private float m_delay_before_float = 0f;
	[SerializeField] private float m_cycle_interval = 0.1f;
	[SerializeField] private float m_float_duration = 2.0f;
	/// <summary>
	/// Accumulates float time across frames and is never reset, so the spinner floats only once per
	/// box.
	/// </summary>
	private float m_float_timer;
	[SerializeField] private float m_cycle_display_time = 0.50f;
	[SerializeField] private float m_final_display_time = 0.5f;
	[SerializeField] private float m_idle_animation_interval = 10.0f;

	[SerializeField] private ParticleSystem m_open_particles;
	[SerializeField] private BonusWithChance[] m_possible_bonuses;
	/// <summary>
	/// Spawned copies parented to the spinner; after compaction, m_final_index and m_current_index
	/// index into this array.
	/// </summary>
	private BonusWithChance[] m_bonus_instances;
	private int m_final_index;
	private int m_current_index;
	private PackedSprite m_sprite;
	private GameObject m_spinner;

	/// <summary>
	/// The spinner starts at zero scale 1.5 above the bucket and ends at scale 0.75 at height 2.0.
	/// </summary>
	private Vector3 m_initial_spinner_scale = Vector3.zero;
	private Vector3 m_initial_spinner_offset = new Vector3(0f, 1.5f, 0f);
	private Vector3 m_final_spinner_scale = new Vector3(0.75f, 0.75f, 0.75f);
	private Vector3 m_final_spinner_offset = new Vector3(0f, 2.0f, 0f);
	/// <summary>
	/// Recomputed in cycle_through_bonuses from the start and end values and m_float_duration.
	/// </summary>
	private float m_spinner_speed = 1f;
	private float m_spinner_scale_speed = 1f;
	private Vector3 m_box_open_scale = new Vector3(1.50f, 1.10f, 1.00f);
	private Vector3 m_box_open_offset = new Vector3(-0.24f, 0.10f, 0f);
	/// <summary>
	/// Set when the box opens; this ends idle_animation_coroutine.
	/// </summary>
	private bool m_is_box_open = false;

	private const string DAILY_CAP_TIMER_ID = "BonusItemRandom:DailyCapTimer";
	private const string DAILY_CAP_TIMES_COLLECTED_ID = "BonusItemRandom:TimesCollectedInDay";
	
	//help text related
	private static bool s_is_first_bonus = false;

	public override void init(BonusManagerBase bonus_mgr)
	{
		m_sprite = GetComponent<PackedSprite>();
		if (m_sprite == null)
		{
			return;
		}
		
		//*help text*//
		int help_shown = SaveSystem.GetInt("BonusItemRandom::is_first", 1);
		// A saved value of 1 (the default) means the first-bonus tip was never shown. It is set to
		// 0 after the first init that gets here, even with no parent or no UI manager.
		if (help_shown == 1)//ok...we haven't seen the tutorial yet...
		{
			s_is_first_bonus = true;
			if (transform.parent)
			{
				// Reads the number after the parent name's first six characters. For example, a
				// parent whose name continues with "3" gives bucket 3, and then enum ordinal 2
				// after the 1-based to 0-based shift below. A non-numeric rest of the name makes
				// int.Parse throw.
				int bucket_number = int.Parse(transform.parent.gameObject.name.Substring(6));//get destination number
				StarManager.Destinations dest = (StarManager.Destinations)(bucket_number - 1);
				if (dest == StarManager.Destinations.BUCKET5)
				{
					dest = StarManager.Destinations.BUCKET4;//bucket 5 currently uses star manager value
				}
				else if (dest == StarManager.Destinations.BUCKET1)
				{
					dest = StarManager.Destinations.BUCKET2;//pocket 1 doesn't exist for first bonus, so redirect to hole 2
				}
				GameUIManagerPaplinko ui_man = GameUIManagerPaplinko.get_instance_paplinko();
				if (ui_man)
				{
					ui_man.display_help_message(HelpTipManager.HelpItemTypes.BONUS_APPEARED, dest, true);
				}
			}
			SaveSystem.SetInt("BonusItemRandom::is_first", 0);
		}

		StartCoroutine(idle_animation_coroutine());
	}

	protected override void activate_bonus_logic()
	{
		// The spinner is a sibling of the box under the same parent, so hiding and scaling the box
		// do not affect it.
		m_spinner = new GameObject();
		m_spinner.transform.parent = this.transform.parent;
		m_spinner.transform.localPosition = Vector3.zero;
		
		// Goes on only if at least one entry has a bonus prefab; otherwise the else branch removes
		// the box at once.
		if (Array.Exists(m_possible_bonuses, b => b != null && b.m_bonus != null))
		{
			m_bonus_instances = new BonusWithChance[m_possible_bonuses.Length];
			//initialize all our bonuses to displayed in our spinner
			//prime other data like our bonus instances
			//prime particle system
			//turn on our little treasure box
			//mask everything else off
			//do the shuffle
			//play the sound
			for (int i = 0; i < m_bonus_instances.Length; ++i)
			{
				// Null entries leave empty slots in m_bonus_instances, which are removed after
				// this loop.
				if (m_possible_bonuses[i] != null && m_possible_bonuses[i].m_bonus != null)
				{
					m_bonus_instances[i] = new BonusWithChance();
					m_bonus_instances[i].m_bonus = (ItemPaplinko)Instantiate(m_possible_bonuses[i].m_bonus);
					m_bonus_instances[i].m_bonus.transform.parent = m_spinner.transform;

					// The spinner sits at the parent's origin, so the box's local position places
					// each copy on the box, moved 0.1 along z.
					Vector3 new_location = this.transform.localPosition;
					new_location.z -= .1f;
					m_bonus_instances[i].m_bonus.transform.localPosition = new_location;
					m_bonus_instances[i].m_percent_chance = m_possible_bonuses[i].m_percent_chance;
				}
			}
			
			// Drops the empty slots left by unusable entries so the cycling and picking indices
			// stay contiguous.
			m_bonus_instances = Array.FindAll(m_bonus_instances, b => b != null);
			
			// Hides every renderer under the box, then re-enables only the box's own renderer so
			// its children stay hidden while it opens.
			UnityHelper.set_renderer_recursively(transform, false);
			GetComponent<Renderer>().enabled = true;
			transform.localScale = m_box_open_scale;
			transform.localPosition += m_box_open_offset;
			
			m_sprite.PlayAnim((int)MysteryBoxAnimationStates.OPENING);
			m_sprite.GetComponent<Renderer>().enabled = true;
			m_is_box_open = true;
			
			m_spinner.transform.localPosition += m_initial_spinner_offset;
			m_spinner.transform.localScale = m_initial_spinner_scale;
			
			// Weighted pick over [0, total). With weights 50, 30 and 20, the total is 100. A roll
			// of 65 misses the first band (0–49) and lands in the second (50–79), giving index 1.
			// If the total is 0, Range returns 0, no band matches and m_final_index keeps its
			// prior value.
			int total_percent = 0;
			for (int i = 0; i < m_bonus_instances.Length; ++i)
			{
				total_percent += m_bonus_instances[i].m_percent_chance;
			}
			int rand = UnityEngine.Random.Range(0, total_percent);
			int running_total = 0;
			for (int i = 0; i < m_bonus_instances.Length; ++i)
			{
				if (rand >= running_total &&
					rand < running_total + m_bonus_instances[i].m_percent_chance)
				{
					m_final_index = i;
					break;
				}
				running_total += m_bonus_instances[i].m_percent_chance;
			}
			//ensure that our first bonus is a darvin spill
			if (s_is_first_bonus == true)
			{
				// On the first box of the run, the winner is forced to the first copy with a
				// BonusItemBallSpill, if there is one. The flag is cleared either way.
				for (int i = 0; i < m_bonus_instances.Length; ++i)
				{
					if (m_bonus_instances[i].m_bonus.GetComponent<BonusItemBallSpill>())
					{
						m_final_index = i;
						break;
					}
				}
				s_is_first_bonus = false;
			}

			GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
			if (ui_manager != null)
			{
				// Hides the box and spinner while another panel is open and shows them again on
				// return to the main panel. clean_up_coroutine must unregister these same delegate
				// and panel pairs.
				ui_manager.register_panel_change_delegate(enable_all_renderers, GameUIManager.PanelChange.PANEL_MAIN);
				ui_manager.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_HELP);
				ui_manager.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_SHOP);
				ui_manager.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PRIZE);
				ui_manager.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PUZZLE);
				ui_manager.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_OPTIONS);
				ui_manager.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PUZZLE_MENU);
				ui_manager.register_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS);
			}

			SoundManagerPaplinko.play_sound_static(SoundItemPaplinko.SoundEnum.SOUND_BONUS_BOX_COLLECTED);
			
			StartCoroutine(cycle_through_bonuses());
		}
		else //we don't have any children, quit
		{
			// With nothing to show, the box is removed through the spawner; the daily counter
			// below still counts it.
			ItemBase bonus_item = gameObject.GetComponent< ItemBase >();
			SpawnerBase game_spawner = SpawnerBase.get_instance();
			if ( bonus_item && game_spawner )
			{
				game_spawner.destroy_object( bonus_item, true);
			}
		}

		// Increment the saved counter, checking the above timer to restart the count if it's the next day
		// Also set our timer if it hasn't been created yet ( basically, setter should be called once a day )
		int times_collected = SaveSystem.GetInt(DAILY_CAP_TIMES_COLLECTED_ID, 0);
		// While the day's timer is running the count goes up; otherwise the timer restarts one day
		// from now and the count restarts at 1. For example, the third box within the day stores
		// 3, and the first box after expiry stores 1.
		if (TimerManager.get_time_remaining(DAILY_CAP_TIMER_ID).TotalSeconds > 0)
			++times_collected;
		else
		{
			TimerManager.clear_timer(DAILY_CAP_TIMER_ID);
			TimerManager.add_date_timer(DAILY_CAP_TIMER_ID, DateTime.Now.Add(TimeSpan.FromDays(1f)), true);
			times_collected = 1;
		}
		SaveSystem.SetInt(DAILY_CAP_TIMES_COLLECTED_ID, times_collected);
	}
	
	private IEnumerator cycle_through_bonuses()
	{
		yield return new WaitForSeconds(m_delay_before_float);
		
		if (m_open_particles)
		{
			UnityHelper.set_renderer_recursively(m_open_particles.gameObject.transform, true);
			m_open_particles.Play(true);
		}
		
		// With the field defaults and a 2.0 second float, this is (2.0 - 1.5) / 2 = 0.25 units per
		// second up and (0.75 - 0) / 2 = 0.375 scale per second.
		m_spinner_speed = (m_final_spinner_offset.y - m_initial_spinner_offset.y) / m_float_duration;
		m_spinner_scale_speed = (m_final_spinner_scale.x - m_initial_spinner_scale.x) / m_float_duration;

		float cycle_timer = 0f;
		float cycle_display_timer = 0f;

		// First phase: while m_float_timer is within m_float_duration, the spinner rises and
		// grows. After that, cycle_display_timer runs until it passes m_cycle_display_time.
		// Cycling runs every m_cycle_interval through both phases, so the defaults give about 2.5
		// seconds of changes every 0.1 seconds.
		while (cycle_display_timer <= m_cycle_display_time)
		{
			cycle_timer += Time.deltaTime;
			if (cycle_timer >= m_cycle_interval)
			{
				change_active();
				cycle_timer = 0f;
			}
			if (m_float_timer <= m_float_duration)
			{
				m_spinner.transform.localPosition += new Vector3(0, m_spinner_speed, 0) * Time.deltaTime;
				m_spinner.transform.localScale += Vector3.one * m_spinner_scale_speed * Time.deltaTime;
				m_float_timer += Time.deltaTime;
			}
			else
			{
				cycle_display_timer += Time.deltaTime;
			}

			yield return new WaitForEndOfFrame();
		}

		// Snaps to the chosen copy and to the exact end transform, removing drift from the
		// per-frame accumulation.
		m_bonus_instances[m_current_index].m_bonus.gameObject.SetActive(false);
		m_current_index = m_final_index;
		m_bonus_instances[m_current_index].m_bonus.gameObject.SetActive(true);
		m_spinner.transform.localPosition = m_final_spinner_offset;
		m_spinner.transform.localScale = m_final_spinner_scale;
		
		yield return new WaitForSeconds(m_final_display_time);
		
		m_sprite.GetComponent<Renderer>().enabled = false;

		if (m_open_particles)
		{
			m_open_particles.Stop();
		}
		
		//show the popup completion of the mystery box and bonus
		BonusManagerPaplinko bonus_manager_paplinko = BonusManagerPaplinko.get_instance_paplinko();
		if (bonus_manager_paplinko != null)
		{
			// The destination defaults to CENTER. It becomes CENTER_LONG_WAIT the first time the
			// bonus manager sees this index, and CENTER_SHORT_WAIT whenever the reward popup can
			// show.
			PopUpDescriptions.DestinationLocations destination = PopUpDescriptions.DestinationLocations.CENTER;
			if (bonus_manager_paplinko.has_activated_random_bonus(m_current_index) == false)
			{
				bonus_manager_paplinko.set_random_bonus_active(m_current_index);
				destination = PopUpDescriptions.DestinationLocations.CENTER_LONG_WAIT;
			}
			if (MysteryRewardPopup.can_show())
			{
				destination = PopUpDescriptions.DestinationLocations.CENTER_SHORT_WAIT;
			}
			GameUIManagerPaplinko.get_instance_paplinko().make_object_into_popup(
					m_bonus_instances[m_current_index].m_bonus.gameObject, 
					PopUpDescriptions.PopUpMotions.GOTO_DESTINATION, 
					destination, 
					popup_destroyed,
					null);
		}
	}
	
	/// <summary>
	/// Uses m_spinner, which exists only after activation; it is registered for panel changes only
	/// then.
	/// </summary>
	private void disable_all_renderers()
	{
		UnityHelper.set_renderer_recursively(transform, false);
		UnityHelper.set_renderer_recursively(m_spinner.transform, false);
	}
	
	private void enable_all_renderers()
	{
		UnityHelper.set_renderer_recursively(transform, true);
		UnityHelper.set_renderer_recursively(m_spinner.transform, true);
	}
	
	private void change_active()
	{
		m_bonus_instances[m_current_index].m_bonus.gameObject.SetActive(false);
		// Wraps to 0 past the last copy.
		if (++m_current_index >= m_bonus_instances.Length)
		{
			m_current_index = 0;
		}
		m_bonus_instances[m_current_index].m_bonus.gameObject.SetActive(true);
	}

	/// <summary>
	/// Returns false so the popup system leaves the object alone; clean_up_coroutine handles
	/// disposal.
	/// </summary>
	private bool popup_destroyed(GameObject popup)
	{
		clean_up();
		return false; //no iTween destructs
	}
	
	private void clean_up()
	{
		StartCoroutine(clean_up_coroutine());
	}

	public IEnumerator clean_up_coroutine()
	{
		//ensure that our popup stuff is completed, first
		GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
		if (game_ui_manager)
		{
			game_ui_manager.unregister_panel_change_delegate(enable_all_renderers, GameUIManager.PanelChange.PANEL_MAIN);
			game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_HELP);
			game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_SHOP);
			game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PRIZE);
			game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PUZZLE);
			game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_OPTIONS);
			game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_PUZZLE_MENU);
			game_ui_manager.unregister_panel_change_delegate(disable_all_renderers, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS);
			// Waits for the main panel so the reward is shown or applied only once the player is
			// back in play.
			while (!game_ui_manager.is_main_panel_current_and_active())
			{
				yield return new WaitForEndOfFrame();
			}
		}
		
		// Either gives the winner to the reward popup or resolves it at once. When resolving, it
		// first sets DO_NOTHING and passes MysteryBox as the collect source.
		if (MysteryRewardPopup.can_show())
		{
			PopUpContainer.get_instance().MysteryRewardPopup.show_popup(m_bonus_instances[m_current_index].m_bonus);
		}
		else if (m_bonus_instances[m_current_index].m_bonus)
		{
			ItemBase.DestroyBehavior original_behavior = m_bonus_instances[m_current_index].m_bonus.get_destruction_behavior();
			m_bonus_instances[m_current_index].m_bonus.set_destruction_behavior(ItemBase.DestroyBehavior.DO_NOTHING);
			m_bonus_instances[m_current_index].m_bonus.resolve_object(false, ItemBase.ItemCollectSource.MysteryBox); //self-destruct
			//if we have set it to DO_NOTHING, and we don't have a destination, destroy the bonus
			if (m_bonus_instances[m_current_index].m_bonus.has_destination() == false && original_behavior == ItemBase.DestroyBehavior.DO_NOTHING)
			{
				Destroy(m_bonus_instances[m_current_index].m_bonus.gameObject);
			}

		}

		// Save off the index of our final instance to add as a child of mystery box
		if (m_bonus_instances[m_current_index].m_bonus.gameObject != null)
		{
			m_bonus_instances[m_current_index].m_bonus.gameObject.transform.parent = transform.parent;
		}
		for (int i = 0; i < m_bonus_instances.Length; ++i)
		{
			if (i != m_current_index)
			{
				Destroy(m_bonus_instances[i].m_bonus.gameObject);
			}
		}
		ItemBase item = gameObject.GetComponent<ItemBase>();
		SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
		if (item && spawner)
		{
			// Removes the box and clears its bucket through the spawner before the spinner is
			// destroyed.
			spawner.destroy_object_and_clear_bucket(item, true);
		}
		if (m_spinner != null)
		{
			Destroy(m_spinner);
		}
	}

	public IEnumerator idle_animation_coroutine()
	{		//Make it so it jiggles a bit
		// Repeats the idle animation every m_idle_animation_interval until m_is_box_open is set.
		while (m_is_box_open == false)
		{
			m_sprite.PlayAnim((int)MysteryBoxAnimationStates.IDLE);
			yield return new WaitForSeconds(m_idle_animation_interval);
		}
	}
	
	///Debug only
	public static void debug_reset_mystery_box_cap()
	{
		// Does nothing outside debug builds; otherwise it clears the timer and count so the next
		// collection restarts the day.
		if (!Debug.isDebugBuild)
			return;
		TimerManager.clear_timer(DAILY_CAP_TIMER_ID);
		SaveSystem.SetInt(DAILY_CAP_TIMES_COLLECTED_ID, 0);
	}

}
