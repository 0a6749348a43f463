// Stand-in for the Unity engine (not the engine itself): the scene's objects and the frame
// loop that calls the scripts' messages by name, runs coroutines and Invoke, delivers the
// plugins' answers on the next frame, destroys objects at the end of the frame and loads the
// scenes the host registered. The host and the tests call Frame() to run one frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float at;
		}

		static readonly List<GameObject> all = new List<GameObject>();
		static readonly List<GameObject> pendingAwake = new List<GameObject>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		static string _pendingLevel;
		static AsyncOperation _pendingOperation;

		internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
		internal static readonly List<Component> componentDestroyQueue = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		/// <summary>The plugins' answers, run at the start of the next frame as the engine delivers the services' messages.</summary>
		internal static readonly List<Action> nextFrame = new List<Action>();
		internal static bool assetMode;
		internal static bool deferAwake;

		/// <summary>Exceptions thrown by the scripts' messages and coroutines; the loop goes on, as the engine does.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		/// <summary>The number of frames run since the last Reset.</summary>
		public static int frameCount { get; private set; }

		/// <summary>Empties the scene, the registrations and the clock, and reads the saved preferences again.</summary>
		public static void Reset()
		{
			all.Clear();
			pendingAwake.Clear();
			scenes.Clear();
			sceneOrder.Clear();
			destroyQueue.Clear();
			componentDestroyQueue.Clear();
			coroutines.Clear();
			invokes.Clear();
			nextFrame.Clear();
			exceptions.Clear();
			Resources.registered.Clear();
			_pendingLevel = null;
			_pendingOperation = null;
			assetMode = false;
			deferAwake = false;
			frameCount = 0;
			Time.time = 0f;
			Time.deltaTime = 0f;
			Time.timeScale = 1f;
			Application.loadedLevelName = null;
			Application.loadedLevel = -1;
			Application.quitRequested = false;
			Application.openedUrls.Clear();
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			AndroidJavaClass.installedPackages.Clear();
			Input.Reset();
			AudioListener.pause = false;
			GUI.labels.Clear();
			Handheld.moviesPlayed.Clear();
			Debug.messages.Clear();
			Random.source = new System.Random(0);
			PlayerPrefs.Reload();
		}

		/// <summary>Registers the builder that makes a scene's objects when the scene is loaded by name.</summary>
		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
			if (!sceneOrder.Contains(name)) sceneOrder.Add(name);
		}

		/// <summary>Makes an object for Resources.Load(path) to return (a prefab): it is not in the scene and runs no scripts.</summary>
		public static GameObject Prefab(string path, Action<GameObject> build)
		{
			bool was = assetMode;
			assetMode = true;
			GameObject root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			try
			{
				build(root);
			}
			finally
			{
				assetMode = was;
			}
			Resources.registered[path] = root;
			return root;
		}

		public static void RegisterResource(string path, Object asset)
		{
			Resources.registered[path] = asset;
		}

		/// <summary>Makes objects as a scene load does: their Awake and OnEnable run after the builder has set them up.</summary>
		public static void BuildScene(Action build)
		{
			bool was = deferAwake;
			deferAwake = true;
			try
			{
				build();
			}
			finally
			{
				deferAwake = was;
			}
			if (!deferAwake) AwakePending();
		}

		static void AwakePending()
		{
			List<GameObject> list = new List<GameObject>(pendingAwake);
			pendingAwake.Clear();
			foreach (GameObject go in list)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && !b.awoken) Enabled(b);
				}
			}
		}

		internal static void Created(GameObject root)
		{
			if (root.isAsset) return;
			var list = new List<GameObject>();
			Collect(root.transform, list);
			all.AddRange(list);
			if (deferAwake)
			{
				pendingAwake.AddRange(list);
				return;
			}
			foreach (GameObject go in list)
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && !b.awoken) Enabled(b);
				}
			}
		}

		static void Collect(Transform t, List<GameObject> list)
		{
			list.Add(t.gameObject);
			foreach (Transform child in t.children) Collect(child, list);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return all.Where(go => !go.destroyed).ToArray();
		}

		internal static bool IsActive(MonoBehaviour b)
		{
			return b.enabled && !b.destroyed && !b.gameObject.isAsset && b.gameObject.activeInHierarchy;
		}

		internal static List<MonoBehaviour> ActiveBehaviours(GameObject go)
		{
			var list = new List<GameObject>();
			Collect(go.transform, list);
			var result = new List<MonoBehaviour>();
			foreach (GameObject g in list)
			{
				if (g.isAsset || g.destroyed || !g.activeInHierarchy) continue;
				result.AddRange(g.components.OfType<MonoBehaviour>());
			}
			return result;
		}

		/// <summary>The script's object became active: Awake the first time, then OnEnable.</summary>
		internal static void Enabled(MonoBehaviour b)
		{
			if (deferAwake && !b.awoken) return;
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			if (IsActive(b)) Call(b, "OnEnable");
		}

		internal static void Disabled(MonoBehaviour b)
		{
			if (b.awoken && b.enabled) Call(b, "OnDisable");
			if (!b.gameObject.activeInHierarchy)
			{
				foreach (Coroutine c in coroutines)
				{
					if (c.owner == b) c.done = true;
				}
			}
		}

		/// <summary>
		/// Calls a message by name: the most derived declaration wins, private ones of base
		/// classes included when the class declares none.
		/// </summary>
		internal static bool Call(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = Find(b.GetType(), name, args.Length);
			if (m == null) return false;
			try
			{
				m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
			return true;
		}

		static MethodInfo Find(Type type, string name, int argCount)
		{
			MethodInfo[] found;
			if (!methods.TryGetValue((type, name), out found))
			{
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo[] declared = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == name && !x.IsAbstract && !x.ContainsGenericParameters).ToArray();
					if (declared.Length > 0)
					{
						list.AddRange(declared);
						break;
					}
				}
				found = list.ToArray();
				methods[(type, name)] = found;
			}
			return found.FirstOrDefault(x => x.GetParameters().Length == argCount) ?? found.FirstOrDefault(x => x.GetParameters().Length == 0);
		}

		internal static void Report(Exception e)
		{
			exceptions.Add(e);
			Console.Error.WriteLine(e);
		}

		internal static AsyncOperation RequestLoad(string name)
		{
			_pendingLevel = name;
			_pendingOperation = new AsyncOperation();
			return _pendingOperation;
		}

		static void Broadcast(string message, params object[] args)
		{
			foreach (GameObject go in SceneObjects())
			{
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.started && IsActive(b)) Call(b, message, args);
				}
			}
		}

		static List<MonoBehaviour> Behaviours()
		{
			var result = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects())
			{
				foreach (Component c in go.components)
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && IsActive(b)) result.Add(b);
				}
			}
			return result;
		}

		/// <summary>Runs one frame.</summary>
		public static void Frame()
		{
			frameCount++;
			// In Unity, deltaTime is the measured time of the last frame, but here every frame
			// lasts exactly frameLength times timeScale, so runs repeat the same timings.
			Time.deltaTime = Time.frameLength * Time.timeScale;
			Time.time += Time.deltaTime;

			Action[] answers = nextFrame.ToArray();
			nextFrame.Clear();
			foreach (Action answer in answers)
			{
				try
				{
					answer();
				}
				catch (Exception e)
				{
					Report(e);
				}
			}
			foreach (MonoBehaviour b in Behaviours())
			{
				if (!b.started && IsActive(b))
				{
					b.started = true;
					Call(b, "Start");
				}
			}
			// Unity may run FixedUpdate zero or several times in one frame, depending on the fixed
			// timestep, but this stub runs it exactly once per frame.
			Broadcast("FixedUpdate");
			Triggers();
			Input.SendMouseEvents();
			Broadcast("Update");
			RunInvokes();
			RunCoroutines(false);
			foreach (GameObject go in SceneObjects())
			{
				foreach (Animation a in go.components.OfType<Animation>().ToArray())
				{
					if (go.activeInHierarchy) a.Advance(Time.deltaTime);
				}
			}
			Broadcast("LateUpdate");
			GUI.labels.Clear();
			// Unity calls OnGUI several times per frame, once for layout and again for repaint and
			// input events, but this stub calls it once.
			Broadcast("OnGUI");
			RunCoroutines(true);
			DestroyQueued();
			LoadPending();
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) Frame();
		}

		/// <summary>Runs frames until the condition holds, at most maxFrames; tells whether it held.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		/// <summary>
		/// Unlike Unity, this stub sends only OnTriggerStay, never OnTriggerEnter or OnTriggerExit,
		/// and needs no Rigidbody on either object. For example, two overlapping boxes with one set
		/// as a trigger get the message on both objects every frame.
		/// </summary>
		static void Triggers()
		{
			var boxes = new List<BoxCollider>();
			foreach (GameObject go in SceneObjects())
			{
				boxes.AddRange(go.components.OfType<BoxCollider>().Where(x => x.Live));
			}
			for (int i = 0; i < boxes.Count; i++)
			{
				for (int j = i + 1; j < boxes.Count; j++)
				{
					BoxCollider a = boxes[i];
					BoxCollider b = boxes[j];
					if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !Physics.Overlap(a, b)) continue;
					Send(a.gameObject, "OnTriggerStay", b);
					Send(b.gameObject, "OnTriggerStay", a);
				}
			}
		}

		/// <summary>Calls a message on the active scripts of one object.</summary>
		internal static void Send(GameObject go, string message, params object[] args)
		{
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
			{
				if (IsActive(b)) Call(b, message, args);
			}
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in invokes.Where(x => x.at <= Time.time).ToArray())
			{
				invokes.Remove(inv);
				if (inv.target != null && inv.target.gameObject.activeInHierarchy) Call(inv.target, inv.method);
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			var stepped = new HashSet<Coroutine>();
			for (int pass = 0; pass < 100; pass++)
			{
				bool progress = false;
				foreach (Coroutine c in coroutines.ToArray())
				{
					if (c.done || c.owner == null || !c.owner.gameObject.activeInHierarchy)
					{
						c.done = true;
						continue;
					}
					bool waitsOnOther = c.wait is Coroutine || c.wait is AsyncOperation;
					if ((stepped.Contains(c) && !waitsOnOther) || !c.Ready(endOfFrame)) continue;
					stepped.Add(c);
					c.Step();
					progress = true;
				}
				if (!progress) break;
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void DestroyQueued()
		{
			while (destroyQueue.Count > 0 || componentDestroyQueue.Count > 0)
			{
				GameObject[] gos = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (GameObject go in gos) DestroyNow(go);
				Component[] comps = componentDestroyQueue.ToArray();
				componentDestroyQueue.Clear();
				foreach (Component c in comps)
				{
					if (c.destroyed) continue;
					MonoBehaviour b = c as MonoBehaviour;
					// Unity calls OnDisable on an enabled script before OnDestroy when the script
					// is destroyed, but this stub sends only OnDestroy.
					if (b != null && b.awoken) Call(b, "OnDestroy");
					c.destroyed = true;
					c.gameObject.components.Remove(c);
				}
			}
		}

		static void DestroyNow(GameObject root)
		{
			if (root.destroyed) return;
			var list = new List<GameObject>();
			Collect(root.transform, list);
			foreach (GameObject go in list)
			{
				// As with components, destroying an object here skips the OnDisable that Unity
				// sends to its enabled scripts before OnDestroy.
				foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
				{
					if (b.awoken && !b.destroyed) Call(b, "OnDestroy");
				}
			}
			foreach (GameObject go in list)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
				all.Remove(go);
			}
			foreach (Coroutine c in coroutines)
			{
				if (c.owner == null) c.done = true;
			}
			invokes.RemoveAll(x => x.target == null);
			if (root.transform.parent != null) root.transform.SetParentLocal(null);
		}

		static void LoadPending()
		{
			if (_pendingLevel == null) return;
			string name = _pendingLevel;
			AsyncOperation operation = _pendingOperation;
			_pendingLevel = null;
			_pendingOperation = null;

			// A name with no registered builder still unloads the scene here and sets loadedLevel
			// to -1. Unity instead refuses a level missing from the build settings and keeps the
			// current scene.
			foreach (GameObject go in SceneObjects())
			{
				if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			}
			Application.loadedLevelName = name;
			Application.loadedLevel = sceneOrder.IndexOf(name);
			Action build;
			if (scenes.TryGetValue(name, out build)) BuildScene(build);
			foreach (GameObject go in SceneObjects())
			{
				foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
				{
					if (IsActive(b)) Call(b, "OnLevelWasLoaded", Application.loadedLevel);
				}
			}
			operation.isDone = true;
		}
	}
}
