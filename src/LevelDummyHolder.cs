using UnityEngine;

/// <summary>
/// The level's scene object: the player's first direction and the new-beam event, which makes
/// every beam source cast again when a beam appears.
/// </summary>
public class LevelDummyHolder : SingleScript<LevelDummyHolder> {
	public Transform InitialPlayerDirection;

	public event System.Action NewBeam_Event;

	void Awake() {
		InitialiseInstance();
	}

	public void GenerateNewBeamEvent() {
		if (NewBeam_Event != null) {
			NewBeam_Event();
		}
	}
}
