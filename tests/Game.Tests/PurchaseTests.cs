using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Billing = AndroidInAppPurchaseManager;

public class PurchaseTests : GameTest
{
	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static TextMesh Text(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<TextMesh>();
	}

	static void Popup<T>(PopupTypes type, Action<T, GameObject> fill) where T : PopupBase
	{
		EngineLoop.Prefab("Prefabs/Popups/" + type, go =>
		{
			Child(go, "PopupRoot").AddComponent<MeshRenderer>();
			fill(go.AddComponent<T>(), go);
		});
	}

	static T Top<T>() where T : PopupBase { return PopupManager.instance.currentPopup as T; }

	static void Send(Component c, string message) { c.gameObject.SendMessage(message, SendMessageOptions.RequireReceiver); }

	/// <summary>The popups as their prefabs hold them.</summary>
	static void Popups()
	{
		Popup<MainMenuPopup>(PopupTypes.MAIN_MENU, (m, go) =>
		{
			m.fireflyButton = Child(go, "Firefly");
			m.facebookButton = Child(go, "Facebook");
			m.twitterButton = Child(go, "Twitter");
			m.gameCenterButton = Child(go, "GameCenter");
			m.elnodorButton = Child(go, "Elnodor");
			m.counterFF = Text(go, "Counter");
		});
		Popup<HoardPopup>(PopupTypes.HOARD, (h, go) => { h.mess = Text(go, "Mess"); h.button = Text(go, "Button"); h.counterFF = Text(go, "Counter"); });
		Popup<FireflyPopup>(PopupTypes.FIREFLY, (f, go) =>
		{
			f.prices = Enumerable.Range(0, 4).Select(i => Text(go, "Price" + i)).ToArray();
			f.loadingWheels = Enumerable.Range(0, 4).Select(i => Child(go, "Wheel" + i)).ToArray();
		});
		Popup<FailPopup>(PopupTypes.FAIL, (f, go) => f.titleText = Text(go, "Title"));
		Popup<LoadingWheelPopup>(PopupTypes.LOADING_WHEEL, (l, go) => { });
		Popup<RestorePopup>(PopupTypes.RESTORE, (r, go) => r.titleText = Text(go, "Title"));
		Popup<MindFuckPopup>(PopupTypes.MIND_FUCK, (m, go) =>
		{
			m.title = Text(go, "Title");
			m.cbText = Text(go, "CheckText");
			m.cbText.gameObject.SetActive(false);
			m.checkBox = Child(go, "CheckBox");
			m.checkBox.SetActive(false);
			Child(m.checkBox, "icon");
		});
		Popup<RewardFliesPopup>(PopupTypes.REWARD_FLIES, (r, go) => { r.title = Text(go, "Title"); r.message = Text(go, "Message"); });
		EngineLoop.Prefab("Prefabs/a_button", go => { Child(go, "button_body"); Child(go, "button_body_ON"); go.AddComponent<GolButton>(); });
	}

	/// <summary>The map scene, "MenuScene", as its prefabs and scene hold it.</summary>
	static void Map()
	{
		string path = MainMenuManager.GetPath();
		for (int w = 0; w < 6; w++)
		{
			EngineLoop.Prefab(path + "w_" + w, go =>
			{
				go.AddComponent<BoxCollider>();
				MainMenuWorldItem world = go.AddComponent<MainMenuWorldItem>();
				world.modelTransfom = Child(go, "Model").transform;
				GameObject levels = Child(world.modelTransfom.gameObject, "Levels");
				for (int i = 0; i < 25; i++) Child(levels, "L" + i);
				world.mainSun = Child(go, "Sun");
				world.qHelper = Child(go, "Quality").AddComponent<QualityHelper>();
				world.qHelper.enabledPreset = Child(world.qHelper.gameObject, "Preset").transform;
				Child(world.qHelper.enabledPreset.gameObject, "Dark");
				Child(world.qHelper.enabledPreset.gameObject, "Light");
				world.fadeRenderrer = new MeshRenderer[0];
			});
		}
		EngineLoop.Prefab(path + "level", go =>
		{
			go.AddComponent<BoxCollider>();
			MainMenuLevelItem item = go.AddComponent<MainMenuLevelItem>();
			item.stateModels = new[] { Child(go, "Closed"), Child(go, "Opened"), Child(go, "Completed") };
			item.anim = go.AddComponent<Animation>();
			item.levelInfo = Child(go, "Info");
			item.textMesh = Text(go, "Name");
		});
		EngineLoop.Prefab("Prefabs/Fly", go => { });
		EngineLoop.Prefab(path + "sky", go => { });
		EngineLoop.Prefab(path + "stars", go => { go.AddComponent<MeshRenderer>(); Child(go, "Comets"); });
		EngineLoop.Prefab("Prefabs/Locks/Lock", go =>
		{
			LockGUI lck = go.AddComponent<LockGUI>();
			lck.buttonText = Text(go, "AllWorlds");
			lck.buttonText2 = Text(go, "Fireflies");
			lck.buttonText3 = Text(go, "ThisWorld");
			lck.title = Text(go, "Title");
			lck.button1 = Child(go, "Button1");
			lck.button2 = Child(go, "Button2");
			lck.button3 = Child(go, "Button3");
			lck.lockAnims = Enumerable.Range(0, 6).Select(i =>
			{
				GameObject anim = Child(go, "Lock" + i);
				anim.SetActive(false);
				Child(anim, "glow");
				return anim.AddComponent<AnimationProxy>();
			}).ToArray();
		});
		EngineLoop.RegisterScene("MenuScene", () =>
		{
			new GameObject("Input").AddComponent<InputManager>();
			CameraController cam = new GameObject("Camera").AddComponent<CameraController>();
			cam.fadeRenderer = Child(cam.gameObject, "Fade").AddComponent<MeshRenderer>();
			cam.fadeRendererSky = Child(cam.gameObject, "Sky").AddComponent<MeshRenderer>();
			cam.labelCamera = Child(cam.gameObject, "Labels");
			MenuGUI gui = new GameObject("MenuGUI").AddComponent<MenuGUI>();
			gui.backButton = Child(gui.gameObject, "Back");
			gui.nextButton = Child(gui.gameObject, "Next");
			gui.prevButton = Child(gui.gameObject, "Prev");
			gui.gamepadHintLevels = Child(gui.gameObject, "HintLevels");
			gui.gamepadHintWorlds = Child(gui.gameObject, "HintWorlds");
			new GameObject("Menu").AddComponent<MainMenuManager>();
		});
	}

	/// <summary>Starts the game on the map with world 1 (index 0) played to the end, 3 stars each.</summary>
	static void StartOnMap(bool fullWorld = true)
	{
		for (int level = 0; level < (fullWorld ? 25 : 1); level++) PlayerProfile.CompleteLevel(0, level, 3, 10f);
		Popups();
		Map();
		Assert.Equal("MenuScene", StartGame());
		EngineLoop.RunFrames(2);
	}

	static LockGUI Lock(int world) { return MainMenuManager.instance[world].lockScript; }

	[Fact]
	public void FiftyFirefliesUnlockAWorldAndFewerShowHowManyAreMissing()
	{
		for (int level = 7; level < 25; level++) PlayerProfile.HarvestFly(0, level);
		for (int level = 0; level < 35; level++) PlayerProfile.HarvestFly(1 + level / 25, level % 25);
		StartOnMap();
		// The 7 fly-less levels of world 1 count as harvested: 7 + 18 + 35.
		Assert.Equal(60, FireflyManager.instance.energy);
		Assert.Equal("Unlock for 50 fireflies", Lock(1).buttonText2.text);

		Send(Lock(1), "OnFireflies");
		EngineLoop.RunFrames(2);
		Assert.True(PlayerProfile.IsWorldUnlocked(1));
		Assert.Equal(10, FireflyManager.instance.energy);
		Assert.False(Lock(1).lockAnims[1].transform.Find("glow").gameObject.activeSelf);

		Send(Lock(2), "OnFireflies");
		EngineLoop.RunFrames(2);
		HoardPopup hoard = Top<HoardPopup>();
		Assert.Equal("You need 40 more fireflies", hoard.mess.text);
		Assert.Equal("10", hoard.counterFF.text);
		Assert.False(PlayerProfile.IsWorldUnlocked(2));

		Restart();
		Assert.Equal(50, FireflyManager.wastedEnergy);
		Assert.Equal(10, FireflyManager.instance.energy);
		Assert.True(PlayerProfile.IsWorldUnlocked(1));
		Assert.False(PlayerProfile.IsWorldUnlocked(2));
	}

	[Fact]
	public void TheFireflyShopShowsFourPricesAndABoughtPackRaisesTheEnergyShown()
	{
		string[] prices = { "$0.99", "$1.99", "$3.99", "$7.99" };
		for (int i = 0; i < 4; i++) Billing.SetProductPrice("ffenergypack" + (i + 1), prices[i], 99 + i * 100);
		StartOnMap(false);
		MainMenuPopup menu = Top<MainMenuPopup>();
		Assert.Equal("7", menu.counterFF.text);
		Assert.False(menu.fireflyButton.activeSelf);

		Send(menu, "OnFirefly");
		FireflyPopup shop = Top<FireflyPopup>();
		Assert.Equal(prices, shop.prices.Select(p => p.text));
		Assert.All(shop.loadingWheels, w => Assert.False(w.activeSelf));
		Send(shop, "OnProduct1");
		Assert.Equal("Could not connect to Google Play", Top<FailPopup>().titleText.text);
		Assert.Equal("7", menu.counterFF.text);
		PopupManager.instance.HideCurrentPopup();

		Billing.QueuePurchaseOutcome("ffenergypack1", Billing.PurchaseOutcome.Bought);
		Send(shop, "OnProduct1");
		Assert.Equal("25", menu.counterFF.text);
		PopupManager.instance.HidePopup(shop);
		Assert.True(menu.fireflyButton.activeSelf);

		PopupManager.instance.ShowPopup(PopupTypes.HOARD);
		HoardPopup hoard = Top<HoardPopup>();
		Assert.Equal("You need 25 more fireflies", hoard.mess.text);
		Send(hoard, "OnFirefly");
		Billing.QueuePurchaseOutcome("ffenergypack1", Billing.PurchaseOutcome.Bought);
		Send(Top<FireflyPopup>(), "OnProduct1");
		Assert.Equal("43", hoard.counterFF.text);
		Assert.Equal("You need 7 more fireflies", hoard.mess.text);

		Restart();
		Assert.Equal(43, FireflyManager.instance.energy);
		Assert.True(FireflyManager.isFireflyAvailable);
	}

	[Fact]
	public void PricesComeFromTheStoreAndAFailedLoadFallsBackToTheSavedOnes()
	{
		Billing.SetProductPrice("worlds", "$4.99", 499);
		Billing.SetProductPrice("world2", "$1.99", 199);
		for (int i = 1; i <= 4; i++) Billing.SetProductPrice("ffenergypack" + i, "$0." + i + "9", i * 10 + 9);
		StartOnMap();
		Assert.Equal("All worlds for $4.99", Lock(1).buttonText.text);
		Assert.Equal("This world for $1.99", Lock(1).buttonText3.text);

		Restart();
		Billing.FailProductDetails = true;
		StartOnMap();
		Assert.Equal("All worlds for ???", Lock(1).buttonText.text);
		Assert.Equal("This world for ???", Lock(1).buttonText3.text);
		Send(Top<MainMenuPopup>(), "OnFirefly");
		FireflyPopup shop = (FireflyPopup)UnityEngine.Object.FindObjectOfType(typeof(FireflyPopup));
		Assert.Equal(new[] { "19", "29", "39", "49" }, shop.prices.Select(p => p.text));
		// The stand-in answers at once, while the shop is still opening: the fail popup is below it.
		FailPopup fail = (FailPopup)UnityEngine.Object.FindObjectOfType(typeof(FailPopup));
		Assert.Equal("Could not connect to Google Play", fail.titleText.text);
	}

	/// <summary>Starts the game and builds a level scene's objects that a won level's popup reads.</summary>
	static void StartLevel(int level)
	{
		Popups();
		StartGame();
		PlayerProfile.instance.SetCurrentLevel(0, level);
		EngineLoop.BuildScene(() =>
		{
			new GameObject("Input").AddComponent<InputManager>();
			new GameObject("Game").AddComponent<GameManager>();
			new GameObject("GameGUI").AddComponent<GameGUI>().fireflyButton = new GameObject("Firefly");
		});
	}

	static WinPopup Win()
	{
		WinPopup win = null;
		EngineLoop.BuildScene(() =>
		{
			GameObject go = new GameObject("Win");
			Child(Child(go, "Panel"), "button_next");
			Child(go, "PopupRoot").AddComponent<MeshRenderer>();
			win = go.AddComponent<WinPopup>();
			win.animModel = go.AddComponent<Animation>();
		});
		win.Open(false);
		return win;
	}

	/// <summary>The popup goes (its button's action ran) once its fade-out is over.</summary>
	static bool Went(WinPopup win)
	{
		EngineLoop.RunFrames(15);
		return win == null;
	}

	[Fact]
	public void AdsAfterAWinFollowTheButtonRulesAndAWatchedVideoGrantsFireflies()
	{
		for (int level = 0; level < 5; level++) PlayerProfile.CompleteLevel(0, level, 3, 10f);
		StartLevel(5);
		AdNetworks.SetReady(AdNetworks.Placement.OguryInterstitial);
		Assert.True(Went(ButtonReact(Win(), "OnReplay")));
		Assert.Empty(AdNetworks.shown);

		PlayerProfile.CompleteLevel(0, 6, 3, 10f);
		Assert.True(Went(ButtonReact(Win(), "OnMenu")));
		Assert.Empty(AdNetworks.shown);
		Assert.True(Went(ButtonReact(Win(), "OnReplay")));
		AdNetworks.SetReady(AdNetworks.Placement.IronSourceInterstitial);
		Assert.True(Went(ButtonReact(Win(), "OnReplay")));
		Assert.Equal(new[] { AdNetworks.Placement.OguryInterstitial, AdNetworks.Placement.IronSourceInterstitial }, AdNetworks.shown);
		Assert.Equal(2, AdManager.InterstitialCounter);

		AdNetworks.SetReady(AdNetworks.Placement.OguryInterstitial);
		AdNetworks.SetReady(AdNetworks.Placement.IronSourceRewardedVideo);
		WinPopup win = ButtonReact(Win(), "OnReplay");
		MindFuckPopup offer = Top<MindFuckPopup>();
		Assert.False(offer.checkBox.activeSelf);
		Send(offer, "OnOk");
		Assert.Equal(AdNetworks.Placement.IronSourceRewardedVideo, AdNetworks.shown.Last());
		Assert.Equal(7, FireflyManager.instance.energy);
		AdNetworks.WatchVideo();
		Assert.Equal(12, FireflyManager.instance.energy);
		Assert.Equal("Thank you! You got fireflies", Top<RewardFliesPopup>().title.text);
		Assert.True(AdManager.InterstitialFlag);
		Assert.Equal(2, AdNetworks.shown.Count(p => p != AdNetworks.Placement.IronSourceRewardedVideo));

		Billing.QueuePurchaseOutcome("ffenergypack1", Billing.PurchaseOutcome.Bought);
		PurchaseManager.MakePurchase("FFEnergyPack1");
		AdNetworks.SetReady(AdNetworks.Placement.IronSourceRewardedVideo);
		ButtonReact(Win(), "OnReplay");
		offer = Top<MindFuckPopup>();
		Assert.True(offer.checkBox.activeSelf);
		Send(offer, "OnCheck");
		Send(offer, "OnCansel");
		Assert.False(AdManager.InterstitialFlag);
		Assert.Equal(1, AdNetworks.shown.Count(p => p == AdNetworks.Placement.IronSourceRewardedVideo));

		Restart();
		StartLevel(5);
		Assert.True(AdManager.instance.bolsheNePokazyvat);
		AdNetworks.SetReady(AdNetworks.Placement.IronSourceRewardedVideo);
		win = Win();
		Assert.NotNull(win.gameObject.GetComponentInChildren<GolButton>());
		win.OnMindFuck();
		AdNetworks.WatchVideo();
		Assert.Equal(35, FireflyManager.instance.energy);
		Assert.True(Went(ButtonReact(win, "OnReplay")));
	}

	static WinPopup ButtonReact(WinPopup win, string button)
	{
		Send(win, button);
		return win;
	}

	[Fact]
	public void RestoreUnlocksTheRestoredWorldsAndReloadsTheMap()
	{
		StartOnMap(false);
		Application.internetReachability = NetworkReachability.NotReachable;
		Send(PopupManager.instance.ShowPopup(PopupTypes.RESTORE), "OnOK");
		Assert.Equal("Could not connect to Google Play", Top<FailPopup>().titleText.text);
		PopupManager.instance.HideCurrentPopup();

		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Billing.Client.Inventory.Purchases.Add(new GooglePurchaseTemplate { SKU = "world3" });
		MainMenuManager map = MainMenuManager.instance;
		Assert.NotNull(map[2].lockScript);
		Send(PopupManager.instance.ShowPopup(PopupTypes.RESTORE), "OnOK");
		Assert.False(PopupManager.instance.isPopup);
		Assert.True(PlayerProfile.IsWorldUnlocked(2));
		Assert.True(EngineLoop.RunUntil(() => map == null && MainMenuManager.instance != null));
		Assert.Null(MainMenuManager.instance[2].lockScript);
		Assert.NotNull(MainMenuManager.instance[1].lockScript);

		Restart();
		Assert.True(PlayerProfile.IsWorldUnlocked(2));
		Assert.False(PlayerProfile.IsWorldUnlocked(1));
	}
}
