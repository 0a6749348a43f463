using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Cut-scenes and tutorials: the scenes' objects are built in code as the scenes would hold them
/// (only the fields the code reads); a level is loaded through SceneLoader after the first scene.
/// </summary>
public class CutsceneTests : GameTest
{
	static GameObject Child(string name, Transform parent, Vector3 position = default(Vector3), bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = position;
		go.SetActive(active);
		return go;
	}

	static AnimationProxy Model(Transform parent, params string[] clips)
	{
		GameObject go = Child("Model", parent, parent.position);
		Animation anim = go.AddComponent<Animation>();
		foreach (string clip in clips) anim.AddClip(new AnimationClip { length = 1f }, clip);
		return go.AddComponent<AnimationProxy>();
	}

	/// <summary>Starts the game and loads a level scene that the builder fills.</summary>
	static void Play(int world, int level, Action build)
	{
		if (Application.loadedLevelName == null) StartGame();
		bool built = false;
		foreach (string sound in new[] { "ObjLightUp", "LastBud", "BudOff", "StarAct" })
		{
			EngineLoop.RegisterResource("Sounds/" + sound, new AudioClip { length = 10f });
		}
		EngineLoop.RegisterScene("GameScene", () =>
		{
			new GameObject("Input").AddComponent<InputManager>();
			new GameObject("GameManager").AddComponent<GameManager>();
			LevelDummyHolder dummy = new GameObject("LevelDummy").AddComponent<LevelDummyHolder>();
			dummy.InitialPlayerDirection = Child("Direction", dummy.transform, new Vector3(100f, 0f, 0f)).transform;
			GameGUI gui = new GameObject("GameGUI").AddComponent<GameGUI>();
			gui.fireflyButton = Child("FireflyButton", gui.transform);
			gui.fireflyEnergy = Child("Energy", gui.transform).AddComponent<TextMesh>();
			gui.fireflyReminder = Child("Reminder", gui.transform).AddComponent<ParticleSystem>();
			build();
			built = true;
		});
		NonScriptableSingleton<PlayerProfile>.instance.SetCurrentLevel(world, level);
		SceneLoader.LoadScene(SceneType.LEVEL);
		Assert.True(EngineLoop.RunUntil(() => built));
	}

	/// <summary>The creature at the origin, its beam along +X.</summary>
	static Player Creature()
	{
		GameObject go = new GameObject("Player");
		ControlProxy control = go.AddComponent<ControlProxy>();
		Player player = go.AddComponent<Player>();
		player.pureBeam = EngineLoop.Prefab("Prefabs/PureBeam", root =>
		{
			BeamObject beam = root.AddComponent<BeamObject>();
			beam.beamCollider = Child("BeamCollider", root.transform);
			BoxCollider box = beam.beamCollider.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(2f, 10f, 10f);
			beam.haloPartilcles = Child("Halo", root.transform);
		}).GetComponent<BeamObject>();
		player.playerAnimation = Model(go.transform, "idle", "wakeUP", "pulse", "sneeze", "color");
		player.animPaticles = new[] { Child("P0", go.transform).AddComponent<ParticleSystem>(), Child("P1", go.transform).AddComponent<ParticleSystem>(), Child("P2", go.transform).AddComponent<ParticleSystem>() };
		player.beamActParticles = Child("BeamAct", go.transform).AddComponent<ParticleSystem>();
		player.UVMover = Child("UV", go.transform).AddComponent<TextureMover>();
		Collider(go.transform, control, null);
		return player;
	}

	static void Collider(Transform owner, InputListener listener, BeamReciever reciever)
	{
		GameObject go = Child(owner.name + "Collider", owner, owner.position + new Vector3(0f, 30f, 0f));
		go.transform.rotation = owner.rotation;
		go.AddComponent<BoxCollider>().size = new Vector3(20f, 20f, reciever is MirrorObject ? 2f : 20f);
		go.AddComponent<InputListenerHolder>().listener = listener;
		if (reciever != null)
		{
			go.layer = 8;
			go.AddComponent<BeamRecieverHolder>().reciever = reciever;
		}
	}

	static T Receiver<T>(string name, Vector3 position, Vector3 facing) where T : BeamReciever
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.transform.rotation = Quaternion.LookRotation(facing);
		ControlProxy control = go.AddComponent<ControlProxy>();
		T obj = go.AddComponent<T>();
		Collider(go.transform, control, obj);
		if (obj is MirrorObject) control.rotateTarget = go.transform;
		return obj;
	}

	/// <summary>A mirror at (100, 0, 0) sending the beam to +Z, and the bud at (100, 0, 100).</summary>
	static BudObject MirrorAndBud(out MirrorObject mirror)
	{
		mirror = Receiver<MirrorObject>("Mirror", new Vector3(100f, 0f, 0f), new Vector3(-1f, 0f, 1f));
		BudObject bud = Receiver<BudObject>("Bud", new Vector3(100f, 0f, 100f), new Vector3(0f, 0f, -1f));
		bud.starPlaces = new Transform[3];
		for (int i = 0; i < 3; i++) bud.starPlaces[i] = Child("Place" + i, bud.transform, bud.transform.position + new Vector3(i * 5f - 5f, 0f, 0f)).transform;
		return bud;
	}

	static void Touch(InputListener listener, float dragX = 0f)
	{
		listener.OnTouchBegan(new iPhoneTouch { phase = TouchPhase.Began }, new RaycastHit());
		if (dragX != 0f) listener.OnTouchMoved(new iPhoneTouch { phase = TouchPhase.Moved, deltaPosition = new Vector2(dragX, 0f) }, true);
		listener.OnTouchEnded(new iPhoneTouch { phase = TouchPhase.Ended });
	}

	static TutorialEvent On(LevelObject target, TutorialEventType type, TutorialEventGoal goal, bool complete = false, string call = "")
	{
		return new TutorialEvent { eventTarget = target == null ? null : target.gameObject, eventType = type, eventGoal = goal, isCompleteEvent = complete, additionalCall = call };
	}

	/// <summary>A step whose hint is a hidden child object named after it.</summary>
	static TutorialStep Step(Transform set, string name, params TutorialEvent[] events)
	{
		TutorialStep step = Child(name, set).AddComponent<TutorialStep>();
		step.stepName = name;
		step.resources = new TutorialResources { modelObject = Child("Hint" + name, step.transform, default(Vector3), false) };
		typeof(TutorialStep).GetField("tutorialEvents", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(step, events);
		return step;
	}

	static T Set<T>(TutorialStartCondition start, params TutorialStep[] steps) where T : TutorialSetBase
	{
		T set = new GameObject(typeof(T).Name).AddComponent<T>();
		set.startContition = start;
		foreach (TutorialStep s in steps) s.transform.parent = set.transform;
		set.tutorialSteps = steps;
		return set;
	}

	static bool Shown(TutorialStep step) { return step.resources.modelObject.activeSelf; }

	static TutorDirectionHelper Hand(TutorialStep step, Vector3 target, bool mirror)
	{
		GameObject model = step.resources.modelObject;
		TutorDirectionHelper hand = model.AddComponent<TutorDirectionHelper>();
		hand.target = Child("Target", step.transform, target).transform;
		hand.handHelper = Child("Hand", model.transform).transform;
		hand.handTarget = Child("HandTarget", model.transform, target).transform;
		hand.rayAnimation = model.AddComponent<Animation>();
		foreach (string clip in new[] { "Left", "Right" }) hand.rayAnimation.AddClip(new AnimationClip { length = 100f }, clip);
		hand.tutorStep = step;
		hand.isMirror = mirror;
		return hand;
	}

	[Fact]
	public void TutorialSetsStartAsTheirConditionSayAndTheirStepsFollowTheEvents()
	{
		Player player = null;
		MirrorObject mirror = null;
		BudObject bud = null;
		TutorialStep a1 = null, remind = null, a2 = null, b1 = null, b2 = null, c1 = null;
		Play(0, 2, () =>
		{
			player = Creature();
			bud = MirrorAndBud(out mirror);
			remind = Step(player.transform, "Remind", On(mirror, TutorialEventType.ACTIVATION_START, TutorialEventGoal.DEACTIVATE));
			a1 = Step(player.transform, "A1", On(mirror, TutorialEventType.ACTIVATION_COMPLETE, TutorialEventGoal.DEACTIVATE, true));
			a1.remindStep = remind;
			a1.resources.hideDelay = 1f;
			a2 = Step(player.transform, "A2",
				On(bud, TutorialEventType.DEACTIVATION_START, TutorialEventGoal.DEACTIVATE),
				On(bud, TutorialEventType.ACTIVATION_START, TutorialEventGoal.REACTIVATE));
			a1.nextStep = a2;
			Set<TutorialSetDefault>(TutorialStartCondition.INSTANTLY, a1);
			Hand(a1, new Vector3(100f, 0f, -100f), false);
			Hand(a2, new Vector3(50f, 0f, 150f), true);

			b1 = Step(player.transform, "B1");
			b1.resources.hideDelay = 10f;
			b1.instTransition = true;
			b2 = Step(player.transform, "B2", On(bud, TutorialEventType.ACTIVATION_COMPLETE, TutorialEventGoal.DEACTIVATE, true));
			b1.nextStep = b2;
			Set<TutorialSetDefault>(TutorialStartCondition.AFTER_PLAYER, b1);

			c1 = Step(player.transform, "C1");
			c1.resources.showDelay = 1f;
			Set<TutorialSetDefault>(TutorialStartCondition.AFTER_ACTIVATION, c1).activationHelper = bud.gameObject;
		});
		EngineLoop.Frame();
		// At once: the first step's hand stands on the creature along its beam, turned to the right.
		Assert.True(Shown(a1) && a1.isActive);
		Assert.False(Shown(b1) || Shown(c1));
		Transform hand = a1.resources.modelObject.transform;
		Assert.Equal(new Vector3(0f, 0f, 0f), hand.position);
		Assert.Equal(new Vector3(1f, 0f, 0f), hand.forward);
		Assert.True(hand.GetComponent<Animation>().IsPlaying("Right"));

		// The remind step shows after the remind time.
		EngineLoop.RunFrames(80);
		Assert.False(Shown(remind));
		EngineLoop.RunFrames(15);
		Assert.True(Shown(remind) && remind.isActive);

		// Waking: the mirror's lighting hides the remind; B starts and passes at once to B2,
		// B1 staying until its hide delay.
		Touch(player.controlProxy);
		EngineLoop.RunFrames(3);
		Assert.False(Shown(remind));
		Assert.True(Shown(b1) && Shown(b2) && !b1.isActive && b2.isActive);
		Assert.True(Shown(a1));
		Assert.Equal(LevelObjectState.ACTIVATED, bud.objectState);

		// The mirror's activation completes A1 (hidden after its delay) and shows A2, whose hand
		// stands on the mirror along the reflection, turned to the left; the bud's completes B2,
		// which hides B1 at once; and it starts C after C1's show delay.
		EngineLoop.RunFrames(20);
		Assert.True(Shown(a1) && !a1.isActive);
		Assert.True(Shown(a2) && a2.isActive);
		hand = a2.resources.modelObject.transform;
		Assert.Equal(player.initialBeam.currentHitInfo.point.x, hand.position.x);
		Assert.Equal(new Vector3(0f, 0f, 1f), hand.forward);
		Assert.True(hand.GetComponent<Animation>().IsPlaying("Left"));
		Assert.False(Shown(b1) || Shown(b2));
		Assert.False(Shown(c1));
		Assert.True(c1.isActive);
		EngineLoop.RunFrames(30);
		Assert.False(Shown(a1));
		Assert.True(Shown(c1));

		// The bud going dark hides A2, lit again it shows A2 again.
		Touch(mirror.controlProxy, 180f);
		EngineLoop.RunFrames(5);
		Assert.Equal(LevelObjectState.DISCOVERED, bud.objectState);
		Assert.False(Shown(a2));
		Touch(mirror.controlProxy, -180f);
		EngineLoop.RunFrames(5);
		Assert.Equal(LevelObjectState.ACTIVATED, bud.objectState);
		Assert.True(Shown(a2));
	}

	/// <summary>A speech bubble whose plane is 100 x 100.</summary>
	static BubbleHelper Bubble(Transform parent)
	{
		BubbleHelper bubble = Child("Bubble", parent).AddComponent<BubbleHelper>();
		bubble.textMesh = Child("Text", bubble.transform).AddComponent<TextMesh>();
		GameObject plane = Child("Plane", bubble.transform);
		plane.AddComponent<MeshRenderer>();
		plane.AddComponent<MeshFilter>().mesh.vertices = new[] { new Vector3(-50f, 0f, -50f), new Vector3(50f, 0f, 50f) };
		bubble.bubble = plane.transform;
		return bubble;
	}

	[Fact]
	public void TheLevelTutorialsBlockTheBudUntilTheirStepsAreDoneAndTeachTheFireflies()
	{
		Player player = null;
		MirrorObject mirror = null;
		BudObject bud = null;
		TutorialSet1_4 set = null;
		Play(0, 3, () =>
		{
			player = Creature();
			bud = MirrorAndBud(out mirror);
			set = Set<TutorialSet1_4>(TutorialStartCondition.INSTANTLY, Step(player.transform, "Step4-1",
				On(bud, TutorialEventType.ACTIVATION_START, TutorialEventGoal.DEACTIVATE, false, "BlockBud"),
				On(bud, TutorialEventType.ACTIVATION_COMPLETE, TutorialEventGoal.DEACTIVATE, true, "CheckStep4_5")));
			set.bud = bud;
			set.staticMirror = Receiver<MirrorObject>("StaticMirror", new Vector3(300f, 0f, 300f), new Vector3(-1f, 0f, 1f));
			set.step4_5 = Step(set.transform, "Step4-5", On(bud, TutorialEventType.DEACTIVATION_START, TutorialEventGoal.DEACTIVATE, true, "CheckStep4_4"));
			set.step4_4 = Step(set.transform, "Step4-4", On(bud, TutorialEventType.ACTIVATION_COMPLETE, TutorialEventGoal.DEACTIVATE, true, "CheckStep4_6"));
			set.step4_6 = Step(set.transform, "Step4-6");
			set.textHelper4_6 = Bubble(set.step4_6.resources.modelObject.transform);
		});
		bool won = false;
		GameManager.instance.LevelComplete_Event += () => won = true;
		EngineLoop.Frame();
		Assert.True(Shown(set.tutorialSteps[0]));

		// The lit bud is blocked and the step telling so shows: its tap does not finish.
		Touch(player.controlProxy);
		EngineLoop.RunFrames(5);
		Assert.True(bud.isFinishBlocked);
		Assert.False(Shown(set.tutorialSteps[0]));
		EngineLoop.RunFrames(20);
		Assert.True(Shown(set.step4_5));
		Touch(bud.controlProxy);
		EngineLoop.RunFrames(3);
		Assert.False(won);

		// The bud going dark while the static mirror is dark shows step 4-4; lit again, 4-6 says
		// to tap it in a bubble sized to the text, the finish is free and the tutorial is done.
		Touch(mirror.controlProxy, 180f);
		EngineLoop.RunFrames(5);
		Assert.True(Shown(set.step4_4) && !Shown(set.step4_5));
		Touch(mirror.controlProxy, -180f);
		EngineLoop.RunFrames(25);
		Assert.True(Shown(set.step4_6) && !Shown(set.step4_4));
		Assert.False(bud.isFinishBlocked);
		Assert.True(SingleScript<AchManager>.instance.IsAchievementDone("AchTutorCompleted"));
		Assert.Equal("Tap the bud to finish the level", set.textHelper4_6.textMesh.text);
		Assert.Equal(new Vector3((31f + 20f) / (100f - 5f), 10f / (100f - 10f), 1f), set.textHelper4_6.bubble.localScale);
		Touch(bud.controlProxy);
		EngineLoop.Frame();
		Assert.True(won);
		Assert.False(set.gameObject.activeSelf);

		// Level 7 with free energy: the firefly steps.
		EngineLoop.Prefab("Prefabs/Firefly", root => root.AddComponent<FireflyController>());
		FireflySpawner spawner = null;
		TutorialStep[] steps = new TutorialStep[5];
		Action level7 = () =>
		{
			Creature();
			spawner = new GameObject("Spawner").AddComponent<FireflySpawner>();
			spawner.zoneCollider = Child("Zone", spawner.transform).AddComponent<BoxCollider>();
			for (int i = 0; i < 5; i++) steps[i] = Step(spawner.transform, "Step7-" + (i + 1));
			for (int i = 0; i < 4; i++) steps[i].nextStep = steps[i + 1];
			steps[1].instTransition = true;
			steps[1].resources.hideDelay = 2f;
			Set<TutorialSet1_7>(TutorialStartCondition.AFTER_PLAYER, steps);
		};
		Play(0, 6, level7);
		EngineLoop.Frame();
		Assert.True(Shown(steps[0]));

		// The firefly comes: the button and the zone go, the firefly shows with the hint over it
		// that follows it, and the explanation.
		GameGUI.instance.OnFirefly();
		FireflyController firefly = (FireflyController)UnityEngine.Object.FindObjectOfType(typeof(FireflyController));
		Assert.False(GameGUI.instance.fireflyButton.activeSelf || spawner.zoneCollider.enabled);
		Assert.True(Shown(steps[1]) && Shown(steps[2]) && !Shown(steps[0]));
		firefly.OnTouchMoved(new iPhoneTouch { phase = TouchPhase.Moved, deltaPosition = new Vector2(40f, 20f) }, true);
		EngineLoop.Frame();
		Vector3 hint = steps[1].resources.modelObject.transform.position;
		Assert.Equal(firefly.transform.position.x, hint.x);
		Assert.Equal(firefly.transform.position.z, hint.z);
		EngineLoop.RunFrames(60);
		Assert.False(Shown(steps[1]));

		// Five seconds on: the button is back for step 7-4.
		EngineLoop.RunFrames(100);
		Assert.True(Shown(steps[3]) && !Shown(steps[2]));
		Assert.True(GameGUI.instance.fireflyButton.activeSelf);

		// Without free energy the level has no firefly tutorial.
		FireflyManager.IncreaseWasted(FireflyManager.instance.energy);
		Play(0, 6, level7);
		EngineLoop.RunFrames(2);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(TutorialSet1_7)));
		Assert.False(steps[0].resources.modelObject);
	}

	[Fact]
	public void TheFirstLevelsStarsFlyFromTheBudToTheirPlacesBeforePlayBeginsOnFirstLaunchOnly()
	{
		BudObject bud = null;
		CSFirstLevel cs = null;
		TutorialStep step = null;
		Vector3[] places = { new Vector3(50f, 0f, 50f), new Vector3(150f, 0f, 50f), new Vector3(200f, 0f, 150f) };
		Action build = () =>
		{
			Creature();
			MirrorObject mirror;
			bud = MirrorAndBud(out mirror);
			cs = new GameObject("CSFirstLevel").AddComponent<CSFirstLevel>();
			cs.bud = bud;
			cs.budCS = Child("BudCS", null, bud.transform.position);
			cs.stars = Array.ConvertAll(places, p =>
			{
				StarController star = Child("Star", null, p).AddComponent<StarController>();
				star.animModel = Model(star.transform, "idle", "active");
				star.actParticles = star.gameObject.AddComponent<ParticleSystem>();
				return star;
			});
			step = Step(cs.transform, "Step1-1");
			cs.tutor = Set<TutorialSetDefault>(TutorialStartCondition.AFTER_ACTIVATION, step);
			cs.tutor.activationHelper = bud.gameObject;
		};
		Play(0, 0, build);
		EngineLoop.Frame();
		StarController last = cs.stars[2];
		Assert.False(bud.gameObject.activeSelf || GameGUI.instance.gameObject.activeSelf || Shown(step));
		Assert.Equal(bud.starPlaces[2].position, last.transform.position);
		Assert.Equal(Vector3.one * 0.55f, last.transform.localScale);
		Assert.Equal(Quaternion.Euler(0f, BudObject.FIN_STAR_ROT[2], 0f), last.transform.rotation);

		// The stars break out after 4.3 s and fly to their places; the level wakes once the last
		// halo has died.
		EngineLoop.RunFrames(120);
		Assert.Equal(bud.starPlaces[2].position, last.transform.position);
		Assert.True(EngineLoop.RunUntil(() => last.transform.localScale == Vector3.one, 200));
		for (int i = 0; i < 3; i++) Assert.Equal(places[i], cs.stars[i].transform.position);
		Assert.Equal(Quaternion.identity, last.transform.rotation);
		Assert.True(last.animModel.isPlayingNow("idle"));
		EngineLoop.RunFrames(20);
		Assert.False(bud.gameObject.activeSelf);
		EngineLoop.RunFrames(5);
		Assert.True(bud.gameObject.activeSelf && GameGUI.instance.gameObject.activeSelf && Shown(step));
		Assert.False(cs.budCS.activeSelf);

		// Later launches play at once.
		PlayerProfile.CompleteLevel(0, 0, 3, 10f);
		Play(0, 0, build);
		EngineLoop.RunFrames(2);
		Assert.True(bud.gameObject.activeSelf && GameGUI.instance.gameObject.activeSelf && Shown(step));
		Assert.False(cs || cs.budCS);
		Assert.Equal(places[2], cs.stars[2].transform.position);
	}

	static void CompletePrefab<T>(PopupTypes type, Action<T> setUp) where T : PopupBase
	{
		EngineLoop.Prefab("Prefabs/Popups/" + type, p =>
		{
			Child("PopupRoot", p.transform).AddComponent<MeshRenderer>();
			Child("facebook", p.transform);
			Child("twitter", p.transform);
			setUp(p.AddComponent<T>());
		});
	}

	[Fact]
	public void ACompletedWorldGrowsItsSunShowsTheCompletionAndTheCameraFliesToTheNextWorld()
	{
		EngineLoop.Prefab("Prefabs/SunBorn", p => Child("Particles", p.transform).AddComponent<ParticleSystem>());
		CompletePrefab<CompletePopup>(PopupTypes.COMPLETE, c => { c.titleLabel = c.gameObject.AddComponent<TextMesh>(); c.shareLabel = c.titleLabel; });
		CompletePrefab<CompleteGamePopup>(PopupTypes.COMPLETE_GAME, c => { c.titleText = c.messageText2 = c.shareLabel = c.gameObject.AddComponent<TextMesh>(); });
		PlayerProfile.CompleteLevel(0, 0, 3, 10f);
		CSCompleteWorld cs = null;
		MenuTests.StartMenu(() =>
		{
			cs = new GameObject("CSCompleteWorld").AddComponent<CSCompleteWorld>();
			cs.cam = GameObject.Find("MainCamera").transform;
		});
		for (int level = 1; level < 25; level++) PlayerProfile.CompleteLevel(0, level, 3, 10f);

		Func<int, OpenWorld, PopupBase> menu = (world, open) =>
		{
			NonScriptableSingleton<PlayerProfile>.instance.SetCurrentLevel(world, 24);
			CSCompleteWorld.SetStart(open);
			MainMenuManager.EnableMainMenuOnLoad(false);
			CSCompleteWorld old = cs;
			SceneLoader.LoadScene(SceneType.MENU);
			Assert.True(EngineLoop.RunUntil(() => cs != old));
			EngineLoop.RunFrames(2);
			return PopupManager.instance.currentPopup;
		};

		// MOVE_N_OPEN: the sun grows and after it the completion shows; closing it flies the
		// camera to the next world, which is locked: it stops at its remoteness.
		menu(0, OpenWorld.MOVE_N_OPEN);
		Material sky = CameraController.instance.fadeRendererSky.material;
		Assert.Equal(1f, sky.GetFloat("_Trans"));
		Assert.NotNull(GameObject.Find("SunBorn(Clone)"));
		EngineLoop.RunFrames(95);
		Assert.Equal(0f, sky.GetFloat("_Trans"));
		Assert.True(MainMenuManager.instance.currentWorld.mainSun.activeSelf);
		Assert.Null(GameObject.Find("SunBorn(Clone)"));
		Assert.Null(PopupManager.instance.currentPopup);
		EngineLoop.RunFrames(35);
		CompletePopup complete = Assert.IsType<CompletePopup>(PopupManager.instance.currentPopup);
		Assert.Equal(LocaleManager.GetText("World1Name"), complete.titleLabel.text);
		complete.OnOK();
		Assert.True(EngineLoop.RunUntil(() => cs.cam.position == MainMenuManager.instance[1].remoteness, 200));
		Assert.Equal(1, MainMenuManager.instance.currentWorldNum);
		Assert.Equal(OpenWorld.NONE, CSCompleteWorld.worldCompleted);

		// JUST_MOVE only flies there.
		Assert.Null(menu(0, OpenWorld.JUST_MOVE));
		Assert.True(EngineLoop.RunUntil(() => cs.cam.position == MainMenuManager.instance[1].remoteness, 200));
		Assert.Null(PopupManager.instance.currentPopup);

		// After the last world the game is complete.
		menu(5, OpenWorld.MOVE_N_OPEN);
		Assert.True(EngineLoop.RunUntil(() => PopupManager.instance.currentPopup is CompleteGamePopup, 200));
		Assert.True(SingleScript<AchManager>.instance.IsAchievementDone("AchGameCompleted"));
		((CompleteGamePopup)PopupManager.instance.currentPopup).OnOK();
		EngineLoop.RunFrames(30);
		Assert.Equal(5, MainMenuManager.instance.currentWorldNum);
		Assert.Equal(MainMenuManager.instance[5].remoteness, cs.cam.position);
	}

	[Fact]
	public void TheOpeningCutscenePlaysFromTheMainMenuAndATapLeadsToTheFirstLevel()
	{
		var tex = new System.Collections.Generic.Dictionary<string, Texture>();
		foreach (string t in new[] { "w1/full", "w2/avail", "w1/24", "w2/unavail", "w1/0", "w1/23" }) EngineLoop.RegisterResource("Textures/Shadows/" + t, tex[t] = new Texture());
		MenuTests.MenuPrefabs();
		GameObject bud = EngineLoop.Prefab("Prefabs/CSBud", go =>
		{
			CSOpenHelper helper = go.AddComponent<CSOpenHelper>();
			helper.ModelCS = Child("ModelCS", go.transform);
			helper.ModelMain = Child("ModelMain", go.transform, default(Vector3), false);
			helper.anim = Model(go.transform, "close", "pulse");
		});
		CSOpenCutscene cs = null;
		EngineLoop.RegisterScene("CSOpening", () =>
		{
			new GameObject("Input").AddComponent<InputManager>();
			GameObject go = new GameObject("CSOpen");
			go.transform.position = new Vector3(0f, 1000f, 100f);
			cs = go.AddComponent<CSOpenCutscene>();
			cs.cam = Child("Camera", go.transform);
			cs.lookPoint = Child("LookPoint", null, new Vector3(0f, 0f, 500f)).transform;
			cs.vzryv = go.AddComponent<ParticleSystem>();
			cs.levelItemPrefab = bud;
			cs.fadeRenderer = Child("Fade", go.transform, default(Vector3), false).AddComponent<MeshRenderer>();
			cs.farFadeRenderer = Child("FarFade", go.transform).AddComponent<MeshRenderer>();
			cs.boxCollider = go.AddComponent<BoxCollider>();
			cs.boxCollider.size = new Vector3(100f, 100f, 10f);
			cs.boxCollider.enabled = false;
			cs.cameraMove = Model(cs.cam.transform, "Take 001");
			cs.cameraMove.GetComponent<Animation>()["Take 001"].length = 25f;
			cs.tutor = Child("Tutor", go.transform, default(Vector3), false);
		});
		bool level = false;
		EngineLoop.RegisterScene("GameScene", () => level = true);
		Material lightmap = null;

		// First launch: the worlds are built and the main menu shows.
		Assert.Equal("CSOpening", StartGame());
		EngineLoop.Frame();
		lightmap = ResourcesManager.instance.worldMaterials[0];
		Assert.Same(tex["w1/full"], lightmap.GetTexture("_LightMap"));
		var buds = new System.Collections.Generic.List<CSOpenHelper>();
		foreach (Transform t in GameObject.Find("Levels1").transform) buds.Add(t.GetComponent<CSOpenHelper>());
		Assert.Equal(25, buds.Count);
		Transform preset = GameObject.Find("w_0(Clone)").GetComponent<MainMenuWorldItem>().qHelper.enabledPreset;
		Assert.False(preset.Find("Dark").gameObject.activeSelf);
		MainMenuPopup popup = Assert.IsType<MainMenuPopup>(PopupManager.instance.currentPopup);

		// Play: the explosion, the darkening at 8 s, the buds closing one by one from 9.3 s.
		popup.OnPlay();
		Assert.True(cs.vzryv.isPlaying && cs.isPlaing);
		Assert.True(cs.cameraMove.isPlayingNow("Take 001"));
		EngineLoop.RunFrames(245);
		Assert.True(preset.Find("Dark").gameObject.activeSelf && !preset.Find("Light").gameObject.activeSelf);
		Assert.Same(tex["w1/24"], lightmap.GetTexture("_LightMap"));
		EngineLoop.RunFrames(40);
		Assert.True(buds[24].anim.isPlayingNow("close"));
		Assert.False(buds[23].anim.isPlaying);
		EngineLoop.RunFrames(30);
		Assert.True(buds[24].ModelMain.activeSelf && !buds[24].ModelCS.activeSelf);
		Assert.Same(tex["w1/23"], lightmap.GetTexture("_LightMap"));

		// The last but one closes, then the last pulses.
		Assert.True(EngineLoop.RunUntil(() => buds[1].ModelMain.activeSelf, 400));
		Assert.Same(tex["w1/0"], lightmap.GetTexture("_LightMap"));
		Assert.True(buds.TrueForAll(b => b.ModelMain.activeSelf != (b == buds[0])));
		EngineLoop.Frame();
		Assert.True(buds[0].anim.isPlayingNow("pulse"));

		// The camera's flight ends: a tap is taken and the tutor shows 1.5 s later.
		Assert.True(EngineLoop.RunUntil(() => cs.isFinished, 200));
		Assert.True(cs.boxCollider.enabled);
		EngineLoop.RunFrames(46);
		Assert.True(cs.tutor.activeSelf);

		// A tap fades out and loads level 1 of world 1.
		Input.mousePosition = new Vector3(0f, 1000f, 0f);
		Input.mousePressed = true;
		EngineLoop.Frame();
		Input.mousePressed = false;
		EngineLoop.Frame();
		Assert.False(cs.tutor.activeSelf);
		Assert.True(cs.fadeRenderer.gameObject.activeSelf);
		Assert.True(EngineLoop.RunUntil(() => level, 100));
		Assert.Equal(1f, cs.fadeRenderer.material.GetColor("_Color").a);
		Assert.Equal(new System.Collections.Generic.KeyValuePair<int, int>(0, 0), PlayerProfile.currentLevel);
	}
}
