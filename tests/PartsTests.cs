/*
 * Tests for small, self-contained parts of the game: time and date text, list helpers, object
 * lookup, swipe direction, score sprites, history row layout, a blinking finger, score effect
 * cleanup, map sounds and obstacles. Several tests build their own GameObjects and advance the
 * engine with Engine.Step or Engine.Run. The lookup and obstacle tests open a level instead, and
 * the sound test launches from a prepared save; these inspect the scene and the Log. The Set
 * helper lets a test fill serialized fields that have no public setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PartsTests : LevelWorld {
	/// <summary>
	/// Writes a field by reflection, public or not, so a test can fill inspector fields directly;
	/// GetField returns null for an unknown name, so a misspelt field fails with a
	/// NullReferenceException.
	/// </summary>
	static void Set(Component component, string field, object value) {
		component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);
	}

	[Fact]
	public void TimesAndDatesAreRoundedPaddedAndNamed() {
		// Reading 1000 per second, 59600 is 59.6 s and is expected to round up to 1:00, not 0:59.
		// In the hours form, 30000 (half a minute) rounds up to 0:01, and 5400000 (90 minutes)
		// gives 1:30. PrettyPrintTime drops the fraction: 75.4 gives 01:15.
		Assert.Equal("1:00", TimeHelper.GetFormattedTimeToSpawn(59600));
		Assert.Equal("0:01", TimeHelper.GetFormattedTimeToSpawnHours(30000));
		Assert.Equal("1:30", TimeHelper.GetFormattedTimeToSpawnHours(5400000));
		Assert.Equal("01:15", TimeHelper.PrettyPrintTime(75.4f));
		Assert.Equal("01:00:00", TimeHelper.HoursMinutesSeconds(90000));
		// Every date is taken relative to one captured now, so the buckets cannot shift while the
		// asserts run.
		DateTime now = DateTime.Now;
		Assert.Equal("just now", PrettyDate.Create(now));
		// Ages round down within a unit: 90 seconds gives 1 minute and 90 minutes gives 1 hour.
		// Eight days is expected as 2 weeks, so weeks count up. Forty days back and two days ahead
		// both give null rather than text.
		Assert.Equal("1 minute ago", PrettyDate.Create(now.AddSeconds(-90)));
		Assert.Equal("10 minutes ago", PrettyDate.Create(now.AddMinutes(-10)));
		Assert.Equal("1 hour ago", PrettyDate.Create(now.AddMinutes(-90)));
		Assert.Equal("5 hours ago", PrettyDate.Create(now.AddHours(-5)));
		Assert.Equal("yesterday", PrettyDate.Create(now.AddDays(-1)));
		Assert.Equal("3 days ago", PrettyDate.Create(now.AddDays(-3)));
		Assert.Equal("2 weeks ago", PrettyDate.Create(now.AddDays(-8)));
		Assert.Null(PrettyDate.Create(now.AddDays(-40)));
		Assert.Null(PrettyDate.Create(now.AddDays(2)));
	}

	[Fact]
	public void ShuffleKeepsTheItemsMaxGivesTheFirstBiggestAndClosestToTheFirstNearest() {
		// Sorting the shuffled array must give back 1..20, so no item is lost or repeated; the
		// random order itself is not asserted.
		int[] shuffled = Utils.Shuffle(Enumerable.Range(1, 20).ToArray());
		Assert.Equal(Enumerable.Range(1, 20), shuffled.OrderBy(i => i));
		// The expected 1 is a position: that of the first of the two 9s, not the value 9 and not
		// the later 9 at position 3.
		Assert.Equal(1, new[] { 3, 9, 2, 9 }.Max());
		// Both 5 and 9 are 2 away from 7, and the earlier one wins. An empty list has no candidate
		// and yields int.MaxValue.
		Assert.Equal(5, new List<int> { 1, 5, 9 }.ClosestTo(7));
		Assert.Equal(int.MaxValue, new List<int>().ClosestTo(7));
	}

	[Fact]
	public void HelpersFindInactiveObjectsAssetsAndObjectsUnderATag() {
		Open("Level1");
		Assert.NotNull(Helpers.Find("Spherical", typeof(GameObject)));
		// CROSS is deactivated first, so the lookup has to reach inactive objects, which
		// GameObject.Find skips.
		Commands.Find("Level1/Orbit2/CROSS").SetActive(false);
		Assert.Equal("CROSS", Helpers.GameObjectHardFind("CROSS").name);
		// With a second argument, the search is limited to objects under that tag, here a
		// CheckPoint under an Orbital-tagged object.
		Assert.Equal("CheckPoint", Helpers.GameObjectHardFind("CheckPoint", "Orbital").name);
		Assert.Null(Helpers.GameObjectHardFind("Nowhere"));
	}

	[Fact]
	public void ADiagonalDragCountsAsTheNearerAxis() {
		// The larger absolute component picks the axis and its sign picks the direction: (-1, 1.5)
		// is Up, (-1.5, 1) is Left, (1, -0.5) is Right and (0, -1) is Down.
		FingerGestures.SwipeDirection Direction(float x, float y) {
			return new DragGesture { DeltaMove = new Vector2(x, y) }.GetRealDirection();
		}
		Assert.Equal(FingerGestures.SwipeDirection.Up, Direction(-1, 1.5f));
		Assert.Equal(FingerGestures.SwipeDirection.Left, Direction(-1.5f, 1));
		Assert.Equal(FingerGestures.SwipeDirection.Right, Direction(1, 0.5f));
		Assert.Equal(FingerGestures.SwipeDirection.Down, Direction(-0.5f, -1));
		Assert.Equal(FingerGestures.SwipeDirection.Right, Direction(1, -0.5f));
		Assert.Equal(FingerGestures.SwipeDirection.Down, Direction(0, -1));
	}

	[Fact]
	public void AScoreShowsTheSpriteOfItsNumberAndAHistoryRowAlignsItsTrigger() {
		// Only a sprite named "7" exists, so SetSprite(4) finds no match. Value is expected to
		// follow the number while the renderer keeps the last sprite found.
		Sprite seven = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
		seven.name = "7";
		GameObject go = new GameObject("Score", typeof(SpriteRenderer), typeof(Score), typeof(UISortingLayer));
		Score score = go.GetComponent<Score>();
		score.Sprites = new List<Sprite> { seven };
		go.GetComponent<SpriteRenderer>().sortingOrder = 5;
		score.SetSprite(7);
		score.SetSprite(4);
		Assert.Equal(4, score.Value);
		Assert.Equal(seven, go.GetComponent<SpriteRenderer>().sprite);
		GameObject row = new GameObject("Row");
		HistoryRow history = row.AddComponent<HistoryRow>();
		// Trigger x is expected to be background width times Offset: 10 × 0.5 = 5, and after
		// rescaling, 4 × 0.5 = 2.
		Transform trigger = Prefabs.Child(row, "Trigger").transform, background = Prefabs.Child(row, "Background").transform;
		background.localScale = new Vector3(10, 1, 1);
		Set(history, "Trigger", trigger);
		Set(history, "Background", background);
		Set(history, "Offset", 0.5f);
		Engine.Step();
		Assert.Equal(5f, trigger.localPosition.x);
		// The sorting order set before the step must survive the UISortingLayer component on the
		// same object.
		Assert.Equal(5, go.GetComponent<SpriteRenderer>().sortingOrder);
		background.localScale = new Vector3(4, 1, 1);
		Engine.Step();
		Assert.Equal(2f, trigger.localPosition.x);
		NoExceptions();
	}

	[Fact]
	public void AFingerBlinksUntilResetThenHides() {
		// The finger is built as an asset and then instantiated, so Awake runs on the copy, where
		// ShouldBlinkOnAwake starts the blinking.
		GameObject prefab = Engine.Asset(() => {
			GameObject go = new GameObject("Finger");
			Prefabs.Child(go, "Mesh", typeof(MeshRenderer));
			Set(go.AddComponent<Finger>(), "ShouldBlinkOnAwake", true);
			return go;
		});
		GameObject finger = (GameObject)UnityEngine.Object.Instantiate(prefab);
		Material material = finger.GetComponentInChildren<MeshRenderer>().material;
		// The timings fix the blink cycle: alpha reaches 0 at 0.3 s, is back to 1 at 0.6 s, and is
		// still cycling at 1.9 s. After Reset, alpha settles at full within 0.2 s and the object
		// is deactivated.
		Engine.Run(0.3f);
		Assert.Equal(0f, material.color.a, 2);
		Engine.Run(0.3f);
		Assert.Equal(1f, material.color.a, 2);
		Engine.Run(1.3f);
		Assert.True(material.color.a < 1f);
		finger.GetComponent<Finger>().Reset();
		Engine.Run(0.2f);
		Assert.Equal(1f, material.color.a, 2);
		Assert.False(finger.activeSelf);
	}

	[Fact]
	public void AScoreEffectTouchingTheDestroyerIsHiddenAndGoesASecondLater() {
		// The destroyer and both candidates sit at the origin, so their colliders overlap; only
		// the object tagged ScoreEffect is acted on.
		new GameObject("Destroyer", typeof(SphereCollider), typeof(Rigidbody), typeof(ScoreDestroyer));
		GameObject effect = new GameObject("Effect", typeof(SphereCollider)), other = new GameObject("Other", typeof(SphereCollider));
		effect.tag = "ScoreEffect";
		Engine.Run(0.1f);
		// Moving to layer 8 is what counts as hidden here. The effect moves there at once and is
		// destroyed about a second later, while the untagged object stays on layer 0 and lives on.
		Assert.Equal(8, effect.layer);
		Assert.Equal(0, other.layer);
		Engine.Run(1f);
		Assert.True(effect == null);
		Assert.False(other == null);
	}

	[Fact]
	public void ButtonsAndMapSpotsPlayTheirSounds() {
		// OnMap skips the tutorial and the start view, so Launch lands on the map, where the level
		// button and scroll view exist.
		Saves.Write(Saves.OnMap);
		Launch();
		Find<Button>("Map/ScrollView/Content/MapLevel001").onClick.Invoke();
		Assert.Contains("SoundManager: played tap", Log);
		// The map's spot plays between 0.2 and 0.6 of its range (0.152 and 0.455 of the scroll).
		ScrollRect scroll = Find<ScrollRect>("Map/ScrollView");
		// 0.1 lies below 0.152, outside the spot's band, so the animation event plays nothing.
		scroll.verticalNormalizedPosition = 0.1f;
		Find<MapSFX>("Map").PlaySFXOnAnimationEvent();
		Assert.DoesNotContain("played waterfall", Log);
		// Both 0.3 and 0.35 are inside the band, yet the sound is counted once: moving within the
		// band does not restart it.
		scroll.verticalNormalizedPosition = 0.3f;
		scroll.verticalNormalizedPosition = 0.35f;
		Assert.Equal(1, Count("played waterfall"));
		Find<MapSFX>("Map").PlaySFXOnAnimationEvent();
		// 0.5 is past 0.455, so the sound stops, and its SFX object is gone after the next frame.
		scroll.verticalNormalizedPosition = 0.5f;
		Assert.Contains("SoundManager: stopped waterfall", Log);
		Engine.Step();
		Assert.Null(GameObject.Find("SFX waterfall"));
	}

	[Fact]
	public void AnObstacleRemovesASphereTouchingItWithItsBody() {
		Open("Level1");
		Play("tap Level1/Orbit1/Ring");
		// The wall's collider sits at (0, -1.5) on Orbit1's path, so the sphere dropped by the tap
		// meets it within two seconds.
		GameObject wall = new GameObject("Wall", typeof(CircleCollider2D), typeof(Obstacle));
		wall.transform.position = new Vector3(0, -1.5f, 0);
		Play("wait 2");
		Assert.Empty(Spheres("Level1/Orbit1"));
		// Removal must also lower the orbit's sphere count and add to the player's destroyed
		// total, not only delete the sphere.
		Assert.Equal(0, Find<Spline>("Level1/Orbit1").CurrentSphereCount);
		Assert.Equal(1, SaveManager.User.SpheresDestroyed);
	}
}
