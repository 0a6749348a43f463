using UnityEngine;

/// <summary>
/// Base of the game's scripts; gives the collider on the same object, as the map code reads it.
/// </summary>
public class CustomBehaviour : MonoBehaviour {
	public Collider collider { get { return GetComponent<Collider>(); } }
}
