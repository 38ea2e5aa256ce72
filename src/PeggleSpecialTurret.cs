/*
 * Absorbs up to m_max_balls_absorbed balls: each is frozen, parented to the turret and has its
 * particle renderers hidden. It is then fired along the turret's up axis after m_shoot_delay
 * seconds of unpaused time. Firing returns the ball to the spawner's consumable parent, restores
 * its particles, plays the sound and credits it the multiplied score. The turret turns off once no
 * balls remain. Meanwhile Update orbits the turret around m_center_object, optionally rerolling
 * speed and direction every m_random_time seconds while not paused.
 */
using UnityEngine;
using System.Collections;

public class PeggleSpecialTurret : PeggleSpecialBase
{
	[SerializeField]
	private bool m_only_show_arrow_when_loaded = false;
	[SerializeField]
	private bool m_random_direction = false;
	[SerializeField]
	private bool m_random_rotation_speed = false;
	[SerializeField]
	private PackedSprite m_arrow_sprite;
	[SerializeField]
	private GameObject m_center_object;
	[SerializeField]
	private float m_rotation_degrees_per_second = 20.0f;
	[SerializeField]
	private float m_shoot_velocity = 20.0f;
	[SerializeField]
	private float m_shoot_delay = 3.0f;
	[SerializeField]
	private int m_max_balls_absorbed = 1;
	[SerializeField]
	private float m_min_random_degrees_per_second = 20.0f;
	[SerializeField]
	private float m_max_random_degrees_per_second = 180.0f;
	[SerializeField]
	private SoundItemPaplinko.SoundEnum m_shoot_sound = SoundItemPaplinko.SoundEnum.SOUND_PEGGLE_HIT;
	[SerializeField]
	private float m_random_time = 1.0f;
	private float m_random_timer = 0.0f;

	private System.Collections.Generic.List<PaplinkoBallBase> m_absorbed_balls = new System.Collections.Generic.List<PaplinkoBallBase>();
	/// <summary>
	/// Set by the paused delegate registered with GamePaplinko in do_init_logic, which is removed
	/// when the last ball is fired.
	/// </summary>
	private bool m_is_paused;

	protected override void do_init_logic()
	{
		set_destructible_peggle(false);
		if (m_only_show_arrow_when_loaded)
		{
			m_arrow_sprite.gameObject.SetActive(false);
		}

		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		if (game != null)
		{
			game.register_paused_delegate(paused);
		}
	}

	protected override void do_hit_logic(PaplinkoBallBase paplinko_ball)
	{
		// Balls past the limit are not held, but they still get the base hit handling.
		if (m_absorbed_balls.Count < m_max_balls_absorbed)
		{
			paplinko_ball.gameObject.GetComponent<Rigidbody>().isKinematic = true;
			paplinko_ball.transform.parent = transform;
			paplinko_ball.transform.localPosition = new Vector3(0.0f, 0.0f, -0.5f);
			m_absorbed_balls.Add(paplinko_ball);
			m_arrow_sprite.gameObject.SetActive(true);

			foreach (Transform child in paplinko_ball.transform)
			{
				if (child.GetComponent<ParticleSystem>())
				{
					UnityHelper.set_renderer_recursively(child, false);
				}
			}

			StartCoroutine(shoot_ball_with_delay(paplinko_ball, m_shoot_delay));
		}
		base.do_hit_logic(paplinko_ball);
	}

	private IEnumerator shoot_ball_with_delay(PaplinkoBallBase ball, float delay)
	{
		float delay_timer = delay;
		// Counts down only over unpaused frames and ends once below zero, so a 3 second delay
		// lasts a little over 3 seconds of unpaused play.
		while (delay_timer >= 0.0f)
		{
			if (!m_is_paused)
			{
				delay_timer -= Time.deltaTime;
			}
			yield return new WaitForEndOfFrame();
		}
		// A ball already removed from the list is not fired twice.
		if (m_absorbed_balls.Contains(ball))
		{
			shoot_ball(ball);
		}
	}

	private void shoot_ball_tap()
	{
		if (!m_is_paused && m_absorbed_balls.Count > 0)
		{
			shoot_ball(m_absorbed_balls[0]);
		}
	}

	private void shoot_ball(PaplinkoBallBase ball)
	{
		m_absorbed_balls.Remove(ball);

		SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
		if (spawner != null)
		{
			// Zeroing the local position first makes the ball leave from the turret's pivot, since
			// assigning a parent keeps the world position.
			ball.transform.localPosition = Vector3.zero;
			ball.transform.parent = spawner.get_consumable_parent().transform;
		}

		// Offsets the ball 1.15 units along the turret's up axis, the firing direction, before
		// physics resumes.
		move_ball_outside_collision(ball, 1.15f, transform.up);

		ball.gameObject.GetComponent<Rigidbody>().isKinematic = false;
		ball.GetComponent<Rigidbody>().velocity = transform.up * m_shoot_velocity;
		SoundManagerPaplinko.play_sound_static(m_shoot_sound);

		foreach (Transform child in ball.transform)
		{
			if (child.GetComponent<ParticleSystem>())
			{
				UnityHelper.set_renderer_recursively(child, true);
			}
		}

		if (m_absorbed_balls.Count <= 0)
		{
			GamePaplinko game = GamePaplinko.get_instance_paplinko();
			if (game != null)
			{
				game.unregister_paused_delegate(paused);
			}
			turn_off_peggle();
		}

		// A shot heading right (up.x > 0) gets a top-left bouncing pop-up; otherwise the pop-up
		// bounces top-right.
		if (transform.up.x > 0.0f)
		{
			display_score(ball, true);
		}
		else
		{
			display_score(ball, false);
		}
	}
	private void display_score(PaplinkoBallBase ball, bool bounce_left)
	{
		GamePaplinko game = GamePaplinko.get_instance_paplinko();
		if (game == null) { return; }
		// The score comes from the game's multiplier, and the pop-up floors it, so 12.7 shows as
		// 12.
		float score = game.get_multiplied_score(get_score_value());

		if (ball)
		{
			ball.register_points_earned(score);
		}

		PopUpDescriptions.PopUpMotions motion;

		if (bounce_left)
		{
			motion = PopUpDescriptions.PopUpMotions.BOUNCE_TOP_LEFT;
		}
		else
		{
			motion = PopUpDescriptions.PopUpMotions.BOUNCE_TOP_RIGHT;
		}

		GameUIManagerPaplinko gui_manager = GameUIManagerPaplinko.get_instance_paplinko();
		if (gui_manager != null)
		{
			gui_manager.display_text_pop_up(Mathf.FloorToInt(score).ToString(), m_score_font_color_used, gameObject.transform.position, motion);
		}
	}

	private void move_ball_outside_collision(PaplinkoBallBase ball, float distance, Vector3 direction)
	{
		// Normalising makes distance the exact offset length, whatever the length of the given
		// direction.
		direction.Normalize();
		ball.transform.localPosition += (direction * distance);
	}

	public void paused(bool paused)
	{
		m_is_paused = paused;
	}

	public void Update()
	{
		if (!m_is_paused)
		{
			// m_random_timer starts at 0, so the first reroll happens after m_random_time seconds.
			if (m_random_timer >= m_random_time)
			{
				if (m_random_rotation_speed)
				{
					m_rotation_degrees_per_second = Random.Range(m_min_random_degrees_per_second, m_max_random_degrees_per_second);
				}
				if (m_random_direction)
				{
					// Multiplies the current speed by ±1. Mathf.Sign returns 1 for zero, so
					// without random speed each reroll either keeps or flips the previous speed.
					m_rotation_degrees_per_second *= Mathf.Sign(Random.Range(-1.0f, 1.0f));
				}
				m_random_timer = 0.0f;
			}
			m_random_timer += Time.deltaTime;
			// Spins around the centre object's position on the z axis.
			transform.RotateAround(m_center_object.transform.position, new Vector3(0.0f, 0.0f, 1.0f), m_rotation_degrees_per_second * Time.deltaTime);
		}
	}
}
