using UnityEngine;

/// <summary>
/// The level's scene object: the player's first direction and the new-beam event.
/// </summary>
public class LevelDummyHolder : SingleScript<LevelDummyHolder> {
	public Transform InitialPlayerDirection;

	public event System.Action NewBeam_Event;

	public void GenerateNewBeamEvent() {
	}
}
