/*
 * Singleton that wraps a rewarded-video and interstitial ad plugin and the cooldowns tied to it.
 * Instance creates a persistent object and calls Init, which starts the plugin and subscribes the
 * handlers; Start then loads saved timestamps from SaveManager.User. Request methods set a
 * requesting flag and wait for the matching callback, which records availability and, for most
 * empty or closed outcomes, requests again 60 seconds later. Show methods consume the loaded offer
 * and tag its purpose, so OnMBEResultReceived can queue a WatchVideoEvent and apply the matching
 * cooldown.
 */
using UnityEngine;
using System;
using System.Collections;
using SmartLocalization;
using SponsorPay;

public class RewardAdsManager : MonoBehaviour {
	static RewardAdsManager _instance = null;
	SponsorPayPlugin sponsorPayPlugin;
	bool offersAvailable = false;
	bool interstitialAvailable = false;
	bool requestingInterstitial = false;
	bool requestingOffers = false;
	bool skipVideo = false;
	bool multiplierVideo = false;
	bool unlockVideo = false;
	bool isInitialized = false;

	/// <summary>
	/// These hold the moment a cooldown ends or the multiplier expires; the availability checks
	/// compare them with now.
	/// </summary>
	DateTime timeStarted;
	DateTime timeStartedSkipLevelVideo;
	DateTime timeStartedLuckyCat;
	DateTime timeStartedOrbitOrInterstitial;

	string appId = "YOUR_APP_ID";
	string securityToken = "YOUR_SECURITY_TOKEN";
	string customCurrencyName = "coins";

	/// <summary>
	/// Cooldowns in seconds: 300 is five minutes, 72000 is twenty hours, and the multiplier lasts
	/// three hours.
	/// </summary>
	int SecondsBeforeAd = 300;
	int SecondsBeforeOrbitOrInterstitial = 300;
	int SecondsBeforeSkipAd = 72000;
	int SecondsBeforeMultiplier = 3 * 3600;

	DateTime LastRequested = DateTime.Now.AddDays(-10);

	Action InterstitialCallback;

	/// <summary>
	/// Lazily creates the manager on a new GameObject kept across scene loads and runs Init right
	/// away, before Unity calls Start.
	/// </summary>
	public static RewardAdsManager Instance {
		get {
			if(_instance == null) {
				GameObject rewardAdsManager = new GameObject("RewardAdsManager");
				_instance = (RewardAdsManager)rewardAdsManager.AddComponent(typeof(RewardAdsManager));
				DontDestroyOnLoad(rewardAdsManager);
				_instance.Init();
			}
			return _instance;
		}
	}

	public bool IsOfferAvailable
	{
		get {
			return offersAvailable;
		}
	}

	public bool IsInterstialAvailable
	{
		get {
			return interstitialAvailable;
		}
	}
	
	// Use this for initialization
	void Start () {
		timeStarted = DateTime.FromBinary(SaveManager.User.LastTimeWatchedAd);
		timeStartedSkipLevelVideo = DateTime.FromBinary(SaveManager.User.SkipLevelVideo);
		timeStartedLuckyCat = DateTime.FromBinary(SaveManager.User.LuckyCat);
		timeStartedOrbitOrInterstitial = DateTime.FromBinary(SaveManager.User.LastTimeWatchedInterstitial);
		InitializeMultiplierTimer();
	}

	/// <summary>
	/// Milliseconds left until the stored cooldown end. The clamp only caps the value, so the check
	/// amounts to whether that end has passed and an offer is loaded.
	/// </summary>
	public bool IsShopVideoAdsAvailable()
	{
		var diff = (float)timeStarted.Subtract(DateTime.Now).TotalMilliseconds;
		diff = Mathf.Clamp(diff, 0f, 999999f);
		return diff <= 0f && IsOfferAvailable;
	}

	public bool IsSkipVideoAdsAvailable()
	{
		var diff = (float)timeStartedSkipLevelVideo.Subtract(DateTime.Now).TotalMilliseconds;
		diff = Mathf.Clamp(diff, 0f, 999999f);
		return diff <= 0f && IsOfferAvailable;
	}

	public bool IsMultiplierActive(){
		var diff = (float)timeStartedLuckyCat.Subtract(DateTime.Now).TotalMilliseconds;
		diff = Mathf.Clamp(diff, 0f, 999999f);
		return diff > 0f;
	}

	public bool IsInterstitialAvailable()
	{
		return interstitialAvailable;
	}

	public bool IsOrbitAvailable()
	{
		return true;
	}

	// Update is called once per frame
	void LateUpdate () {
		DoubleCheckLuckyCatTimer();

		Hashtable data = new Hashtable(2);
		data.Add("time", TimeHelper.GetFormattedTimeToSpawnHours(Mathf.Clamp((float)timeStartedLuckyCat.Subtract(DateTime.Now).TotalMilliseconds, 0f, 1000000000f)));
		data.Add("IsMultiplierActive", IsMultiplierActive());
		EventManager.instance.QueueEvent(new MultiplierAvailabilityEvent(data));;
	}

	void InitializeMultiplierTimer(){
		DoubleCheckLuckyCatTimer();
		
		Hashtable data = new Hashtable(2);
		data.Add("time", TimeHelper.GetFormattedTimeToSpawnHours(Mathf.Clamp((float)timeStartedLuckyCat.Subtract(DateTime.Now).TotalMilliseconds, 0f, 1000000000f)));
		data.Add("IsMultiplierActive", IsMultiplierActive());
		EventManager.instance.QueueEvent(new MultiplierAvailabilityEvent(data));;
	}

	/// <summary>
	/// Resets the expiry to now when it lies more than three hours away in either direction; an
	/// expiry five hours ahead or five hours past becomes now, which leaves the multiplier
	/// inactive.
	/// </summary>
	void DoubleCheckLuckyCatTimer(){
		var cd = (float)timeStartedLuckyCat.Subtract(DateTime.Now).TotalMilliseconds;
		if(Mathf.Abs(cd) > (SecondsBeforeMultiplier * 1000f)) {
			SaveManager.User.LuckyCat = DateTime.Now.ToBinary();
			timeStartedLuckyCat = DateTime.FromBinary(SaveManager.User.LuckyCat);
		}
	}

	/// <summary>
	/// Starts the plugin with the app ID and token, silences its logging, then attaches the
	/// handlers that drive every availability flag.
	/// </summary>
	void Init(){
		sponsorPayPlugin = SponsorPayPluginMonoBehaviour.PluginInstance;

		sponsorPayPlugin.Start(appId, null, securityToken);

		sponsorPayPlugin.EnableLogging(false);
		sponsorPayPlugin.SetLogLevel(SPLogLevel.Off);

		// SponsorPay
		sponsorPayPlugin.OnNativeExceptionReceived += OnNativeExceptionReceivedFromSDK;
		
		// MBE
		sponsorPayPlugin.OnBrandEngageRequestResponseReceived += OnSPBrandEngageResponseReceived;
		sponsorPayPlugin.OnBrandEngageRequestErrorReceived += OnSPBrandEngageErrorReceived;
		sponsorPayPlugin.OnBrandEngageResultReceived += OnMBEResultReceived;
		
		// Interstitial Ads
		sponsorPayPlugin.OnInterstitialRequestResponseReceived += OnSPInterstitialResponseReceived;
		sponsorPayPlugin.OnInterstitialRequestErrorReceived += OnSPInterstitialErrorReceived;
		sponsorPayPlugin.OnInterstitialStatusCloseReceived += OnSPInterstitialStatusCloseReceived;
		sponsorPayPlugin.OnInterstitialStatusErrorReceived += OnSPInterstitialStatusErrorReceived;
	}

	public void RequestOffers()
	{
		// Skips while a request is pending or an offer is already loaded; the response and error
		// handlers clear requestingOffers.
		if(requestingOffers)
			return;

		if(offersAvailable)
			return;

		requestingOffers = true;
		LastRequested = DateTime.Now;
		sponsorPayPlugin.RequestBrandEngageOffers(customCurrencyName, false);
	}

	public void ShowOffer(string reward)
	{
		// Starts the video only when an offer is loaded and marks it consumed, so a second call
		// does nothing until a new response arrives.
		if(offersAvailable)
		{
			sponsorPayPlugin.StartBrandEngage();
			offersAvailable = false;
		}
	}

	public void RequestInterstitial()
	{
		Logger.Info("RewardAdsManager::RequestInterstitial, interstitialAvailable = "+interstitialAvailable);

		if(requestingInterstitial)
			return;
		if(interstitialAvailable)
			return;

		requestingInterstitial = true;
		sponsorPayPlugin.RequestInterstitialAds();

		return;
	}

	public void ShowInterstitial(Action callback, float delay = 1f)
	{
		Logger.Info("RewardAdsManager::ShowInterstitial, interstitialAvailable = "+interstitialAvailable);

		// Stores the callback for the close or error handler, marks the interstitial consumed, and
		// shows it after delay seconds.
		InterstitialCallback = callback;
		interstitialAvailable = false;
		Invoke("_ShowInterstial", delay);
		return;
	}

	void _ShowInterstial()
	{
		sponsorPayPlugin.ShowInterstitialAd();
	}

	/// <summary>
	/// Tags the video's purpose so OnMBEResultReceived applies the skip cooldown; the multiplier
	/// and unlock variants below set their own flags.
	/// </summary>
	public void ShowOfferToSkip(){
		if(offersAvailable)
		{
			sponsorPayPlugin.StartBrandEngage();
			offersAvailable = false;
			skipVideo = true;
		}
	}
	
	public void ShowOfferForMultiplier(){
		if(offersAvailable)
		{
			sponsorPayPlugin.StartBrandEngage();
			offersAvailable = false;
			multiplierVideo = true;
		}
	}

	public void ShowOfferForUnlockLevel(){
		if(offersAvailable)
		{
			sponsorPayPlugin.StartBrandEngage();
			offersAvailable = false;
			unlockVideo = true;
		}
	}

	/// <summary>
	/// Sets the multiplier expiry three hours ahead and, if push is enabled, reschedules the local
	/// notifications.
	/// </summary>
	public void ActivateMultiplier()
	{
		SaveManager.User.LuckyCat = DateTime.Now.AddSeconds(SecondsBeforeMultiplier).ToBinary();
		timeStartedLuckyCat = DateTime.FromBinary(SaveManager.User.LuckyCat);

		if(SaveManager.User.PushActivated)
			SetNotifications ();
	}

	/// <summary>
	/// Clears pending local notifications and the badge, then schedules a multiplier reminder when
	/// the stored expiry's binary value exceeds now's, followed by daily reminders for days 1 to 6.
	/// Badges count up across them: 1 for the multiplier reminder and 2 to 7 for the days, or 1 to
	/// 6 without it.
	/// </summary>
	void SetNotifications()
	{
		ISN_Singleton<IOSNotificationController>.Instance.CancelAllLocalNotifications();
		ISN_Singleton<IOSNotificationController>.Instance.ApplicationIconBadgeNumber(0);
		
		var played =SaveManager.User.LevelsCompleted + SaveManager.User.BonusLevelsCompleted;
		var available = SaveManager.User.GetAllLevels().Count;
		
		string message = LanguageManager.Instance.GetTextValue("LocalNotification.GiveUp");
		int badge = 1;


		// LuckyCat
		if(SaveManager.User.LuckyCat > DateTime.Now.ToBinary()) {
			DateTime date = DateTime.FromBinary(SaveManager.User.LuckyCat);
			ISN_LocalNotification notificationLuckyCat = new ISN_LocalNotification(date, LanguageManager.Instance.GetTextValue("LocalNotification.LuckyCat"), true);
			notificationLuckyCat.SetBadgesNumber(badge++);
			notificationLuckyCat.Schedule();
		}



		// The progress text replaces the give-up text only when some but not all levels are done,
		// for example 40 of 100.
		if(played > 0 && played < available)
		{
			message = string.Format(LanguageManager.Instance.GetTextValue("LocalNotification.Played"), played, available);
		}
		
		// Following Days
		int day;
		
		for (day = 1; day < 7; day++)
		{
			ISN_LocalNotification notification = new ISN_LocalNotification(DateTime.Now.AddDays(day), message, true);
			notification.SetBadgesNumber(badge++);
			notification.Schedule();
		}
	}

	public void PlayedOrbitOrInterstitial(){
		// Toggles the flag on each call, so successive calls alternate, and saves at once.
		SaveManager.User.ShowOrbitOrInterstitial = !SaveManager.User.ShowOrbitOrInterstitial;
		SaveManager.Save();
	}


	public void OnNativeExceptionReceivedFromSDK(string message)
	{
		// A native error drops any loaded offer and clears the pending flag without scheduling a
		// retry.
		offersAvailable = false;
		requestingOffers = false;
	}

	public void OnSPInterstitialStatusCloseReceived (string closeReason)
	{
		Logger.Info("RewardAdsManager::OnSPInterstitialStatusCloseReceived "+closeReason);
		interstitialAvailable = false;
		requestingInterstitial = false;
		// The callback runs once and is then cleared, so a later close cannot call it again; a new
		// request follows in 60 seconds.
		if(InterstitialCallback != null) {
			InterstitialCallback();
			InterstitialCallback = null;
		}

		Invoke("RequestInterstitial", 60f);
	}

	public void OnSPInterstitialStatusErrorReceived (string message)
	{
		Logger.Info("RewardAdsManager::OnSPInterstitialStatusErrorReceived "+message);
		interstitialAvailable = false;
		requestingInterstitial = false;
		// Unlike a close, a display error schedules no new request.
		if(InterstitialCallback != null) {
			InterstitialCallback();
			InterstitialCallback = null;
		}
	}
	
	public void OnSPInterstitialResponseReceived(bool adsAvailable)
	{
		Logger.Info("RewardAdsManager::OnSPInterstitialResponseReceived "+adsAvailable);
		interstitialAvailable = adsAvailable;
		requestingInterstitial = false;

		// An empty response retries after 60 seconds; a loaded interstitial waits to be shown.
		if(!interstitialAvailable)
			Invoke("RequestInterstitial", 60f);
	}
	
	public void OnSPInterstitialErrorReceived(string message)
	{
		Logger.Info("RewardAdsManager::OnSPInterstitialErrorReceived "+message);
		// A request error clears both flags without retrying.
		interstitialAvailable = false;
		requestingInterstitial = false;
	}
	
	public void OnSPBrandEngageResponseReceived(bool offersAvail)
	{
		offersAvailable = offersAvail;
		requestingOffers = false;

		// A loaded offer refreshes the multiplier display at once; if none is loaded, the request
		// is retried after 60 seconds.
		if(offersAvailable) {
			DoubleCheckLuckyCatTimer();

			Hashtable data = new Hashtable(2);
			data.Add("time", TimeHelper.GetFormattedTimeToSpawnHours(Mathf.Clamp((float)timeStartedLuckyCat.Subtract(DateTime.Now).TotalMilliseconds, 0f, 1000000000f)));
			data.Add("IsMultiplierActive", IsMultiplierActive());
			EventManager.instance.QueueEvent(new MultiplierAvailabilityEvent(data));;
		} else {
			Invoke("RequestOffers", 60f);
		}
	}
	
	public void OnSPBrandEngageErrorReceived(string message)
	{
		requestingOffers = false;
		offersAvailable = false;
	}
	
	public void OnMBEResultReceived(string message)
	{
		// Turns the plugin's result string into a WatchVideoEvent. Only a finished video carries
		// the purpose flags, and any other string queues nothing.
		switch (message) {
			
		case "CLOSE_FINISHED":
			Hashtable data = new Hashtable(5);
			data.Add("result", "CLOSE_FINISHED");
			data.Add("reason", string.Format(LanguageManager.Instance.GetTextValue("Notification.WatchVideo.Success"), 5));
			data.Add("skipVideo", skipVideo);
			data.Add("multiplierVideo", multiplierVideo);
			data.Add("unlockVideo", unlockVideo);
			
			EventManager.instance.QueueEvent(new WatchVideoEvent(data));
			break;
		
		case "CLOSE_ABORTED":
			Hashtable data2 = new Hashtable(2);
			data2.Add("result", "CLOSE_ABORTED");
			data2.Add("reason", LanguageManager.Instance.GetTextValue("Notification.WatchVideo.Aborted"));
			
			EventManager.instance.QueueEvent(new WatchVideoEvent(data2));
			break;
		
		case "ERROR":
			Hashtable data3 = new Hashtable(2);
			data3.Add("result", "ERROR");
			data3.Add("reason", LanguageManager.Instance.GetTextValue("Notification.WatchVideo.Failed"));
			
			EventManager.instance.QueueEvent(new WatchVideoEvent(data3));
			break;
		}
		
		// Cooldowns apply whatever the result. A skip video locks skip offers for twenty hours, a
		// plain shop video locks shop offers for five minutes, and multiplier or unlock videos set
		// none here.
		if(skipVideo){
			SaveManager.User.SkipLevelVideo = DateTime.Now.AddSeconds(SecondsBeforeSkipAd).ToBinary();
			timeStartedSkipLevelVideo = DateTime.FromBinary(SaveManager.User.SkipLevelVideo);
		} else if(!multiplierVideo && !unlockVideo){
			SaveManager.User.LastTimeWatchedAd = DateTime.Now.AddSeconds(SecondsBeforeAd).ToBinary();
			timeStarted = DateTime.FromBinary(SaveManager.User.LastTimeWatchedAd);
		}
		
		// The purpose flags are cleared so the next video starts untagged, then offers are
		// requested again in 60 seconds.
		skipVideo = false;
		multiplierVideo = false;
		unlockVideo = false;
		
		Invoke("RequestOffers", 60f);
	}
}
