/*
 * Runs a modal that unlocks one map level, either for 5 coins or through a rewarded ad offer.
 * ShowWithLevel stores the level, picks which unlock button to show and loads a preview. Ad
 * results come back through HandleEvent, which starts the UnlockLevel coroutine. That coroutine
 * updates the saved level, hides the modal, and after half a second announces the unlock and
 * queues a coin refresh. Hide and GoToLevel do nothing while the preview is busy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;
using SmartLocalization;

public class UnlockLevelView : BaseModalView, IEventListener
{
	public Text textUnlockLevelButton;

	/* UI refs */
	public Button unlockLevelButton;
	public Button unlockLevelViaVideoButton;
	public Color colorEnabled;
	public Color colorDisabled;

	private MapLevel _level;
	private Text _nameText;
	private LevelPreviewView _previewView;
	private bool _isActive;

	/// <summary>
	/// Returns true for every event, whether or not it acted on it.
	/// </summary>
	bool IEventListener.HandleEvent(IEvent evt)
	{
		Hashtable data = evt.GetData() as Hashtable;

		switch (evt.GetName())
		{
			case "WatchVideoEvent":
				if (data != null && data.ContainsKey("result"))
				{
					string result = (string)data["result"];

					switch (result)
					{
						case "CLOSE_FINISHED":
							// An unlock happens here only when the result is CLOSE_FINISHED and
							// unlockVideo is true.
							if (data.ContainsKey("unlockVideo"))
							{
								bool unlockVideo = (bool)data["unlockVideo"];

								if (unlockVideo)
								{
									StartCoroutine(UnlockLevel(_level.ID));
								}
							}
							break;
					}

					// Stops the indicator started by UnlockLevelViaVideo for any result, not only
					// CLOSE_FINISHED.
					SetActivityIndicator(false);
				}
				break;
			case "RewardEvent":
				Logger.Info("UnlockLevelView: Reward event.");

				// Hide and GoToLevel clear _isActive, so a reward that arrives after the modal
				// closes leaves _level untouched.
				if (data != null && _isActive)
				{
					string adNetwork = (string)data["adNetwork"];
					string reward = (string)data["reward"];
					string result = (string)data["result"];

					Logger.Info("adNetwork: " + adNetwork.ToString() + ", reward: " + reward.ToString() + ", result: " + result.ToString());

					switch (result)
					{
						// A skipped ad still unlocks: for example, result "Skipped" with reward
						// "UnlockLevel" starts the coroutine.
						case "Finished":
						case "Skipped":
							/* If the reward is a Free Level */
							if (!string.IsNullOrEmpty(reward) && (reward == "UnlockLevel"))
							{
								StartCoroutine(UnlockLevel(_level.ID));
							}
							break;
						default:
							// For any other result, a UnityAds reward id is retried as an offer,
							// while every other network unlocks the level for an "UnlockLevel" reward.
							switch (adNetwork)
							{
								case "UnityAds":
									if (!string.IsNullOrEmpty(reward))
									{
										Logger.Info("Unity Ads failed, attempting Xplode...");

										// If we didn't receive a normal finish back but still have a reward ID, try Xplode...
										RewardAdsManager.Instance.ShowOffer(reward);
									}
									break;
								default:
									/* If the reward is a Free Level */
									if (!string.IsNullOrEmpty(reward) && (reward == "UnlockLevel"))
									{
										StartCoroutine(UnlockLevel(_level.ID));
									}
									break;
							}
							break;
					}
				}

				break;
		}

		return true;
	}

	protected override void Start()
	{
		base.Start();

		// Both lookups need the children Background/NameText and Background/Preview. Listeners are
		// added here, so events sent before Start are not received.
		_nameText = transform.Find("Background/NameText").GetComponent<Text>();
		_previewView = transform.Find("Background/Preview").GetComponent<LevelPreviewView>();

		EventManager.instance.AddListener(this, "RewardEvent");
		EventManager.instance.AddListener(this, "WatchVideoEvent");
	}

	public void ShowWithLevel(MapLevel level, bool isAnimated)
	{
		Show(isAnimated);

		_level = level;
		_isActive = true;

		// The cost of 5 is written separately in this text, in the coin checks and in the
		// deduction, so all of them must change together.
		textUnlockLevelButton.text = string.Format(LanguageManager.Instance.GetTextValue("Modal.UnlockLevel.UnlockButton"), 5);

		_nameText.text = string.Format(LanguageManager.Instance.GetTextValue("LevelX"), level.Number);

		/* Xplode Ads */
		if (RewardAdsManager.Instance.IsOfferAvailable)
		{
			// An available offer hides the coin button even when the player has enough coins.
			unlockLevelViaVideoButton.gameObject.SetActive(true);
			unlockLevelButton.gameObject.SetActive(false);
		}
		else /* Off-Xplode Ads. */
		{
			if (SaveManager.User.Coins >= 5)
			{
				unlockLevelViaVideoButton.gameObject.SetActive(false);
				unlockLevelButton.gameObject.SetActive(true);
				unlockLevelButton.image.color = colorEnabled;
				unlockLevelButton.enabled = true;
			}
			else
			{
				// With fewer than 5 coins, the coin button stays visible but is greyed out and
				// disabled. For example, 4 coins gives colorDisabled.
				unlockLevelViaVideoButton.gameObject.SetActive(false);
				unlockLevelButton.gameObject.SetActive(true);
				unlockLevelButton.image.color = colorDisabled;
				unlockLevelButton.enabled = false;
			}
		}

		StartCoroutine(LoadPreview(level.ID));
	}

	/// <summary>
	/// Polls once per frame until the preview component is active and enabled, then loads the level
	/// into it.
	/// </summary>
	IEnumerator LoadPreview(string id)
	{
		/* Wait until ready. */
		while (!_previewView.isActiveAndEnabled)
		{
			yield return null;
		}

		_previewView.LoadPreview(id);
	}

	public override void Hide(bool isAnimated)
	{
		// While the preview is busy the modal stays open. Callers such as the UnlockLevel
		// coroutine get no sign that it did not hide.
		if (_previewView.IsBusy)
		{
			return;
		}

		_isActive = false;

		/* Handles caching of ourselves and currentLevel */
		_previewView.UnloadPreview();

		base.Hide(isAnimated);
	}

	public override void OnAnimationComplete(string name)
	{
		
	}

	public void GoToLevel()
	{
		if (_previewView.IsBusy)
		{
			return;
		}

		_isActive = false;

		/* Handles caching of ourselves and currentLevel */
		_previewView.UnloadPreview();

		// Stores the chosen level id before fading to the Game scene.
		GameStateManager.Instance.Level = _level.ID;
		SwitchScene("Game");
	}

	void SwitchScene(string name)
	{
		// The callback runs when the 0.3 second fade ends, so the activity indicator covers the
		// scene load.
		CameraFade.StartAlphaFade(new Color32(255, 246, 226, 255), false, 0.3f, 0.0f, () =>
		{
			// Fire off the loading indicator.
			Handheld.StartActivityIndicator();

			// Load level
			Application.LoadLevel(name);
		});
	}

	public void UnlockLevel()
	{
		if (SaveManager.User.Coins >= 5)
		{
			// StartCoroutine runs UnlockLevel up to its first wait before returning. The level
			// update and Hide therefore happen before the coins drop, for example from 5 to 0.
			StartCoroutine(UnlockLevel(_level.ID));
			SaveManager.User.Coins -= 5;
			SaveManager.Save();
		}
	}

	/// <summary>
	/// Repeats the button choice from ShowWithLevel without touching the name or the preview.
	/// </summary>
	public void UpdateUnlockLevelView()
	{
		textUnlockLevelButton.text = string.Format(LanguageManager.Instance.GetTextValue("Modal.UnlockLevel.UnlockButton"), 5);

		if (RewardAdsManager.Instance.IsOfferAvailable)
		{
			unlockLevelViaVideoButton.gameObject.SetActive(true);
			unlockLevelButton.gameObject.SetActive(false);
		}
		else if (SaveManager.User.Coins >= 5)
		{
			unlockLevelViaVideoButton.gameObject.SetActive(false);
			unlockLevelButton.gameObject.SetActive(true);
			unlockLevelButton.image.color = colorEnabled;
			unlockLevelButton.enabled = true;
		}
		else
		{
			unlockLevelViaVideoButton.gameObject.SetActive(false);
			unlockLevelButton.gameObject.SetActive(true);
			unlockLevelButton.image.color = colorDisabled;
			unlockLevelButton.enabled = false;
		}
	}

	public void UnlockLevelViaVideo()
	{
		if (RewardAdsManager.Instance.IsOfferAvailable)
		{
			SetActivityIndicator(true);
            RewardAdsManager.Instance.ShowOfferForUnlockLevel();
			// Invoke finds the method by its string name, so renaming UpdateUnlockLevelView breaks
			// this one-second refresh.
			Invoke("UpdateUnlockLevelView", 1.0f);
		}
	}

	IEnumerator UnlockLevel(string id)
	{
		Lvl level = SaveManager.User.GetLevel(id);

		/*** Analytics*/

		if (level.IsBonus)
		{
			// A bonus level becomes playable through IsBonusPlayable and keeps its Locked flag.
			// Any other level is unlocked instead.
			level.IsBonusPlayable = true;
			GameAnalytics.NewDesignEvent("Unlock:Bonus:" + level.Number.ToString("D3"), 1);
		}
		else
		{
			level.Locked = false;
			// D3 pads the number to three digits, so level 7 logs "Unlock:Level:007".
			GameAnalytics.NewDesignEvent("Unlock:Level:" + level.Number.ToString("D3"), 1);
		}

		SaveManager.User.UpdateLevel(level, true);

		// Hides before the wait, so the modal closes while the Map centers on the level.
		Hide(true);

		/* Wait for the Map to center on the unlocked level. */
		yield return new WaitForSeconds(0.5f);

		/* Notify the Map, forcing it to center on the unlocked level. */
		Hashtable data = new Hashtable();
		data.Add("id", id);

		UnlockLevelEvent evt = new UnlockLevelEvent(data);
		EventManager.instance.TriggerEvent(evt);

		/* Update Coins. Queued so it's displayed after animating Map, etc. */
		Hashtable empty = new Hashtable();
		CoinUpdatedEvent coinUpdatedEvent = new CoinUpdatedEvent(empty);
		EventManager.instance.QueueEvent(coinUpdatedEvent);
	}

	void SetActivityIndicator(bool state)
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
