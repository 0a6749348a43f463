/*
 * Shows an unlock offer whose button text carries the store price of the "Unlock1" product, and
 * hides the main menu while it is open. On close the main menu is shown again. Tapping the button
 * subscribes to the purchase manager's done, cancelled and failed events, shows a loading wheel,
 * and starts the purchase. Whichever of those events arrives first unsubscribes all three handlers
 * and hides the wheel, and a failure also opens a server fail popup.
 */
using UnityEngine;

public class BuyPopup : PopupBase
{
	public TextMesh buttonText;
	public TextMesh title;

	PopupBase _loadingPopup;

	MainMenuLevelItem _levelItem;

	public MainMenuLevelItem levelItem {
		get { return _levelItem; }
		set { _levelItem = value; }
	}

	public override void BuildGUI() {
		if (!SingleScript<MenuGUI>.isNull)
			SingleScript<MenuGUI>.instance.Hide();

		RefreshTexta();
	}

	public void RefreshTexta() {
		// Until the product list has arrived the price reads "???", and that is what replaces the
		// "*" placeholder in the localized button text.
		var price = PurchaseManager.isProductListReceived ? PurchaseManager.purchaseItems["Unlock1"].formattedPrice : "???";
		buttonText.text = LocaleManager.GetText("CurrentWorldUnlockMoney").Replace("*", price);
		title.text = LocaleManager.GetText("more.levels.incoming");
	}

	protected override void CloseGUI() {
		if(!SingleScript<MenuGUI>.isNull)
			SingleScript<MenuGUI>.instance.Show();
	}

	void OnDonate() {
		SubscribePurchasesEvents();
		PurchaseManager.MakePurchase("Unlock1");
	}

	void OnClose() {
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}

	void PurchaseDone_Handler(string obj) {
		UnsubscribePurchaseEvents();
	}

	void PurchaseNotDone_Handler() {
		UnsubscribePurchaseEvents();
		NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.SERV);
	}

	void PurchaseCansel_Handler() {
		UnsubscribePurchaseEvents();
	}

	void SubscribePurchasesEvents() {
		PurchaseManager.PurchchaseDone_Event += PurchaseDone_Handler;
		PurchaseManager.PurchaseCancelled_Event += PurchaseCansel_Handler;
		PurchaseManager.PurchaseFailed_Event += PurchaseNotDone_Handler;

		// The returned wheel popup is kept so the unsubscribe step can hide exactly this one and
		// then forget it.
		_loadingPopup = NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.LOADING_WHEEL);
	}

	void UnsubscribePurchaseEvents() {
		PurchaseManager.PurchchaseDone_Event -= PurchaseDone_Handler;
		PurchaseManager.PurchaseCancelled_Event -= PurchaseCansel_Handler;
		PurchaseManager.PurchaseFailed_Event -= PurchaseNotDone_Handler;

		if(_loadingPopup != null) {
			NonScriptableSingleton<PopupManager>.instance.HidePopup(_loadingPopup);
			_loadingPopup = null;
		}
	}
}
