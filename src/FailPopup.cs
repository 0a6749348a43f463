/*
 * Error popup whose title text is picked by SetUp from the fail type. While the popup manager's
 * isPopup is false, opening hides the menu GUI, or the game GUI when there is no menu. Closing
 * shows that GUI again under the same check.
 */
using UnityEngine;

public class FailPopup : PopupBase
{
	public TextMesh titleText;

	public override void BuildGUI() {
		// isPopup is read both when this popup builds and when it closes, and the GUI is only
		// toggled while it is false.
		if(!NonScriptableSingleton<PopupManager>.instance.isPopup) {
			if(!SingleScript<MenuGUI>.isNull) {
				SingleScript<MenuGUI>.instance.Hide();
			}else if(!SingleScript<GameGUI>.isNull) {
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

	/// <summary>
	/// A fail type not listed here leaves the title text unchanged.
	/// </summary>
	public void SetUp(FailPopupTypes type) {
		switch(type) {
			case FailPopupTypes.SERV:
				titleText.text = LocaleManager.GetText("GooglePlayFail");
				break;
			case FailPopupTypes.FB:
				titleText.text = LocaleManager.GetText("FacebookFail");
				break;
			case FailPopupTypes.TWITTER:
				titleText.text = LocaleManager.GetText("TwitterFail");
				break;
			case FailPopupTypes.INET:
				titleText.text = LocaleManager.GetText("InternetFail");
				break;
			case FailPopupTypes.G_P:
				titleText.text = LocaleManager.GetText("GooglePlusFail");
				break;
		}
	}

	void OnOK() {
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}
}
