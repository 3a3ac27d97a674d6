// Stand-in for Unity's serialization: which fields a script keeps, their defaults, and the copy Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	internal static class Serialization {
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].
		internal static FieldInfo[] Fields(Type type) {
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields)) return fields;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (!IsSerializable(f.FieldType, 0)) continue;
					list.Add(f);
				}
			}
			fields = list.ToArray();
			fieldCache[type] = fields;
			return fields;
		}

		internal static bool IsSerializable(Type t, int depth) {
			if (depth > 1) return false;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), depth + 1);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], depth + 1);
			if (t.IsGenericType || t.IsInterface || t.IsAbstract) return false;
			if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsSerializable;
			return t.IsSerializable && (t.GetConstructor(Type.EmptyTypes) != null || DefaultsCtor(t) != null);
		}

		// A constructor that can be called with no arguments: all its parameters have defaults.
		static ConstructorInfo DefaultsCtor(Type t) {
			return t.GetConstructors().FirstOrDefault(c => c.GetParameters().Length > 0 && c.GetParameters().All(p => p.IsOptional));
		}

		// A new serialized object: by its parameterless constructor, or one whose parameters all have defaults.
		internal static object New(Type t) {
			var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null ? DefaultsCtor(t) : null;
			return ctor != null ? ctor.Invoke(ctor.GetParameters().Select(p => p.DefaultValue).ToArray()) : Activator.CreateInstance(t, true);
		}

		static bool IsPlainClass(Type t) {
			return t.IsClass && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t) && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
		}

		// Gives null serialized fields the value Unity gives them: "", empty arrays and lists, new [Serializable] objects.
		internal static void InitFields(object o) {
			InitFields(o, 0);
		}

		static void InitFields(object o, int depth) {
			if (depth > 6) return;
			foreach (var f in Fields(o.GetType())) {
				if (f.GetValue(o) != null) continue;
				var t = f.FieldType;
				if (t == typeof(string)) f.SetValue(o, "");
				else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
				else if (IsPlainClass(t)) {
					var v = New(t);
					InitFields(v, depth + 1);
					f.SetValue(o, v);
				}
			}
		}

		// Copies the serialized fields of one object to another, pointing references into the copied hierarchy.
		internal static void Copy(object from, object to, Dictionary<Object, Object> map) {
			foreach (var f in Fields(from.GetType())) {
				f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0));
			}
		}

		// The engine's own components keep their settings (a collider's size, a rigidbody's mass) in properties.
		internal static void CopyProperties(object from, object to, Dictionary<Object, Object> map) {
			for (var t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour); t = t.BaseType) {
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					// Array-typed auto-properties are skipped, so such settings keep the new
					// component's defaults; Unity's Instantiate copies all of a built-in
					// component's settings.
					if (!f.Name.EndsWith("k__BackingField") || !IsSerializable(f.FieldType, 0) || f.FieldType.IsArray) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0));
				}
			}
		}

		static object CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth) {
			// A null value stays null in the copy. Unity's serializer keeps no null for a string,
			// array, list or [Serializable] class, so in Unity a clone gets "", an empty
			// collection or a new object instead.
			if (v == null) return null;
			var uo = v as Object;
			if (uo != null) {
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			if (t.IsArray) {
				var src = (Array)v;
				var et = t.GetElementType();
				var dst = Array.CreateInstance(et, src.Length);
				for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), et, map, depth + 1), i);
				return dst;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var et = t.GetGenericArguments()[0];
				var dst = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) dst.Add(CopyValue(e, et, map, depth + 1));
				return dst;
			}
			if (IsPlainClass(v.GetType()) && depth < 6) {
				var copy = New(v.GetType());
				foreach (var f in Fields(v.GetType())) f.SetValue(copy, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
				return copy;
			}
			return v;
		}
	}

	internal static class Cloner {
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation) {
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var go = original as GameObject;
			var comp = original as Component;
			if (go == null && comp == null) return original.CloneAsset();
			var source = go ?? comp.gameObject;
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			var copy = CloneTree(source, map, pairs);
			foreach (var p in pairs) {
				Serialization.Copy(p.Key, p.Value, map);
				if (p.Key.GetType().Namespace == "UnityEngine") Serialization.CopyProperties(p.Key, p.Value, map);
				var b = p.Key as Behaviour;
				if (b != null && !b.enabled) ((Behaviour)p.Value).enabled = false;
			}
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = rotation ?? source.transform.rotation;
			copy.transform.localScale = source.transform.lossyScale;
			Engine.MakeLive(copy);
			return go != null ? (Object)copy : map[comp];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs) {
			var dst = new GameObject(src.name, true);
			dst.standIn = src.standIn;
			dst.lacks = src.lacks;
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst.isStatic = src.isStatic;
			if (!src.activeSelf) dst.SetActive(false);
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			foreach (var c in src.components) {
				if (c is Transform || Object.IsNull(c)) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.Attach(dst);
				dst.components.Add(nc);
				map[c] = nc;
				pairs.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			foreach (var child in src.transform.children.ToArray()) {
				if (Object.IsNull(child)) continue;
				var cc = CloneTree(child.gameObject, map, pairs);
				cc.transform.SetParent(dst.transform, false);
			}
			return dst;
		}
	}
}
