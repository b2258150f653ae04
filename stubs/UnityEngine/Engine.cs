// Stand-in for the Unity player loop (Unity can't be had here; Unity has no such class): frame loop, lifecycle, coroutines, Invoke, Destroy, scenes, prefabs.
//
// Host-facing API: FixedStep, Reset, RegisterScene, RegisterPrefab, BuildAsset, LoadScene, ActiveScene, SceneLoading,
// SetExecutionOrder, Step, Run, Frame, PreUpdate, QuitRequested, Quit, Errors (script exceptions and Debug.LogError messages).
// For other stand-in writers (internal):
//   Engine.LiveObjects                 - snapshot list of GameObjects alive, not assets, activeInHierarchy (creation order)
//   Engine.LiveComponents<T>()         - components of type T on those objects (enabled or not), creation order
//   GameObject.SendMessageInternal(string methodName, object arg, bool requireReceiver) - Unity's SendMessage dispatch
//   GameObject.Live                    - alive && !asset && activeInHierarchy
//   Engine.ReportException(Exception e, string where) - log like Unity's console and record in Errors
//   Instantiate copies every instance field declared by a stand-in component (this assembly) unless [NonSerialized] or a
//   delegate; scripts' fields only when public or [SerializeField]. Object refs remapped, arrays/List<> copied, plain classes deep-copied.
// Frame (Step): time advance, PreUpdate, Start, fixed steps (FixedUpdate, Physics2D.Simulate),
// Start, Update, coroutines (yield null / WaitForSeconds / async), Invoke, LateUpdate, WaitForEndOfFrame,
// Destroy()s due, queued scene load, keyboard previous := current. Lifecycle messages are found by name (any access, most derived).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public const float FixedStep = 1f / 60f;
		public static readonly List<string> Errors = new List<string>();
		public static event Action<string> SceneLoading;
		public static event Action PreUpdate;
		public static event Action Quit;
		public static bool QuitRequested { get; private set; }
		public static string ActiveScene { get; private set; }
		public static int Frame { get; private set; }

		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		private static readonly Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();
		private static readonly List<GameObject> objects = new List<GameObject>();
		private static List<Component> components = new List<Component>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Invocation> invokes = new List<Invocation>();
		private static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		private static readonly List<AsyncOperation> loadOperations = new List<AsyncOperation>();
		private static string pendingScene;
		private static bool loading;
		private static int assetDepth;
		internal static int deferDepth;
		private static long serial;
		internal static double time, unscaledTime, fixedTime;
		internal static float deltaTime;
		internal static bool inFixedStep;

		// Loading mode or inside Instantiate: Awake/OnEnable wait until the scene or copy is complete.
		internal static bool Deferred => loading || deferDepth > 0;

		public static void RegisterScene(string name, Action build) => scenes[name] = build;
		public static void RegisterPrefab(string path, Func<GameObject> build) => prefabs[path] = build;
		// Other assets Resources.Load hands out (an AudioMixer, say), made once per run.
		internal static readonly Dictionary<string, Func<Object>> assets = new Dictionary<string, Func<Object>>();
		public static void RegisterAsset(string path, Func<Object> load) => assets[path] = load;
		public static void SetExecutionOrder(Type type, int order) {
			executionOrder[type] = order;
			components = components.OrderBy(c => OrderOf(c)).ThenBy(c => c.serial).ToList();
		}

		public static GameObject BuildAsset(Func<GameObject> build) {
			assetDepth++;
			try { return build(); } finally { assetDepth--; }
		}

		public static void Reset() {
			// OnDisable/OnDestroy may create objects (lazy singletons): destroy until none are left.
			for (int pass = 0; pass < 5 && objects.Any(go => !go.destroyed); pass++) {
				foreach (GameObject go in objects.ToArray()) if (!go.destroyed && go.transform.parent is null) DestroyNow(go);
			}
			foreach (GameObject go in objects) {
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			components.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroys.Clear();
			loadOperations.Clear();
			Resources.ClearCache();
			pendingScene = null;
			ActiveScene = null;
			loading = false;
			assetDepth = deferDepth = 0;
			Frame = 0;
			time = unscaledTime = fixedTime = 0;
			deltaTime = 0f;
			Time.timeScale = 1f;
			Input.Reset();
			InControl.InputManager.Reset();
			QuitRequested = false;
			Errors.Clear();
		}

		public static void LoadScene(string name) {
			if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("No scene registered as '" + name + "'");
			pendingScene = null;
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent is null && !go.dontDestroy) DestroyNow(go);
			Compact();
			ActiveScene = name;
			SceneLoading?.Invoke(name);
			loading = true;
			try { build(); } catch (Exception e) { ReportException(e, "building scene " + name); } finally { loading = false; }
			foreach (Component c in components.ToArray()) AwakeAndEnable(c);
			foreach (AsyncOperation op in loadOperations) op.isDone = true;
			loadOperations.Clear();
		}

		internal static void QueueLoad(string name, AsyncOperation op) {
			if (!scenes.ContainsKey(name)) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered");
				return;
			}
			pendingScene = name;
			if (op != null) loadOperations.Add(op);
		}

		internal static void RequestQuit() {
			QuitRequested = true;
			Quit?.Invoke();
		}

		public static void Run(float seconds) {
			int frames = (int)Math.Ceiling(seconds / FixedStep - 1e-4);
			for (int i = 0; i < frames && !QuitRequested; i++) Step();
		}

		public static void Step() {
			Frame++;
			// Each Step is exactly one FixedStep (1/60 s) of unscaled time, so deltaTime is always
			// FixedStep × timeScale. At timeScale 1 that gives one FixedUpdate per frame, and at
			// 0.5 one every other frame. Unity instead measures real elapsed time for each frame.
			deltaTime = FixedStep * Time.timeScale;
			time += deltaTime;
			unscaledTime += FixedStep;
			try { PreUpdate?.Invoke(); } catch (Exception e) { ReportException(e, "PreUpdate"); }
			StartPass();
			while (fixedTime + FixedStep <= time + 1e-7) {
				fixedTime += FixedStep;
				inFixedStep = true;
				CallAll(Msg.FixedUpdate);
				try { Physics2D.Simulate(FixedStep); } catch (Exception e) { ReportException(e, "Physics2D"); }
				inFixedStep = false;
			}
			StartPass();
			CallAll(Msg.Update);
			ResumeCoroutines(ReadyAfterUpdate);
			RunInvokes();
			CallAll(Msg.LateUpdate);
			ResumeCoroutines(co => co.waitingFor is WaitForEndOfFrame);
			RunDestroys();
			if (pendingScene != null) LoadScene(pendingScene);
			Input.EndFrame();
			coroutines.RemoveAll(co => co.done);
			Compact();
		}

		// --- objects and lifecycle ---

		internal static void Register(GameObject go) {
			if (assetDepth > 0) go.isAsset = true;
			else objects.Add(go);
		}

		internal static void Register(Component c) {
			c.serial = ++serial;
			c.info = TypeInfo.Of(c.GetType());
			if (c.gameObject.isAsset) return;
			int order = OrderOf(c), i = components.Count;
			while (i > 0 && OrderOf(components[i - 1]) > order) i--;
			components.Insert(i, c);
		}

		private static int OrderOf(Component c) => executionOrder.TryGetValue(c.GetType(), out int o) ? o : 0;

		internal static List<GameObject> LiveObjects {
			get {
				var list = new List<GameObject>();
				foreach (GameObject go in objects) if (go.Live) list.Add(go);
				return list;
			}
		}

		internal static List<T> LiveComponents<T>() {
			var list = new List<T>();
			foreach (GameObject go in objects) {
				if (!go.Live) continue;
				if (go is T g) list.Add(g);
				foreach (Component c in go.components) if (c is T t) list.Add(t);
			}
			return list;
		}

		internal static void CollectTree(GameObject go, List<GameObject> list) {
			list.Add(go);
			foreach (Transform child in go.transform.children) CollectTree(child.gameObject, list);
		}

		private static bool Enabled(Component c) => !(c is Behaviour b) || b.enabledField;

		internal static void AwakeAndEnable(Component c) {
			if (c.destroyed || !c.gameObject.Live) return;
			if (!c.awoken) {
				c.awoken = true;
				Call(c, Msg.Awake);
			}
			if (!c.destroyed && !c.enableCalled && Enabled(c) && c.gameObject.Live) {
				c.enableCalled = true;
				Call(c, Msg.OnEnable);
			}
		}

		private static void Disable(Component c) {
			if (!c.enableCalled) return;
			c.enableCalled = false;
			Call(c, Msg.OnDisable);
		}

		// After a GameObject's activeInHierarchy may have changed: Awake/OnEnable or OnDisable (and stop coroutines) in its subtree.
		// Components waking go in execution order across the subtree, as Unity's Script Execution Order setting has them.
		internal static void Refresh(GameObject root) {
			var tree = new List<GameObject>();
			CollectTree(root, tree);
			foreach (Component c in tree.SelectMany(go => go.components.ToArray()).OrderBy(OrderOf).ToList()) {
				if (c.gameObject.Live) {
					if (!Deferred || c.awoken) AwakeAndEnable(c);
				} else {
					Disable(c);
					if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b) {
			if (b.destroyed || !b.gameObject.Live || !b.awoken) return;
			if (b.enabledField) AwakeAndEnable(b);
			else Disable(b);
		}

		private static void StartPass() {
			foreach (Component c in components.ToArray()) {
				if (c.started || !c.awoken || c.destroyed || !Enabled(c) || !c.gameObject.Live) continue;
				c.started = true;
				if (Call(c, Msg.Start) is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine, "Start");
			}
		}

		// Like Unity's behaviour lists, a pass calls the components that were due when it began: one enabled during the
		// pass waits for the next one; one disabled or destroyed during it is skipped.
		private static void CallAll(Msg msg) {
			Component[] due = components.Where(c => c.info.methods[(int)msg] != null && Due(c)).ToArray();
			foreach (Component c in due) {
				if (Due(c)) Call(c, msg);
			}
		}

		private static bool Due(Component c) => c.started && !c.destroyed && Enabled(c) && c.gameObject.Live;

		internal static void QueueDestroy(Object obj, float delay) {
			if (!(obj is null)) destroys.Add(new KeyValuePair<Object, double>(obj, time + delay));
		}

		private static void RunDestroys() {
			for (int i = 0; i < destroys.Count;) {
				if (destroys[i].Value <= time + 1e-6) {
					Object obj = destroys[i].Key;
					destroys.RemoveAt(i);
					DestroyNow(obj);
				} else {
					i++;
				}
			}
		}

		internal static void DestroyNow(Object obj) {
			if (obj is null || obj.destroyed) return;
			if (obj is Transform t) {
				Debug.LogError("Can't destroy Transform component of '" + t.name + "'. Destroy the GameObject instead.");
				return;
			}
			if (obj is Component c) {
				Disable(c);
				if (c.awoken) Call(c, Msg.OnDestroy);
				Kill(c);
				c.gameObject.components.Remove(c);
				return;
			}
			if (!(obj is GameObject root)) {
				obj.destroyed = true;
				return;
			}
			var tree = new List<GameObject>();
			CollectTree(root, tree);
			foreach (GameObject go in tree) foreach (Component comp in go.components.ToArray()) Disable(comp);
			foreach (GameObject go in tree) foreach (Component comp in go.components.ToArray()) if (comp.awoken && !comp.destroyed) Call(comp, Msg.OnDestroy);
			foreach (GameObject go in tree) {
				go.destroyed = true;
				foreach (Component comp in go.components) Kill(comp);
			}
			root.transform.AttachRaw(null);
		}

		private static void Kill(Component c) {
			c.destroyed = true;
			if (c is MonoBehaviour mb) {
				StopCoroutines(mb, co => true);
				CancelInvokes(mb, null);
			}
		}

		private static void Compact() {
			objects.RemoveAll(go => go.destroyed);
			components.RemoveAll(c => c.destroyed);
		}

		// --- coroutines ---

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			if (routine == null) return null;
			if (!owner.gameObject.Live) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(owner, routine, methodName);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		private static void Advance(Coroutine co) {
			co.waitingFor = null;
			while (!co.done) {
				IEnumerator top = co.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					ReportException(e, co.owner.GetType().Name + " coroutine " + (co.methodName ?? co.routine.GetType().Name));
					Finish(co);
					return;
				}
				if (co.done) return;
				if (!more) {
					co.stack.Pop();
					if (co.stack.Count == 0) Finish(co);
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) {
					co.stack.Push(nested);
					continue;
				}
				if (y is Coroutine child && !ReferenceEquals(child, co)) {
					if (child.done) continue;
					(child.waiters ?? (child.waiters = new List<Coroutine>())).Add(co);
				} else if (y is AsyncOperation op && op.isDone) {
					continue;
				}
				co.waitingFor = y;
				co.waitFrame = Frame;
				if (y is WaitForSeconds w) co.waitUntil = time + w.seconds;
				return;
			}
		}

		private static void Finish(Coroutine co) {
			co.done = true;
			List<Coroutine> waiters = co.waiters;
			co.waiters = null;
			if (waiters != null) foreach (Coroutine w in waiters) if (!w.done) Advance(w);
		}

		private static bool ReadyAfterUpdate(Coroutine co) {
			if (co.waitFrame >= Frame) return false;
			switch (co.waitingFor) {
				case WaitForSeconds _: return time + 1e-5 >= co.waitUntil;
				case AsyncOperation op: return op.isDone;
				case Coroutine _: case WaitForEndOfFrame _: return false;
				default: return true;
			}
		}

		private static void ResumeCoroutines(Func<Coroutine, bool> ready) {
			foreach (Coroutine co in coroutines.Where(co => !co.done && ready(co)).ToList()) if (!co.done) Advance(co);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match) {
			foreach (Coroutine co in coroutines) if (ReferenceEquals(co.owner, owner) && !co.done && match(co)) co.done = true;
		}

		// --- Invoke ---

		private sealed class Invocation {
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float rate;
			public bool done;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate) =>
			invokes.Add(new Invocation { owner = owner, method = method, due = time + delay, rate = rate });

		internal static void CancelInvokes(MonoBehaviour owner, string method) {
			foreach (Invocation i in invokes) if (ReferenceEquals(i.owner, owner) && (method == null || i.method == method)) i.done = true;
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method) =>
			invokes.Any(i => !i.done && ReferenceEquals(i.owner, owner) && (method == null || i.method == method));

		private static void RunInvokes() {
			foreach (Invocation i in invokes.ToArray()) {
				if (i.done || i.due > time + 1e-5) continue;
				if (i.rate > 0f) i.due += i.rate;
				else i.done = true;
				MethodInfo m = FindMessage(i.owner.GetType(), i.method, null);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else CallMessage(i.owner, m, null);
			}
			invokes.RemoveAll(i => i.done);
		}

		// --- reflection: lifecycle and messages by name ---

		internal enum Msg { Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy }

		internal sealed class TypeInfo {
			private static readonly Dictionary<Type, TypeInfo> cache = new Dictionary<Type, TypeInfo>();
			internal readonly MethodInfo[] methods;

			private TypeInfo(Type type) {
				string[] names = Enum.GetNames(typeof(Msg));
				methods = new MethodInfo[names.Length];
				for (int i = 0; i < names.Length; i++) methods[i] = Candidates(type, names[i]).FirstOrDefault(m => m.GetParameters().Length == 0);
			}

			internal static TypeInfo Of(Type type) {
				if (!cache.TryGetValue(type, out TypeInfo info)) cache[type] = info = new TypeInfo(type);
				return info;
			}
		}

		private static readonly Dictionary<(Type, string), MethodInfo[]> messageCache = new Dictionary<(Type, string), MethodInfo[]>();

		// Methods of that name with 0 or 1 parameter, any access, most derived declaration first.
		private static MethodInfo[] Candidates(Type type, string name) {
			if (messageCache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
				}
			}
			return messageCache[(type, name)] = list.ToArray();
		}

		internal static MethodInfo FindMessage(Type type, string name, object arg) {
			MethodInfo[] candidates = Candidates(type, name);
			if (arg != null) {
				foreach (MethodInfo m in candidates) {
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 1 && p[0].ParameterType.IsInstanceOfType(arg)) return m;
				}
			}
			return candidates.FirstOrDefault(m => m.GetParameters().Length == 0) ?? candidates.FirstOrDefault();
		}

		internal static object CallMessage(Component c, MethodInfo m, object arg) {
			ParameterInfo[] p = m.GetParameters();
			object[] args = null;
			if (p.Length == 1) {
				Type type = p[0].ParameterType;
				if (arg == null) arg = type.IsValueType ? Activator.CreateInstance(type) : null;
				else if (!type.IsInstanceOfType(arg)) {
					try { arg = Convert.ChangeType(arg, type); } catch (Exception) {
						Debug.LogError("Failed to call function " + m.Name + " of class " + c.GetType().Name + ": argument of type " + arg.GetType().Name + " doesn't fit " + type.Name);
						return null;
					}
				}
				args = new[] { arg };
			}
			return Invoke(c, m, args);
		}

		private static object Call(Component c, Msg msg) {
			MethodInfo m = c.info.methods[(int)msg];
			return m == null ? null : Invoke(c, m, null);
		}

		private static object Invoke(Component c, MethodInfo m, object[] args) {
			try {
				return m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
			} catch (Exception e) {
				ReportException(e, c.GetType().Name + "." + m.Name);
				return null;
			}
		}

		internal static void ReportException(Exception e, string where) {
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			string text = e.GetType().Name + ": " + e.Message + " (in " + where + ")\n" + e.StackTrace;
			Errors.Add(text);
			Console.WriteLine(text);
		}
	}
}
