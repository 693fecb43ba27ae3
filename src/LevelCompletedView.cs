/*
 * Drives the level-completed modal. Show fills the title, star and coin counters and the balance,
 * picks an Animator trigger from the star counts, toggles the multiplier cat and opens the modal.
 * Facebook login or image events lay the panel out for the logged-in or logged-out state.
 * Successful share events update that network's button and refresh the balance. Public helpers
 * such as BalanceAmountAdd3, PlayCoins and WatchReplay are not called from this class.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LevelCompletedView : MonoBehaviour, IEventListener
{
    public RectTransform Background;

    public Text Title;

	public StarsCollectedView Stars;
	public CoinsCollectedView Coins;

	public GameObject FbOnlineGroup;
	public GameObject FbOfflineGroup;
	public Image FbImage;
	public Text FbName;

    public Image EveryplayImage;

    public Text TextCoinsBalanceLabel;
    public Text TextCoinsBalanceAmount;
    
    public Image BackgroundImg;
    public Sprite BackgroundSpriteLoggedIn;
    public Sprite BackgroundSpriteLoggedOut;
	
	private BaseModalView _modal;
    private Animator _animator;

    public Animator animatorFacebook;
    public Animator animatorTwitter;
    public Animator animatorCat;

    bool IEventListener.HandleEvent(IEvent evt)
    {
        var hashtable = evt.GetData() as Hashtable;

        switch (evt.GetName())
        {
            case "FacebookEvent":
                    // Any exception while reading the data, such as a missing key or a non-bool
                    // value, is logged at info level and dropped; a false Login value leaves the
                    // view unchanged.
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
            
            case "FaceTwitEvent":
                    // Only successful shares update the button for their network; the balance is
                    // refreshed for every successful share, whichever network it was.
                    if (hashtable != null && hashtable.ContainsKey("success") && hashtable["success"].Equals(true))
                    {
                        if(hashtable.ContainsKey("sns") && hashtable["sns"] == "facebook")
                        {
                            SetFacebookButtonCoins();
                        }
                        else if(hashtable.ContainsKey("sns") && hashtable["sns"] == "twitter")
                        {
                            SetTwitterButtonCoins();
                        }
                        SetBalance();
                    }
                break;
        }

        return true;
    }

    private void Start()
    {
        _modal = GetComponent<BaseModalView>();
        _animator = GetComponent<Animator>();

        EventManager.instance.AddListener(this, "FacebookEvent");
        EventManager.instance.AddListener(this, "FaceTwitEvent");

        UpdateFacebookView();
        
        SetBalance();
    }

    private void UpdateFacebookView()
    {
        // Logged in uses a background height of 1650 and the logged-in sprite, with the profile
        // group shown; logged out uses 1500 and hides the profile group without enabling the
        // offline group.
        if (FacebookManager.IsLoggedIn)
        {
            Background.sizeDelta = new Vector2(Background.rect.width, 1650f);
            
            FbOnlineGroup.SetActive(true);
            FbOfflineGroup.SetActive(false);
            
            BackgroundImg.sprite = BackgroundSpriteLoggedIn;

            // A null name clears the label; a null image leaves the previous sprite in place.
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

                // The sprite covers the whole texture, with a centred pivot.
                FbImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }
        else
        {
            Background.sizeDelta = new Vector2(Background.rect.width, 1500f);
            
            BackgroundImg.sprite = BackgroundSpriteLoggedOut;
            
            FbOnlineGroup.SetActive(false);
        }
    }

	public void Show(int levelNumber, int prevStarCount, int starCount, bool isBonus, bool isAnimated)
	{
		// Bonus levels hide both counters, move the title down and always fire the "3-3" trigger.
		if (isBonus)
		{
			Title.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("BonusLevelXCompleted"), levelNumber);

			Title.rectTransform.anchoredPosition = new Vector2(0f, -80f);
			
			Coins.SetCount(0);
			Coins.gameObject.SetActive(false);
			
			Stars.gameObject.SetActive(false);

			_animator.SetTrigger("3-3");
		}
		else
		{
			Title.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("LevelXCompleted"), levelNumber);

			Title.rectTransform.anchoredPosition = new Vector2(0f, 0f);
            // Coins earned are the new stars, clamped to 0..3, and tripled while the multiplier is
            // active. Example: prev 1 and now 3 gives 2, or 6 with the multiplier, so the balance
            // shows the saved coins minus 6.
            var addedCount = Mathf.Clamp(starCount - prevStarCount, 0, 3);
            addedCount = !RewardAdsManager.Instance.IsMultiplierActive() ? addedCount : addedCount * 3;
            TextCoinsBalanceAmount.text = "" + (SaveManager.User.Coins - addedCount);

            // Coins
            if (RewardAdsManager.Instance.IsMultiplierActive() && addedCount != 0)
            {
                // With the multiplier and a nonzero gain the counter is set to 3, not to the
                // tripled amount.
                Coins.SetCount(3);
            }
            else
            {
                Coins.SetCount(Mathf.Clamp(starCount - prevStarCount, 0, 3));

            }
            
            Stars.gameObject.SetActive(true);
			
            // The lower of the two counts is passed first, so a replay that earns fewer stars than
            // before shows no loss.
            Stars.SetCount(Mathf.Min(prevStarCount, starCount), starCount);

            // The trigger name encodes the counts: the example above gives "1-3-6" with the
            // multiplier or "1-3" without, and each name must match an Animator parameter.
            if (RewardAdsManager.Instance.IsMultiplierActive() && addedCount != 0)
            {
                Logger.Info(Mathf.Min(prevStarCount, starCount) + "-" + starCount + "-" + addedCount);

                _animator.SetTrigger(Mathf.Min(prevStarCount, starCount) + "-" + starCount + "-" + addedCount);
            }
            else
            {
                _animator.SetTrigger(Mathf.Min(prevStarCount, starCount) + "-" + starCount);
            }
		}

        // Logged for bonus levels too, although they fired "3-3".
        Logger.Info("trigger: " + Mathf.Min(prevStarCount, starCount) + "-" + starCount);

        SetMultiplerCatAnimation();
        
		_modal.Show(isAnimated);
	}

    public void SetFacebookButtonCoins()
    {
        var itemData = SaveManager.User.GetLevel(GameStateManager.Instance.Level);

        // Shows the coin badge while the current level has not been shared yet, and the shared
        // state once it has.
        if (!itemData.HasBeenShared)
        {
            animatorFacebook.SetTrigger("ShowCoins");
        }
        else
        {
            animatorFacebook.SetTrigger("ShowShared");
        }
    }

    public void SetTwitterButtonCoins()
    {
        var itemData = SaveManager.User.GetLevel(GameStateManager.Instance.Level);

        if (!itemData.HasBeenTweeted)
        {
            animatorTwitter.SetTrigger("ShowCoins");
        }
        else
        {
            animatorTwitter.SetTrigger("ShowShared");
        }
    }

    private void SetMultiplerCatAnimation()
    {
        var item = SaveManager.User.GetLevel(GameStateManager.Instance.Level);
        
        // The cat shows only while the multiplier is active and the current level is not a bonus
        // level.
        if (RewardAdsManager.Instance.IsMultiplierActive() && !item.IsBonus)
        {
            animatorCat.gameObject.SetActive(true);
        }
        else
        {
            animatorCat.gameObject.SetActive(false);
        }
    }
    
    public void SetBalance()
    {
        TextCoinsBalanceAmount.text = "" + SaveManager.User.Coins;
    }

    public void BalanceAmountAdd3()
    {
        // Parses the displayed balance, so the text must hold a plain integer, as SetBalance and
        // Show set it, or int.Parse throws.
        TextCoinsBalanceAmount.text = "" + (int.Parse(TextCoinsBalanceAmount.text) + 3);
    }

    public void PlayCoins()
    {
        SoundManager.PlaySFX("Coins");
    }

    public void WatchReplay()
    {
        // Plays the recording for the current level's saved record.
        EveryplayManager.Instance.PlayLastRecording(SaveManager.User.GetLevel(GameStateManager.Instance.Level));
    }
}
