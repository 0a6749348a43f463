/// <summary>
/// Popups by prefab name: PopupManager loads "Prefabs/Popups/" + the member's name.
/// </summary>
public enum PopupTypes {
	MAIN_MENU,
	SETTINGS,
	LEVELS,
	LANGUAGE,
	Q_SET,
	CREDITS,
	PROGRESS,
	PROGRESS_INFO,
	RESTORE,
	ACHIEVMENTS,
	ACHIEVMENT,
	G_PLUS,
	FIREFLY,
	HOARD,
	UNLOCK,
	LOADING_WHEEL,
	PAUSE,
	FAIL,
	RATE,
	BEHOLD,
	MIND_FUCK,
	COMPLETE,
	COMPLETE_GAME,
	REWARD_FLIES,
	WIN
}
