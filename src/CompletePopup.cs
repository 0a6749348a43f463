/*
 * Shows the world-complete popup titled with the current world's name and plays a sound. It
 * removes the first child named with "facebook" and the first named with "twitter". On close it
 * asks the world-complete cutscene to move to world -1.
 */
using UnityEngine;
using System;

public class CompletePopup : PopupBase
{
	public TextMesh titleLabel;
	public TextMesh shareLabel;

	public override void BuildGUI() {
		titleLabel.text = LocaleManager.GetText("World" + (PlayerProfile.currentLevel.Key + 1) + "Name");

		SoundManager.PlaySound("PopUp");

		var childList = transform.GetAllChildrenList();
		Destroy(childList.Find(ch => ch.name.Contains("facebook")).gameObject);
		Destroy(childList.Find(ch => ch.name.Contains("twitter")).gameObject);
	}

	protected override void CloseGUI() {
		SingleScript<CSCompleteWorld>.instance.MoveToWorld(-1);
	}

	public void OnOK() {
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}
}
