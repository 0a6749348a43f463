/*
 * Shop for four energy packs, "FFEnergyPack1" to "FFEnergyPack4". Opening clears the four price
 * labels, shows their loading wheels, subscribes to the product load events, asks the purchase
 * manager to load products, and logs a shop visit with its place. A successful load fills each
 * label with the formatted price, or "#ERROR#" when the item is null, and hides every wheel; a
 * failed load fills the labels the same way and also opens a server fail popup. Each product
 * button runs the same purchase flow: subscribe, show a wheel, buy, then unsubscribe on the first
 * result.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireflyPopup : PopupBase {
	public TextMesh[] prices;
	public TextMesh[] amount;

	public GameObject[] loadingWheels;

	PopupBase _loadingPopup;

	public override void BuildGUI() {
		PurchaseManager.ProductsLoaded_Event += ProductsLoaded_Handler;
		PurchaseManager.ProductsLoadFailed_Event += ProductsLoadFailed_Handler;

		// Both loops assume prices and loadingWheels hold at least four entries each.
		for(int i = 0; i < 4; ++i) {
			prices[i].text = string.Empty;
			loadingWheels[i].SetActive(true);
		}

		PurchaseManager.LoadProducts();

		string ID;

		// In the game scene the place is a level name built from one-based numbers: key 0 and
		// value 2 give world 1, level 3. Elsewhere it is the scene name.
		if(Application.loadedLevelName == "GameScene") {
			ID = ValuesConverter.LevelName(PlayerProfile.currentLevel.Key + 1, PlayerProfile.currentLevel.Value + 1);
		} else {
			ID = Application.loadedLevelName;
		}

		AnalyticsManager.LogEventWithArgs("Go to Shop", new Dictionary<string, string>()
												{
													{"PLACE:", ID},
												});


	}

	/// <summary>
	/// Load handlers are detached here as well, in case loading never finished, and any pending
	/// purchase subscription and its wheel are dropped, so no handler stays attached after close.
	/// </summary>
	protected override void CloseGUI() {
		PurchaseManager.ProductsLoaded_Event -= ProductsLoaded_Handler;
		PurchaseManager.ProductsLoadFailed_Event -= ProductsLoadFailed_Handler;
		UnsubscribePurchaseEvents();
	}

	void OnBack() {
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}

	void OnProduct1() {
		SubscribePurchasesEvents();
		PurchaseManager.MakePurchase("FFEnergyPack1");
	}


	void OnProduct2() {
		SubscribePurchasesEvents();
		PurchaseManager.MakePurchase("FFEnergyPack2");
	}

	void OnProduct3() {
		SubscribePurchasesEvents();
		PurchaseManager.MakePurchase("FFEnergyPack3");
	}

	void OnProduct4() {
		SubscribePurchasesEvents();
		PurchaseManager.MakePurchase("FFEnergyPack4");
	}

	void SubscribePurchasesEvents() {
		PurchaseManager.PurchchaseDone_Event += PurchaseDone_Handler;
		PurchaseManager.PurchaseCancelled_Event += PurchaseCansel_Handler;
		PurchaseManager.PurchaseFailed_Event += PurchaseNotDone_Handler;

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

	void PurchaseCansel_Handler() {
		UnsubscribePurchaseEvents();
	}

	void PurchaseNotDone_Handler() {
		UnsubscribePurchaseEvents();
		NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.SERV);
	}

	void PurchaseDone_Handler(string obj) {
		UnsubscribePurchaseEvents();
	}

	void ProductsLoaded_Handler() {
		Debug.Log("ProductsLoaded_Handler");
		// Each load handler detaches both load handlers, so only the first outcome is handled.
		PurchaseManager.ProductsLoaded_Event -= ProductsLoaded_Handler;
		PurchaseManager.ProductsLoadFailed_Event -= ProductsLoadFailed_Handler;

		for(int i = 0; i < 4; ++i) {
			var item = PurchaseManager.purchaseItems["FFEnergyPack" + (i + 1)];
			prices[i].text = item != null ? item.formattedPrice : "#ERROR#";

			if(item != null) {
				Debug.Log("item formatted price is " + item.formattedPrice);
			}
			loadingWheels[i].SetActive(false);
		}
	}

	void ProductsLoadFailed_Handler() {
		Debug.Log("ProductsLoadFailed_Handler");
		PurchaseManager.ProductsLoaded_Event -= ProductsLoaded_Handler;
		PurchaseManager.ProductsLoadFailed_Event -= ProductsLoadFailed_Handler;

		for(int i = 0; i < 4; ++i) {
			var item = PurchaseManager.purchaseItems["FFEnergyPack" + (i + 1)];
			prices[i].text = item != null ? item.formattedPrice : "#ERROR#";

			if(item != null) {
				Debug.Log("item formatted price is " + item.formattedPrice);
			}

			// A wheel keeps spinning only while its label text is still empty.
			if(prices[i].text != string.Empty)
				loadingWheels[i].SetActive(false);
		}

		NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.SERV);
	}
}
