// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the script life cycle, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Component : Object {
		GameObject owner;
		internal bool awoken;

		internal void Attach(GameObject go) {
			owner = go;
		}

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner == null ? null : owner.transform; } }

		public override string name {
			get { return owner == null ? base.name : owner.name; }
			set { if (owner != null) owner.name = value; else base.name = value; }
		}

		public string tag {
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		/// <summary>
		/// Here any string is compared as it is, so a tag that was never defined just gives false.
		/// Unity instead logs an error for an undefined tag.
		/// </summary>
		public bool CompareTag(string tag) { return owner.tag == tag; }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public Component GetComponent(string type) { return owner.GetComponent(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return owner.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return owner.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type type) { return owner.GetComponentInParent(type); }
		public T[] GetComponentsInParent<T>() { return owner.GetComponentsInParent<T>(); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { owner.BroadcastMessage(methodName, parameter, options); }

		public Renderer renderer { get { return owner.renderer; } }
		public Collider collider { get { return owner.collider; } }
		public Camera camera { get { return owner.camera; } }
		public AudioSource audio { get { return owner.audio; } }
		public Light light { get { return owner.light; } }
		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Animation animation { get { return owner.animation; } }
		public ParticleSystem particleSystem { get { return owner.particleSystem; } }
	}

	public class Behaviour : Component {
		bool enabledValue = true;

		public bool enabled {
			get { return enabledValue; }
			set {
				if (enabledValue == value) return;
				enabledValue = value;
				Engine.EnabledChanged(this, value);
			}
		}

		public bool isActiveAndEnabled { get { return enabledValue && gameObject != null && gameObject.activeInHierarchy; } }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal bool done;
		internal object waitingOn;
		internal float resumeTime;
		internal bool endOfFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<Engine.Invocation> invocations = new List<Engine.Invocation>();

		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine) {
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) {
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value) {
			var routine = Engine.InvokeMethod(this, methodName, value) as IEnumerator;
			if (routine == null) return null;
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine) {
			return StartCoroutine(routine);
		}

		public void StopCoroutine(string methodName) {
			foreach (var c in coroutines.ToArray()) if (c.methodName == methodName) Engine.StopCoroutine(c);
		}

		public void StopCoroutine(IEnumerator routine) {
			foreach (var c in coroutines.ToArray()) if (c.routine == routine) Engine.StopCoroutine(c);
		}

		public void StopCoroutine(Coroutine routine) {
			if (routine != null) Engine.StopCoroutine(routine);
		}

		public void StopAllCoroutines() {
			foreach (var c in coroutines.ToArray()) Engine.StopCoroutine(c);
		}

		public void Invoke(string methodName, float time) {
			invocations.Add(new Engine.Invocation { method = methodName, time = Time.time + time, repeat = -1 });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			invocations.Add(new Engine.Invocation { method = methodName, time = Time.time + time, repeat = repeatRate });
		}

		public void CancelInvoke() {
			invocations.Clear();
		}

		public void CancelInvoke(string methodName) {
			invocations.RemoveAll(i => i.method == methodName);
		}

		public bool IsInvoking() {
			return invocations.Count > 0;
		}

		public bool IsInvoking(string methodName) {
			return invocations.Exists(i => i.method == methodName);
		}

		public static void print(object message) {
			Debug.Log(message);
		}
	}
}
