/// <summary>
/// A level not yet opened is CLOSED on the map and LOCKED in the profile: one state.
/// </summary>
public enum LevelState {
	CLOSED,
	LOCKED = CLOSED,
	OPENED,
	COMPLETED
}
