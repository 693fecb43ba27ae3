/*
 * Scene-level tests for the tutorial, speed calibration and the Orbit component. They drive the
 * game with Play commands that click UI methods, load scenes and wait, then check scene objects,
 * the save file and the Log. The tutorial and calibration tests check where each exit leads, which
 * is the map or the level held in GameStateManager.Instance.Level. The Orbit tests check its
 * initialisation log, that a second instance is destroyed, and that only one view callback runs at
 * a time.
 */
using UnityEngine;
using Xunit;
using OrbitSDK;

public class TutorialTests : LevelWorld {
	[Fact]
	public void TheTutorialPlaysBasicThenScrubAndItsEndSavesAndGoesToTheMap() {
		Launch();
		// On a first launch, OpenMap starts the tutorial rather than the map; the animation events
		// then move it from the basic part to the scrub part.
		Play("click MapSceneManager MapSceneManager.OpenMap @Map", "wait 1",
			"click TutorialView TutorialView.OnAnimationEvent TutorialBasicEnd");
		Assert.Equal("TutorialScrub", Find<Animator>("TutorialView").State);
		Assert.Equal(1f, Find<CanvasGroup>("TutorialView").alpha);
		Play("click TutorialView TutorialView.OnAnimationEvent TutorialScrubEnd", "wait 1");
		// Finishing the scrub part clears NeedsTutorial in the saved file, reports progress once
		// and opens the map.
		Assert.False(Saves.Read().NeedsTutorial);
		Assert.Equal(1, Count("Social: report progress"));
		Assert.NotNull(GameObject.Find("MapSceneManager"));
	}

	[Fact]
	public void TheTutorialGoesToTheChosenLevelAndItsButtonsToALevelTheMapOrCalibration() {
		Launch();
		// With a level chosen, the end of the tutorial starts that level instead of the map.
		GameStateManager.Instance.Level = "Level1";
		Play("load Tutorials", "click TutorialView TutorialView.OnAnimationEvent TutorialScrubEnd", "wait 2");
		Assert.Equal(GameState.STARTED, State);
		Assert.NotNull(GameObject.Find("Level1"));
		Play("load Tutorials", "click TutorialView TutorialView.GoToLevel 2", "wait 2");
		Assert.Equal("Level2", GameStateManager.Instance.Level);
		Assert.NotNull(GameObject.Find("Level2"));
		Play("load Tutorials", "click TutorialView TutorialView.GotoCalibration", "wait 1");
		Assert.NotNull(GameObject.Find("CalibrationView"));
		Play("load Tutorials", "click TutorialView TutorialView.GoToMap", "wait 1");
		Assert.NotNull(GameObject.Find("MapSceneManager"));
		Assert.False(SaveManager.User.ShowStartView);
		Play("load Tutorials");
		// With PlayFullSequence off, the end of the basic part hides the view and leaves the
		// animator with no state instead of moving on to the scrub part.
		Find<TutorialView>("TutorialView").PlayFullSequence = false;
		Play("click TutorialView TutorialView.OnAnimationEvent TutorialBasicEnd");
		Assert.Equal(0f, Find<CanvasGroup>("TutorialView").alpha);
		Assert.Null(Find<Animator>("TutorialView").State);
	}
}

public class CalibrationTests : LevelWorld {
	[Fact]
	public void CalibrationStepsTheSpeedSavesItAndReturnsToTheMap() {
		Launch();
		Play("load Calibration", "wait 1");
		// Each AddCalibration raises the speed by 0.2 and applies it at once as textureScale to
		// every vector shape.
		Assert.Equal("Speed: 3.00", Text("CalibrationView/Speed"));
		Play("click CalibrationView CalibrationView.AddCalibration");
		Assert.Equal("Speed: 3.20", Text("CalibrationView/Speed"));
		Assert.All(UnityEngine.Object.FindObjectsOfType<VectorBase>(), shape => Assert.Equal(3.2f, shape.GetLine().textureScale, 3));
		Play("click CalibrationView CalibrationView.EndCalibration", "wait 1");
		User saved = Saves.Read();
		Assert.True(saved.hasBeenCalibrated);
		Assert.Equal(3.2f, saved.textureScale, 3);
		Assert.NotNull(GameObject.Find("MapSceneManager"));
	}

	[Fact]
	public void CalibrationShowsArrowsKeepsTheSpeedWithinOneAndTwentyAndReturnsToTheLevelItCameFrom() {
		Launch();
		GameStateManager.Instance.Level = "Level2";
		Play("load Calibration", "wait 1");
		Assert.Equal(GameState.STARTED, State);
		// Calibration shows Level1's orbit with its arrow scaled down and moving and its drop
		// point removed, while the chosen Level2 is where EndCalibration returns.
		Follower arrow = Find<Follower>("Level1/Orbit1/Arrow");
		Assert.Equal(new Vector3(0.15f, 0.7f, 1), arrow.transform.localScale);
		Assert.Null(GameObject.Find("Level1/Orbit1/DropPoint"));
		Vector3 at = arrow.transform.position;
		Play("wait 0.5");
		Assert.NotEqual(at, arrow.transform.position);
		// Twelve steps down from 3.2 would reach 0.8, but the speed stops at 1.00; a hundred steps
		// up stop at 20.00.
		for(int i = 0; i < 12; i++)
			Play("click CalibrationView CalibrationView.SubCalibration");
		Assert.Equal("Speed: 1.00", Text("CalibrationView/Speed"));
		for(int i = 0; i < 100; i++)
			Play("click CalibrationView CalibrationView.AddCalibration");
		Assert.Equal("Speed: 20.00", Text("CalibrationView/Speed"));
		Play("click CalibrationView CalibrationView.EndCalibration", "wait 2");
		Assert.Equal("Level2", GameStateManager.Instance.Level);
		Assert.NotNull(GameObject.Find("Level2"));
	}
}

public class OrbitTests : LevelWorld {
	[Fact]
	public void OrbitInitialisesWithItsPlatformsKeysAndHandsOnTheViewsStatus() {
		// The first key is the one logged as passed to initialisation. The keys are put back in
		// finally, so later tests see the defaults even if AddComponent throws.
		Orbit.SettingsGA.gameKey = new[] { "android-key", "ios-key" };
		try {
			new GameObject("Orbit").AddComponent<Orbit>();
		} finally {
			Orbit.SettingsGA.gameKey = new[] { "", "" };
		}
		Assert.Contains("configureOrbitWrapperVersion(orbit_unity_mvp 1.0)", Log);
		Assert.Contains("initializeOrbit(android-key, ***)", Log);
		int status = 0;
		// The callback is expected to receive status 1 right after initialisation.
		Orbit.ShowOrbit(s => status = s);
		Assert.Equal(1, status);
	}

	[Fact]
	public void OnlyOneOrbitLivesAndASecondViewWaitsUntilTheFirstHasFinished() {
		Launch();
		GameObject first = GameObject.Find("Orbit"), second = new GameObject("Orbit2");
		second.AddComponent<Orbit>();
		Engine.Step();
		// The duplicate is destroyed by the next frame, and the first Orbit survives loading
		// another scene.
		Assert.True(second == null);
		Assert.Contains("Warning: Destroying dublicate", Log);
		Play("load Map");
		Assert.False(first == null);
		int calls = 0;
		// The nested call comes while the first view is still running, so it is refused with a
		// warning and calls stays 1 instead of 11.
		Orbit.ShowOrbit(status => {
			calls++;
			Orbit.ShowOrbit(inner => calls += 10);
		});
		Assert.Equal(1, calls);
		Assert.Contains("Warning: Orbit view already in progress", Log);
		// After the parameterless call, a new view with a callback runs it again, which brings
		// calls to 2.
		Orbit.ShowOrbit();
		Orbit.ShowOrbit(status => calls++);
		Assert.Equal(2, calls);
	}
}
