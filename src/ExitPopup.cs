/*
 * Asks whether to quit. OK hides the popup, reports a pause to the notification manager and quits
 * the application; cancel only hides the popup.
 */
using UnityEngine;

public class ExitPopup : PopupBase
{
	public TextMesh text;

	public override void BuildGUI() {
		text.text = LocaleManager.GetText("exit.text");
	}

	void OnOK() {
		NonScriptableSingleton<PopupManager>.instance.HideCurrentPopup();

		NotificationManager.OnPause(true);
		Application.Quit();
	}

	void OnCancel() {
		NonScriptableSingleton<PopupManager>.instance.HideCurrentPopup();
	}
}
