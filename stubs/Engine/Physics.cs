// Stand-in for the Unity engine: colliders, Rigidbody and the trigger checks of each fixed step (nothing moves by physics).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Collider : Behaviour {
	}

	public class SphereCollider : Collider {
		public float radius = 0.5f;
	}

	public class Collider2D : Behaviour {
	}

	public class CircleCollider2D : Collider2D {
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

		/// <summary>Spheres in 3D, circles in the xy plane; the radius grows with the largest scale.</summary>
		static bool Overlap(Component a, Component b) {
			var d = a.transform.position - b.transform.position;
			if (a is Collider2D) d.z = 0;
			float r = Radius(a) + Radius(b);
			return d.sqrMagnitude < r * r;
		}

		static float Radius(Component c) {
			var s = c.transform.lossyScale;
			float m = Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			return c is CircleCollider2D circle ? circle.radius * m : ((SphereCollider)c).radius * Mathf.Max(m, Mathf.Abs(s.z));
		}
	}
}
