/*
 * A popup that can reset the current puzzle, reset the displayed puzzle, or go back to the
 * previously selected uncompleted puzzle. `init` stores the menu screen and puzzle UI manager.
 * `show_popup` and `dismiss_popup` toggle the game object, tell the UI manager whether a popup is
 * up, and mirror that in `m_screen_active`. `set_scene_icon` and `set_reward_icon` replace
 * placeholder sprites with clones, and every callback ends by dismissing the popup.
 */
using UnityEngine;

public class PuzzleResetPopup : MonoBehaviour 
{
    #region Inspector Variables

    [SerializeField] private PackedSprite m_scene_icon = null;
    [SerializeField] private TextMesh m_scene_number_text = null;

    [SerializeField] private PackedSprite m_reward_icon = null;

    #endregion


    #region Private Variables

    private PuzzleMenuScreen m_puzzle_menu_screen = null;
    private PuzzleUIManager m_puzzle_ui_manager = null;

    private bool m_screen_active = false;

    #endregion

    #region Initialization

    /// <summary>
    /// The reset callbacks call both references without a null check, so this must run before they
    /// do.
    /// </summary>
    public void init( PuzzleMenuScreen puzzle_menu_screen, PuzzleUIManager puzzle_ui_manager )
    {
        m_puzzle_menu_screen = puzzle_menu_screen;
        m_puzzle_ui_manager = puzzle_ui_manager;
    }

    #endregion


    #region Public Methods

    public void show_popup()
    {
        if ( m_puzzle_ui_manager != null )
        {
            m_puzzle_ui_manager.set_display_pop_up_screen( true );
        }

        m_screen_active = true;

        this.gameObject.SetActive( true );
    }

    public void dismiss_popup()
    {
        if ( m_puzzle_ui_manager != null )
        {
            m_puzzle_ui_manager.set_display_pop_up_screen( false );
        }

        m_screen_active = false;

        this.gameObject.SetActive( false );
    }


    public bool is_screen_active()
    {
        return m_screen_active;
    }


    /// <summary>
    /// Clones the icon, enables renderers through its whole hierarchy, and copies the placeholder's
    /// parent, position and scale. It then destroys the placeholder and keeps the clone, so a later
    /// call replaces the clone in turn. The number text is set even when `icon` is null.
    /// </summary>
    public void set_scene_icon( PackedSprite icon, string scene_number_text )
    {
        if ( icon != null )
        {
            PackedSprite new_icon = (PackedSprite) Instantiate( icon );

            UnityHelper.set_renderer_recursively( new_icon.transform, true );

            new_icon.transform.parent = m_scene_icon.transform.parent;
            new_icon.transform.localPosition = m_scene_icon.transform.localPosition;
            new_icon.transform.localScale = m_scene_icon.transform.localScale;

            Destroy( m_scene_icon.gameObject );

            m_scene_icon = new_icon;
        }

        if ( m_scene_number_text != null )
        {
            m_scene_number_text.text = scene_number_text;
        }
    }


    public void set_reward_icon( PackedSprite icon )
    {
        // The whole swap is skipped when either the new icon or the reward slot is null.
        if ( icon != null && m_reward_icon != null )
        {
            PackedSprite new_icon = ( PackedSprite ) Instantiate( icon );

            UnityHelper.set_renderer_recursively( new_icon.transform, true );

            new_icon.transform.parent = m_reward_icon.transform.parent;
            new_icon.transform.localPosition = m_reward_icon.transform.localPosition;
            new_icon.transform.localScale = m_reward_icon.transform.localScale;

            Destroy( m_reward_icon.gameObject );

            m_reward_icon = new_icon;
        }
    }

    #endregion


    #region Callback Methods

    public void reset_current_puzzle()
    {
        PuzzleManager manager = PuzzleManager.get_instance();

        // Progress and display refresh only when a `PuzzleManager` instance exists; the popup is
        // dismissed either way.
        if ( manager != null )
        {
            manager.reset_current_puzzle();

            m_puzzle_menu_screen.puzzle_progress_changed();
            m_puzzle_ui_manager.display_puzzle_changed();
        }

        dismiss_popup();
    }

    public void reset_display_puzzle()
    {
        PuzzleManager manager = PuzzleManager.get_instance();

        if ( manager != null )
        {
            manager.reset_display_puzzle();

            m_puzzle_menu_screen.puzzle_progress_changed();
            m_puzzle_ui_manager.display_puzzle_changed();
        }

        dismiss_popup();
    }

    public void set_previous_selected_puzzle()
    {
        PuzzleManager manager = PuzzleManager.get_instance();

        if ( manager != null )
        {
            manager.switch_to_previously_selected_uncompleted_puzzle();
        }

        // The menu selection is refreshed even when no manager exists, since the two checks are
        // independent.
        if ( m_puzzle_menu_screen != null )
        {
            m_puzzle_menu_screen.update_selection();
        }

        dismiss_popup();
    }
    #endregion
}
