// Stands in for the frame-rate tracker plug-in: while enabled it counts frames, and once a second
// raises the frames per second and appends them to its log file.
using System;
using System.IO;
using UnityEngine;

public class FpsTracker : MonoBehaviour
{
	private static FpsTracker s_instance;

	public bool FPSTrackingEnabled;

	public event Action<int> on_fps_update_event;

	private string m_log_path;
	private int m_frames;
	private float m_sample_start;

	public static FpsTracker Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject holder = new GameObject("FpsTracker");
				DontDestroyOnLoad(holder);
				s_instance = holder.AddComponent<FpsTracker>();
			}
			return s_instance;
		}
	}

	public void enable_fps_logging_to_file(string file_name)
	{
		m_log_path = Path.Combine(Application.persistentDataPath, file_name);
	}

	private void Update()
	{
		float now = Time.realtimeSinceStartup;
		if (!FPSTrackingEnabled)
		{
			m_frames = 0;
			m_sample_start = now;
			return;
		}

		m_frames++;
		if (now - m_sample_start < 1f)
		{
			return;
		}

		int fps = Mathf.RoundToInt(m_frames / (now - m_sample_start));
		m_frames = 0;
		m_sample_start = now;
		if (m_log_path != null)
		{
			File.AppendAllText(m_log_path, now + "," + fps + "\n");
		}
		on_fps_update_event?.Invoke(fps);
	}
}
