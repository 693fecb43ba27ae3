// Stand-in for the Unity engine: Transform and RectTransform, the hierarchy and world values composed through the parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		[NonSerialized] internal Transform parentT;
		[NonSerialized] internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal Transform Root { get { return parentT == null ? this : parentT.Root; } }

		/// <summary>Setting it keeps the world position, rotation and scale.</summary>
		public Transform parent {
			get { return parentT; }
			set {
				if (ReferenceEquals(parentT, value)) return;
				var pos = position;
				var rot = rotation;
				var scale = lossyScale;
				bool was = gameObject.activeInHierarchy;
				parentT?.children.Remove(this);
				parentT = value;
				value?.children.Add(this);
				position = pos;
				rotation = rot;
				localScale = Divide(scale, value == null ? Vector3.one : value.lossyScale);
				Engine.ActiveChanged(gameObject, was);
			}
		}

		public Vector3 position {
			get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
			set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 point) {
			point = localPosition + localRotation * Vector3.Scale(localScale, point);
			return parentT == null ? point : parentT.TransformPoint(point);
		}

		public Vector3 InverseTransformPoint(Vector3 point) {
			if (parentT != null) point = parentT.InverseTransformPoint(point);
			return Divide(Quaternion.Inverse(localRotation) * (point - localPosition), localScale);
		}

		static Vector3 Divide(Vector3 a, Vector3 b) {
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) {
			if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
			return children[index];
		}

		/// <summary>Finds a child by name, or by a path such as "Background/NameText"; null when missing.</summary>
		public Transform Find(string name) {
			var t = this;
			foreach (var part in name.Split('/')) {
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public void SetAsFirstSibling() {
			if (parentT == null) return;
			parentT.children.Remove(this);
			parentT.children.Insert(0, this);
		}

		public void SetAsLastSibling() {
			if (parentT == null) return;
			parentT.children.Remove(this);
			parentT.children.Add(this);
		}

		public IEnumerator GetEnumerator() {
			return children.ToArray().GetEnumerator();
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;

		public Vector2 anchoredPosition {
			// Read and written straight through localPosition, while in Unity the anchored
			// position is measured from the anchors, so the two agree only when the anchor point
			// sits at the parent's pivot.
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		/// <summary>
		/// Assumes a centred pivot and anchors that coincide, so the size is sizeDelta, while Unity
		/// derives the rectangle from the pivot, the anchors and the parent's size.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
	}
}
