/// <summary>
/// Runs a level: its timer, pause, completion and the results the win popup shows.
/// </summary>
public class GameManager : SingleScript<GameManager> {
	public event System.Action LevelComplete_Event;

	public float playTime { get { return 0f; } }

	public bool wasComleted { get { return false; } }

	public bool wasEnough { get { return false; } }

	public LevelState cachedLevelState { get { return default(LevelState); } }

	public string starsTxt { get { return null; } }

	public string timeTxt { get { return null; } }

	public string totalTxt { get { return null; } }

	public string recordTxt { get { return null; } }

	public void StartCount() {
	}

	public void OnPause() {
	}

	public void OnResume() {
	}

	public void OnFinish() {
	}

	public void UnloadWithFade(SceneType scene) {
	}
}
