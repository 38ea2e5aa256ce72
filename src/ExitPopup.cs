/*
 * Shows a modal exit confirmation that pauses the game, hides the banner ad and marks a popup
 * open, and dismissing it reverses this unless a quit is underway. check_for_quit, when the popup
 * is visible, sets the quitting flag, darkens the screen and quits through the ad system's
 * interstitial path or directly. If the ad system raises its quit-cancelled event, cancel_quit
 * clears the flag and dismisses normally.
 */
using UnityEngine;

public class ExitPopup : MonoBehaviour 
{
    [SerializeField]
    private AudioSource m_show_popup_audio;

    private bool m_can_quit;
    /// <summary>
    /// While true, dismiss_popup leaves the game paused, the banner hidden and the blackout screen
    /// shown.
    /// </summary>
    private bool m_quitting;

    [SerializeField]
    private GameObject m_black_out_screen;


    public void quit_game()
    {
        dismiss_popup();

        // cancel_quit removes this handler again when the ad system reports the quit was
        // cancelled.
        AdSystem.OnInterstitialQuitCancelledEvent += cancel_quit;

        if (AdSystemForPaplinko.can_show_interstitial(AdSystemForPaplinko.InterstitialPlacements.GameQuit))
        {
            AdSystem.quit_game();
        }
        else
        {
            Application.Quit();
        }
    }

    public bool check_for_quit() 
    {
        // A quit only happens while the popup is already showing; otherwise this does nothing and
        // returns false.
        if (gameObject.activeInHierarchy) 
        {
            m_quitting = true;

            darken_screen();
            quit_game();
            return true;
        }
        return false;
    }

    public void show_popup()
    {
        // Stays inert until set_can_quit(true) has been called.
        if (m_can_quit)
        {
            if (m_show_popup_audio != null)
            {
                m_show_popup_audio.Play();
            }

            GamePaplinko game = GamePaplinko.get_instance_paplinko();
            if (game)
            {
                game.pause_game();
            }

            gameObject.SetActive(true);

            GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
            if (ui_manager)
            {
                AdSystem.hide_banner();
                ui_manager.set_consider_main_panel_active(false);
                ui_manager.set_pop_up_open(true);
            }
        }
    }

    public void dismiss_popup()
    {
        GamePaplinko game = GamePaplinko.get_instance_paplinko();
        if (game && !m_quitting) 
        {
            game.unpause_game();
        }

        gameObject.SetActive(false);

        GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if (ui_manager)
        {
            if (!m_quitting)
            {
                ui_manager.show_ad_banner();
                ui_manager.set_consider_main_panel_active(true);
                
                if (m_black_out_screen)
                {
                    m_black_out_screen.SetActive(false);
                }
            }
            // Cleared in both cases, so the UI manager no longer treats a popup as open.
            ui_manager.set_pop_up_open(false);
        }
    }

    public void set_can_quit(bool can_quit)
    {
        m_can_quit = can_quit;
    }

    public void darken_screen()
    {
        if (m_black_out_screen)
        {
            m_black_out_screen.SetActive(true);
        }
    }

    public void cancel_quit()
    {
        AdSystem.OnInterstitialQuitCancelledEvent -= cancel_quit;

        m_quitting = false;
        dismiss_popup();
    }
}
