using UnityEngine;

/// <summary>
/// The graphics quality level the player chose, saved; HIGH until one is chosen.
/// </summary>
public static class Platform {
	private const string LEVEL_KEY = "HardwareLevel";

	public static HardwareLevel hardwareLevel {
		get { return (HardwareLevel)PlayerPrefs.GetInt(LEVEL_KEY, (int)HardwareLevel.HIGH); }
	}

	public static void SetLevel(HardwareLevel level) {
		PlayerPrefs.SetInt(LEVEL_KEY, (int)level);
	}
}
