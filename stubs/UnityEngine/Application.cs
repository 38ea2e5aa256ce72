// Stands in for the Unity engine's platform services: Application, PlayerPrefs (a file under
// persistentDataPath), Debug, Screen, Input (fed by the host), Resources (fed by the host), WWW (no
// network), SceneManager (scenes built by the host's builders) and the serialization attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Static state here is shared by every caller: prefs are read from disk once, on first use,
	/// and then held in memory; keys and touches stay until end_frame clears them; and scene loads
	/// wait in EngineLoop's queue.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is not stored, so adding a component never brings in the required one here,
		/// unlike Unity, which adds it on its own.
		/// </summary>
		public RequireComponent(Type type)
		{
		}
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static int targetFrameRate { get; set; } = 60;

		// Settable by the host and tests.
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		// GAME_DATA_PATH, else ~/.paplinko_data; made on demand.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".paplinko_data");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// Set by Quit; the loop then sends OnApplicationQuit and the host stops.
		public static bool has_quit { get; internal set; }

		public static List<string> opened_urls = new List<string>();

		public static void Quit()
		{
			has_quit = true;
		}

		public static void OpenURL(string url)
		{
			opened_urls.Add(url);
			Debug.Log("OpenURL " + url);
		}
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> s_values;

		static string file
		{
			get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
		}

		static Dictionary<string, string> values
		{
			get
			{
				if (s_values == null)
				{
					s_values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
				}
				return s_values;
			}
		}

		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value.ToString(CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value)
		{
			values[key] = value.ToString("R", CultureInfo.InvariantCulture);
		}

		public static void SetString(string key, string value)
		{
			values[key] = value;
		}

		public static int GetInt(string key, int defaultValue)
		{
			string v;
			int i;
			return values.TryGetValue(key, out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string v;
			float f;
			return values.TryGetValue(key, out v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			string v;
			return values.TryGetValue(key, out v) ? v : defaultValue;
		}

		/// <summary>
		/// Changes stay in memory until Save writes the whole dictionary, while Unity also writes
		/// prefs by itself when the application quits.
		/// </summary>
		public static void Save()
		{
			File.WriteAllText(file, JsonSerializer.Serialize(values));
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get; set; } = true;

		public static void Log(object message)
		{
			Console.Error.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.Error.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + message);
		}
	}

	public enum ScreenOrientation
	{
		Portrait,
	}

	public static class Screen
	{
		/// <summary>
		/// Settable here by the host, with a default of 640 by 1136, whereas Unity's screen size is
		/// read-only.
		/// </summary>
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1136;
		public static ScreenOrientation orientation { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
	}

	public enum KeyCode
	{
		Escape,
		Menu
	}

	public enum TouchPhase
	{
		Began,
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	// The host presses keys and adds touches; each lasts for the next frame only.
	public static class Input
	{
		static List<KeyCode> s_keys = new List<KeyCode>();
		static List<Touch> s_touches = new List<Touch>();

		public static bool GetKeyDown(KeyCode key)
		{
			return s_keys.Contains(key);
		}

		public static int touchCount
		{
			get { return s_touches.Count; }
		}

		public static Touch GetTouch(int index)
		{
			return s_touches[index];
		}

		public static void press_key(KeyCode key)
		{
			s_keys.Add(key);
		}

		public static void add_touch(Vector2 position, TouchPhase phase)
		{
			Touch t = new Touch();
			t.fingerId = s_touches.Count;
			t.position = position;
			t.phase = phase;
			s_touches.Add(t);
		}

		internal static void end_frame()
		{
			s_keys.Clear();
			s_touches.Clear();
		}

		internal static void reset()
		{
			end_frame();
		}
	}

	// Holds what the host registered under a path; nothing else exists.
	public static class Resources
	{
		internal static Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

		public static void register(string path, Object asset)
		{
			s_assets[path] = asset;
		}

		public static Object Load(string path)
		{
			Object asset;
			return s_assets.TryGetValue(path, out asset) ? asset : null;
		}
	}

	public sealed class WWWForm
	{
		Dictionary<string, string> m_fields = new Dictionary<string, string>();

		public void AddField(string fieldName, string value)
		{
			m_fields[fieldName] = value;
		}
	}

	// There is no network: a request sends nothing.
	public class WWW : YieldInstruction
	{
		public WWW(string url, WWWForm form)
		{
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	// Loads the scenes the host registered: single unloads every object not kept by DontDestroyOnLoad.
	public static class SceneManager
	{
		static Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();

		public static void register_scene(string name, Action builder)
		{
			s_scenes[name] = builder;
		}

		internal static void reset()
		{
			s_scenes.Clear();
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		// As in the engine, never at once: at the end of the current (or next) frame.
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			EngineLoop.s_pending_loads.Add(() => load(sceneName, mode));
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		// Done at the end of the current (or next) frame.
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			EngineLoop.s_pending_loads.Add(() =>
			{
				load(sceneName, mode);
				op.isDone = true;
			});
			return op;
		}

		// The builder's objects get Awake and OnEnable once it has built them all and set their fields.
		static void load(string name, LoadSceneMode mode)
		{
			Action builder;
			if (!s_scenes.TryGetValue(name, out builder))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered.");
				return;
			}
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in GameObject.s_live.ToArray())
				{
					if ((object)go.transform.m_parent == null && !go.m_dont_destroy)
					{
						Object.destroy_now(go);
					}
				}
				EngineLoop.s_behaviours.RemoveAll(mb => mb.m_destroyed);
			}
			EngineLoop.s_loading_depth++;
			try
			{
				builder();
			}
			finally
			{
				EngineLoop.s_loading_depth--;
			}
			List<GameObject> made = GameObject.s_live.FindAll(go => go.m_held);
			foreach (GameObject go in made)
			{
				go.m_held = EngineLoop.s_loading_depth > 0;
			}
			foreach (GameObject go in made)
			{
				if ((object)go.transform.m_parent == null || !made.Contains(go.transform.m_parent.gameObject))
				{
					go.refresh_tree();
				}
			}
		}
	}
}
