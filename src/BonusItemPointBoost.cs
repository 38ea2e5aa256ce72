/*
 * Timed bonus that sets the game's bonus score multiplier to m_temporary_multiplier_amount, tints
 * peg score pop-ups green and shows a UI timer, then on expiry sets the multiplier to 1.0 and
 * clears the tint. Its remaining time lives in a static field shared by every instance of this
 * class.
 */
using UnityEngine;

public class BonusItemPointBoost : BonusItemTimedBonus 
{
	[SerializeField] private float m_temporary_multiplier_amount = 2.0f;

	private static float s_point_boost_timer = 0;

	protected override float m_timer
	{
		get { return s_point_boost_timer; }
		set { s_point_boost_timer = value; }
	}

	protected override string m_save_string_id
	{
		get 
		{ 
			return "::bi_pb::"; 
		}
	}

	public override void turn_on_bonus()
	{
		if(GamePaplinko.get_instance_paplinko() != null)
		{
			GamePaplinko.get_instance_paplinko().set_bonus_score_multiplier(m_temporary_multiplier_amount);
		}
		
		if(GameUIManagerPaplinko.get_instance_paplinko() != null)
		{
			GameUIManagerPaplinko.get_instance_paplinko().addTimer(get_remaining_time, "Point Boost");
		}
		if(PeggleManager.get_instance())
		{
			PeggleManager.get_instance().set_peggle_score_text_color(PopUpManager.FontColors.GREEN);
		}

		base.turn_on_bonus();
	}

	public override void turn_off_bonus()
	{
		if(GamePaplinko.get_instance_paplinko() != null)
		{
			// Sets 1.0 rather than restoring any earlier multiplier value.
			GamePaplinko.get_instance_paplinko().set_bonus_score_multiplier(1.0f);
		}
		
		if(PeggleManager.get_instance())
		{
			PeggleManager.get_instance().set_peggle_score_text_color(PopUpManager.FontColors.NONE);
		}
	}
}
