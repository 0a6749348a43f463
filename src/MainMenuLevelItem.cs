/*
 * A tappable level marker on the main-menu map. It shows the level number, a model for its state
 * and up to three stars, and it loads the level when pressed. Other code sets it up through
 * SetLevelState, SetStarsCount and SetLevelNameGUI. A press counts only when onTouchBegan marked
 * this item and the shared touch-end event then arrives. At that point a locked world opens the
 * unlock popup, and an open level becomes the current level and fades into the level scene.
 */
using UnityEngine;

public class MainMenuLevelItem : InputListener
{
	public MainMenuLevelItem ()
	{
	}
	
	public static GameObject selector;
	
	public GameObject starItemPrefab;
	public TextMesh textMesh;
	
	public GameObject levelInfo;
	
	public GameObject[] stateModels;
	
	public Animation anim;
	
	private LevelState _levelState;
	public LevelState levelState
	{
		get
		{
			return _levelState;
		}
	}
	
	private int _worldId;
	private int _levelId;
	
	/// <summary>
	/// Set by onTouchBegan and cleared at every touch end. Each item hears every touch end, so this
	/// flag is what ties a release to this item.
	/// </summary>
	private bool _isTouched = false;
	
	private const int MAX_STAR_COUNT = 3;
	/// <summary>
	/// Starts at 0, so calling SetStarsCount(0) on a fresh item returns early.
	/// </summary>
	private int _stars;
	
	
	void Awake ()
	{
		// Subscribes to the global touch-end event, so every level item in the scene receives
		// every release.
		SingleScript<InputManager>.instance.TouchEnded_Event += TouchEndedHandler;
	}
	
	public void SetLevelNameGUI (string name)
	{
		textMesh.text = name;
	}
	
	public void SetLevelState (LevelState state, int world, int level)
	{
		this._levelState = state;
		
		_worldId = world;
		_levelId = level;
		
		// The array is indexed by the enum's integer value, so it needs one entry per LevelState
		// in enum order. This only activates a model and leaves the others as they were.
		stateModels[(int)state].SetActive (true);
		
		if (state == LevelState.OPENED) {
			anim.Play ();
		}
	}
	
	public void SetStarsCount (int count)
	{
		// Counts outside 0..3 are ignored, and so is a count equal to the stored one.
		if (count >= 0 && count <= MAX_STAR_COUNT && count != _stars) {
					
			_stars = count;
			Transform myStarRoot = transform.parent;
			
			for (int i = 0; i < MAX_STAR_COUNT; i++) {
				// Star anchors are siblings named after this item's parent, padded to two digits.
				// A parent named "L4" gives "L4_S01", "L4_S02" and "L4_S03".
				string starRootName = myStarRoot.name + "_S" + (i + 1).ToString ("00");
				Transform starRoot = myStarRoot.Find (starRootName);
				
				if (starRoot != null) {
					// An anchor with a child already counts as holding a star, so repeated calls
					// don't duplicate stars. For count 2, S01 and S02 get a star and any star
					// under S03 is destroyed.
					if (i < count && starRoot.childCount == 0) {
						GameObject starItem = Instantiate (starItemPrefab, starRoot.position, starRoot.localRotation);
						starItem.name = starRoot.name + "_StarItem";
						starItem.transform.parent = starRoot;
					} else if (i >= count && starRoot.childCount != 0) {
						Transform starItem = starRoot.GetChild (0);
						Destroy (starItem.gameObject);	
					}
				} else {
					Debug.LogError ("Can't fing star root: " + starRootName + ", " + _worldId);	
				}
			}
		}
	}
	public int GetStarsCount ()
	{
		return _stars;
	}
	
	override protected void onTouchBegan (iPhoneTouch t, RaycastHit hitInfo, bool isReallyTouched = true)
	{
		_isTouched = isReallyTouched;
	}
	
	void TouchEndedHandler (iPhoneTouch t)
	{
		// The press is dropped if loading is forbidden or if the finger moved between began and
		// ended, which is a drag rather than a tap.
		if (_isTouched && !SingleScript<CameraController>.instance.loadingForbidden && !SingleScript<InputManager>.instance.hasMoved) {
			OnLevelItemPressed ();
		}
		
		_isTouched = false;
	}
	
	void ShooseLevelstuff ()
	{
		SingleScript<MenuGUI>.instance.Hide();
		// Input is switched off before the fade so further taps can't start a second load.
		SingleScript<InputManager>.instance.SetEnable (false);
		
		SingleScript<CameraController>.instance.UnloadWithFade (SceneType.LEVEL);
		
		SoundManager.PlaySound (this, "LevelSel");
		SoundManager.StopMusic ("Epic", true);
	}
	
	void OnLevelItemPressed ()
	{
		// A locked world always shows the unlock popup. A closed level in an available world does
		// nothing.
		if (PlayerProfile.IsWorldAvailable (_worldId)) {
			Debug.Log ("MainMenuLevelItem: world is available");
			if (_levelState != LevelState.CLOSED) {
				Debug.Log ("MainMenuLevelItem: level not closed");
				
				// set curr level
				NonScriptableSingleton<PlayerProfile>.instance.SetCurrentLevel (_worldId, _levelId);
				ShooseLevelstuff ();
			}
		} else {
			Debug.Log ("MainMenuLevelItem: unlock dialog");
			NonScriptableSingleton<PopupManager>.instance.ShowPopup (PopupTypes.UNLOCK);
		}
	}
}
