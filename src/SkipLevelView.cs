/*
 * Backs the skip-level modal, where the skip cost equals the current level's number. It shows the
 * coin balance and cost and enables the yes button only when the player can pay. On confirmation
 * it deducts the coins, marks the game as finishing and triggers a skipped-level event, then hides
 * the modal. It also listens for purchase and video events and updates the balance text with the
 * pending reward added to the saved coin count.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SmartLocalization;

public class SkipLevelView : MonoBehaviour, IEventListener 
{
	public RectTransform Background;
	public Text Title;

	private BaseModalView _modal;
	
	public Text TextCoinsBalance;
	public Text TextCoinsSkip;
	public Button yesButton;
	public Color colorEnabled;
	public Color colorDisabled;

	bool IEventListener.HandleEvent (IEvent evt)
	{
		int rewardCoins;

		Hashtable data = evt.GetData() as Hashtable;
		
		switch (evt.GetName()) 
		{
			case "PurchaseEvent":
				// Reset for each event, so remove-ads and unknown ids show the balance unchanged.
				rewardCoins = 0;
				if(data != null && data.ContainsKey("id"))
				{
					// Maps the purchased product id to a reward of 25, 100, 400 or 1000 coins; the
					// remove-ads id and unknown ids give 0, and unknown ones also log an error.
					switch(data["id"].ToString())
					{
						case "com.gameanalytics.hyspherical2.coins1":
							rewardCoins = 25;
							break;
						case "com.gameanalytics.hyspherical2.coins2":
							rewardCoins = 100;
							break;
						case "com.gameanalytics.hyspherical2.coins3":
							rewardCoins = 400;
							break;
						case "com.gameanalytics.hyspherical2.coins4":
							rewardCoins = 1000;
							break;
						case "com.gameanalytics.hyspherical2.removeads":
							//no rewards
							break;
						default:
							Debug.LogError("Unknown ID: " + data["id"].ToString());
							break;
					}
					
					// Only the label changes here; the saved coin count is left as it is. For
					// example, 30 saved coins and the 100-coin product show 130.
					TextCoinsBalance.text = string.Format(LanguageManager.Instance.GetTextValue("Modal.FailedLevel.MyBalance"), SaveManager.User.Coins + rewardCoins);
				}
				break;
				
			case "WatchVideoEvent":
				// Skip-level videos are ignored; any other finished video shows the balance plus
				// 5, the same reward the shop grants.
				if(data != null && data.ContainsKey("skipVideo") && (bool)data["skipVideo"])
				{
					return true;
				}
				else
				{
					if(data != null && data.ContainsKey("result"))
					{
						switch ((string)data["result"]) 
						{
							case "CLOSE_FINISHED":
								TextCoinsBalance.text = string.Format(LanguageManager.Instance.GetTextValue("Modal.FailedLevel.MyBalance"), SaveManager.User.Coins + 5);
								break;
						}
					}
				}
				break;
		}
		
		return true;
	}
	
	// Use this for initialization
	private void Start ()
	{
		// The modal component must sit on the same GameObject, because SkipLevel and ShowSkipView
		// hide and show through it.
		_modal = GetComponent<BaseModalView>();
		
		EventManager.instance.AddListener(this, "WatchVideoEvent");
		EventManager.instance.AddListener(this, "PurchaseEvent");
	}
	
	public void SkipLevel()
	{				
		Lvl level = SaveManager.User.GetLevel (GameStateManager.Instance.Level);
		// The cost is the level number, so level 12 costs 12 coins. A level with 3 stars cannot be
		// skipped, even with enough coins.
		if (SaveManager.User.Coins >= SaveManager.User.GetLevel (GameStateManager.Instance.Level).Number
			&& level.Stars <3) 
		{
			SaveManager.User.Coins -= SaveManager.User.GetLevel (GameStateManager.Instance.Level).Number;
			GameStateManager.Instance.State = GameState.FINISHING;
			EventManager.instance.TriggerEvent(new SkippedLevelEvent());
			_modal.Hide(true);
		}
	}
	
	public void ShowSkipView(bool isAnimated)
	{
		TextCoinsBalance.text = string.Format(LanguageManager.Instance.GetTextValue("Modal.FailedLevel.MyBalance"), SaveManager.User.Coins);
		TextCoinsSkip.text = string.Format(LanguageManager.Instance.GetTextValue("Modal.Skip.MessagePart2"), SaveManager.User.GetLevel (GameStateManager.Instance.Level).Number, SaveManager.User.GetLevel (GameStateManager.Instance.Level).Number);
		
		// The button state depends only on coins; the three-star limit is checked in SkipLevel
		// itself.
		if(SaveManager.User.Coins >= SaveManager.User.GetLevel (GameStateManager.Instance.Level).Number)
		{
			yesButton.image.color = colorEnabled;
			// Disabling the Button component blocks clicks, and the color swap gives the visual
			// cue.
			yesButton.enabled = true;
		}
		else
		{
			yesButton.image.color = colorDisabled;
			yesButton.enabled = false;
		}
		
		_modal.Show(isAnimated);
	}

	private void SwitchScene(string name)
	{
		CameraFade.StartAlphaFade(new Color32(255, 246, 226, 255), false, 0.3f, 0.0f, () => 
		{
			Handheld.StartActivityIndicator();
			Application.LoadLevel(name);
			return;
		});
	}
}
