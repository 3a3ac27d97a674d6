// Stand-in for Unity's UnityEngine.GameObject: active state, layer, tag, components, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		bool activeSelfValue = true;
		internal bool isAsset;      // a prefab or other asset: not in the scene, gets no life cycle calls
		internal bool standIn;      // made in place of an editor-made prefab: carries what the game asks for
		internal bool keepOnLoad;
		internal string sceneName;
		internal HashSet<Type> lacks;  // what the editor-made prefab does not carry: never supplied
		Transform transformValue;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		public GameObject(string name, params Type[] components) : this(name, false) {
			foreach (var t in components) AddComponent(t);
		}

		internal GameObject(string name, bool asset) {
			this.name = name;
			isAsset = asset;
			transformValue = new Transform();
			transformValue.Attach(this);
			components.Add(transformValue);
			Engine.Register(this);
		}

		public Transform transform { get { return transformValue; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is accepted here. Unity only allows layers 0 to 31 and reports an error for
		/// anything else.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here. Unity throws when the tag is not one defined in the
		/// project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool isStatic { get; set; }
		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy {
			get {
				if (isAsset || destroyed || !activeSelfValue) return false;
				var p = transformValue.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public bool active {
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value) {
			if (activeSelfValue == value) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			bool now = activeInHierarchy;
			if (was != now) Engine.ActivationChanged(this, now);
		}

		public void SetActiveRecursively(bool state) {
			foreach (var t in transformValue.Walk()) t.gameObject.SetActive(state);
		}

		public bool CompareTag(string tag) {
			return this.tag == tag;
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			if (type == typeof(Transform)) return transformValue;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (req.m_Type0 != null && FindOwn(req.m_Type0) == null && !req.m_Type0.IsAbstract) AddComponent(req.m_Type0);
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			components.Add(c);
			Serialization.InitFields(c);
			if (standIn) Prefabs.Wire(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public Component AddComponent(string className) {
			return AddComponent(Prefabs.FindClass(className));
		}

		internal Component FindOwn(Type type) {
			foreach (var c in components) {
				if (!IsNull(c) && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		// A stand-in for an editor-made prefab carries every component the game asks it for (its collider a box).
		internal Component FindOrSupply(Type type) {
			var c = FindOwn(type);
			if (c == null && Supplies(type)) c = AddComponent(type == typeof(Collider) ? typeof(BoxCollider) : type);
			return c;
		}

		internal bool Supplies(Type type) {
			return standIn && Prefabs.CanSupply(type) && (lacks == null || !lacks.Any(t => t.IsAssignableFrom(type)));
		}

		public T GetComponent<T>() {
			return (T)(object)FindOrSupply(typeof(T));
		}

		public Component GetComponent(Type type) {
			return FindOrSupply(type);
		}

		public Component GetComponent(string type) {
			var t = Prefabs.FindClass(type);
			return t == null ? null : FindOrSupply(t);
		}

		public T[] GetComponents<T>() {
			return components.Where(c => !IsNull(c) && c is T).Cast<T>().ToArray();
		}

		public Component[] GetComponents(Type type) {
			return components.Where(c => !IsNull(c) && type.IsInstanceOfType(c)).ToArray();
		}

		internal IEnumerable<Component> InChildren(Type type, bool includeInactive) {
			foreach (var t in transformValue.Walk()) {
				if (!includeInactive && !t.gameObject.activeInHierarchy && !isAsset) continue;
				foreach (var c in t.gameObject.components.ToArray()) {
					if (!IsNull(c) && type.IsInstanceOfType(c)) yield return c;
				}
			}
		}

		public T GetComponentInChildren<T>() {
			return (T)(object)GetComponentInChildren(typeof(T), false);
		}

		public T GetComponentInChildren<T>(bool includeInactive) {
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type) {
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive) {
			var c = InChildren(type, includeInactive).FirstOrDefault();
			if (c == null && Supplies(type)) c = AddComponent(type);
			return c;
		}

		public T[] GetComponentsInChildren<T>() {
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public Component[] GetComponentsInChildren(Type type) {
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive) {
			var list = InChildren(type, includeInactive).ToArray();
			if (list.Length == 0 && Supplies(type)) list = new[] { AddComponent(type) };
			return list;
		}

		public T GetComponentInParent<T>() {
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type) {
			// Parents are searched whether or not they are active. Unity's default search returns
			// components from active objects only, and the same difference applies to
			// GetComponentsInParent below.
			for (var t = transformValue; t != null; t = t.parent) {
				var c = t.gameObject.FindOwn(type);
				if (c != null) return c;
			}
			return Supplies(type) ? AddComponent(type) : null;
		}

		public T[] GetComponentsInParent<T>() {
			var list = new List<T>();
			for (var t = transformValue; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public void SendMessage(string methodName) {
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value) {
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options) {
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			bool received = false;
			foreach (var c in components.ToArray()) {
				if (c is MonoBehaviour && !IsNull(c)) received |= Engine.CallMessage(c, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			// The options argument is passed on as DontRequireReceiver, so no missing-receiver
			// error is ever logged. Unity logs one under RequireReceiver. BroadcastMessage below
			// does the same.
			for (var t = transformValue; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			foreach (var t in transformValue.Walk().ToArray()) {
				if (t.gameObject.activeInHierarchy) t.gameObject.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			}
		}

		public static GameObject Find(string name) {
			if (name == null) return null;
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (var go in Engine.LiveObjects()) {
				if (!go.activeInHierarchy) continue;
				if (slash < 0) {
					if (go.name == path) return go;
				}
				else if (go.transform.parent == null && go.name == first) {
					var t = go.transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) {
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag) {
			return Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Engine.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}

		public static GameObject CreatePrimitive(PrimitiveType type) {
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			// Cylinder, Plane and Quad get a BoxCollider here. In Unity a cylinder gets a
			// CapsuleCollider, and a plane or quad gets a MeshCollider.
			if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
			else if (type == PrimitiveType.Capsule) go.AddComponent<CapsuleCollider>();
			else go.AddComponent<BoxCollider>();
			return go;
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
