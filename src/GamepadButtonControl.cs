/// <summary>
/// Gamepad buttons by name; NONE comes first, so it is the default value.
/// </summary>
public enum GamepadButtonControl {
	NONE,
	A,
	B,
	X,
	Y,
	START,
	BACK
}
