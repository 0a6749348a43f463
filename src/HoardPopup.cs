/*
 * Tells the player how many more fireflies are needed: "*" in the message becomes FIREFLIES_TO_BUY
 * minus current energy, so 10 needed with 4 held shows 6. A counter shows the current energy.
 * While open, both texts refresh on each energy update from the purchase processor. The lock
 * objects of worlds 1 onward are hidden, and the menu or game GUI is hidden while isPopup is
 * false. Closing restores the locks, stops listening and moves the camera; the firefly button
 * opens the shop on top.
 */
using UnityEngine;

public class HoardPopup : PopupBase
{
	public TextMesh mess;
	public TextMesh button;
	public TextMesh counterFF;

	public override void BuildGUI() {
		mess.text = LocaleManager.GetText("ff.not.enough").Replace("*", (PlayerProfile.FIREFLIES_TO_BUY - NonScriptableSingleton<FireflyManager>.instance.energy).ToString());
		button.text = LocaleManager.GetText("preview.cansel");
		counterFF.text = NonScriptableSingleton<FireflyManager>.instance.energy.ToString();

		PurchaseProcessor.UpdateEnergy_Event += EnergyUpdateHandler;

		// The loop starts at 1, so the lock of world 0 is never toggled.
		for(int i = 1; i < PlayerProfile.WORLDS_AMOUNT; ++i) {
			var lck = SingleScript<MainMenuManager>.instance[i].lockScript;
			if(lck)
				lck.gameObject.SetActive(false);
		}

		if(!NonScriptableSingleton<PopupManager>.instance.isPopup) {
			if(!SingleScript<MenuGUI>.isNull) {
				SingleScript<MenuGUI>.instance.Hide();
			} else if(!SingleScript<GameGUI>.isNull) {
				SingleScript<GameGUI>.instance.gameObject.SetActive(false);
			}
		}
	}

	protected override void CloseGUI() {
		PurchaseProcessor.UpdateEnergy_Event -= EnergyUpdateHandler;
		for(int i = 1; i < PlayerProfile.WORLDS_AMOUNT; ++i) {
			var lck = SingleScript<MainMenuManager>.instance[i].lockScript;
			if(lck)
				lck.gameObject.SetActive(true);
		}

		// CompletedWorlds of 0 maps to index 0; otherwise the camera goes to the zero-based index
		// of the last completed world, so 3 moves it to 2.
		SingleScript<CameraController>.instance.MoveTo(PlayerProfile.CompletedWorlds == 0 ? 0 : PlayerProfile.CompletedWorlds - 1);
	}
	
	void EnergyUpdateHandler() {
		counterFF.text = NonScriptableSingleton<FireflyManager>.instance.energy.ToString();
		mess.text = LocaleManager.GetText("ff.not.enough").Replace("*", (PlayerProfile.FIREFLIES_TO_BUY - NonScriptableSingleton<FireflyManager>.instance.energy).ToString());
	}

	void OnOK() {
		NonScriptableSingleton<PopupManager>.instance.HideCurrentPopup();
	}

	void OnFirefly() {
		NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.FIREFLY);
	}
}
