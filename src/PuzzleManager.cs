using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Owns the scene's puzzles (its child Puzzle components, grouped by story number). The current
/// puzzle is the one pieces are drawn for; the display puzzle is the one shown on the shared piece
/// board of the puzzle panel.
/// </summary>
public class PuzzleManager : MonoBehaviour
{
	public event Puzzle.PuzzleCompletedDelegate on_puzzle_completed_event = null;

	[SerializeField] private GameObject[] m_puzzle_pieces = null;
	[SerializeField] private Material m_empty_material = null;

	private static PuzzleManager s_instance = null;

	private Puzzle[] m_puzzles = new Puzzle[0];
	private Puzzle m_current_puzzle;
	private Puzzle m_display_puzzle;
	private Puzzle m_previous_puzzle;
	private bool m_viewing_display_puzzle = false;
	private int m_times_gone_to_help_screen = 0;
	private System.Action m_display_puzzle_changed;
	private System.Action m_puzzle_progress_changed;

	public void Awake()
	{
		s_instance = this;
	}

	public static PuzzleManager get_instance()
	{
		return s_instance;
	}

	public static Puzzle get_puzzle_static(int id)
	{
		return s_instance ? s_instance.get_puzzle(id) : null;
	}

	public void init()
	{
		m_puzzles = GetComponentsInChildren<Puzzle>(true);

		foreach (Puzzle puzzle in m_puzzles)
		{
			puzzle.init(m_puzzle_pieces);
			puzzle.set_puzzle_for_lock(m_puzzles);
			puzzle.on_puzzle_completed_event += puzzle_completed;
		}

		m_current_puzzle = m_puzzles.Length > 0 ? m_puzzles[0] : null;
		m_display_puzzle = m_current_puzzle;
	}

	#region Current puzzle
	public Puzzle get_current_puzzle()
	{
		return m_current_puzzle;
	}

	public int get_current_puzzle_id()
	{
		return m_current_puzzle.get_puzzle_id();
	}

	public int get_current_story_number()
	{
		return m_current_puzzle.get_story_number();
	}

	public void calculate_current_puzzle_piece()
	{
		if (m_current_puzzle)
		{
			m_current_puzzle.calculate_current_puzzle_piece();
		}
	}

	public bool has_puzzle_chosen_piece()
	{
		return m_current_puzzle && m_current_puzzle.has_puzzle_chosen_piece();
	}

	public ItemBase spawn_puzzle_piece(SpawnerBase spawner)
	{
		return m_current_puzzle ? m_current_puzzle.spawn_puzzle_piece(spawner) : null;
	}

	/// <summary>
	/// The pieces still to collect, counting a chosen piece that is not yet redeemed.
	/// </summary>
	public int remaining_pieces_for_current_puzzle()
	{
		if (!m_current_puzzle)
		{
			return 0;
		}
		return m_current_puzzle.remaining_puzzle_pieces() + (m_current_puzzle.has_puzzle_chosen_piece() ? 1 : 0);
	}

	/// <summary>
	/// Chooses a piece first when none is chosen. Nothing is redeemed from a finished puzzle, so a
	/// completion is paid once; a completing piece moves on to the next unfinished puzzle.
	/// </summary>
	public void redeem_current_puzzle_piece()
	{
		calculate_current_puzzle_piece();

		if (has_puzzle_chosen_piece())
		{
			m_current_puzzle.redeem_current_puzzle_piece();

			// The board shows the display puzzle, which the redeem may just have drawn over.
			if (m_display_puzzle != m_current_puzzle && !m_viewing_display_puzzle)
			{
				m_display_puzzle.set_puzzle_materials(m_empty_material);
			}

			if (m_puzzle_progress_changed != null)
			{
				m_puzzle_progress_changed();
			}

			check_current_puzzle_completed();
		}
	}

	public void redeem_current_puzzle_pieces(int count)
	{
		Puzzle puzzle = m_current_puzzle;
		for (int i = 0; i < count && puzzle == m_current_puzzle; ++i)
		{
			redeem_current_puzzle_piece();
		}
	}

	public void check_current_puzzle_completed()
	{
		if (m_current_puzzle && m_current_puzzle.get_completion_ratio() >= 1f)
		{
			set_next_uncompleted_puzzle_as_current();
		}
	}

	/// <summary>
	/// The first unlocked, unfinished puzzle from the current one on (the current one included),
	/// wrapping round. With none, the current puzzle stays.
	/// </summary>
	public void set_next_uncompleted_puzzle_as_current()
	{
		int start = System.Array.IndexOf(m_puzzles, m_current_puzzle);
		for (int i = 0; i < m_puzzles.Length; ++i)
		{
			Puzzle puzzle = m_puzzles[(start + i + m_puzzles.Length) % m_puzzles.Length];
			puzzle.check_puzzle_locked();
			if (!puzzle.is_puzzle_locked() && puzzle.get_completion_ratio() < 1f)
			{
				set_current_puzzle(puzzle);
				return;
			}
		}
	}

	public void switch_to_puzzle(int id)
	{
		Puzzle puzzle = get_puzzle(id);
		if (puzzle && puzzle != m_current_puzzle)
		{
			if (m_current_puzzle.get_completion_ratio() < 1f)
			{
				m_previous_puzzle = m_current_puzzle;
			}
			set_current_puzzle(puzzle);
		}
	}

	public void switch_to_previously_selected_uncompleted_puzzle()
	{
		if (m_previous_puzzle && m_previous_puzzle.get_completion_ratio() < 1f)
		{
			set_current_puzzle(m_previous_puzzle);
		}
		else
		{
			set_next_uncompleted_puzzle_as_current();
		}
	}

	public void reset_current_puzzle()
	{
		reset_puzzle(m_current_puzzle);
	}
	#endregion

	#region Display puzzle
	public Puzzle get_display_puzzle()
	{
		return m_display_puzzle;
	}

	public int get_display_puzzle_id()
	{
		return m_display_puzzle.get_puzzle_id();
	}

	public string get_display_puzzle_name()
	{
		return m_display_puzzle.get_name();
	}

	public PackedSprite get_display_puzzle_reward_icon()
	{
		return m_display_puzzle ? m_display_puzzle.get_reward_icon() : null;
	}

	public PackedSprite get_display_puzzle_scene_icon()
	{
		return m_display_puzzle.get_scene_icon();
	}

	public string get_display_puzzle_scene_number_text()
	{
		return m_display_puzzle.get_scene_number_text();
	}

	public int get_times_display_puzzle_completed()
	{
		return m_display_puzzle.get_times_completed_puzzle();
	}

	public bool has_display_puzzle_been_completed()
	{
		return m_display_puzzle.get_times_completed_puzzle() > 0;
	}

	/// <summary>
	/// The display puzzle's progress, 0 to 1.
	/// </summary>
	public float get_completion_ratio()
	{
		return m_display_puzzle ? m_display_puzzle.get_completion_ratio() : 0f;
	}

	/// <summary>
	/// True when the display puzzle is the current one.
	/// </summary>
	public bool is_current_puzzle_selected()
	{
		return m_display_puzzle == m_current_puzzle;
	}

	/// <summary>
	/// True when the display puzzle is locked.
	/// </summary>
	public bool is_current_puzzle_locked()
	{
		m_display_puzzle.check_puzzle_locked();
		return m_display_puzzle.is_puzzle_locked();
	}

	/// <summary>
	/// Makes the display puzzle the current one, unless it is locked.
	/// </summary>
	public void switch_puzzles()
	{
		if (!is_current_puzzle_locked())
		{
			switch_to_puzzle(m_display_puzzle.get_puzzle_id());
		}
	}

	public void switch_to_current_puzzle()
	{
		set_display_puzzle(m_current_puzzle);
	}

	public void goto_current_puzzle()
	{
		set_display_puzzle(m_current_puzzle);
	}

	public void reset_display_puzzle_variables()
	{
		set_display_puzzle(m_current_puzzle);
	}

	public void goto_next_display_puzzle_in_story()
	{
		step_display_puzzle_in_story(1);
	}

	public void goto_last_display_puzzle_in_story()
	{
		step_display_puzzle_in_story(-1);
	}

	public bool is_viewing_display_puzzle()
	{
		return m_viewing_display_puzzle;
	}

	public void view_current_display_puzzle()
	{
		m_display_puzzle.view_puzzle();
		m_viewing_display_puzzle = true;
	}

	public void reset_view_display_puzzle()
	{
		m_display_puzzle.set_puzzle_materials(m_empty_material);
		m_viewing_display_puzzle = false;
	}

	public void reset_display_puzzle()
	{
		reset_puzzle(m_display_puzzle);
	}
	#endregion

	#region Puzzles and stories
	public Puzzle get_puzzle(int id)
	{
		foreach (Puzzle puzzle in m_puzzles)
		{
			if (puzzle.get_puzzle_id() == id)
			{
				return puzzle;
			}
		}
		return null;
	}

	public int get_puzzle_story_count()
	{
		int count = 0;
		foreach (Puzzle puzzle in m_puzzles)
		{
			count = Mathf.Max(count, puzzle.get_story_number());
		}
		return count;
	}

	/// <summary>
	/// The puzzles of a story (numbered from 1) in scene order; empty past the last story.
	/// </summary>
	public Puzzle[] get_puzzles_in_story(int story)
	{
		return System.Array.FindAll(m_puzzles, puzzle => puzzle.get_story_number() == story);
	}

	public bool has_puzzle_piece_been_redeemed()
	{
		foreach (Puzzle puzzle in m_puzzles)
		{
			if (puzzle.get_completion_ratio() > 0f || puzzle.get_times_completed_puzzle() > 0)
			{
				return true;
			}
		}
		return false;
	}

	public int get_times_gone_to_help_screen()
	{
		return m_times_gone_to_help_screen;
	}

	public void increment_times_gone_to_help_screen()
	{
		++m_times_gone_to_help_screen;
	}
	#endregion

	#region Delegates
	public void register_delegate_display_puzzle_changed(System.Action callback)
	{
		m_display_puzzle_changed += callback;
	}

	public void register_delegate_puzzle_progress_changed(System.Action callback)
	{
		m_puzzle_progress_changed += callback;
	}

	public void unregister_delegate_puzzle_progress_changed(System.Action callback)
	{
		m_puzzle_progress_changed -= callback;
	}
	#endregion

	#region Save/Load
	public void save_instance_data(int scene)
	{
		foreach (Puzzle puzzle in m_puzzles)
		{
			puzzle.save_instance_data(scene);
		}

		string key = "S" + scene + "PzlMgr:";
		SaveSystem.SetInt(key + "current", m_current_puzzle ? m_current_puzzle.get_puzzle_id() : -1);
		SaveSystem.SetInt(key + "previous", m_previous_puzzle ? m_previous_puzzle.get_puzzle_id() : -1);
		SaveSystem.SetInt(key + "help", m_times_gone_to_help_screen);
	}

	/// <summary>
	/// Runs once, after init: each puzzle loads its progress, then the saved current puzzle is
	/// picked and shown.
	/// </summary>
	public void load_instance_data(int scene)
	{
		foreach (Puzzle puzzle in m_puzzles)
		{
			puzzle.load_instance_data(scene);
			puzzle.check_puzzle_locked();
		}

		string key = "S" + scene + "PzlMgr:";
		Puzzle saved = get_puzzle(SaveSystem.GetInt(key + "current", -1));
		if (saved)
		{
			m_current_puzzle = saved;
		}
		m_previous_puzzle = get_puzzle(SaveSystem.GetInt(key + "previous", -1));
		m_times_gone_to_help_screen = SaveSystem.GetInt(key + "help", 0);

		if (m_current_puzzle)
		{
			set_display_puzzle(m_current_puzzle);
		}
	}
	#endregion

	#region Private
	private void puzzle_completed(string puzzle_name, int times_completed, bool final_puzzle_in_story)
	{
		if (on_puzzle_completed_event != null)
		{
			on_puzzle_completed_event(puzzle_name, times_completed, final_puzzle_in_story);
		}
	}

	private void set_current_puzzle(Puzzle puzzle)
	{
		m_current_puzzle = puzzle;
		set_display_puzzle(puzzle);
	}

	private void set_display_puzzle(Puzzle puzzle)
	{
		m_display_puzzle = puzzle;
		m_viewing_display_puzzle = false;
		puzzle.set_puzzle_materials(m_empty_material);

		if (m_display_puzzle_changed != null)
		{
			m_display_puzzle_changed();
		}
	}

	private void step_display_puzzle_in_story(int step)
	{
		Puzzle[] story = get_puzzles_in_story(m_display_puzzle.get_story_number());
		int index = System.Array.IndexOf(story, m_display_puzzle) + step;
		set_display_puzzle(story[(index + story.Length) % story.Length]);
	}

	/// <summary>
	/// Only a finished puzzle is reset (Puzzle.reset_puzzle refills the drawable pieces on top of
	/// what is left). The board is then redrawn for the display puzzle.
	/// </summary>
	private void reset_puzzle(Puzzle puzzle)
	{
		if (puzzle.get_completion_ratio() >= 1f)
		{
			puzzle.reset_puzzle(m_empty_material);
			m_display_puzzle.set_puzzle_materials(m_empty_material);
			m_viewing_display_puzzle = false;
		}
	}
	#endregion
}
