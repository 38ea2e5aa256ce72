/*
 * Shows a tutorial popup whose close button stays hidden for a set delay. Once the button shows, a
 * tap marks the game started, counts a run, hands focus back to the main panel and destroys the
 * popup. init must run first, because it wires the tap delegate and schedules the button to
 * appear.
 */
using UnityEngine;

public class StartupTutorialPopUp : MonoBehaviour {

    #region Members

    [SerializeField] private UIButton m_close_button = null;
    [SerializeField] private float m_time_before_can_close = 10.0f;
    private GameUIManager m_game_ui_manager = null;
    private GamePaplinko m_game = null;

#endregion


#region Methods

    public void init(GameUIManager game_ui_manager, GamePaplinko game)
    {
        if (m_close_button == null)
        {
            // Something has gone insanley wrong with this scene - close it as soon as possible.
            Destroy(this.gameObject);
            return;
        }

        m_game_ui_manager = game_ui_manager;
        m_game = game;

        if (m_game_ui_manager)
        {
            // The main panel is treated as inactive while the popup is up; close_tutorial restores
            // it.
            m_game_ui_manager.set_consider_main_panel_active(false);
        }
        
        m_close_button.AddInputDelegate(this.button_delegate);

        m_close_button.gameObject.SetActive(false);
        this.Invoke("turn_on_button", m_time_before_can_close);
    }
    
    private void turn_on_button ()
    {
        m_close_button.gameObject.SetActive(true);
    }

    public bool close_tutorial()
    {
        // The button's visibility is the gate: before the delay runs out this returns false and
        // changes nothing.
        if (m_close_button.gameObject.activeInHierarchy)
        {
            GamePaplinko.set_game_started();

            if (m_game)
            {
                m_game.increment_number_of_runs();
            }

            if (m_game_ui_manager)
            {
               m_game_ui_manager.set_consider_main_panel_active(true);
               m_game_ui_manager.BringIn("MainPanel");
            }

            Destroy(this.gameObject);
            return true;
        }

        return false;
    }

    private void button_delegate(ref POINTER_INFO ptr )
    {
        if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            close_tutorial();
        }
    }

#endregion

}
