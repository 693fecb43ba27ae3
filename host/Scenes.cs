/*
 * Builds every loadable scene as a bare object tree with the references its scripts expect.
 * Setup.Register runs once and registers prefabs first; the game and calibration builders copy
 * Prefabs.Spherical, DropPoint and Arrow into their controller, and those fields stay null until
 * Prefabs.Register has run. Scenes.Register maps scene names to builder methods. Catalogue
 * registers store products under the same Skus the shop view uses, and Levels adds the level
 * scenes. Ui, Label, Button and Modal are the small factories everything else is built from.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers everything the engine would load: scenes, prefabs and assets, and the level scenes.
/// </summary>
public static class Setup {
	/// <summary>
	/// Makes Register idempotent: a second call returns at once instead of registering scenes and
	/// resources again.
	/// </summary>
	static bool _registered;

	public static void Register() {
		if(_registered)
			return;
		_registered = true;
		Prefabs.Register();
		Scenes.Register();
		Scenes.Catalogue();
		Levels.Register();
	}
}

/// <summary>
/// The scene builders: only the objects the scripts look up or bind, with their inspector fields
/// set as the scene would set them.
/// </summary>
public static class Scenes {
	public static void Register() {
		Engine.RegisterScene("Map", Map);
		Engine.RegisterScene("Game", Game);
		Engine.RegisterScene("Tutorials", Tutorials);
		Engine.RegisterScene("Calibration", Calibration);
	}

	static void Map() {
		// The first scene holds the Orbit object, which initialises Orbit and lives on; a later Map's copy goes as a duplicate.
		new GameObject("Orbit", typeof(OrbitSDK.Orbit));
		Ui("Blocker", null, typeof(Image));
		GameObject startView = Ui("StartView", null, typeof(CanvasGroup));
		// The Play label gets the localization key "Map.Play" through Label. Because it also
		// carries a UITextRescaler, Commands.Show prints its font size next to its text.
		Text play = Label(Button(startView, "PlayButton").gameObject, "Text", "Map.Play");
		play.gameObject.AddComponent<UITextRescaler>().scaleToLanguage = new[] { new UITextRescaler.ScaleToLanguage { language = "de", fontSize = 12 } };
		// OpenMap gets the map's Animator as its argument.
		GameObject map = Ui("Map", null, typeof(Animator), typeof(MapSFX));
		GameObject scrollView = Ui("ScrollView", map, typeof(ScrollRect));
		GameObject content = Ui("Content", scrollView);
		MapSFX sfx = map.GetComponent<MapSFX>();
		sfx.SFXName = "waterfall";
		sfx.ScrollView = scrollView.GetComponent<ScrollRect>();
		sfx.Loop = true;
		sfx.StartPlayingAt = 0.2f;
		sfx.StopPlayingAt = 0.6f;
		new GameObject("Particles").tag = "Particles";
		UnlockLevelView unlockView = UnlockView();
		// Node names are zero-padded to three digits: number 7 gives "MapLevel007", and bonus 12
		// gives "MapLevelBonus012". All 105 regular and 25 bonus nodes share the one unlock view.
		for(int number = 1; number <= 105; number++)
			Node("MapLevel" + number.ToString("D3"), content, unlockView);
		for(int number = 1; number <= 25; number++)
			Node("MapLevelBonus" + number.ToString("D3"), content, unlockView);

		Modal("FacebookConnectView");
		Modal("GameFinishedView");
		FacebookView facebookView = Modal("FacebookView", typeof(FacebookView)).GetComponent<FacebookView>();
		facebookView.FbImage = Ui("Image", facebookView.gameObject, typeof(Image)).GetComponent<Image>();
		facebookView.FbName = Label(facebookView.gameObject, "Name");
		Shop();
		Notifications();
		Modal("MultiplierNotificationView", typeof(MultiplierNotificationView));
		GameObject language = Ui("LanguageButtonView", null, typeof(Image), typeof(Button), typeof(LanguageButtonView));
		GameObject list = Ui("List", language);
		Ui("en", list, typeof(Image));
		Ui("de", list, typeof(Image));

		MapSceneManager manager = new GameObject("MapSceneManager", typeof(MapSceneManager)).GetComponent<MapSceneManager>();
		// The manager's Facebook buttons and coins label are top-level objects made here, not
		// children of the map.
		manager.FbConnecButtonOn = Button(null, "FacebookOn").gameObject;
		manager.FbConnectButtonOff = Button(null, "FacebookOff").gameObject;
		manager.TextCoins = Label(null, "Coins");
	}

	static void Node(string name, GameObject content, UnlockLevelView unlockView) {
		GameObject node = Ui(name, content, typeof(Image), typeof(Button), typeof(MapLevelView), typeof(ButtonSFX));
		MapLevelView view = node.GetComponent<MapLevelView>();
		view.NumberText = Label(node, "Number");
		view.Stars = new GameObject[] { Ui("Star1", node), Ui("Star2", node), Ui("Star3", node) };
		view.LockIcon = Ui("Lock", node);
		view.CurrentMarker = Ui("Current", node);
		view.UnlockEffect = Ui("UnlockEffect", node);
		// UnlockEffect and FriendMarker start inactive, so Commands.Show lists both with
		// "(inactive)" until something activates them.
		view.UnlockEffect.SetActive(false);
		view.FriendMarker = Ui("Friend", node);
		view.FriendName = Label(view.FriendMarker, "Name");
		view.FriendMarker.SetActive(false);
		view.UnlockView = unlockView;
		// Clicking a node, for example by the "press" command, calls ShowLevelStartView on that
		// node's own view.
		node.GetComponent<Button>().onClick.AddListener(view.ShowLevelStartView);
	}

	static UnlockLevelView UnlockView() {
		UnlockLevelView view = Modal("UnlockLevelView", typeof(UnlockLevelView)).GetComponent<UnlockLevelView>();
		GameObject background = Ui("Background", view.gameObject, typeof(Image));
		Label(background, "NameText");
		Ui("Preview", background, typeof(LevelPreviewView));
		view.unlockLevelButton = Button(view.gameObject, "UnlockButton");
		view.textUnlockLevelButton = Label(view.unlockLevelButton.gameObject, "Text");
		view.unlockLevelViaVideoButton = Button(view.gameObject, "VideoButton");
		view.colorEnabled = Color.white;
		view.colorDisabled = new Color32(137, 137, 137, 255);
		return view;
	}

	static void Shop() {
		ShopView view = Modal("ShopView", typeof(ShopView)).GetComponent<ShopView>();
		view.productSKUs = Skus;
		view.Background = Ui("Background", view.gameObject, typeof(Image)).GetComponent<RectTransform>();
		Label(view.gameObject, "Title", "Shop.Title");
		view.TextCoinsBalanceAmount = Label(view.gameObject, "Balance");
		// One price label per SKU, named Price1 to Price5 in Skus order.
		view.TextProductLocalizedPrices = view.productSKUs.Select((sku, i) => Label(view.gameObject, "Price" + (i + 1))).ToArray();
		view.ButtonVideoAds = Button(view.gameObject, "VideoButton");
		view.ButtonBestOffer = Button(view.gameObject, "BestOfferButton");
		view.ButtonRemoveAds = Button(view.gameObject, "RemoveAdsButton");
		PurchaseButtonView price = Label(view.ButtonRemoveAds.gameObject, "Text").gameObject.AddComponent<PurchaseButtonView>();
		price.LocalizationKey = "Modal.UnlockLevel.UnlockButton";
		// Index 4 is "removeads", the last entry in the order Skus builds, so this button shows
		// the remove-ads product.
		price.ProductSKU = view.productSKUs[4];
		price.DefaultPrice = "2,99 €";
	}

	/// <summary>
	/// The store ids of the coin packs and remove-ads, read from the code's own id literal (PurchaseManager)
	/// so that they match the ids the purchase handlers compare.
	/// </summary>
	static string[] Skus {
		// Computed afresh on every read; Shop, on each Map build, and Catalogue each call it.
		get {
			MethodBase method = typeof(PurchaseManager).GetMethod("OnPurchaseFinished");
			byte[] il = method.GetMethodBody().GetILAsByteArray();
			// Scans the body bytes of OnPurchaseFinished for each offset i where byte i and byte
			// i+4 equal the two fixed markers. It reads the four bytes after i as a token,
			// resolves it to a string through the method's module, and keeps the first string
			// ending in ".removeads". First throws if no string matches, and a body shorter than
			// four bytes gives Range a negative count, which also throws.
			string id = Enumerable.Range(0, il.Length - 4)
				.Where(i => il[i] == 0x72 && il[i + 4] == 0x70)
				.Select(i => method.Module.ResolveString(BitConverter.ToInt32(il, i + 1)))
				.First(s => s.EndsWith(".removeads"));
			// Strips only "removeads" and keeps the dot. For example, "shop.removeads" gives the
			// prefix "shop.", and the SKUs become "shop.coins1" through "shop.removeads".
			string prefix = id.Substring(0, id.Length - "removeads".Length);
			return new[] { "coins1", "coins2", "coins3", "coins4", "removeads" }.Select(sku => prefix + sku).ToArray();
		}
	}

	/// <summary>
	/// The store's catalogue (made-up titles and prices), which the billing stand-in lists when the game asks.
	/// </summary>
	public static void Catalogue() {
		// The three arrays are matched by index, so titles and prices must keep Skus' order and
		// length of five. The localized price uses the invariant culture, so 0.99f becomes
		// "$0.99".
		string[] skus = Skus, titles = { "25 Coins", "100 Coins", "400 Coins", "1000 Coins", "Remove Ads" };
		float[] prices = { 0.99f, 2.99f, 9.99f, 19.99f, 2.99f };
		for(int i = 0; i < skus.Length; i++)
			AndroidInAppPurchaseManager.RegisterProduct(new GoogleProductTemplate { SKU = skus[i], Title = titles[i], Price = prices[i], LocalizedPrice = "$" + prices[i].ToString(CultureInfo.InvariantCulture) });
	}

	/// <summary>
	/// Called from both Map and Game, so each of those scenes gets its own IAPNotificationView.
	/// </summary>
	static void Notifications() {
		IAPNotificationView view = Modal("IAPNotificationView", typeof(IAPNotificationView)).GetComponent<IAPNotificationView>();
		view.TextAmount = Label(view.gameObject, "Amount");
		view.TextNotification = Label(view.gameObject, "Message");
	}

	static void Game() {
		new GameObject("Main Camera", typeof(Camera), typeof(BlurEffect)).tag = "MainCamera";
		new GameObject("Background", typeof(MeshRenderer));
		// The views come before _SceneManager, whose Awake uses them.
		HUDView hud = Ui("HUDView", null, typeof(HUDView)).GetComponent<HUDView>();
		// StarCounter holds three images, Star1 to Star3, under a CollectionView.
		GameObject stars = Ui("StarCounter", hud.gameObject, typeof(CollectionView));
		for(int i = 1; i <= 3; i++)
			Ui("Star" + i, stars, typeof(Image));
		Ui("TimeBar", hud.gameObject, typeof(Slider));
		LevelCompletedView completed = Completed();
		LevelFailedView failed = Failed();
		LevelSkippedView skipped = Modal("LevelSkippedView", typeof(LevelSkippedView)).GetComponent<LevelSkippedView>();
		skipped.Title = Label(skipped.gameObject, "Title");
		MenuView menu = Modal("MenuView", typeof(MenuView)).GetComponent<MenuView>();
		SkipLevelView skip = Modal("SkipLevelView", typeof(SkipLevelView)).GetComponent<SkipLevelView>();
		skip.Background = Ui("Background", skip.gameObject, typeof(Image)).GetComponent<RectTransform>();
		skip.Title = Label(skip.gameObject, "Title");
		skip.TextCoinsBalance = Label(skip.gameObject, "Balance");
		skip.TextCoinsSkip = Label(skip.gameObject, "Cost");
		skip.yesButton = Button(skip.gameObject, "YesButton");
		skip.colorEnabled = Color.white;
		skip.colorDisabled = new Color32(137, 137, 137, 255);
		Notifications();

		// The game scene's controller is not calibrating and has no LevelOverride, unlike the
		// calibration scene's.
		Controller(false, null);
		GameSceneManager manager = new GameObject("_SceneManager", typeof(GameSceneManager)).GetComponent<GameSceneManager>();
		manager.HUDViewObject = hud;
		manager.LevelCompletedViewObject = completed;
		manager.LevelFailedViewObject = failed;
		manager.LevelSkippedViewObject = skipped;
		manager.MenuViewObject = menu;
	}

	static LevelCompletedView Completed() {
		LevelCompletedView view = Modal("LevelCompletedView", typeof(LevelCompletedView)).GetComponent<LevelCompletedView>();
		GameObject go = view.gameObject;
		view.Background = Ui("Background", go, typeof(Image)).GetComponent<RectTransform>();
		// BackgroundImg is the Image on the same object as Background, not a separate child.
		view.BackgroundImg = view.Background.GetComponent<Image>();
		view.Title = Label(go, "Title");
		GameObject stars = Ui("Stars", go);
		// The seven named children are made before StarsCollectedView is added, so they already
		// exist under Stars when the view is attached. The coin group is built the same way.
		foreach(string name in new[] { "0-0", "0-1", "0-2", "0-3", "1-2", "1-3", "2-3" })
			Ui(name, stars);
		view.Stars = stars.AddComponent<StarsCollectedView>();
		GameObject coins = Ui("Coins", go);
		for(int i = 1; i <= 3; i++)
			Ui("Gained" + i, coins);
		view.Coins = coins.AddComponent<CoinsCollectedView>();
		view.FbOnlineGroup = Ui("FbOnline", go);
		view.FbImage = Ui("Image", view.FbOnlineGroup, typeof(Image)).GetComponent<Image>();
		view.FbName = Label(view.FbOnlineGroup, "Name");
		view.FbOfflineGroup = Ui("FbOffline", go);
		view.EveryplayImage = Ui("Everyplay", go, typeof(Image)).GetComponent<Image>();
		view.TextCoinsBalanceLabel = Label(go, "BalanceLabel", "Modal.Balance");
		view.TextCoinsBalanceAmount = Label(go, "Balance");
		view.animatorFacebook = Ui("FacebookButton", go, typeof(Animator)).GetComponent<Animator>();
		view.animatorTwitter = Ui("TwitterButton", go, typeof(Animator)).GetComponent<Animator>();
		view.animatorCat = Ui("Cat", go, typeof(Animator)).GetComponent<Animator>();
		return view;
	}

	static LevelFailedView Failed() {
		LevelFailedView view = Modal("LevelFailedView", typeof(LevelFailedView)).GetComponent<LevelFailedView>();
		GameObject go = view.gameObject;
		view.Background = Ui("Background", go, typeof(Image)).GetComponent<RectTransform>();
		view.BackgroundImg = view.Background.GetComponent<Image>();
		view.Title = Label(go, "Title");
		view.FbOnlineGroup = Ui("FbOnline", go);
		view.FbImage = Ui("Image", view.FbOnlineGroup, typeof(Image)).GetComponent<Image>();
		view.FbName = Label(view.FbOnlineGroup, "Name");
		view.FbOfflineGroup = Ui("FbOffline", go);
		// ConnectButton lives under FbOffline, so it shares that group's active state.
		view.FbConnectButton = Button(view.FbOfflineGroup, "ConnectButton").gameObject;
		view.TextCoinsBalance = Label(go, "Balance");
		view.TextCoinsSkip = Label(go, "Cost");
		view.ButtonGroupSkip = Ui("SkipGroup", go);
		view.ButtonGroupSkipAndVideo = Ui("SkipAndVideoGroup", go);
		return view;
	}

	static void Tutorials() {
		Ui("TutorialView", null, typeof(CanvasGroup), typeof(Animator), typeof(TutorialView));
	}

	static void Calibration() {
		new GameObject("Main Camera", typeof(Camera), typeof(BlurEffect)).tag = "MainCamera";
		// Made before the controller, so its Start keeps the level chosen before the override.
		CalibrationView view = Ui("CalibrationView", null, typeof(Animator), typeof(CalibrationView)).GetComponent<CalibrationView>();
		view.speedText = Label(view.gameObject, "Speed");
		// Calibration always plays "Level1" through LevelOverride with isCalibrating true, and the
		// view keeps a reference to that controller.
		view.gameController = Controller(true, "Level1");
	}

	static GameController Controller(bool isCalibrating, string levelOverride) {
		GameController controller = new GameObject("_GameController", typeof(GameController)).GetComponent<GameController>();
		// SphericalObject is non-public, so it is set by reflection. If that field is renamed,
		// GetField returns null and SetValue throws.
		typeof(GameController).GetField("SphericalObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, Prefabs.Spherical);
		controller.DropPointObject = Prefabs.DropPoint;
		controller.ArrowObject = Prefabs.Arrow;
		controller.isCalibrating = isCalibrating;
		controller.LevelOverride = levelOverride;
		return controller;
	}

	/// <summary>
	/// A modal panel: its Animator and BaseModalView (or a subclass given as its script).
	/// </summary>
	static GameObject Modal(string name, Type script = null) {
		GameObject go = Ui(name, null, typeof(Animator));
		// A script that derives from BaseModalView becomes the panel's only modal component. Any
		// other script, or none, gets a plain BaseModalView added beside it. For example,
		// Modal("FacebookConnectView") carries an Animator and a BaseModalView.
		if(script == null || !typeof(BaseModalView).IsAssignableFrom(script))
			go.AddComponent<BaseModalView>();
		if(script != null)
			go.AddComponent(script);
		return go;
	}

	static GameObject Ui(string name, GameObject parent, params Type[] components) {
		// RectTransform always comes first, ahead of the caller's types. For example, Ui("Map",
		// null, typeof(Animator), typeof(MapSFX)) creates RectTransform, Animator and MapSFX.
		return Prefabs.Child(parent, name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
	}

	static Text Label(GameObject parent, string name, string key = null) {
		Text text = Ui(name, parent, typeof(Text)).GetComponent<Text>();
		// With a key, a UITextLocalization holding it is added to the text; without one, the text
		// is left for the caller to fill.
		if(key != null)
			text.gameObject.AddComponent<UITextLocalization>().LocalizationKey = key;
		return text;
	}

	static Button Button(GameObject parent, string name) {
		// Every button gets an Image and a Button; the "press" command needs that Button to be
		// active and enabled.
		return Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
	}
}
