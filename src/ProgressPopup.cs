/*
 * Confirms a progress reset. OK clears the saved progress, then reloads the profile, scores and
 * achievements and reinitialises sound so they match the cleared save. It then closes every popup,
 * disables input and fades back to the opening scene. Cancel only hides the popup without a fade.
 */
using UnityEngine;

public class ProgressPopup : PopupBase
{
	public TextMesh titleText;
	public TextMesh messageText;

	public override void BuildGUI()
	{
		titleText.text = LocaleManager.GetText("Reset.title");
		messageText.text = LocaleManager.GetText("Reset.confirm");
	}

	void OnOK()
	{
		//Analytics
		AnalyticsManager.LogEventSimple("Reset game");
		
		SaveManager.ClearProgress();
		// Immediately refresh achs
		NonScriptableSingleton<PlayerProfile>.instance.Load();
		NonScriptableSingleton<ScoreManager>.instance.UpdateScores();
		SingleScript<AchManager>.instance.Load();
		// For reset arround toggle
		SoundManager.Init();

		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
		NonScriptableSingleton<PopupManager>.instance.CloseAll();
		SingleScript<InputManager>.instance.SetEnable(false);
		SingleScript<CameraController>.instance.UnloadWithFade(SceneType.OPENING);
	}

	void OnCancel()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this, false);
	}
}
