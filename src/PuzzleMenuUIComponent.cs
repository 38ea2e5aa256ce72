/*
 * Drives one menu row that shows the three puzzles of a story. `init` stores the puzzles, the
 * puzzle manager and the menu screen, swaps in the icons, and then calls `update_progress` and
 * `update_puzzle_selection`. Those two methods set each slot's progress circle, its lock state and
 * the highlight on the current puzzle. An empty puzzle array puts the row into a locked state, and
 * every later method then does nothing. A tap on a puzzle button asks the manager to switch
 * puzzles and tells the menu screen to refresh its selection. `init` must run first, because every
 * other method reads `m_puzzles`.
 */
using UnityEngine;

public class PuzzleMenuUIComponent : MonoBehaviour 
{
    #region Inspector Variables

    [SerializeField] private PackedSprite m_title_sprite = null;

    [SerializeField] private UIButton m_view_button = null;
    [SerializeField] private TextMesh m_button_text = null;

    [SerializeField] private TextMesh m_coming_soon_text = null;

    [SerializeField] private Material m_progress_material = null;
    [SerializeField] private Material m_active_progress_material = null;

    #endregion


    #region Private Variables

    /// <summary>
    /// One view per puzzle slot, paired with `m_puzzles` by index. Every loop in this class walks
    /// indexes 0 to 2, so both arrays need at least three entries whenever `m_puzzles` is
    /// non-empty.
    /// </summary>
    [SerializeField] private PuzzleView[] m_puzzle_views = null;

    private Puzzle[] m_puzzles;

    private PuzzleManager m_puzzle_manager = null;
    private PuzzleMenuScreen m_menu_screen = null;
    #endregion


    #region Initialization

    public void init( Puzzle[] puzzles, PuzzleManager puzzle_manager, PuzzleMenuScreen  menu_screen )
    {
        m_puzzles =  puzzles;

        m_puzzle_manager = puzzle_manager;

        m_menu_screen = menu_screen;

        SoundManagerPaplinko mgr = SoundManagerPaplinko.get_instance();

        // Click sounds are swapped for the sound manager's prefab-based sources only when that
        // manager exists; otherwise the buttons keep their inspector sounds.
        if ( mgr )
        {
            m_view_button.soundOnClick = mgr.get_audio_source_from_prefab( m_view_button.soundOnClick );

            foreach ( PuzzleView view in m_puzzle_views )
            {
                view.puzzle_button.soundOnClick = mgr.get_audio_source_from_prefab( view.puzzle_button.soundOnClick );
            }
        }

        // The row takes its title icon from the first puzzle only, so its puzzles are treated as
        // sharing one story.
        if ( m_puzzles.Length > 0 )
        {
            // Set up the icon for the title section.
            PackedSprite title_icon = (PackedSprite) Instantiate( m_puzzles[ 0 ].get_title_icon() );

            title_icon.transform.parent = m_title_sprite.transform.parent;
            // The copy is placed beside the placeholder with z moved by -1, so it draws in front
            // of it.
            title_icon.transform.localPosition = m_title_sprite.transform.localPosition + new Vector3( 0, 0, -1.0f );

            // The placeholder is hidden rather than destroyed. The field is then repointed at the
            // copy, so later code refers to the new icon.
            m_title_sprite.GetComponent< Renderer >().enabled = false;

            m_title_sprite = title_icon;

            m_coming_soon_text.text = string.Empty;

            // Set up the button. He's unlocked.
            m_button_text.text = string.Empty;
            // The view button starts hidden. `update_puzzle_selection` shows it with "Current"
            // when this row's story is the current one.
            m_view_button.Hide( true );


            // Set up the icons for each of the puzzle buttons
            for ( int i = 0; i < 3; i ++ )
            {
                // Each menu icon is cloned, parented to its button and set at z -0.5 so it sits in
                // front of the button. Whether it shows is decided by `update_progress`.
                m_puzzle_views[ i ].puzzle_icon = (PackedSprite) Instantiate( m_puzzles[ i ].get_menu_icon() );

                m_puzzle_views[ i ].puzzle_icon.transform.parent = m_puzzle_views[ i ].puzzle_button.transform;
                m_puzzle_views[ i ].puzzle_icon.transform.localPosition = new Vector3( 0, 0, -0.5f );

                // Every button starts disabled, and `update_progress` re-enables the unlocked
                // ones.
                m_puzzle_views[ i ].puzzle_button.SetControlState( UIButton.CONTROL_STATE.DISABLED );
            }
        }
        else
        {
            // Set up the button
            m_view_button.controlIsEnabled = false;
            // A row with no puzzles gets a disabled view button labelled "Locked", and all three
            // slots are cleared of number, progress and circles.
            m_button_text.text = "Locked";


            for ( int i = 0; i < 3; i ++ )
            {
                m_puzzle_views[ i ].number_text.text = string.Empty;
                m_puzzle_views[ i ].progress_circle.GetComponent< Renderer >().enabled = false;
                m_puzzle_views[ i ].progress_circle_background.GetComponent< Renderer >().enabled = false;
                m_puzzle_views[ i ].progress_text.text = string.Empty;

                m_puzzle_views[ i ].puzzle_button.SetControlState( UIButton.CONTROL_STATE.DISABLED );
            }
        }

        // Progress runs first, because it sets renderers and button states. Selection then sets
        // materials and animations on top of that.
        update_progress();
        update_puzzle_selection();
    }

    #endregion


    #region Public Methods

    // Called when the scene is first created, and when something internal happens to the puzzles
    public void update_progress()
    {
        // Does nothing for a locked, empty row. Each slot's number reads story then position; for
        // example, story 2 at index 1 gives "2-2".
        if ( m_puzzles.Length > 0 )
        {
            for ( int i = 0; i < 3; i ++ )
            {
                m_puzzle_views[ i ].number_text.text = m_puzzles[ i ].get_story_number() + "-" + ( i + 1 );

                float progress = m_puzzles[ i ].get_completion_ratio();

                // If the puzzle is complete ... show the icon
                if ( progress >= 1.0f )
                {
                    // A finished puzzle shows its icon and hides the circle, its background and
                    // the percentage.
                    if ( m_puzzle_views[ i ].puzzle_icon != null )
                        m_puzzle_views[ i ].puzzle_icon.GetComponent< Renderer >().enabled = true;

                    m_puzzle_views[ i ].progress_circle.GetComponent< Renderer >().enabled = false;
                    m_puzzle_views[ i ].progress_circle_background.GetComponent< Renderer >().enabled = false;
                    m_puzzle_views[ i ].progress_text.text = string.Empty;
                }
                else
                {
                    // An unfinished puzzle hides its icon only if it has never been completed. A
                    // puzzle completed before and then reset keeps its icon while showing new
                    // progress.
                    if ( m_puzzle_views[ i ].puzzle_icon != null && m_puzzles[ i ].get_times_completed_puzzle() < 1 )
                        m_puzzle_views[ i ].puzzle_icon.GetComponent< Renderer >().enabled = false;

                    m_puzzle_views[ i ].progress_circle.GetComponent< Renderer >().enabled = true;
                    m_puzzle_views[ i ].progress_circle_background.GetComponent< Renderer >().enabled = true;

                    m_puzzle_views[ i ].progress_circle.set_percent_complete( progress );
                    // The percentage is floored and padded to two digits: 0.457 gives 45, shown as
                    // "45%", and 0.05 gives "05%".
                    m_puzzle_views[ i ].progress_text.text = ( Mathf.FloorToInt( progress * 100.0f ) ).ToString( "00" ) + "%";
                }


                // Check that it isn't locked ...
                m_puzzles[ i ].check_puzzle_locked();


                // `check_puzzle_locked` runs just before this, so `is_puzzle_locked` reads a
                // refreshed state. Unlocked slots hide the lock and enable their button.
                if ( m_puzzles[ i ].is_puzzle_locked() == false )
                {
                    m_puzzle_views[i].locked_icon.GetComponent<Renderer>().enabled = false;
                    m_puzzle_views[i].puzzle_button.enabled = true;
                    m_puzzle_views[i].puzzle_button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                }
                else// If locked, then display the locked icon
                {
                    // A locked slot shows the lock icon and clears its text and circle background.
                    // Its progress circle and its button state are left as set earlier.
                    m_puzzle_views[i].locked_icon.GetComponent<Renderer>().enabled = true;
                    m_puzzle_views[i].progress_text.text = string.Empty;

                    m_puzzle_views[i].progress_circle_background.GetComponent<Renderer>().enabled = false;
                }

                // The tap handler is added on every run of this method, including the one from
                // `init`.
                m_puzzle_views[ i ].puzzle_button.AddInputDelegate( this.puzzle_button_delegate );
            }
        }
    }


    public void update_puzzle_selection()
    {
        // Compares each slot's puzzle by reference with the manager's current puzzle. The match
        // plays animation 0 on its tab, background and circle background and uses the active
        // material; the others revert to static with the normal material.
        if ( m_puzzles.Length > 0 )
        {
            Puzzle current_display_puzzle = m_puzzle_manager.get_current_puzzle();


            // Reset each
            for ( int i = 0; i < 3; i ++ )
            {
                if (m_puzzles[i] == current_display_puzzle)
                {
                    m_puzzle_views[ i ].number_tab.gameObject.SetActive( true );
                    m_puzzle_views[ i ].number_tab.PlayAnim( 0 );
                    
                    m_puzzle_views[ i ].background.gameObject.SetActive( true );
                    m_puzzle_views[ i ].background.PlayAnim( 0 );

                    m_puzzle_views[ i ].progress_circle.GetComponent< Renderer >().material = m_active_progress_material;
                    m_puzzle_views[ i ].progress_circle_background.gameObject.SetActive( true );
                    m_puzzle_views[ i ].progress_circle_background.PlayAnim( 0 );
                }
                else
                {
                    m_puzzle_views[ i ].number_tab.RevertToStatic();
                    m_puzzle_views[ i ].background.RevertToStatic();

                    m_puzzle_views[ i ].progress_circle.GetComponent< Renderer >().material = m_progress_material;
                    m_puzzle_views[ i ].progress_circle_background.RevertToStatic();
                }
            }

            // The story check uses `m_puzzles[0]` alone, and only a match shows the view button
            // with "Current".
            if ( m_puzzles[ 0 ].get_story_number() == m_puzzle_manager.get_current_story_number() )
            {
                m_view_button.Hide( false );
                m_button_text.text = "Current";
            }
            else
            {
                m_view_button.Hide( true );
                m_button_text.text = string.Empty;
            }
        }
    }
    #endregion


    #region Delegate Methods

    public void puzzle_button_delegate( ref POINTER_INFO ptr )
    {
        // Only taps are handled. The slot is found by comparing the tapped object with each slot's
        // button game object.
        if ( ptr.evt == POINTER_INFO.INPUT_EVENT.TAP )
        {
            if ( m_puzzles.Length > 0 )
            {
                for ( int i = 0; i < 3; i ++ )
                {
                    if ( ptr.targetObj.gameObject == m_puzzle_views[ i ].puzzle_button.gameObject )
                    {
                        // The lock is re-checked at tap time. Switching happens only for an
                        // unlocked puzzle whose id differs from the manager's current id, and the
                        // loop stops after a switch.
                        m_puzzles[ i ].check_puzzle_locked();

                        if ( m_puzzles[ i ].is_puzzle_locked() == false
                            && m_puzzle_manager.get_current_puzzle_id() != m_puzzles[ i ].get_puzzle_id() )
                        {
                            m_puzzle_manager.switch_to_puzzle( m_puzzles[ i ].get_puzzle_id() );

                            m_menu_screen.update_selection();

                            break;
                        }
                    }
                }
            }
        }
    }
    #endregion


    #region Callback Methods

    public void view_current_puzzle()
    {
        // If no UI manager instance exists, the tap does nothing; otherwise the "PuzzlePanel" is
        // brought in before the manager switches to the current puzzle.
        GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();

        if ( ui_manager != null )
        {
            ui_manager.BringIn( "PuzzlePanel" );

            m_puzzle_manager.switch_to_current_puzzle();
        }
    }

    #endregion


    #region Private Classes

    /// <summary>
    /// Serializable so the inspector can fill each slot's references; holds one slot's sprites,
    /// texts and button.
    /// </summary>
    [System.Serializable]
    private class PuzzleView
    {
        public PackedSprite puzzle_icon = null;
        public UIButton puzzle_button = null;

        public PackedSprite number_tab = null;
        public TextMesh number_text = null;

        public CircleMesh progress_circle = null;
        public PackedSprite progress_circle_background = null;
        public TextMesh progress_text = null;

        public PackedSprite locked_icon = null;

        public PackedSprite background = null;
    }

    #endregion
}
