/*
 * A popup showing a puzzle's completion reward, with a description, an icon and a progress bar
 * with a percentage. `init` stores the puzzle UI manager; `show_popup` and `dismiss_popup` call it
 * without a null check, so `init` must come first. `set_reward_icon` clones the icon at 0.8 scale
 * and, for a puzzle completed at least once, writes the reward's trade-in value into the clone's
 * text.
 */
using UnityEngine;

public class PuzzleRewardPopup : MonoBehaviour 
{
    #region Inspector Variables

    [SerializeField] private TextMesh m_description_text = null;
    [SerializeField] private PackedSprite m_reward_icon = null;

    [SerializeField] private UIProgressBar m_progress_bar = null;
    [SerializeField] private TextMesh m_progress_text = null;

    #endregion


    #region Private Variables

    private PuzzleUIManager m_puzzle_ui_manager = null;

    private bool m_screen_active = false;
    #endregion


    #region Initialization

    public void init( PuzzleUIManager puzzle_ui_manager )
    {
        m_puzzle_ui_manager = puzzle_ui_manager;
    }

    #endregion


    #region Public Methods

	public void set_description_text( string text )
	{
		m_description_text.text = text;
	}


	public void set_reward_icon( PackedSprite icon, Puzzle display_puzzle )
	{
        if ( icon != null )
        {
            PackedSprite new_icon = ( PackedSprite ) Instantiate( icon );

            new_icon.transform.parent = m_reward_icon.transform.parent;
            new_icon.transform.localPosition = m_reward_icon.transform.localPosition;
            new_icon.transform.localScale = new Vector3( 0.8f, 0.8f, 0.8f );

            //
            // OK ... here is where we will check the trade in value
            // of the CompletionBonus, if the puzzle has been completed,
            // set the item's visual trade in text to the current
            // level's value
            if ( display_puzzle.get_times_completed_puzzle() > 0 )
            {
                BonusItem reward = display_puzzle.get_completion_bonus();

                // The trade-in level is shifted to zero-based and floored at 0: level 0 gives
                // index 0, and level 3 gives index 2.
                int level = display_puzzle.current_trade_in_level() - 1;

                if ( level < 0 )
                    level = 0;

                // Only direct children of the clone are searched. A child's text is overwritten
                // only when the value string for that level is non-empty.
                foreach ( Transform child in new_icon.transform )
                {
                    TextMesh text = child.gameObject.GetComponent< TextMesh >();

                    if ( text && reward.get_trade_in_value_string( level ) != string.Empty )
                    {
                        text.text = reward.get_trade_in_value_string( level );
                    }
                }
            }

            // Renderers are enabled on the clone before the placeholder is destroyed and replaced,
            // so a second call swaps out this clone.
            UnityHelper.set_renderer_recursively( new_icon.transform, true );

            Destroy( m_reward_icon.gameObject );

            m_reward_icon = new_icon;
        }
	}


    public void set_progress( float progress )
    {
        m_progress_bar.Value = progress;
        // The bar gets the raw value, and the text is floored and padded: 0.999 shows "99%" and
        // 1.0 shows "100%".
        m_progress_text.text = ( Mathf.FloorToInt( progress * 100.0f ) ).ToString( "00" ) + "%";
    }


    public void show_popup()
    {
        m_puzzle_ui_manager.set_display_pop_up_screen( true );

        this.gameObject.SetActive( true );

        m_screen_active = true;
    }

    public void dismiss_popup()
    {
        m_puzzle_ui_manager.set_display_pop_up_screen( false );

        this.gameObject.SetActive( false );

        m_screen_active = false;
    }


    public bool is_screen_active()
    {
        return m_screen_active;
    }
    #endregion
}
