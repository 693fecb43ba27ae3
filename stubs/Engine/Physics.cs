// Stand-in for the Unity engine: colliders, Rigidbody and the trigger checks of each fixed step (nothing moves by physics).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Collider : Behaviour {
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class Collider2D : Behaviour {
	}

	public class CircleCollider2D : Collider2D {
		public Vector2 offset;
		public float radius = 0.5f;
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public Vector3 angularVelocity;
	}

	/// <summary>OnTriggerEnter/Exit (and the 2D ones) between overlapping enabled colliders on active objects, when one of the pair has a Rigidbody and they do not share it.</summary>
	static class Triggers {
		static HashSet<(Component, Component)> contacts = new HashSet<(Component, Component)>();

		internal static void Clear() {
			contacts.Clear();
		}

		internal static void Step() {
			var live = Engine.colliders.Where(c => !c.destroyed && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy).ToArray();
			var now = new HashSet<(Component, Component)>();
			for (int i = 0; i < live.Length; i++)
				for (int j = i + 1; j < live.Length; j++) {
					Component a = live[i], b = live[j];
					if ((a is Collider) != (b is Collider)) continue;
					var ra = Body(a);
					var rb = Body(b);
					if ((ra != null || rb != null) && !ReferenceEquals(ra, rb) && Overlap(a, b)) now.Add((a, b));
				}
			var old = contacts;
			contacts = now;
			foreach (var pair in old)
				if (!now.Contains(pair) && !pair.Item1.destroyed && !pair.Item2.destroyed) Deliver(pair.Item1, pair.Item2, "Exit");
			foreach (var pair in now)
				if (!old.Contains(pair)) Deliver(pair.Item1, pair.Item2, "Enter");
		}

		static Rigidbody Body(Component c) {
			for (var t = c.transform; t != null; t = t.parentT)
				if (t.gameObject.GetComponent(typeof(Rigidbody)) is Rigidbody body) return body;
			return null;
		}

		static void Deliver(Component a, Component b, string what) {
			string message = "OnTrigger" + what + (a is Collider2D ? "2D" : "");
			Send(a, b, message);
			Send(b, a, message);
		}

		/// <summary>To the collider's object and to its Rigidbody's object when that sits on a parent.</summary>
		static void Send(Component c, Component other, string message) {
			var body = Body(c);
			foreach (var go in body == null || body.gameObject == c.gameObject ? new[] { c.gameObject } : new[] { c.gameObject, body.gameObject })
				foreach (var script in go.components.ToArray())
					if (script is MonoBehaviour mb && mb.awoken && !mb.destroyed) Engine.Send(mb, message, other);
		}

		static bool Overlap(Component a, Component b) {
			if (a is CircleCollider2D ca && b is CircleCollider2D cb) {
				Vector2 d = ca.transform.TransformPoint(ca.offset) - cb.transform.TransformPoint(cb.offset);
				return d.sqrMagnitude < Sqr(ca.radius * MaxScale(ca) + cb.radius * MaxScale(cb));
			}
			if (a is SphereCollider sa && b is SphereCollider sb)
				return (Center(sa) - Center(sb)).sqrMagnitude < Sqr(Radius(sa) + Radius(sb));
			if (a is BoxCollider ba && b is BoxCollider bb) {
				Bounds(ba, out var minA, out var maxA);
				Bounds(bb, out var minB, out var maxB);
				return minA.x < maxB.x && minB.x < maxA.x && minA.y < maxB.y && minB.y < maxA.y && minA.z < maxB.z && minB.z < maxA.z;
			}
			return a is BoxCollider box ? SphereBox((SphereCollider)b, box) : SphereBox((SphereCollider)a, (BoxCollider)b);
		}

		static bool SphereBox(SphereCollider s, BoxCollider box) {
			var c = Center(s);
			var local = box.transform.InverseTransformPoint(c) - box.center;
			var half = box.size * 0.5f;
			var closest = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
			return (box.transform.TransformPoint(box.center + closest) - c).sqrMagnitude < Sqr(Radius(s));
		}

		static void Bounds(BoxCollider box, out Vector3 min, out Vector3 max) {
			min = Vector3.one * float.MaxValue;
			max = -min;
			for (int i = 0; i < 8; i++) {
				var corner = Vector3.Scale(box.size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1));
				var p = box.transform.TransformPoint(box.center + corner);
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
		}

		static Vector3 Center(SphereCollider s) {
			return s.transform.TransformPoint(s.center);
		}

		static float Radius(SphereCollider s) {
			return s.radius * MaxScale(s);
		}

		static float MaxScale(Component c) {
			var s = c.transform.lossyScale;
			float m = Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			return c is Collider2D ? m : Mathf.Max(m, Mathf.Abs(s.z));
		}

		static float Sqr(float f) {
			return f * f;
		}
	}
}
