// Stand-in for the Unity engine (not Unity's code): the frame loop that the host drives, levels, time, input, screen and log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal class Pending { public MonoBehaviour owner; public string method; public float time; }

		public static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Pending> invokes = new List<Pending>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(float time, Action act)> later = new List<(float, Action)>();
		static readonly List<Component> toAwake = new List<Component>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static bool building;
		static string pendingLevel;
		static float fixedTime, levelStart;
		static int frame;

		/// <summary>Where the engine writes what the host prints: log lines, sounds, levels, addresses.</summary>
		public static Action<string> Output = Console.WriteLine;
		/// <summary>The host's builder of a level's objects (the stand-in for the scene files).</summary>
		public static Action<string> LevelBuilder = _ => { };
		/// <summary>The levels the host knows, by index.</summary>
		public static string[] Levels = new string[0];
		public static string LoadedLevel = "";
		public const float FrameTime = 1 / 60f;

		// input for the coming frame, set by the host
		public static readonly bool[] MouseDown = new bool[3], MouseHeld = new bool[3], MouseUp = new bool[3];
		public static readonly HashSet<string> KeysDown = new HashSet<string>();
		public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
		public static Vector3 MousePosition;
		public static string Typed = "";

		// what OnGUI drew in the last frame
		public struct Drawn { public string kind, text; public Rect rect; }
		public static readonly List<Drawn> Screen = new List<Drawn>();

		internal static void Register(GameObject go) {
			if (!go.inScene) { go.inScene = true; objects.Add(go); }
		}

		/// <summary>Takes an object and its children out of the scene: a prefab or an asset, used only to instantiate.</summary>
		public static GameObject Asset(GameObject go) {
			foreach (GameObject o in go.transform.Tree()) { o.inScene = false; objects.Remove(o); }
			return go;
		}

		internal static void Added(Component c) {
			if (c is MonoBehaviour && c.gameObject.inScene && !building && c.gameObject.selfActive) Awake(c);
			else if (c is MonoBehaviour) toAwake.Add(c);
		}

		static void Awake(Component c) {
			var m = (MonoBehaviour)c;
			if (m.awoken || !c.gameObject.inScene) return;
			m.awoken = true;
			Call(c, "Awake", null);
			if (m.enabled && !c.destroyed) Call(c, "OnEnable", null);
		}

		internal static void Activated(GameObject go) {
			if (!go.inScene || building) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour m) {
					if (!m.awoken) Awake(c);
					else if (m.enabled) Call(c, "OnEnable", null);
				}
		}

		internal static MethodInfo Method(Type type, string name, int args) {
			if (methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
			return methods[(type, name, args)] = found;
		}

		// calls a message on a component: with the value if it takes one, else with none
		internal static bool Call(Component c, string name, object value) {
			MethodInfo m = Method(c.GetType(), name, 1);
			object[] args = new[] { value };
			if (m == null || (value == null && m.GetParameters()[0].ParameterType.IsValueType)) { m = Method(c.GetType(), name, 0); args = null; }
			if (m == null) return false;
			try {
				object result = m.Invoke(c, args);
				if (result is IEnumerator e) ((MonoBehaviour)c).StartCoroutine(e);
			}
			// as in Unity, a script's exception is logged and the frame goes on
			catch (TargetInvocationException ex) { Debug.LogError(ex.InnerException); }
			return true;
		}

		// Instantiate: a copy of the object, its children and its components' fields, with references inside the copy pointing at the copy
		internal static GameObject Clone(GameObject source) {
			var map = new Dictionary<Object, Object>();
			bool wasBuilding = building;
			building = true;
			GameObject copy = CloneTree(source, null, map);
			foreach (var pair in map)
				if (pair.Key is Component)
					foreach (FieldInfo f in Fields(pair.Key.GetType())) {
						object v = f.GetValue(pair.Key);
						if (v is Object o && o != null && map.TryGetValue(o, out Object mapped)) v = mapped;
						else if (v is Material material) v = material.Copy(); // as in Unity, each copy gets its own material
						else if (v is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType())) {
							var a2 = (Array)arr.Clone();
							for (int i = 0; i < a2.Length; i++)
								if (a2.GetValue(i) is Object e && map.TryGetValue(e, out Object m2)) a2.SetValue(m2, i);
							v = a2;
						}
						f.SetValue(pair.Value, v);
					}
			foreach (Object c in map.Values) (c as Animation)?.OwnStates();
			building = wasBuilding;
			if (!building)
				foreach (GameObject go in copy.transform.Tree())
					if (go.selfActive) foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour) { toAwake.Remove(c); Awake(c); }
			return copy;
		}

		static IEnumerable<FieldInfo> Fields(Type t) {
			for (; t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.Name != "<gameObject>k__BackingField" && f.Name != "parentTransform" && f.Name != "children" && f.Name != "awoken" && f.Name != "started")
						yield return f;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			var copy = new GameObject(source.name) { layer = source.layer, selfActive = source.selfActive };
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.parentTransform = parent;
			parent?.children.Add(copy.transform);
			foreach (Component c in source.components)
				if (!(c is Transform)) { var cc = copy.AddComponent(c.GetType()); map[c] = cc; }
			foreach (Transform child in source.transform.children) CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		public static void Log(string line) => Output(line);

		public static void LoadLevel(string name) => pendingLevel = name;

		/// <summary>Loads a level now: destroys what is not kept, builds the level, wakes its objects.</summary>
		public static void LoadLevelNow(string name) {
			foreach (GameObject go in objects.ToArray()) if (!go.keep) Kill(go);
			invokes.RemoveAll(p => p.owner.destroyed);
			coroutines.RemoveAll(c => c.owner.destroyed);
			LoadedLevel = name;
			levelStart = Time.time;
			Output("level loaded: " + name);
			building = true;
			try { LevelBuilder(name); } finally { building = false; }
			foreach (Component c in toAwake.ToArray())
				if (c.gameObject.inScene && c.gameObject.selfActive && !c.destroyed) { toAwake.Remove(c); Awake(c); }
		}

		static void Kill(Object o) {
			if (o is GameObject go) {
				foreach (GameObject g in go.transform.Tree().ToArray()) {
					g.destroyed = true;
					foreach (Component c in g.components) c.destroyed = true;
					objects.Remove(g);
				}
				go.transform.parentTransform?.children.Remove(go.transform);
			}
			else if (o is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); }
		}

		/// <summary>Forgets every object and timer, kept ones too: a new run of the game.</summary>
		public static void Reset() {
			foreach (GameObject go in objects.ToArray()) Kill(go);
			invokes.Clear(); coroutines.Clear(); later.Clear(); toAwake.Clear(); destroyQueue.Clear(); Screen.Clear();
			Physics.Clear();
			pendingLevel = null;
			Time.timeScale = 1; Time.fixedDeltaTime = 0.02f;
			Time.time = Time.realtimeSinceStartup = fixedTime = 0;
			UnityEngine.Screen.width = 640; UnityEngine.Screen.height = 480;
			Network.peerType = NetworkPeerType.Disconnected;
			AudioListener.volume = 1;
		}

		internal static float SinceLevelLoad => Time.time - levelStart;

		static IEnumerable<MonoBehaviour> Live() {
			foreach (GameObject go in objects.ToArray())
				if (go.selfActive && !go.destroyed)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour m && m.enabled && m.awoken && !m.destroyed && go.selfActive) yield return m;
		}

		// as in Unity, a component's Start comes before its first Update, LateUpdate, FixedUpdate or OnGUI
		static void Started(MonoBehaviour m) { if (!m.started) { m.started = true; Call(m, "Start", null); } }

		// the scripts live when the pass begins; one switched off during it is skipped
		static void Each(string message) {
			foreach (MonoBehaviour m in Live().ToArray()) {
				Started(m);
				if (m.enabled && !m.destroyed && m.gameObject.selfActive) Call(m, message, null);
			}
		}

		internal static void Step(Coroutine co) {
			if (co.owner.destroyed) { co.done = true; return; }
			if (!co.routine.MoveNext()) { co.done = true; return; }
			co.wakeFrame = frame + 1;
			// Only WaitForSeconds delays a coroutine here; any other yielded value, a nested
			// coroutine or WaitForEndOfFrame included, resumes it on the next frame, whereas Unity
			// waits for a nested coroutine to finish.
			co.wakeTime = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
		}

		/// <summary>Runs one frame of 1/60 s: Start, FixedUpdate and physics, Update, Invoke and coroutines, LateUpdate, animation, OnGUI.</summary>
		public static void Frame() {
			frame++;
			// Real time here moves on by exactly 1/60 s per frame, whereas Unity's
			// realtimeSinceStartup follows the wall clock.
			Time.realtimeSinceStartup += FrameTime;
			float dt = FrameTime * Time.timeScale;
			Time.time += dt;
			Time.deltaTime = dt;
			foreach (MonoBehaviour m in Live()) Started(m);
			fixedTime += dt;
			while (Time.fixedDeltaTime > 0 && fixedTime >= Time.fixedDeltaTime) {
				fixedTime -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Each("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = dt;
			Each("Update");
			foreach (Pending p in invokes.Where(p => p.time <= Time.time).OrderBy(p => p.time).ToArray()) {
				invokes.Remove(p);
				if (!p.owner.destroyed) Call(p.owner, p.method, null);
			}
			foreach (Coroutine co in coroutines.ToArray())
				if (co.owner.destroyed) co.done = true;
				else if (co.owner.gameObject.selfActive && frame >= co.wakeFrame && Time.time >= co.wakeTime) Step(co);
			coroutines.RemoveAll(c => c.done);
			foreach (var l in later.Where(l => l.time <= Time.realtimeSinceStartup).ToArray()) { later.Remove(l); l.act(); }
			Each("LateUpdate");
			foreach (GameObject go in objects.ToArray())
				if (go.selfActive) go.GetComponent<Animation>()?.Advance(dt);
			Screen.Clear();
			GUI.BeginFrame();
			foreach (MonoBehaviour m in Live().OrderBy(m => m.guiDepth).ToArray()) {
				Started(m);
				GUI.depth = 0;
				GUI.BeginScript();
				// OnGUI is called once per frame here, while Unity calls it for each GUI event,
				// layout and repaint among them.
				Call(m, "OnGUI", null);
				m.guiDepth = GUI.depth;
			}
			foreach (Object o in destroyQueue.ToArray()) Kill(o);
			destroyQueue.Clear();
			Array.Clear(MouseDown, 0, 3); Array.Clear(MouseUp, 0, 3);
			KeysDown.Clear(); Axes.Clear(); Typed = "";
			if (pendingLevel != null) { string level = pendingLevel; pendingLevel = null; LoadLevelNow(level); }
		}
	}

	public static class Time {
		public static float time, deltaTime, realtimeSinceStartup;
		public static float timeScale = 1, fixedDeltaTime = 0.02f;
		public static float timeSinceLevelLoad => Engine.SinceLevelLoad;
	}

	public static class Input {
		public static bool GetMouseButtonDown(int b) => Engine.MouseDown[b];
		public static bool GetMouseButton(int b) => Engine.MouseHeld[b];
		public static bool GetMouseButtonUp(int b) => Engine.MouseUp[b];
		public static bool GetKeyDown(string key) => Engine.KeysDown.Contains(key);
		/// <summary>
		/// GetKey reads the same one-frame set as GetKeyDown, so a held key counts only in the
		/// frame the host gave it, unlike Unity, where GetKey stays true while the key is down.
		/// </summary>
		public static bool GetKey(string key) => Engine.KeysDown.Contains(key);
		public static float GetAxis(string axis) => Engine.Axes.TryGetValue(axis, out float v) ? v : 0;
		public static Vector3 mousePosition => Engine.MousePosition;
		public static string inputString => Engine.Typed;
		public static void ResetInputAxes() {
			Array.Clear(Engine.MouseDown, 0, 3); Array.Clear(Engine.MouseUp, 0, 3);
			Engine.Axes.Clear(); Engine.KeysDown.Clear();
		}
	}

	public static class Screen {
		public static int width = 640, height = 480;
		public static bool fullScreen, lockCursor;
		/// <summary>
		/// The new size applies at once here; Unity switches resolution only once the current frame
		/// has finished.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class Application {
		/// <summary>The address of the page that embeds the game, set by the host.</summary>
		public static string srcValue = "";
		static int Index(string level) => Array.IndexOf(Engine.Levels, level);
		public static void LoadLevel(string name) => Engine.LoadLevel(name);
		/// <summary>
		/// Any level the host knows reports itself fully streamed and any other 0; nothing is
		/// downloaded.
		/// </summary>
		public static float GetStreamProgressForLevel(string level) => Index(level) >= 0 ? 1 : 0;
		public static float GetStreamProgressForLevel(int level) => level >= 0 && level < Engine.Levels.Length ? 1 : 0;
		public static bool CanStreamedLevelBeLoaded(string level) => Index(level) >= 0;
		public static bool CanStreamedLevelBeLoaded(int level) => level >= 0 && level < Engine.Levels.Length;
		/// <summary>
		/// Only logs the address; no browser is opened, as Unity would open one.
		/// </summary>
		public static void OpenURL(string url) => Engine.Log("open url: " + url);
	}

	public static class Debug {
		public static void Log(object message) => Engine.Log(message?.ToString() ?? "Null");
		public static void LogError(object message) => Engine.Log("error: " + message);
	}
}
