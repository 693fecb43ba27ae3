/*
 * Drives the level-map scene. On Start it finds its scene objects by name and tag, builds every
 * level view's state from saved user data, shows either the start screen or the map, and
 * subscribes to social, purchase, unlock, cloud, video and coin events. Showing the map restores
 * the saved scroll position, either directly or with a delayed tween while a blocker covers the
 * screen, then raises at most one modal. A coroutine makes bonus levels playable as the current
 * level passes fixed thresholds. Scroll changes are saved only while _canSaveMapPosition is set,
 * and restoring the position clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using SmartLocalization;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

using GameAnalyticsSDK;

public class MapSceneManager : MonoBehaviour, IEventListener
{
	/// <summary>
	/// Makes RefreshMapLevels show every level the way it does when the user owns all levels, but
	/// the current-level marker is still placed unless HasAllLevels is set.
	/// </summary>
	public bool UnlockAllLevels;
	/// <summary>
	/// This button and the one below are always set to opposite visibility from the Facebook login
	/// state.
	/// </summary>
	public GameObject FbConnecButtonOn;
	public GameObject FbConnectButtonOff;
	/// <summary>
	/// The coin label is right-aligned to four characters by padding it with leading spaces.
	/// </summary>
	public Text TextCoins;

	private ApplicationController _appController;
	private GameObject _blocker;
	private List<MapLevelView> _levelViews;
	private CanvasGroup _startView;
	private ScrollRect _scrollView;
	private GameObject[] _particles;
	/// <summary>
	/// Guards OnMapScrollValueChanged, so that scroll positions passed through while the map is
	/// being restored or tweened do not overwrite the saved position.
	/// </summary>
	private bool _canSaveMapPosition;

	/// <summary>
	/// Loaded from Resources the first time a photo is shared, then reused.
	/// </summary>
	private Texture2D _gameTexture;

	private BaseModalView _gameFinishedViewObject;
	private BaseModalView _fbConnectViewObject;
	private BaseModalView _fbViewObject;

	private void Awake ()
	{
		// The controller is taken in Awake so it is set before any Start runs.
		_appController = ApplicationController.Instance;
	}

	private void Start ()
	{
		_blocker = GameObject.Find("Blocker");
		_startView = GameObject.Find("StartView").GetComponent<CanvasGroup>();
		_scrollView = GameObject.Find("ScrollView").GetComponent<ScrollRect>();
		_particles = GameObject.FindGameObjectsWithTag("Particles");
		_fbConnectViewObject = GameObject.Find("FacebookConnectView").GetComponent<BaseModalView>();
		_fbViewObject = GameObject.Find("FacebookView").GetComponent<BaseModalView>();
		_gameFinishedViewObject = GameObject.Find("GameFinishedView").GetComponent<BaseModalView>();

		// The views must be collected before RefreshMapLevels and UpdateFriends, which look them
		// up by GameObject name.
		_levelViews = FindObjectsOfType<MapLevelView>().ToList();

		RefreshMapLevels();

		FbConnecButtonOn.SetActive(FacebookManager.IsLoggedIn);
		FbConnectButtonOff.SetActive(!FacebookManager.IsLoggedIn);

		if (FacebookManager.IsLoggedIn)
		{
			UpdateFriends();
		}

		// Stays false until LoadMapPosition or the end of the tween turns it on.
		_canSaveMapPosition = false;

		// On the start screen the blocker is hidden at once. Otherwise the map is shown without
		// animation, and each such entry counts toward the rate prompt.
		if (SaveManager.User.ShowStartView)
		{
			_blocker.SetActive(false);
			HideMap();
		}
		else
		{
			ShowMap(false);
			ShowRateMePopUp();
		}

		// The listener is added after the first position has been placed, so that assignment does
		// not pass through OnMapScrollValueChanged.
		_scrollView.onValueChanged.AddListener(OnMapScrollValueChanged);

		EventManager.instance.AddListener(this, "FaceTwitEvent");
		EventManager.instance.AddListener(this, "PurchaseEvent");
		EventManager.instance.AddListener(this, "UnlockLevelEvent");
		EventManager.instance.AddListener(this, "FacebookEvent");
		EventManager.instance.AddListener(this, "CloudEvent");
		EventManager.instance.AddListener(this, "WatchVideoEvent");
		EventManager.instance.AddListener(this, "CoinUpdatedEvent");

		// Fades the scene in; the callback stops the activity indicator that SwitchScene started
		// before it loaded this scene.
		CameraFade.StartAlphaFade(new Color32(0xff, 0xf6, 0xe2, 0xff), true, 0.3f, 0,
			() => {
				Handheld.StopActivityIndicator();
				AchievementManager.Instance.Init();
			});


		RewardAdsManager.Instance.RequestOffers();
		RewardAdsManager.Instance.RequestInterstitial();
		// The notification setup runs once, after the current level index exceeds 1, and it is
		// delayed by 0.5 s through Invoke by name.
		if(SaveManager.User.GetCurrentLevelIndex() > 1 && !SaveManager.User.PushActivated)
		{
			Invoke("SetNotifications", 0.5f);
		}

	}

	private void SetNotifications()
	{
		IOSNotificationController.Instance.RequestNotificationPermissions();
		IOSNotificationController.Instance.CancelAllLocalNotifications();
		IOSNotificationController.Instance.ApplicationIconBadgeNumber(0);
		IOSNotificationController.Instance.RequestNotificationSettings();
		// Setting this flag keeps Start from scheduling the setup again.
		SaveManager.User.PushActivated = true;
	}

	private void ShowRateMePopUp ()
	{
		// A missing answer counts as REMIND, so a new user enters the counting path.
		if (SaveManager.User.RateMe == null)
		{
			SaveManager.User.RateMe = IOSDialogResult.REMIND.ToString ();
		}

		if (Application.isMobilePlatform &&
		    (SaveManager.User.RateMe == IOSDialogResult.REMIND.ToString ()))
		{
			// Counts map entries on a mobile platform while the answer is still REMIND. On the
			// 10th entry the popup opens and the count goes back to 0, so the popup opens on every
			// tenth entry.
			SaveManager.User.RateMeCount++;

			if (SaveManager.User.RateMeCount >= 10)
			{
				IOSRateUsPopUp popup = IOSRateUsPopUp.Create();

				popup.OnComplete += OnRatePopUpClose;
				SaveManager.User.RateMeCount = 0;
			}
		}
	}

	private void OnRatePopUpClose (IOSDialogResult result)
	{
		// Stores the dialog result as its enum name, which is the string ShowRateMePopUp compares
		// against.
		switch(result)
		{
		case IOSDialogResult.RATED:
			SaveManager.User.RateMe = IOSDialogResult.RATED.ToString();
			break;
		case IOSDialogResult.REMIND:
			SaveManager.User.RateMe = IOSDialogResult.REMIND.ToString();
			break;
		case IOSDialogResult.DECLINED:
			SaveManager.User.RateMe = IOSDialogResult.DECLINED.ToString();
			break;
		}
		
		// The isUnlocked check keeps a repeat RATED result from unlocking the achievement again.
		if (result == IOSDialogResult.RATED && !AchievementManager.Instance.isUnlocked("com.gameanalytics.hyspherical2.reviewer"))
		{
			AchievementManager.Instance.unlockAchievement("com.gameanalytics.hyspherical2.reviewer");
		}
	}

	/// <summary>
	/// Rebuilds every level view's MapLevel from saved levels. It finds each view by name, for
	/// example level 7 becomes "MapLevel007" and bonus level 2 becomes "MapLevelBonus002", and then
	/// marks the next level to play.
	/// </summary>
	private void RefreshMapLevels ()
	{
		List<Lvl> levels = SaveManager.User.GetAllLevels();

		if (_levelViews.Count > 0)
		{
			int index = 1;
			int currentLevelIndex = 1;
			int playableAtLevel = 0;
			string viewName = string.Empty;
			foreach (Lvl level in levels)
			{
				MapLevelState state = level.Locked ? MapLevelState.LOCKED : MapLevelState.UNLOCKED;
				// A locked level within 6 positions after the current index is shown as CURRENT.
				// For example, with a current index of 3, a locked level at index 5 becomes
				// CURRENT and one at index 10 stays LOCKED.
				state = (index > SaveManager.User.GetCurrentLevelIndex() + 6 || state != MapLevelState.LOCKED) ? state: MapLevelState.CURRENT;

				// Owning all levels overrides the state above: normal levels show as unlocked, and
				// a bonus level shows as playable while locked and as done once unlocked.
				if (UnlockAllLevels || SaveManager.User.HasAllLevels)
				{
					if (level.IsBonus)
					{
						viewName = "MapLevelBonus" + level.Number.ToString("D3");
						state = level.Locked ? MapLevelState.BONUS_PLAYABLE : MapLevelState.BONUS_DONE;
					}
					else
					{
						viewName = "MapLevel" + level.Number.ToString("D3");
						state = MapLevelState.UNLOCKED;
					}
				}
				else
				{
					if (level.IsBonus)
					{
						viewName = "MapLevelBonus" + level.Number.ToString("D3");

						// In this branch a bonus level that is not yet bonus-playable shows as
						// BONUS_LOCKED whatever its Locked flag says.
						if (level.IsBonusPlayable)
						{
							state = level.Locked ? MapLevelState.BONUS_PLAYABLE : MapLevelState.BONUS_DONE;
						}
						else
						{
							state = MapLevelState.BONUS_LOCKED;
						}
					}
					else
					{
						viewName = "MapLevel" + level.Number.ToString("D3");
						// index counts only normal levels, so bonus levels do not shift the
						// CURRENT window.
						index++;
					}
				}

				MapLevel properties = new MapLevel
				{
					ID = level.ID,
					Number = level.Number,
					Stars = level.Stars,
					State = state,
					Name = level.Name,
					Objective = string.Empty,
					PlayTime = level.PlayTime,
					IsBonus = level.IsBonus,
					PlayableAtLevel = playableAtLevel,
				};

				_levelViews.FirstOrDefault
				(
					x => x.name == viewName
				).UpdateValues(properties);
			}
		}

		// Marks the normal level view whose number is the current index plus 1. For example, an
		// index of 4 marks view number 5.
		if (!SaveManager.User.HasAllLevels)
		{
			_levelViews.FirstOrDefault
			(
				x => x.Properties.Number == SaveManager.User.GetCurrentLevelIndex() + 1 && !x.Properties.IsBonus
			).SetAsCurrent();
		}
	}

	/// <summary>
	/// Shows at most one modal. The game-finished view takes priority over the Facebook connect
	/// prompt.
	/// </summary>
	public void PopUpModals ()
	{
		if (SaveManager.User.LevelsCompleted == SaveManager.User.GetNormalLevels().Count && !SaveManager.User.HasSeenGameFinishedView)
		{
			// The flag is saved right away so the game-finished view is shown only once.
			SaveManager.User.HasSeenGameFinishedView = true;
			SaveManager.Save();
			_gameFinishedViewObject.Show(true);
		}
		else if (SaveManager.User.NeedsFacebook && SaveManager.User.LevelsCompleted == 1 && !FacebookManager.IsLoggedIn)
		{
			// The Facebook prompt appears after exactly one completed level, and clearing the flag
			// keeps it from appearing again.
			SaveManager.User.NeedsFacebook = false;
			_fbConnectViewObject.Show(true);
		}
	}

	public void FacebookConnectLogin ()
	{
		FacebookManager.Instance.FacebookLogin();
	}

	public void FacebookConnectLogout ()
	{
	}

	public void ShowMap (bool isAnimated)
	{
		TextCoins.text = string.Empty;
		// Pads the balance with 3 − (digits − 1) spaces. For example, 5 becomes "   5", 120
		// becomes " 120" and 1000 gets no padding.
		for (int i = 0; i < 3 - (SaveManager.User.Coins.ToString().Length - 1); i++)
		{
			TextCoins.text += " ";
		}
		TextCoins.text += SaveManager.User.Coins;
		bool firstView = SaveManager.User.ShowStartView;
		
		// Cleared so the next Start goes straight to the map instead of the start screen.
		SaveManager.User.ShowStartView = false;

		_scrollView.gameObject.SetActive(true);
		_startView.gameObject.SetActive(false);
		LoadMapPosition(isAnimated);
		// The first time the map is opened from the start screen, the bonus animation waits 1.5 s
		// instead of 0.5 s.
		if(!firstView)
		{
			StartCoroutine(AnimateUnlockBonusLevels(0.5f));
		}
		else
		{
			StartCoroutine(AnimateUnlockBonusLevels(1.5f));	
		}
	}

	/// <summary>
	/// Gives every normal level numbered up to levelCount, with a matching view, three stars and
	/// unlocks it. With the default of 10 that is levels 1–10. It then saves, rebuilds the views
	/// and runs the bonus unlock check with no delay.
	/// </summary>
	public void CompleteLevels (int levelCount = 10)
	{
		List<Lvl> levels = SaveManager.User.GetNormalLevels();
		int index = 1;
		int playableAtLevel = 0;

		foreach (Lvl level in levels)
		{
			string viewName = "MapLevel" + level.Number.ToString("D3");

			MapLevel properties = new MapLevel
			{
				ID = level.ID,
				Number = level.Number,
				Stars = 3,
				State = MapLevelState.UNLOCKED,
				Name = level.Name,
				Objective = string.Empty,
				PlayTime = level.PlayTime,
				IsBonus = level.IsBonus,
				PlayableAtLevel = playableAtLevel,
			};

			MapLevelView found = _levelViews.FirstOrDefault(x => x.name == viewName);

			if (found != null && level.Number <= levelCount)
			{
				level.Locked = false;
				level.Stars = 3;
				found.UpdateValues(properties);
				SaveManager.User.UpdateLevel(level);
			}

			index++;
		}

		SaveManager.Save();
		RefreshMapLevels();
		StartCoroutine(AnimateUnlockBonusLevels(0));
	}

	/// <summary>
	/// Makes bonus levels playable once the current level index reaches each threshold, plays an
	/// unlock effect for each one, and saves once after the loop.
	/// </summary>
	private IEnumerator AnimateUnlockBonusLevels (float timeBeforePopping)
	{
		List<Lvl> levels = SaveManager.User.GetBonusLevels();
		int index = 1;
		int playableAtLevel = 0;
		// The delay lets the map settle before bonus levels start to pop.
		yield return new WaitForSeconds(timeBeforePopping);
		foreach (Lvl level in levels)
		{
			string viewName = "MapLevelBonus" + level.Number.ToString("D3");

			MapLevel properties = new MapLevel
			{
				ID = level.ID,
				Number = level.Number,
				Stars = level.Stars,
				State = MapLevelState.BONUS_PLAYABLE,
				Name = level.Name,
				Objective = string.Empty,
				PlayTime = level.PlayTime,
				IsBonus = level.IsBonus,
				PlayableAtLevel = playableAtLevel,
			};

			MapLevelView found = _levelViews.FirstOrDefault(x => x.name == viewName);

			if (found != null) 
			{
				int currentLevel = SaveManager.User.GetCurrentLevelIndex();
				// The thresholds pair up as index ≥10 for bonus levels up to 5, ≥25 for up to 10,
				// ≥50 for up to 15, ≥75 for up to 20 and ≥115 for up to 25. For example, an index
				// of 30 makes bonus levels 1–10 playable if they are not already.
				if ((currentLevel >= (5 * 2)  && level.Number <= (1 * 5)  && !level.IsBonusPlayable) ||
				    (currentLevel >= (5 * 5)  && level.Number <= (2 * 5)  && !level.IsBonusPlayable) ||
				    (currentLevel >= (5 * 10) && level.Number <= (3 * 5)  && !level.IsBonusPlayable) ||
				    (currentLevel >= (5 * 15) && level.Number <= (4 * 5)  && !level.IsBonusPlayable) ||
				    (currentLevel >= (5 * 23) && level.Number <= (5 * 5)  && !level.IsBonusPlayable)) {

					level.IsBonusPlayable = true;
					found.UpdateValues(properties);
					// Each change is stored here, but the save itself runs once after the loop.
					SaveManager.User.UpdateLevel(level, false);
					found.PlayBonusUnlocked();
					yield return new WaitForSeconds(0.1f);
					index++;
					// index starts at 1 and goes up after each unlock, so the bonus sound is
					// scheduled only when at least two bonus levels unlock in one pass.
					if (index == 3) {
						LeanTween.delayedCall(0.2f, PlayBonusSFX);
					}
				}
			}
		}
		yield return new WaitForSeconds(0.5f);
		SaveManager.Save();
		yield return null;
	}

	private void PlayBonusSFX ()
	{
		SoundManager.PlaySFX("Bonus");
	}

	public void HideMap ()
	{
		_scrollView.gameObject.SetActive(false);
		_startView.gameObject.SetActive(true);
	}

	public void SaveMapPosition ()
	{
		// The normalized vertical position runs from 0 at the bottom of the content to 1 at the
		// top.
		SaveManager.User.LastMapPosition = _scrollView.verticalNormalizedPosition;
	}

	/// <summary>
	/// When animated and the saved position differs, input is blocked and saving is turned off.
	/// After 1.5 s ScrollMapToLastPosition tweens the map, and OnScrollMapToPositionTweenComplete
	/// unblocks input and raises the modals. In every other case all of that happens immediately.
	/// </summary>
	public void LoadMapPosition (bool isAnimated)
	{
		if (isAnimated)
		{
			if (SaveManager.User.LastMapPosition != _scrollView.verticalNormalizedPosition)
			{
				_canSaveMapPosition = false;
				_blocker.SetActive(true);
				// Invoke and the iTween callbacks find these methods by name string, so renaming
				// them breaks the chain.
				Invoke("ScrollMapToLastPosition", 1.5f);
			}
			else
			{
				_canSaveMapPosition = true;
				_blocker.SetActive(false);
				PopUpModals();
			}
		}
		else
		{
			_scrollView.verticalNormalizedPosition = SaveManager.User.LastMapPosition;
			_canSaveMapPosition = true;
			_blocker.SetActive(false);
			// Saving is already turned on here, so this shift of −0.01 can go through
			// OnMapScrollValueChanged.
			_scrollView.verticalNormalizedPosition = (_scrollView.verticalNormalizedPosition - 0.01f);
			PopUpModals();
		}
	}

	public void ScrollMapToLastPosition ()
	{
		// Tweens the scroll value for 2 s with ease-out; each update writes the value straight to
		// the ScrollRect.
		iTween.ValueTo(
			this.gameObject, 
			iTween.Hash(
				"from", _scrollView.verticalNormalizedPosition,
				"to", SaveManager.User.LastMapPosition,
				"time", 2.0f,
				"onupdate", "OnScrollMapToPositionTweenUpdate",
				"oncomplete", "OnScrollMapToPositionTweenComplete",
				"easetype", iTween.EaseType.easeOutQuad
				)
			);
	}

	/// <summary>
	/// Turns every object that was tagged "Particles" when Start ran on or off together.
	/// </summary>
	public void SetParticlesState (bool state)
	{
		foreach (GameObject go in _particles)
		{
			go.SetActive(state);
		}
	}

	public void OnMapScrollValueChanged (Vector2 position)
	{
		if (_canSaveMapPosition)
		{
			SaveMapPosition();
		}
	}

	private void OnScrollMapToPositionTweenUpdate (float value)
	{
		_scrollView.verticalNormalizedPosition = value;
	}

	private void OnScrollMapToPositionTweenComplete ()
	{
		// Saving and input come back only after the tween ends, and then the pending modal is
		// raised.
		_canSaveMapPosition = true;
		_blocker.SetActive(false);
		PopUpModals();
	}

	public void PurchaseLevels ()
	{
		// In the editor a successful purchase event is raised directly, so HandleEvent's
		// all-levels path can run without a store.
		if (Application.isEditor)
		{
			Hashtable hash = new Hashtable();
			hash.Add("success", true);
			hash.Add("id", "com.gameanalytics.hyspherical2.alllevels");
			PurchaseEvent evt = new PurchaseEvent(hash);
			EventManager.instance.TriggerEvent(evt);
		}
		else
		{
			PurchaseManager.Purchase("com.gameanalytics.hyspherical2.alllevels");
		}
	}

	public void RestorePurchases ()
	{
		PurchaseManager.Restore();
	}

	public void WatchVideoAd (string reward)
	{
		RewardAdsManager.Instance.ShowOffer(reward);
	}

	/// <summary>
	/// Clearing Level before switching tells the next scene that no map level was picked.
	/// </summary>
	public void GoToTutorial ()
	{
		GameStateManager.Instance.Level = null;
		SwitchScene("Tutorials");
	}

	public void GotoCalibration ()
	{
		GameStateManager.Instance.Level = null;
		SwitchScene("Calibration");

	}
	public void OpenMap (Animator map)
	{
		// A user who still needs the tutorial is sent there instead of opening the map.
		if (SaveManager.User.NeedsTutorial)
		{
			GameStateManager.Instance.Level = null;
			SwitchScene("Tutorials");
		}
		else
		{
			map.SetTrigger("Start");
			ShowMap(true);
		}
	}

	public void Share (string service)
	{
		switch (service)
		{
			case "Facebook":
				// The text posts use localized strings; the photo variants go through
				// ShareWithPhoto.
				ISN_Singleton<IOSSocialManager>.instance.FacebookPost(LanguageManager.Instance.GetTextValue("Notification.Facebook.Hooked"));
				break;
			case "Twitter":
				ISN_Singleton<IOSSocialManager>.instance.TwitterPost(LanguageManager.Instance.GetTextValue("Notification.Twitter.Hooked"));
				
				break;
			case "FacebookPhoto":
				StartCoroutine(ShareWithPhoto("Facebook", "Hyspherical2"));
				break;
			case "TwitterPhoto":
				StartCoroutine(ShareWithPhoto("Twitter", LanguageManager.Instance.GetTextValue("Notification.Twitter.Hooked")));
				break;
		}
	}

	/// <summary>
	/// Waits for the end of the frame, loads the share texture once, and then starts PhotoSharing.
	/// The finally block means sharing starts even if the load throws.
	/// </summary>
	public IEnumerator ShareWithPhoto (string service, string socialText)
	{
		yield return new WaitForEndOfFrame();
		try
		{
			if(_gameTexture == null)
			{
				try
				{
					_gameTexture = Resources.Load("facetwit", typeof(Texture2D)) as Texture2D;
				}
				catch(Exception ex)
				{
					Logger.Info("TakeSnapshot failed: " + ex.Message);
				}
				finally
				{
					StartCoroutine(PhotoSharing(service, socialText));
				}
			}
			else
			{
				StartCoroutine(PhotoSharing(service, socialText));
			}
		}
		catch (UnityException ex)
		{
			Logger.Info("TakeSnapshot failed: " + ex.Message);
		}
	}

	private IEnumerator PhotoSharing (string service, string socialText)
	{
		// Waits another end of frame, then opens the share intent with a package filter chosen by
		// service.
		yield return new WaitForEndOfFrame();
		if(service == "Facebook")
		{
			AndroidSocialGate.StartShareIntent("", socialText, _gameTexture, "facebook.katana");
		}
		else
		{
			AndroidSocialGate.StartShareIntent("", socialText, _gameTexture, "twi");
		}
	}

	/// <summary>
	/// Clears every friend marker first, so a null or shorter friend list leaves no stale markers.
	/// </summary>
	private void UpdateFriends ()
	{
		Logger.Info("Will update friendses");
		List<Friend> friends = GameStateManager.Instance.Friends;

		Logger.Info(friends != null);
		for (int i = 0; i < _levelViews.Count; i++)
		{
			_levelViews[i].HideFriend();
			// Moves each view to the front of the sibling order in turn, which reverses their draw
			// order.
			_levelViews[i].transform.SetAsFirstSibling();
		}

		if (friends == null)
		{
			return;
		}

		foreach (Friend friend in friends)
		{
			if (friend.Level > 0)
			{
				// Friends are placed only on normal-level views whose names match their level; a
				// level of 0 or below is skipped.
				_levelViews.Where(x => x.name == "MapLevel" + friend.Level.ToString("D3")).ToList().ForEach(x => x.SetFriend(friend));
			}
		}
	}

	/// <summary>
	/// Handles the subscribed events by name. The hash may be null for events without data. Every
	/// path returns true.
	/// </summary>
	bool IEventListener.HandleEvent (IEvent evt)
	{
		Hashtable hash = evt.GetData() as Hashtable;

		switch (evt.GetName())
		{
			case "CloudEvent":
				RefreshMapLevels();
				NotificationManager.Instance.ShowNotification(LanguageManager.Instance.GetTextValue("Notification.CloudData"), NotificationStyle.SUCCESS);
				break;
			case "FaceTwitEvent":
				if (hash != null)
				{
					// Success needs a boxed true under "success". The "sns" value selects the
					// analytics event, and the social achievement is unlocked at most once.
					if (hash.ContainsKey("success") && hash["success"].Equals(true))
					{
						NotificationManager.Instance.ShowNotification(LanguageManager.Instance.GetTextValue("Notification.PostSuccess"), NotificationStyle.SUCCESS);
						if (hash.ContainsKey("sns") && "twitter".Equals(hash["sns"]))
						{
							GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Social:Twitter:Brag", 1f);
						}
						else if (hash.ContainsKey("sns") && "facebook".Equals(hash["sns"]))
						{
							GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Social:Facebook:Brag", 1f);
						}

						var id = "com.gameanalytics.hyspherical2.social";
						if (!AchievementManager.Instance.isUnlocked(id))
							AchievementManager.Instance.unlockAchievement(id);
					}
					else
					{
						NotificationManager.Instance.ShowNotification(LanguageManager.Instance.GetTextValue("Notification.PostFail"), NotificationStyle.ERROR);
					}
				}
				break;
			case "PurchaseEvent":
				// The amount a coin pack adds is only shown in the label here. This handler does
				// not change the stored balance, and for other products the amount stays 0.
				int coins = 0;
				if (hash != null && hash.ContainsKey("id"))
				{
					switch (hash["id"].ToString())
					{
						case "com.gameanalytics.hyspherical2.coins1":
							coins = 25;
							break;
						case "com.gameanalytics.hyspherical2.coins2":
							coins = 100;
							break;
						case "com.gameanalytics.hyspherical2.coins3":
							coins = 400;
							break;
						case "com.gameanalytics.hyspherical2.coins4":
							coins = 1000;
							break;
						case "com.gameanalytics.hyspherical2.removeads":
							break;
						case "com.gameanalytics.hyspherical2.alllevels":
							// The all-levels purchase is saved before the views are rebuilt, so
							// RefreshMapLevels sees HasAllLevels.
							SaveManager.User.HasAllLevels = true;
							SaveManager.Save();
							RefreshMapLevels();
							break;
						default:
							Debug.LogError("Unknown ID: " + hash["id"].ToString());
							break;
					}

					TextCoins.text = string.Empty;
					for (int i = 0; i < 3 - ((SaveManager.User.Coins + coins).ToString().Length - 1); i++)
					{
						TextCoins.text += " ";
					}
					TextCoins.text += (SaveManager.User.Coins + coins);
				}
				break;
			case "WatchVideoEvent":
				if (hash != null && hash.ContainsKey("result"))
				{
					switch ((string)hash["result"])
					{
						case "CLOSE_FINISHED":
							// A finished video that was granted to skip, multiply or unlock
							// returns early with no label change; any other finished video shows
							// the balance plus 5.
							if ((hash.ContainsKey("skipVideo") && (bool)hash["skipVideo"])
								|| (hash.ContainsKey("multiplierVideo") && (bool)hash["multiplierVideo"])
								|| (hash.ContainsKey("unlockVideo") && (bool)hash["unlockVideo"]))
								return true;
							else
							{
								TextCoins.text = string.Empty;
								for (int i = 0; i < 3 - ((SaveManager.User.Coins + 5).ToString().Length - 1); i++)
								{
									TextCoins.text += " ";
								}
								TextCoins.text += (SaveManager.User.Coins + 5);
							}
							break;
					}
				}
				break;
			case "UnlockLevelEvent":
				if (hash != null)
				{
					if (hash.ContainsKey("id"))
					{
						string uid = hash["id"].ToString();

						// The views are rebuilt first so the unlocked level's view has its new
						// state before its start view opens.
						RefreshMapLevels();
						foreach (MapLevelView levelView in _levelViews)
						{
							if (levelView.Properties.ID == uid)
							{
								levelView.ShowLevelStartView();
							}
						}
						NotificationManager.Instance.ShowNotification(LanguageManager.Instance.GetTextValue("Notification.LevelUnlocked"), NotificationStyle.SUCCESS);
					}
				}
				break;
			case "CoinUpdatedEvent":
				TextCoins.text = string.Empty;
				for (int i = 0; i < 3 - (SaveManager.User.Coins.ToString().Length - 1); i++)
				{
					TextCoins.text += " ";
				}
				TextCoins.text += SaveManager.User.Coins;
				break;
			case "FacebookEvent":
				try
				{
					// Keys are checked in order: FriendsUpdated, then Login, then Logout. Any
					// exception while reading the payload is logged and the event still returns
					// true.
					if (hash.ContainsKey("FriendsUpdated"))
					{
						UpdateFriends();
					}
					else if (hash.ContainsKey("Login"))
					{
						if ((bool)hash["Login"])
						{
							FbConnecButtonOn.SetActive(true);
							FbConnectButtonOff.SetActive(false);
							// The profile modal opens on the first login after the flag was set,
							// and clearing it keeps it from opening again.
							if (SaveManager.User.NeedsFacebookProfileModal)
							{								
								SaveManager.User.NeedsFacebookProfileModal = false;
								_fbViewObject.Show(true);
							}
						}
						else
						{
							FbConnecButtonOn.SetActive(false);
							FbConnectButtonOff.SetActive(true);
						}
					}
					else if (hash.ContainsKey("Logout"))
					{
						// A false Logout value hides the friend markers, switches the buttons to
						// the logged-out state and clears the profile-modal flag.
						if (!(bool)hash["Logout"])
						{
							SaveManager.User.NeedsFacebookProfileModal = false;
							FbConnecButtonOn.SetActive(false);
							FbConnectButtonOff.SetActive(true);
							for (int i = 0; i < _levelViews.Count; i++)
							{
								_levelViews[i].HideFriend();
							}
							NotificationManager.Instance.ShowNotification(LanguageManager.Instance.GetTextValue("Notification.Facebook.LogoutSuccess"), NotificationStyle.SUCCESS);
						}
					}
				}
				catch (Exception ex)
				{
					Logger.Info(ex.Message);
				}
				break;
		}
		return true;
	}

	/// <summary>
	/// Fades out and starts the activity indicator before the scene loads; the next scene's fade-in
	/// is expected to stop it, as Start does here.
	/// </summary>
	private void SwitchScene (string name)
	{
		CameraFade.StartAlphaFade(new Color32(0xff, 0xf6, 0xe2, 0xff), false, 0.3f, 0,
			() => {
				Handheld.StartActivityIndicator();
				Application.LoadLevel(name);
			});
	}

	/// <summary>
	/// Shows or hides the platform activity indicator.
	/// </summary>
	private void SetActivityIndicator (bool state)
	{
		if (state)
		{
			Handheld.StartActivityIndicator();
		}
		else
		{
			Handheld.StopActivityIndicator();
		}
	}
}
