/// <summary>
/// How the map shows a world when the menu opens.
/// </summary>
public enum OpenWorld {
	NONE,
	MOVE_N_OPEN,
	JUST_MOVE,
	SHOW_COMPLETE
}
