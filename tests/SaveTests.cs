/*
 * Save-file tests: the Saves helper writes a player's JSON to the persistent data path before
 * Launch, then reads it back to check what the game wrote. Each test keeps the same order (prepare
 * or omit the file, launch, then inspect SaveManager.User or the file), so the game starts from
 * exactly the prepared state. The tests cover a fresh save, migration of older versions, topping
 * up short level lists, resetting, and saving on pause and quit.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The save file as the tests of launch, save and map prepare and read it.
/// </summary>
static class Saves {
	public static string FileName {
		get { return Path.Combine(Engine.PersistentDataPath, "newuser"); }
	}

	/// <summary>Writes a new player's save, as changed by change, before a launch.</summary>
	public static void Write(Action<User> change) {
		// change runs after Init, so its edits land on top of the initialised player and are what
		// gets serialized.
		User user = new User();
		user.Init();
		change(user);
		File.WriteAllText(FileName, JsonConvert.SerializeObject(user));
	}

	public static User Read() {
		return JsonConvert.DeserializeObject<User>(File.ReadAllText(FileName));
	}

	/// <summary>Normal levels 1..count unlocked with 3 stars.</summary>
	public static void Done(User user, int count) {
		// Take(count) stops early if there are fewer normal levels, so a count that is too large
		// marks them all.
		foreach(Lvl level in user.GetNormalLevels().Take(count)) {
			level.Locked = false;
			level.Stars = 3;
		}
	}

	/// <summary>A player past the tutorial who has seen the start view, on the map at once.</summary>
	public static void OnMap(User user) {
		user.NeedsTutorial = false;
		user.ShowStartView = false;
		user.NeedsFacebook = false;
	}

	/// <summary>Seconds from now to a saved DateTime.ToBinary deadline.</summary>
	public static double SecondsTo(long binary) {
		// The result turns negative once the deadline has passed; the migration test accepts down
		// to -60 s, meaning a deadline reset to about launch time.
		return (DateTime.FromBinary(binary) - DateTime.Now).TotalSeconds;
	}
}

public class SaveTests : World {
	[Fact]
	public void ALaunchWithoutASaveCreatesAndSavesAPlayerWithAllLevels() {
		Launch();
		User saved = Saves.Read();
		// "4.0" is the current save version. The 130 levels split into 105 normal and 25 bonus,
		// all locked with no stars.
		Assert.Equal("4.0", saved.Version);
		Assert.Equal(130, saved.Levels.Count);
		Assert.Equal(105, saved.GetNormalLevels().Count);
		Assert.Equal(25, saved.GetBonusLevels().Count);
		Assert.True(saved.Levels.All(level => level.Locked && level.Stars == 0));
		Assert.True(saved.NeedsTutorial);
		Assert.Equal(0, SaveManager.User.Coins);
	}

	[Fact]
	public void MigrationResetsOnlyRemoveAdsInA30SaveAndTheDeadlinesAndPushInOlderOnes() {
		// Both deadlines lie in the future, so a migration that resets them shows up as a deadline
		// near now.
		long inAnHour = DateTime.Now.AddHours(1).ToBinary();
		long tomorrow = DateTime.Now.AddHours(20).ToBinary();
		// Each version is migrated to 4.0 on launch. RemoveAds is cleared for both, while only the
		// versionless save also loses PushActivated and has both deadlines reset to about now;
		// coins and stars survive either way.
		foreach(string version in new[] { "3.0", null }) {
			Saves.Write(user => {
				Saves.Done(user, 4);
				user.Version = version;
				user.Coins = 12;
				user.RemoveAds = true;
				user.PushActivated = true;
				user.LuckyCat = inAnHour;
				user.SkipLevelVideo = tomorrow;
			});
			Launch();
			User user = SaveManager.User;
			Assert.Equal("4.0", Saves.Read().Version);
			Assert.False(user.RemoveAds);
			Assert.Equal(12, user.Coins);
			Assert.Equal(3, user.GetLevel("Level4").Stars);
			if(version == "3.0") {
				Assert.True(user.PushActivated);
				Assert.Equal(inAnHour, user.LuckyCat);
				Assert.Equal(tomorrow, user.SkipLevelVideo);
			} else {
				Assert.False(user.PushActivated);
				Assert.InRange(Saves.SecondsTo(user.LuckyCat), -60, 1);
				Assert.InRange(Saves.SecondsTo(user.SkipLevelVideo), -60, 1);
			}
			// Restart ends the launched game, so the next version is written and launched afresh.
			Restart();
		}
	}

	[Fact]
	public void ASaveWithFewerLevelsIsToppedUpTo130KeepingItsProgress() {
		Saves.Write(user => {
			Saves.Done(user, 2);
			user.GetLevel("Level2").Stars = 1;
			user.GetLevel("Level2").PlayTime = 12.5f;
			user.GetLevel("Bonus1").IsBonusPlayable = true;
			// Cutting every level numbered above 3 leaves a short list. Bonus1 survives the cut,
			// so its playable flag must be kept while the missing levels are added back.
			user.Levels.RemoveAll(level => level.Number > 3);
		});
		Launch();
		User user = SaveManager.User;
		Assert.Equal(130, user.Levels.Count);
		// Distinct IDs check that topping up adds only the missing levels, not duplicates of the
		// ones kept.
		Assert.Equal(130, user.Levels.Select(level => level.ID).Distinct().Count());
		// Stars 3, 1 and 0 are Level1 done, Level2 lowered to one star, and Level3 untouched.
		Assert.Equal(new[] { 3, 1, 0 }, user.GetNormalLevels().Take(3).Select(level => level.Stars));
		Assert.Equal(12.5f, user.GetLevel("Level2").PlayTime);
		Assert.False(user.GetLevel("Level2").Locked);
		Assert.True(user.GetLevel("Level3").Locked);
		Assert.True(user.GetLevel("Bonus1").IsBonusPlayable);
		Assert.False(user.GetLevel("Bonus2").IsBonusPlayable);
		Assert.Equal(105, user.GetNormalLevels().Last().Number);
		Assert.True(user.GetLevel("Bonus25").IsBonus);
	}

	[Fact]
	public void ASaveWithoutLevelsIsToppedUp() {
		// A hand-written save with no Levels key: the game must add all 130 levels and still keep
		// the coins.
		File.WriteAllText(Saves.FileName, "{\"Version\":\"4.0\",\"Coins\":4}");
		Launch();
		Assert.Equal(130, Saves.Read().Levels.Count);
		Assert.Equal(4, SaveManager.User.Coins);
	}

	[Fact]
	public void ResetUserSavesANewPlayer() {
		Saves.Write(user => {
			Saves.Done(user, 5);
			user.Coins = 30;
			user.NeedsTutorial = false;
		});
		Launch();
		// ResetUser writes a fresh player to the file at once, without waiting for a pause or
		// quit.
		SaveManager.ResetUser();
		User saved = Saves.Read();
		Assert.Equal(0, saved.Coins);
		Assert.True(saved.NeedsTutorial);
		Assert.True(saved.Levels.All(level => level.Locked && level.Stars == 0));
		Assert.Equal(130, saved.Levels.Count);
		Assert.Equal(0, SaveManager.User.LevelsCompleted);
	}

	[Fact]
	public void ThePlayerIsSavedWhenTheAppGoesToTheBackgroundAndOnQuitWithTheStartViewNext() {
		Saves.Write(Saves.OnMap);
		Launch();
		SaveManager.User.Coins = 9;
		// Pause(false) is the return to the foreground and must not save; Pause(true) is going to
		// the background and does save.
		Engine.Pause(false);
		Assert.Equal(0, Saves.Read().Coins);
		Engine.Pause(true);
		Assert.Equal(9, Saves.Read().Coins);
		SaveManager.User.Coins = 11;
		Play("quit");
		User saved = Saves.Read();
		Assert.Equal(11, saved.Coins);
		// Quitting saves with ShowStartView set, so the next launch opens on the start view, and
		// then asks the engine to quit.
		Assert.True(saved.ShowStartView);
		Assert.True(Engine.QuitCalled);
	}
}
