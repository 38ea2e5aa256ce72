/*
 * Handles the free-consumables button. When the UI manager exists, it either opens the in-app
 * purchase panel (if the platform flag is set) or, if there is an internet connection, shows an
 * incentivized ad for the serialized placement.
 */
using UnityEngine;

public class FreeConsumablesButton : MonoBehaviour 
{
    public static event System.Action on_free_consumables_pressed_event;

    [SerializeField] private IncentivizedManager.IncentivizedPlacements m_placement;

	public void show_free_consumables ()
	{
		GameUIManagerPaplinko game_ui_instance = GameUIManagerPaplinko.get_instance_paplinko();
        if (game_ui_instance != null)
        {
            if (Platforms.IsAmazonUnlocked)
            {
                game_ui_instance.switch_to_iap_panel();
            }
            else if (!game_ui_instance.check_and_display_no_internet_connection_message())
            {
                IncentivizedManager.show_incentivized(m_placement);
            }
        }

        // Listeners are notified even when no UI manager instance was found.
        if (on_free_consumables_pressed_event != null)
        {
            on_free_consumables_pressed_event();
        }
	}
}
