/*
 * A ball-deflecting obstacle that counts ball contacts, pushes each ball sideways away from its
 * centre and shows wear through sprite animations. It destroys itself after enough hits or when
 * its bucket is cleared, and on destroy it unsubscribes and leaves the active stopper list.
 */
using UnityEngine;

public class Stopper : MonoBehaviour 
{
	[SerializeField] private PackedSprite m_stopper_sprite;

	private int m_hits_so_far = 0;
	[SerializeField] private int m_hits_to_disappear = 3;

	[SerializeField] private float m_horizontal_force_multiplier = 1f;

	public int BucketIndex { get; set; }
	public int HitsSoFar 
	{ 
		get
		{
			return m_hits_so_far;
		}
		set
		{
			m_hits_so_far = value;

			// With 3 hits to disappear, the thresholds are 2 and 1: two or more hits play
			// animation 0, one hit plays animation 1 and none shows the static sprite.
			if (m_hits_so_far >= ((float)m_hits_to_disappear / 3f) * 2f)
			{
				m_stopper_sprite.PlayAnim(0);
			}
			else if (m_hits_so_far >= ((float)m_hits_to_disappear / 3f))
			{
				m_stopper_sprite.PlayAnim(1);
			}
			else
			{
				m_stopper_sprite.RevertToStatic();
			}
		}
	}

	void OnCollisionExit(Collision collision)
	{
		if (collision.gameObject.CompareTag("Ball") == true)
		{
			m_hits_so_far++;
			if (m_hits_so_far >= m_hits_to_disappear)
			{
				Destroy(gameObject);
			}
				
			// The push grows with distance from the centre: a ball 0.1 to the right with
			// multiplier 1 gets 30 units of force along x.
			float offset_x = collision.transform.position.x - transform.position.x;
			collision.gameObject.GetComponent<Rigidbody>().AddForce((offset_x * m_horizontal_force_multiplier) * 300f, 0, 0); 

			if (m_stopper_sprite == null)
			{
				return;
			}

			SoundManagerPaplinko sound_mgr = SoundManagerPaplinko.get_instance();
			if (sound_mgr)
			{
				sound_mgr.play_sound(SoundItemPaplinko.SoundEnum.SOUND_STOPPER_HIT);
			}

			if (m_hits_so_far >= ((float)m_hits_to_disappear / 3f) * 2f)
			{
				m_stopper_sprite.PlayAnim(0);
			}
			else if (m_hits_so_far >= ((float)m_hits_to_disappear / 3f))
			{
				m_stopper_sprite.PlayAnim(1);
			}
			else
			{
				m_stopper_sprite.RevertToStatic();
			}
		}
	}

	public void bucket_cleared(int index)
	{
		if (SpawnerPaplinko.get_instance_paplinko() != null && SpawnerPaplinko.get_instance_paplinko().get_bucket(index).gameObject == gameObject.transform.parent.gameObject)
		{
			Destroy(gameObject);
		}
	}

	public void OnDestroy()
	{
		if (SpawnerPaplinko.get_instance_paplinko() != null)
		{
			SpawnerPaplinko.get_instance_paplinko().unregister_delegate_bucket_cleared(bucket_cleared);
		}
		BonusItemStopper.remove_stopper(gameObject);
	}
}
