/*
 * Thanks the player for watching an ad with a localized fireflies message; OK hides whichever
 * popup is current.
 */
using UnityEngine;

public class RewardFliesPopup : PopupBase 
{
	public TextMesh title;
	public TextMesh message;
	
	public override void BuildGUI()
	{
		title.text = LocaleManager.GetText("advertisement.thanks");
		message.text = LocaleManager.GetText("advertisement.fireflies");
	}
	
	void OnOK()
	{
		NonScriptableSingleton<PopupManager>.instance.HideCurrentPopup();
	}
}
