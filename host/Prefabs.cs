/*
 * Builds the prefab assets the host registers at startup. Register fills the three public prefab
 * fields and registers resources under path keys: one spline prefab per shape type, a notification
 * view and a texture. Child and Trigger are shared helpers that the scene and level builders also
 * call. Spherical, DropPoint and Arrow stay null until Register has run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs and assets the engine's asset store would hold. The art is blank.
/// </summary>
public static class Prefabs {
	public static GameObject Spherical;
	public static GameObject DropPoint;
	public static GameObject Arrow;

	static readonly Type[] Shapes = {
		typeof(Circle), typeof(Ellipse), typeof(HalfCircle), typeof(HalfTriangle), typeof(QuarterCircle),
		typeof(Square), typeof(Triangle), typeof(Rectangle), typeof(LineBF), typeof(LineR)
	};

	public static void Register() {
		Spherical = Engine.Asset(MakeSpherical);
		DropPoint = Engine.Asset(() => new GameObject("DropPoint", typeof(SpriteRenderer), typeof(DropPoint)));
		Arrow = Engine.Asset(() => new GameObject("Arrow", typeof(SpriteRenderer), typeof(Follower)));
		// Each shape is registered under "Splines/" plus its type name. For example,
		// typeof(Circle) becomes "Splines/Circle": a GameObject of that name carrying that
		// component and tagged "Spline".
		foreach(Type shape in Shapes) {
			Engine.RegisterResource("Splines/" + shape.Name, Engine.Asset(() => {
				GameObject go = new GameObject(shape.Name, shape);
				go.tag = "Spline";
				return go;
			}));
		}
		Engine.RegisterResource("NotificationView", Engine.Asset(MakeToast));
		Engine.RegisterResource("facetwit", Engine.Asset(() => new Texture2D(4, 4)));
	}

	static GameObject MakeSpherical() {
		GameObject go = new GameObject("Spherical", typeof(SphereCollider), typeof(Rigidbody), typeof(Follower));
		go.tag = "Spherical";
		Trigger(go, 0.5f);
		GameObject rendered = Child(go, "Rendered", typeof(SpriteRenderer));
		GameObject counter = Child(go, "Counter", typeof(TextMesh));
		// Starts as large as the sphere's own collider, so the drop point's checkpoint counts at once
		// and no neighbour it does not touch crashes it, then shrinks (OrbitChecker).
		Trigger(Child(go, "OrbitChecker", typeof(SphereCollider), typeof(OrbitChecker)), 0.5f);
		// The 2D body an Obstacle destroys.
		GameObject body = Child(go, "Body2D", typeof(CircleCollider2D));
		body.tag = "Spherical2D";
		Spherical spherical = go.AddComponent<Spherical>();
		spherical.Colors = new Color32[] { new Color32(240, 90, 90, 255), new Color32(90, 160, 240, 255), new Color32(250, 200, 60, 255) };
		spherical.RenderedObject = rendered;
		spherical.Counter = counter.GetComponent<TextMesh>();
		return go;
	}

	static GameObject MakeToast() {
		GameObject go = new GameObject("NotificationView", typeof(RectTransform), typeof(Image), typeof(NotificationView));
		Child(go, "Text", typeof(RectTransform), typeof(Text));
		return go;
	}

	/// <summary>
	/// A null parent leaves the new object at the scene root, which is how Scenes.Ui makes
	/// top-level panels.
	/// </summary>
	public static GameObject Child(GameObject parent, string name, params Type[] components) {
		GameObject go = new GameObject(name, components);
		if(parent != null)
			go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>
	/// Needs a SphereCollider already on go; without one GetComponent yields nothing and setting
	/// the radius fails.
	/// </summary>
	public static void Trigger(GameObject go, float radius) {
		SphereCollider collider = go.GetComponent<SphereCollider>();
		collider.radius = radius;
	}
}
