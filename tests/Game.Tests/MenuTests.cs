using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The world map, touch input and the menu popups. The menu scene, the world, level, lock and
/// popup prefabs hold only the fields the code reads; touches go through iPhoneInput.
/// </summary>
public class MenuTests : GameTest
{
	static GameObject Child(GameObject parent, string name, Vector3 pos = default(Vector3))
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = pos;
		return go;
	}

	static GameObject Button<T>(GameObject b, string handler, GameObject target, float size = 40f) where T : GolButton
	{
		Child(b, "button_body");
		Child(b, "button_body_ON").SetActive(false);
		T g = b.AddComponent<T>();
		g.target = target;
		g.invokeOnUp = handler;
		g.invokeOnDown = g.helperMethod = "";
		b.AddComponent<BoxCollider>().size = Vector3.one * size;
		return b;
	}

	static GameObject Check(GameObject root, GameObject target, string handler, int i)
	{
		GameObject b = Button<CheckButton>(Child(root, handler, new Vector3(-300f + 60f * i, -60f, 50f)), handler, target);
		Child(b, "label").AddComponent<TextMesh>();
		b.GetComponent<CheckButton>().checkBox = Child(b, "check");
		return b;
	}

	/// <summary>A popup prefab: PopupRoot, its component's fields filled by type, and a button per handler.</summary>
	static void Popup<T>(PopupTypes type, string handlers, Action<T, GameObject> extra = null) where T : PopupBase
	{
		EngineLoop.Prefab("Prefabs/Popups/" + type, p =>
		{
			T popup = p.AddComponent<T>();
			GameObject root = Child(p, "PopupRoot");
			root.AddComponent<MeshRenderer>();
			foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				Type t = f.FieldType;
				object v = t == typeof(TextMesh) ? Child(root, f.Name).AddComponent<TextMesh>()
					: t == typeof(GameObject) ? Child(root, f.Name)
					: t == typeof(Transform) ? Child(root, f.Name).transform
					: t == typeof(MeshRenderer) ? Child(root, f.Name).AddComponent<MeshRenderer>()
					: t == typeof(TextMesh[]) ? Enumerable.Range(0, 5).Select(i => Child(root, f.Name + i).AddComponent<TextMesh>()).ToArray()
					: t == typeof(GameObject[]) ? Enumerable.Range(0, 11).Select(i => Check(root, p, (f.Name == "LanguageButtons" ? "OnLanguage" : "On") + (i + 1), i)).ToArray()
					: (object)null;
				if (v != null) f.SetValue(popup, v);
			}
			int n = 0;
			foreach (string h in handlers.Split(' ')) Button<GolButton>(Child(root, h, new Vector3(-300f + 60f * n++, 60f, 50f)), h, p);
			if (extra != null) extra(popup, root);
		});
	}

	/// <summary>Registers the menu scene, the map prefabs and the popups, and starts the game on the menu.</summary>
	static void StartMenu()
	{
		foreach (string path in new[] { "Prefabs/MenuNorm/", "Prefabs/MenuLow/" })
		{
			for (int w = 0; w < 6; w++)
			{
				EngineLoop.Prefab(path + "w_" + w, go =>
				{
					MainMenuWorldItem item = go.AddComponent<MainMenuWorldItem>();
					BoxCollider box = go.AddComponent<BoxCollider>();
					box.center = new Vector3(0f, 10f, 0f);
					box.size = new Vector3(474f, 320f, 10f);
					GameObject model = Child(go, "Model");
					GameObject levels = Child(model, "Levels");
					item.modelTransfom = model.transform;
					for (int k = 1; k <= 25; k++)
					{
						GameObject l = Child(levels, "L" + k, new Vector3(160f - 80f * ((k - 1) % 5), -120f + 60f * ((k - 1) / 5), 0f));
						for (int s = 1; s <= 3; s++) Child(l, "L" + k + "_S0" + s);
					}
					item.mainSun = Child(go, "Sun");
					item.qHelper = Child(go, "Quality").AddComponent<QualityHelper>();
					foreach (string level in new[] { "LOW", "HIGH" })
					{
						GameObject preset = Child(item.qHelper.gameObject, level);
						Child(preset, "Dark");
						Child(preset, "Light");
						item.qHelper.enabledPreset = preset.transform;
					}
					item.fadeRenderrer = new[] { Child(go, "Fade").AddComponent<MeshRenderer>() };
					item.fadeRenderrer[0].sharedMaterial = new Material();
				});
			}
			EngineLoop.Prefab(path + "level", go =>
			{
				MainMenuLevelItem item = go.AddComponent<MainMenuLevelItem>();
				go.AddComponent<BoxCollider>().size = Vector3.one * 30f;
				item.anim = go.AddComponent<Animation>();
				item.levelInfo = Child(go, "Info");
				item.textMesh = Child(item.levelInfo, "Text").AddComponent<TextMesh>();
				item.stateModels = new[] { "Closed", "Opened", "Completed" }.Select(n => Child(go, n)).ToArray();
				foreach (GameObject m in item.stateModels) m.SetActive(false);
				item.starItemPrefab = EngineLoop.Prefab("Prefabs/StarItem", s => { });
			});
			EngineLoop.Prefab(path + "sky", go => { });
			EngineLoop.Prefab(path + "stars", go => { go.AddComponent<MeshRenderer>(); Child(go, "Comets"); });
		}
		EngineLoop.Prefab("Prefabs/Fly", go => { });
		EngineLoop.Prefab("Prefabs/Locks/Lock", go =>
		{
			LockGUI lk = go.AddComponent<LockGUI>();
			lk.lockAnims = Enumerable.Range(0, 6).Select(i => Child(go, "Anim" + i).AddComponent<AnimationProxy>()).ToArray();
			foreach (AnimationProxy a in lk.lockAnims) { Child(a.gameObject, "glow"); a.gameObject.SetActive(false); }
			lk.buttonText = Child(go, "T1").AddComponent<TextMesh>();
			lk.buttonText2 = Child(go, "T2").AddComponent<TextMesh>();
			lk.buttonText3 = Child(go, "T3").AddComponent<TextMesh>();
			lk.title = Child(go, "Title").AddComponent<TextMesh>();
			lk.button1 = Child(go, "B1");
			lk.button2 = Child(go, "B2");
			lk.button3 = Child(go, "B3");
		});
		EngineLoop.Prefab("Android/q_button", go => Button<GolButton>(go, "OnQuality", null));
		EngineLoop.Prefab("Android/ach_button", go => Button<GolButton>(go, "OnAch", null));
		EngineLoop.Prefab("Android/lb_button", go => Button<GolButton>(go, "OnLb", null).GetComponent<BoxCollider>().center = Vector3.right * 150f);
		GameObject achButton = EngineLoop.Prefab("Prefabs/AchButton", go => { Button<AchievmentButton>(go, "", null, 30f); Child(go, "achievement_icon").AddComponent<MeshRenderer>(); Child(go, "achievement_icon_?"); });
		foreach (Transform t in achButton.transform) t.gameObject.SetActive(t.name == "button_body");
		Popup<MainMenuPopup>(PopupTypes.MAIN_MENU, "OnPlay OnSettings OnGameCenter");
		Popup<UnlockWorldPopup>(PopupTypes.UNLOCK, "OnClose", (p, root) => Child(root, "BuyButton"));
		Popup<SettingsPopup>(PopupTypes.SETTINGS, "OnSound OnMusic OnLanguage OnCredits OnLevels OnRestore OnProgressInfo OnBack");
		Popup<LanguagePopup>(PopupTypes.LANGUAGE, "OnBack");
		Popup<QualityPopup>(PopupTypes.Q_SET, "OnBack");
		Popup<CreditsPopup>(PopupTypes.CREDITS, "OnBack");
		Popup<LevelsPopup>(PopupTypes.LEVELS, "OnBack");
		Popup<RestorePopup>(PopupTypes.RESTORE, "OnOK OnCancel");
		Popup<ProgressInfoPopup>(PopupTypes.PROGRESS_INFO, "OnReset OnCancel");
		Popup<ProgressPopup>(PopupTypes.PROGRESS, "OnOK OnCancel");
		Popup<AchievmentsPopup>(PopupTypes.ACHIEVMENTS, "OnBack", (p, root) =>
		{
			p.buttonPrefab = achButton;
			p.parent.localPosition = new Vector3(0f, -200f, 100f);
			p.parent.localRotation = Quaternion.Euler(-90f, 0f, 0f);
		});
		Popup<AchievmentPopup>(PopupTypes.ACHIEVMENT, "OnLevels OnBack", (p, root) => { Child(p.achievmentIcon, "achievement_icon"); Child(p.achievmentIcon, "achievement_icon_?"); });
		Popup<GooglePopup>(PopupTypes.G_PLUS, "OnGPlus OnBack");
		Popup<FailPopup>(PopupTypes.FAIL, "OnOK");
		Popup<RatePopup>(PopupTypes.RATE, "OnOk OnCancel OnLater");

		EngineLoop.RegisterScene("MenuScene", () =>
		{
			Child(null, "Input").AddComponent<InputManager>();
			GameObject cam = Child(null, "MainCamera");
			cam.tag = "MainCamera";
			cam.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			cam.AddComponent<Camera>();
			CameraController cc = cam.AddComponent<CameraController>();
			cc.fadeRenderer = Child(cam, "Fade").AddComponent<MeshRenderer>();
			cc.fadeRendererSky = Child(cam, "SkyFade").AddComponent<MeshRenderer>();
			cc.labelCamera = Child(cam, "Camera");
			cc.labelCamera.AddComponent<Camera>();
			MenuGUI gui = Child(null, "MenuGUI").AddComponent<MenuGUI>();
			gui.backButton = Button<GolButton>(Child(cam, "OnBack", new Vector3(-80f, 40f, 100f)), "OnBack", gui.gameObject, 10f);
			gui.nextButton = Button<GolButton>(Child(cam, "OnNext", new Vector3(80f, -40f, 100f)), "OnNext", gui.gameObject, 10f);
			gui.prevButton = Button<GolButton>(Child(cam, "OnPrev", new Vector3(-80f, -40f, 100f)), "OnPrev", gui.gameObject, 10f);
			gui.prevButton.SetActive(false);
			gui.gamepadHintLevels = Child(gui.gameObject, "HintLevels");
			gui.gamepadHintWorlds = Child(gui.gameObject, "HintWorlds");
			Child(null, "Menu").AddComponent<MainMenuManager>();
		});
		Assert.Equal("MenuScene", StartGame());
		EngineLoop.RunFrames(40);
	}

	static MainMenuManager Map { get { return MainMenuManager.instance; } }
	static Transform Cam { get { return CameraController.instance.transform; } }

	static iPhoneTouch T(int id, TouchPhase phase, Vector2 pos, Vector2 prev)
	{
		return new iPhoneTouch { fingerId = id, phase = phase, position = pos, prevPosition = prev, deltaPosition = pos - prev };
	}

	static void Feed(params iPhoneTouch[] touches)
	{
		iPhoneInput.touches = touches;
		iPhoneInput.touchCount = touches.Length;
		EngineLoop.Frame();
	}

	/// <summary>One finger: down, moved by step for steps frames, held still for hold frames, up.</summary>
	static void Drag(Vector2 from, Vector2 step, int steps, int hold = 0)
	{
		Feed(T(0, TouchPhase.Began, from, from));
		for (int i = 0; i < steps; i++, from += step) Feed(T(0, TouchPhase.Moved, from + step, from));
		for (int i = 0; i < hold; i++) Feed(T(0, TouchPhase.Stationary, from, from));
		Feed(T(0, TouchPhase.Ended, from, from));
		Feed();
	}

	/// <summary>Where the main camera sees the centre of the object's collider.</summary>
	static Vector2 ScreenOf(GameObject go)
	{
		Vector3 l = Camera.main.transform.InverseTransformPoint(go.transform.TransformPoint(go.GetComponent<BoxCollider>().center));
		float tan = (float)Math.Tan(Math.PI / 6);
		return new Vector2((l.x / l.z / tan * Screen.height / Screen.width + 1f) * 0.5f * Screen.width, (l.y / l.z / tan + 1f) * 0.5f * Screen.height);
	}

	/// <summary>Taps the object, which must be the first the touch's ray meets.</summary>
	static void Tap(GameObject go)
	{
		Ray ray = Camera.main.ScreenPointToRay(ScreenOf(go));
		RaycastHit hit;
		Assert.True(Physics.Raycast(ray.origin, ray.direction, out hit, float.MaxValue) && hit.collider.gameObject == go, "not on top: " + go.name);
		Drag(ScreenOf(go), new Vector2(), 0);
	}

	/// <summary>Taps the top popup's button that sends the handler.</summary>
	static void Press(string handler)
	{
		PopupBase top = PopupManager.instance.currentPopup;
		Tap(top.transform.GetAllChildrenList().Select(t => t.GetComponent<GolButton>()).First(b => b != null && b.invokeOnUp == handler).gameObject);
		EngineLoop.RunFrames(15);
	}

	[Fact]
	public void TheMapIsBuiltFromSavedProgress()
	{
		for (int level = 0; level < 9; level++) PlayerProfile.CompleteLevel(0, level, level % 4, 20f);
		PlayerProfile.HarvestFly(0, 8);
		PlayerProfile.instance.SetWorldBought(2, false);
		Restart();
		StartMenu();

		Assert.Equal(0, Map.currentWorldNum);
		Assert.Equal(Map[0].remoteness, Cam.position);
		Assert.True(CameraController.instance.isWorldView);
		for (int w = 0; w < 6; w++)
		{
			Assert.Equal(25, Map[w].levelItems.Length);
			Assert.Equal(w == 0 || w == 2, Map[w].lockScript == null);
		}
		Assert.True(Map[1].lockScript.lockAnims[1].gameObject.activeSelf);
		MainMenuLevelItem[] items = Map[0].levelItems;
		for (int k = 0; k < 25; k++)
		{
			LevelState state = k < 9 ? LevelState.COMPLETED : k == 9 ? LevelState.OPENED : LevelState.CLOSED;
			Assert.Equal(state, items[k].levelState);
			for (int m = 0; m < 3; m++) Assert.Equal(m == (int)state, items[k].stateModels[m].activeSelf);
			Assert.Equal(k < 9 ? k % 4 : 0, items[k].GetStarsCount());
			Assert.Equal(k < 9 ? k % 4 : 0, Enumerable.Range(1, 3).Count(s => items[k].transform.parent.Find(items[k].transform.parent.name + "_S0" + s).childCount == 1));
			Assert.Equal(k == 7 || k == 9, items[k].transform.childCount == 5);
			Assert.Equal(state != LevelState.CLOSED, items[k].levelInfo.activeSelf);
		}
		Assert.Equal("10", items[9].textMesh.text);
		Assert.True(Map[1][0].transform.childCount == 5);
		Assert.False(Map[1][0].levelInfo.activeSelf);
		Assert.Equal("HIGH", Map[0].qHelper.enabledPreset.name);
		Assert.False(Map[0].qHelper.enabledPreset.Find("Light").gameObject.activeSelf);
	}

	[Fact]
	public void TheCameraSwipesTapsPinchesAndDrags()
	{
		PlayerProfile.CompleteLevel(0, 0, 3, 20f);
		Restart();
		MainMenuManager.EnableMainMenuOnLoad(false);
		StartMenu();
		Vector2 centre = new Vector2(640f, 360f);
		MenuGUI gui = MenuGUI.instance;
		Assert.True(gui.nextButton.activeSelf && !gui.prevButton.activeSelf);

		// A short slow swipe springs back; a long one moves to the next world, a swipe right back.
		Drag(centre, new Vector2(-5f, 0f), 4, 30);
		EngineLoop.RunFrames(30);
		Assert.Equal(0, Map.currentWorldNum);
		Assert.Equal(0f, Cam.position.x, 1);
		Drag(centre, new Vector2(-100f, 0f), 4);
		EngineLoop.RunFrames(40);
		Assert.Equal(1, Map.currentWorldNum);
		Assert.Equal(Map[1].remoteness, Cam.position);
		Drag(centre, new Vector2(100f, 0f), 4);
		EngineLoop.RunFrames(40);
		Assert.Equal(Map[0].remoteness, Cam.position);

		// The GUI's next and previous buttons.
		Tap(gui.nextButton);
		EngineLoop.RunFrames(40);
		Assert.Equal(Map[1].remoteness, Cam.position);
		Assert.True(gui.prevButton.activeSelf);
		Tap(gui.prevButton);
		EngineLoop.RunFrames(40);
		Assert.Equal(0, Map.currentWorldNum);

		// A tap zooms into the world; back zooms out.
		Drag(centre, new Vector2(), 0);
		EngineLoop.RunFrames(40);
		Assert.False(CameraController.instance.isWorldView);
		Assert.Equal(CameraController.Z_POS_ZOOM_MAX, Cam.position.z);
		Tap(gui.backButton);
		EngineLoop.RunFrames(40);
		Assert.True(CameraController.instance.isWorldView);
		Assert.Equal(Map[0].remoteness, Cam.position);

		// Fingers spreading zoom in, closing zoom out.
		Vector2 a = centre - new Vector2(50f, 0f), b = centre + new Vector2(50f, 0f), d = new Vector2(40f, 0f);
		Feed(T(0, TouchPhase.Began, a, a), T(1, TouchPhase.Began, b, b));
		for (int i = 0; i < 3; i++, a -= d, b += d) Feed(T(0, TouchPhase.Moved, a - d, a), T(1, TouchPhase.Moved, b + d, b));
		Assert.True(Cam.position.z < 1133f - 80f);
		Feed();
		EngineLoop.RunFrames(40);
		Assert.False(CameraController.instance.isWorldView);
		Feed(T(0, TouchPhase.Began, a, a), T(1, TouchPhase.Began, b, b));
		for (int i = 0; i < 3; i++, a += d, b -= d) Feed(T(0, TouchPhase.Moved, a + d, a), T(1, TouchPhase.Moved, b - d, b));
		Feed();
		EngineLoop.RunFrames(40);
		Assert.True(CameraController.instance.isWorldView);

		// In level view a drag goes on with inertia, and springs back inside the world's bounds.
		Drag(centre, new Vector2(), 0);
		EngineLoop.RunFrames(40);
		Vector3 start = Cam.position;
		Drag(centre, new Vector2(30f, 0f), 5);
		float released = Cam.position.x;
		Assert.True(released > start.x + 30f);
		EngineLoop.RunFrames(40);
		Assert.True(Cam.position.x > released + 10f);
		Drag(new Vector2(40f, 360f), new Vector2(20f, 0f), 60, 10);
		Assert.True(Cam.position.x > Map[0].bounds.left + 1f);
		EngineLoop.RunFrames(30);
		Assert.InRange(Cam.position.x, Map[0].bounds.left - 5f, Map[0].bounds.left);
		Assert.Equal(start.y, Cam.position.y, 1);
	}

	[Fact]
	public void TappingALevelStartsItOnlyWhenOpenAndItsWorldAvailable()
	{
		for (int level = 0; level < 3; level++) PlayerProfile.CompleteLevel(0, level, 3, 20f);
		PlayerProfile.instance.SetWorldBought(1, false);
		Restart();
		MainMenuManager.EnableMainMenuOnLoad(false);
		StartMenu();
		Vector2 centre = new Vector2(640f, 360f);

		// World 1 is bought but not reached by play: its opened level asks to unlock.
		Tap(MenuGUI.instance.nextButton);
		EngineLoop.RunFrames(40);
		Drag(centre, new Vector2(), 0);
		EngineLoop.RunFrames(40);
		Tap(Map[1][0].gameObject);
		Assert.IsType<UnlockWorldPopup>(PopupManager.instance.currentPopup);
		Press("OnClose");
		Assert.False(PopupManager.instance.isPopup);

		Tap(MenuGUI.instance.backButton);
		EngineLoop.RunFrames(40);
		Tap(MenuGUI.instance.prevButton);
		EngineLoop.RunFrames(40);
		Drag(centre, new Vector2(), 0);
		EngineLoop.RunFrames(40);
		var before = PlayerProfile.currentLevel;
		Assert.False(Map[0][10].collider.enabled);
		Drag(ScreenOf(Map[0][10].gameObject), new Vector2(), 0);
		EngineLoop.RunFrames(60);
		Assert.Equal("MenuScene", Application.loadedLevelName);
		Assert.Equal(before, PlayerProfile.currentLevel);

		Tap(Map[0][1].gameObject);
		Assert.Equal(new System.Collections.Generic.KeyValuePair<int, int>(0, 1), PlayerProfile.currentLevel);
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "GameScene", 200));
		Assert.Equal(SceneType.MENU, SceneLoader.prevSceneType);
	}

	[Fact]
	public void PopupsStackAndTheirButtonsReachTheirHandlers()
	{
		for (int level = 0; level < 11; level++) PlayerProfile.CompleteLevel(0, level, 2, 20f);
		Restart();
		var shown = new System.Collections.Generic.List<bool>();
		PopupManager.PopupFirstShownEvent += shown.Add;
		StartMenu();
		PopupManager pm = PopupManager.instance;
		MainMenuPopup menu = Assert.IsType<MainMenuPopup>(pm.currentPopup);

		// Play zooms to the current level; the GUI's back goes out to the worlds, then to the menu.
		Press("OnPlay");
		EngineLoop.RunFrames(30);
		Assert.Equal(new[] { true, false }, shown);
		Assert.False(CameraController.instance.isWorldView);
		Assert.InRange(Cam.position.x, Map[0][11].transform.position.x - 5f, Map[0][11].transform.position.x + 5f);
		Tap(MenuGUI.instance.backButton);
		EngineLoop.RunFrames(40);
		Tap(MenuGUI.instance.backButton);
		menu = Assert.IsType<MainMenuPopup>(pm.currentPopup);

		// Settings stacks over the menu, which loses its buttons until settings closes.
		Press("OnSettings");
		Assert.IsType<SettingsPopup>(pm.currentPopup);
		Assert.False(menu.transform.GetChild(0).GetChild(0).gameObject.activeSelf);
		Press("OnSound");
		Press("OnMusic");
		Assert.False(SaveManager.GetSoundSettings(SoundType.SOUND) || SaveManager.GetSoundSettings(SoundType.MUSIC));
		Press("OnLanguage");
		GameObject[] langs = ((LanguagePopup)pm.currentPopup).LanguageButtons;
		Assert.True(langs[0].GetComponent<CheckButton>().checkBox.activeSelf);
		Press("OnLanguage2");
		Assert.Equal("fr", LocaleManager.CurLang);
		Assert.True(langs[1].GetComponent<CheckButton>().checkBox.activeSelf && !langs[0].GetComponent<CheckButton>().checkBox.activeSelf);
		Press("OnLanguage1");
		Press("OnBack");
		Press("OnCredits");
		Assert.False(CameraController.instance.labelCamera.activeSelf);
		Press("OnBack");
		Assert.True(CameraController.instance.labelCamera.activeSelf);
		Press("OnLevels");
		Assert.Contains("Level 11:", ((LevelsPopup)pm.currentPopup).tMesh.text);
		Press("OnBack");
		Press("OnRestore");
		Assert.IsType<RestorePopup>(pm.currentPopup);
		Press("OnCancel");
		Press("OnBack");
		Assert.Same(menu, pm.currentPopup);
		Assert.True(menu.transform.GetChild(0).GetChild(0).gameObject.activeSelf);

		// Achievements: a grid of buttons, each opening its detail; Google sign-in, fail titles.
		Press("OnGameCenter");
		AchievmentsPopup achs = (AchievmentsPopup)pm.currentPopup;
		AchievementDescription[] all = AchManager.instance.allAchievments;
		Assert.Equal(all.Length, achs.parent.childCount);
		Tap(achs.parent.GetChild(Array.FindIndex(all, x => x.name == "AchSPOTLIGHT_ICE")).gameObject);
		Assert.Equal("Progress: 0/10", ((AchievmentPopup)pm.currentPopup).progressText.text);
		Press("OnBack");
		Press("OnAch");
		Assert.IsType<GooglePopup>(pm.currentPopup);
		Application.internetReachability = NetworkReachability.NotReachable;
		Press("OnGPlus");
		Assert.Equal("No internet connection", ((FailPopup)pm.currentPopup).titleText.text);
		Press("OnOK");
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		GooglePlayConnection.AllowConnection = true;
		Press("OnGPlus");
		Assert.Same(achs, pm.currentPopup);
		Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.State);
		Press("OnBack");
		string[] titles = { "GooglePlayFail", "FacebookFail", "TwitterFail", "InternetFail", "GooglePlusFail" };
		for (int i = 0; i < titles.Length; i++)
		{
			Assert.Equal(LocaleManager.GetText(titles[i]), ((FailPopup)pm.ShowFailPopup((FailPopupTypes)i)).titleText.text);
			Press("OnOK");
		}

		// Rate after 10 levels of world 1: "later" waits 5 menu visits, "ok" stops it.
		RateManager.instance.CheckRatePopup();
		Assert.IsType<RatePopup>(pm.currentPopup);
		Press("OnLater");
		RateManager.instance.CheckRatePopup();
		Assert.Same(menu, pm.currentPopup);
		for (int i = 0; i < 5; i++) RateManager.instance.IncreaseTransitionCounter();
		RateManager.instance.CheckRatePopup();
		Press("OnOk");
		Assert.Single(Application.openedUrls);
		RateManager.instance.CheckRatePopup();
		Assert.Same(menu, pm.currentPopup);

		// A changed quality reloads the scene with the world presets of that level.
		Press("OnSettings");
		Press("OnQuality");
		GameObject[] levels = ((QualityPopup)pm.currentPopup).CheckButtons;
		Assert.True(levels[2].GetComponent<CheckButton>().checkBox.activeSelf);
		Press("On1");
		Assert.Equal(HardwareLevel.LOW, Platform.hardwareLevel);
		MainMenuManager old = Map;
		Press("OnBack");
		Assert.True(EngineLoop.RunUntil(() => Map != old && Map != null && Application.loadedLevelName == "MenuScene", 200));
		Assert.Equal("LOW", Map[0].qHelper.enabledPreset.name);
		EngineLoop.RunFrames(40);

		// Reset progress through the info and confirm popups restarts at the opening scene.
		CameraController.instance.OutZoom();
		EngineLoop.RunFrames(40);
		Press("OnSettings");
		Press("OnProgressInfo");
		Press("OnReset");
		Press("OnOK");
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "CSOpening", 200));
		Restart();
		Assert.True(PlayerProfile.isFirstLaunch);
	}
}
