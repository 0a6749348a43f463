/*
 * Spinner popup. While the popup manager's isPopup is false, opening hides the menu GUI, or the
 * game GUI when there is no menu. Closing shows that GUI again under the same check.
 */
using UnityEngine;

public class LoadingWheelPopup : PopupBase {
	public override void BuildGUI() {
		if(!NonScriptableSingleton<PopupManager>.instance.isPopup) {
			if(!SingleScript<MenuGUI>.isNull) {
				SingleScript<MenuGUI>.instance.Hide();
			} else if(!SingleScript<GameGUI>.isNull) {
				SingleScript<GameGUI>.instance.gameObject.SetActive(false);
			}
		}
	}

	protected override void CloseGUI() {
		if(!NonScriptableSingleton<PopupManager>.instance.isPopup) {
			if(!SingleScript<MenuGUI>.isNull) {
				SingleScript<MenuGUI>.instance.Show();
			} else if(!SingleScript<GameGUI>.isNull) {
				SingleScript<GameGUI>.instance.gameObject.SetActive(true);
			}
		}
	}
}
