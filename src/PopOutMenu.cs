using UnityEngine;

/// <summary>
/// Timed drop-down menu that pauses the game while open and shows badges for new prizes, puzzles
/// and achievements.
/// </summary>
[RequireComponent(typeof(UIPanelManager))]
public class PopOutMenu : MonoBehaviour
{
#region Serialized Unity Fields
    [SerializeField] private UIPanelManager m_main_panel_manager = null;

    [SerializeField] private UIButton m_button = null;
	
	[SerializeField] private GameObject[] m_description_help_text_meshes = null;

	[SerializeField] private PackedSprite m_puzzle_locked = null;

    [SerializeField] private AudioSource m_open_sound = null;

    [SerializeField] private AudioSource m_close_sound = null;
    
    [SerializeField] private GameObject m_prize_button_notification = null;

    [SerializeField] private GameObject m_puzzle_button_notification = null;

	[SerializeField] private GameObject m_achievement_button_notification = null;
    
    [SerializeField] private GameObject m_dropdown_menu_button_notification = null;

    [SerializeField] private string m_panel_name = "PopoutMenuPanel";

    /// <summary>
    /// Seconds the menu stays open before it closes by itself. The countdown only runs while the
    /// main panel is current and active.
    /// </summary>
    [SerializeField] private float m_wait_time = 5f;

	/// <summary>
	/// Once the player has made more than this many runs, the description help texts are destroyed
	/// in init.
	/// </summary>
	[SerializeField] private int m_times_to_show_descriptions = 4;

#endregion

#region Member Variables
    private bool m_prize_notification_waiting;
    private bool m_puzzle_notification_waiting;
	private bool m_achievement_notification_waiting;

    private UIPanelManager m_menu_manager;

    private bool m_menu_open = false;

    private float m_time_until_close = 0f;



    private GameUIManager m_game_ui_mgr;

    private PrizesScreen m_prizes_screen;

    private PuzzleUIManager m_puzzle_ui_manager;

    /// <summary>
    /// Multicast delegates built in init. They stay null when no game is given, which is why every
    /// call checks for null.
    /// </summary>
    private GameBase.NoArgumentDelegate m_enable_game;

    private GameBase.NoArgumentDelegate m_disable_game;

#endregion

#region Functions
    public enum PopOutMenuButtonType
    {
        PRIZES = 0,
        PUZZLES,
		ACHIEVEMENTS,
        OPTIONS,
        HELP
    }

    /// <summary>
    /// Init the specified game, game_ui_mgr, prizes_screen and puzzle_ui_manager.
    /// </summary>
    /// <param name="game">Game.</param>
    /// <param name="game_ui_mgr">Game user interface manager.</param>
    /// <param name="prizes_screen">Prizes screen.</param>
    /// <param name="puzzle_ui_manager">Puzzle user interface manager.</param>
    public void init(GameBase game, GameUIManager game_ui_mgr, PrizesScreen prizes_screen, PuzzleUIManager puzzle_ui_manager)
    {

        if(game_ui_mgr)
        {
            m_game_ui_mgr = game_ui_mgr;
            // Any panel change that is not a sub-panel hides this menu at once.
            m_game_ui_mgr.register_panel_change_delegate(hide_popup_menu, GameUIManager.PanelChange.PANEL_ALL_NOT_SUB); 
        }
        
		// m_button must be assigned, or this throws.
		m_button.AddInputDelegate(menu_button_delegate);

        m_menu_manager = gameObject.GetComponent<UIPanelManager>();

        if(game)
        {
            m_enable_game += game.enable_game_input;
            m_enable_game += game.unpause_game;

            m_disable_game += game.disable_game_input;
            m_disable_game += game.pause_game;

			if(game.get_number_of_runs() > m_times_to_show_descriptions)
			{
				// m_description_help_text_meshes must be non-null when the run count passes the
				// limit.
				for(int i = 0; i < m_description_help_text_meshes.Length; ++i)
				{
					GameObject.Destroy(m_description_help_text_meshes[i]);
				}
			}

        }
	
        m_puzzle_ui_manager = puzzle_ui_manager;

        m_prizes_screen = prizes_screen;
    }

    /// <summary>
    /// Sets the main panel active.
    /// </summary>
    private void set_main_panel_active()
    {
        if(m_game_ui_mgr)
        {
            m_game_ui_mgr.set_consider_main_panel_active(true);   
        }

    }

    /// <summary>
    /// Sets the main panel inactive.
    /// </summary>
    private void set_main_panel_inactive()
    {
        if(m_game_ui_mgr)
        {
            m_game_ui_mgr.set_consider_main_panel_active(false);   
        }

    }	

    /// <summary>
    /// Button handling.
    /// </summary>
    /// <param name="ptr">POINTER_INFO.</param>
    private void menu_button_delegate(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            // Taps pass false, so the click sound is not played here.
            toggle_menu(false);
        }
    }

    /// <summary>
    /// Toggle the open/closed state of the menu.
    /// </summary>
    /// <param name="play_sound">True when not being toggled by the ReturnFromPause() function</param>
    public void toggle_menu(bool play_sound)
    {

        // play_sound only controls the button click sound. The open and close sounds still play on
        // their own.
        if ((play_sound) && m_button && m_button.soundOnClick)
        {
            m_button.soundOnClick.Play();
        }

        if (!m_menu_open)
        {
            bring_in_menu();
        }
        else
        {
            dismiss_menu();
        }
    }

    /// <summary>
    /// Handles the logic for when the user moves "backwards" through the menu system.
    /// </summary>
    public void return_from_pause()
    {
        if (m_menu_open)
        {
            m_menu_manager.Dismiss();
            m_menu_open = false;
            
            // The main panel is only marked active again when no pop-up is open over it.
            if(m_game_ui_mgr && (!m_game_ui_mgr.is_pop_up_open()))
            {
                //We only want to set the main panel to active the popup is NOT open. Since we are just "going back" a step, no need to set the main panel to active.
                m_game_ui_mgr.set_consider_main_panel_active(true);
            }
        }
    }

    /// <summary>
    /// Gets whether or not the menu is open
    /// </summary>
    /// <returns><c>true</c>, if menu is open, <c>false</c> otherwise.</returns>
    public bool is_menu_open()
    {
        return m_menu_open;
    }
    /// <summary>
    /// Shows the menu.
    /// </summary>
    public void bring_in_menu()
    {

        // Opening is refused while a pop-up is open, so the menu never stacks over one.
        if(m_game_ui_mgr && m_game_ui_mgr.is_pop_up_open())
            return;

        if(m_open_sound != null)
        {
            m_open_sound.Play();
        }

        PaplinkoManager paplinko_mgr = PaplinkoManager.get_instance();

        if(paplinko_mgr)
        {
            // Any ball in play is returned before the menu opens and the game is paused.
            paplinko_mgr.return_ball();
        }

        m_menu_manager.BringIn(m_panel_name);
        m_menu_open = true;

        // Restarts the auto-close countdown each time the menu opens.
        m_time_until_close = m_wait_time;

        check_puzzle_unlocked();

        if(m_disable_game != null)
        {
            m_disable_game();
        }
    }

    /// <summary>
    /// Hides the menu.
    /// </summary>
    public void dismiss_menu()
    {
        if(m_close_sound != null)
        {
            m_close_sound.Play();
        }
        m_menu_manager.Dismiss();
        m_menu_open = false;
        
        if(m_enable_game != null)
        {
            m_enable_game();
        }
    }
		
	private void check_puzzle_unlocked()
	{
		// The lock is only checked while it is still visible. Once hidden it stays hidden.
		if(m_puzzle_locked && m_puzzle_locked.GetComponent<Renderer>().enabled)
		{
			PuzzleManager manager = PuzzleManager.get_instance();

			if(manager && manager.has_puzzle_piece_been_redeemed())
			{
				m_puzzle_locked.GetComponent<Renderer>().enabled = false;
			}
		}		
	}
    
    /// <summary>
    /// Hides the popup menu. This should be called when a new panel becomes the current.
    /// </summary>
    private void hide_popup_menu()
    {
        // Deactivates the children. Reopening needs unhide_popup_menu or a later reactivation of
        // those children.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }

        m_menu_open = false;
        m_menu_manager.DismissImmediate();

        if(m_enable_game != null)
        {
            m_enable_game();
        }
    }
    
    /// <summary>
    /// Unhides the popup menu.
    /// </summary>
    private void unhide_popup_menu()
    {
        gameObject.SetActive(true);
    }
    
    
    private void Update()
    {
        if(m_menu_open && m_menu_manager)
        {
            // The countdown runs from m_wait_time down past zero. At the first frame below zero
            // the menu is dismissed and game input comes back.
            if(m_time_until_close >= 0)
            {
                // m_game_ui_mgr must be set here, or this throws while the menu is open.
                if(m_game_ui_mgr.is_main_panel_current_and_active())
                {
                    m_time_until_close -= Time.deltaTime;   
                }

            }
            else
            {
                m_menu_manager.Dismiss();
                m_menu_open = false; 
            
                if(m_enable_game != null)
                {
                    m_enable_game();
                }
            }  

            // If the main panel manager has moved off its first panel, the menu hides at once.
            // Zeroing the wait keeps the else branch from dismissing it again on the next frame.
            if(m_main_panel_manager.CurrentPanel != m_main_panel_manager.initialPanel)
            {
                hide_popup_menu();
                m_time_until_close = 0f;
            }         
        }     
    }

    /// <summary>
    /// Clears the open flag when disabled, so a later open starts fresh. It does not re-enable game
    /// input.
    /// </summary>
    private void OnDisable()
    {
        if(m_menu_open)
        {
            m_menu_open = false;
            m_time_until_close = 0f;
        }
    }

    /// <summary>
    /// Toggles the menu notification setter passed.
    /// </summary>
    public void toggle_menu_notification(PopOutMenuButtonType type, bool enable_badge)
    {
        // OPTIONS and HELP have no badge and only trigger the refresh.
        switch(type)
        {
            case PopOutMenuButtonType.PRIZES:
            {
                m_prize_notification_waiting = enable_badge;
                break;
            }
            case PopOutMenuButtonType.PUZZLES:
            {
                m_puzzle_notification_waiting = enable_badge;
                break;
            }
			case PopOutMenuButtonType.ACHIEVEMENTS:
			{
				m_achievement_notification_waiting = enable_badge;
				break;
			}
        }
        update_menu_buttons();
    }

    /// <summary>
    /// Updates the prize,puzzle,dropdown menu button notification.
    /// </summary>
    private void update_menu_buttons()
    {
		// All four badge objects must be assigned.
		m_prize_button_notification.SetActive(m_prize_notification_waiting);
		m_puzzle_button_notification.SetActive(m_puzzle_notification_waiting);
		m_achievement_button_notification.SetActive(m_achievement_notification_waiting);
		// The drop-down badge shows while any one of the three badges is waiting.
		m_dropdown_menu_button_notification.SetActive(m_prize_notification_waiting || m_puzzle_notification_waiting || m_achievement_notification_waiting);

    }
    
    /////////////////button functions/////////////////
	
	public void achievements_button_pressed()
	{
		if(m_achievement_notification_waiting) 
		{
			toggle_menu_notification(PopOutMenuButtonType.ACHIEVEMENTS, false);
		}
		
		AchievementSystem.load_achievement_panel_and_bring_in();
	}

    /// <summary>
    /// Prizes button handling. If it has any new items, go to the last collected prize page.
    /// </summary>
    /// <returns>void</returns>
    public void prizes_button_pressed()
    {
        // Without a new prize badge this button does nothing.
        if(m_prize_notification_waiting)
        {
            m_prizes_screen.go_to_last_collected_prize_page();
        
            toggle_menu_notification(PopOutMenuButtonType.PRIZES, false);   
        }
    }
    
    /// <summary>
    /// Puzzles button handling. Either go to the next unviewed prize, or open the Puzzle menu.
    /// </summary>
    /// <returns>void</returns>
    public void puzzles_button_pressed()
    {
        // With a badge it opens the new puzzle and clears the badge. Otherwise it opens the puzzle
        // menu.
        if(m_puzzle_notification_waiting)
        {
            m_puzzle_ui_manager.open_puzzle();   
            toggle_menu_notification(PopOutMenuButtonType.PUZZLES, false);  
        }
        else
        {
            m_puzzle_ui_manager.open_puzzle_menu();
        }
    }
    /////////////////////////////////////////////////
#endregion
}
