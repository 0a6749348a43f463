using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a level: its timer, pause, completion and the results the win popup shows. Tapping the
/// lit bud whose finish is not blocked completes the level: the timer stops, the stars are fixed,
/// LevelComplete_Event goes out and the WIN popup (which records the result) opens shortly after.
/// What the popup compares with (the level's state, the world's completion and whether its stars
/// were enough) is kept as it was when the level began.
/// </summary>
public class GameManager : SingleScript<GameManager> {
	/// <summary>
	/// Seconds between the finish and the win popup, for the bud's finish to be seen.
	/// </summary>
	private const float WIN_POPUP_DELAY = 1f;
	/// <summary>
	/// The fade before a scene change takes 1 / FADE_SPEED seconds.
	/// </summary>
	private const float FADE_SPEED = 2f;

	public event System.Action LevelComplete_Event;

	private float _playTime;
	private bool _isCounting;
	private bool _isPaused;
	private bool _isFinished;
	private bool _isUnloading;

	private LevelState _cachedLevelState;
	private bool _wasComleted;
	private bool _wasEnough;

	private string _starsTxt;
	private string _timeTxt;
	private string _totalTxt;
	private string _recordTxt;

	private BudObject _bud;

	public float playTime { get { return _playTime; } }

	public bool wasComleted { get { return _wasComleted; } }

	public bool wasEnough { get { return _wasEnough; } }

	public LevelState cachedLevelState { get { return _cachedLevelState; } }

	public string starsTxt { get { return _starsTxt; } }

	public string timeTxt { get { return _timeTxt; } }

	public string totalTxt { get { return _totalTxt; } }

	public string recordTxt { get { return _recordTxt; } }

	void Awake() {
		InitialiseInstance();
		_cachedLevelState = PlayerProfile.currentLevelStatus.levelState;
		_wasComleted = PlayerProfile.isCurrentWorldCompleted;
		_wasEnough = PlayerProfile.starsEnoughForCurrentWorld;
		UpdateTexts();
		LocaleManager.LanguageChange_Event += UpdateTexts;
	}

	void OnDestroy() {
		LocaleManager.LanguageChange_Event -= UpdateTexts;
		if (_bud != null) {
			_bud.TapEvent -= BudTapHandler;
		}
	}

	void Update() {
		// The bud may be hidden while the level starts (the first level's cut-scene), so it is
		// looked for until it is there.
		if (_bud == null) {
			_bud = FindObjectOfType(typeof(BudObject)) as BudObject;
			if (_bud != null) {
				_bud.TapEvent += BudTapHandler;
			}
		}
		if (_isCounting && !_isPaused) {
			_playTime += Time.deltaTime;
		}
	}

	/// <summary>
	/// The play time counts from here (the creature wakes).
	/// </summary>
	public void StartCount() {
		if (!_isFinished) {
			_isCounting = true;
		}
	}

	public void OnPause() {
		_isPaused = true;
	}

	public void OnResume() {
		_isPaused = false;
	}

	/// <summary>
	/// The level is over (won or left): the time stops.
	/// </summary>
	public void OnFinish() {
		_isCounting = false;
	}

	/// <summary>
	/// Fades the screen out and then loads the scene through SceneLoader.
	/// </summary>
	public void UnloadWithFade(SceneType scene) {
		if (_isUnloading) {
			return;
		}
		_isUnloading = true;
		StartCoroutine(FadeDown(scene));
	}

	private void BudTapHandler() {
		if (_isFinished || _bud.isFinishBlocked || _bud.objectState != LevelObjectState.ACTIVATED) {
			return;
		}
		_isFinished = true;
		OnFinish();
		StarsManager.DepricateSet();
		SingleScript<InputManager>.instance.SetEnable(false);
		if (LevelComplete_Event != null) {
			LevelComplete_Event();
		}
		StartCoroutine(ShowWinPopup());
	}

	private IEnumerator ShowWinPopup() {
		yield return new WaitForSeconds(WIN_POPUP_DELAY);
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.WIN);
	}

	private IEnumerator FadeDown(SceneType scene) {
		GameObject fade = new GameObject("Fade");
		Material material = fade.AddComponent<MeshRenderer>().material;
		float alpha = 0f;
		while (alpha < 1f) {
			material.SetColor("_Color", new Color(0f, 0f, 0f, alpha));
			yield return null;
			alpha += Time.deltaTime * FADE_SPEED;
		}
		material.SetColor("_Color", new Color(0f, 0f, 0f, 1f));
		SceneLoader.LoadScene(scene);
	}

	private void UpdateTexts() {
		_starsTxt = LocaleManager.GetText("Win.stars");
		_timeTxt = LocaleManager.GetText("Win.time");
		_totalTxt = LocaleManager.GetText("Win.total");
		_recordTxt = LocaleManager.GetText("Win.record");
	}
}
