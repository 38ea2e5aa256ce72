using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// This class is a singleton that holds references to all bonus items
/// in the game. It also is the interface for obtaining references to these
/// items as well as activating them.
/// </summary>
public class BonusManagerPaplinko : BonusManagerBase 
{
	#region Member Variables

	/// <summary>
	/// Holds the indices 0 to m_number_of_random_bonuses - 1 that have been used; stays null until
	/// load_instance_data runs.
	/// </summary>
	private List<int> m_random_bonuses = null; // Keeps track of which bonuses are attached to which buckets through save

	[SerializeField]
	private int m_number_of_random_bonuses = 5;

	#endregion

	#region Unity

	public BonusManagerPaplinko ()
	{
	}

	#endregion

	#region Singleton

	public static BonusManagerPaplinko get_instance_paplinko()
	{
		return BonusManagerBase.get_instance() as BonusManagerPaplinko;
	}

	#endregion

	#region BonusManagerBase implementation

	public override void update(GameUIManager game_ui_manager)
	{
	}

	protected override void init_all_game_specific_bonuses()
	{
	}

	protected override bool can_activate_power()
	{
		// Paplinko checks can no longer be performed here - There are times when a bonus should not be activatable if you target it via touch, but should be via some other means. Tying it to this function
		// would be a problem because then we would not be able to target one with touch when this flag is false
		// ie - 2 Bonu Buckets Per Cycle is only clickable on the main screen, but should be deployable after the character dies
		return true;
	}

	public override bool activate_bonus(BonusItem bonus_item)
	{
		Player player = Player.get_instance();
		if (player != null)
		{
			MetricsManager metrics_manager = Singleton<MetricsManager>.Instance;

			Dictionary<string, string> event_params = new Dictionary<string, string>();

			// A null name is logged as empty, because a null dictionary value would make the event
			// data unreliable.
			event_params.Add("Name", bonus_item.get_name() ?? string.Empty);

			metrics_manager.track_event(new MetricEventData("Used", "Power", event_params), MetricsLevel.BONUS);
		}

		// Passes false for the power check, so only the logging is added here.
		return base.activate_bonus(bonus_item);
	}

	public bool has_activated_random_bonus(int i)
	{
		return m_random_bonuses.Contains(i);
	}

	public void set_random_bonus_active(int i)
	{
		// Duplicates are not filtered; they just rewrite the same key on save.
		m_random_bonuses.Add(i);
	}

	#endregion

	#region Save System
	
	public override void save_instance_data(int scene)
	{
		base.save_instance_data(scene);

		foreach (var random_bonus in m_random_bonuses)
		{
			// Only used indices are written, and as 1; unused ones are never cleared, so a key set
			// earlier still reads as used on load.
			SaveSystem.SetInt("s" + scene + "::BMP::bonus_" + random_bonus, 1);
		}
	}

	public override void load_instance_data(int scene)
	{
		base.load_instance_data(scene);

		// Rebuilt from scratch, so any indices added before loading are discarded.
		m_random_bonuses = new List<int>(m_number_of_random_bonuses);

		for (int i = 0; i < m_number_of_random_bonuses; i++)
		{
			// Reads only indices below m_number_of_random_bonuses; for example, with 5, a saved
			// bonus_7 is ignored.
			if (SaveSystem.GetInt("s" + scene + "::BMP::bonus_" + i, 0) != 0)
			{
				m_random_bonuses.Add(i);
			}
		}
	}
	
	#endregion
}
