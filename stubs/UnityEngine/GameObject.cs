// Stands in for the Unity engine's GameObject: active state with OnEnable/OnDisable, tag, layer, Find,
// AddComponent and the GetComponent family, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> s_live = new List<GameObject>();

		internal List<Component> m_components = new List<Component>();
		internal bool m_active_self = true;
		internal string m_tag = "Untagged";
		internal bool m_asset;
		internal bool m_held;
		internal bool m_dont_destroy;
		Transform m_transform;

		/// <summary>
		/// This is a plain field that takes any int, while Unity's layer is a property that rejects
		/// values outside 0 to 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			m_asset = EngineLoop.s_asset_depth > 0;
			m_held = EngineLoop.s_loading_depth > 0;
			m_transform = (Transform)attach(new Transform());
			if (!m_asset)
			{
				s_live.Add(this);
			}
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public string tag
		{
			get { return m_tag; }
			// Any string is accepted here, while Unity throws when the tag is not defined in the
			// project's tag list.
			set { m_tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return m_tag == tag;
		}

		public bool activeSelf
		{
			get { return m_active_self; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; (object)t != null; t = t.m_parent)
				{
					if (!t.gameObject.m_active_self || t.gameObject.m_dying)
					{
						return false;
					}
				}
				return true;
			}
		}

		// Messages go only to live objects: not prefabs, not objects of a scene still being built.
		internal bool live
		{
			get { return !m_asset && !m_held && !m_destroyed; }
		}

		public void SetActive(bool value)
		{
			if (m_active_self != value)
			{
				m_active_self = value;
				refresh_tree();
			}
		}

		internal void collect(List<GameObject> list)
		{
			list.Add(this);
			for (int i = 0; i < m_transform.m_children.Count; i++)
			{
				m_transform.m_children[i].gameObject.collect(list);
			}
		}

		// Brings every behaviour below in line with its active state: Awake, OnEnable, OnDisable.
		internal void refresh_tree()
		{
			List<GameObject> tree = new List<GameObject>();
			collect(tree);
			foreach (GameObject g in tree)
			{
				bool active = g.activeInHierarchy;
				foreach (Component c in g.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
					{
						if (active && g.live)
						{
							mb.wake();
						}
						mb.refresh_enabled();
					}
				}
			}
		}

		internal Component attach(Component c)
		{
			c.m_game_object = this;
			m_components.Add(c);
			if (c is MonoBehaviour && !m_asset)
			{
				EngineLoop.s_behaviours.Add((MonoBehaviour)c);
			}
			return c;
		}

		public Component AddComponent(Type type)
		{
			Component c = attach((Component)Activator.CreateInstance(type, true));
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && live && activeInHierarchy)
			{
				mb.wake();
				mb.refresh_enabled();
			}
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c) && !c.m_destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		void gather<T>(List<T> list, bool children, bool include_inactive)
		{
			if (!include_inactive && !activeInHierarchy)
			{
				return;
			}
			foreach (Component c in m_components)
			{
				if (c is T && !c.m_destroyed)
				{
					list.Add((T)(object)c);
				}
			}
			if (children)
			{
				for (int i = 0; i < m_transform.m_children.Count; i++)
				{
					m_transform.m_children[i].gameObject.gather(list, true, include_inactive);
				}
			}
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			gather(list, true, includeInactive);
			return list.ToArray();
		}

		// Calls the named method on every behaviour of this object, private ones too.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_destroyed && live && activeInHierarchy)
				{
					received |= EngineLoop.send(mb, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		/// <summary>
		/// This matches only the bare name, while Unity's Find also takes a '/'-separated path down
		/// the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in s_live)
			{
				if (go.name == name && go.activeInHierarchy && !go.m_destroyed)
				{
					return go;
				}
			}
			return null;
		}
	}
}
