// Stands in for the Unity engine's Component, Behaviour and MonoBehaviour: the lifecycle messages
// (found by name, private ones too), coroutines with their yield instructions, and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_game_object;

		public GameObject gameObject
		{
			get { return m_game_object; }
		}

		public Transform transform
		{
			get { return m_game_object.transform; }
		}

		public override string name
		{
			get { return m_game_object == null ? "" : m_game_object.name; }
			set { m_game_object.name = value; }
		}

		public bool CompareTag(string tag)
		{
			return m_game_object.CompareTag(tag);
		}

		public Component GetComponent(Type type)
		{
			return m_game_object.GetComponent(type);
		}

		public T GetComponent<T>()
		{
			return m_game_object.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_game_object.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_game_object.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_game_object.GetComponentsInChildren<T>(includeInactive);
		}

	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled != value)
				{
					m_enabled = value;
					(this as MonoBehaviour)?.refresh_enabled();
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_enabled && m_game_object.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;
		internal bool m_on;

		internal void wake()
		{
			if (!m_awoken && !m_destroyed)
			{
				m_awoken = true;
				EngineLoop.send(this, "Awake", null);
			}
		}

		// OnEnable/OnDisable when "enabled and active" changes; deactivation stops the coroutines.
		internal void refresh_enabled()
		{
			bool active = !m_dying && !m_destroyed && m_game_object.live && m_game_object.activeInHierarchy;
			if (!active)
			{
				EngineLoop.stop_coroutines(this, null);
			}
			bool on = active && m_awoken && m_enabled;
			if (on != m_on)
			{
				m_on = on;
				EngineLoop.send(this, on ? "OnEnable" : "OnDisable", null);
			}
		}

		internal void send_destroy()
		{
			EngineLoop.stop_coroutines(this, null);
			EngineLoop.s_invokes.RemoveAll(i => i.m_owner == (object)this);
			if (m_awoken)
			{
				EngineLoop.send(this, "OnDestroy", null);
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return start(routine, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return start((IEnumerator)EngineLoop.call(this, methodName, value), methodName);
		}

		Coroutine start(IEnumerator routine, string method)
		{
			if (routine == null)
			{
				return null;
			}
			if (m_destroyed || m_dying || !m_game_object.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_owner = this;
			c.m_method = method;
			c.m_stack.Add(routine);
			EngineLoop.s_coroutines.Add(c);
			EngineLoop.advance(c);
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			EngineLoop.stop_coroutines(this, methodName);
		}

		public void StopAllCoroutines()
		{
			EngineLoop.stop_coroutines(this, null);
		}

		/// <summary>
		/// Invoke is the only timed call here; Unity's MonoBehaviour also has InvokeRepeating,
		/// CancelInvoke and IsInvoking.
		/// </summary>
		public void Invoke(string methodName, float time)
		{
			Invocation i = new Invocation();
			i.m_owner = this;
			i.m_method = methodName;
			i.m_time = Time.time + time;
			i.m_frame = Time.frameCount;
			EngineLoop.s_invokes.Add(i);
		}
	}

	internal class Invocation
	{
		internal MonoBehaviour m_owner;
		internal string m_method;
		internal float m_time;
		internal int m_frame;
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal string m_method;
		internal List<IEnumerator> m_stack = new List<IEnumerator>();
		internal object m_wait;
		internal int m_frame;
		internal float m_until;
		internal bool m_done;
	}

	/// <summary>
	/// Only isDone exists here, while Unity's AsyncOperation also has progress,
	/// allowSceneActivation and a completed event.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }

	}
}
