using UnityEngine;

/// <summary>
/// One touch on the screen.
/// </summary>
public class iPhoneTouch {
	public int fingerId { get; set; }

	public TouchPhase phase { get; set; }

	public Vector2 position { get; set; }

	public Vector2 prevPosition { get; set; }

	public Vector2 deltaPosition { get; set; }
}
