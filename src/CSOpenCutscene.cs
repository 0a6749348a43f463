/*
 * Builds and plays the intro cutscene in the menu. Awake spawns world 0, world 1, the sky and the
 * star field, sets the starting lightmaps and fade values, and places a level-item marker at each
 * level root of world 0. StartCS starts the explosion and the camera animation, then schedules
 * three things: a sound at 5.7 s, the switch to the dark look at 8 s, and the closing of the buds
 * from 9.3 s. When OnAnimEnded runs, the box collider is enabled. Releasing the mouse on it fades
 * to black and loads level (0, 0).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CSOpenCutscene : SingleScript<CSOpenCutscene>
{
	public GameObject 		cam;
	public ParticleSystem 	vzryv;
	public GameObject 		levelItemPrefab;
	public MeshRenderer 	fadeRenderer;
	public MeshRenderer 	farFadeRenderer;
	public BoxCollider 		boxCollider;
	public AnimationProxy	cameraMove;
	public Transform		lookPoint;
	public GameObject		tutor;

	/// <summary>
	/// Maps a zero-based level number to its root transform under the world model's Levels node.
	/// </summary>
	private Dictionary<int, Transform> _levelItemsRoots = new Dictionary<int, Transform>();

	private MainMenuWorldItem 	_mmItem;
	private const float 		FADE_SPEED = 1f;
	private const float 		ZOOM_SPEED = 100f;

	public bool isPlaing { get; private set; }
	public bool isFinished { get; private set; }

	private GameObject[] _levelItems;

	private Texture _t_w1_24;
	private Texture _t_w2_unavail;

	private Transform _levels;

	private MeshRenderer _skyStarsRenderer;
	private GameObject _starParticles;

	void Awake()
	{
		SoundManager.ClearSounds();
		InitialiseInstance();
		CreateScene();
		// The full-screen fade starts fully transparent; FadeDown raises its alpha.
		fadeRenderer.material.SetColor("_Color", new Color(0, 0, 0, 0));

		_levels = new GameObject("Levels1").transform;
		
		// The star field and the far fade start hidden; DefferedExplosion sets their _Trans to 1.
		farFadeRenderer.material.SetFloat("_Trans", 0);
		_skyStarsRenderer.material.SetFloat("_Trans", 0);
		ResourcesManager.instance.worldMaterials[0].SetTexture("_LightMap", Resources.Load("Textures/Shadows/w1/full") as Texture);
		ResourcesManager.instance.worldMaterials[1].SetTexture("_LightMap", Resources.Load("Textures/Shadows/w2/avail") as Texture);

		_t_w1_24 = Resources.Load("Textures/Shadows/w1/24") as Texture;
		_t_w2_unavail = Resources.Load("Textures/Shadows/w2/unavail") as Texture;

		CreateWorld();

		PopupManager.instance.ShowPopup(PopupTypes.MAIN_MENU, true);
		
	}

	void Start()
	{
		SoundManager.PlayMusic("Epic", false, true);
		InputManager.instance.SetEnable(true);

		// The Dark preset stays hidden until DefferedExplosion turns it on.
		_mmItem.qHelper.enabledPreset.Find("Dark").gameObject.SetActive(false);
	}

	void Update () 
	{
		// The camera is re-aimed every frame, so it keeps facing lookPoint while the animation
		// moves it.
		cam.transform.LookAt(lookPoint);
	}

	/// <summary>
	/// The collider only turns on in OnAnimEnded, so this click can only happen after the camera
	/// move. StopAllCoroutines cancels a pending tutorial or an unfinished bud sequence before the
	/// fade starts.
	/// </summary>
	void OnMouseUp()
	{
		InputManager.instance.SetEnable(false);
		boxCollider.enabled = false;
		StopAllCoroutines();
		tutor.SetActive(false);
		StartCoroutine(FadeDown());
		SoundManager.StopMusic("Epic", true);
		SoundManager.StopSound(this, "LastBud", true);
	}

	public void StartCS()
	{
		InputManager.instance.SetEnable(false);
		isPlaing = true;
		vzryv.Play();

		// The first bud closes at 9.3 s and the rest follow every 0.5 s.
		StartCoroutine(BudsShut(9.3f, 0.5f));
		StartCoroutine(DefferedRun(5.7f, DefferedSound));
		StartCoroutine(DefferedRun(8f, DefferedExplosion));

		MoveCam();
 	}

	private void CreateScene()
	{
		string path = MainMenuManager.GetPath();

		GameObject world = Instantiate(Resources.Load(path + "w_0"), Vector3.zero, Quaternion.identity) as GameObject;
		_mmItem = world.GetComponent<MainMenuWorldItem>();

		Instantiate(Resources.Load(path + "w_1"), new Vector3(-761, 0, 0), Quaternion.identity);
		GameObject skyStars = Instantiate(Resources.Load(path + "sky"), new Vector3(857, 121, -4806), Quaternion.Euler(270, 0, 0)) as GameObject;
		skyStars.transform.localScale = Vector3.one * 2.6f;

		GameObject stars = Instantiate(Resources.Load(path + "stars"), new Vector3(3787, 173, -15671), Quaternion.Euler(0, 341, 0)) as GameObject;
		stars.transform.localScale = Vector3.one * 26f;

		_skyStarsRenderer = stars.GetComponent<Renderer>() as MeshRenderer;

		_starParticles = stars.transform.GetChild(0).gameObject;
	}

	private void CreateWorld()
	{
		Transform oldLevels = _mmItem.modelTransfom.Find("Levels");
		foreach (Transform child in oldLevels)
		{
			// The first character of the child's name is dropped and the rest parsed, so a
			// remainder of "5" gives key 4. A non-numeric remainder makes int.Parse throw, and a
			// repeated number makes Add throw.
			int numberInWorld = int.Parse(child.name.Remove(0, 1)) - 1;
			_levelItemsRoots.Add(numberInWorld, child);
		}
		// The array is sized by child count, so every parsed key must fall within 0 to count - 1.
		_levelItems = new GameObject[oldLevels.childCount];
		foreach (int i in _levelItemsRoots.Keys)
		{
			_levelItems[i] = Instantiate(levelItemPrefab, _levelItemsRoots[i].position, Quaternion.identity);
			// An item is named one less than its key, for example key 24 becomes "23";
			// CSOpenHelper uses that name to find its lightmap.
			_levelItems[i].name = (i - 1).ToString();

			_levelItems[i].transform.parent = _levels;
		}
	}

	private void MoveCam()
	{
		cameraMove.playClip("Take 001");
	}

	private void OnAnimEnded()
	{
		boxCollider.enabled = true;
		isPlaing = false;
		isFinished =  true;
		InputManager.instance.SetEnable(true);
		StartCoroutine(DefferedRun(1.5f, DefferedTutor));
	}

	/// <summary>
	/// Plays at 5.7 s after StartCS.
	/// </summary>
	private void DefferedSound()
	{
		SoundManager.PlaySound("SunOff", false);
	}

	private void DefferedTutor()
	{
		tutor.SetActive(true);
	}

	/// <summary>
	/// Switches the menu to its dark state at 8 s: swaps presets, shows the sky layers and star
	/// particles, and puts on the darkened lightmaps loaded in Awake.
	/// </summary>
	private void DefferedExplosion()
	{
		_mmItem.qHelper.enabledPreset.Find("Dark").gameObject.SetActive(true);
		_mmItem.qHelper.enabledPreset.Find("Light").gameObject.SetActive(false);
		farFadeRenderer.material.SetFloat("_Trans", 1);
		_skyStarsRenderer.material.SetFloat("_Trans", 1);
		_starParticles.SetActive(true);
		ResourcesManager.instance.worldMaterials[0].SetTexture("_LightMap", _t_w1_24);
		ResourcesManager.instance.worldMaterials[1].SetTexture("_LightMap", _t_w2_unavail);

		
	}

	private IEnumerator DefferedRun(float delay, System.Action func)
	{
		yield return new WaitForSeconds(delay);
		func();
	}

	private IEnumerator BudsShut(float startTime, float interval)
	{
		yield return new WaitForSeconds(startTime);

		// Closes items 24 down to 1, which needs at least 25 items; the last of these starts at
		// 9.3 + 23 × 0.5 = 20.8 s.
		int levelNum = 24;

		while (levelNum > 0)
		{
			_levelItems[levelNum].GetComponent<CSOpenHelper>().anim.playClip("close");
			yield return new WaitForSeconds(interval);
			levelNum--;
		}

		// levelNum is 0 here, so this waits for item 1's close to finish before item 0 pulses and
		// the looping bud sound starts.
		while (_levelItems[levelNum + 1].GetComponent<CSOpenHelper>().anim.isPlaying)
		{
			yield return null;
		}

		_levelItems[levelNum].GetComponent<CSOpenHelper>().anim.playClip("pulse", 2, AnimPlayMode.FORWARD);
		SoundManager.PlaySound(this, "LastBud", true);
	}

	private IEnumerator FadeDown()
	{
		fadeRenderer.gameObject.SetActive(true);
		// At FADE_SPEED 1 the fade takes about one second; alpha is raised after each frame, and
		// full black is set before the scene loads.
		float alfa = 0;
		while (true)
		{
			if (alfa < 1f)
			{
				fadeRenderer.material.SetColor("_Color", new Color(0, 0, 0, alfa));
				yield return null;
			}
			else
			{
				fadeRenderer.material.SetColor("_Color", new Color(0, 0, 0, 1f));
				// Level (0, 0) is chosen before the level scene loads.
				NonScriptableSingleton<PlayerProfile>.instance.SetCurrentLevel(0,0);
				SceneLoader.LoadScene(SceneType.LEVEL);
				break;
			}
			alfa += Time.deltaTime * FADE_SPEED;
		}
	}

	/// <summary>
	/// Mirror of FadeDown: starts opaque, lowers the alpha every frame and hides the renderer once
	/// it reaches zero.
	/// </summary>
	private IEnumerator FadeUp()
	{
		float alfa = 1f;
		fadeRenderer.material.SetColor("_Color", new Color(0, 0, 0, alfa));
		while (true)
		{
			if (alfa > 0)
			{
				fadeRenderer.material.SetColor("_Color", new Color(0, 0, 0, alfa));
				yield return null;
			}
			else
			{
				fadeRenderer.gameObject.SetActive(false);
				break;
			}
			alfa -= Time.deltaTime * FADE_SPEED;
		}
	}
}
