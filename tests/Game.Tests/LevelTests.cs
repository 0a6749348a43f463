/*
 * Builds game levels in code and plays them with scripted touches and frames, then checks beams,
 * mirrors, spotlights, stars, winning, pausing, the solution ghost and fireflies. Load starts the
 * game when no level is loaded yet. It then registers the level sounds and a GameScene builder
 * that makes the input, camera, managers and GUI before calling the test's build action. Last, it
 * sets the current level on the profile, asks SceneLoader for the level and waits until the
 * builder has run again. The static _loads counter lets tests wait for the rebuilds that replay,
 * next and restart cause. Touch calls a listener's handlers directly, while MenuTests.Drag and Tap
 * go through screen positions.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a level: the game scene is built in code as the scene would hold it (only the fields
/// the code reads) and loaded through SceneLoader after the first scene.
/// </summary>
public class LevelTests : GameTest
{
	/// <summary>How many times the level scene was built since the game started.</summary>
	static int _loads;

	/// <summary>Loads the level and runs its first frame (the scripts' Start).</summary>
	static void Play(int world, int level, Action build)
	{
		Load(world, level, build);
		EngineLoop.Frame();
	}

	/// <summary>Starts the game, registers the level scene and loads it as the map would.</summary>
	internal static void Load(int world, int level, Action build)
	{
		// A null level name means no scene is loaded yet, so the counter starts again from zero
		// and the first scene runs. A second Load in the same test, as for level 24 later, skips
		// this and goes straight to the level.
		if (Application.loadedLevelName == null)
		{
			_loads = 0;
			StartGame();
		}
		// The sounds are registered again on each Load, before the scene is requested.
		foreach (string sound in new[] { "ObjLightUp", "HoardOpen", "StarAct", "ScoreCount" })
		{
			EngineLoop.RegisterResource("Sounds/" + sound, new AudioClip { length = 10f });
		}
		// The count before the request: the wait below needs the builder to run after this point,
		// so a GameScene name left over from an earlier load is not enough.
		int loads = _loads;
		// The builder runs on every load of the scene, reloads from replay, next and restart
		// included. Each run calls the same build action, so variables it assigns point at the
		// newest scene's objects.
		EngineLoop.RegisterScene("GameScene", () =>
		{
			_loads++;
			new GameObject("Input").AddComponent<InputManager>();
			GameObject cam = new GameObject("MainCamera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			// Rotated 90 about X the camera looks straight down from 800 above the floor, which
			// Floor and MenuTests.ScreenOf rely on to map floor points to the screen.
			cam.transform.position = new Vector3(100f, 800f, 0f);
			cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			MenuTests.PopupCamera(cam);
			new GameObject("GameManager").AddComponent<GameManager>();
			LevelDummyHolder dummy = new GameObject("LevelDummy").AddComponent<LevelDummyHolder>();
			// The dummy stays at the origin, so a child at (100,0,0) gives an initial direction
			// along +X, which matches the creature's beam.
			dummy.InitialPlayerDirection = Child("Direction", dummy.transform, new Vector3(100f, 0f, 0f)).transform;
			GameGUI gui = new GameObject("GameGUI").AddComponent<GameGUI>();
			// The button invokes OnFireflyUp on the GUI object, and its invokeOnDown is set to
			// OnFirefly on the next line; the firefly tests press and drag it through the screen.
			gui.fireflyButton = MenuTests.Button<GolButton>(Child("FireflyButton", gui.transform, new Vector3(-200f, 100f, -300f)), "OnFireflyUp", gui.gameObject);
			gui.fireflyButton.GetComponent<GolButton>().invokeOnDown = "OnFirefly";
			gui.fireflyEnergy = Text("Energy", gui.transform);
			gui.fireflyReminder = Child("Reminder", gui.transform).AddComponent<ParticleSystem>();
			// The test's own objects come last, after the managers and GUI exist.
			build();
		});
		// The level is set on the profile before SceneLoader is asked for the level scene type.
		// The assert fails the test if the builder never runs or another scene stays loaded.
		NonScriptableSingleton<PlayerProfile>.instance.SetCurrentLevel(world, level);
		SceneLoader.LoadScene(SceneType.LEVEL);
		Assert.True(EngineLoop.RunUntil(() => _loads > loads && Application.loadedLevelName == "GameScene"));
	}

	internal static GameObject Child(string name, Transform parent, Vector3 position = default(Vector3), bool active = true)
	{
		// Parented first and positioned after, so position is a world position, not one relative
		// to the parent.
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = position;
		go.SetActive(active);
		return go;
	}

	/// <summary>A clip whose end the code waits for: its end event is at its end, and at its start for a reverse play.</summary>
	internal static AnimationClip Clip(float length)
	{
		AnimationClip clip = new AnimationClip { length = length };
		clip.AddEvent(new AnimationEvent { functionName = "OnClipEnded", time = length });
		clip.AddEvent(new AnimationEvent { functionName = "OnClipEnded", time = 0f });
		return clip;
	}

	/// <summary>
	/// Every named clip gets its own clip of length 1, so a test waits for an animation by running
	/// frames; the model sits at its parent's position.
	/// </summary>
	internal static AnimationProxy Model(Transform parent, params string[] clips)
	{
		GameObject go = Child("Model", parent, parent.position);
		Animation anim = go.AddComponent<Animation>();
		foreach (string clip in clips) anim.AddClip(Clip(1f), clip);
		return go.AddComponent<AnimationProxy>();
	}

	/// <summary>The creature at the origin, its beam along +X.</summary>
	internal static Player Creature()
	{
		// The same ControlProxy becomes the listener of the player's touch collider, and tests
		// reach it as player.controlProxy to wake the creature.
		GameObject go = new GameObject("Player");
		ControlProxy control = go.AddComponent<ControlProxy>();
		Player player = go.AddComponent<Player>();
		// The beam prefab is registered with EngineLoop; only the BeamObject of the object it
		// returns is kept, and it carries a trigger box of 2 by 10 by 10 on a child.
		player.pureBeam = EngineLoop.Prefab("Prefabs/PureBeam", root =>
		{
			BeamObject beam = root.AddComponent<BeamObject>();
			beam.beamCollider = Child("BeamCollider", root.transform);
			BoxCollider box = beam.beamCollider.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(2f, 10f, 10f);
			beam.haloPartilcles = Child("HaloParticles", root.transform);
		}).GetComponent<BeamObject>();
		player.playerAnimation = Model(go.transform, "idle", "wakeUP", "pulse", "sneeze", "color");
		player.beamActParticles = Child("BeamAct", go.transform).AddComponent<ParticleSystem>();
		player.UVMover = Child("UV", go.transform).AddComponent<TextureMover>();
		player.animPaticles = new[] { Child("P0", go.transform).AddComponent<ParticleSystem>(), Child("P1", go.transform).AddComponent<ParticleSystem>(), Child("P2", go.transform).AddComponent<ParticleSystem>() };
		// No receiver is passed, so the creature's collider stays off the receiver layer. Named
		// "Player" plus "Collider", it is the PlayerCollider that the wake-up test taps.
		Collider(go.transform, control, null, new Vector3(20f, 20f, 20f));
		return player;
	}

	/// <summary>The touch collider of an object (on the layer every beam hits when it is a receiver).</summary>
	static void Collider(Transform owner, InputListener listener, BeamReciever reciever, Vector3 size)
	{
		// The collider is named after its owner, as PlayerCollider or MirrorCollider, and sits 30
		// above it. For example, a mirror at (100,0,0) has its collider at (100,30,0).
		GameObject go = Child(owner.name + "Collider", owner, owner.position + new Vector3(0f, 30f, 0f));
		// The collider copies the owner's rotation when it is made; as a child it follows later
		// turns.
		go.transform.rotation = owner.rotation;
		go.AddComponent<BoxCollider>().size = size;
		go.AddComponent<InputListenerHolder>().listener = listener;
		// Only objects given a receiver go on that layer and get a BeamRecieverHolder pointing at
		// it.
		if (reciever != null)
		{
			go.layer = 8;
			go.AddComponent<BeamRecieverHolder>().reciever = reciever;
		}
	}

	/// <summary>
	/// LookRotation makes the object's forward equal to facing, normalized. The ControlProxy added
	/// here listens to the collider's touches, and the receiver script is the collider's beam
	/// target.
	/// </summary>
	internal static T Receiver<T>(string name, Vector3 position, Vector3 facing, Vector3 size) where T : BeamReciever
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.transform.rotation = Quaternion.LookRotation(facing);
		ControlProxy control = go.AddComponent<ControlProxy>();
		T obj = go.AddComponent<T>();
		Collider(go.transform, control, obj, size);
		return obj;
	}

	static MirrorObject Mirror(Vector3 position, Vector3 normal)
	{
		// The mirror's box is 40 wide and 2 thick. Facing (-1,0,1) at (100,0,0), it turns a beam
		// along +X to +Z, as the first test asserts.
		MirrorObject mirror = Receiver<MirrorObject>("Mirror", position, normal, new Vector3(40f, 20f, 2f));
		// Dragging the mirror's collider turns this transform, which the drag test checks.
		mirror.GetComponent<ControlProxy>().rotateTarget = mirror.transform;
		return mirror;
	}

	/// <summary>A spotlight that shoots along facing.</summary>
	static SpotlightObject Spotlight(Vector3 position, Vector3 facing)
	{
		SpotlightObject spot = Receiver<SpotlightObject>("Spotlight", position, facing, new Vector3(20f, 20f, 20f));
		// The outlet lies 30 along facing. A spotlight at (100,0,100) facing +X has it at
		// (130,0,100).
		spot.outputPimple = Child("Pimple", spot.transform, position + facing.normalized * 30f).transform;
		// The activation and the StaticQuake clips are on two separate models, each with a clip of
		// length 1.
		spot.animModel = Model(spot.transform, "activation");
		spot.animStatic = Model(spot.transform, "StaticQuake");
		spot.uvMover = Child("UV", spot.transform).AddComponent<TextureMover>();
		return spot;
	}

	static StarController Star(Vector3 position)
	{
		GameObject go = new GameObject("Star");
		// The box is raised 30, like the receivers' colliders. A star given (50,0,0) has its
		// trigger box at (50,30,0), on the creature's path along +X.
		go.transform.position = position + new Vector3(0f, 30f, 0f);
		go.AddComponent<BoxCollider>().isTrigger = true;
		go.GetComponent<BoxCollider>().size = new Vector3(10f, 10f, 10f);
		// The star has no ControlProxy or touch collider, so it is lit by beams only.
		StarController star = go.AddComponent<StarController>();
		star.animModel = Model(go.transform, "idle", "active");
		star.actParticles = Child("Act", go.transform).AddComponent<ParticleSystem>();
		return star;
	}

	internal static void Touch(InputListener listener, float dragX = 0f)
	{
		// Each handler gets a fresh iPhoneTouch and a default RaycastHit, with no screen position
		// or raycast.
		var t = new iPhoneTouch { phase = TouchPhase.Began };
		listener.OnTouchBegan(t, new RaycastHit());
		// A nonzero dragX adds one move of that size between began and ended. For example,
		// Touch(mirror.controlProxy, 180f) swings the first test's reflection from +Z to -Z.
		if (dragX != 0f) listener.OnTouchMoved(new iPhoneTouch { phase = TouchPhase.Moved, deltaPosition = new Vector2(dragX, 0f) }, true);
		listener.OnTouchEnded(new iPhoneTouch { phase = TouchPhase.Ended });
	}

	static bool Sounding(object sender, string name)
	{
		// Reads SoundManager's private _sounds field by reflection. It maps the object that asked
		// for a sound to its sounds by name.
		var sounds = (Dictionary<object, Dictionary<string, SoundHelper>>)typeof(SoundManager)
			.GetField("_sounds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NonScriptableSingleton<SoundManager>.instance);
		Dictionary<string, SoundHelper> own;
		// The result is false both when the sender has no entry and when its entry lacks that
		// name.
		return sounds.TryGetValue(sender, out own) && own.ContainsKey(name);
	}

	static List<BeamObject> Beams()
	{
		var list = new List<BeamObject>();
		// The scene must hold an object named Beams; every beam found is a direct child of it.
		foreach (Transform t in GameObject.Find("Beams").transform) list.Add(t.GetComponent<BeamObject>());
		return list;
	}

	static Animation Anim(AnimationProxy proxy) { return proxy.GetComponent<Animation>(); }

	[Fact]
	public void AMirrorReflectsTheBeamOntoASpotlightWhichLightsUpShootsAndGoesOutWhenTheMirrorTurns()
	{
		Player player = null;
		MirrorObject mirror = null;
		SpotlightObject spot = null;
		SpotlightObject yellow = null;
		Play(0, 3, () =>
		{
			player = Creature();
			mirror = Mirror(new Vector3(100f, 0f, 0f), new Vector3(-1f, 0f, 1f));
			spot = Spotlight(new Vector3(100f, 0f, 100f), new Vector3(1f, 0f, 0f));
			yellow = Spotlight(new Vector3(250f, 0f, 100f), new Vector3(0f, 0f, 1f));
			yellow.isColorDependent = true;
			yellow.dependColor = BeamColor.COLOR1;
		});
		// Waking the creature casts its beam onto the mirror, and the reflection reaches the
		// spotlight within three frames.
		Touch(player.controlProxy);
		EngineLoop.RunFrames(3);

		BeamObject reflection = player.initialBeam.reflection;
		Assert.Equal(mirror, player.initialBeam.targetObject);
		Assert.Equal(LevelObjectState.ACTIVATED, mirror.objectState);
		Assert.Equal(new Vector3(0f, 0f, 1f), reflection.direction);
		Assert.Equal(spot, reflection.targetObject);
		Assert.Equal(LevelObjectState.ACTIVATED, spot.objectState);
		Assert.True(Anim(spot.animModel).IsPlaying("activation"));
		Assert.Equal(1f, Anim(spot.animModel)["activation"].speed);
		Assert.True(Sounding(spot, "ObjLightUp"));
		// The spotlight has only begun its activation clip, so no beam has it as source yet.
		Assert.DoesNotContain(Beams(), b => (object)b.sourceObject == spot);

		// The first activation completes: the spotlight shoots its own beam, which the yellow
		// receiver ignores.
		EngineLoop.RunFrames(20);
		BeamObject shot = Beams().Find(b => (object)b.sourceObject == spot);
		Assert.Equal(new Vector3(1f, 0f, 0f), shot.direction);
		Assert.Equal(yellow.gameObject.GetComponentInChildren<BoxCollider>(), shot.currentHitInfo.collider);
		Assert.Null(shot.targetObject.anyBeam);
		Assert.Equal(LevelObjectState.DISCOVERED, yellow.objectState);
		Assert.False(yellow.animModel.isPlaying);

		// Turning the mirror sends the reflection off: the activation is undone, the beam stays.
		Touch(mirror.controlProxy, 180f);
		EngineLoop.RunFrames(3);
		// After the 180 turn the reflection points to -Z and hits nothing. The activation clip
		// then plays backwards at speed -1, and its sound is gone within 30 frames.
		Assert.Equal(new Vector3(0f, 0f, -1f), player.initialBeam.reflection.direction);
		Assert.Null(player.initialBeam.reflection.targetObject);
		Assert.Equal(LevelObjectState.DISCOVERED, spot.objectState);
		Assert.True(Anim(spot.animModel).IsPlaying("activation"));
		Assert.Equal(-1f, Anim(spot.animModel)["activation"].speed);
		EngineLoop.RunFrames(30);
		Assert.False(Sounding(spot, "ObjLightUp"));
		Assert.Contains(Beams(), b => (object)b.sourceObject == spot);
	}

	static BudObject Bud(Vector3 position)
	{
		// Buds face -X, back toward the creature at the origin.
		return Receiver<BudObject>("Bud", position, new Vector3(-1f, 0f, 0f), new Vector3(20f, 20f, 20f));
	}

	/// <summary>Where the level's camera sees the point on the floor.</summary>
	static Vector2 Floor(float x, float z)
	{
		GameObject go = new GameObject("Floor");
		go.transform.position = new Vector3(x, 0f, z);
		// The collider gives MenuTests.ScreenOf something to locate. The object is made inactive
		// after the lookup, so later touches and beams do not meet it.
		go.AddComponent<BoxCollider>();
		Vector2 at = MenuTests.ScreenOf(go);
		go.SetActive(false);
		return at;
	}

	[Fact]
	public void AMirrorLetGoOffItStaysStillWhileTheFloorIsDragged()
	{
		Player player = null;
		MirrorObject mirror = null;
		Play(0, 3, () =>
		{
			player = Creature();
			mirror = Mirror(new Vector3(100f, 0f, 0f), new Vector3(-1f, 0f, 1f));
		});
		Touch(player.controlProxy);
		EngineLoop.RunFrames(3);
		// The drag starts on the mirror's collider and turns the mirror. The next drag starts on
		// the floor at (300,-200), away from the mirror, and must leave that rotation as it was.
		MenuTests.Drag(MenuTests.ScreenOf(mirror.transform.Find("MirrorCollider").gameObject), new Vector2(20f, 0f), 5);
		Quaternion turned = mirror.transform.rotation;
		Assert.NotEqual(Quaternion.LookRotation(new Vector3(-1f, 0f, 1f)), turned);
		MenuTests.Drag(Floor(300f, -200f), new Vector2(20f, 0f), 5);
		Assert.Equal(turned, mirror.transform.rotation);
	}

	[Fact]
	public void ABeamThroughABlackHoleGoesOnToTheBudBehindIt()
	{
		Player player = null;
		BudObject bud = null;
		Play(0, 3, () =>
		{
			player = Creature();
			// The black hole at (100,0,0) faces +Z. The beam leaves it toward the bud at
			// (100,0,100), so two beams exist: the creature's and the one from the hole.
			Receiver<BlackHoleObject>("BlackHole", new Vector3(100f, 0f, 0f), new Vector3(0f, 0f, 1f), new Vector3(20f, 20f, 20f));
			bud = Bud(new Vector3(100f, 0f, 100f));
		});
		Touch(player.controlProxy);
		EngineLoop.RunFrames(20);
		Assert.Equal(2, Beams().Count);
		Assert.Equal(bud, player.initialBeam.reflection.targetObject);
		Assert.Equal(LevelObjectState.ACTIVATED, bud.objectState);
	}

	[Fact]
	public void TouchingTheSleepingCreatureWakesItCastsItsBeamAndStartsTheTimer()
	{
		Player player = null;
		BudObject bud = null;
		Play(0, 3, () =>
		{
			player = Creature();
			bud = Bud(new Vector3(200f, 0f, 0f));
		});
		// Without a touch the creature sleeps for 30 frames: its beam object is inactive and the
		// timer stays at 0.
		EngineLoop.RunFrames(30);
		Assert.False(player.notSleeping);
		Assert.False(player.initialBeam.gameObject.activeSelf);
		Assert.Equal(0f, GameManager.instance.playTime);

		// This tap goes through the screen onto the PlayerCollider, unlike Touch, which calls the
		// proxy directly.
		MenuTests.Tap(player.transform.Find("PlayerCollider").gameObject, 0);
		Assert.True(player.notSleeping);
		Assert.True(player.playerAnimation.isPlayingNow("wakeUP"));
		// Frames 27 on finish the wake-up clip of length 1. The beam is on, the bud is lit, and
		// the timer reads 1 to one decimal.
		EngineLoop.RunFrames(27);
		Assert.True(player.initialBeam.gameObject.activeSelf);
		Assert.Equal(bud, player.initialBeam.targetObject);
		Assert.Equal(LevelObjectState.ACTIVATED, bud.objectState);
		Assert.Equal(1f, GameManager.instance.playTime, 1);
		// When the wake-up clip ends the creature idles.
		Assert.True(player.playerAnimation.isPlayingNow("idle"));
	}

	[Fact]
	public void ABeamThroughAStarLightsItAndTheCountFallsWhenTheBeamLeaves()
	{
		Player player = null;
		MirrorObject mirror = null;
		StarController onBeam = null;
		StarController onReflection = null;
		Play(0, 3, () =>
		{
			player = Creature();
			onBeam = Star(new Vector3(50f, 0f, 0f));
			mirror = Mirror(new Vector3(100f, 0f, 0f), new Vector3(-1f, 0f, 1f));
			onReflection = Star(new Vector3(100f, 0f, 60f));
		});
		var counts = new List<int>();
		// Each count the static event reports is appended in order.
		StarsManager.StarCountChanged_Event += counts.Add;
		EngineLoop.RunFrames(10);
		Assert.Equal(0, StarsManager.StarsCount);

		Touch(player.controlProxy);
		EngineLoop.RunFrames(10);
		// The star on the direct beam lights first, then the star on the reflection: 1, then 2.
		Assert.Equal(new[] { 1, 2 }, counts);
		Assert.Equal(LevelObjectState.ACTIVATED, onReflection.objectState);
		Assert.True(onReflection.animModel.isPlayingNow("active"));
		Assert.True(onReflection.actParticles.isPlaying);

		Touch(mirror.controlProxy, 180f);
		EngineLoop.RunFrames(10);
		// Turning the mirror takes the reflection off the second star. The count falls to 1, and
		// the star left is the one on the direct beam, at index 0.
		Assert.Equal(new[] { 1, 2, 1 }, counts);
		Assert.Equal(onBeam, StarsManager.GetStar(0));
		Assert.Equal(LevelObjectState.DISCOVERED, onReflection.objectState);
		Assert.False(onReflection.actParticles.isPlaying);
	}

	static GameObject PopupPrefab<T>(PopupTypes type, Action<T> setUp) where T : PopupBase
	{
		// The path ends in the enum's name, as Prefabs/Popups/WIN. Each root gets a PopupRoot
		// child with a MeshRenderer, and then the popup script that setUp fills.
		return EngineLoop.Prefab("Prefabs/Popups/" + type, root =>
		{
			Child("PopupRoot", root.transform).AddComponent<MeshRenderer>();
			setUp(root.AddComponent<T>());
		});
	}

	static TextMesh Text(string name, Transform parent) { return Child(name, parent).AddComponent<TextMesh>(); }

	static void WinPrefab()
	{
		// Sets every field the win popup writes to: its texts, the reward line, an Animation and
		// three particle systems.
		PopupPrefab<WinPopup>(PopupTypes.WIN, win =>
		{
			Transform t = win.transform;
			win.firstRowLeft = Text("RowLeft", t);
			win.firstRowRight = Text("RowRight", t);
			win.firstRowTotal = Text("RowTotal", t);
			win.secondRow = Text("SecondRow", t);
			win.textRecord = Text("Record", t);
			win.textRecordBack = Text("RecordBack", t);
			win.rewardLine = Child("RewardLine", t);
			win.animModel = win.gameObject.AddComponent<Animation>();
			win.particles = new[] { Child("S0", t).AddComponent<ParticleSystem>(), Child("S1", t).AddComponent<ParticleSystem>(), Child("S2", t).AddComponent<ParticleSystem>() };
		});
	}

	/// <summary>Wakes the creature, plays for the given frames, taps the bud and waits for the win popup.</summary>
	static WinPopup Win(Player player, BudObject bud, int frames)
	{
		Touch(player.controlProxy);
		EngineLoop.RunFrames(frames);
		Touch(bud.controlProxy);
		// Waits for the win popup with a limit of 60 and fails the test if the limit is reached
		// first.
		Assert.True(EngineLoop.RunUntil(() => NonScriptableSingleton<PopupManager>.instance.currentPopup is WinPopup, 60));
		return (WinPopup)NonScriptableSingleton<PopupManager>.instance.currentPopup;
	}

	[Fact]
	public void TappingTheLitBudWinsSavesTheResultCountsUpShowsARecordAndTheButtonsLeave()
	{
		WinPrefab();
		Player player = null;
		BudObject bud = null;
		bool starOnBeam = false;
		// The build reads starOnBeam each time the scene is built. Setting it before the replay's
		// reload puts the star at (100,0,0), on the beam between creature and bud.
		Action build = () =>
		{
			player = Creature();
			Star(starOnBeam ? new Vector3(100f, 0f, 0f) : new Vector3(100f, 0f, 100f));
			bud = Bud(new Vector3(200f, 0f, 0f));
		};
		Play(0, 0, build);

		// A blocked finish does nothing.
		bud.BlockFinish();
		Touch(player.controlProxy);
		EngineLoop.RunFrames(30);
		Touch(bud.controlProxy);
		EngineLoop.RunFrames(60);
		Assert.Null(NonScriptableSingleton<PopupManager>.instance.currentPopup);
		bud.UnblockFinish();

		// The blocked tap counted for nothing, so this second tap, after 30 more frames, wins.
		WinPopup win = Win(player, bud, 30);
		float time = GameManager.instance.playTime;
		// The play time, to one decimal, is the time saved for the level; the first play lit no
		// star.
		Assert.Equal(4f, time, 1);
		LevelStates saved = PlayerProfile.GetAllLevelsForWorld(0)[0];
		Assert.Equal(LevelState.COMPLETED, saved.levelState);
		Assert.Equal(0, saved.gotStars);
		Assert.Equal(time, saved.time);
		Assert.True(SingleScript<AchManager>.instance.IsAchievementDone("AchTutorCompleted"));
		win.Splash(); // the popup's animation event when no star was lit
		Assert.True(EngineLoop.RunUntil(() => win.firstRowTotal.text == "Total", 300));
		Assert.Equal("300", win.secondRow.text);
		EngineLoop.RunFrames(30);
		Assert.Equal("", win.textRecord.text);
		Assert.Equal(time, GameManager.instance.playTime);

		// Replay with the star lit: a better score on a completed level shows the record.
		win.OnReplay();
		starOnBeam = true;
		// _loads reaching 2 means the replay rebuilt the scene; the extra frame runs Start as Play
		// would.
		Assert.True(EngineLoop.RunUntil(() => _loads == 2 && Application.loadedLevelName == "GameScene", 120));
		EngineLoop.Frame();
		// With the star on the beam, 15 frames are enough before the tap; the saved stars rise to
		// 1.
		win = Win(player, bud, 15);
		Assert.Equal(1, PlayerProfile.GetAllLevelsForWorld(0)[0].gotStars);
		win.SplashStar(0);
		Assert.Equal("100", win.firstRowRight.text);
		Assert.True(EngineLoop.RunUntil(() => win.textRecord.text == "New record!", 300));
		Assert.Equal("400", win.secondRow.text);

		win.OnNext();
		// OnNext loads the following level, which the profile holds as world 0, level 1.
		Assert.True(EngineLoop.RunUntil(() => _loads == 3 && Application.loadedLevelName == "GameScene", 120));
		Assert.Equal(new KeyValuePair<int, int>(0, 1), PlayerProfile.currentLevel);

		// Winning the world's last level with five beams alight (four mirrors) opens the next
		// world on the map.
		for (int level = 1; level < 24; level++) PlayerProfile.CompleteLevel(0, level, 3, 10f);
		Play(0, 24, () =>
		{
			player = Creature();
			// The beam goes from the origin along +X to the first mirror, then up +Z, and so on,
			// alternating directions. It ends along +X onto the bud at (300,0,200): five beams in
			// all.
			Mirror(new Vector3(100f, 0f, 0f), new Vector3(-1f, 0f, 1f));
			Mirror(new Vector3(100f, 0f, 100f), new Vector3(1f, 0f, -1f));
			Mirror(new Vector3(200f, 0f, 100f), new Vector3(-1f, 0f, 1f));
			Mirror(new Vector3(200f, 0f, 200f), new Vector3(1f, 0f, -1f));
			bud = Bud(new Vector3(300f, 0f, 200f));
		});
		win = Win(player, bud, 15);
		Assert.True(SingleScript<AchManager>.instance.IsAchievementDone("AchBeams5"));
		Assert.False(SingleScript<AchManager>.instance.IsAchievementDone("AchBeams10"));
		win.OnMenu();
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "MenuScene", 120));
		// Back on the menu, CSCompleteWorld holds MOVE_N_OPEN and the main menu is disabled.
		Assert.Equal(OpenWorld.MOVE_N_OPEN, CSCompleteWorld.worldCompleted);
		Assert.True(MainMenuManager.isMainMenuDisabled);
	}

	[Fact]
	public void SignedInTheScoresGoToTheBoardsAtTheStartAndAWinsAchievementShowsItsBanner()
	{
		// The connection is allowed, and a board with that id is added, before the level starts.
		// The completed level 1 gives a score to send at the start.
		GooglePlayConnection.AllowConnection = true;
		GooglePlayManager service = SA_Singleton<GooglePlayManager>.Instance;
		service.LeaderBoards.Add(new GPLeaderBoard { Id = "LEADERBOARD_ID_1" });
		PlayerProfile.CompleteLevel(0, 1, 3, 10f);
		WinPrefab();
		Player player = null;
		BudObject bud = null;
		Play(0, 0, () => { player = Creature(); bud = Bud(new Vector3(200f, 0f, 0f)); });
		Assert.Contains(service.SubmittedScores, score => score.Key == "LEADERBOARD_ID_1");
		Win(player, bud, 30).OnMenu();
		// Winning the first level sends exactly one achievement, the tutorial one.
		Assert.Equal(new[] { "AchTutorCompleted" }, service.UnlockedAchievements);
		// Shown once the menu is on.
		Assert.True(EngineLoop.RunUntil(() => AchManager.instance.achievmentGui.gameObject.activeSelf, 300));
		Assert.Equal("First steps", AchManager.instance.achievmentGui.title.text);
	}

	[Fact]
	public void PauseStopsTheTimerResumeGoesOnRestartReloadsAndMenuLeaves()
	{
		PopupPrefab<PausePopup>(PopupTypes.PAUSE, p => { });
		Player player = null;
		Play(0, 3, () => player = Creature());
		Touch(player.controlProxy);
		EngineLoop.RunFrames(30);
		// While paused the GUI is hidden, and 30 frames leave the timer where it was.
		GameGUI.instance.OnPause();
		PausePopup pause = (PausePopup)NonScriptableSingleton<PopupManager>.instance.currentPopup;
		float time = GameManager.instance.playTime;
		Assert.False(GameGUI.instance.gameObject.activeSelf);
		EngineLoop.RunFrames(30);
		Assert.Equal(time, GameManager.instance.playTime);

		pause.OnResume();
		EngineLoop.RunFrames(30);
		Assert.True(GameGUI.instance.gameObject.activeSelf);
		// After resuming, 30 frames add 1 to the timer, checked to one decimal.
		Assert.Equal(time + 1f, GameManager.instance.playTime, 1);

		GameGUI.instance.OnPause();
		((PausePopup)NonScriptableSingleton<PopupManager>.instance.currentPopup).OnRestart();
		// Restart rebuilds the scene, so _loads becomes 2 and the build lambda reassigns player to
		// the new, sleeping creature.
		Assert.True(EngineLoop.RunUntil(() => _loads == 2 && Application.loadedLevelName == "GameScene", 120));
		EngineLoop.RunFrames(30);
		Assert.Equal(0f, GameManager.instance.playTime);
		Assert.False(player.notSleeping);

		GameGUI.instance.OnPause();
		((PausePopup)NonScriptableSingleton<PopupManager>.instance.currentPopup).OnMenu();
		Assert.True(EngineLoop.RunUntil(() => Application.loadedLevelName == "MenuScene", 120));
		// Leaving through the pause menu, unlike a world's last win, leaves the main menu enabled.
		Assert.False(MainMenuManager.isMainMenuDisabled);
	}

	[Fact]
	public void TheSolutionGhostIsBuiltFromTheLevelsSchemeAndShownOrHidden()
	{
		// StartGame runs first so that SolutionManager.instance exists and the ghost material is
		// registered before the level; Load then skips StartGame because a level name is set.
		StartGame();
		Material ghost = new Material();
		EngineLoop.RegisterResource("Materials/BeamGhost", ghost);
		SolutionManager solution = SolutionManager.instance;
		GameObject camera = null;
		Play(0, 0, () => camera = new GameObject("SolutionCamera"));

		// The solution for the same level is created twice in a row; the checks below must hold
		// after the second call.
		solution.CreateSolution(0, 0);
		solution.CreateSolution(0, 0);
		GameObject beam = GameObject.Find("SplineNode");
		Assert.Equal(LayerMask.NameToLayer("Ghost"), beam.layer);
		Assert.Same(ghost, beam.GetComponent<MeshRenderer>().sharedMaterial);
		Vector3[] strip = beam.GetComponent<MeshFilter>().mesh.vertices;
		// The beam ghost is a strip of four vertices.
		Assert.Equal(4, strip.Length);
		Assert.Equal(new Vector3(400f, 100f, -13.5f), strip[3]);
		GameObject creature = GameObject.Find("RectangularNode");
		Assert.Equal(LayerMask.NameToLayer("Ghost"), creature.layer);
		Assert.Equal(new Vector3(0f, 95f, 0f), creature.transform.position);
		Assert.Equal(new Vector3(1f, 0f, 0f), creature.transform.forward);
		Assert.Equal(100f, creature.transform.localScale.x);
		// The object scheme of world 0, level 0 lists the creature, three stars and the bud; world
		// 5, level 24 has an empty beam scheme.
		Assert.Equal(new[] { "PLAYER", "STAR", "STAR", "STAR", "BUD" }, Array.ConvertAll(SolutionEditor.LoadObjScheme(0, 0), o => o.objectType));
		Assert.Empty(SolutionEditor.LoadBeamScheme(5, 24));

		// The SolutionPlane prefab registered by StartGame is instantiated under the manager,
		// hence the "(Clone)" name. Enable turns it and the level's SolutionCamera on and off
		// together.
		Transform plane = solution.transform.Find("SolutionPlane(Clone)");
		solution.Enable(true);
		Assert.True(plane.gameObject.activeSelf);
		Assert.True(camera.activeSelf);
		solution.Enable(false);
		Assert.False(plane.gameObject.activeSelf);
		Assert.False(camera.activeSelf);
	}

	/// <summary>The level's firefly spawner under the firefly button; its zone is 200 x 200, 400 to the right.</summary>
	static FireflySpawner Spawner()
	{
		// Each firefly is a FireflyController with a box 40 across.
		EngineLoop.Prefab("Prefabs/Firefly", root => root.AddComponent<FireflyController>().gameObject.AddComponent<BoxCollider>().size = Vector3.one * 40f);
		FireflySpawner spawner = new GameObject("Spawner").AddComponent<FireflySpawner>();
		spawner.transform.position = new Vector3(-200f, 0f, -300f);
		BoxCollider zone = Child("Zone", spawner.transform, new Vector3(200f, 0f, -300f)).AddComponent<BoxCollider>();
		zone.size = new Vector3(200f, 10f, 200f);
		spawner.zoneCollider = zone;
		return spawner;
	}

	[Fact]
	public void TheFireflyButtonSpendsEnergyToSendAFireflyThatStaysWhereItIsLetGoOffItsZone()
	{
		FireflySpawner spawner = null;
		Play(0, 10, () => spawner = Spawner());
		// The level starts with some energy, and the GUI shows that number.
		int energy = FireflyManager.instance.energy;
		Assert.True(energy > 0);
		Assert.Equal(energy.ToString(), GameGUI.instance.fireflyEnergy.text);
		int zones = 0;
		// Counts each time the spawner reports a firefly moved onto its zone.
		spawner.MoveToZone_Event += () => zones++;

		// Pressed and dragged in one touch, the firefly follows the finger and stays off the zone.
		MenuTests.Drag(MenuTests.ScreenOf(GameGUI.instance.fireflyButton), new Vector2(50f, 0f), 4);
		FireflyController firefly = (FireflyController)UnityEngine.Object.FindObjectOfType(typeof(FireflyController));
		// The spawner is at (-200,0,-300). After a drag of 50 in 4 steps the firefly stops at
		// (0,0,-300), off the zone centred at (200,0,-300), and one unit of energy is spent.
		Assert.Equal(new Vector3(0f, 0f, -300f), firefly.transform.position);
		Assert.Equal((energy - 1).ToString(), GameGUI.instance.fireflyEnergy.text);
		Assert.Equal(energy - 1, FireflyManager.instance.energy);
		Assert.Equal(0, zones);

		// A drag elsewhere leaves it there; carried again it moves once per finger move, onto the zone.
		MenuTests.Drag(new Vector2(640f, 600f), new Vector2(40f, 0f), 3);
		Assert.Equal(new Vector3(0f, 0f, -300f), firefly.transform.position);
		MenuTests.Drag(MenuTests.ScreenOf(firefly.gameObject), new Vector2(50f, 0f), 4);
		// Carried again by a drag of 50 in 4 steps, it ends on the zone centre, and the zone event
		// fires once.
		Assert.Equal(new Vector3(200f, 0f, -300f), firefly.transform.position);
		Assert.Equal(1, zones);
	}

	[Fact]
	public void AFireflyLetGoOverItsZoneShowsTheSolutionGhost()
	{
		// The first level shows the firefly button once level 7 is done.
		PlayerProfile.CompleteLevel(0, 6, 3, 10f);
		Play(0, 0, () => Spawner());
		// A drag of 100 from the button ends over the zone. One more frame shows the solution
		// plane, and a ghost beam on the Ghost layer.
		MenuTests.Drag(MenuTests.ScreenOf(GameGUI.instance.fireflyButton), new Vector2(100f, 0f), 4);
		EngineLoop.Frame();
		Assert.True(SolutionManager.instance.transform.Find("SolutionPlane(Clone)").gameObject.activeSelf);
		Assert.Equal(LayerMask.NameToLayer("Ghost"), GameObject.Find("SplineNode").layer);
	}
}
