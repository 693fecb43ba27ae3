/*
 * Tests of the shop and purchase flows, driven through the World helpers: each test writes a map
 * save, launches, plays host commands, then checks the save on disk (Saves.Read), the user in
 * memory (SaveManager.User), UI texts and the captured Log. A purchase ends in the Unpaid
 * notification unless MarkPaid was called for its id first. Restart clears the game's statics but
 * keeps the save folder, so store purchases added between Restart and Launch are seen at load.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : World {
	/// <summary>
	/// The exact notification text the log holds after a purchase that was not marked paid.
	/// </summary>
	const string Unpaid = "Notification: The payment was not completed.";

	/// <summary>The store ids as the shop holds them: four coin packs, then remove-ads.</summary>
	static string Sku(int index) {
		// Finds the live ShopView, so it only works after Launch.
		return Find<ShopView>("ShopView").productSKUs[index];
	}

	void OpenShop() {
		// The OnMap save is written before Launch so the game starts on the map; Show true then
		// opens the shop.
		Saves.Write(Saves.OnMap);
		Launch();
		Play("click ShopView ShopView.Show true");
	}

	// Job 6
	[Fact]
	public void TheShopSellsCoinPacksOnlyWhenPaidAndGivesFiveCoinsForAVideo() {
		OpenShop();
		Assert.Equal("0", Text("ShopView/Balance"));
		Play("click ShopView ShopView.PurchaseProduct 0", "wait 0.2");
		Assert.Contains(Unpaid, Log);
		Assert.Equal(0, SaveManager.User.Coins);

		AndroidInAppPurchaseManager.MarkPaid(Sku(0));
		Play("click ShopView ShopView.PurchaseProduct 0", "wait 0.2");
		// Read from the save file, so the 25 coins of pack 0 are persisted, not only held in
		// memory.
		Assert.Equal(25, Saves.Read().Coins);
		Assert.Equal("x25", Text("IAPNotificationView/Amount"));
		Assert.Equal("You got 25 coins!", Text("IAPNotificationView/Message"));
		Assert.Contains("Show", Find<Animator>("IAPNotificationView").Triggers);
		Assert.True(SaveManager.User.RemoveAds);
		Play("click IAPNotificationView IAPNotificationView.Hide");
		Assert.Equal("25", Text("ShopView/Balance"));
		// The coins label is padded to four characters: 25 gives "  25", and 0 gives "   0" in the
		// next test.
		Assert.Equal("  25", Text("Coins"));

		Assert.True(Commands.Find("ShopView/VideoButton").activeSelf);
		Play("click ShopView ShopView.WatchVideoAds", "wait 1");
		// A video adds five coins, 25 to 30, and then hides its button for the cooldown.
		Assert.Equal(30, Saves.Read().Coins);
		Assert.Equal("30", Text("ShopView/Balance"));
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
		Assert.Equal("   0", Text("Coins"));
		// Remove-ads is owned and never consumed, unlike a coin pack, whose consume line the
		// load-time restore logs.
		Assert.DoesNotContain("Billing: consumed", Log);
	}

	[Fact]
	public void PricesComeFromTheStoreAndAPlaceholderPriceKeepsTheLabel() {
		Saves.Write(Saves.OnMap);
		Launch();
		Find<Text>("ShopView/Price5").text = "2 $";
		AndroidInAppPurchaseManager.Instance.Inventory.GetProductDetails(Sku(4)).LocalizedPrice = "1 $";
		Play("click ShopView ShopView.Show true", "wait 0.5");
		Assert.Equal("$0.99", Text("ShopView/Price1"));
		// The label's "2 $" is kept although the store gives "1 $" for Sku(4), while Price1 takes
		// the store's $0.99.
		Assert.Equal("2 $", Text("ShopView/Price5"));
	}

	[Fact]
	public void OnlyAPlainVideoStartsTheFiveMinuteCooldownAndASkipVideoTheLongOne() {
		OpenShop();
		RewardAdsManager ads = RewardAdsManager.Instance;
		ads.ShowOfferForMultiplier();
		Play("wait 0.2");
		// Asking for the multiplier offer without any response leaves both timestamps at 0.
		Assert.Equal(0, SaveManager.User.LastTimeWatchedAd);
		Assert.Equal(0, SaveManager.User.SkipLevelVideo);

		ads.OnSPBrandEngageResponseReceived(true);
		ads.ShowOfferToSkip();
		Play("wait 0.2");
		ads.OnSPBrandEngageResponseReceived(true);
		// 72000 seconds is twenty hours; the range leaves ten seconds for elapsed time.
		Assert.InRange(Saves.SecondsTo(SaveManager.User.SkipLevelVideo), 71990, 72000);
		Assert.False(ads.IsSkipVideoAdsAvailable());
		Assert.True(ads.IsShopVideoAdsAvailable());

		Play("click ShopView ShopView.WatchVideoAds", "wait 0.2");
		// 300 seconds is the five-minute shop cooldown.
		Assert.InRange(Saves.SecondsTo(SaveManager.User.LastTimeWatchedAd), 290, 300);
		ads.OnSPBrandEngageResponseReceived(true);
		Assert.False(ads.IsShopVideoAdsAvailable());
		Play("click ShopView ShopView.Show true");
		Assert.False(Commands.Find("ShopView/VideoButton").activeSelf);

		// An aborted video counts for the cooldown too and tells why.
		SaveManager.User.LastTimeWatchedAd = 0;
		ads.OnMBEResultReceived("CLOSE_ABORTED");
		Play("wait 0.2");
		// As the timestamp was set to 0 just before, this range proves the aborted result wrote a
		// fresh cooldown.
		Assert.InRange(Saves.SecondsTo(SaveManager.User.LastTimeWatchedAd), 290, 300);
		Assert.Contains("Notification: The video was stopped before the end.", Log);
	}

	// Job 7
	[Fact]
	public void BuyingAllLevelsOpensThemOnlyWhenPaidAndTheStoresOwnedPurchasesAreRestoredAtLoad() {
		Saves.Write(Saves.OnMap);
		Launch();
		string removeAds = Sku(4), coins = Sku(1);
		Play("click MapSceneManager MapSceneManager.PurchaseLevels", "wait 0.2");
		Assert.Contains(Unpaid, Log);
		Assert.False(SaveManager.User.HasAllLevels);

		// Relaunched with remove-ads owned in the store: restored, kept (not consumed).
		Restart();
		// Added after Restart and before Launch, so the load-time restore finds it in the store's
		// inventory.
		AndroidInAppPurchaseManager.Instance.Inventory.Purchases.Add(new GooglePurchaseTemplate { SKU = removeAds });
		Launch();
		Play("wait 0.3");
		Assert.True(Saves.Read().RemoveAds);
		Assert.Equal(0, SaveManager.User.Coins);
		Assert.DoesNotContain("Billing: consumed", Log);

		// An unconsumed coin pack is consumed and credited.
		Restart();
		AndroidInAppPurchaseManager.Instance.Inventory.Purchases.Add(new GooglePurchaseTemplate { SKU = coins });
		Launch();
		Play("wait 0.3");
		// Coin pack Sku(1) is credited as 100 coins.
		Assert.Equal(100, Saves.Read().Coins);
		Assert.Contains("Billing: consumed " + coins, Log);

		// Paid, all levels open.
		AndroidInAppPurchaseManager.MarkPaid(removeAds.Replace("removeads", "alllevels"));
		Play("click MapSceneManager MapSceneManager.PurchaseLevels", "wait 0.2");
		Assert.True(Saves.Read().HasAllLevels);
		Assert.Equal(MapLevelState.UNLOCKED, Find<MapLevelView>("Map/ScrollView/Content/MapLevel050").Properties.State);
	}

	[Fact]
	public void APurchaseInTheGameReachesItsListenersAndNoneOfTheUnloadedMap() {
		OpenShop();
		string pack = Sku(0);
		GameStateManager.Instance.Level = "Level1";
		Play("load Game", "wait 1");
		AndroidInAppPurchaseManager.MarkPaid(pack);
		// Bought straight through PurchaseManager while the Game scene is loaded; the log check
		// shows no listener of the unloaded map was reached.
		PurchaseManager.Purchase(pack);
		Play("wait 0.2");
		Assert.Equal(25, Saves.Read().Coins);
		Assert.Equal("x25", Text("IAPNotificationView/Amount"));
		Assert.DoesNotContain("Exception", Log);
	}
}
