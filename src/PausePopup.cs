/*
 * Pause overlay. Opening hides the game GUI and pauses the game manager, and closing always
 * resumes it. Menu and Restart set _isSceneOut before hiding, so CloseGUI does not reactivate the
 * game GUI while the scene unloads behind a fade.
 */
using UnityEngine;

public class PausePopup : PopupBase
{

	private bool _isSceneOut = false;

	public override void BuildGUI()
	{
		SingleScript<GameGUI>.instance.gameObject.SetActive(false);
		SingleScript<GameManager>.instance.OnPause();
		AnalyticsManager.LogEventSimple("Pause menu");
	}
	
	public void OnResume()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}
	
	public void OnMenu()
	{
		// Must be set before HidePopup, because closing runs CloseGUI, which reads this flag.
		_isSceneOut = true;
		NonScriptableSingleton<RateManager>.instance.IncreaseTransitionCounter();
		SingleScript<InputManager>.instance.SetEnable(false);
		SingleScript<GameManager>.instance.OnFinish();
		MainMenuManager.EnableMainMenuOnLoad(true);
		SingleScript<GameManager>.instance.UnloadWithFade(SceneType.MENU);
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
		SoundManager.StopMusic("Embient");
	}
	
	public void OnRestart()
	{
		_isSceneOut = true;
		SingleScript<InputManager>.instance.SetEnable(false);
		SingleScript<GameManager>.instance.UnloadWithFade(SceneType.LEVEL);
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}

	protected override void CloseGUI()
	{
		SingleScript<GameManager>.instance.OnResume();
		if(!_isSceneOut)
		{
			SingleScript<GameGUI>.instance.gameObject.SetActive(true);
		}
	}
}
