// Stands in for the Unity engine's rendering, camera, audio, particle and animation parts: plain holders
// of what the game sets and reads; nothing is drawn or played.
using System;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public int renderQueue;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;

		public Material material
		{
			get { return sharedMaterial; }
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
		public void Clear()
		{
		}
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position)
		{
			positions[index] = position;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices;
		public Vector2[] uv;
		public int[] triangles;

		public void Clear()
		{
			vertices = null;
			uv = null;
			triangles = null;
		}

		public void RecalculateNormals()
		{
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	// An orthographic camera looking down +z; Screen maps onto its orthographicSize.
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
				{
					if (c.isActiveAndEnabled && c.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				return null;
			}
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float height = orthographicSize * 2f;
			float width = height * Screen.width / Screen.height;
			Transform t = transform;
			return t.position + t.right * ((position.x / Screen.width - 0.5f) * width) + t.up * ((position.y / Screen.height - 0.5f) * height) + t.forward * position.z;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward);
		}
	}

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}

	// Plays nothing; a clip "plays" for its length in real time.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public int priority = 128;
		public bool loop;
		public float volume = 1f;
		public bool mute;
		float m_end = -1f;

		// What was played, by clip name, for the host and tests; a muted source is not heard.
		public static System.Collections.Generic.List<string> played_clips = new System.Collections.Generic.List<string>();

		public bool isPlaying
		{
			get { return m_end >= 0f && (loop || Time.realtimeSinceStartup < m_end); }
		}

		public void Play()
		{
			m_end = Time.realtimeSinceStartup + (clip == null ? 0f : clip.length);
			if (clip != null && !mute)
			{
				played_clips.Add(clip.name);
			}
		}

		public void Stop()
		{
			m_end = -1f;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip != null && !mute)
			{
				played_clips.Add(clip.name);
			}
		}
	}

	// Shows nothing; a system is alive for its duration after Play unless it loops.
	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool loop;
		float m_end = -1f;

		public bool isPlaying
		{
			get { return m_end >= 0f && (loop || Time.time < m_end); }
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			m_end = Time.time + duration;
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			m_end = -1f;
		}

		public void Clear(bool withChildren)
		{
		}

		public bool IsAlive(bool withChildren)
		{
			return isPlaying;
		}
	}

	public enum PlayMode
	{
		StopAll
	}

	// Plays nothing; a clip counts as playing for one second.
	public class Animation : Behaviour
	{
		float m_end = -1f;

		public bool isPlaying
		{
			get { return m_end >= 0f && Time.time < m_end; }
		}

		public bool Play()
		{
			m_end = Time.time + 1f;
			return true;
		}

		public bool Play(string animation, PlayMode mode)
		{
			return Play();
		}
	}

	public static class Profiler
	{
		public static uint usedHeapSize
		{
			get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); }
		}
	}
}
