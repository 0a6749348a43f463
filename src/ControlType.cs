/// <summary>
/// MOVING objects slide along an axis; others turn their target.
/// </summary>
public enum ControlType {
	STATIC,
	MOVING
}
