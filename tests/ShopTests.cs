using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : World {
	const string Unpaid = "Notification: The payment was not completed.";

	/// <summary>The store ids as the shop holds them: four coin packs, then remove-ads.</summary>
	static string Sku(int index) {
		return Find<ShopView>("ShopView").productSKUs[index];
	}

	static Text Label(string path) {
		return Find<Text>(path);
	}

	void OpenShop() {
		Saves.Write(Saves.OnMap);
		Launch();
		Play("click ShopView ShopView.Show true");
	}

	// Job 6
	[Fact]
	public void TheShopSellsCoinPacksOnlyWhenPaidAndGivesFiveCoinsForAVideo() {
		OpenShop();
		Assert.Equal("0", Label("ShopView/Balance").text);
		Play("click ShopView ShopView.PurchaseProduct 0", "wait 0.2");
		Assert.Contains(Unpaid, Log);
		Assert.Equal(0, SaveManager.User.Coins);

		AndroidInAppPurchaseManager.MarkPaid(Sku(0));
		Play("click ShopView ShopView.PurchaseProduct 0", "wait 0.2");
		Assert.Equal(25, Saves.Read().Coins);
		Assert.Equal("x25", Label("IAPNotificationView/Amount").text);
		Assert.Equal("You got 25 coins!", Label("IAPNotificationView/Message").text);
		Assert.Contains("Show", Find<Animator>("IAPNotificationView").Triggers);
		Play("click IAPNotificationView IAPNotificationView.Hide");
		Assert.Equal("25", Label("ShopView/Balance").text);

		Assert.True(Commands.Find("ShopView/VideoButton").activeSelf);
		Play("click ShopView ShopView.WatchVideoAds", "wait 1");
		Assert.Equal(30, Saves.Read().Coins);
		Assert.Equal("30", Label("ShopView/Balance").text);
		Assert.False(Commands.Find("ShopView/VideoButton").activeSelf);
	}

	[Fact]
	public void PayingForRemoveAdsRemovesThemWithANotificationAndNoCoins() {
		OpenShop();
		Assert.True(Commands.Find("ShopView/RemoveAdsButton").activeSelf);
		AndroidInAppPurchaseManager.MarkPaid(Sku(4));
		Play("click ShopView ShopView.PurchaseProduct 4", "wait 0.2");
		User saved = Saves.Read();
		Assert.True(saved.RemoveAds);
		Assert.Equal(0, saved.Coins);
		Assert.Contains("Notification: Ads removed. Thank you!", Log);
		Assert.False(Commands.Find("ShopView/RemoveAdsButton").activeSelf);
		Assert.True(Commands.Find("ShopView/BestOfferButton").activeSelf);
		Assert.Equal("   0", Label("Coins").text);
		Assert.DoesNotContain("Billing: consumed", Log);
	}

	[Fact]
	public void PricesComeFromTheStoreAndAPlaceholderPriceKeepsTheLabel() {
		Saves.Write(Saves.OnMap);
		Launch();
		Label("ShopView/Price5").text = "2 $";
		AndroidInAppPurchaseManager.Instance.Inventory.Products.Add(new GoogleProductTemplate { SKU = Sku(0), LocalizedPrice = "0,99 €" });
		AndroidInAppPurchaseManager.Instance.Inventory.Products.Add(new GoogleProductTemplate { SKU = Sku(4), LocalizedPrice = "1 $" });
		Play("click ShopView ShopView.Show true", "wait 0.5");
		Assert.Equal("0,99 €", Label("ShopView/Price1").text);
		Assert.Equal("", Label("ShopView/Price2").text);
		Assert.Equal("2 $", Label("ShopView/Price5").text);
	}

	[Fact]
	public void OnlyAPlainVideoStartsTheFiveMinuteCooldownAndASkipVideoTheLongOne() {
		OpenShop();
		RewardAdsManager ads = RewardAdsManager.Instance;
		ads.ShowOfferForMultiplier();
		Play("wait 0.2");
		Assert.Equal(0, SaveManager.User.LastTimeWatchedAd);
		Assert.Equal(0, SaveManager.User.SkipLevelVideo);

		ads.OnSPBrandEngageResponseReceived(true);
		ads.ShowOfferToSkip();
		Play("wait 0.2");
		ads.OnSPBrandEngageResponseReceived(true);
		Assert.InRange(Saves.SecondsTo(SaveManager.User.SkipLevelVideo), 71990, 72000);
		Assert.False(ads.IsSkipVideoAdsAvailable());
		Assert.True(ads.IsShopVideoAdsAvailable());

		Play("click ShopView ShopView.WatchVideoAds", "wait 0.2");
		Assert.InRange(Saves.SecondsTo(SaveManager.User.LastTimeWatchedAd), 290, 300);
		ads.OnSPBrandEngageResponseReceived(true);
		Assert.False(ads.IsShopVideoAdsAvailable());
		Play("click ShopView ShopView.Show true");
		Assert.False(Commands.Find("ShopView/VideoButton").activeSelf);

		// An aborted video counts for the cooldown too and tells why.
		SaveManager.User.LastTimeWatchedAd = 0;
		ads.OnMBEResultReceived("CLOSE_ABORTED");
		Play("wait 0.2");
		Assert.InRange(Saves.SecondsTo(SaveManager.User.LastTimeWatchedAd), 290, 300);
		Assert.Contains("Notification: The video was stopped before the end.", Log);
	}

	// Job 7
	[Fact]
	public void BuyingAllLevelsUnpaidFailsAndTheStoresOwnedPurchasesAreRestoredAtLoad() {
		Saves.Write(Saves.OnMap);
		Launch();
		string removeAds = Sku(4), coins = Sku(1);
		Play("click MapSceneManager MapSceneManager.PurchaseLevels", "wait 0.2");
		Assert.Contains(Unpaid, Log);
		Assert.False(SaveManager.User.HasAllLevels);

		// Relaunched with remove-ads owned in the store: restored, kept (not consumed).
		Saves.Restart();
		AndroidInAppPurchaseManager.Instance.Inventory.Purchases.Add(new GooglePurchaseTemplate { SKU = removeAds });
		Launch();
		Play("click MapSceneManager MapSceneManager.RestorePurchases", "wait 0.3");
		Assert.True(Saves.Read().RemoveAds);
		Assert.Equal(0, SaveManager.User.Coins);
		Assert.DoesNotContain("Billing: consumed", Log);

		// An unconsumed coin pack is consumed and credited.
		Saves.Restart();
		AndroidInAppPurchaseManager.Instance.Inventory.Purchases.Add(new GooglePurchaseTemplate { SKU = coins });
		Launch();
		Play("wait 0.3");
		Assert.Equal(100, Saves.Read().Coins);
		Assert.Contains("Billing: consumed " + coins, Log);
	}

	[Fact]
	public void EventsReachEveryListenerOfTheLoadedSceneAndNoneOfAnUnloadedOne() {
		OpenShop();
		SaveManager.User.Coins = 42;
		Play("click IAPNotificationView IAPNotificationView.Hide");
		Assert.Equal("  42", Label("Coins").text);
		Assert.Equal("42", Label("ShopView/Balance").text);
		string pack = Sku(0);
		AndroidInAppPurchaseManager.MarkPaid(pack);
		Play("click ShopView ShopView.PurchaseProduct 0", "wait 0.2");
		Assert.Equal(67, SaveManager.User.Coins);
		Assert.True(SaveManager.User.RemoveAds);

		GameStateManager.Instance.Level = "Level1";
		Play("load Game", "wait 1");
		AndroidInAppPurchaseManager.MarkPaid(pack);
		PurchaseManager.Purchase(pack);
		Play("wait 0.2");
		Assert.Equal(92, Saves.Read().Coins);
		Assert.Equal("x25", Label("IAPNotificationView/Amount").text);
		Assert.DoesNotContain("Exception", Log);
	}
}
