using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The engine's part of a run: the scenes, the frame loop at a fixed 1/60 s, and typed lines
/// turned into taps, drags and keys. Saves go under GAME_DATA_PATH.
/// </summary>
public static class Program
{
	private const float FRAME = 1f / 60f;
	private const int DRAG_STEPS = 10;

	private static Dictionary<FieldInfo, object> s_first_statics;

	public static void Main(string[] args)
	{
		start();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			bool going = true;
			try
			{
				going = run_command(line, Console.Out);
			}
			catch (Exception e)
			{
				// As the engine does with a script's exception: logged, and the run goes on.
				Console.Error.WriteLine(e);
			}
			if (!going || Application.has_quit)
			{
				return;
			}
		}
		EngineLoop.quit();
	}

	/// <summary>
	/// Starts the game as a new process would: static state as at launch, the loading scene, and
	/// frames until the game scene has started.
	/// </summary>
	public static void start()
	{
		reset_process();
		Scenes.register_all();
		SceneManager.LoadScene(Scenes.LOADING);
		// The loading screen waits for the A/B download or its timeout, which counts real time.
		DateTime give_up = DateTime.UtcNow.AddSeconds(30);
		while (UnityEngine.Object.FindObjectOfType<global::Main>() == null && DateTime.UtcNow < give_up)
		{
			EngineLoop.step();
		}
		EngineLoop.run_seconds(1.5f);
	}

	/// <summary>
	/// Runs one command line; false once the game has quit.
	/// </summary>
	public static bool run_command(string line, TextWriter output)
	{
		string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return true;
		}
		switch (words[0])
		{
		case "wait":
			EngineLoop.run_seconds(number(words, 1));
			break;
		case "tap":
		{
			AutoSpriteControlBase control = find_control(words[1], output);
			if (control)
			{
				UIInput.tap(control, words.Length >= 4 ? point(words, 2, control) : control.transform.position);
				// A tap is a touch too: the idle-ad timer counts from the last one.
				Input.add_touch(Vector3.zero, TouchPhase.Began);
				EngineLoop.step();
			}
			break;
		}
		case "drag":
		{
			AutoSpriteControlBase control = find_control(words[1], output);
			if (control)
			{
				Vector3 from = point(words, 2, control);
				Vector3 to = point(words, 4, control);
				UIInput.send(control, POINTER_INFO.INPUT_EVENT.PRESS, from);
				Input.add_touch(Vector3.zero, TouchPhase.Began);
				EngineLoop.step();
				for (int i = 1; i <= DRAG_STEPS; ++i)
				{
					UIInput.send(control, POINTER_INFO.INPUT_EVENT.DRAG, Vector3.Lerp(from, to, (float)i / DRAG_STEPS));
					EngineLoop.step();
				}
				// "hold" leaves the pointer down until a "release".
				if (words.Length < 7 || words[6] != "hold")
				{
					UIInput.send(control, POINTER_INFO.INPUT_EVENT.RELEASE, to);
					EngineLoop.step();
				}
			}
			break;
		}
		case "release":
		{
			AutoSpriteControlBase control = find_control(words[1], output);
			if (control)
			{
				UIInput.send(control, POINTER_INFO.INPUT_EVENT.RELEASE, point(words, 2, control));
				EngineLoop.step();
			}
			break;
		}
		case "key":
			Input.press_key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
			EngineLoop.step();
			break;
		case "pause":
			EngineLoop.set_paused(true);
			break;
		case "resume":
			EngineLoop.set_paused(false);
			EngineLoop.step();
			break;
		case "show":
			show(output);
			break;
		case "events":
			foreach (MetricEventData tracked in Metrics.s_tracked_events)
			{
				output.WriteLine("event " + tracked);
			}
			break;
		case "sounds":
			output.WriteLine("sounds: " + string.Join(", ", AudioSource.played_clips));
			break;
		case "quit":
			EngineLoop.quit();
			return false;
		default:
			output.WriteLine("unknown command: " + words[0]);
			break;
		}
		return true;
	}

	/// <summary>
	/// The screen as text: the current panel, the camera's zoom and the time scale, the ads shown,
	/// every active text mesh and the active buttons (a name's second and later as NAME#N).
	/// </summary>
	public static void show(TextWriter output)
	{
		GameUIManager ui = GameUIManager.get_instance();
		output.WriteLine("panel: " + (ui && ui.CurrentPanel ? ui.CurrentPanel.name : "none"));
		Camera camera = Camera.main;
		output.WriteLine(string.Format(CultureInfo.InvariantCulture, "camera size: {0}, time scale: {1}", camera ? (object)camera.orthographicSize : "none", Time.timeScale));
		output.WriteLine("ads shown: " + string.Join(", ", AdSystem.s_shown) + "; banner " + (AdSystem.s_banner_shown ? "shown" : "hidden"));
		foreach (TextMesh mesh in UnityEngine.Object.FindObjectsOfType<TextMesh>())
		{
			if (mesh.gameObject.activeInHierarchy && !string.IsNullOrEmpty(mesh.text))
			{
				output.WriteLine("text " + mesh.name + ": " + mesh.text.Replace("\n", " "));
			}
		}
		List<string> buttons = new List<string>();
		foreach (AutoSpriteControlBase control in active_controls())
		{
			int count = buttons.FindAll(b => b.Split('#')[0] == control.name).Count;
			buttons.Add(count == 0 ? control.name : control.name + "#" + (count + 1));
		}
		output.WriteLine("buttons: " + string.Join(", ", buttons));
	}

	private static List<AutoSpriteControlBase> active_controls()
	{
		return new List<AutoSpriteControlBase>(UnityEngine.Object.FindObjectsOfType<AutoSpriteControlBase>()).FindAll(c => c.gameObject.activeInHierarchy);
	}

	// NAME#N is the N-th active control of that name, in the order show lists them.
	private static AutoSpriteControlBase find_control(string name, TextWriter output)
	{
		string[] parts = name.Split('#');
		int left = parts.Length > 1 ? int.Parse(parts[1]) : 1;
		AutoSpriteControlBase found = active_controls().Find(c => c.name == parts[0] && --left == 0);
		if (!found)
		{
			output.WriteLine("no active button named " + name);
		}
		return found;
	}

	private static Vector3 point(string[] words, int index, AutoSpriteControlBase control)
	{
		return new Vector3(number(words, index), number(words, index + 1), control.transform.position.z);
	}

	private static float number(string[] words, int index)
	{
		return float.Parse(words[index], CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The state of a new process: no objects, and every static as at launch.
	/// </summary>
	public static void reset_process()
	{
		EngineLoop.reset();
		restore_launch_statics();
		// GAME_RANDOM_SEED, where set, makes each launch draw the same random numbers.
		string seed = Environment.GetEnvironmentVariable("GAME_RANDOM_SEED");
		if (!string.IsNullOrEmpty(seed))
		{
			UnityEngine.Random.InitState(int.Parse(seed));
		}
		// GAME_OFFLINE=1: the device has no network, so the stand-ins answer as without one.
		if (Environment.GetEnvironmentVariable("GAME_OFFLINE") == "1")
		{
			NetworkStateManager.isConnected = false;
			Application.internetReachability = NetworkReachability.NotReachable;
			AdSystem.s_ads_available = false;
		}
	}

	/// <summary>
	/// A launch starts with every static of the game and the stand-ins as the type initializers left
	/// it. They are recorded at the first reset and put back at each later one, so a test's second
	/// start is a second launch.
	/// </summary>
	private static void restore_launch_statics()
	{
		if (s_first_statics == null)
		{
			s_first_statics = new Dictionary<FieldInfo, object>();
			foreach (Type type in types_with_statics())
			{
				foreach (FieldInfo info in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!info.IsLiteral && !info.IsInitOnly)
					{
						s_first_statics[info] = copy(info.GetValue(null));
					}
				}
			}
			return;
		}
		foreach (KeyValuePair<FieldInfo, object> first in s_first_statics)
		{
			first.Key.SetValue(null, copy(first.Value));
		}
	}

	private static List<Type> types_with_statics()
	{
		List<Type> types = new List<Type>();
		foreach (Assembly assembly in new Assembly[] { typeof(global::Main).Assembly, typeof(MonoBehaviour).Assembly })
		{
			foreach (Type type in assembly.GetTypes())
			{
				if (!type.ContainsGenericParameters)
				{
					types.Add(type);
				}
				// Closed generic bases such as Singleton<MetricsManager> hold statics of their own.
				Type base_type = type.BaseType;
				if (base_type != null && base_type.IsGenericType && !base_type.ContainsGenericParameters && base_type.Assembly == assembly && !types.Contains(base_type))
				{
					types.Add(base_type);
				}
			}
		}
		return types;
	}

	/// <summary>
	/// Collections and arrays are copied so the recorded launch value stays untouched; other
	/// values are kept as they are.
	/// </summary>
	private static object copy(object value)
	{
		if (value is Array)
		{
			return ((Array)value).Clone();
		}
		if (value is IEnumerable && value.GetType().IsGenericType)
		{
			return Activator.CreateInstance(value.GetType(), value);
		}
		return value;
	}
}
