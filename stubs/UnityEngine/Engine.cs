// Stand-in for the Unity player loop: keeps the objects, calls the script life cycle by name, runs
// coroutines and Invoke, destroys at the end of the frame and loads scenes. Time advances by a fixed
// step per frame, so runs repeat. The host (host/) drives it with Frame() and RunFor().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal class Invocation {
			public string method;
			public float time;
			public float repeat;
		}

		class PendingDestroy {
			public Object target;
			public float time;
		}

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		static readonly List<Action> pendingLoads = new List<Action>();
		static readonly List<Action> pendingMessages = new List<Action>();

		// Seconds of game time per frame.
		public static float FrameStep = 1f / 30f;

		// Every exception the game's code threw inside a life cycle call, coroutine or message.
		public static readonly List<Exception> Errors = new List<Exception>();

		public static event Action<Exception> ErrorRaised;

		internal static void Register(GameObject go) {
			objects.Add(go);
		}

		internal static IEnumerable<GameObject> LiveObjects() {
			return objects.Where(o => !o.isAsset && !o.destroyed).ToArray();
		}

		internal static IEnumerable<Object> FindObjectsOfType(Type type, bool includeInactive) {
			if (typeof(GameObject).IsAssignableFrom(type)) {
				return LiveObjects().Where(g => includeInactive || g.activeInHierarchy).Cast<Object>();
			}
			var list = new List<Object>();
			foreach (var go in LiveObjects()) {
				if (!includeInactive && !go.activeInHierarchy) continue;
				foreach (var c in go.components) {
					if (Object.IsNull(c) || !type.IsInstanceOfType(c)) continue;
					if (!includeInactive && c is Behaviour && !((Behaviour)c).enabled) continue;
					list.Add(c);
				}
			}
			return list;
		}

		internal static IEnumerable<Object> AllObjects(Type type) {
			foreach (var go in objects.ToArray()) {
				if (go.destroyed) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go.components) if (!Object.IsNull(c) && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// --- life cycle ---

		static MethodInfo FindMethod(Type type, string name, int args) {
			string key = type.FullName + "." + name + "/" + args;
			MethodInfo m;
			if (methodCache.TryGetValue(key, out m)) return m;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType) {
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
				if (m != null) break;
			}
			methodCache[key] = m;
			return m;
		}

		// Calls a message such as "Awake" on the object if it declares it; returns whether it did.
		internal static bool CallMessage(object target, string name, object arg = null) {
			var m = FindMethod(target.GetType(), name, 0);
			object[] args = null;
			if (arg != null || m == null) {
				var m1 = FindMethod(target.GetType(), name, 1);
				if (m1 != null && (arg == null || m1.GetParameters()[0].ParameterType.IsInstanceOfType(arg))) {
					m = m1;
					args = new[] { arg };
				}
			}
			if (m == null) return false;
			object result = Call(target, m, args);
			var routine = result as IEnumerator;
			// Any message whose method returns an IEnumerator is started as a coroutine here,
			// including Awake and Update. Unity does not run those two as coroutines.
			if (routine != null && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, routine, name);
			return true;
		}

		internal static object InvokeMethod(object target, string name, object arg) {
			var m = arg == null ? FindMethod(target.GetType(), name, 0) : null;
			if (m != null) return Call(target, m, null);
			m = FindMethod(target.GetType(), name, 1);
			if (m != null) return Call(target, m, new[] { arg });
			Debug.LogError("Method " + name + " not found on " + target);
			return null;
		}

		static object Call(object target, MethodInfo m, object[] args) {
			try {
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e) {
				Report(e.InnerException ?? e);
			}
			return null;
		}

		internal static void Report(Exception e) {
			Errors.Add(e);
			Debug.LogException(e);
			if (ErrorRaised != null) ErrorRaised(e);
		}

		static void Awake(Component c) {
			if (c.awoken) return;
			c.awoken = true;
			var mb = c as MonoBehaviour;
			if (mb != null && !behaviours.Contains(mb)) behaviours.Add(mb);
			if (c is MonoBehaviour) CallMessage(c, "Awake");
		}

		internal static void ComponentAdded(Component c) {
			if (!c.gameObject.activeInHierarchy) return;
			Awake(c);
			var b = c as Behaviour;
			if (b != null && b.enabled && !Object.IsNull(c) && c.gameObject.activeInHierarchy) CallMessage(c, "OnEnable");
		}

		internal static void ActivationChanged(GameObject go, bool active) {
			foreach (var t in Affected(go.transform).ToArray()) {
				foreach (var c in t.gameObject.components.ToArray()) {
					if (Object.IsNull(c)) continue;
					var b = c as Behaviour;
					if (active) {
						if (!t.gameObject.activeInHierarchy) break;
						Awake(c);
						if (b != null && b.enabled && !Object.IsNull(c)) CallMessage(c, "OnEnable");
					}
					else {
						if (b != null && b.enabled && c.awoken) CallMessage(c, "OnDisable");
						var mb = c as MonoBehaviour;
						if (mb != null) StopAll(mb);
					}
				}
			}
		}

		// The objects whose activeInHierarchy follows the given one.
		static IEnumerable<Transform> Affected(Transform t) {
			yield return t;
			foreach (var c in t.children.ToArray()) {
				if (!c.gameObject.activeSelf) continue;
				foreach (var x in Affected(c)) yield return x;
			}
		}

		internal static void EnabledChanged(Behaviour b, bool enabled) {
			if (b.gameObject == null || !b.gameObject.activeInHierarchy) return;
			Awake(b);
			CallMessage(b, enabled ? "OnEnable" : "OnDisable");
		}

		// --- destroy ---

		internal static void ScheduleDestroy(Object obj, float delay) {
			pendingDestroys.Add(new PendingDestroy { target = obj, time = Time.time + delay });
		}

		internal static void DestroyNow(Object obj) {
			if (Object.IsNull(obj)) return;
			var go = obj as GameObject;
			var comp = obj as Component;
			if (comp is Transform) go = comp.gameObject;
			if (go != null) {
				if (go.activeInHierarchy) ActivationChanged(go, false);
				foreach (var t in go.transform.Walk().Reverse().ToArray()) {
					foreach (var c in t.gameObject.components.ToArray()) {
						if (Object.IsNull(c)) continue;
						if (c.awoken && c is MonoBehaviour) CallMessage(c, "OnDestroy");
						c.destroyed = true;
						var mb = c as MonoBehaviour;
						if (mb != null) {
							StopAll(mb);
							behaviours.Remove(mb);
						}
					}
					t.gameObject.destroyed = true;
					objects.Remove(t.gameObject);
				}
				go.transform.DetachFromParent();
				return;
			}
			if (comp != null) {
				var b = comp as Behaviour;
				if (b != null && b.enabled && comp.gameObject.activeInHierarchy && comp.awoken) CallMessage(comp, "OnDisable");
				if (comp.awoken && comp is MonoBehaviour) CallMessage(comp, "OnDestroy");
				comp.destroyed = true;
				comp.gameObject.components.Remove(comp);
				var mb = comp as MonoBehaviour;
				if (mb != null) {
					StopAll(mb);
					behaviours.Remove(mb);
				}
				return;
			}
			obj.destroyed = true;
		}

		// --- coroutines ---

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(owner, routine, methodName);
			owner.coroutines.Add(c);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutine(Coroutine c) {
			c.done = true;
			c.owner.coroutines.Remove(c);
			coroutines.Remove(c);
		}

		static void StopAll(MonoBehaviour mb) {
			foreach (var c in mb.coroutines.ToArray()) StopCoroutine(c);
		}

		static void Step(Coroutine c) {
			if (c.done) return;
			if (Object.IsNull(c.owner) || !c.owner.gameObject.activeInHierarchy) {
				StopCoroutine(c);
				return;
			}
			bool more;
			try {
				more = c.routine.MoveNext();
			}
			catch (Exception e) {
				Report(e);
				more = false;
			}
			if (c.done) return;
			if (!more) {
				StopCoroutine(c);
				return;
			}
			object y = c.routine.Current;
			c.waitingOn = null;
			c.endOfFrame = false;
			c.resumeTime = Time.time;
			// WaitForFixedUpdate gets no case of its own here. Like null or any unknown value, it
			// resumes at the next coroutine pass of the frame loop, not right after the next fixed
			// step as in Unity.
			if (y is WaitForSeconds) c.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is WaitForEndOfFrame) c.endOfFrame = true;
			else if (y is IEnumerator) c.waitingOn = StartCoroutine(c.owner, (IEnumerator)y, null);
			else if (y is Coroutine || y is WWW || y is AsyncOperation || y is CustomYieldInstruction) c.waitingOn = y;
		}

		static bool Ready(Coroutine c) {
			if (c.done || c.endOfFrame) return false;
			var w = c.waitingOn;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
			return Time.time >= c.resumeTime;
		}

		// --- the frame ---

		// A message from outside the player loop (a plug-in's answer), delivered at the start of the next frame.
		internal static void Later(Action message) {
			pendingMessages.Add(message);
		}

		static float fixedTimeLeft;

		public static void Frame() {
			Time.Advance(FrameStep);
			foreach (var m in pendingMessages.ToArray()) {
				pendingMessages.Remove(m);
				try { m(); } catch (Exception e) { Report(e); }
			}
			var list = behaviours.ToArray();
			foreach (var b in list) {
				if (Object.IsNull(b) || b.started || !b.isActiveAndEnabled) continue;
				b.started = true;
				CallMessage(b, "Start");
			}
			// The fixed steps due in this frame's game time: FixedUpdate, then the physics step.
			fixedTimeLeft += Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && fixedTimeLeft >= Time.fixedDeltaTime) {
				fixedTimeLeft -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				foreach (var b in behaviours.ToArray()) {
					if (!Object.IsNull(b) && b.started && b.isActiveAndEnabled) CallMessage(b, "FixedUpdate");
				}
				Time.inFixedStep = false;
				Animator.FixedStepAll(Time.fixedDeltaTime);
				Simulation.Step();
			}
			foreach (var b in list) {
				if (!Object.IsNull(b) && b.started && b.isActiveAndEnabled) CallMessage(b, "Update");
			}
			foreach (var b in list) {
				if (Object.IsNull(b) || b.invocations.Count == 0 || !b.gameObject.activeInHierarchy) continue;
				foreach (var inv in b.invocations.ToArray()) {
					if (inv.time > Time.time || !b.invocations.Contains(inv)) continue;
					if (inv.repeat >= 0f) inv.time += Math.Max(inv.repeat, FrameStep);
					else b.invocations.Remove(inv);
					InvokeMethod(b, inv.method, null);
				}
			}
			foreach (var c in coroutines.ToArray()) {
				if (Ready(c)) Step(c);
			}
			Animator.StepAll(Time.deltaTime);
			foreach (var b in list) {
				if (!Object.IsNull(b) && b.started && b.isActiveAndEnabled) CallMessage(b, "LateUpdate");
			}
			foreach (var c in coroutines.ToArray()) {
				if (!c.endOfFrame) continue;
				c.endOfFrame = false;
				Step(c);
			}
			foreach (var p in pendingDestroys.ToArray()) {
				if (p.time > Time.time) continue;
				pendingDestroys.Remove(p);
				DestroyNow(p.target);
			}
			while (pendingLoads.Count > 0) {
				var load = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				load();
			}
		}

		// The end of a run: every live script hears OnApplicationQuit, as Unity tells it before exiting.
		public static void Quit() {
			foreach (var b in behaviours.ToArray()) {
				if (!Object.IsNull(b)) CallMessage(b, "OnApplicationQuit");
			}
		}

		public static void RunFor(float seconds) {
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameStep));
			for (int i = 0; i < frames; i++) Frame();
		}

		// --- scenes ---

		internal static AsyncOperation QueueLoad(string scene, bool additive) {
			var op = new AsyncOperation();
			pendingLoads.Add(() => {
				LoadSceneNow(scene, additive);
				op.isDone = true;
			});
			return op;
		}

		// Builds a scene: its root object from the class its scene data names, and the scene objects listed there.
		public static void LoadSceneNow(string scene, bool additive) {
			if (!additive) {
				foreach (var go in LiveObjects()) {
					if (go.transform.parent == null && !go.transform.root.gameObject.keepOnLoad) DestroyNow(go);
				}
			}
			Application.loadedLevelName = scene;
			var roots = Prefabs.BuildScene(scene);
			foreach (var go in roots) {
				foreach (var t in go.transform.Walk()) t.gameObject.isAsset = false;
			}
			foreach (var go in roots) {
				if (go.activeSelf) ActivationChanged(go, true);
			}
			foreach (var b in behaviours.ToArray()) {
				if (!Object.IsNull(b) && b.isActiveAndEnabled) CallMessage(b, "OnLevelWasLoaded", Application.loadedLevel);
			}
		}

		internal static void MakeLive(GameObject root) {
			foreach (var t in root.transform.Walk()) t.gameObject.isAsset = false;
			if (root.activeInHierarchy) ActivationChanged(root, true);
		}
	}

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
		/// <summary>
		/// Progress jumps straight from 0 to 1. In Unity it also reports values in between.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		/// <summary>
		/// This flag is stored but never read, so the load still completes at the end of the frame.
		/// In Unity, false holds progress at 0.9 and keeps isDone false until the flag is set back
		/// to true.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
}
