/*
 * Turns input on the spawn button into Paplinko balls: a tap drops a ball, and a drag pulls a held
 * ball back like a slingshot and fires it on release. init wires button_behavior to the button and
 * builds the path dots, rope and shadow. PRESS records a start point, DRAG spawns and moves a
 * kinematic ball while drawing its predicted path, and release or leaving the button calls
 * shoot_ball. m_current_paplinko_ball_instance is the held ball; it is null whenever nothing is
 * held. In debug builds, update can also drive drops and launches automatically.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PaplinkoManager : MonoBehaviour
{
	/// <summary>
	/// Half-width of the random sideways shift spawn_ball gives a tap whose x is within
	/// APPROXIMATION_VARIANCE of the previous tap.
	/// </summary>
	private const float SPAWN_VARIATION = 0.5f;
	/// <summary>
	/// Also scales the random automation delay in update, giving 0.1 to 4.9 seconds.
	/// </summary>
	private const float APPROXIMATION_VARIANCE = 0.1f;
	/// <summary>
	/// Distance the released ball moves back toward its start point on each fixed step in
	/// kinematically_move_to_origin.
	/// </summary>
	private const float KINEMATIC_STEP_DELTA = 0.5f;
	/// <summary>
	/// Added to Time.fixedDeltaTime to scale the shoot force in get_path_at_time.
	/// </summary>
	private const float PATH_DELTA_TIME_ADJUSTMENT = 0.01f;

	/// <summary>
	/// These are raised through the public invoke_ methods below, or by shoot_ball and spawn_ball.
	/// </summary>
	public event Action<int> on_peggles_hit_with_one_ball_event;
	public event Action<int> on_special_peggles_hit_with_one_ball_event;
	public event Action on_ball_dropped_event;
	public event Action on_ball_shot_event;
	public event Action on_ball_bounce_event;
	public event Action on_ball_wall_bounce_event;
	
	
	[SerializeField]
	private UIButton m_tap_to_spawn_paplinko_button;
	[SerializeField]
	private GameObject m_tap_particle_emitter;
	[SerializeField]
	private PaplinkoBallBase[] m_paplinko_balls;
	[SerializeField]
	private int m_default_paplinko_ball_index;
	
	[SerializeField]
	private GameObject m_ball_drag_shadow;

	[SerializeField]
	private RopeDraw m_rope_prefab;
	
	[SerializeField]
	private GameObject m_path_node_prefab;
	/// <summary>
	/// Dots showing the predicted flight; calculate_path places them and set_path_nodes_enabled
	/// hides them.
	/// </summary>
	GameObject[] m_path_nodes;
	[SerializeField]
	private int m_amount_of_dots = 8;
	[SerializeField]
	private float m_path_delta_from_center = 0.35f;

	[SerializeField]
	private float m_drag_distance = 5.0f;

	private Vector3 m_last_touch_point = Vector3.zero;
	private Vector3 m_start_drag_position = Vector3.zero;
	[SerializeField]
	private float m_strength_of_slingshot = 125.0f;
	[SerializeField]
	private float m_min_magnitude_of_slingshot = 450.0f;

	/// <summary>
	/// The two previous touch points, newest first, used to smooth the dragged ball's position.
	/// </summary>
	Vector3[] m_last_frame_position = new Vector3[2];

	
	[SerializeField]
	private AchievementSystem.AchievementCallDescription m_ball_dropped_achievements;
	
	[SerializeField]
	private AchievementSystem.AchievementCallDescription m_ball_flung_achievements;
	
	[SerializeField]
	private AchievementSystem.AchievementCallDescription m_total_balls_played_achievements;


	/// <summary>
	/// Prefab picked by switch_paplinko_balls, not the live ball; get_current_prefab hands it out.
	/// </summary>
	private PaplinkoBallBase m_current_paplinko_ball;
	private int m_current_paplinko_ball_index;

	ButtonBoundaries.BoundaryPoints m_spawn_boundary;
	ButtonBoundaries.BoundaryPoints m_drag_boundary;

	bool m_dragging;

	/// <summary>
	/// The ball currently held by a drag. Non-null blocks PRESS and TAP and keeps
	/// hide_gameobject_after_time from hiding the shadow and rope.
	/// </summary>
	PaplinkoBallBase m_current_paplinko_ball_instance;

	GameObject m_current_ball_shadow_instance;

	RopeDraw m_current_rope_instance;

	int m_frames_dragging;

	Vector3 m_ball_shoot_force = Vector3.zero;
	Vector3 m_ball_shoot_direction = Vector3.zero;

	/// <summary>
	/// True while the help image on the spawn button is showing; the first PRESS hides it.
	/// </summary>
	bool m_button_enabled = true;
	
	/// <summary>
	/// Stays false until load_instance_data runs, so save_instance_data writes nothing before saved
	/// data is read.
	/// </summary>
	bool m_has_loaded = false;

	[SerializeField]
	private float m_drop_time = 0.5f;
	Vector3 m_launch_direction = Vector3.up;
	/// <summary>
	/// Where automation drops balls from, and the point it aims launches around.
	/// </summary>
	Vector3 m_drop_position = new Vector3(0.0f, 11.0f, 13.0f);
	public enum AUTOMATED_MODE
	{
		OFF = 0,
		DROP,
		LAUNCH,
	};
	AUTOMATED_MODE m_current_mode = AUTOMATED_MODE.OFF;
	bool m_infinite_balls = false;
	float m_current_drop_time = 0.0f;

	/// <summary>
	/// Points at the last instance whose Awake ran.
	/// </summary>
	private static PaplinkoManager s_instance;

	public void Awake ()
	{
		s_instance = this;
	}

	public static PaplinkoManager get_instance ()
	{
		return s_instance;
	}

	/// <summary>
	/// Must run after Awake and before input arrives, since button_behavior and calculate_path use
	/// the boundaries and path nodes made here.
	/// </summary>
	public void init (GameUIManager game_ui_manager)
	{
		if (m_tap_to_spawn_paplinko_button)
		{
			m_tap_to_spawn_paplinko_button.AddInputDelegate(button_behavior);

			ButtonBoundaries buttonBoundaries = m_tap_to_spawn_paplinko_button.GetComponent<ButtonBoundaries>();
			if (buttonBoundaries)
			{
				m_spawn_boundary = buttonBoundaries.get_boundary_by_name("spawn");
				m_drag_boundary = buttonBoundaries.get_boundary_by_name("drag");
			}
		}
		
		// Runs before m_has_loaded is set, so the save inside switch_paplinko_balls does nothing
		// here.
		switch_paplinko_balls(m_default_paplinko_ball_index);
		
		m_path_nodes = new GameObject[m_amount_of_dots];
		
		for (int i = 0; i < m_amount_of_dots; ++i)
		{
			if (!m_path_nodes[i])
			{
				m_path_nodes[i] = (GameObject)Instantiate(m_path_node_prefab);
				m_path_nodes[i].transform.parent = transform;
				m_path_nodes[i].GetComponent<Renderer>().enabled = false;
			}
		}
		
		if (m_rope_prefab)
		{
			m_current_rope_instance = (RopeDraw)Instantiate(m_rope_prefab);
			m_current_rope_instance.transform.parent = transform;
			m_current_rope_instance.gameObject.SetActive(false);
		}

		if (m_ball_drag_shadow)
		{
			m_current_ball_shadow_instance = (GameObject)Instantiate(m_ball_drag_shadow);
			m_current_ball_shadow_instance.transform.parent = transform;
			m_current_ball_shadow_instance.SetActive(false);
		}

		// A held ball is handed back through return_ball when any of these panels changes.
		if (game_ui_manager)
		{
			game_ui_manager.register_panel_change_delegate(return_ball, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS);
			game_ui_manager.register_panel_change_delegate(return_ball, GameUIManager.PanelChange.PANEL_HELP);
			game_ui_manager.register_panel_change_delegate(return_ball, GameUIManager.PanelChange.PANEL_OPTIONS);
			game_ui_manager.register_panel_change_delegate(return_ball, GameUIManager.PanelChange.PANEL_PRIZE);
			game_ui_manager.register_panel_change_delegate(return_ball, GameUIManager.PanelChange.PANEL_PUZZLE);
			game_ui_manager.register_panel_change_delegate(return_ball, GameUIManager.PanelChange.PANEL_QUIT_TO_MAIN);
			game_ui_manager.register_panel_change_delegate(return_ball, GameUIManager.PanelChange.PANEL_SHOP);
		}
	}

	/// <summary>
	/// Called by outside code rather than by Unity, because of the lowercase name. It does nothing
	/// outside debug builds or when automation is OFF.
	/// </summary>
	public void update ()
	{
		if (Debug.isDebugBuild)
		{
			if (m_current_mode != AUTOMATED_MODE.OFF)
			{
				m_current_drop_time += Time.deltaTime;
				if (m_current_drop_time >= m_drop_time)
				{
					m_current_drop_time = 0.0f;
					// The integer Range returns 1 to 49, so the next delay is 0.1 to 4.9 seconds.
					// For example, 23 gives 2.3 seconds.
					m_drop_time = UnityEngine.Random.Range(1,50) * APPROXIMATION_VARIANCE;
					handle_automation();
				}
			}
		}
	}

	/// <summary>
	/// If the index falls outside what MathHelper.within accepts for the array, nothing changes and
	/// nothing is saved.
	/// </summary>
	public void switch_paplinko_balls (int index)
	{
		if (MathHelper.within(index, 0, m_paplinko_balls.Length))
		{
			m_current_paplinko_ball = m_paplinko_balls[index];
			m_current_paplinko_ball_index = index;

			SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
			if (spawner)
			{
				spawner.populate_ball_pool();
			}
			
			// Saving is skipped until a load has happened.
			save_instance_data(GameBase.get_scene_number_static());
		}
	}
	public PaplinkoBallBase get_current_prefab ()
	{
		return m_current_paplinko_ball;
	}

	public int get_current_index ()
	{
		return m_current_paplinko_ball_index;
	}
	public void save_instance_data (int scene)
	{
		// Stops defaults set during init from overwriting stored values before they are read.
		if (m_has_loaded == true)
		{
			SaveSystem.SetInt("PapM::curr", m_current_paplinko_ball_index);
			m_ball_dropped_achievements.save_instance_data("PapM::drps");
			m_ball_flung_achievements.save_instance_data("PapM::flngs");
			m_total_balls_played_achievements.save_instance_data("PapM::plys");
		}
	}
	public void load_instance_data (int scene)
	{
		// Falls back to the current index when nothing is stored.
		int current_ball = SaveSystem.GetInt("PapM::curr", m_current_paplinko_ball_index);
		
		m_ball_dropped_achievements.load_instance_data("PapM::drps", 0);
		m_ball_flung_achievements.load_instance_data("PapM::flngs", 0);
		m_total_balls_played_achievements.load_instance_data("PapM::plys", 0);

		// This switch runs while m_has_loaded is still false, so it does not save. If the stored
		// index is out of range, the current ball stays.
		switch_paplinko_balls(current_ball);

		m_has_loaded = true;
	}
	/// <summary>
	/// Each invoke_ method skips the call when nothing is subscribed.
	/// </summary>
	public void invoke_peggles_hit_with_one_ball_event (int number_hit)
	{
		if (on_peggles_hit_with_one_ball_event != null)
		{
			on_peggles_hit_with_one_ball_event(number_hit);
		}
	}

	public void invoke_ball_bounce_event ()
	{
		if (on_ball_bounce_event != null)
		{
			on_ball_bounce_event();
		}
	}

	public void invoke_ball_wall_bounce_event ()
	{
		if (on_ball_wall_bounce_event != null)
		{
			on_ball_wall_bounce_event();
		}
	}

	public void invoke_special_peggles_hit_with_one_ball_event (int number_hit)
	{
		if (on_special_peggles_hit_with_one_ball_event != null)
		{
			on_special_peggles_hit_with_one_ball_event(number_hit);
		}
	}

	public bool is_dragging ()
	{
		return m_dragging;
	}

	/// <summary>
	/// Turns on every renderer under the button, then turns the button's own renderer back off, so
	/// only its children show.
	/// </summary>
	public void turn_on_spawn_help_image ()
	{
		if (m_tap_to_spawn_paplinko_button)
		{
			m_button_enabled = true;
			UnityHelper.set_renderer_recursively(m_tap_to_spawn_paplinko_button.gameObject.transform, true);
			m_tap_to_spawn_paplinko_button.GetComponent<Renderer>().enabled = false;
		}
	}

	public void turn_off_spawn_help_image ()
	{
		if (m_tap_to_spawn_paplinko_button)
		{
			m_button_enabled = false;
			UnityHelper.set_renderer_recursively(m_tap_to_spawn_paplinko_button.gameObject.transform, false);
		}
	}

	/// <summary>
	/// Input delegate for the spawn button. PRESS records where the touch began, and the other
	/// events decide from that point and from m_dragging whether to drop, fling or make a bubble.
	/// </summary>
	private void button_behavior (ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.PRESS:
		{
			// A PRESS while a ball is held is ignored, so the active drag keeps its origin.
			if (m_current_paplinko_ball_instance == null)
			{
				m_dragging = false;
				m_start_drag_position = ptr.hitInfo.point;
				// Flattened onto the button's z plane so every later distance is measured in that
				// plane.
				m_start_drag_position.z = m_tap_to_spawn_paplinko_button.transform.position.z;

				for (int i = 0; i < m_last_frame_position.Length; i++)
				{
					// Seeds both history slots with the start point, so the first smoothed drag
					// position is not pulled toward an old touch.
					m_last_frame_position[i] = m_start_drag_position;
				}

				if (m_button_enabled)
				{
					m_button_enabled = false;
					UnityHelper.set_renderer_recursively(m_tap_to_spawn_paplinko_button.gameObject.transform, false);
				}
			}
		}
		break;

		case POINTER_INFO.INPUT_EVENT.DRAG:
		{
			// Only a press that began inside the "drag" boundary can fling. The start point, not
			// the current touch, is tested.
			if (m_drag_boundary.is_within(m_start_drag_position))
			{
				// If a ball isn't being instantiated...
				if (ptr.isTap == false && m_dragging == false)
				{
					// ... get the spawner.
					SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
					
					// Without a spawner the drag does nothing. If spawning fails and the respawn
					// popup is not shown, m_dragging stays true with no ball, so later DRAG and
					// RELEASE events do nothing until the next PRESS.
					if (spawner)
					{
						// start dragging and reset the frame count.
						m_dragging = true;
						m_frames_dragging = 0;

						// clamp the start position inside the drag boundary so the ball doesn't instantiate on the rotator.
						m_start_drag_position = m_drag_boundary.clamp_within(m_start_drag_position);

						// ... Instantiate a ball at the clamped position.
						m_current_paplinko_ball_instance = spawner.spawn_consumable(m_start_drag_position, false);
						
						// The shadow marks the anchor at the start point, and the rope links it to
						// the ball.
						if (m_current_paplinko_ball_instance)
						{
							m_current_ball_shadow_instance.transform.position = m_start_drag_position;
							m_current_ball_shadow_instance.SetActive(true);
							
							if (m_current_rope_instance)
							{
								m_current_rope_instance.init(m_current_ball_shadow_instance, m_current_paplinko_ball_instance.gameObject);
								m_current_rope_instance.gameObject.SetActive(true);
							}
							
							// becomes non-kinematic on ball shoot
							m_current_paplinko_ball_instance.GetComponent<Rigidbody>().isKinematic = true;
						}
						else
						{
							// The popup shows only when the game is not paused and the spawner
							// reports zero consumables. Clearing m_dragging lets the next drag try
							// again.
							GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
							if (!game_paplinko.is_paused())
							{
								GameUIManagerPaplinko uiManager = GameUIManagerPaplinko.get_instance_paplinko();
								if (uiManager != null && spawner.get_current_consumables() == 0)
								{
									m_dragging = false;
									uiManager.show_respawn_popup();
								}
							}
						}
					}
				}
				else if (m_current_paplinko_ball_instance)
				{
					Vector3 current_touch_point = ptr.hitInfo.point;
					current_touch_point.z = m_tap_to_spawn_paplinko_button.transform.position.z;

					// Weighted average of the current touch with the two before it. For example,
					// touches at x = 4, 2 and 0 give (8 + 2 + 0) / 4 = 2.5.
					Vector3 average_point =
						(current_touch_point * 2.0f +
						m_last_frame_position[0] +
						m_last_frame_position[1]) * 0.25f;

					// With two slots this copies the newest old point into the older slot. Slot 0
					// gets the current touch after the ball is placed.
					for (int i = 1; i < m_last_frame_position.Length; i++)
					{
						m_last_frame_position[i] = m_last_frame_position[i - 1];
					}

					Vector3 drag_offset = average_point - m_start_drag_position;
					// Holds the ball within m_drag_distance of the start point. For example, with
					// a distance of 5 and an offset of (6, 8), the ball sits at start + (3, 4).
					if (drag_offset.sqrMagnitude > m_drag_distance * m_drag_distance)
					{
						drag_offset.Normalize();
						m_current_paplinko_ball_instance.transform.position = m_start_drag_position + drag_offset * m_drag_distance;
					}
					else
					{
						m_current_paplinko_ball_instance.transform.position = average_point;
					}

					m_last_frame_position[0] = current_touch_point;

					// The shadow rotation and the path both read the ball's final, clamped
					// position.
					adjust_shadow_rotation(m_current_paplinko_ball_instance.transform.position);
					calculate_path();

					// The shadow's child renderers are turned on once, on the first moved frame
					// after the ball spawns.
					if (++m_frames_dragging == 1)
					{
						foreach(Transform child in m_current_ball_shadow_instance.transform)
						{
							if (child.GetComponent<Renderer>() && child.GetComponent<Renderer>().enabled == false)
							{
								child.GetComponent<Renderer>().enabled = true;
							}
						}
					}
				}
			}
		}
		break;

		case POINTER_INFO.INPUT_EVENT.TAP:
		{
			// Tapping inside "spawn" drops a ball. A tap below that boundary's bottom edge makes a
			// bubble instead.
			if (m_current_paplinko_ball_instance == null)
			{
				if (m_spawn_boundary.is_within(m_start_drag_position))
				{
					spawn_ball(ref ptr);
					m_start_drag_position = Vector3.zero;
				}
				// if start drag position is at the bottom (i.e. not on the button), spawn a bubble
				else if (m_start_drag_position.y < m_spawn_boundary.bottom.transform.position.y)
				{
					spawn_bubble(m_start_drag_position);
				}
			}
		}
		break;

		// A release without a drag drops a ball when the press was inside "spawn"; a release after
		// a drag fires the held ball.
		case POINTER_INFO.INPUT_EVENT.RELEASE:
		{
			if (m_dragging == false)
			{
				if (m_spawn_boundary.is_within(m_start_drag_position))
				{
					spawn_ball(ref ptr);

					m_start_drag_position = Vector3.zero;
				}
			}
			else if (m_current_paplinko_ball_instance != null)
			{
				shoot_ball();
				m_start_drag_position = Vector3.zero;
			}
		}
		break;
		
		// Letting go or sliding off the button while dragging fires the ball, so a held ball is
		// not left stranded.
		case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
		{
			if (m_dragging && m_current_paplinko_ball_instance != null)
			{
				shoot_ball();
				m_start_drag_position = Vector3.zero;
			}

		}
		break;

		case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
		{
			if (m_dragging && m_current_paplinko_ball_instance != null)
			{
				shoot_ball();
				m_start_drag_position = Vector3.zero;
			}
		}
		break;
		}
	}
	void adjust_shadow_rotation(Vector3 current_drag_position)
	{
		// rotate shadow
		if (m_current_ball_shadow_instance.activeInHierarchy)
		{
			// The shadow faces along the pull from the start point to the ball.
			Vector3 direction = current_drag_position - m_start_drag_position;
			Vector3 normalized_direction = direction.normalized;

			// acos of the dot with down gives 0 to 180 degrees, and subtracting 180 maps that to
			// -180 to 0. For example, a pull straight up gives 0, straight down gives -180 and
			// straight right gives -90.
			float dot = Vector3.Dot(normalized_direction, Vector3.down);
			float rotation_angle = (Mathf.Rad2Deg * Mathf.Acos(dot)) - 180.0f;

			// Mirrored for leftward pulls, so a pull straight left gives +90. A zero pull
			// normalizes to zero, giving a dot of 0 and so -90.
			if (normalized_direction.x < 0.0f)
				rotation_angle = -rotation_angle;

			m_current_ball_shadow_instance.transform.localEulerAngles = Vector3.forward * rotation_angle;
		}
	}

	/// <summary>
	/// Cancels a held ball: it refunds one consumable, puts the ball back in the spawner's pool and
	/// clears all drag state. With no held ball it does nothing.
	/// </summary>
	public void return_ball ()
	{
		if (m_current_paplinko_ball_instance)
		{
			Player player = Player.get_instance();
			if (player)
			{
				player.increment_current_consumable(1, false, true);
			}
			
			SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
			if (spawner)
			{
				spawner.return_ball_to_pool(m_current_paplinko_ball_instance);
			}

			m_current_ball_shadow_instance.gameObject.SetActive(false);
			m_current_rope_instance.gameObject.SetActive(false);
			m_current_paplinko_ball_instance = null;
			m_start_drag_position = Vector3.zero;
			m_dragging = false;
			set_path_nodes_enabled(false);
		}
	}

	/// <summary>
	/// Fires the held ball using the force from the last calculate_path, then clears the held state
	/// so a new press can start.
	/// </summary>
	void shoot_ball ()
	{
		if (m_current_paplinko_ball_instance != null)
		{
			ParticleSystemManager.play_one_shot_effect_static(m_tap_particle_emitter, m_current_paplinko_ball_instance.transform.position, null);
			// The coroutine runs up to its first yield right away, so it reads
			// m_start_drag_position before the callers reset it to zero.
			StartCoroutine(kinematically_move_to_origin(m_current_paplinko_ball_instance, m_ball_shoot_force));

			if (m_current_ball_shadow_instance.gameObject.activeInHierarchy)
			{
				// Hidden after 0.25 seconds, unless a new ball is held by then.
				StartCoroutine(hide_gameobject_after_time(m_current_ball_shadow_instance, 0.25f));
			}
			if (m_current_rope_instance.gameObject.activeInHierarchy)
			{
				StartCoroutine(hide_gameobject_after_time(m_current_rope_instance.gameObject, 0.25f));
			}
			
			// For ball on peg bounce counting.
			m_current_paplinko_ball_instance.set_has_dropped();
			// Clearing the held ball after this means hide_gameobject_after_time can hide the
			// shadow and rope.
			m_current_paplinko_ball_instance.set_collider_enabled(true);
			m_current_paplinko_ball_instance = null;
			m_dragging = false;
			set_path_nodes_enabled(false);

			AchievementSystem.check_achievement(1, m_ball_flung_achievements);
			AchievementSystem.check_achievement(1, m_total_balls_played_achievements);

			if (on_ball_shot_event != null)
				on_ball_shot_event();
		}
	}
	
	/// <summary>
	/// Moves the ball back through the start point in fixed steps, then hands it to physics with
	/// the slingshot force.
	/// </summary>
	IEnumerator kinematically_move_to_origin (PaplinkoBallBase ball, Vector3 end_force)
	{
		// Captured once, before the first yield.
		Vector3 end_position = m_start_drag_position;
		Vector3 direction = (end_position - ball.transform.position).normalized;

		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();

		// Stops once the ball has reached or passed the end point along the original direction.
		// For example, starting 1.2 away, steps of 0.5 stop at 1.5, overshooting by 0.3. If the
		// ball starts on the point, the direction is zero and no steps run.
		while (Vector3.Dot(end_position - ball.transform.position, direction) > 0.0f)
		{
			yield return new WaitForFixedUpdate();
			
			// Paused frames skip the step but keep looping.
			if (game_paplinko != null && game_paplinko.is_paused() == true) continue;

			ball.transform.position = ball.transform.position + direction * KINEMATIC_STEP_DELTA;
		}

		// Only here does the ball become non-kinematic, take gravity and receive end_force.
		ball.GetComponent<Rigidbody>().isKinematic = false;
		ball.GetComponent<Rigidbody>().useGravity = true;
		ball.GetComponent<Rigidbody>().AddForce(end_force);
	}

	/// <summary>
	/// Drops a ball at m_start_drag_position and raises the drop achievements and event when the
	/// spawner returns a ball.
	/// </summary>
	void spawn_ball (ref POINTER_INFO ptr)
	{
		SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
		if (spawner)
		{
			// Move position if the ball is being spawned in the same place as the last one.
			Vector3 distance = m_start_drag_position - m_last_touch_point;
			// The last point is saved before the jitter. For example, a last x of 2.0 and a tap at
			// 2.05 differ by 0.05 < 0.1, so 2.05 is stored and the drop shifts by a random amount
			// in ±0.5.
			if (Mathf.Abs(distance.x) < APPROXIMATION_VARIANCE)
			{
				m_last_touch_point = m_start_drag_position;
				m_start_drag_position += Vector3.right * UnityEngine.Random.Range(-SPAWN_VARIATION, SPAWN_VARIATION);
			}
			else
			{
				m_last_touch_point = m_start_drag_position;
			}

			// The second argument is off in infinite-ball automation.
			if (spawner.spawn_consumable(m_start_drag_position, !m_infinite_balls, false, true) != null)
			{
				ParticleSystemManager.play_one_shot_effect_static(m_tap_particle_emitter, m_start_drag_position, null);
			
				AchievementSystem.check_achievement(1, m_ball_dropped_achievements);
				AchievementSystem.check_achievement(1, m_total_balls_played_achievements);

				if (on_ball_dropped_event != null)
					on_ball_dropped_event();
			}
			else
			{
				// Same respawn popup rule as a failed drag spawn: not paused and zero consumables.
				GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
				if (!game_paplinko.is_paused())
				{
					GameUIManagerPaplinko uiManager = GameUIManagerPaplinko.get_instance_paplinko();
					if (uiManager && spawner.get_current_consumables() == 0)
					{
						uiManager.show_respawn_popup();
					}
				}
			}
		}
	}

	void spawn_bubble (Vector3 spawn_position)
	{
		PeggleManager peggle_manager = PeggleManager.get_instance();
		if (peggle_manager)
		{
			peggle_manager.create_bubble_at(spawn_position);
		}
	}

	IEnumerator hide_gameobject_after_time (GameObject game_object, float time)
	{
		yield return new WaitForSeconds(time);
		
		// dont deactivate if we are holding onto it!!!
		if (!m_current_paplinko_ball_instance)
		{
			// Skips hiding while a ball is held, since the same shadow and rope are reused for it.
			game_object.SetActive(false);
		}
	}

	/// <summary>
	/// Recomputes the shoot force from the pull and lays the path dots along the predicted flight,
	/// stopping at the first surface hit.
	/// </summary>
	void calculate_path ()
	{
		// The force points from the ball back toward the start point, like a slingshot.
		m_ball_shoot_force = m_start_drag_position - m_current_paplinko_ball_instance.transform.position;
		m_ball_shoot_direction = m_ball_shoot_force.normalized;

		// The scaled force has a floor of m_min_magnitude_of_slingshot. With the defaults, a pull
		// of 2 gives 250 < 450, so the force becomes direction × 450, while a pull of 5 gives 625.
		if ((m_ball_shoot_force * m_strength_of_slingshot).magnitude < m_min_magnitude_of_slingshot)
		{
			m_ball_shoot_force = m_ball_shoot_direction * m_min_magnitude_of_slingshot;
		}
		else
		{
			m_ball_shoot_force = m_ball_shoot_force * m_strength_of_slingshot;
		}
		
		// Dots are sampled at t = 0.05, 0.10 and so on, one step per dot.
		float time = 0.05f;

		bool hit_surface = false;
		

		// After a hit, every later dot is hidden and left where it was.
		for (int i = 0; i < m_path_nodes.Length; i++)
		{
			m_path_nodes[i].GetComponent<Renderer>().enabled = !hit_surface;
			if (!hit_surface)
			{
				m_path_nodes[i].transform.position = get_path_at_time(time);
				
				if (i > 0)
				{
					RaycastHit hit;
					Vector3 new_direction = m_path_nodes[i].transform.position - m_path_nodes[i - 1].transform.position;
					float new_distance = new_direction.magnitude;
					new_direction.Normalize();
					
					// Sideways vector in the play plane, used to cast two extra rays at the ball's
					// edges as well as its centre line.
					Vector3 delta = Vector3.Cross(Vector3.forward, new_direction);
					
					// Hits on objects tagged "Ball" are ignored. On an edge hit, the dot is
					// shifted back by the same offset so it stays on the centre line. The first
					// dot is never raycast.
					if (Physics.Raycast(m_path_nodes[i - 1].transform.position + (delta * m_path_delta_from_center), new_direction, out hit, new_distance) && !hit.transform.gameObject.CompareTag("Ball"))
					{
						m_path_nodes[i].transform.position = hit.point - (delta * m_path_delta_from_center);
						hit_surface = true;
					}
					else if (Physics.Raycast(m_path_nodes[i - 1].transform.position - (delta * m_path_delta_from_center), new_direction, out hit, new_distance) && !hit.transform.gameObject.CompareTag("Ball"))
					{
						m_path_nodes[i].transform.position = hit.point + (delta * m_path_delta_from_center);
						hit_surface = true;
					}
					else if (Physics.Raycast(m_path_nodes[i - 1].transform.position, new_direction, out hit, new_distance) && !hit.transform.gameObject.CompareTag("Ball"))
					{
						m_path_nodes[i].transform.position = hit.point;
						hit_surface = true;
					}
				}

				time += 0.05f;
			}
		}
	}
	
	Vector3 get_path_at_time (float time)
	{
		// start + force × (fixedDeltaTime + 0.01) × t + gravity × t². For example, with
		// fixedDeltaTime 0.02, a force of 450 up and t = 0.05, the force term is 0.675 up and the
		// gravity term is about 0.0245 down.
		return m_start_drag_position + (m_ball_shoot_force * (Time.fixedDeltaTime + PATH_DELTA_TIME_ADJUSTMENT) * time) + (Physics.gravity * time * time);
	}

	void set_path_nodes_enabled (bool enabled)
	{
		for (int i = 0; i < m_path_nodes.Length; i++)
		{
			m_path_nodes[i].GetComponent<Renderer>().enabled = enabled;
		}
	}

	/// <summary>
	/// update only reaches handle_automation in debug builds.
	/// </summary>
	public void begin_ball_automation(AUTOMATED_MODE mode, bool infinite)
	{
		m_current_mode = mode;
		m_infinite_balls = infinite;
	}

	public void end_ball_automation()
	{
		m_current_mode = AUTOMATED_MODE.OFF;
		m_infinite_balls = false;
	}

	/// <summary>
	/// Simulates one player action for the current mode: a DROP tap or a LAUNCH drag that is fired
	/// in the same call.
	/// </summary>
	public void handle_automation()
	{
		if (m_current_mode == AUTOMATED_MODE.DROP)
		{
			// Setting both to the same point always passes spawn_ball's repeat check, so automated
			// drops spread by up to 0.5 either side.
			m_start_drag_position = m_drop_position;
			m_last_touch_point = m_drop_position;

			POINTER_INFO ptr = new POINTER_INFO();
			spawn_ball(ref ptr);
		}
		else if (m_current_mode == AUTOMATED_MODE.LAUNCH)
		{
			// The integer Range gives -100 to 99, so the sideways offset is -1.0 to 0.99, with y
			// staying 1.
			m_launch_direction.x = UnityEngine.Random.Range(-100,100) * .01f;
			// get the spawner
			SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
			if (spawner)
			{
				// start dragging and reset the frame count.
				m_dragging = true;
				m_frames_dragging = 0;
				// clamp the drop position inside the drag boundary so the ball doesn't instantiate on the rotator.
				m_start_drag_position = m_drag_boundary.clamp_within(m_drop_position);
						
				// ... Instantiate a ball at the clamped position.
				m_current_paplinko_ball_instance = spawner.spawn_consumable(m_start_drag_position, !m_infinite_balls, false, false);
						
				if (m_current_paplinko_ball_instance)
				{
					// prepare fun things
					m_current_ball_shadow_instance.transform.position = m_start_drag_position;
					m_current_ball_shadow_instance.SetActive(true);
							
					if (m_current_rope_instance)
					{
						m_current_rope_instance.init(m_current_ball_shadow_instance, m_current_paplinko_ball_instance.gameObject);
						m_current_rope_instance.gameObject.SetActive(true);
					}
							
					// becomes non-kinematic on ball shoot
					m_current_paplinko_ball_instance.GetComponent<Rigidbody>().isKinematic = true;
				}
				else
				{
					GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
					if (!game_paplinko.is_paused())
					{
						GameUIManagerPaplinko uiManager = GameUIManagerPaplinko.get_instance_paplinko();
						if (uiManager != null && spawner.get_current_consumables() == 0)
						{
							m_dragging = false;
							uiManager.show_respawn_popup();
						}
					}
				}
			}

			// Aims one unit below the drop point plus the random sideways offset, clamped into the
			// drag boundary and then limited to m_drag_distance, as a real drag would be.
			if (m_current_paplinko_ball_instance)
			{
				// aiming
				Vector3 current_touch_point = m_drag_boundary.clamp_within(m_drop_position - m_launch_direction);
				// Flattened onto the button's z plane, as real touches are.
				current_touch_point.z = m_tap_to_spawn_paplinko_button.transform.position.z;
						
				float distance = Vector3.Distance(m_start_drag_position, current_touch_point);
				if (distance > m_drag_distance)
				{
					Vector3 direction = (current_touch_point - m_start_drag_position).normalized;
					Vector3 new_point = m_start_drag_position + direction * m_drag_distance;
					m_current_paplinko_ball_instance.transform.position = new_point;
				}
				else
				{
					m_current_paplinko_ball_instance.transform.position = current_touch_point;
				}
						
				adjust_shadow_rotation(m_current_paplinko_ball_instance.transform.position);
				calculate_path();
						
				if (++m_frames_dragging == 1)
				{
					foreach(Transform child in m_current_ball_shadow_instance.transform)
					{
						if (child.GetComponent<Renderer>() && child.GetComponent<Renderer>().enabled == false)
						{
							child.GetComponent<Renderer>().enabled = true;
						}
					}
				}
			}
			// Fires the ball right away. If no ball spawned, shoot_ball does nothing.
			shoot_ball();
		}
	}
}
