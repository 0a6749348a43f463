/*
 * Runs the main-menu sequence that follows finishing a world. SetStart stores a static flag before
 * the menu loads, and Start reads it to pick one of two paths: a sun-birth effect that ends in a
 * completion popup, or a camera scroll to the next world. MoveToWorld moves the current world
 * number forward. It then starts Move, which flies the camera straight to the first level of an
 * unlocked world, or MoveToNext, which slides along X to a locked world's remoteness point. Both
 * coroutines set the shared _needFade once, before their loops, and it decides whether sky and
 * scenery darken as the scroll goes on.
 */
using UnityEngine;
using System.Collections;

public class CSCompleteWorld : SingleScript<CSCompleteWorld>
{
	/// <summary>
	/// Static, so it outlives this component across scene loads. MoveToWorld resets it to NONE, so
	/// a given SetStart value plays once.
	/// </summary>
	public static OpenWorld  worldCompleted { get; private set; }

	public	Transform		cam;

	/// <summary>
	/// Scroll speed in world units per second, shared by both camera coroutines; at 30 fps a frame
	/// moves the camera about 20 units.
	/// </summary>
	private const float 	WORLD_SCROLL_SPEED = 600;
	/// <summary>
	/// Set at the start of Move or MoveToNext; while false, UpdateSkyFadeRoutine leaves the sky and
	/// scenery fade untouched.
	/// </summary>
	private bool		 	_needFade;

	private GameObject		_sunBorn;

	void Awake()
	{
		InitialiseInstance();
		// The menu stays hidden for either cutscene path; the scroll coroutines or the last-world
		// branch of MoveToWorld show it again.
		if (worldCompleted != OpenWorld.NONE)
		{
			MenuGUI.instance.Hide();
		}
	}

	void Start()
	{
		if (worldCompleted == OpenWorld.MOVE_N_OPEN)
		{
			// The scene starts dark so that BornThenPopUp can switch it to the light values when
			// the sun appears.
			ResourcesManager.instance.SetCSLightmap(PlayerProfile.currentLevel.Key);
			CameraController.instance.SetSkyFade(CameraController.SKY_DARK_VALUE);
			CameraController.instance.SetStuffFade(CameraController.STUFF_DARK_VALUE);
			// A current-level key of 5 or more is treated as the last world and gets the
			// whole-game popup instead.
			if(PlayerProfile.currentLevel.Key < 5)
			{
				StartCoroutine(BornThenPopUp(PopupTypes.COMPLETE));
			}
			else
			{
				StartCoroutine(BornThenPopUp(PopupTypes.COMPLETE_GAME));
			}
		}
		else if (worldCompleted == OpenWorld.JUST_MOVE)
		{
			// Waits one second before scrolling.
			MoveToWorld(1);
		}
	}
	
	/// <summary>
	/// A time of zero or less (the default -1) starts the scroll on the next frame with no wait.
	/// </summary>
	public void MoveToWorld(float time = -1)
	{
		worldCompleted = OpenWorld.NONE;

		// Below 5 there is a next world to advance to; at 5 the camera is set up in place and
		// control goes back to the player at once.
		if (MainMenuManager.instance.currentWorldNum < 5)
		{
			MainMenuManager.instance.SetCurrentWorld(MainMenuManager.instance.currentWorldNum + 1);
			
			if (PlayerProfile.IsWorldUnlocked(MainMenuManager.instance.currentWorldNum))
			{
				StartCoroutine(Move(time));
			}
			else
			{
				StartCoroutine(MoveToNext(time));
			}
		}
		else
		{
			CameraController.instance.SetUp(false);
			MainMenuManager.instance.SwitchWorldsParticles();

			InputManager.instance.SetEnable(true);
			MenuGUI.instance.Show();
		}
	}

	public static void SetStart(OpenWorld value)
	{
		worldCompleted = value;
	}

	private void UpdateSkyFadeRoutine(float factor)
	{
		if (_needFade)
		{
			CameraController.instance.SetSkyFade(Mathf.Lerp(CameraController.SKY_LIGHT_VALUE, CameraController.SKY_DARK_VALUE, factor));
			CameraController.instance.SetStuffFade(Mathf.Lerp(CameraController.STUFF_LIGHT_VALUE, CameraController.STUFF_DARK_VALUE, factor));
		}
	}

	private IEnumerator Move(float time)
	{
		if (time > 0)
		{
			yield return new WaitForSeconds(time);
		}

		MainMenuWorldItem curWorld = MainMenuManager.instance.currentWorld;
		int worldNumber = curWorld.number;

		// Darkens only when leaving a full world for one that is not full; for example, arriving
		// at world 3 fades if world 2 is full and world 3 is not.
		_needFade = PlayerProfile.IsWorldFull(worldNumber - 1) && !PlayerProfile.IsWorldFull(worldNumber);

		Vector3 oldPos = cam.position;
		Vector3 target = curWorld[0].transform.position;
		// Only X and Y come from the level; depth is always the maximum-zoom Z.
		target.z = CameraController.Z_POS_ZOOM_MAX;
		Vector3 dir = (target - oldPos);
		float totalLen = dir.magnitude;
		dir.Normalize();

		while (true)
		{
			// Steps a fixed distance per frame along the normalised direction, so the travel time
			// grows with totalLen.
			Vector3 curPos = cam.position + dir * WORLD_SCROLL_SPEED * Time.deltaTime;

			float curLen = Vector3.Distance(curPos, oldPos);

			// The factor curLen / totalLen stays below 1 here; on the frame that would overshoot,
			// the else branch snaps the camera exactly to the target.
			if (curLen < totalLen)
			{
				cam.position = curPos;

				UpdateSkyFadeRoutine(curLen / totalLen);
			}
			else
			{
				cam.position = target;
				UpdateSkyFadeRoutine(1);

				// Once the world is full, the current level is moved to level 0 of the newly shown
				// world before its level markers are switched.
				if (PlayerProfile.isCurrentWorldFull)
				{
					NonScriptableSingleton<PlayerProfile>.instance.SetCurrentLevel(worldNumber, 0);
				}
				curWorld.prev.SwitchLevelsOff();
				curWorld.SwitchLevelsOn();
				

				CameraController.instance.SetUp(true);

				InputManager.instance.SetEnable(true);
				MenuGUI.instance.Show();
				break;
			}
			yield return null;
		}
	}

	private IEnumerator MoveToNext(float time)
	{
		if (time > 0)
		{
			yield return new WaitForSeconds(time);
		}

		int worldNumber = MainMenuManager.instance.currentWorldNum;
		
		_needFade = PlayerProfile.IsWorldFull(worldNumber - 1) && !PlayerProfile.IsWorldFull(worldNumber);
		
		MenuGUI.instance.Hide();

		// Only X changes while this loop runs; Y and Z keep their starting values until the final
		// snap to the full remoteness vector.
		float dist = Mathf.Abs(MainMenuManager.instance.currentWorld.remoteness.x - cam.position.x);
		float startPosX = cam.position.x;
		float newPosX = startPosX;

		float shift;

		// The sign of shift makes the scroll go toward the target whichever side of it the camera
		// starts on.
		if (cam.position.x > MainMenuManager.instance.currentWorld.remoteness.x)
		{
			shift = -WORLD_SCROLL_SPEED;
		}
		else
		{
			shift = WORLD_SCROLL_SPEED;
		}
		while (true)
		{
			newPosX += shift * Time.deltaTime;
			float curDist = Mathf.Abs(newPosX - startPosX);
			if (curDist < dist)
			{
				cam.position = new Vector3(newPosX, cam.position.y, cam.position.z);
				UpdateSkyFadeRoutine(curDist / dist);
			}
			else
			{
				cam.position = MainMenuManager.instance.currentWorld.remoteness;
				// Level markers are swapped only for a full world here, whereas Move always swaps
				// them.
				if (PlayerProfile.isCurrentWorldFull)
				{
					MainMenuManager.instance.currentWorld.prev.SwitchLevelsOff();
					MainMenuManager.instance.currentWorld.SwitchLevelsOn();
				}
				CameraController.instance.SetUp(false);
				InputManager.instance.SetEnable(true);
				MenuGUI.instance.Show();
				break;
			}
			yield return null;
		}
	}

	private IEnumerator BornThenPopUp(PopupTypes popupType)
	{
		// The SunBorn effect spawns on the current world's main sun; the 3.1 s wait lets it build
		// up before the lighting changes.
		_sunBorn = Instantiate(Resources.Load("Prefabs/SunBorn"), MainMenuManager.instance.currentWorld.mainSun.transform.position, Quaternion.identity) as GameObject;
		ParticleSystem sunBorn = _sunBorn.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>();
		yield return new WaitForSeconds(3.1f);

		SoundManager.PlaySound("SunBorn", false);
		ResourcesManager.instance.UpdateLigthmap();
		CameraController.instance.SetSkyFade(CameraController.SKY_LIGHT_VALUE);
		CameraController.instance.SetStuffFade(CameraController.STUFF_LIGHT_VALUE);
		MainMenuManager.instance.currentWorld.mainSun.SetActive(true);

		// Waits for the first child's particle system to stop before destroying the whole effect.
		while (sunBorn.isPlaying)
		{
			yield return null;
		}
		Destroy(_sunBorn);

		// Brings every world's main sun into line with its full state before the popup appears one
		// second later.
		for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++)
		{
			MainMenuManager.instance[i].mainSun.SetActive(PlayerProfile.IsWorldFull(i));
		}
		yield return new WaitForSeconds(1);
		PopupManager.instance.ShowPopup(popupType, true);
	}
}
