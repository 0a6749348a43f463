/// <summary>
/// DISCOVERED is the default; LevelObject sets ACTIVATED while an activation runs or has completed.
/// </summary>
public enum LevelObjectState {
	DISCOVERED,
	ACTIVATED
}
