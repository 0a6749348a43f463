/*
 * Shows the popup for finishing the game and grants the game-completed achievement. The title is
 * the name of the current world, built from its zero-based key plus one, so key 2 reads
 * "World3Name". Closing sends the world-complete cutscene to world -1.
 */
using UnityEngine;
using System;

public class CompleteGamePopup : PopupBase
{
	public TextMesh titleText;
	public TextMesh messageText2;

	public TextMesh shareLabel;

	public override void BuildGUI() {
		titleText.text = LocaleManager.GetText("World" + (PlayerProfile.currentLevel.Key + 1) + "Name");
		messageText2.text = LocaleManager.GetText("CompleteWorld3");

		SoundManager.PlaySound("PopUp");

		SingleScript<AchManager>.instance.AchievementDone("AchGameCompleted");
		
		var childList = transform.GetAllChildrenList();
		// The first child whose name contains "facebook" and the first containing "twitter" are
		// destroyed, so these share buttons never appear.
		Destroy(childList.Find(ch => ch.name.Contains("facebook")).gameObject);
		Destroy(childList.Find(ch => ch.name.Contains("twitter")).gameObject);
	}

	protected override void CloseGUI()
	{
		SingleScript<CSCompleteWorld>.instance.MoveToWorld(-1);
	}


	public void OnOK() {
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}
}
