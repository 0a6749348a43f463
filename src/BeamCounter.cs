using System.Collections.Generic;

/// <summary>
/// Counts the level's ordinary beams and reports the beam achievements: a level finished with at
/// least BEAMS_FEW or BEAMS_MANY ordinary beams alight at once.
/// </summary>
public class BeamCounter : NonScriptableSingleton<BeamCounter> {
	private const int BEAMS_FEW = 5;
	private const int BEAMS_MANY = 10;

	private List<BeamObject> _beams = new List<BeamObject>();

	public BeamCounter() {
		SceneLoader.StartScene_Event += SceneLoadHandler;
	}

	public void Increase(BeamObject beam) {
		if (!_beams.Contains(beam)) {
			_beams.Add(beam);
		}
	}

	public void Decrease(BeamObject beam) {
		_beams.Remove(beam);
	}

	/// <summary>
	/// Called when the level is won; only the beams that are alight count.
	/// </summary>
	public void ReportAch() {
		int count = 0;
		foreach (BeamObject beam in _beams) {
			if (beam != null && beam.gameObject.activeInHierarchy) {
				count++;
			}
		}
		if (count >= BEAMS_FEW) {
			SingleScript<AchManager>.instance.AchievementDone("AchBeams" + BEAMS_FEW);
		}
		if (count >= BEAMS_MANY) {
			SingleScript<AchManager>.instance.AchievementDone("AchBeams" + BEAMS_MANY);
		}
	}

	void SceneLoadHandler(SceneType sceneType, SceneType prev) {
		_beams.Clear();
	}
}
