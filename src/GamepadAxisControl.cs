/// <summary>
/// Gamepad directional inputs: two sticks and the d-pad; NONE is the default value.
/// </summary>
public enum GamepadAxisControl {
	NONE,
	LEFT_STICK,
	RIGHT_STICK,
	DPAD
}
