/// <summary>
/// Phases of a button press; NONE, the default value, means no press.
/// </summary>
public enum GamepadPressState {
	NONE,
	PRESSED,
	HOLD,
	RELEASED
}
