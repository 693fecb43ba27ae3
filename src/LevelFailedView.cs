/*
 * Drives the level-failed modal. Show sets the title and balance and opens the modal.
 * UpdateFacebookView picks the panel height, background sprite and skip button group from the
 * login state, the current level's saved stars and bonus flag, and whether a skip video is
 * available. Handlers lay the panel out again on Facebook login or image updates and refresh the
 * shown balance after purchases. When a skip video finishes they mark the game as finishing, fire
 * a skipped-level event and hide the modal. WatchVideoAds starts the skip offer and redoes the
 * layout a second later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LevelFailedView : MonoBehaviour, IEventListener
{
    public RectTransform Background;

    public Text Title;

    public GameObject FbOnlineGroup;
    public GameObject FbOfflineGroup;
    public Image FbImage;
    public Text FbName;

    public GameObject FbConnectButton;

    public Text TextCoinsBalance;
    public Text TextCoinsSkip;

    public GameObject ButtonGroupSkip;
    public GameObject ButtonGroupSkipAndVideo;

    public Image BackgroundImg;

    public Sprite BackgroundSpriteNoSkip;
    public Sprite BackgroundSpriteWithSkip;
    public Sprite BackgroundSpriteWithSkipAndVideo;

    private BaseModalView _modal;

    /// <summary>
    /// Returns true for every event; data that is not a Hashtable is read as null.
    /// </summary>
    bool IEventListener.HandleEvent(IEvent evt)
    {
        var hashtable = evt.GetData() as Hashtable;

        switch (evt.GetName())
        {
            case "FacebookEvent":
                // Exceptions while reading the data are logged at info level and dropped; a false
                // Login value changes nothing.
                try
                {
                    if (hashtable.ContainsKey("Login"))
                    {
                        // Login Success
                        
                        if ((bool)hashtable["Login"])
                        {
                            UpdateFacebookView();
                        }
                    }
                    else if (hashtable.ContainsKey("ImageUpdated") && (bool)hashtable["ImageUpdated"])
                    {
                        // Image Success
                        
                        UpdateFacebookView();
                    }
                }
                catch (System.Exception e)
                {
                    Logger.Info(e.Message);
                }

            break;

            case "PurchaseEvent":

                    // Only the id is read here. The displayed balance becomes the saved coins plus
                    // the pack's amount: for example, 50 saved plus coins3 shows 450. Remove-ads
                    // and unknown ids add 0.
                    if (hashtable != null && hashtable.ContainsKey("id"))
                    {
                        int addedCoins = 0;

                        switch (hashtable["id"].ToString())
                        {
                            case "com.gameanalytics.hyspherical2.coins1":

                                addedCoins = 25;
                                
                                break;

                            case "com.gameanalytics.hyspherical2.coins2":

                                addedCoins = 100;
                                
                                break;

                            case "com.gameanalytics.hyspherical2.coins3":

                                addedCoins = 400;
                                
                                break;

                            case "com.gameanalytics.hyspherical2.coins4":

                                addedCoins = 1000;
                                
                                break;

                            case "com.gameanalytics.hyspherical2.removeads":

                                break;

                            default:

                                Debug.LogError("Unknown ID: " + hashtable["id"].ToString());
                                
                                break;
                        }
                        
                        TextCoinsBalance.text = "" + (SaveManager.User.Coins + addedCoins);
                    }

                break;

            case "WatchVideoEvent":

                    if (hashtable != null && hashtable.ContainsKey("result"))
                    {
                        string result = (string)hashtable["result"];
                        
                        switch (result)
                        {
                            case "CLOSE_FINISHED":

                                    // Only a finished video flagged skipVideo skips the level: the
                                    // game state becomes FINISHING, then the skipped-level event
                                    // is triggered and the modal is hidden with animation.
                                    if (hashtable.ContainsKey("skipVideo") && (bool)hashtable["skipVideo"])
                                    {
                                        GameStateManager.Instance.State = GameState.FINISHING;
                                        
                                        var skippedEvent = new SkippedLevelEvent();
                                        EventManager.instance.TriggerEvent(skippedEvent);
                                        
                                        _modal.Hide(true);
                                    }

                                break;
                        }

                        // Stops the indicator that WatchVideoAds started, for every event carrying
                        // a result, whether the video finished or not.
                        SetActivityIndicator(false);
                    }

                break;
        }

        return true;
    }

    private void Start()
    {
        _modal = GetComponent<BaseModalView>();

        EventManager.instance.AddListener(this, "FacebookEvent");
        EventManager.instance.AddListener(this, "WatchVideoEvent");
        EventManager.instance.AddListener(this, "PurchaseEvent");

        UpdateFacebookView();
    }

    private void UpdateFacebookView()
    {
        if (FacebookManager.IsLoggedIn)
        {
            var item = SaveManager.User.GetLevel(GameStateManager.Instance.Level);

            // The skip offer appears only for a level still at 0 stars that is not a bonus level.
            // The group with the video button is chosen when a skip video ad is available.
            // Logged-in heights are 1400 with either skip group and 1200 without.
            if (item.Stars == 0 && !item.IsBonus)
            {
                if (RewardAdsManager.Instance.IsSkipVideoAdsAvailable())
                {
                    Background.sizeDelta = new Vector2(Background.rect.width, 1400f);
            
                    ButtonGroupSkip.gameObject.SetActive(false);
                    ButtonGroupSkipAndVideo.gameObject.SetActive(true);
                    
                    BackgroundImg.sprite = BackgroundSpriteWithSkipAndVideo;
                }
                else
                {
                    Background.sizeDelta = new Vector2(Background.rect.width, 1400f);
            
                    ButtonGroupSkip.gameObject.SetActive(true);
                    ButtonGroupSkipAndVideo.gameObject.SetActive(false);
                    
                    BackgroundImg.sprite = BackgroundSpriteWithSkip;
                }
            }
            else
            {
                Background.sizeDelta = new Vector2(Background.rect.width, 1200f);
                
                ButtonGroupSkip.gameObject.SetActive(false);
                ButtonGroupSkipAndVideo.gameObject.SetActive(false);
                BackgroundImg.sprite = BackgroundSpriteNoSkip;
            }

            FbOnlineGroup.SetActive(true);
            FbOfflineGroup.SetActive(false);
            
            // A null name clears the label; a null image keeps the previous sprite.
            if (GameStateManager.Instance.Name != null)
            {
                FbName.text = GameStateManager.Instance.Name;
            }
            else
            {
                FbName.text = string.Empty;
            }

            if (GameStateManager.Instance.Image != null)
            {
                var texture = GameStateManager.Instance.Image;

                FbImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }
        else
        {
            // Logged out, each height is 100 lower: 1300 with a skip group and 1100 without. The
            // offline group is shown instead of the profile group.
            Logger.Info("UpdateFacebookView() Else!");

            var item = SaveManager.User.GetLevel(GameStateManager.Instance.Level);

            if (item.Stars == 0 && !item.IsBonus)
            {                
                if (RewardAdsManager.Instance.IsSkipVideoAdsAvailable())
                {
                    Background.sizeDelta = new Vector2(Background.rect.width, 1300f);
            
                    ButtonGroupSkip.gameObject.SetActive(false);
                    ButtonGroupSkipAndVideo.gameObject.SetActive(true);
                    
                    BackgroundImg.sprite = BackgroundSpriteWithSkipAndVideo;
                }
                else
                {
                    Background.sizeDelta = new Vector2(Background.rect.width, 1300f);
            
                    ButtonGroupSkip.gameObject.SetActive(true);
                    ButtonGroupSkipAndVideo.gameObject.SetActive(false);
                    
                    BackgroundImg.sprite = BackgroundSpriteWithSkip;
                }
            }
            else
            {
                Background.sizeDelta = new Vector2(Background.rect.width, 1100f);
                
                ButtonGroupSkip.gameObject.SetActive(false);
                ButtonGroupSkipAndVideo.gameObject.SetActive(false);
                BackgroundImg.sprite = BackgroundSpriteNoSkip;
            }

            FbOnlineGroup.SetActive(false);
            FbOfflineGroup.SetActive(true);
        }
    }

    public void Show(int levelNumber, bool isBonus, bool isAnimated)
    {
        if (isBonus)
        {
            Title.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("BonusLevelXFailed"), levelNumber);
        }
        else
        {
            Title.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("LevelXFailed"), levelNumber);

        }

        // The balance is reread from the saved user on each Show.
        SetBalance();
        
        _modal.Show(isAnimated);
    }

    public void SetBalance()
    {
        TextCoinsBalance.text = "" + SaveManager.User.Coins;
    }

    public void GetLevelHelp()
    {
        // Passes the current level's saved record to the help display.
        Lvl item = SaveManager.User.GetLevel(GameStateManager.Instance.Level);

        EveryplayManager.Instance.ShowHelp(item);
    }

    public void WatchVideoAds()
    {
        // Does nothing unless an offer is available.
        if (RewardAdsManager.Instance.IsOfferAvailable)
        {
            SetActivityIndicator(true);
            
            RewardAdsManager.Instance.ShowOfferToSkip();
            
            // Invoke looks the method up by name, so renaming UpdateFacebookView stops this call.
            // After one second the layout is redone, so the skip groups reflect any change in ad
            // availability.
            Invoke("UpdateFacebookView", 1f);
        }
    }
    /// <summary>
    /// Starts or stops the platform's activity indicator; WatchVideoAds starts it, and the
    /// video-result handler stops it.
    /// </summary>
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
