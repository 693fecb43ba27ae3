/*
 * Tests of orbit path geometry and motion, run on three small scenes registered by the
 * constructor: one with every shape at size 2, one with moving orbits, and one with two line
 * orbits. Track steps the engine frame by frame and records positions, and the motion tests check
 * those sampled paths rather than exact timings. A separate class tests the Orbital ring component
 * on a hand-built object, with its children and tags arranged by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vectrosity;
using Xunit;

public class ShapeTests : LevelWorld {
	public ShapeTests() {
		// Every shape once, size 2, sharing the centre.
		Engine.RegisterScene("Level16", () => {
			// Every orbit is named after its shape and placed at the level's origin, so each row
			// of Shapes can be looked up by name.
			Transform level = Levels.Root("Level16", 1, 0, 0);
			foreach(var shape in Shapes)
				Levels.Orbit(level, shape.Type.ToString(), shape.Type, shape.Direction, 2f, 2f);
		});
		// Orbits that glide, circle around a point and follow checkpoints.
		Engine.RegisterScene("Level17", () => {
			Transform level = Levels.Root("Level17", 1, 0, 0);
			// Moving places circles at chosen points; the settings after each call change how that
			// orbit itself travels.
			Spline glides = Moving(level, "Glides", Vector3.zero, 0.05f);
			glides.IsLinear = true;
			glides.DestinationPosition = new Vector3(3, 0, 0);
			Spline circles = Moving(level, "Circles", new Vector3(4, -6, 0), 2f);
			circles.IsCircularAroundDestination = true;
			circles.DestinationPosition = new Vector3(0, -6, 0);
			Spline visits = Moving(level, "Visits", new Vector3(-6, 0, 0), 0.05f);
			visits.UseCheckPoints = true;
			visits.CheckPoints = new[] { new Vector3(-6, 0, 0), new Vector3(-6, 3, 0), new Vector3(-3, 3, 0) };
		});
		// A line ridden back and forth above a repeating one.
		Engine.RegisterScene("Level18", () => {
			Transform level = Levels.Root("Level18", 1, 0, 3);
			Levels.Orbit(level, "Forth", SplineType.LINE_BACK_AND_FORTH, ShapeDirection.UP, 2f, 2f);
			Levels.Orbit(level, "Repeats", SplineType.LINE_REPEATING, ShapeDirection.UP, 2f, 2f);
			// Repeats is raised 4 units so its line does not overlap Forth.
			level.Find("Repeats").localPosition = new Vector3(0, 4, 0);
		});
	}

	/// <summary>Each shape with its direction and the kind, closure, width and height of its path.</summary>
	static readonly (SplineType Type, ShapeDirection Direction, string Path)[] Shapes = {
		(SplineType.CIRCLE, ShapeDirection.UP, "Continuous closed 4 4"), (SplineType.ELLIPSE, ShapeDirection.HORIZONTAL, "Continuous closed 4 2"),
		(SplineType.HALF_CIRCLE, ShapeDirection.UP, "Continuous closed 4 2.25"), (SplineType.HALF_TRIANGLE, ShapeDirection.UP, "Discrete closed 4 4"),
		(SplineType.QUARTER_CIRCLE, ShapeDirection.UP_RIGHT, "Continuous closed 4 4"), (SplineType.SQUARE, ShapeDirection.ROTATED, "Continuous closed 4 4"),
		(SplineType.TRIANGLE, ShapeDirection.UP, "Discrete closed 4 4"), (SplineType.RECTANGLE, ShapeDirection.HORIZONTAL, "Continuous closed 8 4"),
		(SplineType.LINE_BACK_AND_FORTH, ShapeDirection.UP, "Continuous open 4 0"), (SplineType.LINE_REPEATING, ShapeDirection.UP, "Continuous open 4 0")
	};

	/// <summary>
	/// The speed curve is flat at step, so the orbit's speed does not vary along its travel.
	/// </summary>
	static Spline Moving(Transform level, string name, Vector3 at, float step) {
		Levels.Orbit(level, name, SplineType.CIRCLE, ShapeDirection.UP, 1f, 2f);
		Transform orbit = level.Find(name);
		orbit.localPosition = at;
		Spline spline = orbit.GetComponent<Spline>();
		// StartPosition matches the localPosition, so the orbit begins where it was placed.
		spline.StartPosition = at;
		spline.Curve = new AnimationCurve(new Keyframe(0, step), new Keyframe(1, step));
		return spline;
	}

	/// <summary>Positions of each transform over that many frames.</summary>
	static List<Vector3>[] Track(int frames, params Transform[] transforms) {
		// There is one list per transform, in the order the transforms were passed, each holding
		// one position per stepped frame.
		List<Vector3>[] tracks = transforms.Select(t => new List<Vector3>()).ToArray();
		for(int i = 0; i < frames; i++) {
			Engine.Step();
			for(int t = 0; t < transforms.Length; t++)
				tracks[t].Add(transforms[t].position);
		}
		return tracks;
	}

	[Fact]
	public void EachShapeBuildsAClosedPathOrAnOpenLineOfItsKindAndSize() {
		Open("Level16");
		foreach(var (type, _, path) in Shapes) {
			Spline spline = Find<Spline>("Level16/" + type);
			VectorLine line = spline.Vector.GetLine();
			List<Vector3> points = line.points3;
			Assert.True(points.Count >= 4, type.ToString());
			// A closed path repeats its first point at the end; endpoints within 0.001 count as
			// closed.
			bool closed = (points[0] - points[points.Count - 1]).magnitude < 0.001f;
			float width = points.Max(p => p.x) - points.Min(p => p.x), height = points.Max(p => p.y) - points.Min(p => p.y);
			// The invariant culture and the 0.## format make a 2.25 height print as "2.25" and a
			// 4.0 width as "4" on any machine, matching the table strings.
			Assert.Equal(path, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2:0.##} {3:0.##}",
				line.lineType, closed ? "closed" : "open", width, height));
			// Only the back-and-forth line sets BackAndForth; the repeating line, although it has
			// the same open shape, does not.
			Assert.Equal(type == SplineType.LINE_BACK_AND_FORTH, spline.Vector.BackAndForth);
			Assert.Equal(spline.transform, line.drawTransform);
			// The drop area is expected at the quarter point of the drawn line.
			Assert.Equal(line.GetPoint3D01(0.25f), spline._DropArea.transform.position);
		}
		NoExceptions();
	}

	[Fact]
	public void OrbitsGlideToAndFroCircleAroundAPointAndVisitTheirCheckpointsInTurn() {
		Open("Level17");
		Transform circles = Commands.Find("Level17/Circles").transform;
		var tracks = Track(600, Commands.Find("Level17/Glides").transform, circles, Commands.Find("Level17/Visits").transform);
		List<Vector3> glide = tracks[0], circle = tracks[1], visit = tracks[2];
		// Glides heads for its destination at x = 3. After first passing x = 2.95, it must come
		// back below x = 0.1, that is, return toward its start.
		int far = glide.FindIndex(p => p.x > 2.95f);
		Assert.True(far >= 0 && glide.Skip(far).Any(p => p.x < 0.1f));
		// Circles starts at (4, -6) around (0, -6), so every sample is 4 units from the centre; a
		// sample above y = -3 shows that it really travels round the circle.
		Assert.All(circle, p => Assert.Equal(4f, (p - new Vector3(0, -6, 0)).magnitude, 2));
		Assert.Contains(circle, p => p.y > -3f);
		// The orbit moves around the point without turning the object itself.
		Assert.Equal(Quaternion.identity, circles.rotation);
		// Each checkpoint is searched for only after the previous one was reached, so the visits
		// must come in the listed order and end back at the first.
		int up = visit.FindIndex(p => (p - new Vector3(-6, 3, 0)).magnitude < 0.1f);
		int right = visit.FindIndex(up + 1, p => (p - new Vector3(-3, 3, 0)).magnitude < 0.1f);
		int back = visit.FindIndex(right + 1, p => (p - new Vector3(-6, 0, 0)).magnitude < 0.1f);
		Assert.True(up >= 0 && right > up && back > right);
	}

	[Fact]
	public void ASphereRidesABackAndForthLineToAndFroButJumpsBackOnARepeatingOne() {
		Open("Level18");
		// Tapping each ring drops one sphere on each line, which Spheres then finds as the single
		// sphere of that orbit.
		Play("tap Level18/Forth/Ring", "tap Level18/Repeats/Ring");
		var tracks = Track(240, Spheres("Level18/Forth").Single().transform, Spheres("Level18/Repeats").Single().transform);
		List<float> forth = tracks[0].Select(p => p.x).ToList(), repeats = tracks[1].Select(p => p.x).ToList();
		var forthSteps = forth.Skip(1).Select((x, i) => x - forth[i]).ToList();
		var repeatSteps = repeats.Skip(1).Select((x, i) => x - repeats[i]).ToList();
		Assert.All(forthSteps, step => Assert.True(Math.Abs(step) < 0.2f));
		Assert.Contains(forthSteps, step => step < -0.01f);
		Assert.Contains(forthSteps, step => step > 0.01f);
		// The repeating sphere moves only forward or in small steps, apart from jumps of more than
		// 3 units back to the start of its line.
		Assert.Contains(repeatSteps, step => step < -3f);
		Assert.DoesNotContain(repeatSteps, step => step < -0.2f && step > -3f);
		Assert.Equal(2f, forth.Max(), 1);
		Assert.Equal(-2f, forth.Min(), 1);
	}

	[Fact]
	public void AnOrbitLineIsDashedWhileEmptyLockedOnceUsedAndHiddenWhenDone() {
		Open("Level1");
		VectorLine line = Find<Spline>("Level1/Orbit1").Vector.GetLine();
		// While empty, the line is 24 wide, fully opaque, and its dash texture scrolls. A tap
		// halves the width, drops alpha to 153 of 255 and stops the scroll.
		Assert.Equal(24f, line.lineWidth);
		Assert.Equal(255, line.color.a);
		Assert.Equal(3f, line.textureScale);
		float offset = line.textureOffset;
		Play("wait 0.1");
		Assert.NotEqual(offset, line.textureOffset);
		Play("tap Level1/Orbit1/Ring");
		Assert.Equal(12f, line.lineWidth);
		Assert.Equal(153, line.color.a);
		offset = line.textureOffset;
		Play("wait 0.1");
		Assert.Equal(offset, line.textureOffset);
		// With both orbits filled, the line is inactive eight seconds later.
		Play("tap Level1/Orbit2/Ring", "wait 8");
		Assert.False(line.active);
	}
}

/// <summary>
/// The ring component Orbital (no scene holds one), built as a prefab would hold it.
/// </summary>
public class OrbitalTests : World {
	Orbital _orbital;
	Transform _root;

	public OrbitalTests() {
		// The Rigidbody receives the spin, and the children are the ring, fill and cross objects
		// that Orbital shows and hides through their layers, each carrying the Orbital tag.
		GameObject root = new GameObject("Orbital", typeof(Rigidbody));
		_root = root.transform;
		foreach(string name in new[] { "OrbitalSmall", "OrbitalSmallFill", "OrbitalMedium", "OrbitalMediumFill", "OrbitalLarge", "OrbitalLargeFill", "CROSS" })
			Prefabs.Child(root, name).tag = "Orbital";
		Prefabs.Child(root, "DropArea", typeof(SphereCollider), typeof(DropArea));
		_orbital = root.AddComponent<Orbital>();
		_orbital.DropArea = root.GetComponentInChildren<DropArea>();
		// Size indexes Radiusses, so size 1 gives radius 2 and the later size 2 gives radius 3.
		_orbital.Radiusses = new[] { 1f, 2f, 3f };
		_orbital.Size = 1;
		_orbital.OrbitSpeed = 2;
		_orbital.IsLinear = true;
		_orbital.DestinationPosition = new Vector3(3, 0, 0);
		// With one sphere allowed, a single sphere fills the ring and stops further drops.
		GameStateManager.Instance.MaxSpheresCurrentLevel = 1;
		// One step lets Orbital's start-up code apply the size, spin and layers before any test
		// asserts.
		Engine.Step();
	}

	int Layer(string child) {
		return _root.Find(child).gameObject.layer;
	}

	[Fact]
	public void AnOrbitalShowsTheRingOfItsSizeItsCrossWhileActiveAndItsFillWhileItHoldsSpheres() {
		Assert.Equal(2f, _orbital.OrbitRadius);
		// The spin speed is expected as the angular velocity about z.
		Assert.Equal(new Vector3(0, 0, 2), _root.GetComponent<Rigidbody>().angularVelocity);
		// Layer 8 hides and layer 0 shows: only the ring matching Size 1, the medium one, is
		// visible.
		Assert.Equal(new[] { 8, 0, 8 }, new[] { Layer("OrbitalSmall"), Layer("OrbitalMedium"), Layer("OrbitalLarge") });
		_orbital.Activate(true);
		Assert.Equal(0, Layer("CROSS"));
		_orbital.Activate(false);
		Assert.Equal(8, Layer("CROSS"));
		Assert.False(_orbital.IsActive);
		GameStateManager.Instance.State = GameState.STARTED;
		_orbital.CurrentSphereCount = 1;
		Engine.Step();
		Assert.Equal(0, Layer("OrbitalMediumFill"));
		Assert.False(_orbital.CanDrop());
		_orbital.CurrentSphereCount = 0;
		Engine.Step();
		Assert.Equal(8, Layer("OrbitalMediumFill"));
		Assert.True(_orbital.CanDrop());
		// While hidden, a size change keeps the new ring hidden; Show then reveals the large ring
		// and hides the medium one.
		_orbital.Hide();
		_orbital.SetOrbitalSize(2);
		Assert.Equal(3f, _orbital.OrbitRadius);
		Assert.Equal(8, Layer("OrbitalLarge"));
		_orbital.Show();
		Assert.Equal(0, Layer("OrbitalLarge"));
		Assert.Equal(8, Layer("OrbitalMedium"));
	}

	[Fact]
	public void AnOrbitalMovesOnceTheGameStartsAndHaltsWhileASphereIsScrubbed() {
		// Before GameStartedEvent the orbital stays put, even though IsLinear and a destination
		// are set.
		Engine.Run(0.5f);
		Assert.Equal(Vector3.zero, _root.position);
		EventManager.instance.TriggerEvent(new GameStartedEvent());
		Engine.Run(0.5f);
		Vector3 at = _root.position;
		Assert.True(at.x > 0.5f);
		// Scrub on freezes the position exactly; scrub off resumes the glide toward x = 3.
		EventManager.instance.TriggerEvent(new SphericalEvent(null, SphericalEventType.SCRUBON));
		Engine.Run(0.5f);
		Assert.Equal(at, _root.position);
		EventManager.instance.TriggerEvent(new SphericalEvent(null, SphericalEventType.SCRUBOFF));
		Engine.Run(0.5f);
		Assert.True(_root.position.x > at.x);
	}
}
