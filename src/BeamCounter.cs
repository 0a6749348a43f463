/// <summary>
/// Counts the level's ordinary beams and reports the beam achievements.
/// </summary>
public class BeamCounter : NonScriptableSingleton<BeamCounter> {
	public void Increase(BeamObject beam) {
	}

	public void Decrease(BeamObject beam) {
	}

	public void ReportAch() {
	}
}
