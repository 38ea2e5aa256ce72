// Stands in for the Unity engine's player loop and its Time class. EngineLoop is the stand-in's own
// driver: the host and the tests step it one frame (1/60 s) at a time.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		internal const float STEP = 1f / 60f;

		/// <summary>
		/// This setter takes any float, while Unity accepts only values from 0 to 100 and logs an
		/// error for others.
		/// </summary>
		public static float timeScale { get; set; } = 1f;
		public static float time { get; internal set; }
		/// <summary>
		/// This value grows by a fixed 1/60 s each step, however long the step really takes, while
		/// Unity's realtimeSinceStartup reads the real clock.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }

		/// <summary>
		/// This is always one 1/60 s step times timeScale, while Unity's deltaTime is the measured
		/// length of the last frame.
		/// </summary>
		public static float deltaTime
		{
			get { return STEP * timeScale; }
		}

		public static float smoothDeltaTime
		{
			// There is no smoothing here, so this equals deltaTime, while Unity's smoothDeltaTime
			// averages recent frames.
			get { return deltaTime; }
		}

		// One fixed step per frame, in scaled time.
		public static float fixedDeltaTime
		{
			// This value has no setter and follows deltaTime, while Unity's fixedDeltaTime is a
			// settable interval, 0.02 s by default, independent of frame length.
			get { return deltaTime; }
		}
	}

	public static class EngineLoop
	{
		const int FIXED = 0;
		const int UPDATE = 1;
		const int END_OF_FRAME = 2;

		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static List<Invocation> s_invokes = new List<Invocation>();
		internal static List<KeyValuePair<Object, float>> s_pending_destroys = new List<KeyValuePair<Object, float>>();
		internal static List<Action> s_pending_loads = new List<Action>();
		internal static int s_asset_depth;
		internal static int s_loading_depth;
		internal static bool s_in_step;
		static bool s_paused;
		static Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

		// Exceptions thrown by messages, coroutines and invokes; the engine logs them and goes on.
		public static List<Exception> errors = new List<Exception>();

		// No frames run while the app is paused.
		public static void step()
		{
			if (s_paused)
			{
				return;
			}
			s_in_step = true;
			Time.frameCount++;
			Time.realtimeSinceStartup += Time.STEP;
			Time.time += Time.deltaTime;
			run_starts();
			if (Time.timeScale > 0f)
			{
				each("FixedUpdate");
				Physics.simulate(Time.fixedDeltaTime);
				run_coroutines(FIXED);
			}
			run_starts();
			each("Update");
			run_invokes();
			run_coroutines(UPDATE);
			each("LateUpdate");
			run_coroutines(END_OF_FRAME);
			s_in_step = false;
			flush_destroys();
			while (s_pending_loads.Count > 0)
			{
				Action load = s_pending_loads[0];
				s_pending_loads.RemoveAt(0);
				load();
			}
			Input.end_frame();
			if (Application.has_quit)
			{
				quit();
			}
		}

		// Steps whole frames of unscaled time.
		public static void run_seconds(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / Time.STEP - 0.001);
			for (int i = 0; i < frames; i++)
			{
				step();
			}
		}

		// Destroys everything (prefabs too), forgets scenes, resources and loop state; Time back to 0.
		public static void reset()
		{
			foreach (GameObject go in GameObject.s_live.ToArray())
			{
				if ((object)go.transform.m_parent == null)
				{
					Object.destroy_now(go);
				}
			}
			GameObject.s_live.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_pending_destroys.Clear();
			s_pending_loads.Clear();
			errors.Clear();
			s_asset_depth = 0;
			s_loading_depth = 0;
			s_in_step = false;
			Time.time = 0f;
			Time.realtimeSinceStartup = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			SceneManagement.SceneManager.reset();
			Physics.reset();
			Resources.s_assets.Clear();
			Input.reset();
			PlayerPrefs.s_values = null;
			Application.has_quit = false;
			Application.opened_urls.Clear();
			AudioSource.played_clips.Clear();
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Debug.isDebugBuild = true;
			Screen.width = 640;
			Screen.height = 1136;
			s_quit_sent = false;
		}

		static bool s_quit_sent;

		// OnApplicationQuit to every behaviour, then PlayerPrefs saved, as the engine does on quitting.
		public static void quit()
		{
			if (!s_quit_sent)
			{
				s_quit_sent = true;
				Application.has_quit = true;
				broadcast("OnApplicationQuit", null);
				if (PlayerPrefs.s_values != null)
				{
					PlayerPrefs.Save();
				}
			}
		}

		public static void set_paused(bool paused)
		{
			s_paused = paused;
			broadcast("OnApplicationPause", paused);
		}

		// Every GameObject made while the scope is open is a prefab: no messages, not found, never unloaded.
		public static IDisposable asset_scope()
		{
			s_asset_depth++;
			return new AssetScope();
		}

		sealed class AssetScope : IDisposable
		{
			bool m_closed;

			public void Dispose()
			{
				if (!m_closed)
				{
					m_closed = true;
					s_asset_depth--;
				}
			}
		}

		static void broadcast(string message, object arg)
		{
			for (int i = 0; i < s_behaviours.Count; i++)
			{
				MonoBehaviour mb = s_behaviours[i];
				if (!mb.m_destroyed && mb.m_game_object.live && mb.m_game_object.activeInHierarchy)
				{
					send(mb, message, arg);
				}
			}
		}

		static void each(string message)
		{
			for (int i = 0; i < s_behaviours.Count; i++)
			{
				MonoBehaviour mb = s_behaviours[i];
				if (mb.m_on && mb.m_started && !mb.m_destroyed)
				{
					send(mb, message, null);
				}
			}
		}

		static void run_starts()
		{
			for (int i = 0; i < s_behaviours.Count; i++)
			{
				MonoBehaviour mb = s_behaviours[i];
				if (mb.m_on && !mb.m_started && !mb.m_destroyed)
				{
					mb.m_started = true;
					send(mb, "Start", null);
				}
			}
		}

		static void run_invokes()
		{
			int count = s_invokes.Count;
			for (int i = 0; i < count && i < s_invokes.Count; i++)
			{
				Invocation inv = s_invokes[i];
				if (Time.time >= inv.m_time && Time.frameCount > inv.m_frame)
				{
					s_invokes.RemoveAt(i);
					i--;
					count--;
					if (!inv.m_owner.m_destroyed)
					{
						call(inv.m_owner, inv.m_method, null);
					}
				}
			}
		}

		static void run_coroutines(int phase)
		{
			int count = s_coroutines.Count;
			for (int i = 0; i < count; i++)
			{
				Coroutine c = s_coroutines[i];
				if (!c.m_done && ready(c, phase))
				{
					advance(c);
				}
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		static bool ready(Coroutine c, int phase)
		{
			object w = c.m_wait;
			if (w is WaitForFixedUpdate)
			{
				return phase == FIXED && Time.frameCount > c.m_frame;
			}
			if (w is WaitForEndOfFrame)
			{
				return phase == END_OF_FRAME;
			}
			if (phase != UPDATE || Time.frameCount <= c.m_frame)
			{
				return false;
			}
			if (w is WaitForSeconds)
			{
				return Time.time >= c.m_until;
			}
			if (w is Coroutine)
			{
				return ((Coroutine)w).m_done;
			}
			if (w is AsyncOperation)
			{
				return ((AsyncOperation)w).isDone;
			}
			return true;
		}

		// Runs a coroutine to its next yield; a yielded IEnumerator runs nested until it ends.
		internal static void advance(Coroutine c)
		{
			while (!c.m_done)
			{
				System.Collections.IEnumerator top = c.m_stack[c.m_stack.Count - 1];
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					report(e);
					c.m_done = true;
					return;
				}
				if (c.m_done)
				{
					return;
				}
				if (!more)
				{
					c.m_stack.RemoveAt(c.m_stack.Count - 1);
					c.m_done = c.m_stack.Count == 0;
					continue;
				}
				object y = top.Current;
				if (y is System.Collections.IEnumerator)
				{
					c.m_stack.Add((System.Collections.IEnumerator)y);
					continue;
				}
				c.m_wait = y;
				c.m_frame = Time.frameCount;
				if (y is WaitForSeconds)
				{
					c.m_until = Time.time + ((WaitForSeconds)y).m_seconds;
				}
				return;
			}
		}

		internal static void stop_coroutines(MonoBehaviour owner, string method)
		{
			foreach (Coroutine c in s_coroutines)
			{
				if (c.m_owner == (object)owner && (method == null || c.m_method == method))
				{
					c.m_done = true;
				}
			}
		}

		static void flush_destroys()
		{
			for (int i = 0; i < s_pending_destroys.Count; i++)
			{
				KeyValuePair<Object, float> pending = s_pending_destroys[i];
				if (pending.Value <= Time.time)
				{
					s_pending_destroys.RemoveAt(i);
					i--;
					Object.destroy_now(pending.Key);
				}
			}
			s_behaviours.RemoveAll(mb => mb.m_destroyed);
		}

		// The message method of that name on the object's class or its bases, private ones too.
		static MethodInfo find(Type type, string name)
		{
			MethodInfo found;
			if (s_methods.TryGetValue((type, name), out found))
			{
				return found;
			}
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1)
					{
						found = m;
						break;
					}
				}
			}
			s_methods[(type, name)] = found;
			return found;
		}

		internal static bool send(MonoBehaviour target, string name, object arg)
		{
			if (find(target.GetType(), name) == null)
			{
				return false;
			}
			call(target, name, arg);
			return true;
		}

		internal static object call(MonoBehaviour target, string name, object arg)
		{
			MethodInfo m = find(target.GetType(), name);
			if (m == null)
			{
				Debug.LogError("Trying to call method " + target.GetType().Name + "." + name + " which does not exist.");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
			try
			{
				return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				report(e);
				return null;
			}
		}

		static void report(Exception e)
		{
			errors.Add(e);
			Console.Error.WriteLine(e);
		}
	}
}
