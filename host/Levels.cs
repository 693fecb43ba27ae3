using UnityEngine;

/// <summary>
/// Small level layouts, registered as the level scenes (input, not product). Orbits share the
/// centre, so the spheres on them never meet.
/// </summary>
public static class Levels {
	public static void Register() {
		// Two circles, one sphere each: done when both spheres have orbited once.
		Engine.RegisterScene("Level1", () => {
			Transform level = Root("Level1", 1, 0, 0);
			Orbit(level, "Orbit1", SplineType.CIRCLE, ShapeDirection.UP, 1.5f, 2f);
			Orbit(level, "Orbit2", SplineType.CIRCLE, ShapeDirection.UP, 3.5f, 2f);
		});
		// Timed: two spheres on one ellipse within 20 seconds.
		Engine.RegisterScene("Level2", () => {
			Transform level = Root("Level2", 2, 20, 2);
			Orbit(level, "Orbit1", SplineType.ELLIPSE, ShapeDirection.HORIZONTAL, 3f, 2f);
		});
		Engine.RegisterScene("Bonus1", () => {
			Transform level = Root("Bonus1", 1, 0, 0);
			Orbit(level, "Orbit1", SplineType.TRIANGLE, ShapeDirection.UP, 1.5f, 1.5f);
			Orbit(level, "Orbit2", SplineType.CIRCLE, ShapeDirection.UP, 4f, 2f);
		});
	}

	public static Transform Root(string id, int sphereCount, int seconds, int spheresToComplete) {
		GameObject root = new GameObject(id);
		root.tag = "Level";
		Level level = root.AddComponent<Level>();
		level.SphereCount = sphereCount;
		level.SecondsToComplete = seconds;
		level.SpheresToComplete = spheresToComplete;
		return root.transform;
	}

	/// <summary>
	/// An orbit: its Spline, the ring the finger touches, the CROSS, a drop area and a checkpoint.
	/// </summary>
	public static void Orbit(Transform level, string name, SplineType type, ShapeDirection direction, float size, float speed) {
		GameObject orbit = new GameObject(name);
		orbit.tag = "Orbital";
		orbit.transform.parent = level;
		Prefabs.Child(orbit, "Ring").tag = "Orbital";
		Prefabs.Child(orbit, "CROSS", typeof(SpriteRenderer)).tag = "Orbital";
		GameObject dropArea = Prefabs.Child(orbit, "DropArea", typeof(SphereCollider), typeof(DropArea));
		Prefabs.Trigger(dropArea, 0.3f);
		GameObject checkPoint = Prefabs.Child(orbit, "CheckPoint", typeof(SphereCollider));
		checkPoint.tag = "CheckPoint";
		Prefabs.Trigger(checkPoint, 0.2f);
		Spline spline = orbit.AddComponent<Spline>();
		spline.Type = type;
		spline.Direction = direction;
		spline.Size = size;
		spline.OrbitSpeed = speed;
		spline.DropPoint = 0.25f;
		spline._DropArea = dropArea;
		spline._CheckPoint = checkPoint;
		spline.AnimationTime = 1f;
	}
}
