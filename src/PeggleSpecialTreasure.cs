/*
 * On hit, adds m_currency_to_give bonus currency to the player and shows a yellow pop-up of that
 * amount, which travels to the currency location. When the pop-up finishes, pop_up_complete
 * refreshes the bonus currency display. Normal peg hit handling runs afterwards.
 */
using UnityEngine;

public class PeggleSpecialTreasure : PeggleSpecialBase
{
	[SerializeField]
	private int m_currency_to_give = 5;

	protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
	{
		Player player = Player.get_instance();
		if (player)
		{
			player.change_current_bonus_currency(m_currency_to_give, false, true, false);
		}

		GameUIManager game_ui_manager = GameUIManager.get_instance();
		if (game_ui_manager)
		{
			game_ui_manager.display_text_pop_up(m_currency_to_give.ToString(), PopUpManager.FontColors.YELLOW, gameObject.transform.position, PopUpDescriptions.PopUpMotions.CURRENCY_COLLECTED, PopUpDescriptions.DestinationLocations.NONE, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION, PopUpDescriptions.DestinationLocations.CURRENCY, pop_up_complete);
		}

		base.do_hit_logic(paplinko_ball);
	}

	private void pop_up_complete()
	{
		Player player = Player.get_instance();
		if (player != null)
		{
			player.update_bonus_currency_display();
		}
	}
}
