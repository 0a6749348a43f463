/*
 * One world island on the menu map. The manager calls ConfigureWorld, which records the index and
 * collects the level anchors under the model's "Levels" child. It then instantiates a level item
 * and any firefly at each anchor, picks the light or dark preset and the sun, and spawns a lock if
 * the world is locked. SetLevelState then fills in each item's state model, stars and label, and
 * tracks the last opened level. Afterwards the manager toggles particles, level colliders and lock
 * visibility. The item also exposes fixed camera bounds and far and near positions on its x.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainMenuWorldItem : CustomBehaviour
{	
	public Transform modelTransfom;
	
	public GameObject mainSun;
	public QualityHelper qHelper;
	
    public GameObject disObject;
	
	public MeshRenderer[] fadeRenderrer;
	
	public int number { get; private set; }
	
	public MainMenuWorldItem next { get; private set; }
	public MainMenuWorldItem prev { get; private set; }
	
	public CameraBounds bounds { get; private set; }
	
	/// <summary>
	/// Index of the last level that SetLevelState saw as OPENED. It stays 0 if none was.
	/// </summary>
	public int openedLevel { get; private set; }
	
	private MainMenuLevelItem[] _levelItems;
	/// <summary>
	/// ParseWorld appends to this list, so anchors would accumulate over repeated calls.
	/// CreateLevels reads only the first LEVEL_PER_WORLD_AMOUNT entries.
	/// </summary>
	private List<Transform> _levelItemsRoots = new List<Transform>();
	
	public MainMenuLevelItem this [int index]
	{
		get
		{
			return _levelItems [index];
		}
	}
	
	public MainMenuLevelItem[] levelItems
	{
		get
		{
			return _levelItems;
		}
	}
	
	public LockGUI lockScript {get; private set;}
	
    public Vector3 remoteness
    { 
        get
        {
            return  new Vector3(transform.position.x, CameraController.Y_POS_REMOTENESS, CameraController.Z_POS_REMOTENESS);
        }
    }

    public Vector3 proximity
    {
        get
        {
            return  new Vector3(transform.position.x, 0, CameraController.Z_POS_ZOOM_MAX); 
        }
    }
 
	void Awake ()
	{
		// Bounds are centred on the world's x with 237 on each side, and left is the larger value.
		// A world at x -761.5 gets left -524.5 and right -998.5, while top and bottom are fixed.
		bounds = new CameraBounds ()
		{
			left = transform.position.x + 237,
			right = transform.position.x - 237,
			top = 170,
			bottom = -150
		};
	}
	
	public void SetNext (MainMenuWorldItem nextWorld)
	{
		next = nextWorld;
	}
	
	public void SetPrev (MainMenuWorldItem prevWorld)
	{
		prev = prevWorld;
	}
	
	private void ParseWorld ()
	{
		Transform levelsRoot = modelTransfom.Find ("Levels");

        // Enumerating a Transform yields its direct children in hierarchy order, and that order
        // decides which anchor gets which level index.
        foreach (Transform t in levelsRoot)
        {
            _levelItemsRoots.Add(t);    
        }
    }

	private void CreateLevels ()
	{
		_levelItems = new MainMenuLevelItem[PlayerProfile.LEVEL_PER_WORLD_AMOUNT];
		string path = MainMenuManager.GetPath();
		for (int i = 0; i < PlayerProfile.LEVEL_PER_WORLD_AMOUNT; i++) {
			string objectName = "LevelItem_" + (i + 1);
			
			// Needs at least LEVEL_PER_WORLD_AMOUNT children under "Levels".
			Vector3 levelPosition = _levelItemsRoots [i].position;
			
			GameObject levelObject = Instantiate (Resources.Load(path + "level"), levelPosition, Quaternion.identity) as GameObject;
			_levelItems [i] = levelObject.GetComponent<MainMenuLevelItem> ();
			
			_levelItems [i].name = objectName;
			// Parenting to the anchor matters because SetStarsCount finds star anchors by the
			// parent's name.
			_levelItems [i].transform.parent = _levelItemsRoots [i];
			
			// A firefly spawns for each non-closed level whose fly isn't harvested. Parenting it
			// to the level item makes it hide along with the item.
			if (NonScriptableSingleton<PlayerProfile>.instance[number][i].levelState != LevelState.CLOSED &&
				!NonScriptableSingleton<PlayerProfile>.instance[number][i].flyHarvested)
			{
				GameObject flyObject = Instantiate (Resources.Load("Prefabs/Fly"), levelPosition, Quaternion.identity) as GameObject;
				flyObject.transform.parent = _levelItems [i].transform;
			}	
		}
	}
	
	public void ConfigureWorld (int wNumber)
	{
		number = wNumber;
		
		ParseWorld ();
		CreateLevels ();
		
		mainSun.SetActive (PlayerProfile.IsWorldFull(wNumber) && CSCompleteWorld.worldCompleted == OpenWorld.NONE);
        
        // A full world hides the "Dark" preset child, and any other world hides "Light".
        if (PlayerProfile.IsWorldFull(wNumber))
            qHelper.enabledPreset.Find("Dark").gameObject.SetActive(false);
        else
            qHelper.enabledPreset.Find("Light").gameObject.SetActive(false);
		
		// spawn lock
		if (number > 0 && !PlayerProfile.IsWorldUnlocked (number)) {
			// Reads its own position through the manager's indexer, so the manager's array must
			// already hold this item.
			Vector3 lockPos = new Vector3 (SingleScript<MainMenuManager>.instance [number].remoteness.x, 0, 500);
            lockScript = (Instantiate(Resources.Load("Prefabs/Locks/Lock"), lockPos, Quaternion.identity) as GameObject).GetComponent<LockGUI>();
            lockScript.SetUp(number);
		}
	}
	
	public void SetLevelState (int levelNum, LevelState state, int starsCount)
	{
		if (_levelItems [levelNum] != null) {
			_levelItems [levelNum].SetLevelState (state, number, levelNum);
			_levelItems [levelNum].SetStarsCount (starsCount);
			
			if (state != LevelState.CLOSED) {
				if (state == LevelState.OPENED) {
					openedLevel = levelNum;
				}
				// The label is 1-based, so level index 0 shows "1".
				_levelItems [levelNum].SetLevelNameGUI ((levelNum + 1).ToString ());
			} else {
				_levelItems [levelNum].levelInfo.SetActive (false);
			}
		}
	}
	
	public void SwitchLevelsOn ()
	{
		for (int i = 0; i < PlayerProfile.LEVEL_PER_WORLD_AMOUNT; i++) {
			// Only non-closed levels are re-enabled. Closed levels are left untouched.
			if (NonScriptableSingleton<PlayerProfile>.instance[number][i].levelState != LevelState.CLOSED) {
				_levelItems [i].collider.enabled = true;
				_levelItems [i].levelInfo.SetActive (true);
			}
		}
	}
	
	public void SwitchLevelsOff ()
	{
		for (int i = 0; i < PlayerProfile.LEVEL_PER_WORLD_AMOUNT; i++) {
			_levelItems [i].collider.enabled = false;
			_levelItems [i].levelInfo.SetActive (false);
		}
	}
	
	public void SetLockVisible (bool val)
	{
		if (lockScript != null) {
			lockScript.gameObject.SetActive (val);
		}
	}
	
	public void LockWasDestroyed ()
	{
		// Clearing the reference makes SetLockVisible skip this world from now on.
		lockScript = null;
	}
	
	public void SwitchParticles (bool val)
	{
        qHelper.enabledPreset.gameObject.SetActive(val);

        mainSun.SetActive(val && PlayerProfile.IsWorldFull(number) && CSCompleteWorld.worldCompleted == OpenWorld.NONE);
       
        for (int i = 0; i < PlayerProfile.LEVEL_PER_WORLD_AMOUNT; i++)
        {
            _levelItems [i].gameObject.SetActive (val);
        }
	}
	
	public void SetStuffFade (float value)
	{
		for (int i = 0; i < fadeRenderrer.Length; i++) {
			// Setting the value on sharedMaterial changes every renderer that uses the same
			// material, not only this world's renderers.
			fadeRenderrer [i].sharedMaterial.SetFloat ("_Val", value);
		}	
	}
}
