using UnityEngine;
using System;
using System.Collections.Generic;

public class ZoomManagerPaplinko : MonoBehaviour
{
	[SerializeField] private ZoomEffectInfo m_rare_prize_effect;
	 // parameters for the view that will zoom in on a rare prize event 
	 
	[SerializeField] private PopUpManager m_popup_mgr;
	 // for managing the popup 'Rare prize!' game object 
	   
	private CameraEffectManager m_cam_effect_mgr; // for zooming the camera to a point in screen space 
	private PaplinkoManager m_paplinko_mgr; // for quering info about the processes in the game at the time 

	private List<GameObject> m_balls = new List<GameObject>();
	 // to return which ball was redeemed. We can then remove the correct ball stored with 
	 // 'on_ball_entered_bucket()' and 'on_ball_redeemed' methods
	 
	private List<GameObject> m_buckets = new List<GameObject>();
	 // to return which ball was redeemed. We can then remove the correct ball stored with 
	 // 'on_ball_entered_bucket()' and 'on_ball_redeemed' methods
	 
	private List<GameObject> m_busy_items = new List<GameObject>();
	 // for prize items that are busy due to having popup text in the 
	 // middle of appearing (items will then perform their own redemption method).

	private bool m_last_event_complete = true; // so the zoom is reinitialised when there is no balls left of rare prize type 

    public void init(SpawnerPaplinko spawner, CameraEffectManager cam_effect_mgr, PaplinkoManager paplinko_mgr)
    {
    	m_cam_effect_mgr = cam_effect_mgr;
		spawner.on_ball_enter_bucket_event += on_ball_enter_bucket;
		spawner.on_ball_redeemed_event += on_ball_redeemed;
		spawner.on_ball_exit_bucket_event += on_ball_leave_bucket;

		m_popup_mgr.register_popup_object_destroyed_delegate(on_popup_destroyed);
		// so when the popup is completly destroyed, we know it is ok to proceed with the 
		// prize redemption sequence (to guarantee the popup is only alive on screen for one period 
		// without back to back rare prizes speeding up the sequence.

		m_paplinko_mgr = paplinko_mgr;
    }

	 void on_popup_destroyed(GameObject popup_obj)
	 {
		 // this check is just in case we have a popup that is not attached to a rare prize 
		 // and not corrected to remove it from the list (e.g. destroyed before it is meant to be)
		 if (m_busy_items.Contains(popup_obj))
		 {
		 	m_busy_items.Remove(popup_obj);
		 }
	 }

	void on_ball_enter_bucket(ItemBase item, GameObject bucket, GameObject ball)
	{
		// Identifier 3 marks the rare prize; a bucket item still in m_busy_items is skipped until
		// its popup is destroyed.
		if (item.get_item_type() == ItemBase.ItemType.ITEM_PRIZE 
			&& ((ItemPaplinko)item).get_item_identifier() == (int)CollectionSetManager.RarityTypes.VERY_RARE 		// test for rare prize only 
			&& !m_busy_items.Contains((item.gameObject)) )
		{
			m_balls.Add(ball);
			m_buckets.Add(bucket);

			SoundManagerPaplinko.play_sound_static(SoundItemPaplinko.SoundEnum.SOUND_RARE_PRIZE_COLLECTED);
		}		
	}

	void on_ball_redeemed(GameObject ball)
	{
		// find the index of ball in the m_balls and m_buckets lists
		int index = -1;
		for (int i = 0; i < m_balls.Count; ++i)
		{
			if (ball == m_balls[i])
			{
				index = i;
				break;
			}
		}

		// MathHelper.within is given the list count as its upper bound; an index of -1 means the
		// ball was never recorded as a rare prize, and then nothing is removed.
		if (MathHelper.within(index, 0, m_balls.Count))
		{
			// start the popup 
			if (m_buckets[index].transform.childCount > 0)
				m_busy_items.Add(m_buckets[index].transform.GetChild(0).gameObject);

			// if the zoom has moved onto another ball (due to multiple balls redeemed at once e.g. on rebounce), we remove them from 
			// the list apart at index (removed after below code block) without resetting the camera zoom

			for (int i = index + 1; i < m_buckets.Count; ++i)
			{
				// Other balls that landed in the same bucket are dropped here without their own
				// redemption, so they never get a zoom of their own.
				if (m_buckets[i] == m_buckets[index])
				{
					m_balls.RemoveAt(i);
					m_buckets.RemoveAt(i);
					// Step back after RemoveAt so the entry that shifted into slot i is checked
					// too.
					i--;
				}
			}

			// The entry at index is removed only after the loop, since the loop compares every
			// bucket against m_buckets[index].
			m_balls.RemoveAt(index);
			m_buckets.RemoveAt(index);
		}

		// Only the ball at the front of the list is the one being zoomed on, so only its
		// redemption resets the zoom and lets update start the next event.
		if (index == 0)
		{
			m_last_event_complete = true;

			if (m_cam_effect_mgr != null)
				m_cam_effect_mgr.reset_zoom();
				 // reseting the camera zoom will trigger the animation process
		}
	}

	void on_ball_leave_bucket(GameObject ball)
	{
		for (int i = 0; i < m_balls.Count; ++i)
		{
			if (ball == m_balls[i])
			{
				// Only balls still waiting in the rare prize lists get pushed down on leaving a
				// bucket.
				ball.GetComponent<Rigidbody>().AddForce(Vector3.down*10.0f);
				return;
			}
		}
	}

	public void update()
	{
		// While the player drags, or once no rare prize balls remain, time scale is put back to 1.
		if (m_balls.Count > 0 && !m_paplinko_mgr.is_dragging())
		{
			// A new zoom starts only after the previous one has finished and its ball was
			// redeemed, so rare prizes are shown one at a time in arrival order.
			if (m_cam_effect_mgr != null && m_cam_effect_mgr.get_zoom_comlete() && m_last_event_complete)
			{
				Time.timeScale = m_rare_prize_effect.m_slow_time_scale;

				// set the camera to zoom in on the first colliding entry
				m_last_event_complete = false;

				m_cam_effect_mgr.zoom_and_follow_object_for_duration(m_balls[0], 
																 m_rare_prize_effect.m_zoom_amount, 
																 m_rare_prize_effect.m_zoom_duration,
																 m_rare_prize_effect.m_time_to_zoom_in, 
																 m_rare_prize_effect.m_time_to_zoom_out);
			}

		}
		else if (Time.timeScale < 1.0f)
		{
			Time.timeScale = 1.0f;
		}
	}

	[Serializable]
	class ZoomEffectInfo
	{
		public float m_zoom_duration = 0.0f;
		public float m_zoom_amount = 0.6f;
		 // percentage modifier for cam size 
		  
		public float m_time_to_zoom_in = 1.0f;
		public float m_time_to_zoom_out = 1.0f;
		public float m_slow_time_scale = 1.0f;
	};
}
