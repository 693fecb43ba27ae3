using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameAnalyticsSDK;
using SmartLocalization;
using UnityEngine.SocialPlatforms;
using Vectrosity;
#if UNITY_IOS
#endif

public class GameSceneManager : MonoBehaviour, IEventListener
{
    private ApplicationController _appController;
    private GameController _gameController;
    private bool _sceneDataSetup;

    public Material BackgroundMaterial;
    [SerializeField] private GameObject GameShade;
    public HUDView HUDViewObject;
    public LevelCompletedView LevelCompletedViewObject;
    public LevelFailedView LevelFailedViewObject;
    public LevelSkippedView LevelSkippedViewObject;
    public MenuView MenuViewObject;

	private Texture2D _gameTexture;
	private Texture2D _facetwitTexture;
	private MeshRenderer _background;


	bool IEventListener.HandleEvent(IEvent evt)
	{
		Hashtable hashTable = evt.GetData() as Hashtable;

		switch (evt.GetName())
		{

		case "FaceTwitEvent":
			{
				if (hashTable != null) {
					if (hashTable.ContainsKey("success") && hashTable ["success"].Equals(true)) {
						NotificationManager.Instance.ShowNotification (LanguageManager.Instance.GetTextValue ("Notification.PostSuccess"), NotificationStyle.SUCCESS);
						if (hashTable.ContainsKey ("sns") && (hashTable ["sns"] == "twitter"))
						{
							Lvl level = SaveManager.User.GetLevel(GameStateManager.Instance.Level);
							string name = "Social:Twitter:" + level.Number.ToString("D3");
							GameAnalytics.NewDesignEvent(name, 1);
						} 
						else if (hashTable.ContainsKey ("sns") && (hashTable ["sns"] == "facebook"))
						{
							Lvl level = SaveManager.User.GetLevel(GameStateManager.Instance.Level);
							string name = "Social:Facebook:" + level.Number.ToString("D3");
							GameAnalytics.NewDesignEvent(name, 1);
						}
						string n1 = "com.gameanalytics.hyspherical2.social";
						if(!AchievementManager.Instance.isUnlocked(n1) ){
							AchievementManager.Instance.unlockAchievement (n1);
						}
					} else {
						NotificationManager.Instance.ShowNotification (LanguageManager.Instance.GetTextValue ("Notification.PostFail"), NotificationStyle.ERROR);
					}
				}
			}
      		return true;

		case "HUDEvent":
			{
				if (hashTable != null) {
					if (hashTable.ContainsKey ("show")) {
						ShowHUD (true);
					} else if (hashTable.ContainsKey ("hide")) {
						HideHUD (true);
					}
					if (hashTable.ContainsKey ("stars")) {
						HUDViewObject.SetStarCount ((int)hashTable ["stars"]);
					}
					if (hashTable.ContainsKey ("hideStarCount")) {
						HUDViewObject.HideStarCount ();
					}
					if (hashTable.ContainsKey ("secondsToCompleteLevel")) {
						HUDViewObject.InitTimeBar ((float)hashTable ["secondsToCompleteLevel"]);
					}
					if (hashTable.ContainsKey ("timeSpentOnLevelSinceFirstSphere")) {
						HUDViewObject.SetTimeBarValue ((float)hashTable ["timeSpentOnLevelSinceFirstSphere"]);
					}
				}
			}
			return true;

		case "ModalEvent":
			{
				if (hashTable != null) {
					HideHUD (false);
					if (hashTable.ContainsKey ("name")) {
						if (hashTable ["name"].Equals ("LevelCompleted")) {
							LevelCompletedViewObject.Show ((int)hashTable ["levelNumber"], (int)hashTable ["prevStarCount"], (int)hashTable ["starCount"], (bool)hashTable ["isBonus"], true);
						} else if (hashTable ["name"].Equals ("LevelFailed")) {
							LevelFailedViewObject.Show ((int)hashTable ["levelNumber"], (bool)hashTable ["isBonus"], true);
						} else if (hashTable ["name"].Equals ("LevelSkipped")) {
							LevelSkippedViewObject.Show ((int)hashTable ["levelNumber"], true);
						}
					}
				}
			}
			return true;

		case "RewardEvent":
			{
				Logger.Info ("GameSceneManager: Reward event.");
				if (hashTable != null && hashTable.ContainsKey ("reward"))
				{	
					string reward = hashTable ["reward"].ToString ();

					switch (reward)
					{
					case "None":
						{
							GameOver ();
						}
						break;
                            
					case "Continue":
						{
							ResetAndContinueLevel ();
						}
               			break;
               
					}
				}
			}
			return true;
		}
		return true;
	}

    public void FacebookConnect(){
		FacebookManager.Instance.FacebookLogin();
    }

    private void Awake()
    {
        //Get objects
        _appController = ApplicationController.Instance;
        _gameController = GameObject.Find("_GameController").GetComponent<GameController>();
        _background = GameObject.Find("Background").GetComponent <MeshRenderer>();

        HUDViewObject.gameObject.SetActive(true);
        HUDViewObject.SetStarCount(3);
        MenuViewObject.gameObject.SetActive(true);
        LevelCompletedViewObject.gameObject.SetActive(true);
        LevelFailedViewObject.gameObject.SetActive(true);
        LevelSkippedViewObject.gameObject.SetActive(true);
    }

    private void Start()
    {
		GameStateManager.Instance.State = GameState.STOPPED;
		EventManager.instance.AddListener(this, "HUDEvent");
		EventManager.instance.AddListener(this, "ModalEvent");
		EventManager.instance.AddListener(this, "FaceTwitEvent");
		EventManager.instance.AddListener(this, "RewardEvent");

		CameraFade.StartAlphaFade ((Color)new Color32(255, 246, 226, 255), true, 0.3f, 0f, () => {
			Handheld.StopActivityIndicator();
		});
       
        SetBackgroundColor();
        ShowHUD(false);
        LoadUserData();
	}

    // Update is called once per frame
    private void Update()
    {
    }

    private void SetBackgroundColor(){
    }

    private void LoadUserData()
    {       
        Invoke("StartLevel",1f);
    }

    public void StartLevel()
    {
        if (GameStateManager.Instance.State == GameState.STARTING)
        {
            return;
        }
        _gameController.StartLevel();
	}

    public void RestartLevel()
    {
        EndGame();
        SwitchScene("Game");
    }

    public void ResetAndContinueLevel()
    {
        Time.timeScale = 1;

		ShowHUD (true);
		Hashtable data = new Hashtable();
		data.Add ("stars", 3);
		HUDEvent evt = new HUDEvent(data);
		EventManager.instance.TriggerEvent(evt);

		GameStateManager.Instance.Crashes = 0;
		GameStateManager.Instance.State = GameState.STARTED;
    }

    public void GameOver()
    {
      	Time.timeScale = 1;
        GameStateManager.Instance.State = GameState.FAILING;

        GameOverEvent evt = new GameOverEvent();
		EventManager.instance.TriggerEvent(evt);
    }

    public void GoToMap()
    {
        EndGame();
        SaveManager.User.ShowStartView = false;
        SwitchScene("Map");
    }

    public void ShowOrbitAdsOnRestart()
    {
        if (SaveManager.User.GetCurrentLevelIndex() > 5 && !SaveManager.User.RemoveAds)
        {
            if (RewardAdsManager.Instance.IsInterstitialAvailable())
            {
                RewardAdsManager.Instance.ShowInterstitial(RestartLevel, 0);
                RewardAdsManager.Instance.PlayedOrbitOrInterstitial();
            }
            else
            {
                RestartLevel();
            }
        }
        else
        {
            RestartLevel();
        }
    }

    public void ShowOrbitAds()
    {
        if (SaveManager.User.GetCurrentLevelIndex() > 5 && !SaveManager.User.RemoveAds)
        {
            if (RewardAdsManager.Instance.IsInterstitialAvailable())
            {
                RewardAdsManager.Instance.ShowInterstitial(GoToMap, 1);
                RewardAdsManager.Instance.PlayedOrbitOrInterstitial();
            }
            else
            {
                GoToMap();
            }
        }
        else
        {
            GoToMap();
        }
    }

    [AOT.MonoPInvokeCallback(typeof(Action<int>))]
    private static void OrbitCallBack(int status)
    {
        if ((ChartboostAdStatus)status == ChartboostAdStatus.CLOSED)
        {
            GameObject.Find("_SceneManager").GetComponent<GameSceneManager>().GoToMap();
        }
    }

    [AOT.MonoPInvokeCallback(typeof(Action<int>))]
    private static void OrbitCallBackRestart(int status)
    {
        if ((ChartboostAdStatus)status == ChartboostAdStatus.CLOSED)
        {
            GameObject.Find("_SceneManager").GetComponent<GameSceneManager>().RestartLevel();
        }
    }


    public void PauseGame()
    {
        if (GameStateManager.Instance.State != GameState.STARTED)
        {
            return;
        }

        if (GameStateManager.Instance.State != GameState.PAUSED)
        {
            GameStateManager.Instance.State = GameState.PAUSED;

            EveryplayManager.Instance.PauseRecording();
			Time.timeScale = 0f;

			MenuViewObject.GetComponent<BaseModalView>().Show(true);
        }
    }

    public void ResumeGame()
    {
        if (GameStateManager.Instance.State == GameState.PAUSED)
        {
            GameStateManager.Instance.State = GameState.STARTED;

            EveryplayManager.Instance.ResumeRecording();
			Time.timeScale = 1f;

			MenuViewObject.GetComponent<BaseModalView>().Hide(true);
        }
    }

    public void EndGame(){
		Time.timeScale = 1f;
    }

    public void ShowHUD(bool isAnimated)
    {
		HUDViewObject.gameObject.SetActive (true);
    }

    public void HideHUD(bool isAnimated)
    {
		HUDViewObject.gameObject.SetActive (false);
    }

    public void Share(string service)
    {
        switch (service)
        {
            case "Facebook":
				StartCoroutine(ShareWithPhoto("Facebook", LanguageManager.Instance.GetTextValue("Notification.Facebook.Hooked")));
				break;
			case "Twitter":
				StartCoroutine(ShareWithPhoto("Twitter", LanguageManager.Instance.GetTextValue("Notification.Twitter.Hooked")));
                break;
			case "Everyplay":
				Lvl level = SaveManager.User.GetLevel(GameStateManager.Instance.Level);
                EveryplayManager.Instance.ShowSharingModal(level);
                break;
            case "FacebookPhoto":
				StartCoroutine(TakeSnapshot(Screen.width, Screen.height, "Facebook"));
                break;
            case "TwitterPhoto":
				StartCoroutine(TakeSnapshot(Screen.width, Screen.height, "Twitter"));
                break;
        }
    }

    public void WatchVideoAd(string reward)
    {
		HideHUD (true);
		RewardAdsManager.Instance.ShowOffer (reward);
	}

    public void GoToTutorial()
    {
        EndGame();
        SaveManager.User.ShowStartView = false;
        SwitchScene("Tutorials");
    }

    public void GotoCalibration()
    {
        EndGame();
        SwitchScene("Calibration");
    }

    public void ShowGameCenter(){
        AchievementManager.Instance.showLeaderBoards();
    }

	void SwitchScene(string name)
	{
		EveryplayManager.Instance.StopRecording();
		CameraFade.StartAlphaFade ((Color)new Color32(255, 246, 226, 255), false, 0.3f, 0f, () => {

			Handheld.StartActivityIndicator ();
			Application.LoadLevel(name);
			GameStateManager.Instance.State = GameState.STOPPED;
			
		});
	}

	public IEnumerator ShareWithPhoto(string service, string socialText)
	{
		yield return new WaitForEndOfFrame ();

		switch (service)
		{
		case "Facebook":
			try
			{
				_facetwitTexture = (Texture2D)Resources.Load("facetwit", typeof(Texture2D));
			}
			catch (Exception ex)
			{
				Logger.Info("FacetwitTexture failed: " + ex.Message);
			}

			if(_facetwitTexture != null ) StartCoroutine(FacetwitSharing("Facebook", socialText));
			break;
		case "Twitter":
			try
			{
				_facetwitTexture = (Texture2D)Resources.Load("facetwit", typeof(Texture2D));
			}
			catch (Exception ex)
			{
				Logger.Info("FacetwitTexture failed: " + ex.Message);
			}

			if(_facetwitTexture != null ) StartCoroutine(FacetwitSharing("Twitter", socialText));
			break;
		}
	}

	IEnumerator FacetwitSharing(string service, string socialText)
	{
		yield return new WaitForEndOfFrame ();

		if (service == "Facebook") {
			ISN_Singleton<IOSSocialManager>.Instance.FacebookPost (socialText, null, _facetwitTexture);
		} else {
			ISN_Singleton<IOSSocialManager>.Instance.TwitterPost (socialText, null, _facetwitTexture);
		}

	}

    public IEnumerator TakeSnapshot(int width, int height, string service)
    {
        if (_gameTexture != null)
        {
            Destroy(_gameTexture);
        }
        _gameTexture = null;

        yield return new WaitForEndOfFrame();

        try
        {
            Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texture.Apply();

            _gameTexture = texture;
        }
        catch (Exception ex)
        {
            Logger.Info("TakeSnapshot failed: " + ex.Message);
        }
        finally
        {
            StartCoroutine(PhotoSharing(service));
        }
    }

    private IEnumerator PhotoSharing(string service)
    {
        yield return new WaitForEndOfFrame();

        int level = SaveManager.User.GetLevel(GameStateManager.Instance.Level).Number;

        if (service == "Facebook")
        {
            var socialMessage =  string.Format(LanguageManager.Instance.GetTextValue("Notification.Facebook.LevelCompleted"), level);
            AndroidSocialGate.StartShareIntent(string.Empty, socialMessage, _gameTexture, "facebook.katana");
			Logger.Info ("AndroidSocialGate.StartShareIntent () " + socialMessage + " service: " + service);
			yield return new WaitForSeconds(3f);
			Hashtable hashTable = new Hashtable(2);
			hashTable.Add ("success", true);
			hashTable.Add ("sns", "facebook");
			FaceTwitEvent evt = new FaceTwitEvent (hashTable);
			EventManager.instance.QueueEvent (evt);
        }
        else
        {
			var socialMessage = string.Format(LanguageManager.Instance.GetTextValue("Notification.Twitter.LevelCompleted"), level);

			AndroidSocialGate.StartShareIntent(string.Empty, socialMessage, _gameTexture, "twi");
			Logger.Info ("AndroidSocialGate.StartShareIntent () " + socialMessage + " service: " + service);
			yield return new WaitForSeconds(3f);
			Hashtable hashTable = new Hashtable(2);
			hashTable.Add ("success", true);
			hashTable.Add ("sns", "twitter");
			FaceTwitEvent evt = new FaceTwitEvent (hashTable);
			EventManager.instance.QueueEvent (evt);
        }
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

    public void OnDebugButtonClick()
    {
	}
}
