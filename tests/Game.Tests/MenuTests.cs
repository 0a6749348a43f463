using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using P = PopupTypes;

/// <summary>
/// The world map, touch input and the menu popups. The scene and the prefabs hold only the fields
/// the code reads; touches go through iPhoneInput and are cast from the scene's cameras.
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

	internal static GameObject Button<T>(GameObject b, string handler, GameObject target, float size = 40f) where T : GolButton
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

	// Gives the component's own public fields new objects under root, by type (arrays get 11).
	static void Fill(Component c, GameObject root)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) continue;
			Array all = Array.CreateInstance(t, f.FieldType.IsArray ? 11 : 1);
			for (int i = 0; i < all.Length; i++)
			{
				GameObject go = Child(root, f.Name + i, new Vector3(-300f + 60f * i, -60f, 50f));
				if (t == typeof(GameObject) && c is PopupBase && f.FieldType.IsArray)
				{
					Button<CheckButton>(go, (f.Name == "LanguageButtons" ? "OnLanguage" : "On") + (i + 1), c.gameObject).GetComponent<CheckButton>().checkBox = Child(go, "check");
					Child(go, "label").AddComponent<TextMesh>();
				}
				if (t == typeof(AnimationProxy)) Child(go, "glow");
				object v = t == typeof(GameObject) ? go : t == typeof(Transform) ? go.transform : go.AddComponent(t);
				if (v is Renderer) ((Renderer)v).sharedMaterial = new Material();
				all.SetValue(v, i);
			}
			f.SetValue(c, f.FieldType.IsArray ? all : all.GetValue(0));
		}
	}

	static readonly int UI = LayerMask.NameToLayer("UI");

	// Puts the object and all under it on the layer that the popups' camera shows.
	static GameObject OnUI(GameObject go)
	{
		go.layer = UI;
		foreach (Transform t in go.transform.GetAllChildrenList()) t.gameObject.layer = UI;
		return go;
	}

	// The popups' camera, drawn over the map's camera, which no longer shows the popups' layer.
	internal static void PopupCamera(GameObject mapCamera)
	{
		mapCamera.GetComponent<Camera>().cullingMask = ~(1 << UI);
		GameObject go = Child(null, "PopupCamera", new Vector3(0f, 400f, 500f));
		go.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		Camera cam = go.AddComponent<Camera>();
		cam.depth = 1f;
		cam.cullingMask = 1 << UI;
	}

	// A popup prefab: PopupRoot with the component's fields and a button per handler.
	static void Popup<T>(PopupTypes type, string handlers, Action<T> extra = null) where T : PopupBase
	{
		EngineLoop.Prefab("Prefabs/Popups/" + type, p =>
		{
			T popup = p.AddComponent<T>();
			GameObject root = Child(p, "PopupRoot");
			root.AddComponent<MeshRenderer>();
			Fill(popup, root);
			int n = 0;
			foreach (string h in handlers.Split(' ')) Button<GolButton>(Child(root, h, new Vector3(-300f + 60f * n++, 60f, 50f)), h, p);
			if (extra != null) extra(popup);
			OnUI(p);
		});
	}

	// Registers the map prefabs and the popups.
	internal static void MenuPrefabs()
	{
		foreach (string path in new[] { "Prefabs/MenuNorm/", "Prefabs/MenuLow/" })
		{
			for (int w = 0; w < 6; w++)
			{
				EngineLoop.Prefab(path + "w_" + w, go =>
				{
					MainMenuWorldItem item = go.AddComponent<MainMenuWorldItem>();
					Fill(item, go);
					item.modelTransfom.localPosition = Vector3.zero;
					BoxCollider box = go.AddComponent<BoxCollider>();
					box.center = new Vector3(0f, 10f, 0f);
					box.size = new Vector3(474f, 320f, 10f);
					GameObject levels = Child(item.modelTransfom.gameObject, "Levels");
					for (int k = 1; k <= 25; k++)
					{
						GameObject l = Child(levels, "L" + k, new Vector3(160f - 80f * ((k - 1) % 5), -120f + 60f * ((k - 1) / 5), 0f));
						for (int s = 1; s <= 3; s++) Child(l, "L" + k + "_S0" + s);
					}
					foreach (string level in new[] { "LOW", "HIGH" })
					{
						item.qHelper.enabledPreset = Child(item.qHelper.gameObject, level).transform;
						Child(item.qHelper.enabledPreset.gameObject, "Dark");
						Child(item.qHelper.enabledPreset.gameObject, "Light");
					}
				});
			}
			EngineLoop.Prefab(path + "level", go =>
			{
				MainMenuLevelItem item = go.AddComponent<MainMenuLevelItem>();
				Fill(item, go);
				go.AddComponent<BoxCollider>().size = Vector3.one * 30f;
				foreach (GameObject m in item.stateModels) m.SetActive(false);
			});
			EngineLoop.Prefab(path + "sky", go => { });
			EngineLoop.Prefab(path + "stars", go => { go.AddComponent<MeshRenderer>(); Child(go, "Comets"); });
		}
		EngineLoop.Prefab("Prefabs/Fly", go => { });
		EngineLoop.Prefab("Prefabs/Locks/Lock", go => Fill(go.AddComponent<LockGUI>(), go));
		EngineLoop.Prefab("Android/q_button", go => OnUI(Button<GolButton>(go, "OnQuality", null)));
		EngineLoop.Prefab("Android/ach_button", go => OnUI(Button<GolButton>(go, "OnAch", null)));
		EngineLoop.Prefab("Android/lb_button", go => OnUI(Button<GolButton>(go, "OnLb", null)).GetComponent<BoxCollider>().center = Vector3.right * 150f);
		GameObject achButton = EngineLoop.Prefab("Prefabs/AchButton", go =>
		{
			Button<AchievmentButton>(go, "", null, 30f);
			Child(go, "achievement_icon").AddComponent<MeshRenderer>();
			Child(go, "achievement_icon_?");
			OnUI(go);
		});
		Popup<MainMenuPopup>(P.MAIN_MENU, "OnPlay OnSettings OnGameCenter");
		Popup<UnlockWorldPopup>(P.UNLOCK, "OnClose", p => Child(p.gameObject, "BuyButton"));
		Popup<SettingsPopup>(P.SETTINGS, "OnSound OnMusic OnLanguage OnCredits OnLevels OnRestore OnProgressInfo OnBack");
		Popup<LanguagePopup>(P.LANGUAGE, "OnBack");
		Popup<QualityPopup>(P.Q_SET, "OnBack");
		Popup<CreditsPopup>(P.CREDITS, "OnBack");
		Popup<LevelsPopup>(P.LEVELS, "OnBack");
		Popup<RestorePopup>(P.RESTORE, "OnOK OnCancel");
		Popup<ProgressInfoPopup>(P.PROGRESS_INFO, "OnReset OnCancel");
		Popup<ProgressPopup>(P.PROGRESS, "OnOK OnCancel");
		Popup<AchievmentsPopup>(P.ACHIEVMENTS, "OnBack", p =>
		{
			p.buttonPrefab = achButton;
			p.parent.localPosition = new Vector3(0f, -200f, 100f);
			p.parent.localRotation = Quaternion.Euler(-90f, 0f, 0f);
		});
		Popup<AchievmentPopup>(P.ACHIEVMENT, "OnLevels OnBack", p => { Child(p.achievmentIcon, "achievement_icon"); Child(p.achievmentIcon, "achievement_icon_?"); });
		Popup<GooglePopup>(P.G_PLUS, "OnGPlus OnBack");
		Popup<FailPopup>(P.FAIL, "OnOK");
		Popup<RatePopup>(P.RATE, "OnOk OnCancel OnLater");
	}

	// Registers the menu scene (with the extra objects, if any), the map prefabs and the popups;
	// starts the game on the menu.
	internal static void StartMenu(Action extra = null)
	{
		MenuPrefabs();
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
			(cc.labelCamera = Child(cam, "Camera")).AddComponent<Camera>();
			PopupCamera(cam);
			MenuGUI gui = Child(null, "MenuGUI").AddComponent<MenuGUI>();
			Fill(gui, gui.gameObject);
			foreach (string h in new[] { "OnBack", "OnNext", "OnPrev" })
			{
				GameObject b = Button<GolButton>(Child(cam, h, new Vector3(h == "OnNext" ? 80f : -80f, h == "OnBack" ? 40f : -40f, 100f)), h, gui.gameObject, 10f);
				typeof(MenuGUI).GetField(h.Substring(2).ToLower() + "Button").SetValue(gui, b);
				b.SetActive(false);
			}
			Child(null, "Menu").AddComponent<MainMenuManager>();
			if (extra != null) extra();
		});
		Assert.Equal("MenuScene", StartGame());
		Run();
	}

	static MainMenuManager Map { get { return MainMenuManager.instance; } }
	static Transform Cam { get { return CameraController.instance.transform; } }
	static bool WorldView { get { return CameraController.instance.isWorldView; } }
	static readonly Vector2 centre = new Vector2(640f, 360f);

	static void Run(int frames = 40) { EngineLoop.RunFrames(frames); }

	static T Top<T>() { return Assert.IsType<T>(PopupManager.instance.currentPopup); }

	static bool Checked(GameObject button) { return button.GetComponent<CheckButton>().checkBox.activeSelf; }

	static iPhoneTouch T(int id, TouchPhase phase, Vector2 pos, Vector2 prev)
	{
		return new iPhoneTouch { fingerId = id, phase = phase, position = pos, prevPosition = prev, deltaPosition = pos - prev };
	}

	internal static void Feed(params iPhoneTouch[] touches)
	{
		iPhoneInput.touches = touches;
		iPhoneInput.touchCount = touches.Length;
		EngineLoop.Frame();
	}

	// One finger: down, moved by step for steps frames, held still for hold frames, up.
	internal static void Drag(Vector2 from, Vector2 step = default(Vector2), int steps = 0, int hold = 0)
	{
		Feed(T(0, TouchPhase.Began, from, from));
		for (int i = 0; i < steps; i++, from += step) Feed(T(0, TouchPhase.Moved, from + step, from));
		for (int i = 0; i < hold; i++) Feed(T(0, TouchPhase.Stationary, from, from));
		Feed(T(0, TouchPhase.Ended, from, from));
		Feed();
	}

	// Two fingers moving apart (or together) along x by step, then lifted.
	static void Pinch(float step)
	{
		Vector2 a = centre - new Vector2(150f, 0f), b = centre + new Vector2(150f, 0f), d = new Vector2(step, 0f);
		Feed(T(0, TouchPhase.Began, a, a), T(1, TouchPhase.Began, b, b));
		for (int i = 0; i < 3; i++, a -= d, b += d) Feed(T(0, TouchPhase.Moved, a - d, a), T(1, TouchPhase.Moved, b + d, b));
		Feed();
	}

	// The camera drawn on top of those that show the object.
	static Camera CameraOf(GameObject go)
	{
		return Camera.allCameras.Where(c => (c.cullingMask & 1 << go.layer) != 0).OrderByDescending(c => c.depth).First();
	}

	// Where the camera that shows the object sees the centre of its collider.
	internal static Vector2 ScreenOf(GameObject go)
	{
		Vector3 l = CameraOf(go).transform.InverseTransformPoint(go.transform.TransformPoint(go.GetComponent<BoxCollider>().center));
		float tan = (float)Math.Tan(Math.PI / 6);
		return new Vector2((l.x / l.z / tan * Screen.height / Screen.width + 1f) * 0.5f * Screen.width, (l.y / l.z / tan + 1f) * 0.5f * Screen.height);
	}

	// Taps the object, which must be the first the touch's ray meets.
	internal static void Tap(GameObject go, int frames = 40)
	{
		Camera cam = CameraOf(go);
		Ray ray = cam.ScreenPointToRay(ScreenOf(go));
		RaycastHit hit;
		Assert.True(Physics.Raycast(ray.origin, ray.direction, out hit, float.MaxValue, cam.cullingMask) && hit.collider.gameObject == go, "not on top: " + go.name);
		Drag(ScreenOf(go));
		Run(frames);
	}

	// Taps the top popup's button that sends the handler.
	static void Press(params string[] handlers)
	{
		foreach (string h in handlers)
			Tap(PopupManager.instance.currentPopup.transform.GetAllChildrenList().Select(t => t.GetComponent<GolButton>()).First(b => b != null && b.invokeOnUp == h).gameObject, 15);
	}

	[Fact]
	public void TheMapIsBuiltFromSavedProgress()
	{
		for (int level = 0; level < 25; level++) PlayerProfile.CompleteLevel(0, level, 3, 20f);
		for (int level = 0; level < 9; level++) PlayerProfile.CompleteLevel(1, level, level % 4, 20f);
		PlayerProfile.HarvestFly(1, 8);
		PlayerProfile.instance.SetWorldBought(2, false);
		Restart();
		StartMenu();

		// World 1 is full, so the camera looks at world 2; locks stand on worlds not bought.
		Assert.Equal(1, Map.currentWorldNum);
		Assert.Equal(Map[1].remoteness, Cam.position);
		Assert.True(WorldView);
		// Of the current world and its neighbours, only the full world 1 shows its sun.
		Assert.Equal(new[] { true, false, false, false, false, false }, Enumerable.Range(0, 6).Select(w => Map[w].mainSun.activeSelf));
		for (int w = 0; w < 6; w++) Assert.Equal(w == 0 || w == 2, Map[w].lockScript == null);
		MainMenuLevelItem[] items = Map[1].levelItems;
		for (int k = 0; k < 25; k++)
		{
			LevelState state = k < 9 ? LevelState.COMPLETED : k == 9 ? LevelState.OPENED : LevelState.CLOSED;
			Transform root = items[k].transform.parent;
			Assert.Equal(state, items[k].levelState);
			Assert.Equal(LevelState.COMPLETED, Map[0][k].levelState);
			for (int m = 0; m < 3; m++) Assert.Equal(m == (int)state, items[k].stateModels[m].activeSelf);
			Assert.Equal(k < 9 ? k % 4 : 0, Enumerable.Range(1, 3).Count(s => root.Find(root.name + "_S0" + s).childCount == 1));
			// A fly sits on opened levels whose fly is not harvested.
			Assert.Equal(k <= 9 && k != 8, items[k].transform.Find("Fly(Clone)") != null);
			Assert.Equal(state != LevelState.CLOSED, items[k].levelInfo.activeSelf);
		}
		Assert.Equal("10", items[9].textMesh.text);
		Assert.True(Map[2][0].transform.Find("Fly(Clone)") != null && !Map[2][0].levelInfo.activeSelf);
		Assert.Equal("HIGH", Map[1].qHelper.enabledPreset.name);
		Assert.False(Map[0].qHelper.enabledPreset.Find("Dark").gameObject.activeSelf);
		Assert.False(Map[1].qHelper.enabledPreset.Find("Light").gameObject.activeSelf);
	}

	[Fact]
	public void TheCameraSwipesTapsPinchesAndDrags()
	{
		PlayerProfile.CompleteLevel(0, 0, 3, 20f);
		Restart();
		MainMenuManager.EnableMainMenuOnLoad(false);
		StartMenu();
		MenuGUI gui = MenuGUI.instance;
		Assert.True(gui.nextButton.activeSelf && !gui.prevButton.activeSelf);

		// A short slow swipe springs back; a long one moves to the next world, a swipe right back.
		Drag(centre, new Vector2(-5f, 0f), 4, 30);
		Run();
		Assert.Equal(Map[0].remoteness, Cam.position);
		Drag(centre, new Vector2(-100f, 0f), 4);
		Run();
		Assert.Equal(1, Map.currentWorldNum);
		Assert.Equal(Map[1].remoteness, Cam.position);
		Drag(centre, new Vector2(100f, 0f), 4);
		Run();
		Assert.Equal(Map[0].remoteness, Cam.position);
		Tap(gui.nextButton);
		Assert.Equal(Map[1].remoteness, Cam.position);
		Tap(gui.prevButton);
		Assert.Equal(0, Map.currentWorldNum);

		// A tap zooms into the world, back zooms out; fingers spreading zoom in, closing zoom out.
		Drag(centre);
		Run();
		Assert.False(WorldView);
		Assert.Equal(CameraController.Z_POS_ZOOM_MAX, Cam.position.z);
		Tap(gui.backButton);
		Assert.True(WorldView);
		Assert.Equal(Map[0].remoteness, Cam.position);
		Pinch(40f);
		Run();
		Assert.False(WorldView);
		Pinch(-40f);
		Run();
		Assert.True(WorldView);

		// In level view a drag goes on with inertia, and springs back inside the world's bounds.
		Drag(centre);
		Run();
		Vector3 start = Cam.position;
		Drag(centre, new Vector2(30f, 0f), 5);
		float released = Cam.position.x;
		Assert.True(released > start.x + 30f);
		Run();
		Assert.True(Cam.position.x > released + 10f);
		Drag(new Vector2(40f, 360f), new Vector2(20f, 0f), 60, 10);
		Assert.True(Cam.position.x > Map[0].bounds.left + 1f);
		Run();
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

		// World 2 is bought but not reached by play: its opened level asks to unlock.
		Tap(MenuGUI.instance.nextButton);
		Drag(centre);
		Run();
		Tap(Map[1][0].gameObject);
		Top<UnlockWorldPopup>();
		Press("OnClose");
		Assert.False(PopupManager.instance.isPopup);

		Tap(MenuGUI.instance.backButton);
		Tap(MenuGUI.instance.prevButton);
		Drag(centre);
		Run();
		var before = PlayerProfile.currentLevel;
		Assert.False(Map[0][10].collider.enabled);
		Drag(ScreenOf(Map[0][10].gameObject));
		Run(60);
		Assert.Equal("MenuScene", Application.loadedLevelName);
		Assert.Equal(before, PlayerProfile.currentLevel);

		// The chosen level fades into the level scene; input is off meanwhile.
		Tap(Map[0][1].gameObject, 1);
		int began = 0;
		InputManager.instance.TouchBegan_Event += (t, hit) => began++;
		Drag(ScreenOf(Map[0][2].gameObject));
		Assert.Equal(0, began);
		Assert.Equal(new KeyValuePair<int, int>(0, 1), PlayerProfile.currentLevel);
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "GameScene", 200));
		Assert.Equal(SceneType.MENU, SceneLoader.prevSceneType);
	}

	[Fact]
	public void ThePopupsButtonsArePressedWhereverTheMapCameraIs()
	{
		for (int world = 0; world < 5; world++)
			for (int level = 0; level < 25; level++) PlayerProfile.CompleteLevel(world, level, 3, 20f);
		Restart();
		StartMenu();
		Assert.Equal(Map[5].remoteness, Cam.position);
		Press("OnPlay");
		Assert.False(PopupManager.instance.isPopup);
	}

	[Fact]
	public void PopupsStackAndTheirButtonsReachTheirHandlers()
	{
		for (int level = 0; level < 11; level++) PlayerProfile.CompleteLevel(0, level, 2, 20f);
		Restart();
		var shown = new List<bool>();
		PopupManager.PopupFirstShownEvent += shown.Add;
		StartMenu();
		PopupManager pm = PopupManager.instance;

		// Under a popup the map hears no touches. Play zooms to the current level; the GUI's back
		// goes out to the worlds, then to the menu.
		Drag(centre);
		Run();
		Assert.True(WorldView);
		Press("OnPlay");
		Run(30);
		Assert.Equal(new[] { true, false }, shown);
		Assert.False(WorldView);
		Assert.InRange(Cam.position.x, Map[0][11].transform.position.x - 5f, Map[0][11].transform.position.x + 5f);
		Tap(MenuGUI.instance.backButton);
		Tap(MenuGUI.instance.backButton, 15);
		MainMenuPopup menu = Top<MainMenuPopup>();

		// Settings stacks over the menu, which loses its buttons until settings closes.
		Press("OnSettings");
		Top<SettingsPopup>();
		Assert.False(menu.transform.GetChild(0).GetChild(0).gameObject.activeSelf);
		Press("OnSound", "OnMusic");
		Assert.False(SaveManager.GetSoundSettings(SoundType.SOUND) || SaveManager.GetSoundSettings(SoundType.MUSIC));
		Press("OnLanguage");
		GameObject[] langs = Top<LanguagePopup>().LanguageButtons;
		Assert.True(Checked(langs[0]));
		Press("OnLanguage2");
		Assert.Equal("fr", LocaleManager.CurLang);
		Assert.True(Checked(langs[1]) && !Checked(langs[0]));
		Press("OnLanguage1", "OnBack", "OnCredits");
		Assert.False(CameraController.instance.labelCamera.activeSelf);
		Press("OnBack");
		Assert.True(CameraController.instance.labelCamera.activeSelf);
		Press("OnLevels");
		Assert.Contains("Level 11:", Top<LevelsPopup>().tMesh.text);
		Press("OnBack", "OnRestore");
		Top<RestorePopup>();
		Press("OnCancel", "OnBack");
		Assert.Same(menu, pm.currentPopup);
		Assert.True(menu.transform.GetChild(0).GetChild(0).gameObject.activeSelf);

		// Achievements: a grid of buttons, each opening its detail; Google sign-in; fail titles.
		Press("OnGameCenter");
		AchievmentsPopup achs = Top<AchievmentsPopup>();
		AchievementDescription[] all = AchManager.instance.allAchievments;
		Assert.Equal(all.Length, achs.parent.childCount);
		Tap(achs.parent.GetChild(Array.FindIndex(all, x => x.name == "AchSPOTLIGHT_ICE")).gameObject);
		Assert.Equal("Progress: 0/10", Top<AchievmentPopup>().progressText.text);
		Press("OnBack", "OnAch");
		Top<GooglePopup>();
		Application.internetReachability = NetworkReachability.NotReachable;
		Press("OnGPlus");
		Assert.Equal("No internet connection", Top<FailPopup>().titleText.text);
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
		Press("OnSettings", "OnQuality");
		GameObject[] levels = Top<QualityPopup>().CheckButtons;
		Assert.True(Checked(levels[2]));
		Press("On1");
		Assert.True(Checked(levels[0]) && Platform.hardwareLevel == HardwareLevel.LOW);
		MainMenuManager old = Map;
		Press("OnBack");
		Assert.True(EngineLoop.RunUntil(() => Map != old && Map != null && Application.loadedLevelName == "MenuScene", 200));
		Assert.Equal("LOW", Map[0].qHelper.enabledPreset.name);
		Run();

		// Resetting progress through the info and confirm popups restarts at the opening scene.
		CameraController.instance.OutZoom();
		Run();
		// Signed in, the reloaded map synced the achievements: an update rebuilds the open grid in place.
		Press("OnGameCenter");
		achs = Top<AchievmentsPopup>();
		AchManager.instance.UpdateAchievement("AchSPOTLIGHT_ICE");
		Run(2);
		Assert.Equal(all.Length, achs.parent.childCount);
		Press("OnBack");
		Press("OnSettings", "OnProgressInfo", "OnReset", "OnOK");
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "CSOpening", 200));
		Restart();
		Assert.True(PlayerProfile.isFirstLaunch);
	}
}
