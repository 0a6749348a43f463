using UnityEngine;

/// <summary>
/// The level's finish bud; its finish can be blocked, and a tap on it is reported.
/// </summary>
public class BudObject : BeamReciever {
	public static float[] FIN_STAR_ROT;

	public Transform[] starPlaces;

	public event System.Action TapEvent;

	public bool isFinishBlocked { get { return false; } }

	public void BlockFinish() {
	}

	public void UnblockFinish() {
	}
}
