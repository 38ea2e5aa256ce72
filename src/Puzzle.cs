using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Puzzle class for defining puzzles found in each world.
/// </summary>
public class Puzzle : MonoBehaviour 
{
	public delegate void PuzzleCompletedDelegate( string puzzle_name, int times_completed, bool final_puzzle_in_story );

	/// <summary>
	/// The event that is fired off when a puzzle is completed.  The name of the puzzle is passed.
	/// </summary>
	public event PuzzleCompletedDelegate on_puzzle_completed_event = null;

	/// <summary>
	/// Occurs when on puzzle piece collected event.
	/// </summary>
	public static event System.Action<string> on_puzzle_piece_collected_event;

    /// <summary>
    /// An ID for this puzzle in its own right that makes it distinguishable from other puzzles in the same story.
    /// </summary>
    [SerializeField] protected int m_puzzle_id = -1;

    /// <summary>
    /// The story number for this puzzle.  The story is the world.
    /// </summary>
	[SerializeField] protected int m_story_number = 0;

    /// <summary>
    /// The name of this puzzle.
    /// </summary>
	[SerializeField] protected string m_puzzle_name = "DEFAULT PUZZLE NAME";
		
    /// <summary>
    /// The puzzle material.
    /// </summary>
	[SerializeField] protected Material m_puzzle_material = null;

    /// <summary>
    /// The puzzle completion bonus.  The bonus used when the puzzle is completed.
    /// </summary>
	[SerializeField] protected BonusItem m_puzzle_completion_bonus = null;

    /// <summary>
    /// The puzzle to check for lock.  The puzzle that needs to be completed first for this puzzle to unlock.
    /// </summary>
	[SerializeField] protected Puzzle m_puzzle_to_check_for_lock = null;
	
    /// <summary>
    /// The m_puzzle_to_check_for_lock_instantiated.
    /// </summary>
	protected Puzzle m_puzzle_to_check_for_lock_instantiated = null;

    /// <summary>
    /// The puzzle's collection piece list.
    /// </summary>
	protected GameObject[] m_puzzle_piece_list;

    /// <summary>
    /// The puzzle scene icon.  This is an asset that is placed on the level select overlay for the player.
    /// </summary>
	[SerializeField] protected PackedSprite m_puzzle_scene_icon = null;

    /// <summary>
    /// The puzzle title icon.  This is the title of the world in which this puzzle is in.
    /// </summary>
	[SerializeField] protected PackedSprite m_puzzle_title_icon = null;

    /// <summary>
    /// The puzzle menu icon.  This image is diaplayed in the PuzzleProDetailsMenu.
    /// </summary>
	[SerializeField] protected PackedSprite m_puzzle_menu_icon = null;

    /// <summary>
    /// The puzzle scene number.
    /// </summary>
	[SerializeField] protected string m_puzzle_scene_number_text = null;

    /// <summary>
    /// The unlock reward sprite.  The sprite that is displayed on this puzzle to notify the player that they are missing pieces.
    /// </summary>
	[SerializeField] protected PackedSprite m_unlock_reward_sprite = null;

    /// <summary>
    /// Determines if this puzzle is the last in a given story.
    /// </summary>
	[SerializeField] protected bool m_final_puzzle_in_story;

    /// <summary>
    /// Determines if this puzzle is locked or not.
    /// </summary>
	protected bool m_puzzle_locked = false;

	/// <summary>
	/// Determines if this puzzle is being seen in its display state in a given world.
	/// </summary>
	protected bool m_puzzle_view_active = false;
	
    /// <summary>
    /// Hold all the progress for the spawnable pieces.
    /// </summary>
	protected List<int> m_spawnable_indices;
	
    /// <summary>
    /// The m_pieces_collected.
    /// </summary>
	protected System.Collections.BitArray m_pieces_collected;
	
    /// <summary>
    /// The m_times_completed.
    /// </summary>
	protected int m_times_completed = 0;
	
    /// <summary>
    /// The m_completion_rank.
    /// </summary>
	protected int m_completion_rank = 0;
	
    /// <summary>
    /// The m_number_collected.
    /// </summary>
	protected int m_number_collected = 0;
	
    /// <summary>
    /// The m_completion_ratio.
    /// </summary>
	protected float m_completion_ratio = 0.0f;
	
    /// <summary>
    /// The m_current_piece.
    /// </summary>
	protected int m_current_piece = -1;
	
	/// <summary>
	/// Initialize this puzzle.
	/// </summary>
	/// <param name="puzzle_piece_list">Puzzle piece list.</param>
	public void init( GameObject[] puzzle_piece_list )
	{
		m_puzzle_piece_list = puzzle_piece_list;

		// Only the capacity is set here, and the list starts empty. It gets its indices from
		// load_instance_data or reset_puzzle, so one of them must run before pieces can be drawn.
		m_spawnable_indices = new List<int>( puzzle_piece_list.Length );

		// Get the bonus from the single instance bonus.  Copy it locally.
		BonusManagerPaplinko bonus_manager = BonusManagerPaplinko.get_instance_paplinko();

		if ( bonus_manager != null )
		{
			// The serialized prefab reference is replaced by the instance the bonus manager
			// returns. After this, the bonus methods act on that instance.
			m_puzzle_completion_bonus = bonus_manager.get_bonus_from_prefab( m_puzzle_completion_bonus );
		}
	}

    /// <summary>
    /// Gets the puzzle piece id.
    /// </summary>
    /// <returns>The puzzle piece id.</returns>
    public int get_puzzle_id()
    {
        return m_puzzle_id;
    }

	/// <summary>
	/// Gets the story number.
	/// </summary>
	/// <returns>The story number.</returns>
	public int get_story_number()
	{
		return m_story_number;
	}
	
	/// <summary>
	/// Sets the puzzle for lock.
	/// </summary>
	/// <param name="instantiated_puzzles">Instantiated puzzles.</param>
	public void set_puzzle_for_lock( Puzzle[] instantiated_puzzles )
	{
		// A puzzle with no prerequisite keeps no instantiated link, and check_puzzle_locked then
		// leaves its lock state unchanged.
		if ( m_puzzle_to_check_for_lock )
		{
			foreach ( Puzzle instantiated_puzzle in instantiated_puzzles )
			{
				// Matching is done by puzzle id and not by reference, because the serialized field
				// points at a prefab and not at the puzzle placed in the scene.
				if ( instantiated_puzzle.get_puzzle_id() == m_puzzle_to_check_for_lock.get_puzzle_id() )
				{
					m_puzzle_to_check_for_lock_instantiated = instantiated_puzzle;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Calculates the current puzzle piece.
	/// </summary>
	public void calculate_current_puzzle_piece()
	{
		// A piece already chosen is kept until it is redeemed, so calling this again never
		// replaces it.
		if ( m_current_piece < 0 && m_spawnable_indices.Count > 0 )
		{
			// randomly get a piece
			int random = Random.Range( 0, m_spawnable_indices.Count );
			m_current_piece = m_spawnable_indices[random];
			// Removing the drawn index means each piece is drawn at most once per pass through the
			// puzzle. Only reset_puzzle or load_instance_data put indices back.
			m_spawnable_indices.RemoveAt( random );
		}
	}
	
	/// <summary>
	/// Spawns the puzzle piece.
	/// </summary>
	/// <returns>The puzzle piece.</returns>
	/// <param name="spawner_base">Spawner reference.</param>
	public ItemBase spawn_puzzle_piece( SpawnerBase spawner_base )
	{
		if ( spawner_base && has_puzzle_chosen_piece() )
		{
			return spawner_base.spawn_item( ItemBase.ItemType.ITEM_PUZZLE, 0, true, true, true );
		}
		
		return null;
	}
	
	/// <summary>
	/// Determines if the puzzle has chosen a piece..
	/// </summary>
	/// <returns><c>true</c> if this instance has puzzle chosen piece; otherwise, <c>false</c>.</returns>
	public bool has_puzzle_chosen_piece()
	{
		return m_current_piece >= 0;
	}

	/// <summary>
	/// Gets the times completed puzzle.
	/// </summary>
	/// <returns>The times completed puzzle.</returns>
    public int get_times_completed_puzzle()
	{
		return m_times_completed;
	}
	
	/// <summary>
	/// Gets the name of the puzzle.
	/// </summary>
	/// <returns>The name.</returns>
	public string get_name()
	{
		return m_puzzle_name;
	}
	
	/// <summary>
	/// Determines whether this instance is viewing the puzzle.
	/// </summary>
	/// <returns><c>true</c> if this instance is viewing puzzle; otherwise, <c>false</c>.</returns>
	public bool is_viewing_puzzle()
	{
		return m_puzzle_view_active;
	}
	
	/// <summary>
	/// Determines whether the puzzle is locked.
	/// </summary>
	/// <returns><c>true</c> if this instance is puzzle locked; otherwise, <c>false</c>.</returns>
	public bool is_puzzle_locked()
	{
		return m_puzzle_locked;
	}
	
	/// <summary>
	/// Gets the completion bonus.
	/// </summary>
	/// <returns>The completion bonus.</returns>
	public BonusItem get_completion_bonus()
	{
		return m_puzzle_completion_bonus;
	}
	
	/// <summary>
	/// Method for trade-in bonuses
	/// </summary>
	/// <returns>The trade-in ranking for this puzzle instance.</returns>
	public int current_trade_in_level() 
	{
		return m_completion_rank;
	}
	
	/// <summary>
	/// Gets the completion ratio.
	/// </summary>
	/// <returns>The completion ratio.</returns>
	public float get_completion_ratio()
	{
		return m_completion_ratio;
	}
	
	/// <summary>
	/// Sets the puzzle locked.
	/// </summary>
	/// <param name="locked">If set to <c>true</c> locked.</param>
	public void set_puzzle_locked( bool locked )
	{
		m_puzzle_locked = locked;
	}
	
	/// <summary>
	/// Checks if the puzzle is locked.
	/// </summary>
	public void check_puzzle_locked()
	{
		// With no prerequisite found, the lock flag keeps whatever value set_puzzle_locked last
		// gave it.
		if ( m_puzzle_to_check_for_lock_instantiated != null )
		{
			// The prerequisite counts as done once it has been completed at least once, so later
			// resets of it do not lock this puzzle again.
			if ( m_puzzle_to_check_for_lock_instantiated.get_times_completed_puzzle() > 0 )
			{
				m_puzzle_locked = false;
			}
			else
			{
				m_puzzle_locked = true;
			}
		}
	}

	/// <summary>
	/// Gets the trade-in puzzle reward.
	/// </summary>
	/// <returns>The trade-in puzzle reward.</returns>
	public PackedSprite get_reward_icon() 
	{
		// A rank of zero means no tier has been earned, so the unlock sprite is shown in its
		// place.
		if ( m_completion_rank <= 0 )
            return m_unlock_reward_sprite;

		// The rank is one-based and the tier index is zero-based: rank 1 maps to tier 0.
		return (PackedSprite)m_puzzle_completion_bonus.get_trade_in_icon_prefab( m_completion_rank - 1 );
	}

	/// <summary>
	/// Gets the scene icon.
	/// </summary>
	/// <returns>The scene icon.</returns>
	public PackedSprite get_scene_icon()
	{
		return m_puzzle_scene_icon;
	}

	/// <summary>
	/// Gets the title icon.
	/// </summary>
	/// <returns>The title icon.</returns>
	public PackedSprite get_title_icon()
	{
		return m_puzzle_title_icon;
	}

	/// <summary>
	/// Gets the menu icon.
	/// </summary>
	/// <returns>The menu icon.</returns>
	public PackedSprite get_menu_icon()
	{
		return m_puzzle_menu_icon;
	}

	/// <summary>
	/// Gets the scene number text.
	/// </summary>
	/// <returns>The scene number text.</returns>
	public string get_scene_number_text()
	{
		return m_puzzle_scene_number_text;
	}

	/// <summary>
	/// Redeems the current puzzle piece.  Used for collecting a piece of the puzzle.
	/// </summary>
	public void redeem_current_puzzle_piece()
	{
		if ( has_puzzle_chosen_piece() )
		{
			m_puzzle_piece_list[m_current_piece].GetComponent<Renderer>().sharedMaterial = m_puzzle_material;
			m_pieces_collected[m_current_piece] = true;
			m_current_piece = -1;
			
			if ( on_puzzle_piece_collected_event != null )
			{
				on_puzzle_piece_collected_event( m_puzzle_name );
			}

			// The prefix increment counts this piece before dividing: with 9 pieces, the third one
			// redeemed gives 3 / 9 = 0.333.
			m_completion_ratio = (float)(++m_number_collected) / (float)(m_puzzle_piece_list.Length);
		}
		
		// Runs even when no piece was redeemed on this call, so calling this with nothing left to
		// spawn awards the bonus and counts another completion. The last piece is taken out of the
		// spawnable list when it is chosen, so the count is already zero when that final chosen
		// piece is redeemed.
		if ( m_spawnable_indices.Count == 0 )
		{
			give_puzzle_completion_bonus();

			++m_times_completed;

            int current_scene = GameBase.get_scene_number_static();
			// This key format must match the one in save_instance_data and load_instance_data, or
			// completion progress is written where loading never reads it. On completion only the
			// collected bits and times_completed are stored here; rank and current piece are
			// written by save_instance_data.
			string encoded_key = "S" + current_scene + "Pzl" + m_puzzle_id + ":";
			SaveSystem.SetBitArray( encoded_key, m_pieces_collected );
			SaveSystem.SetInt( encoded_key + "times_completed", m_times_completed );

			if ( on_puzzle_completed_event != null )
			{
				on_puzzle_completed_event( m_puzzle_name, m_times_completed, m_final_puzzle_in_story );
			}
		}		
	}

	/// <summary>
	/// Gives the puzzle completion bonus.  Award the player with the bonus tied to completing this puzzle.
	/// </summary>
	private void give_puzzle_completion_bonus()
	{
		if ( m_puzzle_completion_bonus )
		{
            if( m_completion_rank > 0 )
            {
                m_puzzle_completion_bonus.activate_bonus(m_completion_rank - 1);

				GameUIManager game_ui_manager = GameUIManager.get_instance();
				
				if ( game_ui_manager )
				{
					// get_reward_icon is safe to use for a tier here only because rank is above
					// zero in this branch, so it returns a tier icon and not the unlock sprite.
					GameObject reward_icon = Instantiate<GameObject>( get_reward_icon().gameObject );
					reward_icon.transform.localScale = Vector3.one;

					BonusItem completion_bonus = get_completion_bonus();
					int trade_in_index = current_trade_in_level() - 1;

					// Clamped to zero even though rank is above zero in this branch, so the index
					// never goes negative.
					if ( trade_in_index < 0 )
					{
						trade_in_index = 0;
					}

					PackedSprite reward_sprite = reward_icon.GetComponent<PackedSprite>();

					if ( reward_sprite != null )
					{
						// fill in the trade-in value on any text under the icon
						foreach ( Transform child in reward_sprite.transform )
						{
							TextMesh text_mesh = child.gameObject.GetComponent<TextMesh>();

							// Text under the icon is replaced only when the tier has a value
							// string. Otherwise the prefab's own text is kept.
							if ( text_mesh && completion_bonus.get_trade_in_value_string( trade_in_index ) != string.Empty )
							{
								text_mesh.text = completion_bonus.get_trade_in_value_string( trade_in_index );
							}
						}

						UnityHelper.set_renderer_recursively( reward_sprite.transform, true );
					}
					
					game_ui_manager.make_object_into_popup( reward_icon,
                                                           PopUpDescriptions.PopUpMotions.GOTO_DESTINATION,
                                                           PopUpDescriptions.DestinationLocations.CENTER,
                                                           null, null, true, false );
				}
            }
			
			// The rank rises after the bonus is paid, so the first completion pays nothing (rank
			// 0) and only moves the rank to 1. It is capped at the tier count: with 3 tiers the
			// ranks go 0, 1, 2, 3, 3, and tier index rank - 1 stays within 0..2.
			m_completion_rank = Mathf.Min( m_completion_rank + 1, m_puzzle_completion_bonus.get_num_trade_in_tiers() );
		}
	}

    /// <summary>
    /// Resets the puzzle.
    /// </summary>
    /// <param name="empty_material">Empty material.</param>
    public void reset_puzzle( Material empty_material )
	{
		// The spawnable list is not cleared before it is refilled, so it should already be empty,
		// as it is after a completion. Otherwise indices would be added twice. The current piece
		// is also left as it is.
		m_pieces_collected.SetAll( false );
		
		for ( int i = 0; i < m_puzzle_piece_list.Length; ++i )
		{
			m_puzzle_piece_list[i].GetComponent<Renderer>().sharedMaterial = empty_material;
			m_spawnable_indices.Add( i );
		}

		// times_completed and rank are kept across a reset, so the next pass pays the next tier.
		m_number_collected = 0;
		m_completion_ratio = 0.0f;
	}
	
	/// <summary>
	/// Sets the puzzle to view its cache state..
	/// </summary>
	public void view_puzzle()
	{
		m_puzzle_view_active = true;
		
		for ( int i = 0; i < m_puzzle_piece_list.Length; ++i )
		{
			// Every piece shows the full picture whether or not it was collected, and this does
			// not change any collection state.
			m_puzzle_piece_list[i].GetComponent<Renderer>().sharedMaterial = m_puzzle_material;
		}
	}
	
	/// <summary>
	/// Sets the puzzle materials.
	/// </summary>
	/// <param name="empty_material">Empty material.</param>
	public void set_puzzle_materials( Material empty_material )
	{
		for ( int i = 0; i < m_puzzle_piece_list.Length; ++i )
		{
			// m_pieces_collected must already be loaded, and at least as long as the piece list,
			// before this runs.
			if ( m_pieces_collected[i] == true )
			{
				m_puzzle_piece_list[i].GetComponent<Renderer>().sharedMaterial = m_puzzle_material;
			}
			else
			{
				m_puzzle_piece_list[i].GetComponent<Renderer>().sharedMaterial = empty_material;
			}
		}
	}
	
	/// <summary>
	/// Remaining puzzle pieces.
	/// </summary>
	/// <returns>The puzzle pieces.</returns>
	public int remaining_puzzle_pieces()
	{
		// Returns 0 before init has created the list.
		if ( m_spawnable_indices != null )
		{
			return m_spawnable_indices.Count;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Saves the instance data.
	/// </summary>
    /// <param name="scene">Current scene</param>
	public void save_instance_data( int scene )
	{
		// create key
		string encoded_key = "S" + scene + "Pzl" + m_puzzle_id + ":";
		
		// save all of the booleans
		SaveSystem.SetBitArray( encoded_key, m_pieces_collected );

		// save the current piece
		SaveSystem.SetInt( encoded_key + "cur_piece", m_current_piece );
		
		// save the times completed
		SaveSystem.SetInt( encoded_key + "times_completed", m_times_completed );
		
		// save the rank
		SaveSystem.SetInt( encoded_key + "rank", m_completion_rank );
	}
	
	/// <summary>
	/// Loads the instance data.
	/// </summary>
    /// <param name="scene">Scene</param>
	public void load_instance_data( int scene )
	{
		// create key
		string encoded_key = "S" + scene + "Pzl" + m_puzzle_id + ":";
		
		// load the booleans
		m_pieces_collected = SaveSystem.GetBitArray( encoded_key, m_puzzle_piece_list.Length );
		
		// load the current piece
		m_current_piece = SaveSystem.GetInt( encoded_key + "cur_piece", m_current_piece );
		
		// load the times completed
		m_times_completed = SaveSystem.GetInt( encoded_key + "times_completed", m_times_completed );
		
		// load the rank
		m_completion_rank = SaveSystem.GetInt( encoded_key + "rank", m_completion_rank );
		
		// go through and set the number of pieces collected and the spawnable pieces
		for ( int i = 0; i < m_puzzle_piece_list.Length; ++i )
		{
			// m_number_collected is added to and not cleared first, so this method assumes it runs
			// once, on a freshly started puzzle.
			if ( m_pieces_collected[i] == true )
			{
				++m_number_collected;
			}
			else if ( m_current_piece != i )
			{
				// A piece that was chosen but not yet redeemed is left out of the spawnable list,
				// so it cannot be drawn a second time after a reload.
				m_spawnable_indices.Add( i );
			}
		}
		
		// set the completion ratio by divide the number collected and the amount of pieces
		m_completion_ratio = (float)m_number_collected / (float)m_puzzle_piece_list.Length;
	}
}
