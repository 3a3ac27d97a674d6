// Stand-in for Unity's UnityEngine.Object: names, identity, Instantiate, Destroy and the object queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

	public class Object {
		static int nextId = 1;
		readonly int instanceId = nextId++;
		string objectName = "";
		internal bool destroyed;

		public virtual string name {
			get { return objectName; }
			set { objectName = value ?? ""; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() {
			return instanceId;
		}

		internal static bool IsNull(Object o) {
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static implicit operator bool(Object o) {
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an == bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			if (other == null) return IsNull(this);
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode() {
			return instanceId;
		}

		public override string ToString() {
			return name + " (" + GetType().FullName + ")";
		}

		// Copies an asset that is not a GameObject or Component (materials, textures, scriptable objects).
		internal virtual Object CloneAsset() {
			// The copy keeps the original's name, but Unity's Instantiate names every clone after
			// the original with "(Clone)" added. Being a member-by-member copy, it also keeps the
			// original's instance ID and hash code, where Unity gives a clone a new ID.
			var copy = (Object)MemberwiseClone();
			return copy;
		}

		public static Object Instantiate(Object original) {
			return Cloner.Instantiate(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Cloner.Instantiate(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object {
			return (T)Cloner.Instantiate(original, null, null);
		}

		public static void Destroy(Object obj) {
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t) {
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) {
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type) {
			return Engine.FindObjectsOfType(type, false).FirstOrDefault();
		}

		public static T FindObjectOfType<T>() where T : Object {
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type) {
			return Engine.FindObjectsOfType(type, false).ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			return Engine.FindObjectsOfType(typeof(T), false).Cast<T>().ToArray();
		}
	}

	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject {
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type) {
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			// Unity leaves the name of a new instance empty; here it takes the type's name.
			so.name = type.Name;
			Serialization.InitFields(so);
			Engine.CallMessage(so, "Awake");
			Engine.CallMessage(so, "OnEnable");
			return so;
		}
	}

	public class UnityException : Exception {
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.All)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		public Type m_Type0;
		/// <summary>
		/// Only one required type is kept; Unity's RequireComponent also takes two or three types,
		/// kept in m_Type1 and m_Type2.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
