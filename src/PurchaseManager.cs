/*
 * Runs in-app billing on Android through AndroidInAppPurchaseManager: it subscribes to the
 * plugin's billing events, loads the store, and once setup succeeds it fetches product details and
 * handles the purchases already owned. The remove-ads SKU is a permanent unlock kept in
 * SaveManager. Every other SKU is consumed, and its success is reported only when consumption
 * finishes. Each outcome becomes a PurchaseEvent queued on EventManager, and successful sales with
 * a positive price are also sent to GameAnalytics as business events in cents.
 */
using UnityEngine;
using System.Collections;
using GameAnalyticsSDK;
using SmartLocalization;


public class PurchaseManager : MonoBehaviour
{
    /// <summary>
    /// Created lazily by Instance rather than found in a scene.
    /// </summary>
    private static PurchaseManager singleton;
    /// <summary>
    /// Guards Init so the billing handlers are attached and LoadStore is called at most once per
    /// process, even if several components run Start.
    /// </summary>
    private static bool _isInited = false;
    private static bool _initialized = false;

    public static PurchaseManager Instance
    {
        get
        {
            if (singleton == null)
            {
                GameObject obj = new GameObject("PurchaseManager");
                // The new GameObject survives scene loads, so the event handlers attached in Init
                // keep receiving billing callbacks.
                singleton = (PurchaseManager)obj.AddComponent(typeof(PurchaseManager));
                DontDestroyOnLoad(obj);
            }

            return singleton;
        }
    }

    public static bool Initialized
    {
        get { return _initialized; }
    }

    void Start()
    {
        // Init is requested by name, so renaming Init without updating this string detaches the
        // whole billing flow.
        StartCoroutine("Init");
    }

    /// <summary>
    /// Static entry points forward to private helpers; results arrive later through
    /// OnPurchaseFinished and OnConsumeFinished, not as return values.
    /// </summary>
    public static void Purchase(string SKU)
    {
        _Purchase(SKU);
    }

    public static void Restore()
    {
        _Restore();
    }

    /// <summary>
    /// Returns an empty string until product details have been retrieved or when the SKU is
    /// unknown.
    /// </summary>
    public static string GetLocalizedPrice(string SKU)
    {
        return _GetLocalizedPrice(SKU);
    }

    private void Init()
    {
        if (!_isInited)
        {
            AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnSetupFinished;
            AndroidInAppPurchaseManager.ActionProductPurchased += OnPurchaseFinished;
            AndroidInAppPurchaseManager.ActionProductConsumed += OnConsumeFinished;
            // LoadStore starts billing setup, and its result comes back in OnSetupFinished. The
            // handlers are attached first so that callback is not missed.
            AndroidInAppPurchaseManager.Instance.LoadStore();
            _isInited = true;
        }
    }

    private static void _Purchase(string SKU)
    {
        AndroidInAppPurchaseManager.Instance.Purchase(SKU);
    }

    private static void _Restore()
    {
    }

    /// <summary>
    /// Unsubscribes on entry so setup is handled only once. Product retrieval starts only when
    /// setup succeeded, and a failed setup is just logged.
    /// </summary>
    public void OnSetupFinished(BillingResult result)
    {
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnSetupFinished;
        Logger.Info("PurchaseManager::OnSetupFinished: " + result.isSuccess);
        if (result.isSuccess)
        {
            AndroidInAppPurchaseManager.Instance.RetrieveProducDetails();
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrievalFinished;
        }
        else
        {
            Logger.Info("PurchaseManager::OnSetupFinished: " + result.response.ToString() + " " +  result.message);
        }
    }

    /// <summary>
    /// The handler removes itself at entry and re-adds itself only on failure. As a result it stays
    /// attached exactly while a retrieval request is pending, and each failure issues a new request
    /// with no retry limit.
    /// </summary>
    public void OnRetrievalFinished(BillingResult result)
    {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrievalFinished;
        Logger.Info("PurchaseManager::OnRetrievalFinished: " + result.isSuccess + " message: " + result.message);
        if (result.isSuccess)
        {
            Logger.Info("PurchaseManager::OnRetrievalFinished: Products: " + AndroidInAppPurchaseManager.Instance.Inventory.Products.Count +
                " Purchases: " + AndroidInAppPurchaseManager.Instance.Inventory.Purchases.Count);
            for (int i = 0; i < AndroidInAppPurchaseManager.Instance.Inventory.Products.Count; i++)
            {
                Logger.Info("i: " + i + " SKU: " + AndroidInAppPurchaseManager.Instance.Inventory.Products[i].SKU + " Name: " + AndroidInAppPurchaseManager.Instance.Inventory.Products[i].Title);
            }
            // Purchases already owned at startup are reconciled here. The remove-ads SKU restores
            // the saved flag, and any other SKU is consumed, which later fires OnConsumeFinished
            // and its PurchaseEvent.
            for (int i = 0; i < AndroidInAppPurchaseManager.Instance.Inventory.Purchases.Count; i++)
            {
                if (AndroidInAppPurchaseManager.Instance.Inventory.Purchases[i].SKU == "com.gameanalytics.hyspherical2.removeads")
                {
                    SaveManager.User.RemoveAds = true;
                    SaveManager.Save();
                    Logger.Info("PurchaseManager::OnRetrievalFinished: Purchased Removed Ads!!!: ");
                }
                else
                {
                    // Consuming leftover consumables lets them be bought again.
                    AndroidInAppPurchaseManager.Instance.Consume(AndroidInAppPurchaseManager.Instance.Inventory.Purchases[i].SKU);
                }
            }
        }
        else
        {
            //retry
            AndroidInAppPurchaseManager.Instance.RetrieveProducDetails();
            // Re-subscribing is needed because this handler unsubscribed itself at entry.
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrievalFinished;
            Logger.Info("PurchaseManager::OnRetrievalFinished: " + result.response.ToString() + " " + result.message);
        }
    }

    /// <summary>
    /// Stays subscribed for the life of the manager, so it handles every purchase.
    /// </summary>
    public void OnPurchaseFinished(BillingResult result)
    {
        Logger.Info("PurchaseManager::OnPurchaseFinished: " + result.isSuccess);
        if (result.isSuccess)
        {
            GooglePurchaseTemplate gpt = result.purchase;
            // The remove-ads SKU is not consumed, so its success event is queued here. Other SKUs
            // are sent to Consume, and their success event comes from OnConsumeFinished.
            if (!string.IsNullOrEmpty(gpt.SKU) && gpt.SKU == "com.gameanalytics.hyspherical2.removeads")
            {
                Hashtable data3 = new Hashtable(2);
                data3.Add("success", true);
                data3.Add("id", gpt.SKU);
                PurchaseEvent purchaseEvent = new PurchaseEvent(data3);
                EventManager.instance.QueueEvent(purchaseEvent);
                try
                {
                    GoogleProductTemplate getProductDetail = AndroidInAppPurchaseManager.Instance.Inventory.GetProductDetails(gpt.SKU);
                    if(getProductDetail != null && getProductDetail.Price > 0)
                    {
                        // The price is sent in cents, with the int cast dropping any fraction; for
                        // example, a price of 2.5 gives 250. The currency is always reported as
                        // USD, whatever the store's currency.
                        GameAnalytics.NewBusinessEvent("USD", (int)(getProductDetail.Price * 100), "Remove Ads", "removeads", "inapp");
                    }
                }
                catch (System.Exception e)
                {
                    Logger.Info(e);
                    GameAnalytics.NewErrorEvent(GA_Error.GAErrorSeverity.GAErrorSeverityWarning, "Failed to purchase Remove Ads");
                }
            }
            else
            {
                AndroidInAppPurchaseManager.Instance.Consume(gpt.SKU);
            }
            Logger.Info("PurchaseManager::Product Purchased Success: " + gpt.SKU);
        }
        else
        {

            Logger.Info("PurchaseManager::Product Purchase Failed: " + result.response.ToString() + " " + result.message);
            Hashtable data = new Hashtable(2);
            data.Add("success", false);
            // The failure reason prefers the billing message and falls back to a localized generic
            // text when the message is null or empty.
            if (result.message != null && !string.IsNullOrEmpty(result.message))
            {
                data.Add("reason", result.message);
            }
            else
            {
                data.Add("reason", LanguageManager.Instance.GetTextValue("Notification.Purchase.UnknownError"));
            }
            PurchaseEvent purchaseEvent = new PurchaseEvent(data);
            EventManager.instance.QueueEvent(purchaseEvent);
        }

    }

    /// <summary>
    /// Only consumables reach this handler, so the shopper achievement and the coin business event
    /// are tied to consumed SKUs.
    /// </summary>
    public void OnConsumeFinished(BillingResult result)
    {
        Logger.Info("PurchaseManager::OnConsumeFinished: " + result.isSuccess);
        if (result.isSuccess)
        {
			if(!AchievementManager.Instance.isUnlocked("com.gameanalytics.hyspherical2.shopper"))
			{
				AchievementManager.Instance.unlockAchievement("com.gameanalytics.hyspherical2.shopper");
			}

            // Product details come from the inventory loaded during retrieval. Any exception is
            // logged and reported as a GameAnalytics warning, so it does not stop the
            // PurchaseEvent below.
            GooglePurchaseTemplate gpt = result.purchase;
            try
            {
                GoogleProductTemplate getProductDetail = AndroidInAppPurchaseManager.Instance.Inventory.GetProductDetails(gpt.SKU);
                if(getProductDetail != null && getProductDetail.Price > 0)
                {
                    GameAnalytics.NewBusinessEvent("USD", (int)(getProductDetail.Price * 100), "Coins", "coins", "inapp");
                }
            }
            catch (System.Exception e)
            {
                Logger.Info(e);
                GameAnalytics.NewErrorEvent(GA_Error.GAErrorSeverity.GAErrorSeverityWarning, "Failed to purchase Coins");
            }
            // A consumed purchase with no SKU is still reported to listeners, but as a failure
            // with a localized reason.
            if (!string.IsNullOrEmpty(gpt.SKU))
            {
                Hashtable data3 = new Hashtable(2);
                data3.Add("success", true);
                data3.Add("id", gpt.SKU);
                PurchaseEvent purchaseEvent = new PurchaseEvent(data3);
                EventManager.instance.QueueEvent(purchaseEvent);
            }
            else
            {
                Hashtable data2 = new Hashtable(2);
                data2.Add("success", false);
                data2.Add("reason", LanguageManager.Instance.GetTextValue("Notification.Purchase.Fail"));
                PurchaseEvent purchaseEvent = new PurchaseEvent(data2);
                EventManager.instance.QueueEvent(purchaseEvent);
            }
            Logger.Info("PurchaseManager::Product Consume Success: " + gpt.SKU);
        }
        else
        {
            Logger.Info("PurchaseManager::Product Consume Failed: " + result.response.ToString() + " " + result.message);

            // Mirrors the purchase-failure payload, with "success" set to false and a "reason"
            // taken from the billing message or the localized fallback.
            Hashtable data = new Hashtable(2);
            data.Add("success", false);
            if (result.message != null && !string.IsNullOrEmpty(result.message))
            {
                data.Add("reason", result.message);
            }
            else
            {
                data.Add("reason", LanguageManager.Instance.GetTextValue("Notification.Purchase.UnknownError"));
            }
            PurchaseEvent purchaseEvent = new PurchaseEvent(data);
            EventManager.instance.QueueEvent(purchaseEvent);
        }
    }

    private static string _GetLocalizedPrice(string id)
    {
        GoogleProductTemplate getProductDetail = AndroidInAppPurchaseManager.Instance.Inventory.GetProductDetails(id);
        // Returns an empty string when the inventory has no entry for this id.
        return getProductDetail == null ? string.Empty : getProductDetail.LocalizedPrice;
    }
}
