/*
 * Google Play sign-in prompt. With no internet, the sign-in button shows an internet fail popup.
 * Otherwise it subscribes to the player-connected event and starts connecting; on connection the
 * handler unsubscribes and closes the popup. _inProcess marks a pending subscription, so closing
 * early removes the handler.
 */
using UnityEngine;

public class GooglePopup : PopupBase
{
	public TextMesh text;

	bool _inProcess;

	public override void BuildGUI() {
		text.text = LocaleManager.GetText("google.signin");
	}

	protected override void CloseGUI() {
		if(_inProcess)
			GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;

	}

	void OnBack() {
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}

	void OnGPlus() {
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.INET);
		} else {

			_inProcess = true;

			GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
			SA_Singleton<GooglePlayConnection>.Instance.Connect();
		}
	}

	void OnPlayerConnected() {
		GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
		_inProcess = false;
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}
}
