// Stand-in for the Unity engine (not the engine itself): renderers, materials, meshes, text,
// particles, animation, GUI and movies only hold or record their values; nothing is drawn.
// Animation clips' events call their functions on the scripts as the clip's time passes them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			_values = new Dictionary<string, object>(source._values);
		}

		public Shader shader { get; set; }

		public void SetColor(string name, Color value) { _values[name] = value; }
		public void SetFloat(string name, float value) { _values[name] = value; }
		public void SetTexture(string name, Texture value) { _values[name] = value; }
		public Color GetColor(string name) { object v; return _values.TryGetValue(name, out v) ? (Color)v : new Color(); }
		public float GetFloat(string name) { object v; return _values.TryGetValue(name, out v) ? (float)v : 0f; }
		public Texture GetTexture(string name) { object v; return _values.TryGetValue(name, out v) ? v as Texture : null; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Vector3[] normals = new Vector3[0];

		public Bounds bounds
		{
			get
			{
				if (vertices.Length == 0) return new Bounds();
				Vector3 lo = vertices[0];
				Vector3 hi = vertices[0];
				foreach (Vector3 v in vertices)
				{
					lo = new Vector3(System.Math.Min(lo.x, v.x), System.Math.Min(lo.y, v.y), System.Math.Min(lo.z, v.z));
					hi = new Vector3(System.Math.Max(hi.x, v.x), System.Math.Max(hi.y, v.y), System.Math.Max(hi.z, v.z));
				}
				return new Bounds((lo + hi) * 0.5f, hi - lo);
			}
		}

		public void RecalculateNormals()
		{
			normals = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				Vector3 a = vertices[triangles[i]];
				Vector3 n = Vector3.Cross(vertices[triangles[i + 1]] - a, vertices[triangles[i + 2]] - a);
				for (int k = 0; k < 3; k++) normals[triangles[i + k]] = normals[triangles[i + k]] + n;
			}
			for (int i = 0; i < normals.Length; i++) normals[i] = normals[i].normalized;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public class Renderer : Component
	{
		Material _shared;
		bool _instanced;
		public bool enabled = true;

		public Material sharedMaterial
		{
			get { return _shared; }
			set { _shared = value; _instanced = false; }
		}

		/// <summary>Like the engine, the first read gives this renderer its own copy.</summary>
		public Material material
		{
			get
			{
				if (!_instanced)
				{
					_shared = _shared == null ? new Material() : new Material(_shared);
					_instanced = true;
				}
				return _shared;
			}
			set { _shared = value; _instanced = true; }
		}

		/// <summary>World bounds of the text or mesh on the object, through the transform's scale and rotation.</summary>
		public Bounds bounds
		{
			get
			{
				TextMesh text = GetComponent<TextMesh>();
				MeshFilter filter = GetComponent<MeshFilter>();
				Bounds local = new Bounds();
				if (text != null)
				{
					local.size = new Vector3((text.text ?? "").Length * text.characterSize, text.characterSize * 2f, 0f);
				}
				else if (filter != null && filter.sharedMesh != null)
				{
					local = filter.sharedMesh.bounds;
				}
				return Bounds.Through(transform, local);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TextMesh : Component
	{
		public string text = "";
		public float characterSize = 1f;

		internal override void OnAdded()
		{
			if (GetComponent<Renderer>() == null) gameObject.AddComponent<MeshRenderer>();
		}
	}

	/// <summary>
	/// A perspective camera looking along its transform's forward; it only casts rays. Cameras of
	/// greater depth are drawn over those of less, each showing the layers of its culling mask.
	/// </summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float depth;
		public int cullingMask = -1;

		/// <summary>The enabled cameras on active objects.</summary>
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> all = new List<Camera>();
				foreach (GameObject go in EngineLoop.SceneObjects())
				{
					if (!go.activeInHierarchy) continue;
					foreach (Component c in go.components)
					{
						Camera cam = c as Camera;
						if (cam != null && cam.enabled) all.Add(cam);
					}
				}
				return all.ToArray();
			}
		}

		/// <summary>The first enabled, active camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get { return System.Array.Find(allCameras, cam => cam.gameObject.tag == "MainCamera"); }
		}

		/// <summary>The ray from the camera through a screen point (pixels from the bottom left).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = (float)System.Math.Tan(fieldOfView * 0.5f * System.Math.PI / 180.0);
			float x = (position.x / Screen.width * 2f - 1f) * tan * Screen.width / Screen.height;
			float y = (position.y / Screen.height * 2f - 1f) * tan;
			return new Ray(transform.position, transform.TransformDirection(new Vector3(x, y, 1f)));
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public class LensFlare : Behaviour
	{
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class AnimationEvent
	{
		public string functionName;
		public float time;
	}

	public class AnimationClip : Object
	{
		public float length;
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

		public void AddEvent(AnimationEvent evt) { events.Add(evt); }
	}

	public class AnimationState
	{
		public string name;
		public bool enabled;
		public float length;
		public float speed = 1f;
		public float time;
		internal List<AnimationEvent> events = new List<AnimationEvent>();
	}

	/// <summary>
	/// Plays clips by name: a clip's time runs with the frames until its length is reached; as it
	/// passes an event of the clip, the event's function is called on the object's scripts.
	/// </summary>
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
		public AnimationClip clip;

		/// <summary>As the engine's, a clone's clips are its own: Instantiate copies their states.</summary>
		internal void CopyStates(Animation source)
		{
			_states = new Dictionary<string, AnimationState>();
			foreach (AnimationState s in source._states.Values)
			{
				_states[s.name] = new AnimationState { name = s.name, enabled = s.enabled, length = s.length, speed = s.speed, time = s.time, events = s.events };
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!_states.TryGetValue(name, out state))
				{
					state = new AnimationState { name = name };
					_states[name] = state;
				}
				return state;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			this[newName].length = clip.length;
			this[newName].events = new List<AnimationEvent>(clip.events);
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in _states.Values)
				{
					if (s.enabled) return true;
				}
				return false;
			}
		}

		public bool IsPlaying(string name) { AnimationState s; return _states.TryGetValue(name, out s) && s.enabled; }

		public bool Play() { return clip != null && Play(clip.name); }

		public bool Play(string animation)
		{
			if (!_states.ContainsKey(animation) && (clip == null || clip.name != animation)) return false;
			foreach (AnimationState s in _states.Values) s.enabled = false;
			AnimationState state = this[animation];
			if (clip != null && clip.name == animation) state.length = clip.length;
			state.time = 0f;
			state.enabled = true;
			return true;
		}

		public void Blend(string animation) { this[animation].enabled = true; }

		internal void Advance(float delta)
		{
			var passed = new List<string>();
			foreach (AnimationState s in _states.Values)
			{
				if (!s.enabled) continue;
				float from = s.time;
				s.time += delta * s.speed;
				if (s.time >= s.length || s.time < 0f) s.enabled = false;
				foreach (AnimationEvent e in s.events)
				{
					if (s.speed > 0f ? from < e.time && e.time <= s.time : s.time <= e.time && e.time < from) passed.Add(e.functionName);
				}
			}
			foreach (string function in passed) EngineLoop.Send(gameObject, function);
		}
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		/// <summary>The labels drawn in the last frame.</summary>
		public static readonly List<string> labels = new List<string>();

		public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Handheld
	{
		/// <summary>The movies asked for; nothing is shown.</summary>
		public static readonly List<string> moviesPlayed = new List<string>();

		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			moviesPlayed.Add(path);
			return true;
		}
	}
}
