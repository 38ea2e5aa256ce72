using UnityEngine;

public class HelpButton : MonoBehaviour
{
	private const string HELP_URL = "http://www.dalratec.example/index.php?mid=Paplinko_help";
	
	public void open_help_menu()
	{
		// Offline, a no-connection message is shown instead of opening the browser.
		if (NetworkStateManager.isConnected)
		{
			// Open up the Help in the browser.
			Application.OpenURL(HELP_URL);			
		}
		else
		{
			GameUIManagerPaplinko game_ui_manager_paplinko = GameUIManagerPaplinko.get_instance_paplinko();
			
			if (game_ui_manager_paplinko)
			{
				// If there is already a popup being displayed, don't display no internet connection popup.
				if (game_ui_manager_paplinko.is_pop_up_open())
				{
					// Only one popup at a time; the no-connection message is dropped rather than
					// stacked.
					return;
				}
				
				game_ui_manager_paplinko.check_and_display_no_internet_connection_message();
			}
		}
	}
}
