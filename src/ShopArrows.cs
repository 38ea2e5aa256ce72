/*
 * Blinks the shop scroll arrows and steps the scroll list between preset positions. Update derives
 * a repeating phase from real time and fades the arrows' alpha in and out. The move methods pick
 * the neighbouring entry of m_scroll_locations and start one lerp coroutine, guarded by a lock
 * flag that OnDisable clears.
 */
using UnityEngine;
using System.Collections;

public class ShopArrows : MonoBehaviour
{
	[SerializeField] private GameObject[] m_arrows = null;
    [SerializeField] private UIScrollList m_scroll_list = null;
	[SerializeField] private float[] m_scroll_locations = null;
	[SerializeField] private int m_num_blink_times = 0;
	[SerializeField] private float m_arrow_blink_time = 0.0f;
	[SerializeField] private float m_arrow_blink_fade_time = 0.0f;
	[SerializeField] private float m_arrow_blink_period = 0.0f;
	[SerializeField] private float m_arrow_wait_to_return = 0.0f;
	private float begin_time_stamp = 0.0f;
	private float time_since_began = 0.0f;
	private float blinks_phase = 0.0f;
	private float blink_phase = 0.0f;
    private bool m_scroll_to_position_lerped_locked = false;

	void Start()
	{
		begin_time_stamp = RealTimeReplacement.real_time_since_startup;
	}

	void OnDisable()
	{
		// Disabling stops running coroutines, so release the scroll lock here.
		m_scroll_to_position_lerped_locked = false;
	}

	// Update is called once per frame
	void Update ()
	{
		// The phase wraps twice. With a wait of 5 and a period of 1, 7.3 seconds gives
		// blinks_phase 2.3 and blink_phase 0.3.
		time_since_began = RealTimeReplacement.real_time_since_startup - begin_time_stamp;
		blinks_phase = time_since_began % m_arrow_wait_to_return;
		blink_phase = blinks_phase % m_arrow_blink_period;

		foreach(GameObject arrow in m_arrows)
		{
			arrow.SetActive(true);
		}

		// Fade-in: alpha rises to 0.5 over the fade time, e.g. fade 0.2 and phase 0.1 give alpha
		// 0.25. The next branch fades out toward m_arrow_blink_time.
		if(blink_phase < m_arrow_blink_fade_time)
		{
			Color arrow_color = new Color(0.5f,0.5f,0.5f,(blink_phase/m_arrow_blink_fade_time) * 0.5f);
			foreach(GameObject arrow in m_arrows)
			{
				arrow.GetComponent<Renderer>().material.color = arrow_color;
			}
		}
		else if(blink_phase >= m_arrow_blink_time - m_arrow_blink_fade_time)
		{
			Color arrow_color = new Color(0.5f,0.5f,0.5f,((m_arrow_blink_time - blink_phase)/m_arrow_blink_fade_time) * 0.5f);
			foreach(GameObject arrow in m_arrows)
			{
				arrow.GetComponent<Renderer>().material.color = arrow_color;
			}
		}
		else
		{
			foreach(GameObject arrow in m_arrows)
			{
				arrow.GetComponent<Renderer>().material.color = Color.gray;
			}
		}
	}

    private IEnumerator scroll_to_position_lerped(float amount_of_time, float scroll_to_pos)
    {
        // A call made while a scroll is running is dropped, not queued.
        if (m_scroll_to_position_lerped_locked)
            yield break;

        m_scroll_to_position_lerped_locked = true;
        float start_pos = m_scroll_list.ScrollPosition;
        float end_timestamp = Time.time + amount_of_time;
        while (Time.time < end_timestamp)
        {
            // t rises from 0 to 1 over amount_of_time; the assignment after the loop snaps to the
            // exact target.
            float t = 1.0f - Mathf.Clamp01((end_timestamp - Time.time) / amount_of_time);
            m_scroll_list.ScrollPosition = Mathf.Lerp(start_pos, scroll_to_pos, t);
            yield return new WaitForEndOfFrame();
        }

        m_scroll_to_position_lerped_locked = false;
        m_scroll_list.ScrollPosition = scroll_to_pos;
    }

	public void move_list_down()
	{
        float scroll_to_pos = 0.0f;
		// The last location at or below the current position wins. With {0,100,200} and position
		// 120, the target becomes 200. At the last location the target stays at that location.
		for(int i = 0; i < m_scroll_locations.Length; i++)
		{
			if(m_scroll_list.ScrollPosition >= m_scroll_locations[i])
			{//scroll down one
				if(i >= m_scroll_locations.Length - 1)
					continue;
                scroll_to_pos = m_scroll_locations[i + 1];
			}
		}

        StartCoroutine(scroll_to_position_lerped(0.5f, scroll_to_pos));
	}
	
	public void move_list_up()
	{
        // Defaults to the last location. The descending scan ends on the lowest location at or
        // above the position, then takes the one before it, e.g. 120 goes to 100 and 100 goes to
        // 0.
        float scroll_to_pos = m_scroll_locations[m_scroll_locations.Length - 1];
		for(int i = m_scroll_locations.Length - 1; i > 0; i--)
		{
			if(m_scroll_list.ScrollPosition <= m_scroll_locations[i])
			{//scroll up one
				if(i <= 0)
					continue;
                scroll_to_pos = m_scroll_locations[i - 1];
			}
		}

        StartCoroutine(scroll_to_position_lerped(0.5f, scroll_to_pos));
	}
}
