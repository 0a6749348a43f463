/// <summary>
/// NONE, the default, stands for a scene not loaded through SceneLoader yet.
/// </summary>
public enum SceneType {
	NONE,
	OPENING,
	MENU,
	LEVEL
}
