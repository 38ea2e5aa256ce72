/*
 * Builds an options pop-up whose sound, notification and help switches mirror the current settings
 * and flip them when pressed, plus a version label. init reads each setting once, sets the
 * matching switch to "On" or "Off", and points the switch at one of the toggle methods on this
 * component by name. Each toggle method then changes the setting and reads it back to set the
 * switch again. open_options_menu and close_options_menu show or hide the object, set the shared
 * pop-up state on the UI manager and pause or resume the game, so they work as a pair.
 */
using UnityEngine;
using System;

public class OptionsScreen : MonoBehaviour
{

#region Serialized Unity Fields
    [SerializeField] private UIStateToggleBtn m_music_switch = null;

    [SerializeField] private UIStateToggleBtn m_sound_switch = null;

    [SerializeField] private UIStateToggleBtn m_notifications_switch = null;

    [SerializeField] private UIStateToggleBtn m_help_switch = null;

    [SerializeField] private TextMesh m_version_text = null;
#endregion

#region Member Variables
    /// <summary>
    /// Kept from init for toggle_help_on_off, which does nothing while this is still null.
    /// </summary>
    HelpTipManager m_help_tip_manager = null;
#endregion

#region Functions
    /// <summary>
    /// Inits.
    /// </summary>
    /// <param name="game">Game.</param>
    /// <param name="help_tip_manager">Help tip manager.</param>
    public void init(GameBase game, HelpTipManager help_tip_manager)
    {
        // A null or destroyed manager is ignored, which leaves any earlier one in place.
        if(help_tip_manager)
        {
            m_help_tip_manager = help_tip_manager;
        }

        SoundManagerPaplinko sound_manager = SoundManagerPaplinko.get_instance();
        if(sound_manager && m_sound_switch)
        {
            if(sound_manager.is_sound_on())
            {
                m_sound_switch.SetToggleState("On");
            }
            else
            {
                // Only the off branch sets the default state index to 1; the on branch keeps
                // whatever default the inspector set.
                m_sound_switch.defaultState = 1;
                m_sound_switch.SetToggleState("Off");	
            }
            // The string names a method on this component and has to match toggle_sound_on_off
            // exactly.
            m_sound_switch.methodToInvoke = "toggle_sound_on_off";
            m_sound_switch.scriptWithMethodToInvoke = this;
        }

        if(m_notifications_switch)
        {
            if(NotificationsManager.are_notifications_on())
            {
                m_notifications_switch.SetToggleState("On");
            }
            else
            {                
                m_notifications_switch.defaultState = 1;
                m_notifications_switch.SetToggleState("Off");   
            }
            m_notifications_switch.methodToInvoke = "toggle_notifications_on_off";
            m_notifications_switch.scriptWithMethodToInvoke = this;
        }

        if(m_help_switch && m_help_tip_manager)
        {
            // m_help_tip_manager is only assigned when init got a non-null manager, so the help
            // switch is only set up while it is present.
            if(m_help_tip_manager.helptips_enabled())
            {
                m_help_switch.SetToggleState("On");
            } 
            else
            {
                m_help_switch.defaultState = 1;
                m_help_switch.SetToggleState("Off");
            }
            m_help_switch.methodToInvoke = "toggle_help_on_off";
            m_help_switch.scriptWithMethodToInvoke = this;
        }

        // With no version label the method stops here, after every switch has already been set up.
        if(m_version_text == null)
            return;

        // For example, Version "1.2" and Revision 7 give the text "v1.2.7".
        m_version_text.text = "v" + AppInfo.Instance.Version + "." + AppInfo.Instance.Revision;
    }

    public void toggle_gc_local_alerts()
    {
        
    }

    /// <summary>
    /// Toggle notifications button.
    /// </summary>
    public void toggle_notifications_on_off()
    {
        // The switch is set from the state read back after toggling, not from an assumed new
        // value, so it matches what the manager reports.
        NotificationsManager.toggle_notifications();
        if(NotificationsManager.are_notifications_on())
        {
            m_notifications_switch.SetToggleState("On");
        }
        else
        {
            m_notifications_switch.SetToggleState("Off");
        }
    }

    /// <summary>
    /// Toggle sound button.
    /// </summary>
    public void toggle_sound_on_off()
    {
        SoundManagerPaplinko sound_manager = SoundManagerPaplinko.get_instance();

        if(sound_manager == null)
            return;

        sound_manager.toggle_sound();

        if(sound_manager.is_sound_on())
        {
            m_sound_switch.SetToggleState("On");
        }
        else
        {
            m_sound_switch.SetToggleState("Off");
        }
    }
	
	public void toggle_help_on_off()
	{
        if(!m_help_tip_manager)
            return;

        // Flips the stored flag by reading it and writing back the opposite.
        m_help_tip_manager.set_help_tips_enabled(!m_help_tip_manager.helptips_enabled());   
		
		if(m_help_tip_manager.helptips_enabled())
		{
			m_help_switch.SetToggleState("On");
		}
		else
		{
			m_help_switch.SetToggleState("Off");
		}
	}

    /// <summary>
    /// Toggle music button.
    /// </summary>
    public void toggle_music_on_off()
    {
        SoundManagerPaplinko sound_manager = SoundManagerPaplinko.get_instance();

        if(sound_manager == null)
            return;

        // Only the music setting changes here; no switch is updated.
        sound_manager.toggle_music();
    }

    /// <summary>
    /// Opens the options menu.
    /// </summary>
    public void open_options_menu()
    {
        GameUIManagerPaplinko ui_mgr = GameUIManagerPaplinko.get_instance_paplinko();

        if(ui_mgr)
        {
            // Returns without opening while another pop-up is showing, so two pop-ups never stack
            // through this path.
            if(ui_mgr.is_pop_up_open())
                return;

            ui_mgr.dismiss_pop_up_menu();
            // Tells the UI manager the main panel is not in front while this menu is open;
            // close_options_menu sets it back.
            ui_mgr.set_consider_main_panel_active(false);
            ui_mgr.set_pop_up_open(true);
        }

        // With no UI manager the menu still opens and the game still pauses.
        gameObject.SetActive(true);

        GameBase game = GameBase.get_instance();
        if(game)
        {
            game.pause_game();
        }
    }

    /// <summary>
    /// Closes the options menu.
    /// </summary>
    public void close_options_menu()
    {
        // Hides first, then undoes the main-panel and pop-up flags that open_options_menu set.
        gameObject.SetActive(false);

        GameUIManager ui_mgr = GameUIManager.get_instance();

        if(ui_mgr)
        {
            ui_mgr.set_consider_main_panel_active(true);
            ui_mgr.set_pop_up_open(false);
        }

        GameBase game = GameBase.get_instance();
        if(game)
        {
            game.unpause_game();
        }
    }
#endregion
}
