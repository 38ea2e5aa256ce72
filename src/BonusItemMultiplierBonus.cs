using UnityEngine;

public class BonusItemMultiplierBonus : BonusItem
{
	[SerializeField] float m_multiplier_increase_amount = 1.0f;

	//OVERRIDES
	//********************************************************************
	protected override void activate_bonus_logic()
	{
		//tell paplinko to increase multiplier by x amount
		GamePaplinko paplinko = GamePaplinko.get_instance_paplinko();
		if (paplinko)
		{
			// Adds a fixed amount, e.g. 1.0 turns a x2 multiplier into x3.
			paplinko.add_to_score_multiplier(m_multiplier_increase_amount, true);
		}
	}

	/// <summary>
	/// The text is the raw float, so 1.0 shows as "1".
	/// </summary>
	public override string get_trade_in_text(int trade_in_tier)
	{
		//tier is irrelevant to this bonus
		return m_multiplier_increase_amount.ToString();
	}
}
