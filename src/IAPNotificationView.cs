/*
 * Shows a coin-reward popup in response to events from the event manager: purchases, finished
 * reward videos, successful social shares and direct notification requests. Start registers for
 * the four event names and caches the Animator. Handlers that show the popup fill both texts
 * through SetNotificationView, fire the Show trigger and move the view to the end of its sibling
 * list so it draws over sibling UI. Some handlers also credit coins on the saved user and save at
 * once. Hide plays the Hide trigger and queues a coin-updated event.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IAPNotificationView : BaseModalView, IEventListener
{
	public Text TextAmount;
	public Text TextNotification;

	private Animator _animatorIAP;

	/// <summary>
	/// Returns true for every event name and every kind of data; data that is not a Hashtable is
	/// read as null.
	/// </summary>
	bool IEventListener.HandleEvent(IEvent evt)
	{
		var hashtable = evt.GetData() as Hashtable;

		switch (evt.GetName())
		{
			// Shows the amount under the "amount" key without changing the saved balance; the
			// value must be a boxed int or the cast throws.
			case "IAPNotifEvent":
					
					if (hashtable != null && hashtable.ContainsKey("amount"))
					{
			 			SetNotificationView((int)hashtable["amount"]);
			 			
			 			_animatorIAP.SetTrigger("Show");
			 			
						transform.SetAsLastSibling();
					}

				break;

			case "WatchVideoEvent":
					
					// Video events flagged as skip, multiplier or unlock videos end here with no
					// popup, so only an unflagged video that closes finished reaches the popup
					// below.
					if (hashtable != null && (hashtable.ContainsKey("skipVideo") && (bool)hashtable["skipVideo"] || (hashtable.ContainsKey("multiplierVideo") && (bool)hashtable["multiplierVideo"]) || (hashtable.ContainsKey("unlockVideo") && (bool)hashtable["unlockVideo"])))
					{
						return true;
					}

					if (hashtable != null && hashtable.ContainsKey("result"))
					{
					 	string result = (string)hashtable["result"];
					 	
					 	switch (result)
					 	{
					 		case "CLOSE_FINISHED":
					 				
					 				// Displays a fixed amount of 5; this handler does not add
					 				// those coins to the saved balance itself.
					 				SetNotificationView(5);
					 				
					 				_animatorIAP.SetTrigger("Show");
					 				
									transform.SetAsLastSibling();

								break;
					 	}
					}

				break;

			case "PurchaseEvent":

					// The activity indicator is stopped first, for every purchase event, including
					// failed ones and ones with no data.
					SetActivityIndicator(false);

					bool removeAd = false;

					if (hashtable != null)
					{
						int addedCoins = 0;

						// A purchase counts as successful only when "success" holds boolean true
						// and an "id" is present. Each coin pack also sets RemoveAds, adds its
						// coins and saves at once; for example coins2 adds 100, and the popup then
						// shows x100.
						if (hashtable.ContainsKey("success") && hashtable["success"].Equals(true) && hashtable.ContainsKey("id"))
						{
							switch (hashtable["id"].ToString())
							{
								case "com.gameanalytics.hyspherical2.coins1":
										
										SaveManager.User.RemoveAds = true;

										SaveManager.User.Coins += 25;
										addedCoins = 25;
										
										SaveManager.Save();
										
										break;

								case "com.gameanalytics.hyspherical2.coins2":
										
										SaveManager.User.RemoveAds = true;

										SaveManager.User.Coins += 100;
										addedCoins = 100;
										
										SaveManager.Save();
										
										break;

								case "com.gameanalytics.hyspherical2.coins3":
										
										SaveManager.User.RemoveAds = true;

										SaveManager.User.Coins += 400;
										addedCoins = 400;
										
										SaveManager.Save();
										
										break;

								case "com.gameanalytics.hyspherical2.coins4":
										
										SaveManager.User.RemoveAds = true;

										SaveManager.User.Coins += 1000;
										addedCoins = 1000;
										
										SaveManager.Save();
										
										break;

								case "com.gameanalytics.hyspherical2.removeads":

										// The remove-ads product grants no coins and sets
										// removeAd, so a text notification is shown instead of the
										// coin popup.
										SaveManager.User.RemoveAds = true;
										
										SaveManager.Save();

										removeAd = true;
										
										break;

								default:
										
										Debug.LogError("Unknown ID: " + hashtable["id"].ToString());
										
										break;
							}

							// achievement shopper
							if (!AchievementManager.Instance.isUnlocked("com.gameanalytics.hyspherical2.shopper")) AchievementManager.Instance.unlockAchievement("com.gameanalytics.hyspherical2.shopper");

							// By this point the shopper achievement has been unlocked once for any
							// successful purchase with an id. Coin packs, and ids that fell to the
							// default case with addedCoins still 0, take the popup path.
							if (removeAd)
							{
								NotificationManager.Instance.ShowNotification(SmartLocalization.LanguageManager.Instance.GetTextValue("Notification.RemovedAds"), NotificationStyle.SUCCESS);
							}
							else
							{
								SetNotificationView(addedCoins);
								
								_animatorIAP.SetTrigger("Show");
								
								transform.SetAsLastSibling();
							}
						}
						else if (hashtable.ContainsKey("deferred") && hashtable["deferred"].Equals(true))
						{
							// A deferred purchase is reported with the success style, not as an
							// error.
							NotificationManager.Instance.ShowNotification(SmartLocalization.LanguageManager.Instance.GetTextValue("Notification.Purchase.Deferred"), NotificationStyle.SUCCESS);
						}
						else
						{
							// Failures show the "reason" value when present, otherwise the
							// localized unknown-error text.
							string reason = !hashtable.ContainsKey("reason") ? SmartLocalization.LanguageManager.Instance.GetTextValue("Notification.Purchase.UnknownError") : hashtable["reason"].ToString();
							
							NotificationManager.Instance.ShowNotification(reason, NotificationStyle.ERROR);
						}
					}

				break;
			// Face Twit Share
			case "FaceTwitEvent":
					// A share earns 2 coins once per level per network: the first successful
					// Facebook or Twitter share sets that level's flag. A repeat share, or any
					// other sns value, returns before coins are added.
					if (hashtable != null && hashtable.ContainsKey("success") && hashtable["success"].Equals(true))
					{
						if(!SaveManager.User.GetLevel(GameStateManager.Instance.Level).HasBeenShared && hashtable.ContainsKey("sns") && hashtable["sns"] == "facebook")
						{
							SaveManager.User.GetLevel(GameStateManager.Instance.Level).HasBeenShared = true;
						}
						else if(!SaveManager.User.GetLevel(GameStateManager.Instance.Level).HasBeenTweeted && hashtable.ContainsKey("sns") && hashtable["sns"] == "twitter")
						{
							SaveManager.User.GetLevel(GameStateManager.Instance.Level).HasBeenTweeted = true;
						}
						else
						{
							return true;
						}
		
						// adds coins (for both)
						SaveManager.User.Coins += 2;
						
						SaveManager.Save();
						
						SetNotificationView(2);
					
						_animatorIAP.SetTrigger("Show");
				
						transform.SetAsLastSibling();
					}
				break;
		}

		return true;
	}

	protected override void Start()
	{
		base.Start();

		EventManager.instance.AddListener(this, "PurchaseEvent");
		EventManager.instance.AddListener(this, "WatchVideoEvent");
		EventManager.instance.AddListener(this, "FaceTwitEvent");
		EventManager.instance.AddListener(this, "IAPNotifEvent");

		// The Animator is fetched after the listeners are added, and the handlers use it directly,
		// so Start must have run before these events arrive.
		_animatorIAP = GetComponent<Animator>();
	}

	public void Hide()
	{
		_animatorIAP.SetTrigger("Hide");

		// The coin-updated event carries an empty Hashtable and is queued rather than handled
		// during this call.
		Hashtable ht = new Hashtable();
		var evt = new CoinUpdatedEvent(ht);
		EventManager.instance.QueueEvent(evt);
	}

	private void SetNotificationView(int amount)
	{
		// For example, amount 25 gives "x25" and is passed as the first format argument of the
		// localized success text.
		TextAmount.text = "x" + amount;
		TextNotification.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("Notification.Purchase.Success"), amount);
	}
	private void SetActivityIndicator(bool state)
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
