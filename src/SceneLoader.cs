using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Changes scenes through the empty "SceneLoader" scene: there it raises StartScene_Event and
/// StartScene2_Event (new scene, previous scene), then loads the target scene by name.
/// </summary>
public class SceneLoader : CustomBehaviour {
	private const string LOADER_SCENE = "SceneLoader";

	private static readonly Dictionary<SceneType, string> _sceneNames = new Dictionary<SceneType, string> {
		{ SceneType.OPENING, "CSOpening" },
		{ SceneType.MENU, "MenuScene" },
		{ SceneType.LEVEL, "GameScene" }
	};

	public static event System.Action<SceneType, SceneType> StartScene_Event;
	public static event System.Action<SceneType, SceneType> StartScene2_Event;

	public static SceneType prevSceneType { get; private set; }

	private SceneType _target;

	/// <summary>
	/// The previous scene is the one shown when the load begins.
	/// </summary>
	public static void LoadScene(SceneType type) {
		prevSceneType = SceneTypeOf(Application.loadedLevelName);
		GameObject loader = new GameObject(LOADER_SCENE);
		DontDestroyOnLoad(loader);
		loader.AddComponent<SceneLoader>()._target = type;
		Application.LoadLevel(LOADER_SCENE);
	}

	private static SceneType SceneTypeOf(string levelName) {
		foreach (var itm in _sceneNames) {
			if (itm.Value == levelName) {
				return itm.Key;
			}
		}
		return SceneType.NONE;
	}

	void OnLevelWasLoaded(int level) {
		if (Application.loadedLevelName == LOADER_SCENE) {
			if (StartScene_Event != null) {
				StartScene_Event(_target, prevSceneType);
			}
			if (StartScene2_Event != null) {
				StartScene2_Event(_target, prevSceneType);
			}
			Application.LoadLevel(_sceneNames[_target]);
		} else {
			Destroy(gameObject);
		}
	}
}
