/*
 * Builds the main-menu world map and decides where it opens. Awake first instantiates the world
 * prefabs in a row along x, plus the sky and star backdrop. It then fills every world from the
 * player profile and chooses the current world. CreateScene must run before
 * LoadProgressFromProfile, because SetProgress configures the items it fills in. Two static flags
 * carry state across scene loads. isMainMenuDisabled chooses between the main-menu popup and the
 * level-select GUI, and _needBehold skips the current-level reset and can raise the hoard popup.
 * SetCurrentWorld keeps only the current world clickable and shows particles for it and its
 * neighbours.
 */
using System.Collections;
using UnityEngine;

using Random = UnityEngine.Random;

public class MainMenuManager : SingleScript<MainMenuManager>
{
	/// <summary>
	/// SetNext below names the last world by the literal 5, so it must match this length.
	/// </summary>
	private MainMenuWorldItem[] _worldItems = new MainMenuWorldItem[PlayerProfile.WORLDS_AMOUNT];
	
	public MainMenuWorldItem this [int index]
	{
		get
		{
			return _worldItems [index];
		}
	}
	
	/// <summary>
	/// A public GetEnumerator lets callers use foreach over the manager, which yields worlds in
	/// index order.
	/// </summary>
	public IEnumerator GetEnumerator ()
	{
		for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++) {
			yield return _worldItems [i];
		}
	}
	
	/// <summary>
	/// Static, so it keeps its value across scene reloads. The default of false means the first
	/// load shows the main-menu popup.
	/// </summary>
	public static bool isMainMenuDisabled {get; private set;}
	
	private int _curWorldNum;
	public int currentWorldNum
	{
		get
		{
			return _curWorldNum;
		}
	}
	
	public MainMenuWorldItem currentWorld
	{
		get
		{
			return _worldItems [_curWorldNum];
		}
	}
	
	public MainMenuWorldItem lastWorld
	{
		get
		{
			return _worldItems [_worldItems.Length - 1];
		}
	}
	
	private void Awake ()
	{
		InitialiseInstance ();
		
		CreateScene ();
		LoadProgressFromProfile ();
		
		// When returning to level select, the GUI appears only if no world-completion sequence is
		// pending and no behold is pending. The analytics value is the 1-based world number.
		if (isMainMenuDisabled) {
            if (CSCompleteWorld.worldCompleted == OpenWorld.NONE)
            {
                if (!_needBehold)
                    SingleScript<MenuGUI>.instance.Show();
                AnalyticsManager.LogEventWithArgs("Go to level select menu", new System.Collections.Generic.Dictionary<string, string>{{"TREE_NAME: ", (SingleScript<MainMenuManager>.instance.currentWorldNum + 1).ToString()}});
            }
		}
		else
		{
			NonScriptableSingleton<PopupManager>.instance.ShowPopup (PopupTypes.MAIN_MENU, false);
		}
		SoundManager.PlayMusic ("Epic", false, true);
	}
	
	private void OnDestroy()
	{
		_needBehold = false;
	}

	public void LoadProgressFromProfile ()
	{
		SetProgress ();
		
		// True only when the camera should be placed on one specific level rather than the world
		// view.
		bool isSet = false;
		if (CSCompleteWorld.worldCompleted == OpenWorld.NONE) {
			if (!_needBehold) {
                // On the first entry, the previous scene type is the default value, and the
                // current level becomes level 0 of the last available world.
                if (SceneLoader.prevSceneType == default(SceneType))
                {
                    NonScriptableSingleton<PlayerProfile>.instance.SetCurrentLevel(PlayerProfile.lastAvailWorld, 0);
                }
                else if (!PlayerProfile.isCurrentWorldCompleted)
				{
					// Points at the first level after the completed ones. With 3 levels completed,
					// the level index becomes 3, the fourth level.
					NonScriptableSingleton<PlayerProfile>.instance.SetCurrentLevel (PlayerProfile.currentLevel.Key, PlayerProfile.completedLevelsForCurrentWorld.Length);
					isSet = true;
				}
			}
			// look at curr world
			SetCurrentWorld (PlayerProfile.currentLevel.Key);
			// hide other world levels
			SwitchWorldLevels (false);
			
			// The hoard popup appears only in behold mode and only when energy is below the
			// purchase cost.
			if (_needBehold && NonScriptableSingleton<FireflyManager>.instance.energy < PlayerProfile.FIREFLIES_TO_BUY) {
				NonScriptableSingleton<PopupManager>.instance.ShowPopup (PopupTypes.HOARD);
			}
		} else {
			SetCurrentWorld (PlayerProfile.currentLevel.Key);
			// During a world-completion sequence, every world's levels are switched off, including
			// those of the current world.
			SwitchWorldLevels (true);
		}
		
		if (isSet) {
			SingleScript<CameraController>.instance.SetUp (PlayerProfile.currentLevel.Key, PlayerProfile.currentLevel.Value);
		} else {
			SingleScript<CameraController>.instance.SetUp (false);
		}
	}
	
	public void SetCurrentWorld (int index)
	{
		// The old world's collider is disabled before the index changes. Because _curWorldNum
		// starts at 0, the first call disables world 0 and then enables the new one.
		_worldItems [_curWorldNum].collider.enabled = false;
		
		_curWorldNum = index;
		
		_worldItems [_curWorldNum].collider.enabled = true;
		
		SwitchWorldsParticles ();
	}
	
	public void SwitchWorldsParticles ()
	{
		for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++) {
			// With current world 2, worlds 1, 2 and 3 get particles and all others are switched
			// off. At the ends, the out-of-range neighbour matches no index.
			bool val = (i == _curWorldNum) || (i == _curWorldNum - 1) || (i == _curWorldNum + 1);
			_worldItems [i].SwitchParticles (val);
		}
	}
	
	public static void EnableMainMenuOnLoad (bool value)
	{
		// Stored inverted, so EnableMainMenuOnLoad(false) makes the next Awake skip the main-menu
		// popup.
		isMainMenuDisabled = !value;
	}

	public static string GetPath()
	{
		if (Platform.hardwareLevel == HardwareLevel.LOW)
			return @"Prefabs/MenuLow/";			
		else
			return @"Prefabs/MenuNorm/";
	}
	
	private void CreateScene ()
	{
		// One x offset per world index. The resource names follow the index, so index 2 loads path
		// + "w_2".
		float[] xCoords = {0.0f, -761.5f, -1497.8f, -2238.0f, -3020.0f, -4200.0f};
		string path = GetPath();
		for (int i = 0; i < _worldItems.Length; i++) {
			GameObject wObject = Instantiate (Resources.Load(path + "w_" + i), new Vector3 (xCoords [i], 0, 0), Quaternion.identity) as GameObject;
			
			_worldItems [i] = wObject.GetComponent<MainMenuWorldItem> ();
		}
		Instantiate (Resources.Load(path + "sky"), new Vector3(0, 121, -3547),Quaternion.Euler(270, 0, 0));
		GameObject stars = Instantiate (Resources.Load(path + "stars"), new Vector3(-375, 1586, -18484),Quaternion.identity) as GameObject;
        // The camera receives the stars renderer and the prefab's first child as the comets, so
        // the stars prefab needs at least one child.
        SingleScript<CameraController>.instance.skyStarsRenderer = stars.GetComponent<Renderer>() as MeshRenderer;
        SingleScript<CameraController>.instance.comets = stars.transform.GetChild(0).gameObject;
    }
	
    private void SetProgress()
    {
        for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++)
        {
            // ConfigureWorld creates the level items, so it must run before SetLevelState touches
            // them.
            _worldItems[i].ConfigureWorld(i);
            
            _worldItems[i].SetNext(i < 5 ? _worldItems[i + 1] : null);
            _worldItems[i].SetPrev(i > 0 ? _worldItems[i - 1] : null);

            // Level j in the profile array maps to level item j in world i.
            LevelStates[] levels = NonScriptableSingleton<PlayerProfile>.instance[i];

            for (int j = 0; j < levels.Length; j++)
            {
                LevelState state = levels[j].levelState;
                int starsCount = levels[j].gotStars;
                _worldItems[i].SetLevelState(j, state, starsCount);
            }
        }
    }

    private void SwitchWorldLevels(bool all = false)
    {
        for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++)
        {
            if (all || i != _curWorldNum)
            {
                _worldItems[i].SwitchLevelsOff();
            }
        }
    }

    public void SetVisibleLocksInWorlds(bool val)
    {
        for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++)
        {
            _worldItems[i].SetLockVisible(val);
        }
    }

    /// <summary>
    /// Static, so it survives scene loads until SetBehold sets it or OnDestroy clears it.
    /// </summary>
    private static bool _needBehold;
	
	public static void SetBehold ()
	{
		_needBehold = true;
	}
}
