/*
 * Shows the loading screen while the app starts up. Start sets up the device and shared services,
 * subscribes to the advertiser-ID and A/B-test download events, and starts a timeout. The download
 * listener only sets static flags and records its thread. Update then reports timing metrics once
 * and loads the next scene. If downloads have not finished within m_var_loaded_timeout seconds,
 * timeout_leanplum_call reports a failure and loads the scene itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using CoreTech;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScreen : MonoBehaviour
{
	private const bool ENABLE_METRICS_TEST_MODE = false;
	private const string PARAM_DOWNLOAD_TIME = "DownloadTime";
	private const string PARAM_TIMEOUT = "TimeOut";

	[SerializeField] string m_initial_scene_to_load;
	[SerializeField] string m_default_scene_to_load;
	[SerializeField] GameObject m_white_screen;
	[SerializeField] TextMesh m_hint_text_mesh;
	[SerializeField] string[] m_hint_strings;
	[SerializeField] bool m_turn_off_loading = false;
	[SerializeField] TextMesh m_dotdotdot;
	[SerializeField] string[] dot_text;

	[SerializeField] private GameObject m_persistant_objects_prefab;
	[SerializeField] private int m_max_line_length = 25;
	[SerializeField] private int m_target_frame_rate = 60;
	[SerializeField] private int m_var_loaded_timeout = 15;

	private GameObject m_persistant_objects;
	float time_between_ticks = .5f;

	/// <summary>
	/// These are static so their values outlive this object. Start resets the call state for each
	/// loading screen in the same run.
	/// </summary>
	static bool s_timeout_called = false;
	static bool s_metric_called = false;
	static DateTime s_started_at;
	static DateTime s_ended_at;
	/// <summary>
	/// Update compares this with s_main_thread and reports VariableDownloadThreadError when the
	/// download callback ran on a thread other than the one that ran Awake.
	/// </summary>
	static Thread s_main_thread;
	static Thread s_downloads_thread;

	float time_count = 0;
	int animation_index = 0;

	[Serializable]
	private class StarTimeFramePosition
	{
		[SerializeField]
		public float m_time;
		[SerializeField]
		public int m_frame;
		[SerializeField]
		public Vector3 m_position;
		[SerializeField]
		public Vector3 m_scale = Vector3.one;
	}

	void Awake()
	{
		s_main_thread = Thread.CurrentThread;
	}

	private static bool s_call_finished = false;
	public void Start() 
	{
		Application.targetFrameRate = m_target_frame_rate;
		if(m_persistant_objects_prefab != null)
		{
			// An existing instance, found by the name Unity gives a clone of the prefab, is reused
			// so that returning here does not create a duplicate.
			m_persistant_objects = GameObject.Find("PersistantObjects(Clone)");
			if(m_persistant_objects == null)
			{
				m_persistant_objects = Instantiate(m_persistant_objects_prefab) as GameObject;
			}
		}

		Screen.orientation = ScreenOrientation.Portrait;
		//Force it never to auto-rotate
		Screen.autorotateToPortrait = false;			//bottom edge of the device down
		Screen.autorotateToPortraitUpsideDown = false;	//top edge of the device down
		Screen.autorotateToLandscapeRight = false;		//left edge of the device down
		Screen.autorotateToLandscapeLeft = false;		//right edge of the device down

		StartCoroutine(clear_white_screen());

		if(m_hint_text_mesh)
		{
			if(m_hint_strings.Length > 0)
			{
				m_hint_text_mesh.text = FormatString(m_hint_strings[UnityEngine.Random.Range(0, m_hint_strings.Length)]);
			}
			else
			{
				m_hint_text_mesh.text = string.Empty;
			}
		}

		TimerManager.init();
		MetricsManager.Instance.init();

		// These are reset before the listener is added and the timer starts, so a previous loading
		// screen's finished state cannot skip this one.
		s_call_finished = false;
		s_timeout_called = false;
		s_metric_called = false;
		s_downloads_thread = null;

		DeviceUtilities.OnAdvertiserIDObtained += on_advertiser_id_obtained_listener;
		ABTestManager.OnDownloadsFinished += on_leanplum_downloads_finished_listener;

		s_started_at = DateTime.UtcNow;
		StartCoroutine(timeout_leanplum_call());
	}

	private void Update()
	{
		// s_metric_called makes this block run once, on the first frame after either path sets
		// s_call_finished.
		if (s_call_finished && !s_metric_called) 
		{
			s_metric_called = true;
			s_ended_at = DateTime.UtcNow;
			TimeSpan time_spend = s_ended_at.Subtract(s_started_at);

			Metrics.Instance.MetricsLevel = ABVariables.MetricsLevel;

			Dictionary<string, string> param = new Dictionary<string, string>() {
				{ s_timeout_called ? PARAM_TIMEOUT : PARAM_DOWNLOAD_TIME, time_spend.ToString() },
			};

			if (!s_timeout_called)
			{
				Metrics.track_event(new MetricEventData(
					"ConnectSuccess",
					"Plugins",
					"Leanplum",
					param),
					MetricsLevel.Normal
				);
			}

			if (s_main_thread != s_downloads_thread)
			{
				Metrics.track_event(new MetricEventData(
					"VariableDownloadThreadError",
					"Plugins",
					"Leanplum",
					param),
					MetricsLevel.Normal
				);
			}

			// After a timeout the coroutine has already loaded the scene, so only the download
			// path loads it here.
			if (!s_timeout_called) 
			{
				load_scene();
			}
		}

		update_dots();
	}

	bool is_new_player()
	{
		int run_counter = SaveSystem.GetInt("GameBase::number_of_runs", 0);
		return run_counter <= 0;
	}

	void on_advertiser_id_obtained_listener(string id)
	{
		ABTestManager.Instance.initialize(id, null);

		Metrics.initialize(id, this.is_new_player(), false);
		Metrics.set_random_sampling_threshold("LeanplumMetricsAdapter", ABVariables.RANDOM_SAMPLING_THRESHOLD_LEANPLUM.Value);
		Metrics.set_random_sampling_threshold("GCMetricsAdapter", ABVariables.RANDOM_SAMPLING_THRESHOLD_GCMETRICS.Value);

		AppsFlyer.initialize(id);
	}

	void on_leanplum_downloads_finished_listener()
	{
		s_call_finished = true;
		s_downloads_thread = Thread.CurrentThread;
		ABTestManager.OnDownloadsFinished -= on_leanplum_downloads_finished_listener;
	}

	void load_scene()
	{
		// A stored scene name is a one-shot override that is cleared as soon as it is read.
		// Without one, a run count of 0 picks the first-run scene and any other count picks the
		// default.
		string scene_to_load = SaveSystem.GetString("LoadingScreen::SceneToLoad", string.Empty);
		SaveSystem.SetString("LoadingScreen::SceneToLoad", string.Empty);

		if(scene_to_load == string.Empty)
		{
			int run_counter = SaveSystem.GetInt("GameBase::number_of_runs", 0);

			if(run_counter == 0)
			{
				scene_to_load = m_initial_scene_to_load;
			}
			else
			{
				scene_to_load = m_default_scene_to_load;
			}
		}

		if(!m_turn_off_loading)
		{
			SceneManager.LoadSceneAsync(scene_to_load);
		}
	}

	IEnumerator timeout_leanplum_call()
	{
		// The loop polls once a second, so with the default of 15 the timeout fires on the first
		// check past 15 seconds. Setting s_call_finished ends the loop.
		while(!s_call_finished)
		{
			DateTime now = DateTime.UtcNow;
			TimeSpan elapsed = now.Subtract(s_started_at);

			if(elapsed.TotalSeconds > m_var_loaded_timeout)
			{
				s_ended_at = now;
				s_timeout_called = true;
				s_call_finished = true;

				Metrics.Instance.MetricsLevel = ABVariables.MetricsLevel;

				Metrics.track_event(new MetricEventData(
											"ConnectFail",
											"Plugins",
											"Leanplum",
											new Dictionary<string, string>() {
												{ PARAM_TIMEOUT, elapsed.TotalSeconds.ToString() },
											}),
											MetricsLevel.Normal);

				load_scene();
			}
			else
			{
				yield return new WaitForSeconds(1.0f);
			}
		}
	}

	string FormatString(string str)
	{
		int index = 0;
		int line_length = 0;
		string new_str = string.Empty;

		// Word wrap: index marks the pending word, including its leading space, and line_length
		// counts characters since the last break. When a space is reached with the line longer
		// than m_max_line_length, a newline goes in and that leading space is dropped. With a max
		// of 5, "aaa bbb ccc" becomes three one-word lines.
		for(int i = 0; i < str.Length; ++i)
		{
			if(str[i] == ' ')
			{
				if(line_length > m_max_line_length)
				{
					new_str += '\n';
					line_length = i - ++index;
				}
				new_str += str.Substring(index, i - index);
				index = i;
			}
			++line_length;
		}

		if(line_length > m_max_line_length)
		{
			new_str += '\n';
			++index;
		}
		new_str += str.Substring(index);

		return new_str;
	}

	public void update_dots()
	{
		if(m_dotdotdot)
		{
			time_count += Time.deltaTime;
			// Every time_between_ticks seconds the next dot_text entry is shown, wrapping back to
			// the first.
			if(time_count > time_between_ticks)
			{
				time_count = 0;
				m_dotdotdot.text = dot_text[animation_index];

				if( animation_index+1 >= dot_text.Length )
				{
					animation_index = 0;
				}
				else
				{
					++animation_index;
				}
			}
		}
	}

	public IEnumerator clear_white_screen()
	{
		yield return new WaitForSeconds(1.0f);
		if(m_white_screen != null)
		{
			m_white_screen.SetActive(false);
		}
		yield break;
	}

	/// <summary>
	/// This is very pertinent to how the game re-loads from the background, however, it does not stop the creation
	/// of the white screen when it is loading from the background.
	/// Ideally, there should be some way of removing this on load as it does not re-draw.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		if(!pause && m_white_screen != null)
		{
			m_white_screen.SetActive(false);
		}
	}
}
