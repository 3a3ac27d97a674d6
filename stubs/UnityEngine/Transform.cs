// Stand-in for Unity's Transform: a real hierarchy with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable {
		Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPositionValue = Vector3.zero;
		Quaternion localRotationValue = Quaternion.identity;
		Vector3 localScaleValue = Vector3.one;

		public Transform parent {
			get { return parentValue; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p) {
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays) {
			if (ReferenceEquals(p, parentValue)) return;
			if (p != null && p.IsChildOf(this)) {
				Debug.LogError("Cannot make " + name + " a child of itself or of its own child " + p.name);
				return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScaleValue = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool isActive = gameObject.activeInHierarchy;
			if (wasActive != isActive) Engine.ActivationChanged(gameObject, isActive);
		}

		static float Div(float a, float b) {
			return b == 0f ? a : a / b;
		}

		internal void DetachFromParent() {
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = null;
		}

		public Transform root {
			get {
				var t = this;
				while (t.parentValue != null) t = t.parentValue;
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		/// <summary>
		/// An index outside 0..childCount-1 throws the List's ArgumentOutOfRangeException here,
		/// where Unity throws a UnityException reporting the child out of bounds.
		/// </summary>
		public Transform GetChild(int index) {
			return children[index];
		}

		public void DetachChildren() {
			foreach (var c in children.ToArray()) c.parent = null;
		}

		public Transform Find(string name) {
			Transform t = this;
			foreach (var part in name.Split('/')) {
				if (part.Length == 0) continue;
				Transform found = null;
				foreach (var c in t.children) {
					if (!IsNull(c) && c.gameObject.name == part) { found = c; break; }
				}
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public Transform FindChild(string name) {
			return Find(name);
		}

		public bool IsChildOf(Transform p) {
			for (var t = this; t != null; t = t.parentValue) if (t == p) return true;
			return false;
		}

		public IEnumerator GetEnumerator() {
			return children.ToArray().GetEnumerator();
		}

		internal IEnumerable<Transform> Walk() {
			yield return this;
			foreach (var c in children.ToArray()) {
				foreach (var t in c.Walk()) yield return t;
			}
		}

		public Vector3 localPosition {
			get { return localPositionValue; }
			set { localPositionValue = value; }
		}

		public Quaternion localRotation {
			get { return localRotationValue; }
			set { localRotationValue = value; }
		}

		public Vector3 localScale {
			get { return localScaleValue; }
			set { localScaleValue = value; }
		}

		public Vector3 localEulerAngles {
			get { return localRotationValue.eulerAngles; }
			set { localRotationValue = Quaternion.Euler(value); }
		}

		public Vector3 position {
			get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
			set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
			set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale {
			get {
				// Scales multiply component by component and rotations are ignored, so for a
				// rotated child of a non-uniformly scaled parent this can differ from Unity, which
				// derives lossyScale from the full world matrix.
				if (parentValue == null) return localScaleValue;
				return Vector3.Scale(parentValue.lossyScale, localScaleValue);
			}
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right {
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up {
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = localRotationValue * Vector3.Scale(localScaleValue, p) + localPositionValue;
			return parentValue == null ? local : parentValue.TransformPoint(local);
		}

		public Vector3 TransformPoint(float x, float y, float z) {
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 inParent = parentValue == null ? p : parentValue.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotationValue) * (inParent - localPositionValue);
			return new Vector3(Div(v.x, localScaleValue.x), Div(v.y, localScaleValue.y), Div(v.z, localScaleValue.z));
		}

		public Vector3 TransformDirection(Vector3 d) {
			return rotation * d;
		}

		public Vector3 TransformDirection(float x, float y, float z) {
			return TransformDirection(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformDirection(Vector3 d) {
			return Quaternion.Inverse(rotation) * d;
		}

		public Vector3 TransformVector(Vector3 v) {
			return rotation * Vector3.Scale(lossyScale, v);
		}

		public void Translate(Vector3 translation) {
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo) {
			if (relativeTo == Space.World) position += translation;
			else position += TransformDirection(translation);
		}

		public void Translate(float x, float y, float z) {
			Translate(new Vector3(x, y, z), Space.Self);
		}

		public void Translate(float x, float y, float z, Space relativeTo) {
			Translate(new Vector3(x, y, z), relativeTo);
		}

		public void Translate(Vector3 translation, Transform relativeTo) {
			position += relativeTo == null ? translation : relativeTo.TransformDirection(translation);
		}

		public void Rotate(Vector3 eulerAngles) {
			Rotate(eulerAngles, Space.Self);
		}

		public void Rotate(Vector3 eulerAngles, Space relativeTo) {
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) localRotationValue = localRotationValue * q;
			else rotation = q * rotation;
		}

		public void Rotate(float x, float y, float z) {
			Rotate(new Vector3(x, y, z), Space.Self);
		}

		public void Rotate(float x, float y, float z, Space relativeTo) {
			Rotate(new Vector3(x, y, z), relativeTo);
		}

		public void Rotate(Vector3 axis, float angle) {
			Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) localRotationValue = localRotationValue * q;
			else rotation = q * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void RotateAroundLocal(Vector3 axis, float angle) {
			Rotate(axis, angle, Space.Self);
		}

		public void LookAt(Transform target) {
			if (target != null) LookAt(target.position, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition) {
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Transform target, Vector3 worldUp) {
			if (target != null) LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp);
		}
	}

	/// <summary>
	/// Unlike Unity's RectTransform, this adds nothing to Transform: there is no rect, anchors,
	/// pivot or sizeDelta, so layout code only gets plain position, rotation and scale.
	/// </summary>
	public sealed class RectTransform : Transform { }
}
