using System.Collections;
using UnityEngine;

/// <summary>
/// One firefly on the level. It follows the finger while it is carried; let go over the level's
/// zone it shows the ghost of the level's solution for SHOW_TIME seconds and then goes out
/// (FireflyDisable_Event with true: its time is over); let go elsewhere it stays where it is and
/// may be touched and carried again. Destroyed before its time it reports false.
/// </summary>
public class FireflyController : InputListener {
	private const float SHOW_TIME = 5f;

	private bool _isCarried = true;
	private bool _isDone;
	private FireflySpawner _spawner;

	public event System.Action<bool> FireflyDisable_Event;

	protected override void onTouchBegan(iPhoneTouch t, RaycastHit hitInfo, bool isReallyTouched = true) {
		if (isReallyTouched) {
			_isCarried = true;
		}
	}

	/// <summary>
	/// The finger's move is read in the level's plane: screen x to world x, screen y to world z.
	/// </summary>
	protected override void onTouchMoved(iPhoneTouch t, bool isSameTouchAsSelection = false) {
		if (_isCarried && isSameTouchAsSelection) {
			transform.position = transform.position + new Vector3(t.deltaPosition.x, 0f, t.deltaPosition.y);
		}
	}

	protected override void onTouchEnded(iPhoneTouch t) {
		if (_isCarried && _spawner != null) {
			_spawner.LetGo();
		}
		_isCarried = false;
	}

	/// <summary>
	/// The firefly belongs to the level's spawner, which says when it reaches the zone, whether it
	/// is let go from the button or carried there again.
	/// </summary>
	protected override void Init() {
		_spawner = FindObjectOfType(typeof(FireflySpawner)) as FireflySpawner;
		if (_spawner != null) {
			_spawner.MoveToZone_Event += ZoneHandler;
		}
	}

	protected override void CleanOnDestroy() {
		if (_spawner != null) {
			_spawner.MoveToZone_Event -= ZoneHandler;
		}
		if (!_isDone && FireflyDisable_Event != null) {
			FireflyDisable_Event(false);
		}
	}

	private void ZoneHandler() {
		_spawner.MoveToZone_Event -= ZoneHandler;
		_isCarried = false;
		StartCoroutine(ShowSolution());
	}

	private IEnumerator ShowSolution() {
		SolutionManager solution = SingleScript<SolutionManager>.instance;
		if (solution != null) {
			solution.CreateSolution(PlayerProfile.currentLevel.Key, PlayerProfile.currentLevel.Value);
			solution.Enable(true);
		}
		yield return new WaitForSeconds(SHOW_TIME);
		if (solution != null) {
			solution.Enable(false);
		}
		Disable(true);
	}

	private void Disable(bool isTimedDestroy) {
		_isDone = true;
		if (FireflyDisable_Event != null) {
			FireflyDisable_Event(isTimedDestroy);
		}
		Destroy(gameObject);
	}
}
