/*
 * A Unity ball component for a peg-drop game that saves its starting pose and face-sprite poses in
 * init, then restores them, its physics state and its counters in reset. Collision callbacks count
 * peg hits, play hit sounds and raise manager bounce events, and Update pushes the ball if it
 * stays pressed against pegs too long. Once set_has_dropped has been called, trigger callbacks run
 * the bucket logic: entering picks a redeem or miss face animation and notifies registered
 * delegates, staying past a deadline reports hit counts and hands the ball to the spawner, and
 * leaving plays a leave animation. init must run before reset or play_animation when face sprites
 * are configured, because revert_to_idle_state reads the poses init saves.
 */
using UnityEngine;
using System;
using System.Collections;

public class PaplinkoBallBase : MonoBehaviour
{
	/// <summary>
	/// One face sprite plus an index into PaplinkoBallAnimationInfo; animation_states is not
	/// serialized and is filled by init, with slots 0 idle, 1 peg hit, 2-3 redeem, 4-5 miss, 6
	/// leave bucket and 7 leave after a miss.
	/// </summary>
	[Serializable]
	protected class FaceSpriteInfo
	{
		public PackedSprite face_sprite;
		public int animation_info_index;

		[System.NonSerialized]
		public PaplinkoBallAnimationInfo.FaceAnimationInfoGroup.FaceAnimationInfo[] animation_states = new PaplinkoBallAnimationInfo.FaceAnimationInfoGroup.FaceAnimationInfo[NUMBER_OF_FACE_ANIMATIONS];
	}

	[SerializeField] protected FaceSpriteInfo[] m_face_sprites;
	[SerializeField] private Collider m_ball_collider;
	/// <summary>
	/// Parallel to m_face_sprites: entry i holds the local pose of face sprite i saved by init, and
	/// stays null where that sprite is unset, which revert_to_idle_state also skips.
	/// </summary>
	private TransformDescription[] m_inital_sprite_transforms;
	protected PackedSprite m_face_sprite;
	private Vector3 m_initial_position = Vector3.zero;
	private Quaternion m_initial_rotation = Quaternion.identity;
	private Vector3 m_initial_scale = Vector3.one;

	/// <summary>
	/// Toggles between 0 and 1 on peg hits and is added to REDEEM_START or MISS_START to choose the
	/// "from idle" or "from hit" variant; for example, a miss with value 1 plays slot 4 + 1 = 5,
	/// miss_from_hit.
	/// </summary>
	private int m_current_animation = 1;

	private const int NUMBER_OF_FACE_ANIMATIONS = 8;

	protected Vector3 m_paused_velocity;
	protected Vector3 m_paused_angular_velocity;
	protected bool m_paused;

	private float m_collision_timer;
	private const float TIME_STUCK_BEFORE_ACTION = 2.0f;
	private const float STUCK_FORCE = 200.0f; 
	/// <summary>
	/// Flipped between 0 and 1 on every peg contact, so m_stuck_collisions always keeps the two
	/// most recent peg collisions, the newest at this index.
	/// </summary>
	private int m_stuck_collision_index; 
	
	protected float m_paplinko_ball_score = 0.0f;
	protected int m_special_pegs_hit = 0;
	protected int m_pegs_hit = 0;

	private bool m_destroy_slime = false;

	private bool m_has_been_redeemed;
	private bool m_has_dropped;
	[SerializeField] protected float m_time_before_bucket_counts = 0.5f; 
	/// <summary>
	/// A deadline Time.time will not reach in play, so a bucket cannot count the ball until
	/// OnTriggerEnter sets a real one.
	/// </summary>
	protected float m_target_time_in_bucket = 9e+13f;
	private Collision[] m_stuck_collisions = new Collision[2];
	private GameObject m_bucket_currently_in;
	private bool m_miss_animation_playing = false;

	private const int MISS_START = 4;
	private const int REDEEM_START = 2;
	private const int LEAVE_BUCKET = 6;
	private const int LEAVE_FROM_MISS = 7;

	private bool m_is_affected_by_miss = true;

	[SerializeField] private SoundItemPaplinko.SoundEnum m_currency_collected_sound = SoundItemPaplinko.SoundEnum.SOUND_CURRENCY_COLLECTED;

	public delegate void OnTriggerEnterDelegate(ItemBase item_in_trigger, GameObject bucket, GameObject ball);
	public delegate void OnTriggerExitDelegate(GameObject ball);

	event OnTriggerEnterDelegate m_on_trigger_enter_delegate;
	event OnTriggerExitDelegate m_on_trigger_exit_delegate;

	private class TransformDescription
	{
		public Quaternion initial_local_rotation;
		public Vector3 initial_local_position;
		public Vector3 initial_local_scale;

		public TransformDescription(Vector3 pos, Quaternion rot, Vector3 scale)
		{
			initial_local_position = pos;
			initial_local_rotation = rot;
			initial_local_scale = scale;
		}
	}

	public void init()
	{	
		// With no configured face sprites, the ball falls back to the first PackedSprite among its
		// children and plays that sprite's numbered animations directly.
		if(m_face_sprites.Length == 0)
		{
			m_face_sprite = gameObject.GetComponentInChildren<PackedSprite>();
		}
		else
		{
			m_inital_sprite_transforms = new TransformDescription[m_face_sprites.Length];

			for(int i = 0; i < m_face_sprites.Length; ++i)
			{
				if(m_face_sprites[i].face_sprite)
				{
					m_inital_sprite_transforms[i] = new TransformDescription(m_face_sprites[i].face_sprite.transform.localPosition, 
					                                                        m_face_sprites[i].face_sprite.transform.localRotation, 
					                                                        m_face_sprites[i].face_sprite.transform.localScale);

					PaplinkoBallAnimationInfo.FaceAnimationInfoGroup animation_info_group = PaplinkoBallAnimationInfo.get_animation_info(m_face_sprites[i].animation_info_index);

					// If no group is found, this sprite's slots stay null and play_animation skips
					// it.
					if(animation_info_group != null)
					{
						m_face_sprites[i].animation_states[0] = animation_info_group.idle_animation;
						m_face_sprites[i].animation_states[1] = animation_info_group.peggle_hit_animation;
						m_face_sprites[i].animation_states[REDEEM_START] = animation_info_group.redeem_from_idle_animation;
						m_face_sprites[i].animation_states[REDEEM_START + 1] = animation_info_group.redeem_from_hit_animation;
						m_face_sprites[i].animation_states[MISS_START] = animation_info_group.miss_from_idle_animation;
						m_face_sprites[i].animation_states[MISS_START + 1] = animation_info_group.miss_from_hit_animation;	
						m_face_sprites[i].animation_states[LEAVE_BUCKET] = animation_info_group.leave_bucket_animation;
						m_face_sprites[i].animation_states[LEAVE_FROM_MISS] = animation_info_group.leave_bucket_from_miss_animation;	
					}
				}
			}
		} 
		
		// Saved so reset can put the ball back where it started.
		m_initial_position = transform.localPosition;
		m_initial_rotation = transform.localRotation;
		m_initial_scale = transform.localScale;
	}

	public void reset()
	{
		// The next peg hit computes |1 - 1| = 0, so the toggle starts over.
		m_current_animation = 1;

		revert_to_idle_state();

		for(int i = 0; i < m_face_sprites.Length; ++i)
		{
			if(m_face_sprites[i].face_sprite != null)
			{
				m_face_sprites[i].face_sprite.RevertToStatic();
			}
		}

		m_paused = false;

		m_pegs_hit = 0;
		m_special_pegs_hit = 0;
		m_paplinko_ball_score = 0.0f;

		m_is_affected_by_miss = true;
		m_destroy_slime = false;

		m_has_been_redeemed = false;

		m_has_dropped = false;
		m_target_time_in_bucket = 9e+13f;

		transform.localPosition = m_initial_position;
		transform.localRotation = m_initial_rotation;
		transform.localScale = m_initial_scale;

		// Clears the kinematic flag pause_simulation may have set; m_paused is already cleared
		// above, so a later unpause does nothing.
		GetComponent<Rigidbody>().isKinematic = false;
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

		TrailRenderer trail_renderer = gameObject.GetComponent<TrailRenderer>();

		if(null != trail_renderer)
		{
			trail_renderer.Clear();
		}

		UnityHelper.set_renderer_recursively(transform, true);

		//Destroy any shields
		foreach(Transform child in transform)
		{
			if(child.gameObject.name.Contains("Shield"))
			{
				Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Pausing saves both velocities and makes the body kinematic, but only on the first pause, so
	/// repeated pause calls keep the original saved values. Unpausing acts only when paused; a
	/// saved velocity of zero is replaced by (-1, 1, 0).
	/// </summary>
	public void pause_simulation(bool pause)
	{
		if (pause)
		{
			if (!m_paused)
			{
				m_paused_velocity = gameObject.GetComponent<Rigidbody>().velocity;
				m_paused_angular_velocity = gameObject.GetComponent<Rigidbody>().angularVelocity;
				gameObject.GetComponent<Rigidbody>().isKinematic = pause;
			}
		}
		else if(m_paused)
		{
			gameObject.GetComponent<Rigidbody>().isKinematic = pause;

			if(m_paused_velocity == Vector3.zero)
			{
				gameObject.GetComponent<Rigidbody>().velocity = Vector3.up + Vector3.left;
			}
			else
			{
				gameObject.GetComponent<Rigidbody>().velocity = m_paused_velocity;
			}

			gameObject.GetComponent<Rigidbody>().angularVelocity = m_paused_angular_velocity;
		}

		m_paused = pause;


	}

	public bool is_simulation_paused()
	{
		return m_paused;
	}

	public void turn_on_gravity_after_delay(float delay_time)
	{
		StartCoroutine(turn_on_gravity_after_delay_coroutine(delay_time));
	}

	private IEnumerator turn_on_gravity_after_delay_coroutine(float delay_time)
	{
		yield return new WaitForSeconds(delay_time);

		// The Rigidbody is checked again because the wait may end after it has been removed.
		if(GetComponent<Rigidbody>() != null)
		{
			GetComponent<Rigidbody>().useGravity = true;
		}
	}

	private void OnCollisionEnter(Collision collision) 
	{
		// Starting at index 0, the first peg contact goes to slot 1 and the second to slot 0.
		if(collision.collider.CompareTag("Peggle"))
		{
			m_stuck_collision_index ^= 1; 
			m_stuck_collisions[m_stuck_collision_index] = collision;
		}
	}	
	
	void Update()
	{
		// Time counts only while a peg contact is held; OnCollisionExit zeroes the timer and
		// clears both slots, so after 2 seconds the force is added every frame until the ball
		// separates.
		if(m_stuck_collisions[m_stuck_collision_index] != null)
		{
			if((m_collision_timer += Time.deltaTime) > TIME_STUCK_BEFORE_ACTION)
			{
				// With two pegs, the push is the cross product of their contact line with the z
				// axis. For contacts at (1,0,0) and (0,0,0), line is (1,0,0) and the push is
				// (0,-1,0) times 200.
				if(m_stuck_collisions[m_stuck_collision_index ^ 1] != null)
				{
					// The line that connects the two peggs
					Vector3 line = (m_stuck_collisions[m_stuck_collision_index].contacts[0].point - m_stuck_collisions[m_stuck_collision_index ^ 1].contacts[0].point).normalized;
					
					// The line perpendicular to that line
					Vector3 push = Vector3.Cross(line, Vector3.forward);
					
					// Add a force in the direction perpendicular to the connecting line
					GetComponent<Rigidbody>().AddForce(push * PaplinkoBallBase.STUCK_FORCE);
				}
				else
				{
					// Just add an upward force
					GetComponent<Rigidbody>().AddForce(Vector3.up * PaplinkoBallBase.STUCK_FORCE);
				}
			}
		}
	}
	
	/// <summary>
	/// The peg branch needs a PeggleBase on the peg object. The reset at the end runs for any tag,
	/// so leaving any collider stops the stuck push.
	/// </summary>
	private void OnCollisionExit(Collision collision) 
	{
		if(collision.gameObject.CompareTag("Peggle"))
		{
			play_hit_animation();
			
			PeggleBase peggle = collision.gameObject.GetComponent<PeggleBase>();
			SoundManagerPaplinko.play_sound_static(peggle.get_hit_sound());
			++m_pegs_hit;
			
			if(peggle.is_special_peg())
			{
				++m_special_pegs_hit;
			}
			
		}
		else if(collision.gameObject.CompareTag("Ball"))
		{
			SoundManagerPaplinko.play_sound_static(SoundItemPaplinko.SoundEnum.SOUND_CONSUMABLE_HIT);
			
			PaplinkoManager manager = PaplinkoManager.get_instance();
			
			if(manager)
			{
				manager.invoke_ball_bounce_event();
			}
		}
		else if(collision.gameObject.CompareTag("Wall"))
		{
			PaplinkoManager manager = PaplinkoManager.get_instance();
			
			if(manager)
			{
				manager.invoke_ball_wall_bounce_event();
			}
		}
		
		m_collision_timer = 0.0f;
		m_stuck_collisions[0] = null;
		m_stuck_collisions[1] = null;
	}

	public void register_points_earned(float amount)
	{
		m_paplinko_ball_score += amount;
	}

	private void hit_peggle_for_first_time(byte peggle_id)
	{
	}

	public void register_on_trigger_enter_delegate(OnTriggerEnterDelegate on_trigger_enter_delegate)
	{
		m_on_trigger_enter_delegate += on_trigger_enter_delegate;
	}

	public void unregister_on_trigger_enter_delegate(OnTriggerEnterDelegate on_trigger_enter_delegate)
	{
		m_on_trigger_enter_delegate -= on_trigger_enter_delegate;
	}

	public void register_on_trigger_exit_delegate(OnTriggerExitDelegate on_trigger_exit_delegate)
	{
		m_on_trigger_exit_delegate += on_trigger_exit_delegate;
	}
	
	public void unregister_on_trigger_exit_delegate(OnTriggerExitDelegate on_trigger_exit_delegate)
	{
		m_on_trigger_exit_delegate -= on_trigger_exit_delegate;
	}

	public void OnTriggerStay(Collider other)
	{
		// Bucket timing runs only between the drop and redemption.
		if(m_has_dropped && !m_has_been_redeemed)
		{
			if (m_paused)
			{
				// While paused the deadline moves forward with elapsed time, so paused time does
				// not count toward the bucket delay; this happens for any trigger, not only
				// buckets.
				m_target_time_in_bucket += Time.deltaTime;
			}

			if(other.CompareTag("Bucket"))
			{
				m_bucket_currently_in = other.gameObject;
				
				// Once due, this branch runs on every stay callback until something else stops it,
				// for example by setting m_has_been_redeemed.
				if(Time.time >= m_target_time_in_bucket)
				{
					PaplinkoManager manager = PaplinkoManager.get_instance();
				
					if(manager)
					{
						manager.invoke_peggles_hit_with_one_ball_event(m_pegs_hit);
						manager.invoke_special_peggles_hit_with_one_ball_event(m_special_pegs_hit);
					}
				
					SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();
				
					if(spawner)
					{
						spawner.destroy_consumable(this, other.gameObject);
					}
				}
			}
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		if(m_has_dropped && other.CompareTag("Bucket"))
		{
			// A bucket holding an item calls the delegates and picks a miss for a bad item or a
			// redeem otherwise; a child with no ItemBase gets no animation, and an empty bucket
			// always redeems.
			if(other.transform.childCount > 0)
			{
				ItemBase item_in_trigger = other.gameObject.GetComponentInChildren<ItemBase>();

				if(item_in_trigger)
				{
					if(m_on_trigger_enter_delegate != null)
					{
						m_on_trigger_enter_delegate(item_in_trigger, other.gameObject, gameObject);
					}
				
					if(item_in_trigger.is_bad_effect_item())
					{
						revert_to_idle_state();
						play_miss_animation();
					}
					else
					{
						play_redeem_animation();
					}
				}
			}
			else
			{
				play_redeem_animation();
			}

			// Starts the bucket deadline; with Time.time at 10 and the default 0.5, the ball
			// counts at 10.5.
			m_target_time_in_bucket = Time.time + m_time_before_bucket_counts;
		}
	}

	public GameObject get_bucket_currently_in()
	{
		return m_bucket_currently_in;
	}

	public void set_has_been_redeemed()
	{
		m_has_been_redeemed = true;
	}

	public void set_has_dropped()
	{
		m_has_dropped = true;
	}

	public bool has_dropped()
	{
		return m_has_dropped;
	}

	public void set_collider_enabled(bool enabled)
	{
		if(m_ball_collider)
		{
			m_ball_collider.gameObject.SetActive(enabled);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if(m_has_dropped)
		{
			// Cleared on leaving any trigger once dropped, not only a bucket.
			m_bucket_currently_in = null;
			
			if(other.CompareTag("Bucket"))
			{
				if(m_on_trigger_exit_delegate != null)
				{
					m_on_trigger_exit_delegate(gameObject);
				}
				
				play_leave_bucket_animation();
				
				// Puts the deadline back to the unreachable value so leaving cancels a pending
				// count.
				m_target_time_in_bucket = 9e+13f;
			}
		}
	}

	private void play_hit_animation()
	{
		// The 0/1 toggle changes only when no animation is playing, so hits during an animation
		// keep the current variant. With face sprites, only the first sprite's Animation component
		// is checked.
		if(m_face_sprites.Length == 0)
		{
			if(m_face_sprite && m_face_sprite.IsAnimating() == false)
			{
				m_current_animation = Mathf.Abs(m_current_animation - 1);
				m_face_sprite.PlayAnim(m_current_animation);
			}
		}
		else if(m_face_sprites[0].face_sprite && m_face_sprites[0].face_sprite.GetComponent<Animation>() != null && m_face_sprites[0].face_sprite.GetComponent<Animation>().isPlaying == false)
		{
			m_current_animation = Mathf.Abs(m_current_animation - 1);
			play_animation(m_current_animation);
		}
	}

	private void play_miss_animation()
	{
		if(m_face_sprites.Length == 0)
		{
			if(m_face_sprite)
			{
				m_face_sprite.PlayAnim(MISS_START + m_current_animation);
			}
		}
		else
		{
			play_animation(MISS_START + m_current_animation);
		}

		// Recorded so a later bucket exit plays LEAVE_FROM_MISS instead of LEAVE_BUCKET.
		m_miss_animation_playing = true;
	}

	private void play_redeem_animation()
	{
		if(m_face_sprites.Length == 0)
		{
			if(m_face_sprite)
			{
				m_face_sprite.PlayAnim(REDEEM_START + m_current_animation);
			}
		}
		else
		{
			play_animation(REDEEM_START + m_current_animation);
		}

		m_miss_animation_playing = false;
	}

	private void play_leave_bucket_animation()
	{
		if(m_face_sprites.Length == 0)
		{
			if(m_face_sprite)
			{
				if(m_miss_animation_playing)
				{
					m_face_sprite.PlayAnim(LEAVE_FROM_MISS);
				}
				else
				{
					m_face_sprite.PlayAnim(LEAVE_BUCKET);
				}
			}
		}
		else if(m_miss_animation_playing)
		{
			play_animation(LEAVE_FROM_MISS);
		}
		else
		{
			play_animation(LEAVE_BUCKET);
		}

		// Leaving a bucket sets the variant back to 1 regardless of earlier hits.
		m_current_animation = 1;
	}

	/// <summary>
	/// Restores each face sprite to the pose saved by init; it relies on init having filled
	/// m_inital_sprite_transforms.
	/// </summary>
	private void revert_to_idle_state()
	{
		for(int i = 0; i < m_face_sprites.Length; ++i)
		{
			if(m_face_sprites[i].face_sprite)
			{
				m_face_sprites[i].face_sprite.transform.localPosition = m_inital_sprite_transforms[i].initial_local_position;
				m_face_sprites[i].face_sprite.transform.localRotation = m_inital_sprite_transforms[i].initial_local_rotation;
				m_face_sprites[i].face_sprite.transform.localScale = m_inital_sprite_transforms[i].initial_local_scale;
			}
		}
	}

	public void play_animation(int index)
	{
		revert_to_idle_state();

		// The index is checked with MathHelper.within against 0 and NUMBER_OF_FACE_ANIMATIONS
		// before it indexes animation_states.
		if(MathHelper.within(index, 0, NUMBER_OF_FACE_ANIMATIONS))
		{
			for(int i = 0; i < m_face_sprites.Length; ++i)
			{
				if(m_face_sprites[i].face_sprite && m_face_sprites[i].animation_states[index] != null)
				{
					// An empty sprite animation name shows the static frame instead; an object
					// animation name, if given, also plays on the sprite's Animation component and
					// stops others.
					if(m_face_sprites[i].animation_states[index].sprite_animation_name.Length > 0)
					{
						m_face_sprites[i].face_sprite.PlayAnim(m_face_sprites[i].animation_states[index].sprite_animation_name);
					}
					else
					{
						m_face_sprites[i].face_sprite.RevertToStatic();
					}

					if(m_face_sprites[i].animation_states[index].object_animation_name.Length > 0)
					{
						Animation animation = m_face_sprites[i].face_sprite.GetComponent<Animation>();
						animation.Play(m_face_sprites[i].animation_states[index].object_animation_name, PlayMode.StopAll);
					}
				}
			}
		}
	}

	public void set_affected_by_miss(bool affected)
	{
		m_is_affected_by_miss = affected;
	}

	public bool is_affected_by_miss()
	{
		return m_is_affected_by_miss;
	}

	public void set_destroy_slime(bool destroy_slime)
	{
		m_destroy_slime = destroy_slime;
	}

	public bool does_destroy_slime()
	{
		return m_destroy_slime;
	}

	public int get_ball_score()
	{
		// Rounds down, so an accumulated 12.7 reports 12; set_ball_score replaces the total rather
		// than adding to it.
		return Mathf.FloorToInt(m_paplinko_ball_score);
	}

	public void set_ball_score(int score)
	{
		m_paplinko_ball_score = score;
	}

	public SoundItemPaplinko.SoundEnum get_currency_collected_sound()
	{
		return m_currency_collected_sound;
	}
}
