/*
 * Plays levels end to end in the game scene. TestLevels adds extra layouts. LevelWorld opens a
 * level the way the map does and reads the HUD, the save and the log. GameTests drives taps,
 * holds, waits and button clicks through Play, then checks game state, saved results, views and
 * logged sound, ad and recording lines. Open applies an optional change to the save after Launch
 * and before the level loads, so a test can start a level with, for example, a set number of
 * coins.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Extra level layouts (input, like host/Levels.cs) for crashes, obstacles, destruction and moving orbits.
/// </summary>
static class TestLevels {
	/// <summary>
	/// The Levels.Root, Levels.Orbit and Block calls run only when a registered lambda is invoked,
	/// which the tests reach by loading the level of that name.
	/// </summary>
	public static void Register() {
		// One circle with an obstacle at its bottom, and an obstacle orbit around it.
		Engine.RegisterScene("Level11", () => {
			Transform level = Levels.Root("Level11", 1, 0, 0);
			Levels.Orbit(level, "Orbit1", SplineType.CIRCLE, ShapeDirection.UP, 2f, 2f);
			Levels.Orbit(level, "Orbit2", SplineType.CIRCLE, ShapeDirection.UP, 4f, 2f);
			level.Find("Orbit2").GetComponent<Spline>().IsObstacle = true;
			// The crash tests expect every sphere dropped on Orbit1 to reach this block and crash
			// within about 1.5 seconds.
			Block(level, new Vector3(0, -2, 0));
		});
		// Done when one sphere has orbited; the inner circle's bottom is blocked.
		Engine.RegisterScene("Level12", () => {
			Transform level = Levels.Root("Level12", 1, 0, 1);
			Levels.Orbit(level, "Orbit1", SplineType.CIRCLE, ShapeDirection.UP, 2f, 2f);
			Levels.Orbit(level, "Orbit2", SplineType.CIRCLE, ShapeDirection.UP, 4f, 2f);
			// This is the same block as in Level11 but with no obstacle orbit, so Orbit2 gives a
			// crash-free run; the stars test switches between the two orbits to get 2 or 3 stars.
			Block(level, new Vector3(0, -2, 0));
		});
		// Two circles, two spheres each.
		Engine.RegisterScene("Level13", () => {
			Transform level = Levels.Root("Level13", 2, 0, 0);
			Levels.Orbit(level, "Orbit1", SplineType.CIRCLE, ShapeDirection.UP, 1.5f, 2f);
			Levels.Orbit(level, "Orbit2", SplineType.CIRCLE, ShapeDirection.UP, 3.5f, 2f);
		});
		// As Level1, but a sphere goes after two orbits.
		Engine.RegisterScene("Level14", () => {
			Transform level = Levels.Root("Level14", 1, 0, 0);
			// With two orbits needed, a sphere's counter reads 2 when dropped and 1 after about
			// 3.3 seconds, and the sphere is gone about 6.8 seconds after the drop.
			level.GetComponent<Level>().OrbitsBeforeDestruction = 2;
			Levels.Orbit(level, "Orbit1", SplineType.CIRCLE, ShapeDirection.UP, 1.5f, 2f);
			Levels.Orbit(level, "Orbit2", SplineType.CIRCLE, ShapeDirection.UP, 3.5f, 2f);
		});
		// A circle gliding up and down.
		Engine.RegisterScene("Level15", () => {
			Transform level = Levels.Root("Level15", 1, 0, 1);
			Levels.Orbit(level, "Orbit1", SplineType.CIRCLE, ShapeDirection.UP, 1.5f, 2f);
			Spline spline = level.Find("Orbit1").GetComponent<Spline>();
			// This is the level where the orbit's own transform moves, which the hold test needs
			// so it can see the orbit stop and start again along with its sphere.
			spline.IsLinear = true;
			spline.DestinationPosition = new Vector3(0, 3, 0);
			spline.Curve = new AnimationCurve(new Keyframe(0, 0.05f), new Keyframe(1, 0.05f));
		});
		// Its settings turn up two frames after its orbit.
		Engine.RegisterScene("Level19", () => {
			GameObject root = new GameObject("Level19");
			// The root can be found by its tag at once, but its Level component, and with it
			// SphereCount 1, exists only after both deferred steps have run.
			root.tag = "Level";
			Levels.Orbit(root.transform, "Orbit1", SplineType.CIRCLE, ShapeDirection.UP, 1.5f, 2f);
			Engine.Later(() => Engine.Later(() => root.AddComponent<Level>().SphereCount = 1));
		});
	}

	/// <summary>
	/// Builds an obstacle: a sprite for its look, the Obstacle tag, and a sphere collider of radius
	/// 0.3 centred on the given world position. The grey colour that the tests check is not set
	/// here.
	/// </summary>
	static void Block(Transform level, Vector3 at) {
		GameObject block = new GameObject("Block", typeof(SpriteRenderer), typeof(SphereCollider));
		block.tag = "Obstacle";
		// Assigning transform.position sets a world position, so parenting first does not shift
		// the block away from the given point.
		block.transform.parent = level;
		block.transform.position = at;
		block.GetComponent<SphereCollider>().radius = 0.3f;
	}
}

/// <summary>
/// A world that plays levels: opened as the map's level view opens them, then tapped as a player taps.
/// </summary>
public abstract class LevelWorld : World {
	/// <summary>
	/// Set by Enter and read by HudStars, so HudStars works only after a level has been entered.
	/// </summary>
	CollectionView _hudStars;

	protected LevelWorld() {
		// xUnit builds a new instance of the test class for every test, so the scenes are
		// registered again before each test.
		TestLevels.Register();
	}

	/// <summary>Launches (the save changed first, if asked), then enters the level.</summary>
	protected void Open(string id, Action<User> change = null) {
		Launch();
		// The change edits the save that Launch has already loaded and runs before the level reads
		// it.
		change?.Invoke(SaveManager.User);
		Enter(id);
	}

	/// <summary>Chooses the level and loads the Game scene, then waits until the level runs.</summary>
	protected void Enter(string id) {
		GameStateManager.Instance.Level = id;
		// The StarCounter is looked up after the load, so the star counter found is the one in the
		// newly loaded Game scene.
		Application.LoadLevel("Game");
		// The lit stars get a colour of their own, so that the HUD can be read.
		_hudStars = Find<CollectionView>("HUDView/StarCounter");
		_hudStars.ActiveColor = new Color32(255, 0, 0, 255);
		// Two seconds lets the level finish starting, so tests can assert GameState.STARTED right
		// after Enter.
		Play("wait 2");
	}

	protected int HudStars {
		// Lit stars take ActiveColor, which is pure red with a green value of 0, so counting
		// images whose green channel is 0 gives the number of lit stars: 3 on a full HUD, 2 after
		// one crash. Passing true includes inactive images in the search.
		get { return _hudStars.GetComponentsInChildren<Image>(true).Count(image => image.color.g == 0); }
	}

	protected static GameState State {
		get { return GameStateManager.Instance.State; }
	}

	protected static Lvl Saved(string id) {
		return SaveManager.User.GetLevel(id);
	}

	protected static Spherical[] Spheres(string orbit) {
		// Dropped spheres sit under their orbit in the hierarchy, so an empty array means no
		// sphere is left on that orbit.
		return Commands.Find(orbit).GetComponentsInChildren<Spherical>();
	}

	/// <summary>The log holds these lines in this order.</summary>
	protected void InOrder(params string[] lines) {
		int at = 0;
		foreach(string line in lines) {
			// Each search starts at the index of the previous match, so the lines must appear in
			// the log in the given order. A missing or out-of-order line fails with that line as
			// the message.
			at = Log.IndexOf(line, at);
			Assert.True(at >= 0, line);
		}
	}

	protected void NoExceptions() {
		Assert.DoesNotContain("Exception", Log);
	}

	/// <summary>The device's activity indicator was started last, not stopped.</summary>
	protected bool Spinning {
		// If neither line has been logged, both indices are -1 and the indicator counts as off.
		get { return Log.LastIndexOf("activity indicator on") > Log.LastIndexOf("activity indicator off"); }
	}
}

/// <summary>Hears one event name of the loaded scene and keeps the data of the last one.</summary>
class Listener : IEventListener {
	/// <summary>
	/// Only the data of the latest event is kept; data that is not a Hashtable leaves Last null.
	/// </summary>
	public Hashtable Last;

	public Listener(string name) {
		// Registers with the EventManager of whatever scene is loaded now, so a Listener for the
		// game must be created after Enter.
		EventManager.instance.AddListener(this, name);
	}

	bool IEventListener.HandleEvent(IEvent evt) {
		Last = evt.GetData() as Hashtable;
		return true;
	}
}

public class GameTests : LevelWorld {
	[Fact]
	public void ALevelStartsWithItsOrbitsReadyThreeStarsAndItsTimeBar() {
		Open("Level2");
		Assert.Equal(GameState.STARTED, State);
		Assert.Equal(3, HudStars);
		Slider bar = Find<Slider>("HUDView/TimeBar");
		Assert.True(bar.gameObject.activeSelf);
		// Level2's time bar is visible from the start with a maximum of 20 seconds.
		Assert.Equal(20f, bar.maxValue);
		Spline orbit = Find<Spline>("Level2/Orbit1");
		Assert.True(orbit.IsActive);
		// The drop point sits a quarter of the way along the orbit's line, at parameter 0.25 of
		// GetPoint3D01.
		Assert.Equal(orbit.Vector.GetLine().GetPoint3D01(0.25f), Find<DropPoint>("Level2/Orbit1/DropPoint").transform.position);
		NoExceptions();
	}

	[Fact]
	public void AnUnknownLevelShowsTheLoadingFailedNotificationAndReturnsToTheMap() {
		// Level99 is not a registered scene, so the load fails and the game goes back to the map
		// without a game controller.
		Open("Level99");
		Assert.Contains("Notification: The level could not be loaded.", Log);
		Assert.NotNull(GameObject.Find("MapSceneManager"));
		Assert.Null(GameObject.Find("_GameController"));

		// A level whose settings are found on the retry starts as well.
		Enter("Level19");
		// Level19 gets its Level component only two deferred steps after loading, yet it still
		// reaches STARTED within Enter's two second wait.
		Assert.Equal(GameState.STARTED, State);
		Assert.NotNull(Find<DropPoint>("Level19/Orbit1/DropPoint"));
	}

	[Fact]
	public void ATapOnAnOrbitDropsASphereThatFollowsTheOrbitsShape() {
		Open("Level1");
		Play("tap Level1/Orbit1/Ring");
		Spherical sphere = Spheres("Level1/Orbit1").Single();
		// One tap makes one sphere, which is counted both on the orbit and in the save's
		// SpheresCreated.
		Assert.Equal(1, Find<Spline>("Level1/Orbit1").CurrentSphereCount);
		Assert.Equal(1, SaveManager.User.SpheresCreated);
		Assert.Contains("SoundManager: played add_sphere", Log);
		Vector3 before = sphere.transform.position;
		for(int i = 0; i < 10; i++) {
			Play("wait 0.1");
			// At every 0.1 second step the sphere stays 1.5 from the origin, to two decimals, so
			// it keeps to the circle of Orbit1.
			Assert.Equal(1.5f, sphere.transform.position.magnitude, 2);
		}
		// Over the whole second it moves more than 0.5 from where it was dropped, so it is not
		// standing still.
		Assert.True((sphere.transform.position - before).magnitude > 0.5f);
	}

	[Fact]
	public void EachCollisionCostsAStarAndTheThirdFailsTheLevel() {
		Open("Level11");
		// 1.5 seconds is enough for the sphere to reach the block under Orbit1 and crash, which
		// removes it from the orbit.
		Play("tap Level11/Orbit1/Ring", "wait 1.5");
		Assert.Equal(2, GameStateManager.Instance.Crashes);
		Assert.Equal(2, HudStars);
		Assert.Equal(1, Count("SoundManager: played sphere_crash"));
		Assert.Empty(Spheres("Level11/Orbit1"));
		Play("tap Level11/Orbit1/Ring", "wait 1.5");
		Assert.Equal(1, HudStars);
		Assert.Equal(GameState.STARTED, State);
		// After the third crash the lit stars have gone 3, 2, 1, and the level fails with 0 stars
		// saved and all three spheres counted as destroyed.
		Play("tap Level11/Orbit1/Ring", "wait 2");
		Assert.Equal(GameState.FAILED, State);
		Assert.Equal("Level 11 failed", Text("LevelFailedView/Title"));
		Assert.Equal(0, Saved("Level11").Stars);
		Assert.Equal(3, SaveManager.User.SpheresDestroyed);
		Assert.Contains("SoundManager: played level_failed", Log);
	}

	[Fact]
	public void HoldingASphereHaltsItAndItsOrbitUntilReleased() {
		Open("Level15");
		// Holding after half a second grabs the sphere while both it and its orbit are moving.
		Play("tap Level15/Orbit1/Ring", "wait 0.5", "hold Level15/Orbit1/Spherical");
		Transform sphere = Spheres("Level15/Orbit1").Single().transform, orbit = Commands.Find("Level15/Orbit1").transform;
		Vector3 at = sphere.position, orbitAt = orbit.position;
		Play("wait 1");
		// During a full second of holding, both the sphere and the gliding orbit stay exactly
		// where they were.
		Assert.Equal(at, sphere.position);
		Assert.Equal(orbitAt, orbit.position);
		Play("release", "wait 0.5");
		Assert.NotEqual(at, sphere.position);
		Assert.NotEqual(orbitAt, orbit.position);
	}

	[Fact]
	public void PauseStopsTheLevelResumeGoesOnRestartReloadsAndBackGoesToTheMap() {
		Open("Level1");
		// A sphere is already moving when Pause is clicked, so a position that stays unchanged
		// shows that the game is paused.
		Play("tap Level1/Orbit1/Ring", "wait 0.5", "click _SceneManager GameSceneManager.PauseGame");
		Transform sphere = Spheres("Level1/Orbit1").Single().transform;
		Vector3 at = sphere.position;
		Play("wait 1");
		Assert.Equal(GameState.PAUSED, State);
		Assert.Equal(at, sphere.position);
		// Pausing brings the menu view in from the top, and Resume lets the sphere move again.
		Assert.Contains("InFromTop", Find<Animator>("MenuView").Triggers);
		Play("click _SceneManager GameSceneManager.ResumeGame", "wait 0.5");
		Assert.Equal(GameState.STARTED, State);
		Assert.NotEqual(at, sphere.position);
		// Restart reloads Level1 with no spheres, and the level starts again.
		Play("click _SceneManager GameSceneManager.RestartLevel", "wait 2");
		Assert.Empty(Spheres("Level1/Orbit1"));
		Assert.Equal(GameState.STARTED, State);
		// ShowOrbitAds goes back to the map. With only Level1 open, no interstitial is shown;
		// compare BackToTheMapShowsAnInterstitialAfterLevelFive.
		Play("click _SceneManager GameSceneManager.ShowOrbitAds", "wait 1");
		Assert.NotNull(GameObject.Find("MapSceneManager"));
		Assert.Equal(0, Count("SponsorPay: interstitial shown"));
	}

	[Fact]
	public void SkippingWithCoinsCostsTheLevelNumberAndShowsTheSkippedModal() {
		// Skipping costs the level number in coins: 15 - 12 = 3 left after skipping Level12.
		Open("Level12", user => user.Coins = 15);
		Play("click SkipLevelView SkipLevelView.ShowSkipView true", "click SkipLevelView SkipLevelView.SkipLevel", "wait 1");
		Assert.Equal(3, SaveManager.User.Coins);
		Assert.False(Saved("Level12").Locked);
		Assert.Equal("Level 12 skipped", Text("LevelSkippedView/Title"));
		// Saves.Read checks the stored save as well as the in-memory user, so the three stars from
		// the skip have been written.
		Assert.Equal(3, Saves.Read().GetLevel("Level12").Stars);
	}

	[Fact]
	public void TheMultiplierVideoStartsThreeHoursOfTripledCoins() {
		Launch();
		// The multiplier video is watched on the map, before the level is entered.
		Play("click MultiplierNotificationView MultiplierNotificationView.WatchVideoForMultiplier", "wait 1");
		Assert.True(RewardAdsManager.Instance.IsMultiplierActive());
		Enter("Level1");
		// The Listener is created after Enter so that it hears the game scene's multiplier timer
		// events.
		Listener timer = new Listener("MultiplierAvailabilityEvent");
		Play("tap Level1/Orbit1/Ring", "wait 0.5", "tap Level1/Orbit2/Ring", "wait 8");
		Assert.True((bool)timer.Last["IsMultiplierActive"]);
		// The timer shows three hours, or 2:59 if a second has already passed.
		Assert.Contains((string)timer.Last["time"], new[] { "3:00", "2:59" });
		// Level1 pays 3 coins for 3 stars, tripled by the multiplier to 9.
		Assert.Equal(9, SaveManager.User.Coins);
		Assert.True(Commands.Find("LevelCompletedView/Cat").activeSelf);
	}

	[Fact]
	public void ReplaysAreRecordedPausedStoppedSharedWatchedAndHelpIsShown() {
		Open("Level1");
		// Pauses and resumes before any sphere is dropped, shares, completes Level1 in 8 seconds,
		// then asks for the replay and for help. InOrder checks that the recording stops before
		// the replay plays.
		Play("click _SceneManager GameSceneManager.PauseGame", "click _SceneManager GameSceneManager.ResumeGame",
			"click _SceneManager GameSceneManager.Share Everyplay",
			"tap Level1/Orbit1/Ring", "wait 0.5", "tap Level1/Orbit2/Ring", "wait 8",
			"click LevelCompletedView LevelCompletedView.WatchReplay", "click LevelFailedView LevelFailedView.GetLevelHelp");
		InOrder("Everyplay: recording started", "Everyplay: recording paused", "Everyplay: recording resumed",
			"Everyplay: metadata level = 1", "Everyplay: sharing the last recording", "Everyplay: recording stopped",
			"Everyplay: playing the last recording", "Everyplay: showing page /feed/game");
	}

	// Rules of starting, dropping and completing.

	[Fact]
	public void ObstaclesAreGreyAndAnObstacleOrbitTakesNoSphere() {
		Open("Level11");
		// Obstacle blocks are drawn grey, with 137 on each colour channel.
		Assert.Equal(new Color32(137, 137, 137, 255), (Color32)Find<SpriteRenderer>("Level11/Block").material.color);
		Spline obstacle = Find<Spline>("Level11/Orbit2");
		Assert.Null(obstacle.DropPointGreenDot);
		Play("tap Level11/Orbit2/Ring");
		Assert.Equal(0, obstacle.CurrentSphereCount);
		// Tapping an obstacle orbit does nothing at all, not even the error sound.
		Assert.Equal(0, Count("SoundManager: played"));
	}

	[Fact]
	public void TheOrbitJustUsedCannotTakeTheNextSphereWhileAnotherCan() {
		Open("Level13");
		// The second tap on Orbit1, a second later, is refused because Orbit1 was the last orbit
		// to take a sphere.
		Play("tap Level13/Orbit1/Ring", "wait 1", "tap Level13/Orbit1/Ring");
		Assert.Equal(1, Find<Spline>("Level13/Orbit1").CurrentSphereCount);
		// Once Orbit2 has taken a sphere, Orbit1 may take its second one.
		Play("tap Level13/Orbit2/Ring", "wait 1", "tap Level13/Orbit1/Ring");
		Assert.Equal(2, Find<Spline>("Level13/Orbit1").CurrentSphereCount);
		Assert.Equal(1, Find<Spline>("Level13/Orbit2").CurrentSphereCount);
	}

	[Fact]
	public void AFullOrbitOrAnOccupiedDropAreaPlaysTheErrorSound() {
		Open("Level2");
		// Two taps at once: the first sphere is still in the drop area, so the second tap plays
		// the error sound.
		Play("tap Level2/Orbit1/Ring", "tap Level2/Orbit1/Ring");
		Assert.Equal(1, Count("SoundManager: played error"));
		// After waiting, the third tap fills Orbit1 to two spheres. The fourth tap is refused
		// because the orbit is full, which makes a second error.
		Play("wait 1.5", "tap Level2/Orbit1/Ring", "wait 1", "tap Level2/Orbit1/Ring");
		Assert.Equal(2, Count("SoundManager: played error"));
		Assert.Equal(2, Find<Spline>("Level2/Orbit1").CurrentSphereCount);
	}

	[Fact]
	public void ASphereDestroyedInsideTheDropAreaFreesItHoweverOftenItEntered() {
		Open("Level2");
		Play("tap Level2/Orbit1/Ring", "hold Level2/Orbit1/Spherical");
		Spherical sphere = Spheres("Level2/Orbit1").Single();
		DropArea area = Find<DropArea>("Level2/Orbit1/DropArea");
		// Held back in the area with a second collider, the sphere is heard entering twice.
		sphere.transform.position = area.transform.position;
		sphere.gameObject.AddComponent<SphereCollider>();
		Play("wait 0.1");
		// The sphere is destroyed while still in the area, after two enter events have been
		// counted for it.
		sphere.DestroySphere();
		Play("wait 1");
		// One second later the area accepts drops again, despite the double entry.
		Assert.True(area.CanDrop());
	}

	[Fact]
	public void WithoutSpheresToCompleteEveryOrbitMustBeFullAndEachSphereOrbited() {
		Open("Level13");
		// Level13 needs two spheres on each orbit. After one round each sphere has orbited once,
		// but the orbits are only half full, so the level goes on.
		Play("tap Level13/Orbit1/Ring", "wait 0.5", "tap Level13/Orbit2/Ring", "wait 4");
		Assert.All(Spheres("Level13"), sphere => Assert.Equal(1, sphere.OrbitCount));
		Assert.Equal(GameState.STARTED, State);
		// Filling both orbits is not enough on its own: the new spheres must orbit too, which
		// happens within the next three seconds here.
		Play("tap Level13/Orbit1/Ring", "wait 0.5", "tap Level13/Orbit2/Ring", "wait 1");
		Assert.Equal(GameState.STARTED, State);
		Play("wait 3");
		Assert.Equal(GameState.FINISHED, State);
	}

	[Fact]
	public void ASphereShowsItsOrbitsLeftAndGoesAfterOrbitsBeforeDestruction() {
		Open("Level14");
		Play("tap Level14/Orbit1/Ring");
		Spherical sphere = Spheres("Level14/Orbit1").Single();
		// The counter shows the orbits left before destruction: 2 at the drop and 1 after about
		// 3.3 seconds.
		Assert.Equal("2", sphere.Counter.text);
		Play("wait 3.3");
		Assert.Equal("1", sphere.Counter.text);
		Play("wait 3.5");
		// About 6.8 seconds after the drop the sphere is gone and its orbit is free. It counts
		// once as destroyed and does not end the level.
		Assert.Empty(Spheres("Level14/Orbit1"));
		Assert.Equal(0, Find<Spline>("Level14/Orbit1").CurrentSphereCount);
		Assert.Equal(1, SaveManager.User.SpheresDestroyed);
		Assert.Equal(GameState.STARTED, State);
		// Orbit1 accepts a sphere again once Orbit2 has taken one, so the last-used-orbit rule
		// still holds after a sphere is destroyed.
		Play("tap Level14/Orbit2/Ring", "tap Level14/Orbit1/Ring");
		Assert.Single(Spheres("Level14/Orbit1"));
	}

	// Stars, coins and failure.

	[Fact]
	public void StarsFollowCollisionsCoinsPayOnlyNewStarsAndOnlyBetterResultsAreKept() {
		Open("Level12");
		// First run: one crash on Orbit1, then a clean sphere on Orbit2, finishing with 2 stars
		// and 2 coins.
		Play("tap Level12/Orbit1/Ring", "wait 1.5", "tap Level12/Orbit2/Ring", "wait 5");
		Assert.Equal(GameState.FINISHED, State);
		Assert.Equal(2, Saved("Level12").Stars);
		Assert.Equal(2, SaveManager.User.Coins);
		// GetComponentsInChildren also returns the Stars transform itself, hence Skip(1); of the
		// children, only the one named 0-2 is active.
		Assert.Equal(new[] { "0-2" }, Commands.Find("LevelCompletedView/Stars").GetComponentsInChildren<Transform>().Skip(1).Where(t => t.gameObject.activeSelf).Select(t => t.name));
		// For a 2 coin win, only the second coin indicator, Gained2, is switched on.
		Assert.Equal(new[] { false, true, false }, new[] { 1, 2, 3 }.Select(i => Commands.Find("LevelCompletedView/Coins/Gained" + i).activeSelf));
		float time = Saved("Level12").PlayTime;
		// Second run, with no crash: 3 stars, but only the one new star is paid, so 2 + 1 = 3
		// coins. This quicker run's play time replaces the old one.
		Play("click _SceneManager GameSceneManager.RestartLevel", "wait 2", "tap Level12/Orbit2/Ring", "wait 5");
		Assert.Equal(3, Saved("Level12").Stars);
		Assert.Equal(3, SaveManager.User.Coins);
		float best = Saved("Level12").PlayTime;
		Assert.True(best < time);
		// The third run repeats the crash. Its 2 stars do not replace 3, no coins are paid, and
		// the best play time is kept.
		Play("click _SceneManager GameSceneManager.RestartLevel", "wait 2", "tap Level12/Orbit1/Ring", "wait 1.5", "tap Level12/Orbit2/Ring", "wait 5");
		Assert.Equal(GameState.FINISHED, State);
		Assert.Equal(3, Saved("Level12").Stars);
		Assert.Equal(3, SaveManager.User.Coins);
		Assert.Equal(best, Saved("Level12").PlayTime);
		// The coin total of 3 is in the stored save as well.
		Assert.Equal(3, Saves.Read().Coins);
	}

	[Fact]
	public void ABonusLevelGivesThreeStarsAndNoCoins() {
		Open("Bonus1");
		Play("tap Bonus1/Orbit1/Ring", "wait 0.5", "tap Bonus1/Orbit2/Ring", "wait 8");
		Assert.Equal(GameState.FINISHED, State);
		Assert.Equal(3, Saved("Bonus1").Stars);
		Assert.Equal(0, SaveManager.User.Coins);
		Assert.Equal("Bonus level 1 cleared!", Text("LevelCompletedView/Title"));
	}

	[Fact]
	public void TheTimeBarDrainsFromTheFirstSphereAndItsEndFailsTheLevel() {
		Open("Level2");
		// With no sphere dropped yet, the bar stays at 20 even after three seconds.
		Play("wait 3");
		Assert.Equal(20f, Find<Slider>("HUDView/TimeBar").value);
		Play("tap Level2/Orbit1/Ring", "wait 5");
		// Five seconds after the first sphere the bar reads 15, checked to the nearest whole
		// number.
		Assert.Equal(15f, Find<Slider>("HUDView/TimeBar").value, 0);
		Play("wait 14");
		// 19 seconds after the first sphere the level is still going; by 21 seconds the 20 second
		// bar has run out and the level has failed.
		Assert.Equal(GameState.STARTED, State);
		Play("wait 2");
		Assert.Equal(GameState.FAILED, State);
		Assert.Equal("Level 2 failed", Text("LevelFailedView/Title"));
	}

	// Skips and ads.

	[Fact]
	public void ASkipIsRefusedWhenShortOfCoinsOrWhenTheLevelHasThreeStars() {
		// 11 coins is one short of the 12 that Level12 costs.
		Open("Level12", user => user.Coins = 11);
		Play("click SkipLevelView SkipLevelView.ShowSkipView true");
		// The yes button is disabled, and even a direct SkipLevel call changes no coins, stars or
		// state.
		Assert.False(Find<Button>("SkipLevelView/YesButton").enabled);
		Assert.Equal("Skip level 12? Level 12 counts as cleared.", Text("SkipLevelView/Cost"));
		Play("click SkipLevelView SkipLevelView.SkipLevel", "wait 1");
		Assert.Equal(11, SaveManager.User.Coins);
		Assert.Equal(0, Saved("Level12").Stars);
		Assert.Equal(GameState.STARTED, State);
		// With enough coins, a level that already has three stars still cannot be skipped.
		SaveManager.User.Coins = 20;
		Saved("Level12").Stars = 3;
		Play("click SkipLevelView SkipLevelView.SkipLevel", "wait 1");
		Assert.Equal(20, SaveManager.User.Coins);
		Assert.Equal(GameState.STARTED, State);
	}

	[Fact]
	public void AFinishedVideoOnTheFailedModalSkipsTheLevel() {
		Open("Level11");
		// Three crashes fail Level11 and bring up the failed modal with its skip and video group.
		Play("tap Level11/Orbit1/Ring", "wait 1.5", "tap Level11/Orbit1/Ring", "wait 1.5", "tap Level11/Orbit1/Ring", "wait 2");
		Assert.True(Commands.Find("LevelFailedView/SkipAndVideoGroup").activeSelf);
		// A video closed early skips nothing, and the indicator stops.
		Find<LevelFailedView>("LevelFailedView").WatchVideoAds();
		Assert.True(Spinning);
		// CLOSE_ABORTED ends the video early. One engine step later the indicator is off, and the
		// level is still failed.
		RewardAdsManager.Instance.OnMBEResultReceived("CLOSE_ABORTED");
		Engine.Step();
		Assert.False(Spinning);
		Assert.Equal(GameState.FAILED, State);
		Play("wait 0.5");
		// A positive brand engage response makes a video available, so the next click plays it
		// through and skips the level.
		RewardAdsManager.Instance.OnSPBrandEngageResponseReceived(true);
		Play("click LevelFailedView LevelFailedView.WatchVideoAds", "wait 1");
		Assert.Equal("Level 11 skipped", Text("LevelSkippedView/Title"));
		Assert.Equal(3, Saved("Level11").Stars);
		Assert.False(Saved("Level11").Locked);
		// The skip video is used up after one skip.
		Assert.False(RewardAdsManager.Instance.IsSkipVideoAdsAvailable());
	}

	[Fact]
	public void BackToTheMapShowsAnInterstitialAfterLevelFiveUnlessAdsAreRemoved() {
		// Take(6) unlocks the first six normal levels, past level five, which is the point after
		// which interstitials appear.
		Open("Level1", user => user.GetNormalLevels().Take(6).ToList().ForEach(level => level.Locked = false));
		Play("click _SceneManager GameSceneManager.ShowOrbitAds", "wait 2");
		Assert.Equal(1, Count("SponsorPay: interstitial shown"));
		Assert.NotNull(GameObject.Find("MapSceneManager"));
		// After the interstitial, the save's ShowOrbitOrInterstitial is true.
		Assert.True(SaveManager.User.ShowOrbitOrInterstitial);
		// With RemoveAds set, going back shows no second interstitial: the count stays at 1.
		SaveManager.User.RemoveAds = true;
		Enter("Level1");
		Play("click _SceneManager GameSceneManager.ShowOrbitAds", "wait 1");
		Assert.Equal(1, Count("SponsorPay: interstitial shown"));
		Assert.NotNull(GameObject.Find("MapSceneManager"));
	}
}
