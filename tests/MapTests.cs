/*
 * Checks the map scene, starting from saves written before Launch: node states, scroll position,
 * prompts, bonus unlocks, unlocking levels with coins or a video, Facebook, sharing, language,
 * push notifications and toasts. Tests build saves with Saves.Write, mostly using Saves.OnMap and
 * Saves.Done, then launch. Restart within a test starts the app again, either with a newly written
 * save or with the stored one. Node finds a level's view by name under the scroll content, and
 * State reads its map state.
 */
using System;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests : World {
	static MapLevelView Node(string name) {
		return Find<MapLevelView>("Map/ScrollView/Content/" + name);
	}

	static MapLevelState State(string name) {
		return Node(name).Properties.State;
	}

	// Job 3
	[Fact]
	public void TheMapOpensFromTheStartViewWithTheCoinsAndTheLevelsOfTheSave() {
		Saves.Write(user => {
			// With three levels done, node 3 shows three stars, node 4 has the current marker, and
			// node 10 is still locked.
			Saves.Done(user, 3);
			user.NeedsTutorial = false;
			user.Coins = 7;
		});
		Launch();
		Assert.NotNull(GameObject.Find("StartView"));
		Assert.False(Commands.Find("Map/ScrollView").activeSelf);
		Play("click MapSceneManager MapSceneManager.OpenMap @Map", "wait 1");
		Assert.Contains("Start", Find<Animator>("Map").Triggers);
		Assert.True(Commands.Find("Map/ScrollView").activeSelf);
		Assert.Null(GameObject.Find("StartView"));
		// The coin text is padded: 7 shows as three spaces followed by 7.
		Assert.Equal("   7", Text("Coins"));
		Assert.Equal(3, Node("MapLevel003").Stars.Count(star => star.activeSelf));
		Assert.True(Node("MapLevel004").CurrentMarker.activeSelf);
		Assert.True(Node("MapLevel010").LockIcon.activeSelf);
		Assert.False(SaveManager.User.ShowStartView);
	}

	[Fact]
	public void NodeStatesFollowProgressLocksAndBonusFlagsAndAllLevelsOpenEveryNormalOne() {
		Saves.Write(user => {
			Saves.OnMap(user);
			Saves.Done(user, 3);
			user.GetLevel("Bonus1").IsBonusPlayable = true;
			user.GetLevel("Bonus2").IsBonusPlayable = true;
			user.GetLevel("Bonus2").Locked = false;
		});
		Launch();
		Assert.Equal(MapLevelState.UNLOCKED, State("MapLevel003"));
		Assert.Equal(MapLevelState.CURRENT, State("MapLevel004"));
		// Level 9 is also CURRENT and has no lock icon, but the current marker is shown on level 4
		// alone.
		Assert.Equal(MapLevelState.CURRENT, State("MapLevel009"));
		Assert.False(Node("MapLevel009").LockIcon.activeSelf);
		Assert.Equal(MapLevelState.LOCKED, State("MapLevel010"));
		// Bonus states: playable when flagged, done when also unlocked, and locked otherwise, with
		// a lock icon.
		Assert.Equal(MapLevelState.BONUS_PLAYABLE, State("MapLevelBonus001"));
		Assert.Equal(MapLevelState.BONUS_DONE, State("MapLevelBonus002"));
		Assert.Equal(MapLevelState.BONUS_LOCKED, State("MapLevelBonus003"));
		Assert.True(Node("MapLevelBonus003").LockIcon.activeSelf);
		Assert.Equal(new[] { "MapLevel004" }, UnityEngine.Object.FindObjectsOfType<MapLevelView>()
			.Where(view => view.CurrentMarker.activeSelf).Select(view => view.name));

		Restart();
		Saves.Write(user => {
			Saves.OnMap(user);
			Saves.Done(user, 3);
			// HasAllLevels opens every normal level up to 105 and makes bonus levels playable, and
			// no node gets the current marker.
			user.HasAllLevels = true;
			user.GetLevel("Bonus2").Locked = false;
		});
		Launch();
		Assert.Equal(MapLevelState.UNLOCKED, State("MapLevel050"));
		Assert.Equal(MapLevelState.UNLOCKED, State("MapLevel105"));
		Assert.Equal(MapLevelState.BONUS_PLAYABLE, State("MapLevelBonus025"));
		Assert.Equal(MapLevelState.BONUS_DONE, State("MapLevelBonus002"));
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<MapLevelView>(), view => view.CurrentMarker.activeSelf);
	}

	[Fact]
	public void TheScrollPositionIsRestoredAndOnlyThePlayersScrollingIsSaved() {
		Saves.Write(user => {
			Saves.OnMap(user);
			user.LastMapPosition = 0.6f;
		});
		Launch();
		ScrollRect scroll = Find<ScrollRect>("Map/ScrollView");
		// Loaded straight onto the map, the saved 0.6 comes back as 0.59, checked to four
		// decimals.
		Assert.Equal(0.59f, scroll.verticalNormalizedPosition, 4);
		scroll.verticalNormalizedPosition = 0.3f;
		// Setting the scroll position writes it to the save straight away.
		Assert.Equal(0.3f, SaveManager.User.LastMapPosition);

		// From the start view the map scrolls there behind the blocker, saving nothing on the way.
		Restart();
		Saves.Write(user => {
			user.NeedsTutorial = false;
			user.LastMapPosition = 0.6f;
		});
		Launch();
		scroll = Find<ScrollRect>("Map/ScrollView");
		Play("click MapSceneManager MapSceneManager.OpenMap @Map", "wait 2.5");
		// Partway through the opening scroll the blocker is still up, the position is between 0.01
		// and 0.59, and the saved 0.6 is untouched.
		Assert.NotNull(GameObject.Find("Blocker"));
		Assert.InRange(scroll.verticalNormalizedPosition, 0.01f, 0.59f);
		Assert.Equal(0.6f, SaveManager.User.LastMapPosition);
		Play("wait 1.5");
		Assert.Null(GameObject.Find("Blocker"));
		// Four seconds in, the blocker is gone and the scroll rests at the saved 0.6; only from
		// then on do changes get saved.
		Assert.Equal(0.6f, scroll.verticalNormalizedPosition, 4);
		scroll.verticalNormalizedPosition = 0.2f;
		Assert.Equal(0.2f, SaveManager.User.LastMapPosition);
	}

	[Fact]
	public void TheFacebookPromptFollowsTheFirstLevelAndTheGameFinishedViewTheLastOnce() {
		Saves.Write(user => {
			Saves.OnMap(user);
			// With one level done and NeedsFacebook set, the Facebook prompt comes in and the flag
			// is cleared.
			Saves.Done(user, 1);
			user.NeedsFacebook = true;
		});
		Launch();
		Assert.Contains("InFromTop", Find<Animator>("FacebookConnectView").Triggers);
		Assert.False(SaveManager.User.NeedsFacebook);
		Assert.Empty(Find<Animator>("GameFinishedView").Triggers);

		Restart();
		Saves.Write(user => {
			Saves.OnMap(user);
			// With 105 levels done, the game finished view comes in and the fact that it was seen
			// is stored.
			Saves.Done(user, 105);
		});
		Launch();
		Assert.Contains("InFromTop", Find<Animator>("GameFinishedView").Triggers);
		Assert.True(Saves.Read().HasSeenGameFinishedView);

		Restart();
		// Launching again on the same stored save does not show it again.
		Launch();
		Assert.Empty(Find<Animator>("GameFinishedView").Triggers);
	}

	[Fact]
	public void TheRatePromptOpensOnTheTenthMapEntryUnlessRatedOrFromTheStartView() {
		Saves.Write(user => {
			Saves.OnMap(user);
			// Each map entry adds one to RateMeCount: 8 becomes 9, with no prompt.
			user.RateMeCount = 8;
		});
		Launch();
		Assert.Equal(9, SaveManager.User.RateMeCount);
		Assert.Equal("REMIND", SaveManager.User.RateMe);

		Restart();
		Saves.Write(user => {
			Saves.OnMap(user);
			user.RateMeCount = 9;
		});
		Launch();
		// At 9 the tenth entry shows the prompt, resets the count to 0, and leaves RateMe at
		// REMIND.
		Assert.Equal(1, Count("IOSRateUsPopUp: rate prompt shown"));
		Assert.Equal(0, SaveManager.User.RateMeCount);
		Assert.Equal("REMIND", SaveManager.User.RateMe);

		// With rated true the player has rated and the app starts on the map; with false the
		// player has not rated but opens the map from the start view. In both cases the count
		// stays at 9 and no prompt is added.
		foreach(bool rated in new[] { true, false }) {
			Restart();
			Saves.Write(user => {
				user.NeedsTutorial = false;
				user.ShowStartView = !rated;
				user.RateMe = rated ? "RATED" : null;
				user.RateMeCount = 9;
			});
			Launch();
			Play("click MapSceneManager MapSceneManager.OpenMap @Map");
			Assert.Equal(9, SaveManager.User.RateMeCount);
		}
		Assert.Equal(1, Count("IOSRateUsPopUp: rate prompt shown"));
	}

	// Job 4
	[Fact]
	public void CompletingTenLevelsOpensTheFirstFiveBonusLevelsWithTheirEffect() {
		Saves.Write(user => {
			Saves.OnMap(user);
			Saves.Done(user, 9);
		});
		Launch();
		// CompleteLevels 10 completes level 10 with three stars and leaves level 11 locked.
		Play("click MapSceneManager MapSceneManager.CompleteLevels 10", "wait 1.5");
		User saved = Saves.Read();
		Assert.Equal(3, saved.GetLevel("Level10").Stars);
		Assert.False(saved.GetLevel("Level10").Locked);
		Assert.True(saved.GetLevel("Level11").Locked);
		// Ten completed levels open the first five bonus levels, and the sixth stays locked.
		Assert.True(saved.GetBonusLevels().Take(5).All(level => level.IsBonusPlayable));
		Assert.False(saved.GetLevel("Bonus6").IsBonusPlayable);
		Assert.Equal(MapLevelState.BONUS_PLAYABLE, State("MapLevelBonus005"));
		Assert.True(Node("MapLevelBonus005").UnlockEffect.activeSelf);
		Assert.Equal(MapLevelState.BONUS_LOCKED, State("MapLevelBonus006"));
		// The bonus sound plays once for the whole group.
		Assert.Equal(1, Count("SoundManager: played Bonus"));
	}

	[Fact]
	public void BonusLevelsOpenByProgressGroupAndPlayTheirEffectOnce() {
		Saves.Write(user => {
			Saves.OnMap(user);
			// With 25 levels done and bonus levels 1 to 5 already open, launching opens bonus
			// levels 6 to 10.
			Saves.Done(user, 25);
			foreach(Lvl level in user.GetBonusLevels().Take(5))
				level.IsBonusPlayable = true;
		});
		Launch();
		Play("wait 2");
		User saved = Saves.Read();
		Assert.True(saved.GetBonusLevels().Take(10).All(level => level.IsBonusPlayable));
		Assert.False(saved.GetLevel("Bonus11").IsBonusPlayable);
		// The unlock effect plays only on the newly opened nodes, not on bonus level 5.
		Assert.False(Node("MapLevelBonus005").UnlockEffect.activeSelf);
		Assert.True(Node("MapLevelBonus006").UnlockEffect.activeSelf);
		Assert.True(Node("MapLevelBonus010").UnlockEffect.activeSelf);

		Restart();
		Launch();
		Play("wait 2");
		// On the next launch with the same save, no effect plays again.
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<MapLevelView>(), view => view.UnlockEffect.activeSelf);
		Assert.Equal(MapLevelState.BONUS_PLAYABLE, State("MapLevelBonus010"));
		Assert.Equal(MapLevelState.BONUS_LOCKED, State("MapLevelBonus011"));
	}

	// Job 5
	[Fact]
	public void ALockedLevelOpensItsUnlockViewAndFiveCoinsUnlockAndStartIt() {
		Saves.Write(user => {
			Saves.OnMap(user);
			user.Coins = 5;
		});
		Launch();
		// Bonus1 is locked, so its node opens the unlock view showing its name and preview.
		Play("click Map/ScrollView/Content/MapLevelBonus001 MapLevelView.ShowLevelStartView", "wait 0.5");
		Assert.Contains("InFromTop", Find<Animator>("UnlockLevelView").Triggers);
		Assert.Equal("Level 1", Text("UnlockLevelView/Background/NameText"));
		Assert.NotNull(Commands.Find("UnlockLevelView/Background/Preview/Bonus1"));
		// Unlocking costs 5 coins, leaving 0, and the level starts a second later.
		Play("click UnlockLevelView UnlockLevelView.UnlockLevel", "wait 0.5");
		User saved = Saves.Read();
		Assert.True(saved.GetLevel("Bonus1").IsBonusPlayable);
		Assert.Equal(0, saved.Coins);
		Assert.Contains("Notification: Level unlocked!", Log);
		Assert.Equal("   0", Text("Coins"));
		Play("wait 1");
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Equal("Bonus1", GameStateManager.Instance.Level);
	}

	[Fact]
	public void WithoutFiveCoinsTheUnlockButtonIsDisabledAndUnlocksNothingButTheLevelCanBePlayed() {
		Saves.Write(user => {
			Saves.OnMap(user);
			user.Coins = 4;
		});
		Launch();
		// An error from the video provider keeps the video unlock button hidden.
		RewardAdsManager.Instance.OnSPBrandEngageErrorReceived("no fill");
		Play("click Map/ScrollView/Content/MapLevelBonus001 MapLevelView.ShowLevelStartView", "wait 0.5");
		UnlockLevelView view = Find<UnlockLevelView>("UnlockLevelView");
		Assert.True(view.unlockLevelButton.gameObject.activeSelf);
		Assert.False(view.unlockLevelButton.enabled);
		// With 4 coins the button stays visible but disabled, in colorDisabled, and a click
		// unlocks nothing.
		Assert.Equal(view.colorDisabled, view.unlockLevelButton.image.color);
		Assert.False(view.unlockLevelViaVideoButton.gameObject.activeSelf);
		Play("click UnlockLevelView UnlockLevelView.UnlockLevel", "wait 1");
		Assert.False(SaveManager.User.GetLevel("Bonus1").IsBonusPlayable);
		Assert.Equal(4, SaveManager.User.Coins);
		Assert.DoesNotContain("Level unlocked!", Log);

		SaveManager.User.Coins = 5;
		// UpdateUnlockLevelView reads the coins again and enables the button at 5.
		Play("click UnlockLevelView UnlockLevelView.UpdateUnlockLevelView");
		Assert.True(view.unlockLevelButton.enabled);
		Assert.Equal(view.colorEnabled, view.unlockLevelButton.image.color);

		// GoToLevel plays the locked level without unlocking it.
		Play("click UnlockLevelView UnlockLevelView.GoToLevel", "wait 1");
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("Bonus1"));
	}

	[Fact]
	public void AVideoUnlocksALockedLevelWithoutPayingCoinsOrACooldown() {
		Saves.Write(user => {
			Saves.OnMap(user);
			user.Coins = 2;
		});
		Launch();
		Play("click Map/ScrollView/Content/MapLevel020 MapLevelView.ShowLevelStartView", "wait 0.5");
		UnlockLevelView view = Find<UnlockLevelView>("UnlockLevelView");
		Assert.True(view.unlockLevelViaVideoButton.gameObject.activeSelf);
		// Level20 with 2 coins shows only the video button.
		Assert.False(view.unlockLevelButton.gameObject.activeSelf);
		Play("click UnlockLevelView UnlockLevelView.UnlockLevelViaVideo", "wait 0.7");
		Assert.False(Saves.Read().GetLevel("Level20").Locked);
		Assert.Contains("Notification: Level unlocked!", Log);
		// The video unlock leaves LastTimeWatchedAd at 0, so no cooldown is started.
		Assert.Equal(0, SaveManager.User.LastTimeWatchedAd);
	}

	// Job 8
	[Fact]
	public void FacebookConnectShowsTheProfileAndFriendsAndLogoutHidesThem() {
		Saves.Write(Saves.OnMap);
		Launch();
		// friend Ann 3 sets up a friend whose marker later shows on node 3 after login.
		Play("friend Ann 3", "click MapSceneManager MapSceneManager.FacebookConnectLogin", "wait 0.2");
		Assert.True(Commands.Find("FacebookOn").activeSelf);
		Assert.Null(GameObject.Find("FacebookOff"));
		Assert.Contains("InFromTop", Find<Animator>("FacebookView").Triggers);
		Assert.Equal("Logged in as Player", Text("FacebookView/Name"));
		Assert.NotNull(Find<Image>("FacebookView/Image").sprite);
		Assert.True(Node("MapLevel003").FriendMarker.activeSelf);
		Assert.Equal("Ann", Node("MapLevel003").FriendName.text);
		Play("click FacebookView FacebookView.ChallengeFriends");
		Assert.Contains("FB: app request \"Challenge friends\": Can you beat my levels?", Log);
		// Logout hides the profile and the friend marker, and shows a logged-out notice.
		Play("click FacebookView FacebookView.Logout", "wait 0.2");
		Assert.False(FB.IsLoggedIn);
		Assert.True(Commands.Find("FacebookOff").activeSelf);
		Assert.Null(GameObject.Find("FacebookOn"));
		Assert.False(Node("MapLevel003").FriendMarker.activeSelf);
		Assert.Contains("Notification: You are logged out.", Log);
	}

	// Job 9
	[Fact]
	public void SharingFromMapAndGamePostsAndTheFirstShareOfALevelGivesTwoCoins() {
		Saves.Write(user => user.NeedsTutorial = false);
		Launch();
		// Shares from the map post a fixed text; the Twitter photo share goes through
		// AndroidSocialGate with an image.
		Play("click MapSceneManager MapSceneManager.Share Facebook", "click MapSceneManager MapSceneManager.Share TwitterPhoto");
		Assert.Contains("IOSSocialManager: Facebook post \"I'm hooked on this orbit puzzle!\"", Log);
		Assert.Contains("AndroidSocialGate: share to twi \"I'm hooked on this orbit puzzle!\" with an image", Log);

		GameStateManager.Instance.Level = "Level1";
		// The first share of a level from the game pays 2 coins and marks the level as shared in
		// the stored save.
		Play("load Game", "wait 1", "click _SceneManager GameSceneManager.Share FacebookPhoto", "wait 3.5");
		Assert.Contains("AndroidSocialGate: share to facebook.katana \"I just cleared level 1! Can you do it too?\" with an image", Log);
		Assert.Contains("Notification: Shared!", Log);
		Assert.Equal(2, SaveManager.User.Coins);
		Assert.True(Saves.Read().GetLevel("Level1").HasBeenShared);
		int reported = Count("Social: report progress");
		// A second Facebook share of the same level pays nothing, but the first tweet pays another
		// 2, making 4, because tweets are tracked by their own flag.
		Play("click _SceneManager GameSceneManager.Share FacebookPhoto", "wait 3.5");
		Assert.Equal(2, SaveManager.User.Coins);
		Play("click _SceneManager GameSceneManager.Share TwitterPhoto", "wait 3.5");
		Assert.Equal(4, SaveManager.User.Coins);
		Assert.True(SaveManager.User.GetLevel("Level1").HasBeenTweeted);
		Assert.Equal(3, Count("Notification: Shared!"));
		// None of the shares adds a progress report.
		Assert.Equal(reported, Count("Social: report progress"));
	}

	// Job 10
	[Fact]
	public void TheLanguageButtonCyclesTheLanguagesAndTextsSizesAndPricesFollow() {
		Launch();
		Assert.Equal("Unlock for 2,99 €", Text("ShopView/RemoveAdsButton/Text"));
		Play("click LanguageButtonView LanguageButtonView.OnClick");
		Assert.Equal("de", SaveManager.User.Language);
		Assert.True(Commands.Find("LanguageButtonView/List/de").activeSelf);
		Assert.False(Commands.Find("LanguageButtonView/List/en").activeSelf);
		Assert.Equal("Spielen", Text("StartView/PlayButton/Text"));
		// Font size follows the language: 12 in German, 14 in English. The price text is formatted
		// again on each switch.
		Assert.Equal(12, Find<Text>("StartView/PlayButton/Text").fontSize);
		Assert.Equal("Freischalten für $2.99", Text("ShopView/RemoveAdsButton/Text"));

		Play("click LanguageButtonView LanguageButtonView.OnClick");
		Assert.Equal("en", SaveManager.User.Language);
		Assert.Equal("Play", Text("StartView/PlayButton/Text"));
		Assert.Equal(14, Find<Text>("StartView/PlayButton/Text").fontSize);
		Assert.Equal("Unlock for $2.99", Text("ShopView/RemoveAdsButton/Text"));
	}

	// Job 12
	[Fact]
	public void TheMapAsksForNotificationsAndTheMultiplierSchedulesItsEndAndSixDailyReminders() {
		Saves.Write(user => {
			Saves.OnMap(user);
			Saves.Done(user, 3);
		});
		Launch();
		// Notification permission is asked after a short wait, not during launch; with only level
		// 1 done, NoNotificationsAreAskedBeforeLevelTwo shows it is never asked.
		Assert.DoesNotContain("permissions requested", Log);
		Play("wait 0.5");
		Assert.Contains("IOSNotificationController: permissions requested", Log);
		Assert.True(SaveManager.User.PushActivated);
		Play("click MultiplierNotificationView MultiplierNotificationView.WatchVideoForMultiplier", "wait 0.2");
		var scheduled = IOSNotificationController.Instance.Scheduled;
		// Seven notifications: the multiplier's end at three hours, then six daily reminders.
		Assert.Equal(7, scheduled.Count);
		Assert.Equal("Your coin multiplier has run out.", scheduled[0].Message);
		Assert.InRange((scheduled[0].Date - DateTime.Now).TotalHours, 2.99, 3.01);
		for(int day = 1; day <= 6; day++) {
			Assert.Equal("You have cleared 3 of 130 levels. Come back for more!", scheduled[day].Message);
			Assert.InRange((scheduled[day].Date - DateTime.Now).TotalDays, day - 0.01, day + 0.01);
			// The reminder on day n carries badge n + 1, from 2 on day 1 to 7 on day 6; dates are
			// checked to within 0.01 of a day.
			Assert.Equal(day + 1, scheduled[day].Badges);
		}
	}

	[Fact]
	public void NoNotificationsAreAskedBeforeLevelTwoAndNoRemindersScheduledWithoutThem() {
		Saves.Write(user => {
			Saves.OnMap(user);
			Saves.Done(user, 1);
		});
		Launch();
		Play("wait 1", "click MultiplierNotificationView MultiplierNotificationView.WatchVideoForMultiplier", "wait 0.2");
		// The multiplier still starts, but without permission nothing is scheduled.
		Assert.DoesNotContain("permissions requested", Log);
		Assert.False(SaveManager.User.PushActivated);
		Assert.True(RewardAdsManager.Instance.IsMultiplierActive());
		Assert.Empty(IOSNotificationController.Instance.Scheduled);
	}

	// Job 11
	[Fact]
	public void AToastSlidesInStaysTwoSecondsSlidesOutAndIsGone() {
		Launch();
		NotificationManager.Instance.ShowNotification("Hello", NotificationStyle.ERROR);
		Play("wait 0.4");
		NotificationView toast = UnityEngine.Object.FindObjectsOfType<NotificationView>().Single();
		Assert.Equal("Hello", toast.transform.Find("Text").GetComponent<Text>().text);
		// The ERROR style colours the toast 226, 106, 106.
		Assert.Equal((Color)new Color32(226, 106, 106, 255), toast.GetComponent<Image>().color);
		// After 0.4 seconds the toast has slid in to y = -132.
		Assert.Equal(-132f, toast.GetComponent<RectTransform>().anchoredPosition.y, 2);
		Play("wait 1.8");
		Assert.Equal(-132f, toast.GetComponent<RectTransform>().anchoredPosition.y, 2);
		// It is still in place at 2.2 seconds and gone by 2.6 seconds.
		Play("wait 0.4");
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<NotificationView>());
	}

	[Fact]
	public void ToastsShowOneAtATimeEachAfterThePreviousSlidOut() {
		Launch();
		NotificationManager.Instance.ShowNotification("First", NotificationStyle.SUCCESS);
		NotificationManager.Instance.ShowNotification("Second", NotificationStyle.ERROR);
		NotificationManager.Instance.ShowNotification("Third", NotificationStyle.SUCCESS);
		string[] shown = new string[8];
		for(int i = 0; i < shown.Length; i++) {
			Play("wait 1");
			shown[i] = string.Join(",", UnityEngine.Object.FindObjectsOfType<NotificationView>()
				.Select(view => view.transform.Find("Text").GetComponent<Text>().text));
		}
		// Sampled once a second, First shows for two samples, Second for three and Third for two,
		// then nothing, so queued toasts never overlap.
		Assert.Equal(new[] { "First", "First", "Second", "Second", "Second", "Third", "Third", "" }, shown);
	}

	[Fact]
	public void TheQueueGoesOnWhenASceneLoadRemovesTheToastShown() {
		Launch();
		NotificationManager.Instance.ShowNotification("First", NotificationStyle.SUCCESS);
		NotificationManager.Instance.ShowNotification("Second", NotificationStyle.ERROR);
		// Loading the map removes the toast being shown, yet the queue still goes on to Second.
		Play("load Map", "wait 0.2");
		Assert.Contains("Notification: Second", Log);
	}
}
