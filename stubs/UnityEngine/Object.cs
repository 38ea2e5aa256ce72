// Stands in for the Unity engine's UnityEngine.Object: names, "destroyed is null", Instantiate (copies a
// whole GameObject hierarchy), Destroy at the end of the frame, DontDestroyOnLoad and FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;
		internal bool m_dying;
		string m_name = "";

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		static bool is_null(Object o)
		{
			return (object)o == null || o.m_destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool a_null = is_null(a);
			bool b_null = is_null(b);
			if (a_null || b_null)
			{
				return a_null && b_null;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !is_null(o);
		}

		public static Object Instantiate(Object original)
		{
			return clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float delay)
		{
			if (!is_null(obj))
			{
				EngineLoop.s_pending_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
			}
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null)
			{
				go.transform.root.gameObject.m_dont_destroy = true;
			}
		}

		// Live scene objects only (inactive ones too), never prefabs built in an asset scope.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			// Unity's FindObjectsOfType<T>() leaves out objects on inactive GameObjects unless
			// asked to include them, while this stub returns them.
			List<T> found = new List<T>();
			foreach (GameObject go in GameObject.s_live)
			{
				if (go is T)
				{
					found.Add(go as T);
				}
				foreach (Component c in go.m_components)
				{
					if (c is T)
					{
						found.Add(c as T);
					}
				}
			}
			return found.ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			T[] all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}

		// Destroys now: OnDisable then OnDestroy on each behaviour, children with their parent.
		internal static void destroy_now(Object obj)
		{
			if (is_null(obj))
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = obj as Component;
				// A Transform is only flagged destroyed here, so it then compares equal to null,
				// while Unity refuses to destroy a Transform and logs an error.
				if (c == null || c is Transform)
				{
					obj.m_destroyed = true;
					return;
				}
				c.m_dying = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					mb.refresh_enabled();
					mb.send_destroy();
				}
				c.m_destroyed = true;
				c.gameObject.m_components.Remove(c);
				return;
			}
			List<GameObject> tree = new List<GameObject>();
			go.collect(tree);
			foreach (GameObject g in tree)
			{
				g.m_dying = true;
			}
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.m_components.ToArray())
				{
					(c as MonoBehaviour)?.refresh_enabled();
				}
			}
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.m_components.ToArray())
				{
					(c as MonoBehaviour)?.send_destroy();
				}
			}
			foreach (GameObject g in tree)
			{
				g.m_destroyed = true;
				foreach (Component c in g.m_components)
				{
					c.m_destroyed = true;
				}
				GameObject.s_live.Remove(g);
			}
			Transform t = go.transform;
			if ((object)t.m_parent != null)
			{
				t.m_parent.m_children.Remove(t);
				t.m_parent = null;
			}
		}

		static Object clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (is_null(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				// This is a shallow member copy, so lists and nested objects stay shared with the
				// original, while Unity clones such an object through serialization.
				Object copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> made = new List<GameObject>();
			GameObject root = copy_tree(go, null, map, made);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				Component from = pair.Key as Component;
				if (from != null && !(from is Transform))
				{
					copy_fields(from, pair.Value, map);
					if (from is Behaviour)
					{
						((Behaviour)pair.Value).m_enabled = ((Behaviour)from).m_enabled;
					}
				}
			}
			root.name = go.name + "(Clone)";
			if (place)
			{
				root.transform.position = position;
				root.transform.rotation = rotation;
			}
			foreach (GameObject g in made)
			{
				g.m_held = EngineLoop.s_loading_depth > 0;
			}
			root.refresh_tree();
			return (Object)map[original];
		}

		static GameObject copy_tree(GameObject from, Transform parent, Dictionary<object, object> map, List<GameObject> made)
		{
			GameObject go = new GameObject(from.name);
			made.Add(go);
			go.m_held = true;
			go.m_active_self = from.m_active_self;
			go.m_tag = from.m_tag;
			go.layer = from.layer;
			map[from] = go;
			Transform t = go.transform;
			map[from.transform] = t;
			t.m_local_position = from.transform.m_local_position;
			t.m_local_rotation = from.transform.m_local_rotation;
			t.m_local_scale = from.transform.m_local_scale;
			if ((object)parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			foreach (Component c in from.m_components)
			{
				if (!(c is Transform))
				{
					map[c] = go.attach((Component)Activator.CreateInstance(c.GetType(), true));
				}
			}
			foreach (Transform child in from.transform.m_children)
			{
				copy_tree(child.gameObject, t, map, made);
			}
			return go;
		}

		static readonly object SKIP = new object();

		// Copies the fields the engine would serialize; the engine's own bookkeeping stays out.
		static void copy_fields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				// Every field is copied, private ones too, unless it is marked NonSerialized,
				// while Unity copies only public fields and those marked SerializeField.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					object v = copy_value(f.GetValue(from), map);
					if (v != SKIP)
					{
						f.SetValue(to, v);
					}
				}
			}
		}

		static object copy_value(object v, Dictionary<object, object> map)
		{
			if (v == null)
			{
				return null;
			}
			Type t = v.GetType();
			if (v is Object)
			{
				object mapped;
				return map.TryGetValue(v, out mapped) ? mapped : v;
			}
			if (t.IsValueType || v is string)
			{
				return v;
			}
			object done;
			if (map.TryGetValue(v, out done))
			{
				return done;
			}
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = copy;
				for (int i = 0; i < a.Length; i++)
				{
					object e = copy_value(a.GetValue(i), map);
					copy.SetValue(e == SKIP ? a.GetValue(i) : e, i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)v;
				IList copy = (IList)Activator.CreateInstance(t);
				map[v] = copy;
				foreach (object item in list)
				{
					object e = copy_value(item, map);
					copy.Add(e == SKIP ? item : e);
				}
				return copy;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && (t.Namespace == null || !t.Namespace.StartsWith("System")))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(t);
				map[v] = copy;
				copy_fields(v, copy, map);
				return copy;
			}
			return SKIP;
		}
	}
}
