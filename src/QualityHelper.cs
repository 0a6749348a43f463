using UnityEngine;

/// <summary>
/// Holds the lighting preset of a world that the quality level enables.
/// </summary>
public class QualityHelper : CustomBehaviour {
	public Transform enabledPreset;
}
