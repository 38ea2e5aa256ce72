using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PuzzleTests : GameTest
{
	private static void set_field(object target, string field, object value)
	{
		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (info != null)
			{
				info.SetValue(target, value);
				return;
			}
		}
		throw new ArgumentException(field);
	}

	private static Puzzle add_puzzle(GameObject parent, int id, string name, Material picture, Puzzle needs)
	{
		GameObject puzzle_object = new GameObject(name);
		puzzle_object.transform.parent = parent.transform;
		Puzzle puzzle = puzzle_object.AddComponent<Puzzle>();
		set_field(puzzle, "m_puzzle_id", id);
		set_field(puzzle, "m_story_number", 1);
		set_field(puzzle, "m_puzzle_name", name);
		set_field(puzzle, "m_puzzle_material", picture);
		set_field(puzzle, "m_puzzle_to_check_for_lock", needs);
		return puzzle;
	}

	// As the game scene holds them: a PuzzleManager over two puzzles of story 1 that share a board
	// of three pieces; the second is locked until the first is done. Started as Main starts it.
	private static PuzzleManager start_scene(int scene, Material picture, Material empty, GameObject[] pieces)
	{
		GameObject root = new GameObject("PuzzleManager");
		PuzzleManager manager = root.AddComponent<PuzzleManager>();
		for (int i = 0; i < pieces.Length; ++i)
		{
			pieces[i] = new GameObject("Piece" + i);
			pieces[i].AddComponent<MeshRenderer>();
		}
		Puzzle first = add_puzzle(root, 1, "Meadow", picture, null);
		add_puzzle(root, 2, "Forest", picture, first);
		set_field(manager, "m_puzzle_pieces", pieces);
		set_field(manager, "m_empty_material", empty);

		manager.init();
		manager.load_instance_data(scene);
		return manager;
	}

	[Fact]
	public void pieces_complete_a_puzzle_the_next_is_chosen_and_progress_survives_a_restart()
	{
		EngineLoop.reset();
		int scene = 1000 + new System.Random().Next(1000000);
		Material picture = new Material();
		Material empty = new Material();
		GameObject[] pieces = new GameObject[3];
		PuzzleManager manager = start_scene(scene, picture, empty, pieces);
		string completed = null;
		manager.on_puzzle_completed_event += (name, times, final) => completed = name + " x" + times;

		manager.redeem_current_puzzle_piece();
		Assert.Equal(1f / 3f, manager.get_completion_ratio(), 3);
		Assert.True(manager.has_puzzle_piece_been_redeemed());
		Assert.Single(pieces, piece => piece.GetComponent<Renderer>().sharedMaterial == picture);

		manager.redeem_current_puzzle_pieces(5);
		Assert.Equal("Meadow x1", completed);
		Assert.Equal(2, manager.get_current_puzzle_id());
		Assert.Equal(0f, manager.get_completion_ratio());
		manager.redeem_current_puzzle_piece();

		manager.save_instance_data(scene);
		SaveSystem.force_save_queue();
		EngineLoop.reset();
		manager = start_scene(scene, picture, empty, pieces);

		Assert.Equal(2, manager.get_current_puzzle_id());
		Assert.Equal(1f / 3f, manager.get_completion_ratio(), 3);
		Assert.Equal(1, PuzzleManager.get_puzzle_static(1).get_times_completed_puzzle());
		Assert.Equal(1f, PuzzleManager.get_puzzle_static(1).get_completion_ratio());
	}
}
