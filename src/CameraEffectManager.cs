/*
 * Drives the main camera from a small state machine in LateUpdate, blending between the size and
 * position captured by init and a zoomed view centred on the target. init must run before a zoom
 * request, or the request is ignored. A request starts ZOOM_IN, which raises the blend to 1. HOLD
 * then counts the duration, ZOOM_OUT lowers the blend to 0, and IDLE stops all camera updates.
 */
using UnityEngine;

/// <summary>
/// Zooms the main (orthographic) camera onto an object and follows it: in over time_in, held for
/// the duration (0 holds until reset_zoom), then back out over time_out.
/// </summary>
public class CameraEffectManager : MonoBehaviour
{
	private enum ZoomState
	{
		IDLE,
		ZOOM_IN,
		HOLD,
		ZOOM_OUT
	}

	private static CameraEffectManager s_instance = null;

	private Camera m_camera;
	private float m_start_size;
	private Vector3 m_start_position;
	private GameObject m_target;
	private Vector3 m_focus;
	private float m_zoom = 1f;
	private float m_duration;
	private float m_time_in;
	private float m_time_out;
	private float m_hold_timer;
	/// <summary>
	/// 0 means the starting view and 1 means full zoom. A new request does not reset it, so a zoom
	/// begun during a zoom-out resumes from the current blend.
	/// </summary>
	private float m_blend;
	private ZoomState m_state = ZoomState.IDLE;

	public void Awake()
	{
		s_instance = this;
	}

	public static CameraEffectManager get_instance()
	{
		return s_instance;
	}

	public void init()
	{
		m_camera = Camera.main;
		if (m_camera)
		{
			m_start_size = m_camera.orthographicSize;
			m_start_position = m_camera.transform.position;
		}
	}

	/// <param name="zoom">The fraction of the camera's size to zoom to, e.g. 0.6.</param>
	public void zoom_and_follow_object_for_duration(GameObject target, float zoom, float duration, float time_in, float time_out)
	{
		// With no camera from init, or with a destroyed target, nothing changes and the state
		// stays as it was.
		if (m_camera && target)
		{
			m_target = target;
			m_focus = target.transform.position;
			m_zoom = zoom;
			m_duration = duration;
			m_time_in = time_in;
			m_time_out = time_out;
			m_hold_timer = 0f;
			m_state = ZoomState.ZOOM_IN;
		}
	}

	public void reset_zoom()
	{
		if (m_state != ZoomState.IDLE)
		{
			m_state = ZoomState.ZOOM_OUT;
		}
	}

	public bool get_zoom_comlete()
	{
		return m_state == ZoomState.IDLE;
	}

	private void LateUpdate()
	{
		if (m_state == ZoomState.IDLE || !m_camera)
		{
			return;
		}

		if (m_target)
		{
			m_focus = m_target.transform.position;
		}
		else if (m_state != ZoomState.ZOOM_OUT)
		{
			m_state = ZoomState.ZOOM_OUT;
		}

		if (m_state == ZoomState.ZOOM_IN)
		{
			// With time_in 0.5 and deltaTime 0.1, the blend grows 0.2 per frame and reaches HOLD
			// after five frames; a time_in of zero jumps straight to 1.
			m_blend = m_time_in > 0f ? Mathf.Min(m_blend + Time.deltaTime / m_time_in, 1f) : 1f;
			if (m_blend >= 1f)
			{
				m_state = ZoomState.HOLD;
			}
		}
		else if (m_state == ZoomState.HOLD)
		{
			m_hold_timer += Time.deltaTime;
			if (m_duration > 0f && m_hold_timer >= m_duration)
			{
				m_state = ZoomState.ZOOM_OUT;
			}
		}
		else if (m_state == ZoomState.ZOOM_OUT)
		{
			m_blend = m_time_out > 0f ? Mathf.Max(m_blend - Time.deltaTime / m_time_out, 0f) : 0f;
			if (m_blend <= 0f)
			{
				m_state = ZoomState.IDLE;
			}
		}

		// This keeps the starting depth so that only x and y follow the target.
		Vector3 focus = new Vector3(m_focus.x, m_focus.y, m_start_position.z);
		// With start size 5, zoom 0.6 and blend 0.5, the size is 4.
		m_camera.orthographicSize = Mathf.Lerp(m_start_size, m_start_size * m_zoom, m_blend);
		m_camera.transform.position = Vector3.Lerp(m_start_position, focus, m_blend);
	}
}
