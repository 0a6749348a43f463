/*
 * Drives the map, its world locks, the popups and the win screen through
 * AndroidInAppPurchaseManager, whose prices, product-detail failure, inventory and queued purchase
 * outcomes each test sets before acting. Popups and Map register only the prefab fields the code
 * reads, and StartOnMap saves progress, registers them and starts on the map scene. Handlers are
 * mostly called by SendMessage rather than by taps, then frames are run and the results read from
 * PlayerProfile, FireflyManager, the locks and the top popup. Most tests end with Restart to show
 * that what was bought or spent is saved. Win builds the level scene's objects so the win popup's
 * ad rules can be tested.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Billing = AndroidInAppPurchaseManager;
using O = AndroidInAppPurchaseManager.PurchaseOutcome;
using Ad = AdNetworks.Placement;

public class PurchaseTests : GameTest
{
	/// <summary>
	/// The fail popup's title whenever a purchase has no queued outcome, product details fail to
	/// load or there is no internet.
	/// </summary>
	const string FAIL = "Could not connect to Google Play";

	static GameObject C(GameObject parent, string name = "o") { GameObject go = new GameObject(name); go.transform.parent = parent.transform; return go; }
	static TextMesh T(GameObject parent, string name = "t") { GameObject go = C(parent, name); go.AddComponent<MeshRenderer>(); return go.AddComponent<TextMesh>(); }

	/// <summary>
	/// Each popup prefab gets a PopupRoot child with a MeshRenderer, then the component, whose
	/// fields fill sets.
	/// </summary>
	static void Popup<P>(PopupTypes type, Action<P, GameObject> fill) where P : PopupBase
	{
		EngineLoop.Prefab("Prefabs/Popups/" + type, go => { C(go, "PopupRoot").AddComponent<MeshRenderer>(); fill(go.AddComponent<P>(), go); });
	}

	/// <summary>
	/// Uses as, so a different popup on top gives null rather than a type mismatch.
	/// </summary>
	static P Top<P>() where P : PopupBase { return PopupManager.instance.currentPopup as P; }
	/// <summary>
	/// Reaches popups that are not on top, such as the firefly shop under a fail popup.
	/// </summary>
	static P Find<P>() where P : UnityEngine.Object { return (P)UnityEngine.Object.FindObjectOfType(typeof(P)); }
	/// <summary>
	/// RequireReceiver makes Unity report an error when no component on the object has the method.
	/// </summary>
	static void Send(Component c, string message) { c.gameObject.SendMessage(message, SendMessageOptions.RequireReceiver); }
	/// <summary>
	/// Null once the world is unlocked and its lock removed.
	/// </summary>
	static LockGUI Lock(int world) { return MainMenuManager.instance[world].lockScript; }

	/// <summary>The popups and buttons as their prefabs hold them.</summary>
	static void Popups()
	{
		Popup<MainMenuPopup>(PopupTypes.MAIN_MENU, (m, go) =>
		{
			m.fireflyButton = C(go, "Firefly"); m.facebookButton = C(go); m.twitterButton = C(go);
			m.gameCenterButton = C(go); m.elnodorButton = C(go); m.counterFF = T(go);
		});
		Popup<HoardPopup>(PopupTypes.HOARD, (h, go) => { h.mess = T(go); h.button = T(go); h.counterFF = T(go); });
		Popup<FireflyPopup>(PopupTypes.FIREFLY, (f, go) =>
		{
			// Four price labels and loading wheels, one per ffenergypack1 to ffenergypack4.
			f.prices = Enumerable.Range(0, 4).Select(i => T(go)).ToArray();
			f.loadingWheels = Enumerable.Range(0, 4).Select(i => C(go)).ToArray();
		});
		Popup<UnlockWorldPopup>(PopupTypes.UNLOCK, (u, go) =>
		{
			u.titleText = new[] { T(go), T(go) }; u.starsText = T(go); u.buttonText = T(go);
			u.buttonBuy = C(go, "BuyButton"); u.star1 = C(go).transform; u.star2 = C(go).transform;
		});
		Popup<FailPopup>(PopupTypes.FAIL, (f, go) => f.titleText = T(go));
		Popup<LoadingWheelPopup>(PopupTypes.LOADING_WHEEL, (l, go) => { });
		Popup<RestorePopup>(PopupTypes.RESTORE, (r, go) => r.titleText = T(go));
		Popup<MindFuckPopup>(PopupTypes.MIND_FUCK, (m, go) =>
		{
			// The check box and its text start hidden; the ad test expects the popup to show the
			// box only after a firefly pack was bought.
			m.title = T(go); m.cbText = T(go); m.cbText.gameObject.SetActive(false);
			m.checkBox = C(go); m.checkBox.SetActive(false); C(m.checkBox, "icon");
		});
		Popup<RewardFliesPopup>(PopupTypes.REWARD_FLIES, (r, go) => { r.title = T(go); r.message = T(go); });
		EngineLoop.Prefab("Prefabs/a_button", go => { C(go, "button_body"); C(go, "button_body_ON"); go.AddComponent<GolButton>(); });
	}

	/// <summary>The map scene ("MenuScene"): six worlds of 25 level markers, their locks, the camera and the menu GUI.</summary>
	static void Map()
	{
		// Prefab paths follow what MainMenuManager.GetPath returns, so the manager finds its
		// prefabs wherever it looks.
		string path = MainMenuManager.GetPath();
		for (int w = 0; w < 6; w++)
		{
			EngineLoop.Prefab(path + "w_" + w, go =>
			{
				go.AddComponent<BoxCollider>();
				MainMenuWorldItem world = go.AddComponent<MainMenuWorldItem>();
				world.modelTransfom = C(go, "Model").transform;
				GameObject levels = C(world.modelTransfom.gameObject, "Levels");
				// 25 unnamed slots, one per level marker.
				for (int i = 0; i < 25; i++) C(levels);
				world.mainSun = C(go);
				world.qHelper = C(go).AddComponent<QualityHelper>();
				GameObject preset = C(world.qHelper.gameObject);
				world.qHelper.enabledPreset = preset.transform;
				C(preset, "Dark"); C(preset, "Light");
				world.fadeRenderrer = new MeshRenderer[0];
			});
		}
		EngineLoop.Prefab(path + "level", go =>
		{
			go.AddComponent<BoxCollider>();
			MainMenuLevelItem item = go.AddComponent<MainMenuLevelItem>();
			// Three models, one per level state.
			item.stateModels = new[] { C(go), C(go), C(go) };
			item.anim = go.AddComponent<Animation>(); item.levelInfo = C(go); item.textMesh = T(go);
		});
		EngineLoop.Prefab("Prefabs/Fly", go => { });
		EngineLoop.Prefab(path + "sky", go => { });
		EngineLoop.Prefab(path + "stars", go => { go.AddComponent<MeshRenderer>(); C(go); });
		EngineLoop.Prefab("Prefabs/Locks/Lock", go =>
		{
			LockGUI lck = go.AddComponent<LockGUI>();
			lck.buttonText = T(go); lck.buttonText2 = T(go); lck.buttonText3 = T(go); lck.title = T(go);
			lck.button1 = C(go); lck.button2 = C(go); lck.button3 = C(go);
			// Six lock animations, one per world.
			lck.lockAnims = Enumerable.Range(0, 6).Select(i =>
			{
				GameObject a = C(go); a.SetActive(false); C(a, "glow");
				Animation anim = a.AddComponent<Animation>(); // the open clip holds its end event, the shake none
				anim.AddClip(LevelTests.Clip(1f), "Open"); anim.AddClip(new AnimationClip { length = 1f }, "Shake");
				return a.AddComponent<AnimationProxy>();
			}).ToArray();
			// The tappable body gets a 100-unit collider so a ray from the camera can hit it.
			LockButton body = C(go, "Body").AddComponent<LockButton>();
			body.target = go; body.invoke = "OnLockTap";
			body.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 100f;
		});
		EngineLoop.RegisterScene("MenuScene", () =>
		{
			new GameObject("Input").AddComponent<InputManager>();
			GameObject g = new GameObject("Camera");
			g.tag = "MainCamera"; g.AddComponent<Camera>(); g.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			CameraController cam = g.AddComponent<CameraController>();
			cam.fadeRenderer = C(g).AddComponent<MeshRenderer>(); cam.fadeRendererSky = C(g).AddComponent<MeshRenderer>(); cam.labelCamera = C(g);
			MenuGUI gui = (g = new GameObject("MenuGUI")).AddComponent<MenuGUI>();
			gui.backButton = C(g); gui.nextButton = C(g); gui.prevButton = C(g); gui.gamepadHintLevels = C(g); gui.gamepadHintWorlds = C(g);
			new GameObject("Menu").AddComponent<MainMenuManager>();
		});
	}

	/// <summary>Starts the game on the map, with world 1 (index 0) played to the end with 3 stars a level or only its first level.</summary>
	static void StartOnMap(bool fullWorld = true)
	{
		// A full world gives 25 × 3 = 75 stars; otherwise only the first level is completed, with
		// 3 stars.
		for (int level = 0; level < (fullWorld ? 25 : 1); level++) PlayerProfile.CompleteLevel(0, level, 3, 10f);
		Popups();
		Map();
		Assert.Equal("MenuScene", StartGame());
		// Two frames let the map and its locks build.
		EngineLoop.RunFrames(2);
	}

	[Fact]
	public void PricesComeFromTheStoreAndAFailedLoadFallsBackToTheSavedOnes()
	{
		Billing.SetProductPrice("worlds", "$4.99", 499);
		Billing.SetProductPrice("world2", "$1.99", 199);
		// Pack i gets the price text "$0.i9" and the number i * 10 + 9, e.g. pack 2 gets "$0.29"
		// and 29.
		for (int i = 1; i <= 4; i++) Billing.SetProductPrice("ffenergypack" + i, "$0." + i + "9", i * 10 + 9);
		StartOnMap();
		// The store answers after the first map is built: the next map shows its prices.
		SceneLoader.LoadScene(SceneType.MENU);
		EngineLoop.RunFrames(2);
		Assert.Equal("All worlds for $4.99", Lock(1).buttonText.text);
		Assert.Equal("This world for $1.99", Lock(1).buttonText3.text);

		// After Restart the product details fail: the lock texts show ??? while the shop shows the
		// numbers saved by the first run (19 to 49), and a fail popup covers it.
		Restart();
		Billing.FailProductDetails = true;
		StartOnMap();
		Assert.Equal("All worlds for ???", Lock(1).buttonText.text);
		Assert.Equal("This world for ???", Lock(1).buttonText3.text);
		Send(Top<MainMenuPopup>(), "OnFirefly");
		EngineLoop.Frame();
		Assert.Equal(new[] { "19", "29", "39", "49" }, Find<FireflyPopup>().prices.Select(p => p.text));
		Assert.Equal(FAIL, Top<FailPopup>().titleText.text);
	}

	[Fact]
	public void BuyingAtAWorldLockOpensItAndZoomsInWhileUnpaidOrCancelledLeavesItLocked()
	{
		StartOnMap();
		LockGUI lck = Lock(1);
		// No outcome is queued, so donating ends on the fail popup.
		Send(lck, "OnDonate");
		EngineLoop.RunFrames(3);
		Assert.Equal(FAIL, Top<FailPopup>().titleText.text);
		PopupManager.instance.HideCurrentPopup();
		// A cancelled purchase leaves the main menu on top and the world locked.
		Billing.QueuePurchaseOutcome("world2", O.Cancelled);
		Send(lck, "OnDonateInd");
		EngineLoop.RunFrames(3);
		Assert.IsType<MainMenuPopup>(PopupManager.instance.currentPopup);
		Assert.False(PlayerProfile.IsWorldUnlocked(1));

		Billing.QueuePurchaseOutcome("world2", O.Bought);
		Send(lck, "OnDonateInd");
		EngineLoop.RunFrames(3);
		// Only the bought world opens; the next keeps its lock.
		Assert.True(PlayerProfile.IsWorldUnlocked(1));
		Assert.False(PlayerProfile.IsWorldUnlocked(2));
		Assert.NotNull(Lock(2));
		Assert.False(lck.lockAnims[1].transform.Find("glow").gameObject.activeSelf);
		// The camera is still on the worlds right after the purchase and zooms into the opened
		// world later, stopping at z 550; by then the lock is gone.
		Assert.True(CameraController.instance.isWorldView);
		Assert.True(EngineLoop.RunUntil(() => !CameraController.instance.isWorldView));
		Assert.Equal(550f, CameraController.instance.transform.position.z);
		Assert.True(lck == null && Lock(1) == null);

		Restart();
		Assert.True(PlayerProfile.IsWorldUnlocked(1));
	}

	[Fact]
	public void TappingALocksBodyLeavesItStandingAndAPaidPurchaseStillOpensIt()
	{
		// Without the main menu popup over the map, the ray from MenuTests.Tap reaches the lock's
		// body first, which Tap asserts.
		MainMenuManager.EnableMainMenuOnLoad(false);
		StartOnMap();
		LockGUI lck = Lock(1);
		MenuTests.Tap(lck.transform.Find("Body").gameObject);
		Assert.True(lck && Lock(1) == lck);
		Assert.False(PlayerProfile.IsWorldUnlocked(1));

		Billing.QueuePurchaseOutcome("world2", O.Bought);
		Send(lck, "OnDonateInd");
		// Runs up to 100 frames for the lock to go.
		Assert.True(EngineLoop.RunUntil(() => lck == null && Lock(1) == null, 100));
		Assert.True(PlayerProfile.IsWorldUnlocked(1));
	}

	[Fact]
	public void FiftyFirefliesUnlockAWorldAndFewerShowHowManyAreMissing()
	{
		for (int level = 7; level < 25; level++) PlayerProfile.HarvestFly(0, level);
		// Levels 0 to 24 of world index 1 and 0 to 9 of world index 2: 25 + 10 = 35 harvested.
		for (int level = 0; level < 35; level++) PlayerProfile.HarvestFly(1 + level / 25, level % 25);
		StartOnMap();
		// The 7 fly-less levels of world 1 count as harvested: 7 + 18 + 35.
		Assert.Equal(60, FireflyManager.instance.energy);
		Assert.Equal("Unlock for 50 fireflies", Lock(1).buttonText2.text);

		Send(Lock(1), "OnFireflies");
		EngineLoop.RunFrames(2);
		Assert.True(PlayerProfile.IsWorldUnlocked(1));
		// 60 − 50 = 10 left after unlocking.
		Assert.Equal(10, FireflyManager.instance.energy);
		Assert.False(Lock(1).lockAnims[1].transform.Find("glow").gameObject.activeSelf);

		Send(Lock(2), "OnFireflies");
		EngineLoop.RunFrames(2);
		HoardPopup hoard = Top<HoardPopup>();
		// With 10 fireflies, 50 − 10 = 40 are missing, and the world stays locked.
		Assert.Equal("You need 40 more fireflies", hoard.mess.text);
		Assert.Equal("10", hoard.counterFF.text);
		Assert.False(PlayerProfile.IsWorldUnlocked(2));

		Restart();
		// The 50 spent are saved as wastedEnergy and survive Restart with the 10 left.
		Assert.Equal(50, FireflyManager.wastedEnergy);
		Assert.Equal(10, FireflyManager.instance.energy);
		Assert.True(PlayerProfile.IsWorldUnlocked(1));
		Assert.False(PlayerProfile.IsWorldUnlocked(2));
	}

	[Fact]
	public void UnlockWorldPopupShowsTheStarsNeededAndBuyingEverythingCompletesEveryLevel()
	{
		Billing.SetProductPrice("unlock", "$9.99", 999);
		StartOnMap();
		UnlockWorldPopup popup = (UnlockWorldPopup)PopupManager.instance.ShowPopup(PopupTypes.UNLOCK);
		// The full first world has 75 stars of the 70 needed, so no buy button is shown.
		Assert.StartsWith("Collect  70 ", popup.titleText[0].text);
		Assert.Equal("to open world 2", popup.titleText[1].text);
		Assert.Equal("75/70", popup.starsText.text);
		Assert.False(popup.buttonBuy.activeSelf);
		Send(popup, "OnClose");

		Billing.QueuePurchaseOutcome("worlds", O.Bought);
		Send(Lock(1), "OnDonate");
		EngineLoop.RunFrames(3);
		// Range(2, 4) is worlds 2 to 5: buying all worlds removes every lock past the one just
		// opened.
		Assert.True(Enumerable.Range(2, 4).All(w => Lock(w) == null));
		popup = (UnlockWorldPopup)PopupManager.instance.ShowPopup(PopupTypes.UNLOCK);
		Assert.True(popup.buttonBuy.activeSelf);
		Assert.Equal("Unlock all levels for $9.99", popup.buttonText.text);
		Billing.QueuePurchaseOutcome("unlock", O.Bought);
		MainMenuManager map = MainMenuManager.instance;
		// Buying unlock completes all 25 levels of all six worlds, and the map is rebuilt: the old
		// manager is destroyed and a new one made.
		Send(popup, "OnPurchase");
		EngineLoop.RunFrames(2);
		Assert.True(Enumerable.Range(0, 6).All(w => PlayerProfile.GetCompletedLevelsForWorld(w).Length == 25));
		Assert.True(EngineLoop.RunUntil(() => map == null && MainMenuManager.instance != null));

		Restart();
		Assert.True(PlayerProfile.isGameDone);
	}

	[Fact]
	public void TheFireflyShopShowsFourPricesAndABoughtPackRaisesTheEnergyShown()
	{
		string[] prices = { "$0.99", "$1.99", "$3.99", "$7.99" };
		for (int i = 0; i < 4; i++) Billing.SetProductPrice("ffenergypack" + (i + 1), prices[i], 99 + i * 100);
		StartOnMap(false);
		MainMenuPopup menu = Top<MainMenuPopup>();
		// With one level played the counter shows the starting 7.
		Assert.Equal("7", menu.counterFF.text);
		Assert.False(menu.fireflyButton.activeSelf);

		Send(menu, "OnFirefly");
		EngineLoop.Frame();
		FireflyPopup shop = Top<FireflyPopup>();
		Assert.Equal(prices, shop.prices.Select(p => p.text));
		Assert.All(shop.loadingWheels, w => Assert.False(w.activeSelf));
		// No outcome is queued: the fail popup opens and the counter stays at 7.
		Send(shop, "OnProduct1");
		EngineLoop.Frame();
		Assert.Equal(FAIL, Top<FailPopup>().titleText.text);
		Assert.Equal("7", menu.counterFF.text);
		PopupManager.instance.HideCurrentPopup();

		Billing.QueuePurchaseOutcome("ffenergypack1", O.Bought);
		Send(shop, "OnProduct1");
		EngineLoop.RunFrames(2);
		// A bought pack adds 18: 7 + 18 = 25.
		Assert.Equal("25", menu.counterFF.text);
		PopupManager.instance.HidePopup(shop);
		Assert.True(menu.fireflyButton.activeSelf);

		HoardPopup hoard = (HoardPopup)PopupManager.instance.ShowPopup(PopupTypes.HOARD);
		// 50 − 25 = 25 fireflies are missing.
		Assert.Equal("You need 25 more fireflies", hoard.mess.text);
		Send(hoard, "OnFirefly");
		Billing.QueuePurchaseOutcome("ffenergypack1", O.Bought);
		Send(Top<FireflyPopup>(), "OnProduct1");
		EngineLoop.RunFrames(2);
		// A second pack bought from the hoard popup: 25 + 18 = 43, leaving 50 − 43 = 7 missing.
		Assert.Equal("43", hoard.counterFF.text);
		Assert.Equal("You need 7 more fireflies", hoard.mess.text);

		Restart();
		Assert.Equal(43, FireflyManager.instance.energy);
		Assert.True(FireflyManager.isFireflyAvailable);
	}

	[Fact]
	public void APackBoughtButNotYetGrantedBeforeTheStartIsGrantedAtTheStart()
	{
		// A pack saved as bought and still in the store's inventory before the game starts.
		SaveManager.SaveAndroidPurchItm("ffenergypack1", true);
		Billing.Client.Inventory.Purchases.Add(new GooglePurchaseTemplate { SKU = "ffenergypack1" });
		StartGame();
		EngineLoop.RunFrames(3);
		// Granted at start on top of the starting 7, and consumed from the inventory.
		Assert.Equal(7 + 18, FireflyManager.instance.energy);
		Assert.Empty(Billing.Client.Inventory.Purchases);
	}

	[Fact]
	public void RestoreUnlocksTheRestoredWorldsAndReloadsTheMap()
	{
		StartOnMap(false);
		// Without internet, restoring ends on the fail popup.
		Application.internetReachability = NetworkReachability.NotReachable;
		Send(PopupManager.instance.ShowPopup(PopupTypes.RESTORE), "OnOK");
		Assert.Equal(FAIL, Top<FailPopup>().titleText.text);
		PopupManager.instance.HideCurrentPopup();

		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// The inventory holds world3, which restores world index 2; the popup closes and the map
		// is rebuilt without that lock while world index 1 keeps its own.
		Billing.Client.Inventory.Purchases.Add(new GooglePurchaseTemplate { SKU = "world3" });
		MainMenuManager map = MainMenuManager.instance;
		Assert.NotNull(map[2].lockScript);
		Send(PopupManager.instance.ShowPopup(PopupTypes.RESTORE), "OnOK");
		Assert.False(PopupManager.instance.isPopup);
		Assert.True(PlayerProfile.IsWorldUnlocked(2));
		Assert.True(EngineLoop.RunUntil(() => map == null && MainMenuManager.instance != null));
		Assert.Null(Lock(2));
		Assert.NotNull(Lock(1));
	}

	/// <summary>Starts the game and builds the level scene's objects that the win popup reads; the popup opens as the level's end opens it.</summary>
	static WinPopup Win(int level = -1)
	{
		// A level of 0 or more registers the popups, starts the game and sets that level of world
		// 0; −1 reuses the running game and its current level.
		if (level >= 0)
		{
			Popups();
			StartGame();
			PlayerProfile.instance.SetCurrentLevel(0, level);
		}
		WinPopup win = null;
		EngineLoop.BuildScene(() =>
		{
			// The level scene's managers are made only once, so later calls add just a new win
			// popup.
			if (GameManager.instance == null)
			{
				new GameObject("Input").AddComponent<InputManager>();
				new GameObject("Game").AddComponent<GameManager>();
				new GameObject("GameGUI").AddComponent<GameGUI>().fireflyButton = new GameObject("Firefly");
			}
			GameObject go = new GameObject("Win");
			C(C(go, "Panel"), "button_next");
			C(go, "PopupRoot").AddComponent<MeshRenderer>();
			win = go.AddComponent<WinPopup>();
			win.animModel = go.AddComponent<Animation>();
		});
		win.Open(false);
		return win;
	}

	/// <summary>Presses a win popup button; tells whether the popup went (the button's action ran).</summary>
	static bool Press(WinPopup win, string button)
	{
		// Fifteen frames let the button's action run; a destroyed WinPopup compares equal to null
		// in Unity, so true means the popup went.
		Send(win, button);
		EngineLoop.RunFrames(15);
		return win == null;
	}

	[Fact]
	public void AdsAfterAWinFollowTheButtonRulesAndAWatchedVideoGrantsFireflies()
	{
		for (int level = 0; level < 5; level++) PlayerProfile.CompleteLevel(0, level, 3, 10f);
		AdNetworks.SetReady(Ad.OguryInterstitial);
		// With five levels done, replaying level 5 shows no ad although the first interstitial
		// placement is ready.
		Assert.True(Press(Win(5), "OnReplay"));
		Assert.Empty(AdNetworks.shown);

		PlayerProfile.CompleteLevel(0, 6, 3, 10f);
		Assert.True(Press(Win(), "OnMenu"));
		Assert.Empty(AdNetworks.shown);
		// Going to the menu shows nothing; the next two replays show the first placement, then the
		// second once it is ready, counting 2 interstitials.
		Assert.True(Press(Win(), "OnReplay"));
		AdNetworks.SetReady(Ad.IronSourceInterstitial);
		Assert.True(Press(Win(), "OnReplay"));
		Assert.Equal(new[] { Ad.OguryInterstitial, Ad.IronSourceInterstitial }, AdNetworks.shown);
		Assert.Equal(2, AdManager.InterstitialCounter);

		AdNetworks.SetReady(Ad.OguryInterstitial);
		AdNetworks.SetReady(Ad.IronSourceRewardedVideo);
		// With a rewarded video ready, replay keeps the win popup and opens the offer, whose check
		// box stays hidden.
		Assert.False(Press(Win(), "OnReplay"));
		MindFuckPopup offer = Top<MindFuckPopup>();
		Assert.False(offer.checkBox.activeSelf);
		Send(offer, "OnOk");
		Assert.Equal(Ad.IronSourceRewardedVideo, AdNetworks.shown.Last());
		Assert.Equal(7, FireflyManager.instance.energy);
		AdNetworks.WatchVideo();
		// The watched video adds 5: 7 + 5 = 12.
		Assert.Equal(12, FireflyManager.instance.energy);
		Assert.Equal("Thank you! You got fireflies", Top<RewardFliesPopup>().title.text);

		// A bought pack brings the energy to 12 + 18 = 30, and the next offer shows its check box.
		Billing.QueuePurchaseOutcome("ffenergypack1", O.Bought);
		PurchaseManager.MakePurchase("FFEnergyPack1");
		EngineLoop.RunFrames(2);
		AdNetworks.SetReady(Ad.IronSourceRewardedVideo);
		Assert.False(Press(Win(), "OnReplay"));
		offer = Top<MindFuckPopup>();
		Assert.True(offer.checkBox.activeSelf);
		Send(offer, "OnCheck");
		Send(offer, "OnCansel");
		// Checking the box and cancelling shows no further ad.
		Assert.Equal(3, AdNetworks.shown.Count);

		Restart();
		AdNetworks.SetReady(Ad.IronSourceRewardedVideo);
		WinPopup win = Win(5);
		// The checked box is saved and read back after Restart.
		Assert.True(AdManager.instance.bolsheNePokazyvat);
		Assert.NotNull(win.gameObject.GetComponentInChildren<GolButton>());
		win.OnMindFuck();
		AdNetworks.WatchVideo();
		// Calling OnMindFuck directly and watching the video adds 5: 30 + 5 = 35.
		Assert.Equal(35, FireflyManager.instance.energy);
		Assert.True(Press(win, "OnReplay"));
	}
}
