/*
 * Starts the app from a cold launch and checks the managers it creates, a full play of Level1
 * reached through the map and tutorial, the sound toggles, the back key on the map and in the
 * game, and which language is chosen from the save and the device culture.
 */
using System.Globalization;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LaunchTests : World {
	[Fact]
	public void PlayingLevel1FromTheMapCompletesItWithThreeStars() {
		Launch();
		// The tutorial's animation events are sent by hand, so the map moves past the tutorial;
		// then Level1 is started from its map node.
		Play("click MapSceneManager MapSceneManager.OpenMap @Map", "wait 1",
			"click TutorialView TutorialView.OnAnimationEvent TutorialBasicEnd",
			"click TutorialView TutorialView.OnAnimationEvent TutorialScrubEnd", "wait 1",
			"click Map/ScrollView/Content/MapLevel001 MapLevelView.ShowLevelStartView", "wait 3",
			"tap Level1/Orbit1/Ring", "wait 0.5", "tap Level1/Orbit2/Ring", "wait 8");
		Lvl level1 = SaveManager.User.GetLevel("Level1");
		Assert.Equal(3, level1.Stars);
		Assert.False(level1.Locked);
		// The two taps plus the waits put the play time between 3 and 8 seconds.
		Assert.InRange(level1.PlayTime, 3f, 8f);
		Assert.Equal(3, SaveManager.User.Coins);
		Assert.Equal(GameState.FINISHED, GameStateManager.Instance.State);
		Assert.Equal("Level 1 cleared!", Text("LevelCompletedView/Title"));
		Assert.Contains("0-3", Find<Animator>("LevelCompletedView").Triggers);
		// The last sphere moves to the centre and grows; the others go on arrival.
		Spherical last = Object.FindObjectsOfType<Spherical>().Single();
		// One sphere is left at the end; it rests at (0, 5.5, 0) with scale 25, and Orbit1 is
		// gone.
		Assert.Equal(new Vector3(0, 5.5f, 0), last.transform.position);
		Assert.Equal(25f, last.transform.localScale.x);
		Assert.Equal(1, last.OrbitCount);
		Assert.Null(GameObject.Find("Level1/Orbit1"));
		// Completing the level reports the score once and stops the recording once.
		Assert.Equal(1, Count("Social: report score 3 to"));
		Assert.Equal(1, Count("Everyplay: recording stopped"));
		Assert.DoesNotContain("Exception", Log);
	}

	[Fact]
	public void LaunchStartsTheManagersAndTheMapTheSoundButtonsMuteAndBackOnTheMapQuits() {
		Launch();
		foreach(string name in new[] { "_ApplicationController", "SaveManager", "GameStateManager", "PurchaseManager", "NativeManager",
			"AchievementManager", "EveryplayManager", "InputManager", "FacebookManager", "LanguageManager" })
			Assert.NotNull(GameObject.Find(name));
		Assert.Equal("Map", Application.loadedLevelName);
		Play("click _ApplicationController ApplicationController.StopMusic", "click _ApplicationController ApplicationController.StopSFX");
		Assert.False(SaveManager.User.PlayMusic);
		Assert.False(SaveManager.User.PlaySound);
		Assert.Contains("SoundManager: music muted", Log);
		Assert.Contains("SoundManager: sound effects muted", Log);
		Play("click _ApplicationController ApplicationController.StartMusic Map", "click _ApplicationController ApplicationController.StartSFX");
		Assert.True(SaveManager.User.PlayMusic);
		Assert.True(SaveManager.User.PlaySound);
		Assert.Contains("SoundManager: music on", Log);
		Assert.False(Engine.QuitCalled);
		// On the map, back quits the app; BackInTheGameGoesToTheMapWithoutQuitting checks that in
		// the game it does not.
		Play("key Escape");
		Assert.True(Engine.QuitCalled);
	}

	[Fact]
	public void BackInTheGameGoesToTheMapWithoutQuitting() {
		// With the tutorial marked as done, the test can load the Game scene directly.
		Saves.Write(user => user.NeedsTutorial = false);
		Launch();
		GameStateManager.Instance.Level = "Level1";
		Play("load Game", "wait 1");
		Assert.NotNull(GameObject.Find("Level1"));
		Play("key Escape", "wait 1");
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.False(Engine.QuitCalled);
		Assert.False(SaveManager.User.ShowStartView);
	}

	[Fact]
	public void TheSavedLanguageWinsThenASupportedDeviceLanguageThenEnglish() {
		CultureInfo device = CultureInfo.CurrentUICulture;
		// The device culture is restored in finally, so later tests see it unchanged.
		try {
			// Saved and supported: applied, whatever the device says.
			CultureInfo.CurrentUICulture = new CultureInfo("en-US");
			// IsLanguageSet is true here, marking the saved language as chosen; the later cases
			// leave it unset so that the device culture decides.
			Saves.Write(user => { user.IsLanguageSet = true; user.Language = "de"; });
			Launch();
			Assert.Equal("de", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
			Assert.Equal("Spielen", Text("StartView/PlayButton/Text"));

			// None saved: the device's language when there is a file for it, saved at once.
			Restart();
			CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
			// An empty change writes a save with no language set.
			Saves.Write(user => { });
			Launch();
			Assert.True(Saves.Read().IsLanguageSet);
			Assert.Equal("de", Saves.Read().Language);
			Assert.Equal("de", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);

			// An unsupported device language: English.
			Restart();
			CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
			Saves.Write(user => { });
			Launch();
			Assert.Equal("en", Saves.Read().Language);
			Assert.Equal("Play", Text("StartView/PlayButton/Text"));

			// A saved language without a file leaves the one loaded.
			Restart();
			Saves.Write(user => { user.IsLanguageSet = true; user.Language = "xx"; });
			Launch();
			Assert.Equal("en", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
			Assert.Equal("Play", Text("StartView/PlayButton/Text"));
		} finally {
			CultureInfo.CurrentUICulture = device;
		}
	}
}
