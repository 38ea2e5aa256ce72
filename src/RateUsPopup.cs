/*
 * Shows a rate-the-app prompt, gated by can_show_rate_us on connectivity, saved flags, a show
 * limit and player level. While it is visible the game is paused and the UI manager records an
 * open popup; dismiss undoes both, and every button path ends there. Static events report which
 * choice closed it.
 */
using System;
using UnityEngine;

public class RateUsPopup : MonoBehaviour
{
	private const string TIMES_SHOWN_KEY = "RateUs::TimesShown";
	private const string POPUP_CLICKED_KEY = "RateUs::PopupClicked";
	private const string DONT_ASK_AGAIN_KEY = "RateUs::DontAskClicked";

	[SerializeField] private GameObject m_default_layout;
	[SerializeField] private GameObject m_dont_ask_again_layout;
	[SerializeField] private GameObject m_dont_ask_again_checkmark;

	private bool m_dont_ask_again;

	public static event Action s_rate_us_dismissed_event;
	public static event Action s_rate_us_clicked_event;
	public static event Action s_rate_us_dont_ask_clicked_event;

	private void Awake()
	{
		if (m_default_layout != null) {
			m_default_layout.SetActive(!ABVariables.RATE_US_DONT_ASK_ENABLED.Value);
		}

		if (m_dont_ask_again_layout != null) {
			m_dont_ask_again_layout.SetActive(ABVariables.RATE_US_DONT_ASK_ENABLED.Value);
		}
	}
	
	public void show_popup()
	{
		if (can_show_rate_us()) {
			var game = GamePaplinko.get_instance_paplinko();
			if (game != null) {
				game.pause_game();
			}

			gameObject.SetActive(true);

			var ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
			if (ui_manager != null) {
				ui_manager.set_consider_main_panel_active(false);
				ui_manager.set_pop_up_open(true);
			}
			
			// Counts actual shows: with a limit of 3, the fourth call finds 3 <= 3 and is refused.
			int times_shown = SaveSystem.GetInt(TIMES_SHOWN_KEY, 0);
			SaveSystem.SetInt(TIMES_SHOWN_KEY, times_shown + 1);
		}
	}

	public static bool can_show_rate_us()
	{
		// We don't want the user to see this dialog unless in a proper state
		if (!NetworkStateManager.isConnected) {
			return false;
		}

		if (SaveSystem.GetBool(POPUP_CLICKED_KEY, false)) {
			return false;
		}

		if (ABVariables.RATE_US_DONT_ASK_ENABLED.Value) {
			if(SaveSystem.GetBool(DONT_ASK_AGAIN_KEY, false)) {
				return false;
			}
		}

		// A negative limit means no cap on how often it appears.
		if(ABVariables.RATE_US_TIMES_TO_SHOW.Value >= 0
		   && ABVariables.RATE_US_TIMES_TO_SHOW.Value <= SaveSystem.GetInt(TIMES_SHOWN_KEY, 0))
		{
			return false;
		}

		var player = Player.get_instance();
		// With no player instance the level check is skipped.
		if (player != null && player.get_current_level() < ABVariables.RATE_US_ACTIVATE_LEVEL.Value) {
			return false;
		}

		return true;
	}

	public void dismiss_pressed()
	{
		// The checkmark is only a toggle; "don't ask" is saved only when the popup is dismissed
		// while it is checked.
		if(!m_dont_ask_again) {

			if (s_rate_us_dismissed_event != null) {
				s_rate_us_dismissed_event();
			}
		} else
		{
			if(s_rate_us_dont_ask_clicked_event != null) {
				s_rate_us_dont_ask_clicked_event();
			}

			SaveSystem.SetBool(DONT_ASK_AGAIN_KEY, true);
		}

		dismiss();
	}

	public void rate_us_pressed()
	{
		var ui_manager = GameUIManager.get_instance();
		// With no connection the popup closes without saving the clicked flag, so it can show
		// again later.
		if(ui_manager != null && ui_manager.check_and_display_no_internet_connection_message()) {
			dismiss();
			return;
		}

		// Saved before opening the store link, so can_show_rate_us returns false from now on.
		SaveSystem.SetBool(POPUP_CLICKED_KEY, true);

		if(s_rate_us_clicked_event != null) {
			s_rate_us_clicked_event();
		}

		Application.OpenURL(URLData.Instance.get_url_by_app_type(AppType.RATE));
		
		dismiss();
	}

	public void dont_ask_again_pressed()
	{
		// Each press flips the choice, so pressing twice leaves it unchecked.
		m_dont_ask_again = !m_dont_ask_again;

		if (m_dont_ask_again_checkmark != null) {
			m_dont_ask_again_checkmark.SetActive(m_dont_ask_again);
		}
	}

	public void dismiss()
	{
		var game = GamePaplinko.get_instance_paplinko();
		if (game != null) {
			game.unpause_game();
		}

		gameObject.SetActive(false);

		var ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
		if (ui_manager != null) {
			ui_manager.set_consider_main_panel_active(true);
			ui_manager.set_pop_up_open(false);
		}
	}
}
