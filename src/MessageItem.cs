/*
 * Animates a pop-up message and removes it after its lifetime. init takes the current scale as the
 * final size. Over the first m_percent_of_time_animating of m_message_lifetime, the scale swells
 * from the start size to the maximum and then settles to the final size. After the rest of the
 * lifetime the object is destroyed and MessageManager's counter is decremented.
 */
using UnityEngine;
using System.Collections;

public class MessageItem : MonoBehaviour
{
	[SerializeField] private MessageManager.MessageTypes m_message_type = MessageManager.MessageTypes.MSG_NONE;
	[SerializeField] private MessageManager.MessageLocations m_message_locations = MessageManager.MessageLocations.LOC_CENTER;
	[SerializeField] private bool m_can_pop_up_outside_main = false;
	[SerializeField] private float m_percent_of_time_animating = 0.15f;
	[SerializeField] private float m_message_lifetime = 2.0f;

	private Vector3 m_final_size;
	private Vector3 m_start_size;
	private Vector3 m_max_size;

	private float m_start_scale = 0.75f;
	private float m_max_scale = 1.5f;

	public void init(float start_scale, float max_scale)
	{
		m_start_scale = start_scale;
		m_max_scale = max_scale;
		m_final_size = transform.localScale;
		m_start_size = m_final_size * m_start_scale;
		m_max_size = m_final_size * m_max_scale;

		if(m_message_lifetime > 0.0f)
		{
			// With the defaults, a 2-second lifetime animates for 0.3 seconds, and a final scale
			// of 1 starts at 0.75 and peaks at 1.5.
			StartCoroutine(wait_for_destruction(m_message_lifetime, m_message_lifetime * m_percent_of_time_animating));
		}
	}

	public MessageManager.MessageTypes get_message_type() 			{ return m_message_type; }
	public MessageManager.MessageLocations get_message_location()	{ return m_message_locations; }
	public bool can_pop_up_outside_main() 							{ return m_can_pop_up_outside_main; }


	IEnumerator wait_for_destruction(float time_message_lasts, float time_animation_lasts)
	{
		if(time_message_lasts > 0.0f)
		{
			float cur_time = 0.0f;
			while(cur_time <= time_animation_lasts)
			{
				// scaled_time runs from 0 to 2; below 1 the curve goes from start to max, and from
				// 1 on it goes from max to final.
				float scaled_time = 2.0f * cur_time / time_animation_lasts;
				Vector3 scale;
				scale.x = calc_cubic(scaled_time, m_start_size.x, m_max_size.x, m_final_size.x);
				scale.y = calc_cubic(scaled_time, m_start_size.y, m_max_size.y, m_final_size.y);
				scale.z = 1.0f;
				transform.localScale = scale;
				yield return new WaitForEndOfFrame();

				cur_time += Time.deltaTime;
			}

			transform.localScale = m_final_size;

			yield return new WaitForSeconds(time_message_lasts - cur_time);
			Destroy(this.gameObject);
			MessageManager.get_instance().decMessageCounter();
		}
		yield break;
	}

	float calc_cubic(float time_twice_over_duration, float start, float max, float end)
	{
		float t = time_twice_over_duration;
		float b;
		float c;
		float d;
		float p0;		//starting acceleration factor (for cubic functions)
		float p1;		//ending acceleration factor (for cubic functions)
		if(t < 1.0f)
		{
			b = start;
			c = max;
			d = 0.0f;
			p0 = 0.0f;
			p1 = 0.75f;
		}
		else
		{
			b = max;
			c = end;
			d = 1.0f;
			p0 = -0.75f;
			p1 = 0.0f;
		}

		// Each stage runs t from 0 to 1. The value is b at 0 and c at 1, and its slope at 0 works
		// out to p1, so the second stage leaves the peak flat.
		t -= d;
		float pc = (p1 - (c - b));		//combined offset that comes at the end of stage 2
		float pc2 = -p0 - (c - b);		//combined offset that comes at the end of stage 1
		
		return (1.0f - t) * b + t * c + t * (1.0f - t) * (pc * (1.0f - t) + pc2 * t);
	}
	
}
