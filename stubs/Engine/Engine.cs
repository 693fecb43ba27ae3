// Stand-in for the Unity engine: the driver the host and tests use, the frame loop, scenes and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine {
	/// <summary>Runs the scripts as the engine would, on simulated time stepped by the host or a test (60 frames a second).</summary>
	public static class Engine {
		enum Phase { Frame, Fixed, End }

		const float FixedStep = 0.02f;

		internal static readonly List<GameObject> objects = new List<GameObject>(), assets = new List<GameObject>();
		internal static readonly List<Component> colliders = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour owner, string name, double at)> invokes = new List<(MonoBehaviour, string, double)>();
		/// <summary>Each held key with the first frame that sees it down.</summary>
		internal static readonly Dictionary<KeyCode, int> keys = new Dictionary<KeyCode, int>();
		static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>(), startQueue = new List<MonoBehaviour>(), pendingAwake = new List<MonoBehaviour>();
		static readonly List<(int frame, Action action)> later = new List<(int, Action)>();
		static readonly List<Func<bool>> ticks = new List<Func<bool>>();
		static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
		static readonly List<(string name, bool additive)> loads = new List<(string, bool)>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static double time, sinceLoad;
		static double fixedAccumulator;
		internal static int assetDepth;
		static int building, stamp;
		static bool inFrame;
		internal static string levelName = "";

		public static int FrameCount { get; private set; }
		/// <summary>Where Resources.Load reads data files (src/Resources is copied there).</summary>
		public static string DataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>What Application.persistentDataPath returns.</summary>
		public static string PersistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "save");
		/// <summary>Set once Application.Quit has been called.</summary>
		public static bool QuitCalled { get; private set; }
		/// <summary>Raised by Reset, so that stand-ins clear their static state.</summary>
		public static event Action Resetting;

		public static void RegisterScene(string name, Action build) {
			scenes[name] = build;
		}

		/// <summary>Whatever build creates is an asset (a prefab): not in the world, gets no messages.</summary>
		public static T Asset<T>(Func<T> build) where T : Object {
			assetDepth++;
			try {
				return build();
			} finally {
				assetDepth--;
			}
		}

		public static void RegisterResource(string path, Object asset) {
			resources[path] = asset;
		}

		public static void PressKey(KeyCode key) {
			keys.TryAdd(key, FrameCount + 1);
		}

		public static void ReleaseKey(KeyCode key) {
			keys.Remove(key);
		}

		/// <summary>Runs the action on the next frame.</summary>
		public static void Later(Action action) {
			later.Add((FrameCount, action));
		}

		/// <summary>Calls tick once a frame, after Update, until it returns false.</summary>
		public static void EveryFrame(Func<bool> tick) {
			ticks.Add(tick);
		}

		/// <summary>Sends OnApplicationPause to every script, as the device does.</summary>
		public static void Pause(bool paused) {
			Broadcast("OnApplicationPause", paused);
		}

		public static void Run(float seconds) {
			for (int n = (int)Math.Round(seconds * 60); n > 0; n--) Step();
		}

		/// <summary>One frame of 1/60 s.</summary>
		public static void Step() {
			inFrame = true;
			try {
				FrameCount++;
				// Every frame lasts exactly 1/60 s scaled by timeScale, where the engine measures
				// each frame's real length, so the same sequence of steps always gives the same
				// timings here.
				double delta = 1.0 / 60 * Time.timeScale;
				time += delta;
				sinceLoad += delta;
				fixedAccumulator += delta;
				RunStarts();
				while (fixedAccumulator >= FixedStep - 1e-7) {
					fixedAccumulator -= FixedStep;
					Time.deltaTime = FixedStep;
					Pass("FixedUpdate");
					Triggers.Step();
					Resume(Phase.Fixed);
					RunStarts();
				}
				Time.deltaTime = (float)delta;
				Pass("Update");
				Resume(Phase.Frame);
				foreach (var inv in Take(invokes, i => Due(i.at)))
					if (!inv.owner.destroyed) Send(inv.owner, inv.name);
				foreach (var l in Take(later, l => l.frame < FrameCount)) Guard(l.action);
				foreach (var tick in ticks.ToArray()) {
					bool more = false;
					Guard(() => more = tick());
					if (!more) ticks.Remove(tick);
				}
				Pass("LateUpdate");
				Resume(Phase.End);
				while (loads.Count > 0) {
					var load = loads[0];
					loads.RemoveAt(0);
					DoLoad(load.name, load.additive);
				}
				foreach (var d in Take(destroys, d => Due(d.at))) DestroyNow(d.obj);
				Prune();
			} finally {
				inFrame = false;
			}
		}

		/// <summary>Removes and returns the items that are due.</summary>
		static List<T> Take<T>(List<T> list, Predicate<T> due) {
			var taken = list.FindAll(due);
			list.RemoveAll(due);
			return taken;
		}

		/// <summary>Destroys every world object, clears what is pending and sets time back to 0.</summary>
		public static void Reset() {
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.transform.parentT == null) DestroyNow(go);
			Prune();
			foreach (var list in new IList[] { startQueue, pendingAwake, coroutines, invokes, later, ticks, destroys, loads }) list.Clear();
			keys.Clear();
			Triggers.Clear();
			time = sinceLoad = fixedAccumulator = 0;
			Time.timeScale = 1;
			levelName = "";
			QuitCalled = false;
			Social.Clear();
			Resetting?.Invoke();
		}

		internal static void Load(string name, bool additive) {
			if (!scenes.ContainsKey(name)) {
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (inFrame) loads.Add((name, additive));
			else DoLoad(name, additive);
		}

		static void DoLoad(string name, bool additive) {
			if (!additive) {
				foreach (var go in objects.ToArray())
					if (!go.destroyed && !go.keep && go.transform.parentT == null) DestroyNow(go);
				Prune();
				levelName = name;
				sinceLoad = 0;
			}
			building++;
			try {
				scenes[name]();
			} finally {
				building--;
			}
			var list = pendingAwake.ToArray();
			pendingAwake.Clear();
			foreach (var mb in list)
				if (!mb.destroyed && !mb.awoken) Activate(mb);
		}

		internal static void Quit() {
			Broadcast("OnApplicationQuit", null);
			QuitCalled = true;
		}

		static void Broadcast(string message, object arg) {
			foreach (var mb in scripts.ToArray())
				if (!mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, message, arg);
		}

		internal static void ActiveChanged(GameObject go, bool was) {
			bool now = go.activeInHierarchy;
			if (was == now || go.asset) return;
			if (now) {
				Enable(go);
				return;
			}
			Disable(go);
			foreach (var co in coroutines)
				if (!co.owner.gameObject.activeInHierarchy) co.done = true;
		}

		internal static void Enable(GameObject go) {
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) Activate(mb);
			foreach (var t in go.transform.children.ToArray())
				if (t.gameObject.activeSelf) Enable(t.gameObject);
		}

		static void Disable(GameObject go) {
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken && mb.enabled) Send(mb, "OnDisable");
			foreach (var t in go.transform.children.ToArray())
				if (t.gameObject.activeSelf) Disable(t.gameObject);
		}

		/// <summary>Awake (once; deferred while a scene builder runs) then OnEnable.</summary>
		internal static void Activate(MonoBehaviour mb) {
			if (mb.gameObject.asset || !mb.gameObject.activeInHierarchy) return;
			if (!mb.awoken) {
				if (building > 0) {
					pendingAwake.Add(mb);
					return;
				}
				mb.awoken = true;
				scripts.Add(mb);
				startQueue.Add(mb);
				Send(mb, "Awake");
			}
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
		}

		static void RunStarts() {
			for (bool more = true; more;) {
				more = false;
				foreach (var mb in startQueue.ToArray())
					if (!mb.started && !mb.destroyed && mb.isActiveAndEnabled) {
						mb.started = more = true;
						Send(mb, "Start");
					}
				startQueue.RemoveAll(mb => mb.started || mb.destroyed);
			}
		}

		static void Pass(string message) {
			foreach (var mb in scripts.ToArray())
				if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Send(mb, message);
		}

		/// <summary>The message method of that name on the class or its bases, private ones included, most derived first.</summary>
		static MethodInfo Method(Type type, string name) {
			if (methods.TryGetValue((type, name), out var found)) return found;
			for (var t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			return methods[(type, name)] = found;
		}

		internal static void Send(MonoBehaviour mb, string name, object arg = null) {
			var m = Method(mb.GetType(), name);
			if (m == null) return;
			Guard(() => {
				if (m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }) is IEnumerator routine) mb.StartCoroutine(routine);
			});
		}

		/// <summary>An exception in a script is printed and play goes on, as in the engine.</summary>
		static void Guard(Action action) {
			try {
				action();
			} catch (Exception e) {
				Console.WriteLine("Exception: " + (e is TargetInvocationException t ? t.InnerException : e));
			}
		}

		internal static void Advance(Coroutine co) {
			while (!co.done) {
				var top = co.stack.Peek();
				bool more = false;
				Guard(() => more = top.MoveNext());
				if (!more) {
					co.stack.Pop();
					co.done = co.stack.Count == 0;
					continue;
				}
				if (top.Current is IEnumerator nested) {
					co.stack.Push(nested);
					continue;
				}
				co.wait = top.Current;
				co.frame = FrameCount;
				co.stamp = stamp;
				if (co.wait is WaitForSeconds w) co.until = time + w.seconds;
				return;
			}
		}

		static void Resume(Phase phase) {
			stamp++;
			foreach (var co in coroutines.ToArray()) {
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
				else if (Ready(co, phase)) Advance(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		static bool Ready(Coroutine co, Phase phase) {
			switch (co.wait) {
				case WaitForEndOfFrame _:
					return phase == Phase.End && co.stamp < stamp;
				case WaitForFixedUpdate _:
					return phase == Phase.Fixed && co.stamp < stamp;
				case WaitForSeconds _:
					return phase == Phase.Frame && co.frame < FrameCount && Due(co.until);
				case Coroutine inner:
					return phase == Phase.Frame && inner.done;
				default:
					return phase == Phase.Frame && co.frame < FrameCount;
			}
		}

		/// <summary>Scaled time has reached the moment (allowing for rounding in the sums of frame times).</summary>
		static bool Due(double at) {
			return at <= time + 1e-6;
		}

		internal static void Destroy(Object obj, float t) {
			destroys.Add((obj, time + t));
		}

		static void DestroyNow(Object obj) {
			if (obj == null) return;
			if (obj is GameObject go) {
				Kill(go);
				go.transform.parentT?.children.Remove(go.transform);
			} else if (obj is Component c) {
				Kill(c);
				c.gameObject.components.Remove(c);
			} else obj.destroyed = true;
		}

		static void Kill(GameObject go) {
			foreach (var c in go.components.ToArray()) Kill(c);
			foreach (var t in go.transform.children.ToArray()) Kill(t.gameObject);
			go.destroyed = true;
		}

		/// <summary>OnDisable and OnDestroy go to scripts that had their Awake.</summary>
		static void Kill(Component c) {
			if (c is MonoBehaviour mb && mb.awoken) {
				if (mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnDisable");
				Send(mb, "OnDestroy");
			}
			c.destroyed = true;
		}

		static void Prune() {
			objects.RemoveAll(go => go.destroyed);
			scripts.RemoveAll(mb => mb.destroyed);
			colliders.RemoveAll(c => c.destroyed);
		}

		internal static Object[] Find(Type type, bool all) {
			var found = new List<Object>();
			foreach (var go in all ? objects.Concat(assets) : objects)
				if (!go.destroyed && (all || go.activeInHierarchy)) {
					if (type.IsInstanceOfType(go)) found.Add(go);
					found.AddRange(go.GetComponents(type));
				}
			return found.ToArray();
		}

		/// <summary>A registered asset, else a ScriptableObject filled from DataPath/path.json.</summary>
		internal static Object LoadResource(string path, Type type) {
			if (resources.TryGetValue(path, out var asset)) return asset;
			var file = Path.Combine(DataPath, path + ".json");
			if (!File.Exists(file)) return null;
			// The engine loads the project's imported assets, whereas here a new instance of the
			// requested type is created and its fields are filled from the JSON text with
			// Json.NET.
			var so = (Object)Activator.CreateInstance(type, true);
			so.name = Path.GetFileName(path);
			JsonConvert.PopulateObject(File.ReadAllText(file), so);
			return resources[path] = so;
		}
	}

	public static class Time {
		/// <summary>
		/// Inside FixedUpdate this still gives the frame's time, which is already advanced before
		/// the fixed steps run, whereas the engine returns its fixed-step time there.
		/// </summary>
		public static float time { get { return (float)Engine.time; } }
		public static float deltaTime { get; internal set; }
		/// <summary>0 stops scaled time and whatever waits on it.</summary>
		public static float timeScale { get; set; } = 1;
		public static float timeSinceLevelLoad { get { return (float)Engine.sinceLoad; } }
		/// <summary>
		/// Always 1/60, even while timeScale is 0, unlike the engine, which reports the measured
		/// real length of the frame.
		/// </summary>
		public static float unscaledDeltaTime { get { return 1f / 60; } }
	}
}
