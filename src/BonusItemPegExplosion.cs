/*
 * Timed bonus that raises the number of special pegs in the scene, spawns them at a fixed interval
 * and flags the peg manager's special-peg timing as modified, then undoes this when the countdown
 * ends. The count present before the bonus is kept in m_initial_special_pegs so turn_off_bonus can
 * restore it, while the cooldown is reset by the manager rather than set back to a stored value.
 */
using UnityEngine;

public class BonusItemPegExplosion : BonusItemTimedBonus
{
	[SerializeField] private int m_num_of_special_pegs = 8;
	[SerializeField] private float m_time_between_spawns = 0.5f;

	/// <summary>
	/// Written only in turn_on_bonus, before the count is overwritten; stays 0 if no peg manager
	/// existed then.
	/// </summary>
	private int m_initial_special_pegs;

	private static float s_timer = 0;

	protected override float m_timer
	{
		get { return s_timer; }
		set { s_timer = value; }
	}

	protected override string m_save_string_id
	{
		get 
		{ 
			return "::bi_pe::"; 
		}
		set {}
	}

	public override void turn_on_bonus()
	{
		PeggleManager peggle_mgr = PeggleManager.get_instance();
		if(peggle_mgr != null)
		{
			m_initial_special_pegs = peggle_mgr.get_special_peggles_in_scene();

			peggle_mgr.set_special_peggles_in_scene(m_num_of_special_pegs);
			peggle_mgr.instantiate_special_peggles(m_num_of_special_pegs, m_time_between_spawns);
			peggle_mgr.set_special_peggle_cooldown(m_time_between_spawns);
			peggle_mgr.set_special_peg_time_being_modded(true);
		}

		if(GameUIManagerPaplinko.get_instance_paplinko() != null)
		{
			GameUIManagerPaplinko.get_instance_paplinko().addTimer(get_remaining_time, "Special Pegs");
		}

		base.turn_on_bonus();
	}

    public override void turn_off_bonus()
	{
		PeggleManager peggle_mgr = PeggleManager.get_instance();
		if(peggle_mgr != null)
		{
			//turn_off the special pegs crazy fun
			peggle_mgr.set_special_peg_time_being_modded(false);
			peggle_mgr.set_special_peggles_in_scene(m_initial_special_pegs);

			//reset the cooldown to its natural state
			peggle_mgr.reset_special_peggle_cooldown();
		}
	}
}
