using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using E = TutorialEventType;
using G = TutorialEventGoal;
using C = TutorialStartCondition;

/// <summary>Cut-scenes and tutorials, the scenes' objects built in code (only the fields the code reads).</summary>
public class CutsceneTests : GameTest
{
	static GameObject Child(string name, Transform parent, Vector3 pos = default(Vector3), bool active = true) { return LevelTests.Child(name, parent, pos, active); }

	static void Run(int frames) { EngineLoop.RunFrames(frames); }

	/// <summary>A point on the level's plane.</summary>
	static Vector3 V(float x, float z) { return new Vector3(x, 0f, z); }

	static T Add<T>(Transform parent) where T : Component { return Child(typeof(T).Name, parent).AddComponent<T>(); }

	static T Receiver<T>(Vector3 position, Vector3 facing) where T : BeamReciever
	{
		T obj = LevelTests.Receiver<T>(typeof(T).Name, position, facing, new Vector3(20f, 20f, typeof(T) == typeof(MirrorObject) ? 2f : 20f));
		if (obj is MirrorObject) obj.GetComponent<ControlProxy>().rotateTarget = obj.transform;
		return obj;
	}

	/// <summary>A mirror at (100, 0, 0) sending the beam to +Z, on the bud at (100, 0, 100).</summary>
	static BudObject MirrorAndBud(out MirrorObject mirror)
	{
		mirror = Receiver<MirrorObject>(V(100f, 0f), V(-1f, 1f));
		BudObject bud = Receiver<BudObject>(V(100f, 100f), V(0f, -1f));
		bud.starPlaces = new Transform[3];
		for (int i = 0; i < 3; i++) bud.starPlaces[i] = Child("Place", bud.transform, bud.transform.position + new Vector3(i * 5f - 5f, 0f, 0f)).transform;
		return bud;
	}

	static TutorialEvent On(LevelObject target, E type, G goal, bool complete = false, string call = "")
	{
		return new TutorialEvent { eventTarget = target.gameObject, eventType = type, eventGoal = goal, isCompleteEvent = complete, additionalCall = call };
	}

	static TutorialStep Step(Transform parent, string name, params TutorialEvent[] events)
	{
		TutorialStep step = Child(name, parent).AddComponent<TutorialStep>();
		step.stepName = name;
		step.resources = new TutorialResources { modelObject = Child("Hint", step.transform, default(Vector3), false) };
		typeof(TutorialStep).GetField("tutorialEvents", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(step, events);
		return step;
	}

	static T Set<T>(C start, params TutorialStep[] steps) where T : TutorialSetBase
	{
		T set = new GameObject(typeof(T).Name).AddComponent<T>();
		set.startContition = start;
		foreach (TutorialStep s in steps) s.transform.parent = set.transform;
		set.tutorialSteps = steps;
		return set;
	}

	static bool Shown(TutorialStep step) { return step.resources.modelObject.activeSelf; }

	static Transform Hand(TutorialStep step, Vector3 target, bool mirror)
	{
		GameObject model = step.resources.modelObject;
		TutorDirectionHelper hand = model.AddComponent<TutorDirectionHelper>();
		hand.target = Child("Target", step.transform, target).transform;
		hand.handHelper = Child("Hand", model.transform).transform;
		hand.handTarget = hand.target;
		hand.rayAnimation = model.AddComponent<Animation>();
		foreach (string clip in new[] { "Left", "Right" }) hand.rayAnimation.AddClip(new AnimationClip { length = 100f }, clip);
		hand.tutorStep = step;
		hand.isMirror = mirror;
		return model.transform;
	}

	[Fact]
	public void TutorialSetsStartAsTheirConditionSayAndTheirStepsFollowTheEvents()
	{
		Player player = null;
		MirrorObject mirror = null;
		BudObject bud = null;
		TutorialStep a1 = null, remind = null, a2 = null, b1 = null, b2 = null, c1 = null, d = null;
		LevelTests.Load(0, 2, () =>
		{
			player = LevelTests.Creature();
			bud = MirrorAndBud(out mirror);
			remind = Step(null, "Remind", On(mirror, E.ACTIVATION_START, G.DEACTIVATE));
			a1 = Step(null, "A1", On(mirror, E.ACTIVATION_COMPLETE, G.DEACTIVATE, true));
			a1.remindStep = remind;
			a1.resources.hideDelay = 1f;
			a1.nextStep = a2 = Step(null, "A2", On(bud, E.DEACTIVATION_START, G.DEACTIVATE), On(bud, E.ACTIVATION_START, G.REACTIVATE));
			Set<TutorialSetDefault>(C.INSTANTLY, a1);
			b1 = Step(null, "B1");
			b1.resources.hideDelay = 10f;
			b1.instTransition = true;
			b1.nextStep = b2 = Step(null, "B2", On(bud, E.ACTIVATION_COMPLETE, G.DEACTIVATE, true));
			Set<TutorialSetDefault>(C.AFTER_PLAYER, b1);
			c1 = Step(null, "C1");
			c1.resources.showDelay = 1f;
			Set<TutorialSetDefault>(C.AFTER_ACTIVATION, c1).activationHelper = bud.gameObject;
			Set<TutorialSetDefault>(C.INSTANTLY, d = Step(null, "D"));
		});
		Transform hand1 = Hand(a1, V(100f, -100f), false), hand2 = Hand(a2, V(50f, 150f), true);
		Hand(d, V(50f, 150f), true).GetComponent<TutorDirectionHelper>().isDoubleMirror = true;
		EngineLoop.Frame();
		// A hand along the second reflection hides while the beam has no first one.
		Assert.False(d.isActive);
		// At once A: its hand stands on the creature along the beam, turned to the right.
		Assert.True(Shown(a1) && a1.isActive && !Shown(b1) && !Shown(c1));
		Assert.Equal(Vector3.zero, hand1.position);
		Assert.Equal(V(1f, 0f), hand1.forward);
		Assert.True(hand1.GetComponent<Animation>().IsPlaying("Right"));

		// The remind step shows after the remind time.
		Run(80);
		Assert.False(Shown(remind));
		Run(15);
		Assert.True(Shown(remind) && remind.isActive);

		// Waking: the mirror lit hides the remind; B starts and passes at once to B2, B1 staying
		// until its hide delay.
		LevelTests.Touch(player.controlProxy);
		Run(3);
		Assert.False(Shown(remind));
		Assert.True(Shown(b1) && Shown(b2) && !b1.isActive && b2.isActive && Shown(a1));

		// The mirror's activation completes A1 (hidden after its delay) and shows A2, whose hand
		// stands on the mirror along the reflection, turned to the left; the bud's completes B2,
		// which hides B1 at once, and starts C, shown after its delay.
		Run(20);
		Assert.True(Shown(a1) && !a1.isActive && Shown(a2) && a2.isActive);
		Assert.Equal(player.initialBeam.currentHitInfo.point.x, hand2.position.x);
		Assert.Equal(V(0f, 1f), hand2.forward);
		Assert.True(hand2.GetComponent<Animation>().IsPlaying("Left"));
		Assert.False(Shown(b1) || Shown(b2) || Shown(c1));
		Assert.True(c1.isActive);
		Run(30);
		Assert.True(!Shown(a1) && Shown(c1));

		// The bud going dark hides A2; lit again, A2 shows again.
		LevelTests.Touch(mirror.controlProxy, 180f);
		Run(5);
		Assert.True(bud.objectState == LevelObjectState.DISCOVERED && !Shown(a2));
		LevelTests.Touch(mirror.controlProxy, -180f);
		Run(5);
		Assert.True(bud.objectState == LevelObjectState.ACTIVATED && Shown(a2));
	}

	[Fact]
	public void TheLevelTutorialsBlockTheBudUntilTheirStepsAreDoneAndTeachTheFireflies()
	{
		Player player = null;
		MirrorObject mirror = null;
		BudObject bud = null;
		TutorialSet1_4 set = null;
		LevelTests.Load(0, 3, () =>
		{
			player = LevelTests.Creature();
			bud = MirrorAndBud(out mirror);
			set = Set<TutorialSet1_4>(C.INSTANTLY, Step(null, "Step4-1",
				On(bud, E.ACTIVATION_START, G.DEACTIVATE, false, "BlockBud"), On(bud, E.ACTIVATION_COMPLETE, G.DEACTIVATE, true, "CheckStep4_5")));
			set.bud = bud;
			set.staticMirror = Receiver<MirrorObject>(V(300f, 300f), V(-1f, 1f));
			set.step4_5 = Step(set.transform, "Step4-5", On(bud, E.DEACTIVATION_START, G.DEACTIVATE, true, "CheckStep4_4"));
			set.step4_4 = Step(set.transform, "Step4-4", On(bud, E.ACTIVATION_COMPLETE, G.DEACTIVATE, true, "CheckStep4_6"));
			set.step4_6 = Step(set.transform, "Step4-6");
			BubbleHelper bubble = set.textHelper4_6 = Add<BubbleHelper>(set.step4_6.resources.modelObject.transform);
			bubble.textMesh = Add<TextMesh>(bubble.transform);
			bubble.bubble = Add<MeshRenderer>(bubble.transform).transform; // its plane is 100 x 100
			bubble.bubble.gameObject.AddComponent<MeshFilter>().mesh.vertices = new[] { V(-50f, -50f), V(50f, 50f) };
		});
		bool won = false;
		GameManager.instance.LevelComplete_Event += () => won = true;
		EngineLoop.Frame();
		Assert.True(Shown(set.tutorialSteps[0]));

		// The lit bud is blocked and step 4-5 shows: a tap does not finish.
		LevelTests.Touch(player.controlProxy);
		Run(5);
		Assert.True(bud.isFinishBlocked && !Shown(set.tutorialSteps[0]));
		Run(20);
		Assert.True(Shown(set.step4_5));
		LevelTests.Touch(bud.controlProxy);
		Run(3);
		Assert.False(won);

		// The bud going dark while the static mirror is dark shows step 4-4; lit again, 4-6 says
		// to tap it in a bubble sized to the text, the finish is free and the tutorial is done.
		LevelTests.Touch(mirror.controlProxy, 180f);
		Run(5);
		Assert.True(Shown(set.step4_4) && !Shown(set.step4_5));
		LevelTests.Touch(mirror.controlProxy, -180f);
		Run(25);
		Assert.True(Shown(set.step4_6) && !Shown(set.step4_4) && !bud.isFinishBlocked);
		Assert.True(SingleScript<AchManager>.instance.IsAchievementDone("AchTutorCompleted"));
		Assert.Equal("Tap the bud to finish the level", set.textHelper4_6.textMesh.text);
		Assert.Equal(new Vector3((31f + 20f) / (100f - 5f), 10f / (100f - 10f), 1f), set.textHelper4_6.bubble.localScale);
		LevelTests.Touch(bud.controlProxy);
		EngineLoop.Frame();
		Assert.True(won && !set.gameObject.activeSelf);

		// Level 7 with free energy: the firefly steps, played through touches.
		EngineLoop.Prefab("Prefabs/Firefly", root => { root.AddComponent<FireflyController>(); root.AddComponent<BoxCollider>().size = V(40f, 40f); });
		FireflySpawner spawner = null;
		TutorialStep[] steps = new TutorialStep[5];
		Action level7 = () =>
		{
			player = LevelTests.Creature();
			spawner = new GameObject("Spawner").AddComponent<FireflySpawner>();
			BoxCollider zone = Child("Zone", null, V(320f, -200f)).AddComponent<BoxCollider>();
			zone.size = V(60f, 60f);
			spawner.zoneCollider = zone;
			for (int i = 0; i < 5; i++) steps[i] = Step(null, "Step7-" + (i + 1));
			for (int i = 0; i < 4; i++) steps[i].nextStep = steps[i + 1];
			steps[1].instTransition = true;
			steps[1].resources.hideDelay = 2f;
			Set<TutorialSet1_7>(C.CUSTOM, steps);
		};
		LevelTests.Load(0, 6, level7);
		EngineLoop.Frame();
		Assert.True(Shown(steps[0]));
		MenuTests.Tap(player.transform.Find("PlayerCollider").gameObject, 30);

		// The firefly comes, dragged from the button and let go off the zone in one touch: it stays
		// there; the button and the zone go; 7-2's hint stands over the firefly and follows it
		// until its hide delay; 7-3 explains, and 5 s on 7-4 brings the button back.
		MenuTests.Drag(MenuTests.ScreenOf(GameGUI.instance.fireflyButton), new Vector2(40f, 0f), 3);
		FireflyController firefly = (FireflyController)UnityEngine.Object.FindObjectOfType(typeof(FireflyController));
		Assert.False(GameGUI.instance.fireflyButton.activeSelf || spawner.zoneCollider.enabled);
		Assert.True(Shown(steps[1]) && Shown(steps[2]) && !Shown(steps[0]));
		Vector3 hint = steps[1].resources.modelObject.transform.position;
		Assert.Equal(-80f, firefly.transform.position.x, 2);
		Assert.Equal(firefly.transform.position, new Vector3(hint.x, firefly.transform.position.y, hint.z));
		Run(60);
		Assert.False(Shown(steps[1]));
		Run(100);
		Assert.True(Shown(steps[3]) && !Shown(steps[2]) && GameGUI.instance.fireflyButton.activeSelf);
		Assert.True(GameGUI.instance.fireflyButton.transform.Find("button_body").gameObject.activeSelf);
		// Carried and let go over the zone: the last step shows, the zone is back and input on.
		MenuTests.Drag(MenuTests.ScreenOf(firefly.gameObject), new Vector2(40f, 10f), 10);
		Assert.True(Shown(steps[4]) && !Shown(steps[3]) && spawner.zoneCollider.enabled);
		Assert.Equal(new[] { "Step7-1", "Step7-2", "Step7-3", "Step7-4", "Step7-5" }, AnalyticsService.events
			.Where(e => e.Key == "Tutorial stage started" && e.Value["STAGE:"].StartsWith("Step7")).Select(e => e.Value["STAGE:"]));
		int began = 0;
		InputManager.instance.TouchBegan_Event += (t, hit) => began++;
		MenuTests.Drag(MenuTests.ScreenOf(player.transform.Find("PlayerCollider").gameObject));
		Assert.Equal(1, began);

		// Without free energy the level has no firefly tutorial.
		FireflyManager.IncreaseWasted(FireflyManager.instance.energy);
		LevelTests.Load(0, 6, level7);
		Run(2);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(TutorialSet1_7)));
		Assert.False(steps[0].resources.modelObject);
	}

	[Fact]
	public void TheFirstLevelsStarsFlyFromTheBudToTheirPlacesBeforePlayBeginsOnFirstLaunchOnly()
	{
		BudObject bud = null;
		CSFirstLevel cs = null;
		TutorialStep step = null;
		Vector3[] places = { V(50f, 50f), V(150f, 50f), V(200f, 150f) };
		Action build = () =>
		{
			LevelTests.Creature();
			MirrorObject mirror;
			bud = MirrorAndBud(out mirror);
			cs = new GameObject("CSFirstLevel").AddComponent<CSFirstLevel>();
			cs.bud = bud;
			cs.budCS = Child("BudCS", null, bud.transform.position);
			cs.stars = Array.ConvertAll(places, p =>
			{
				StarController star = Child("Star", null, p).AddComponent<StarController>();
				star.animModel = LevelTests.Model(star.transform, "idle", "active");
				star.actParticles = star.gameObject.AddComponent<ParticleSystem>();
				return star;
			});
			cs.tutor = Set<TutorialSetDefault>(C.AFTER_ACTIVATION, step = Step(null, "Step1-1"));
			cs.tutor.activationHelper = bud.gameObject;
		};
		LevelTests.Load(0, 0, build);
		EngineLoop.Frame();
		Transform last = cs.stars[2].transform;
		Assert.False(bud.gameObject.activeSelf || GameGUI.instance.gameObject.activeSelf || Shown(step));
		Assert.Equal(bud.starPlaces[2].position, last.position);
		Assert.Equal(Vector3.one * 0.55f, last.localScale);
		Assert.Equal(Quaternion.Euler(0f, BudObject.FIN_STAR_ROT[2], 0f), last.rotation);

		// The stars break out after 4.3 s and fly to their places; the level wakes once the last
		// halo has died, 0.75 s later.
		Run(120);
		Assert.Equal(bud.starPlaces[2].position, last.position);
		Assert.True(EngineLoop.RunUntil(() => last.position != bud.starPlaces[2].position));
		Assert.InRange(last.rotation.eulerAngles.y, 325f, 335f);
		Assert.True(EngineLoop.RunUntil(() => last.localScale == Vector3.one, 200));
		for (int i = 0; i < 3; i++) Assert.Equal(places[i], cs.stars[i].transform.position);
		Assert.Equal(Quaternion.identity, last.rotation);
		Assert.True(cs.stars[2].animModel.isPlayingNow("idle"));
		Run(20);
		Assert.False(bud.gameObject.activeSelf);
		Run(5);
		Assert.True(bud.gameObject.activeSelf && GameGUI.instance.gameObject.activeSelf && Shown(step) && !cs.budCS.activeSelf);

		// Later launches play at once.
		PlayerProfile.CompleteLevel(0, 0, 3, 10f);
		LevelTests.Load(0, 0, build);
		Run(2);
		Assert.True(bud.gameObject.activeSelf && GameGUI.instance.gameObject.activeSelf && Shown(step));
		Assert.False(cs || cs.budCS);
		Assert.Equal(places[2], cs.stars[2].transform.position);
	}

	[Fact]
	public void ACompletedWorldGrowsItsSunShowsTheCompletionAndTheCameraFliesToTheNextWorld()
	{
		EngineLoop.Prefab("Prefabs/SunBorn", p => Add<ParticleSystem>(p.transform));
		foreach (PopupTypes type in new[] { PopupTypes.COMPLETE, PopupTypes.COMPLETE_GAME }) EngineLoop.Prefab("Prefabs/Popups/" + type, p =>
		{
			Add<MeshRenderer>(p.transform).name = "PopupRoot";
			Child("facebook", p.transform);
			Child("twitter", p.transform);
			TextMesh text = p.AddComponent<TextMesh>();
			if (type == PopupTypes.COMPLETE) p.AddComponent<CompletePopup>().titleLabel = text;
			else p.AddComponent<CompleteGamePopup>().titleText = p.GetComponent<CompleteGamePopup>().messageText2 = text;
		});
		PlayerProfile.CompleteLevel(0, 0, 3, 10f);
		CSCompleteWorld cs = null;
		MenuTests.StartMenu(() => (cs = new GameObject("CSCompleteWorld").AddComponent<CSCompleteWorld>()).cam = GameObject.Find("MainCamera").transform);
		for (int level = 1; level < 25; level++) PlayerProfile.CompleteLevel(0, level, 3, 10f);
		Func<int, OpenWorld, PopupBase> menu = (world, open) =>
		{
			NonScriptableSingleton<PlayerProfile>.instance.SetCurrentLevel(world, 24);
			CSCompleteWorld.SetStart(open);
			MainMenuManager.EnableMainMenuOnLoad(false);
			CSCompleteWorld old = cs;
			SceneLoader.LoadScene(SceneType.MENU);
			Assert.True(EngineLoop.RunUntil(() => cs != old));
			Run(2);
			return PopupManager.instance.currentPopup;
		};
		Func<int, bool> at = world => EngineLoop.RunUntil(() => cs.cam.position == MainMenuManager.instance[world].remoteness, 200);

		// MOVE_N_OPEN: the sun is born, then the completion shows; closing it flies the camera
		// to the next world (locked: to its remoteness).
		menu(0, OpenWorld.MOVE_N_OPEN);
		Material sky = CameraController.instance.fadeRendererSky.material;
		Assert.True(sky.GetFloat("_Trans") == 1f && GameObject.Find("SunBorn(Clone)"));
		Run(95);
		Assert.True(sky.GetFloat("_Trans") == 0f && MainMenuManager.instance.currentWorld.mainSun.activeSelf);
		Assert.Null(GameObject.Find("SunBorn(Clone)"));
		Assert.Null(PopupManager.instance.currentPopup);
		Run(35);
		CompletePopup complete = Assert.IsType<CompletePopup>(PopupManager.instance.currentPopup);
		Assert.Equal("World 1", complete.titleLabel.text);
		complete.OnOK();
		Assert.True(at(1));
		Assert.True(MainMenuManager.instance.currentWorldNum == 1 && CSCompleteWorld.worldCompleted == OpenWorld.NONE);

		// JUST_MOVE only flies there.
		Assert.Null(menu(0, OpenWorld.JUST_MOVE));
		Assert.True(at(1));
		Assert.Null(PopupManager.instance.currentPopup);

		// After the last world the game is complete; closing it stays there.
		menu(5, OpenWorld.MOVE_N_OPEN);
		Assert.True(EngineLoop.RunUntil(() => PopupManager.instance.currentPopup is CompleteGamePopup, 200));
		Assert.True(SingleScript<AchManager>.instance.IsAchievementDone("AchGameCompleted"));
		((CompleteGamePopup)PopupManager.instance.currentPopup).OnOK();
		Assert.True(at(5));
		Assert.Equal(5, MainMenuManager.instance.currentWorldNum);

		// The last world completed without its stars: once it ends, the full world 5 shows its sun.
		for (int world = 1; world < 6; world++)
			for (int level = 0; level < 25; level++) PlayerProfile.CompleteLevel(world, level, world < 5 ? 3 : 1, 10f);
		menu(5, OpenWorld.JUST_MOVE);
		Assert.True(MainMenuManager.instance[4].mainSun.activeSelf && !MainMenuManager.instance[5].mainSun.activeSelf);

		// Flying on from a full world to the unlocked next one makes its first level current.
		PlayerProfile.instance.SetWorldBought(1, false);
		menu(0, OpenWorld.JUST_MOVE);
		Assert.True(EngineLoop.RunUntil(() => PlayerProfile.currentLevel.Value == 0, 200));
		Assert.Equal(new KeyValuePair<int, int>(1, 0), PlayerProfile.currentLevel);
	}

	[Fact]
	public void TheOpeningCutscenePlaysFromTheMainMenuAndATapLeadsToTheFirstLevel()
	{
		var tex = new Dictionary<string, Texture>();
		foreach (string t in new[] { "w1/full", "w2/avail", "w1/24", "w2/unavail", "w1/0", "w1/23" }) EngineLoop.RegisterResource("Textures/Shadows/" + t, tex[t] = new Texture());
		MenuTests.MenuPrefabs();
		GameObject bud = EngineLoop.Prefab("Prefabs/CSBud", go =>
		{
			CSOpenHelper helper = go.AddComponent<CSOpenHelper>();
			helper.ModelCS = Child("ModelCS", go.transform);
			helper.ModelMain = Child("ModelMain", go.transform, default(Vector3), false);
			helper.anim = LevelTests.Model(go.transform, "close", "pulse");
		});
		CSOpenCutscene cs = null;
		bool level = false;
		EngineLoop.RegisterScene("GameScene", () => level = true);
		EngineLoop.RegisterScene("CSOpening", () =>
		{
			new GameObject("Input").AddComponent<InputManager>();
			GameObject go = Child("CSOpen", null, new Vector3(0f, 1000f, 100f));
			cs = go.AddComponent<CSOpenCutscene>();
			cs.cam = Child("Camera", go.transform);
			cs.lookPoint = go.transform;
			cs.vzryv = go.AddComponent<ParticleSystem>();
			cs.levelItemPrefab = bud;
			cs.fadeRenderer = Child("Fade", go.transform, default(Vector3), false).AddComponent<MeshRenderer>();
			cs.farFadeRenderer = Add<MeshRenderer>(go.transform);
			(cs.boxCollider = go.AddComponent<BoxCollider>()).size = new Vector3(100f, 100f, 10f);
			cs.boxCollider.enabled = false;
			cs.cameraMove = LevelTests.Model(cs.cam.transform);
			cs.cameraMove.GetComponent<Animation>().AddClip(LevelTests.Clip(25f), "Take 001");
			cs.tutor = Child("Tutor", go.transform, default(Vector3), false);
		});

		// First launch: the worlds are built and the main menu shows.
		Assert.Equal("CSOpening", StartGame());
		EngineLoop.Frame();
		Material lightmap = ResourcesManager.instance.worldMaterials[0];
		var buds = new List<CSOpenHelper>();
		foreach (Transform t in GameObject.Find("Levels1").transform) buds.Add(t.GetComponent<CSOpenHelper>());
		Assert.True(buds.Count == 25 && lightmap.GetTexture("_LightMap") == tex["w1/full"]);
		Transform preset = GameObject.Find("w_0(Clone)").GetComponent<MainMenuWorldItem>().qHelper.enabledPreset;
		Assert.False(preset.Find("Dark").gameObject.activeSelf);

		// Play: the explosion, the darkening at 8 s, the buds closing one by one from 9.3 s, each
		// swapping its model and the lightmap.
		Assert.IsType<MainMenuPopup>(PopupManager.instance.currentPopup).OnPlay();
		Assert.True(cs.vzryv.isPlaying && cs.isPlaing && cs.cameraMove.isPlayingNow("Take 001"));
		Run(245);
		Assert.True(preset.Find("Dark").gameObject.activeSelf && !preset.Find("Light").gameObject.activeSelf);
		Assert.Same(tex["w1/24"], lightmap.GetTexture("_LightMap"));
		Run(40);
		Assert.True(buds[24].anim.isPlayingNow("close") && !buds[23].anim.isPlaying);
		Run(30);
		Assert.True(buds[24].ModelMain.activeSelf && !buds[24].ModelCS.activeSelf && lightmap.GetTexture("_LightMap") == tex["w1/23"]);
		Assert.True(EngineLoop.RunUntil(() => buds[1].ModelMain.activeSelf, 400));
		Assert.Same(tex["w1/0"], lightmap.GetTexture("_LightMap"));
		Assert.True(buds.TrueForAll(b => b.ModelMain.activeSelf != (b == buds[0])));
		EngineLoop.Frame();
		Assert.True(buds[0].anim.isPlayingNow("pulse"));

		// The camera's flight ends: a tap is taken and the tutor shows 1.5 s later.
		Assert.True(EngineLoop.RunUntil(() => cs.isFinished, 200));
		Assert.True(cs.boxCollider.enabled);
		Run(46);
		Assert.True(cs.tutor.activeSelf);

		// A tap fades out and loads level 1 of world 1.
		Input.mousePosition = new Vector3(0f, 1000f, 0f);
		Input.mousePressed = true;
		EngineLoop.Frame();
		Input.mousePressed = false;
		EngineLoop.Frame();
		Assert.True(!cs.tutor.activeSelf && cs.fadeRenderer.gameObject.activeSelf);
		Assert.True(EngineLoop.RunUntil(() => level, 100));
		Assert.Equal(1f, cs.fadeRenderer.material.GetColor("_Color").a);
		Assert.Equal(new KeyValuePair<int, int>(0, 0), PlayerProfile.currentLevel);
	}
}
