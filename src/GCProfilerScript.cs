/*
 * Debug-only profiling helpers. A persistent component samples managed heap usage at a set
 * interval, and static named timers measure real time between start and end calls. Timer state
 * lives in one static dictionary shared by all callers, created lazily by Start or start_timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class GCProfilerScript : MonoBehaviour
{
	private const string NUMBER_OF_RUNS_KEY = "GameBase::number_of_runs";

	[SerializeField]
	private bool m_memory_profiling_enabled = false;
	[SerializeField]
	private float m_mem_query_time = 10.0f;

	/// <summary>
	/// These are statics, so samples and the peak carry over across instances and scene loads.
	/// </summary>
	private static float s_curr_mem_query_elapsed_time = 0;
	private static double s_current_mem_usage;
	private static double s_previous_mem_usage;
	private static double s_highest_mem_usage;
	private static double s_change_in_memory;

	private static Dictionary<string, float> s_running_timers = null;

	private void Start ()
	{
		if ( Debug.isDebugBuild == false )
		{
			Destroy( gameObject );
		}
		else
		{
			DontDestroyOnLoad( gameObject );
		}

		if ( s_running_timers == null )
		{
			s_running_timers = new Dictionary<string, float>();
		}
	}

	private void Update()
	{
		if ( Debug.isDebugBuild == true && m_memory_profiling_enabled == true )
		{
			s_curr_mem_query_elapsed_time += Time.deltaTime;
			if ( s_curr_mem_query_elapsed_time >= m_mem_query_time )
			{
				s_previous_mem_usage = s_current_mem_usage;
				// usedHeapSize is in bytes, and multiplying by 0.000001 gives megabytes, so
				// 52,000,000 bytes becomes 52.
				s_current_mem_usage = UnityEngine.Profiler.usedHeapSize * 0.000001;
				s_change_in_memory = s_current_mem_usage - s_previous_mem_usage;

				// Keeps the largest sample seen so far.
				s_highest_mem_usage = (s_current_mem_usage > s_highest_mem_usage) ? s_current_mem_usage : s_highest_mem_usage;
				s_curr_mem_query_elapsed_time = 0.0f;
			}
		}

	}

	/// <summary>
	/// Conditional("DEBUG") removes calls to these methods from any caller compiled without the
	/// DEBUG symbol.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	public static void start_timer( string timerName, string log = "" )
	{
		if ( s_running_timers == null )
		{
			s_running_timers = new Dictionary<string, float>();
		}

		// A second start under the same name keeps the first start time.
		if ( s_running_timers.ContainsKey( timerName ) == false )
		{
			s_running_timers.Add( timerName, Time.realtimeSinceStartup );
		}
	}
	[System.Diagnostics.Conditional("DEBUG")]
	public static void check_timer_current_time(string timerName, string log="")
	{
        if (s_running_timers == null) { return; }

		if(s_running_timers.ContainsKey( timerName ) == true)
		{
			var curr_time = Time.realtimeSinceStartup - s_running_timers[timerName];
		}
	}

	[System.Diagnostics.Conditional("DEBUG")]
	public static void end_timer( string timer_name, string log = "", bool send_event = false )
	{
		if ( s_running_timers == null ) { return; }

		if ( s_running_timers.ContainsKey( timer_name ) == true )
		{
			// Uses realtimeSinceStartup, so game time scaling does not affect it. An unknown name
			// does nothing.
			var time_elapsed = Time.realtimeSinceStartup - s_running_timers[timer_name];
			s_running_timers.Remove( timer_name );

			if ( send_event == true )
			{
				MetricsManager.Instance.track_event( new MetricEventData( "TimeElapsed", "Profiler", new Dictionary<string, string>() { { "Name", timer_name } }, time_elapsed ), MetricsLevel.High );
			}
		}
	}

	[System.Diagnostics.Conditional("DEBUG")]
	public static void clear_timers( string timerName = "", string log = "" )
	{
		if ( s_running_timers == null ) { return; }

		// An empty name clears every timer. Otherwise only the named one is removed.
		if ( timerName == string.Empty )
		{
			s_running_timers.Clear();
		}
		else if ( s_running_timers.Remove( timerName ) == true )
		{
		}
	}

	// Returns # of keys in the timer dictionary
	private static int get_timers_count()
	{
		// Outside debug builds this always reports zero.
		if ( Debug.isDebugBuild == true )
		{
			if ( s_running_timers == null ) { return 0; }

			return s_running_timers.Count;
		}
		else
		{
			return 0;
		}
	}

}
