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
		StartGame();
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
			build();
		});
		NonScriptableSingleton<PlayerProfile>.instance.SetCurrentLevel(world, level);
		SceneLoader.LoadScene(SceneType.LEVEL);
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "GameScene"));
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
		player.playerAnimation = Model(go.transform, "idle", "wakeUP");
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
}
