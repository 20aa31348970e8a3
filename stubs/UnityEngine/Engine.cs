// Stand-in for the Unity player: the host driver (scenes, frames, input, screen, pause/quit, assets, resources)
// and the player loop that runs the scripts' life cycle, coroutines and destroys. Single-threaded, deterministic.
// Used by the host and the tests only, never by game code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();   // creation order
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>(), endOfFrameLoads = new List<AsyncOperation>();
		static readonly Dictionary<(Type, string, int, Type, bool), MethodInfo> methods = new Dictionary<(Type, string, int, Type, bool), MethodInfo>();
		static readonly Dictionary<Type, MethodInfo[]> lifeCycleTables = new Dictionary<Type, MethodInfo[]>();
		static readonly string[] lifeCycle = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy" };
		const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, LateUpdate = 4, OnDisable = 5, OnDestroy = 6;

		internal static int deferDepth, busy, frameCount, targetFrameRate = -1;
		internal static double time;
		internal static float deltaTime = 1f / 30f;
		internal static bool inFrame, pendingWake;
		internal static string loadedLevelName = "";
		internal static int screenWidth = 1080, screenHeight = 1920;

		static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> frameKeys = new HashSet<KeyCode>();
		static bool nextMouseDown;
		internal static bool frameMouseDown, mouseHeld;
		internal static Vector3 mousePosition;

		static readonly string DefaultDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
		public static string PersistentDataPath { get; set; } = DefaultDataPath;
		public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.NotReachable;
		public static bool QuitRequested { get; internal set; }
		/// <summary>Every error and exception logged since the last Reset (scripts' exceptions are logged, as Unity does).</summary>
		public static readonly List<string> Errors = new List<string>();

		// ---------- the host's part ----------

		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			foreach (Coroutine c in coroutines) c.done = true;
			objects.Clear(); coroutines.Clear(); resources.Clear(); destroys.Clear(); scenes.Clear();
			asyncLoads.Clear(); endOfFrameLoads.Clear(); busy = 0; nextKeys.Clear(); frameKeys.Clear(); Errors.Clear();
			deferDepth = 0; frameCount = 0; time = 0; deltaTime = 1f / 30f; inFrame = pendingWake = false; targetFrameRate = -1;
			loadedLevelName = ""; screenWidth = 1080; screenHeight = 1920;
			nextMouseDown = frameMouseDown = mouseHeld = false; mousePosition = Vector3.zero;
			PersistentDataPath = DefaultDataPath;
			InternetReachability = NetworkReachability.NotReachable;
			QuitRequested = false;
			PlayerPrefs.ClearCache();
			Random.seed = 0;
			EngineSystems.Reset();
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void RegisterResource(string path, Object asset) { resources[path] = asset; }

		public static GameObject NewAsset(string name)
		{
			var go = new GameObject(name);
			go.assetRoot = true;
			return go;
		}

		// Runs code that creates objects; Awake/OnEnable wait until it returns, then run object by object in creation order.
		public static void Build(Action build)
		{
			busy++;
			try
			{
				deferDepth++;
				try { build(); }
				finally { deferDepth--; }
				if (deferDepth == 0) Sync();
			}
			finally { busy--; }
			if (busy == 0 && !inFrame) RunQueuedLoads();
		}

		public static void SetScreenSize(int w, int h) { screenWidth = w; screenHeight = h; }
		public static void PressKey(KeyCode k) { nextKeys.Add(k); }
		public static void Tap(Vector3 screenPos) { nextMouseDown = true; mousePosition = screenPos; }
		public static void HoldMouse(bool held, Vector3 screenPos)
		{
			if (held && !mouseHeld) nextMouseDown = true;
			mouseHeld = held;
			mousePosition = screenPos;
		}

		public static void ApplicationPause(bool paused) { Broadcast("OnApplicationPause", paused); }
		public static void ApplicationQuit()
		{
			Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		static void Broadcast(string message, object arg)
		{
			foreach (GameObject go in objects.ToArray())
				if (Live(go))
					foreach (Component c in go.components.ToArray())
						if (!c.destroyed && c.awoken) Call(c, message, arg);
		}

		// One frame: loads, Awake/OnEnable, Start, Update, coroutines, engine systems (physics, audio, animation),
		// LateUpdate, end of frame, destroys.
		public static void Step()
		{
			// Time moves by a fixed 1/targetFrameRate seconds per frame, or 1/30 (about 0.0333)
			// when no rate is set, while Unity measures the real time between frames.
			int fps = targetFrameRate > 0 ? targetFrameRate : 30;
			deltaTime = 1f / fps;
			time += 1.0 / fps;
			frameCount++;
			frameKeys.Clear(); frameKeys.UnionWith(nextKeys); nextKeys.Clear();
			frameMouseDown = nextMouseDown; nextMouseDown = false;
			inFrame = true;
			try
			{
				while (asyncLoads.Count > 0 && asyncLoads[0].allowSceneActivation && asyncLoads[0].requestFrame < frameCount)
				{
					AsyncOperation op = asyncLoads[0];
					asyncLoads.RemoveAt(0);
					LoadNow(op);
				}
				if (pendingWake) Sync();
				StartPhase();
				RunMessage(Update);
				RunCoroutines(false);
				EngineSystems.Step(deltaTime);
				RunMessage(LateUpdate);
				RunCoroutines(true);
				RunDestroys();
				RunQueuedLoads();
			}
			finally
			{
				inFrame = false;
				frameKeys.Clear();
				frameMouseDown = false;
			}
		}

		// ---------- life cycle ----------

		internal static bool Live(GameObject go) { return !go.destroyed && go.activeInHierarchy && !go.isAsset; }

		internal static List<GameObject> Hierarchy(GameObject root)
		{
			var list = new List<GameObject>();
			void Add(Transform t) { list.Add(t.go); foreach (Transform c in t.children) Add(c); }
			Add(root.transform);
			return list;
		}

		static void Sync()
		{
			pendingWake = false;
			foreach (GameObject go in objects.ToArray()) if (Live(go)) Wake(go);
		}

		static void Wake(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) WakeComponent(c);
		}

		internal static void WakeComponent(Component c)
		{
			// Inside Build, Awake and OnEnable wait until the outermost build returns and Sync
			// runs, while Unity calls them inside AddComponent or Instantiate.
			if (deferDepth > 0) { pendingWake = true; return; }
			if (c.destroyed || !Live(c.go)) return;
			if (!c.awoken) { c.awoken = true; Send(c, Awake); }
			if (!c.destroyed && c.EnabledSelf && !c.onEnabledCalled && Live(c.go)) { c.onEnabledCalled = true; Send(c, OnEnable); }
		}

		static void Disable(Component c)
		{
			if (c.onEnabledCalled) { c.onEnabledCalled = false; Send(c, OnDisable); }
		}

		// After SetActive or a parent change: wake what became active, disable what became inactive (its coroutines stop).
		internal static void Refresh(GameObject root)
		{
			if (root.destroyed) return;
			foreach (GameObject go in Hierarchy(root))
			{
				if (go.destroyed) continue;
				if (Live(go)) { Wake(go); continue; }
				foreach (Component c in go.components.ToArray())
				{
					Disable(c);
					if (c is MonoBehaviour mb && !go.activeInHierarchy) StopCoroutines(mb, x => true);
				}
			}
		}

		internal static void RefreshEnabled(Behaviour b)
		{
			if (b.destroyed || b.go == null) return;
			if (b.enabledField) WakeComponent(b);
			else Disable(b);
		}

		static bool Running(Component c) { return !c.destroyed && c.awoken && c.onEnabledCalled && c.EnabledSelf && Live(c.go); }

		// Start for every running component not started yet (again for those that Start calls create).
		static void StartPhase()
		{
			for (int pass = 0; pass < 16; pass++)
			{
				List<Component> list = RunningComponents(c => !c.started);
				if (list.Count == 0) break;
				foreach (Component c in list)
					if (!c.started && Running(c)) { c.started = true; Send(c, Start); }
			}
		}

		static void RunMessage(int message)
		{
			foreach (Component c in RunningComponents(c => c.started && Message(c, message) != null))
				if (Running(c)) Send(c, message);
		}

		static List<Component> RunningComponents(Predicate<Component> match)
		{
			var list = new List<Component>();
			foreach (GameObject go in objects)
				if (Live(go))
					foreach (Component c in go.components)
						if (c.awoken && c.onEnabledCalled && c.EnabledSelf && !c.destroyed && match(c)) list.Add(c);
			return list;
		}

		// ---------- messages ----------

		// Finds an instance method by name (private too, base classes too). scriptsOnly skips the engine's own classes,
		// as SendMessage reaches scripts only; argType picks a one-parameter method that accepts it.
		internal static MethodInfo FindMethod(Type type, string name, int argc, Type argType = null, bool scriptsOnly = false)
		{
			var key = (type, name, argc, argType, scriptsOnly);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && !Cloner.IsCore(t); t = t.BaseType)
			{
				if (scriptsOnly && t.Assembly == typeof(Engine).Assembly) break;
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length != argc) continue;
					if (argc == 1 && argType != null && !ps[0].ParameterType.IsAssignableFrom(argType)) continue;
					found = m;
					break;
				}
				if (found != null) break;
			}
			methods[key] = found;
			return found;
		}

		internal static void Call(Component c, string message, object arg)
		{
			MethodInfo m = arg != null ? FindMethod(c.GetType(), message, 1, arg.GetType()) : FindMethod(c.GetType(), message, 0);
			if (m != null) Invoke(c, m, arg != null ? new[] { arg } : null);
		}

		// The life-cycle methods of a component's class, looked up once per class.
		static MethodInfo Message(Component c, int which)
		{
			if (c.lifeCycle == null && !lifeCycleTables.TryGetValue(c.GetType(), out c.lifeCycle))
				lifeCycleTables[c.GetType()] = c.lifeCycle = Array.ConvertAll(lifeCycle, n => FindMethod(c.GetType(), n, 0));
			return c.lifeCycle[which];
		}

		static void Send(Component c, int which)
		{
			MethodInfo m = Message(c, which);
			if (m != null) Invoke(c, m, null);
		}

		// Calls a script method; an exception is logged and the game goes on, as in Unity. A returned IEnumerator runs as a coroutine.
		internal static void Invoke(Component c, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
				if (r is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine, null);
			}
			catch (Exception e) { Debug.LogException(e); }
		}

		// ---------- coroutines ----------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner.destroyed || owner.go == null || !owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (co.done) return;
			if (!more)
			{
				co.done = true;
				coroutines.Remove(co);
				foreach (Coroutine w in co.waiters.ToArray()) if (!w.done && w.current == co) Advance(w);
				co.waiters.Clear();
				return;
			}
			object y = co.routine.Current;
			if (y is IEnumerator nested) y = StartCoroutine(co.owner, nested, null);
			co.current = y;
			co.yieldFrame = frameCount;
			if (y is WaitForSeconds w4) co.resumeTime = time + w4.seconds;
			else if (y is Coroutine inner && !inner.done) inner.waiters.Add(co);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				object y = co.current;
				bool next = co.yieldFrame < frameCount, ready;
				if (y is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame) ready = false;
				else if (y is WaitForSeconds) ready = next && time >= co.resumeTime - 1e-6;
				else if (y is Coroutine inner) ready = next && inner.done;
				else if (y is AsyncOperation op) ready = next && op.isDone;
				else ready = next;
				if (ready) Advance(co);
			}
		}

		internal static void StopCoroutine(Coroutine co) { co.done = true; coroutines.Remove(co); }

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in coroutines.ToArray()) if (co.owner == owner && match(co)) StopCoroutine(co);
		}

		// ---------- destroy ----------

		internal static void ScheduleDestroy(Object obj, float delay) { destroys.Add(new KeyValuePair<Object, double>(obj, time + delay)); }

		static void RunDestroys()
		{
			foreach (var d in destroys.ToArray())
			{
				if (d.Value > time + 1e-6) continue;
				destroys.Remove(d);
				if (!d.Key.destroyed) DestroyNow(d.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
			if (obj is Component comp)
			{
				Disable(comp);
				if (comp.awoken) Send(comp, OnDestroy);
				comp.destroyed = true;
				comp.go.components.Remove(comp);
				Forget(comp);
				return;
			}
			if (!(obj is GameObject root)) { obj.destroyed = true; return; }
			List<GameObject> all = Hierarchy(root);
			foreach (GameObject go in all) foreach (Component c in go.components.ToArray()) Disable(c);
			foreach (GameObject go in all) foreach (Component c in go.components.ToArray()) if (c.awoken && !c.destroyed) Send(c, OnDestroy);
			root.transform.parentT?.children.Remove(root.transform);
			root.transform.parentT = null;
			foreach (GameObject go in all)
			{
				go.destroyed = true;
				foreach (Component c in go.components) { c.destroyed = true; Forget(c); }
			}
			objects.RemoveAll(go => go.destroyed);
		}

		static void Forget(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			StopCoroutines(mb, x => true);
		}

		// ---------- scenes ----------

		internal static AsyncOperation RequestLoad(string name, bool additive, bool async)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			var op = new AsyncOperation { sceneName = name, additive = additive, requestFrame = frameCount };
			if (async) asyncLoads.Add(op);
			else if (inFrame || busy > 0) endOfFrameLoads.Add(op);   // LoadLevel completes at the end of the frame
			else LoadNow(op);
			return op;
		}

		static void RunQueuedLoads()
		{
			while (endOfFrameLoads.Count > 0) { AsyncOperation op = endOfFrameLoads[0]; endOfFrameLoads.RemoveAt(0); LoadNow(op); }
		}

		static void LoadNow(AsyncOperation op)
		{
			if (!op.additive)
			{
				foreach (GameObject go in objects.ToArray())
					if (!go.destroyed && go.transform.parentT == null && !go.assetRoot && !go.keepOnLoad) DestroyNow(go);
				loadedLevelName = op.sceneName;
			}
			Build(scenes[op.sceneName]);
			op.Complete();
		}
	}
}
