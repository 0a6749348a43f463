using UnityEngine;

/// <summary>
/// Releases fireflies from the level's firefly button and reports when one reaches its zone.
/// </summary>
public class FireflySpawner : CustomBehaviour {
	public Collider zoneCollider;

	public event System.Action<FireflyController> FireflyEnable_Event;
	public event System.Action MoveToZone_Event;

	public void OnTouch() {
	}

	public void OnTouchUp() {
	}
}
