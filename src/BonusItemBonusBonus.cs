/*
 * On activation, raises the game's score multiplier by a configured amount through the game
 * singleton, when one exists.
 */
using UnityEngine;

public class BonusItemBonusBonus : BonusItem 
{
	[SerializeField] private float m_multiplier_increase_amount = 1.5f;

    protected override void activate_bonus_logic()
    {
		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko)
		{
			game_paplinko.add_to_score_multiplier(m_multiplier_increase_amount, true);
		}
    }
}
