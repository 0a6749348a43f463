using UnityEngine;

/// <summary>
/// The selection mark shown on a touched object: it turns slowly while shown.
/// </summary>
public class SelectionProxy : CustomBehaviour {
	private const float TURN_SPEED = 45f;

	void Update() {
		transform.Rotate(0f, TURN_SPEED * Time.deltaTime, 0f);
	}
}
