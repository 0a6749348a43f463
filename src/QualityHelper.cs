using UnityEngine;

/// <summary>
/// Holds the lighting preset of a world that the quality level enables: of its children named
/// after a HardwareLevel, the one of the chosen level stays active and becomes enabledPreset.
/// </summary>
public class QualityHelper : CustomBehaviour {
	public Transform enabledPreset;

	void Awake() {
		string level = Platform.hardwareLevel.ToString();
		Transform chosen = transform.Find(level);
		if (chosen == null)
			return;

		foreach (Transform preset in transform) {
			if (System.Enum.IsDefined(typeof(HardwareLevel), preset.name))
				preset.gameObject.SetActive(preset == chosen);
		}
		enabledPreset = chosen;
	}
}
