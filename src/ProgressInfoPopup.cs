/*
 * Explains the progress reset. Cancel hides this popup without a fade, and Reset opens the reset
 * confirmation popup, also without a fade.
 */
using UnityEngine;

public class ProgressInfoPopup : PopupBase
{
	public TextMesh titleText;
	public TextMesh messageText;
	
	public override void BuildGUI()
	{
		titleText.text = LocaleManager.GetText("Reset.title");
		messageText.text = LocaleManager.GetText("Reset.message");
	}

	void OnCancel()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this, false);
	}

	void OnReset()
	{
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.PROGRESS, false);
	}
}
