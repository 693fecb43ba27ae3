/*
 * Runs the shop modal: coin balance, product prices, a rewarded-video button and the remove-ads or
 * best-offer button. Start hooks language changes and four event names, loads prices with a
 * timeout and lays out the view. Show repeats the price, balance and layout refresh each time the
 * modal opens. Purchase and video results arrive as events: a successful purchase sets RemoveAds,
 * a finished shop video adds 5 coins, and coin updates refresh the balance text.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SmartLocalization;
using System;

public class ShopView : BaseModalView, IEventListener
{
	public string[] productSKUs;
	public Text TextCoinsBalanceAmount;

	public Text[] TextProductLocalizedPrices;
	public Button ButtonVideoAds;
	public RectTransform Background;
	public Button ButtonBestOffer;
	public Button ButtonRemoveAds;
	
	bool IEventListener.HandleEvent (IEvent evt)
	{
		Hashtable data = evt.GetData() as Hashtable;
		switch (evt.GetName()) 
		{
			case "PurchaseEvent":
				// The id is only checked for presence, so every successful purchase event sets
				// RemoveAds and lays the buttons out again.
				if(data != null && data.ContainsKey("success") && data["success"].Equals(true) && data.ContainsKey("id"))
				{
					SaveManager.User.RemoveAds = true;
					SaveManager.Save();
					UpdateShopView();
				}
				break;
			case "CoinUpdatedEvent":
				SetBalance();
				break;
			case "WatchVideoEvent":
				// Skip-level and multiplier videos belong to other views and are ignored here.
				if(data != null && ((data.ContainsKey("skipVideo") && (bool)data["skipVideo"]) || 
					(data.ContainsKey("multiplierVideo") && (bool)data["multiplierVideo"])))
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
								// The 5-coin reward is saved before the label is updated.
								SaveManager.User.Coins += 5;
								SaveManager.Save();
								SetBalance();
								break;
							case "CLOSE_ABORTED":
								// The "reason" value is cast to string; if the key is absent, the
								// message passed on is null.
								NotificationManager.Instance.ShowNotification((string)data["reason"], NotificationStyle.ERROR);
								break;
							case "ERROR":
								NotificationManager.Instance.ShowNotification((string)data["reason"], NotificationStyle.ERROR);
								break;
						}
						
						// Runs for any result value, including unlisted ones, so the indicator
						// started by WatchVideoAds is stopped once a result arrives.
						SetActivityIndicator (false);
					}
				}
				break;
		}
		return true;
	}

	// Use this for initialization

	protected override void Start ()
	{
		base.Start();
		
		LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
		LanguageManager.Instance.ChangeLanguage(SaveManager.User.Language);
		
		EventManager.instance.AddListener(this, "PurchaseEvent");
		EventManager.instance.AddListener(this, "WatchVideoEvent");
		EventManager.instance.AddListener(this, "VideoAdAvailabilityEvent");
		EventManager.instance.AddListener(this, "CoinUpdatedEvent");

		StartCoroutine (UpdatePrice());
		UpdateShopView ();
	}
	
	IEnumerator UpdatePrice()
	{		
		float startTime = Time.timeSinceLevelLoad;
		float timeout = 15.0f;
		
		// Waits only on the first SKU's price, polling every 0.25 seconds for up to 15 seconds.
		// The other SKUs are then read once, so any that are still empty keep their label text.
		while (PurchaseManager.GetLocalizedPrice (productSKUs[0]) == string.Empty) 
		{
			if(Time.timeSinceLevelLoad - startTime > timeout)
				yield break;
			yield return new WaitForSeconds(0.25f);
		}
		
		for(int i = 0; i < TextProductLocalizedPrices.Length; i++)
		{
			// TextProductLocalizedPrices[i] pairs with productSKUs[i], so productSKUs needs at
			// least as many entries as there are labels.
			string price = PurchaseManager.GetLocalizedPrice(productSKUs[i]);
			// The existing label is kept when the price is empty or exactly "1 $".
			TextProductLocalizedPrices[i].text = (price != string.Empty) && (price != "1 $") ? price : TextProductLocalizedPrices[i].text;
		}
	}
	
	private void OnChangeLanguage (LanguageManager languageManager) 
	{
	}
	
	public void __TEMPRequestOffer()
	{
	}
	
	public void WatchVideoAds()
	{
		if (RewardAdsManager.Instance.IsOfferAvailable)
		{
			SetActivityIndicator (true);
			RewardAdsManager.Instance.ShowOffer ("5");
			// Schedules UpdateShopView by method name after one second to refresh the video button
			// and the background height.
			Invoke("UpdateShopView", 1.0f);
		}
	}
	

	public void PurchaseProduct(int skuIndex)
	{
		SetActivityIndicator(true);
		// In the editor the store is bypassed: a PurchaseEvent with success true and the chosen
		// SKU is triggered, so HandleEvent's purchase path runs.
		if(Application.isEditor)
		{
			Hashtable data = new Hashtable();
			data.Add("success", true);
			data.Add("id", productSKUs[skuIndex]);
			PurchaseEvent evt = new PurchaseEvent(data);
			EventManager.instance.TriggerEvent(evt);	
		}
		else
		{
			PurchaseManager.Purchase(productSKUs[skuIndex]);
		}
	}
	
	public void SetBalance()
	{
		TextCoinsBalanceAmount.text = "" + SaveManager.User.Coins;
	}

	public void UpdateShopView()
	{
		if(RewardAdsManager.Instance.IsShopVideoAdsAvailable())
		{
			ButtonVideoAds.gameObject.SetActive(true);
			// The background is 1650 tall with the video button and 1400 without it; the width
			// stays at its current rect width.
			Background.sizeDelta = new Vector2(Background.rect.width, 1650);
		}
		else
		{
			ButtonVideoAds.gameObject.SetActive(false);
			Background.sizeDelta = new Vector2(Background.rect.width, 1400);
		}

		// After ads are removed, the best-offer button is shown in place of the remove-ads button.
		if (SaveManager.User.RemoveAds)
		{
			ButtonRemoveAds.gameObject.SetActive(false);
			ButtonBestOffer.gameObject.SetActive(true);
		}
		else
		{
			ButtonRemoveAds.gameObject.SetActive(true);
			ButtonBestOffer.gameObject.SetActive(false);
		}
	}
	
	public override void Show (bool isAnimated)
	{
		base.Show (isAnimated);
		StartCoroutine (UpdatePrice());
		SetBalance();
		UpdateShopView ();
	}
	
	public override void Hide (bool isAnimated)
	{
		base.Hide (isAnimated);
	
	}
	
	public override void OnAnimationComplete (string name)
	{
	}
	
	private void SwitchScene(string name)
	{
		// Starts a camera fade and passes a callback that shows the activity indicator and loads
		// the named scene.
		CameraFade.StartAlphaFade(new Color32(255, 246, 226, 255), false, 0.3f, 0.0f, () => 
		{
			Handheld.StartActivityIndicator();
			Application.LoadLevel(name);
			return;
		});
	}
	
	private void SetActivityIndicator(bool state)
	{
		if(state)
			Handheld.StartActivityIndicator();
		else
			Handheld.StopActivityIndicator();
	}
}
