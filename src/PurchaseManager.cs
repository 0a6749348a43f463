/*
 * Static layer over the Android in-app billing client that maps catalogue item names to store
 * product ids and turns billing callbacks into game events. SetUp must run first: it subscribes
 * the billing callbacks, loads the item list from an XML resource, registers every id with the
 * client, reloads the ids saved as pending consumption, and connects. A successful connection
 * requests product details. When they arrive, prices are filled in, pending consumables are
 * finished, and a restore or purchase queued before that point is replayed. Callers learn results
 * only through the static events.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class PurchaseManager
{
	#region Static private fields
	/// <summary>
	/// Reverse map from store product id to catalogue name, built from purchaseItems.
	/// </summary>
	private static Dictionary<string, string> _idToName;
	private static bool _isProductListReceived = false;
	private static bool _queuedRestore = false;
	/// <summary>
	/// Ids of consumables whose purchase succeeded but whose consumption is not yet confirmed,
	/// mirrored in saved data so they survive a restart.
	/// </summary>
	private static List<string> _cashed;
	private static bool _isBillingConnected = false;
	#endregion

	#region Static public properties
	public static Dictionary<string, PurchaseItem> purchaseItems
	{
		get;
		private set;
	}

	public static bool isProductListReceived
	{
		get
		{
			return _isProductListReceived;
		}
	}
	#endregion

	#region Static public events
	public static event System.Action<string> PurchchaseDone_Event;
	public static event System.Action PurchaseFailed_Event;
	public static event System.Action PurchaseCancelled_Event;

	public static event System.Action ProductsLoaded_Event;
	public static event System.Action ProductsLoadFailed_Event;

	public static event System.Action RestorKu_Event;
	public static event System.Action RestorNotKu_Event;
	public static event System.Action<List<string>> RestorUnlock_Event;
	#endregion

	#region Static private fields
	/// <summary>
	/// Name of a purchase requested before the product list arrived; only the latest request is
	/// kept, and an empty string means none.
	/// </summary>
	private static string _queuedPurchase = string.Empty;
	#endregion
	#region Static public methods

	/// <summary>
	/// Initializes this class, prepares listeners, loads database and start connect to service.
	/// </summary>
	public static void SetUp()
	{
		AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
		AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinised;
		AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

		TextAsset purchaseTextAsset = Resources.Load(string.Concat("Data/", GlobalConfig.PURHASE_DB_PATH)) as TextAsset;
		PurchaseItem[] itms = FileEditor.LoadFromXml<PurchaseItem[]>(purchaseTextAsset);

		// ToDictionary throws on a duplicate name or id in the XML data, which stops the rest of
		// setup.
		purchaseItems = itms.ToDictionary(itm => itm.name, itm => itm);
		_idToName = purchaseItems.ToDictionary(kvp => kvp.Value.id, kvp => kvp.Key);
		foreach (PurchaseItem itm in purchaseItems.Values)
		{
			AndroidInAppPurchaseManager.Client.AddProduct(itm.id);
		}

		// Rebuilds the pending list from saved flags so OnRetriveProductsFinised can finish
		// consumptions left over from an earlier session.
		_cashed = new List<string>(purchaseItems.Count);
		foreach (PurchaseItem itm in purchaseItems.Values)
		{
			if (SaveManager.GetAndroidPurchItm(itm.id))
			{
				_cashed.Add(itm.id);
			}
		}

		AndroidInAppPurchaseManager.Client.Connect("YOUR_GOOGLE_PLAY_LICENSE_KEY");

		PurchaseProcessor.SetUp();
	}

	public static void Terminate()
	{
		PurchaseProcessor.Terminate();
	}

	/// <summary>
	/// This sends a request for loading product list. It will be response from store.
	/// </summary>
	public static void LoadProducts()
	{
		AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
	}

	/// <summary>
	/// Returns null when the id is unknown or its name is missing from purchaseItems.
	/// </summary>
	public PurchaseItem GetProductById(string id)
	{
		if (_idToName.ContainsKey(id))
		{
			string key = _idToName[id];
			if (purchaseItems.ContainsKey(key))
			{
				return purchaseItems[key];
			}
		}
		return null;
	}

	/// <summary>
	/// Makes the purchase.
	/// </summary>
	/// <param name='purchaseName'>
	/// Purchase name.
	/// </param>
	/// <param name='quantity'>
	/// Quantity.
	/// </param>
	public static void MakePurchase(string purchaseName, int quantity = 1)
	{
		Debug.Log("here I am 5!");
		// Offline requests fail at once through PurchaseFailed_Event.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log("here I am 4!");
			if (PurchaseFailed_Event != null)
			{
				PurchaseFailed_Event();
			}
			return;
		}

		// Without a billing connection this only starts a reconnect; the request is not queued, so
		// nothing more happens for this call.
		if (!_isBillingConnected)
		{
			Debug.Log("here I am 3!");
			AndroidInAppPurchaseManager.Client.Connect("YOUR_GOOGLE_PLAY_LICENSE_KEY");
			return;
		}

		// The name is stored and replayed by OnRetriveProductsFinised once product details have
		// loaded.
		if (!_isProductListReceived)
		{
			_queuedPurchase = purchaseName;
			LoadProducts();
		}
		else
		{
			Debug.Log("here I am 2!");
			if (purchaseItems.ContainsKey(purchaseName))
			{
				// An owned consumable is consumed first, and success is reported later from
				// OnProductConsumedHelp. An owned non-consumable reports success at once with no
				// new purchase. Names not in purchaseItems do nothing.
				if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(purchaseItems[purchaseName].id))
				{
					Debug.Log("here I am 1!");
					if (purchaseItems[purchaseName].consumable)
					{
						AndroidInAppPurchaseManager.Client.Consume(purchaseItems[purchaseName].id);
					}
					else
					{
						if (PurchchaseDone_Event != null)
						{
							PurchchaseDone_Event(purchaseName);
						}
					}
				}
				else
				{
					Debug.Log("here I am 0!");
					AndroidInAppPurchaseManager.Client.Purchase(purchaseItems[purchaseName].id);
				}
			}

		}
	}

	/// <summary>
	/// Restores the non-consumable products that were purchased.
	/// </summary>
	public static void RestorePurchase()
	{
		AnalyticsManager.LogEventSimple("Restore purchases", false);
		// Unlike MakePurchase, a restore is queued both when billing is disconnected and when the
		// product list is missing. OnBillingConnected requests product details, and their handler
		// replays it.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			if (RestorNotKu_Event != null)
			{
				RestorNotKu_Event();
			}
			return;
		}

		if (!_isBillingConnected)
		{
			_queuedRestore = true;
			AndroidInAppPurchaseManager.Client.Connect("YOUR_GOOGLE_PLAY_LICENSE_KEY");
			return;
		}

		if (!_isProductListReceived)
		{
			_queuedRestore = true;
			LoadProducts();
		}
		else
		{
			if (_isProductListReceived)
			{
				List<string> restoredProdictItems = new List<string>(AndroidInAppPurchaseManager.Client.Inventory.Purchases.Count);
				// Only owned non-consumables are restored; an owned SKU missing from _idToName
				// throws KeyNotFoundException.
				foreach (GooglePurchaseTemplate gp in AndroidInAppPurchaseManager.Client.Inventory.Purchases)
				{
					if (!purchaseItems[_idToName[gp.SKU]].consumable)
					{
						restoredProdictItems.Add(_idToName[gp.SKU]);
					}
				}

				// RestorKu_Event fires even when nothing was restored, while RestorUnlock_Event
				// fires only for a non-empty list.
				if (RestorKu_Event != null)
				{
					RestorKu_Event();
				}

				if (restoredProdictItems.Count > 0 && RestorUnlock_Event != null)
				{
					RestorUnlock_Event(restoredProdictItems);
				}
			}
			else
			{
				if (RestorNotKu_Event != null)
				{
					RestorNotKu_Event();
				}
			}
		}
	}

	#endregion

	#region Static private methods
	/// <summary>
	/// Raises the product purchased event.
	/// </summary>
	/// <param name='result'>
	/// The result of operation
	/// </param>
	private static void OnProductPurchased(BillingResult result)
	{
		if (result.isSuccess)
		{
			string id = result.purchase.SKU;
			// A consumable is recorded and saved as pending before Consume, so an interrupted
			// consumption is finished at the next product load. Its success event waits for
			// OnProductConsumedHelp.
			if (purchaseItems[_idToName[id]].consumable)
			{
				_cashed.Add(id);
				SaveManager.SaveAndroidPurchItm(id, true);

				AndroidInAppPurchaseManager.Client.Consume(id);
			}
			else
			{
				// Analytics records a non-consumable success only when a listener is subscribed.
				if (PurchchaseDone_Event != null)
				{
					AnalyticsManager.LogPurchaseSuccessful(id);
					PurchchaseDone_Event(_idToName[id]);
				}
			}
		}
		else
		{
			// These two response codes are reported as a cancellation; every other failure counts
			// as a failed purchase.
			if (result.response == -1005 || 
				result.response == 1)
			{

				AnalyticsManager.LogPurchaseCancelled(result.message);
				if (PurchaseCancelled_Event != null)
				{
					PurchaseCancelled_Event();
				}
			}
			else
			{
				AnalyticsManager.LogPurchaseFailed(result.message);
				if (PurchaseFailed_Event != null)
				{
					PurchaseFailed_Event();
				}
			}
		}
	}

	/// <summary>
	/// Raises the product consumed event
	/// </summary>
	/// <param name='result'>
	/// The result of operation
	/// </param>
	private static void OnProductConsumed(BillingResult result)
	{
		if (result.isSuccess)
		{
			OnProductConsumedHelp(result.purchase.SKU);
		}
		else
		{
			AnalyticsManager.LogPurchaseFailed(result.message);
			if (PurchaseFailed_Event != null)
			{
				PurchaseFailed_Event();
			}
		}
	}

	/// <summary>
	/// Processing the result of consumed products
	/// </summary>
	/// <param name='id'>
	/// Product ID
	/// </param>
	private static void OnProductConsumedHelp(string id)
	{
		// Clears the saved pending flag and the in-memory entry before reporting success under the
		// catalogue name.
		SaveManager.SaveAndroidPurchItm(id, false);
		if (_cashed.Contains(id))
		{
			_cashed.Remove(id);
		}
		if (PurchchaseDone_Event != null)
		{
			AnalyticsManager.LogPurchaseSuccessful(id);
			PurchchaseDone_Event(_idToName[id]);
		}
	}

	/// <summary>
	/// Raises the retrive product list event.
	/// </summary>
	/// <param name='result'>
	/// The result of operation
	/// </param>
	private static void OnRetriveProductsFinised(BillingResult result)
	{
		Debug.Log("OnRetriveProductsFinised");
		if (result.isSuccess)
		{
			// Store products missing from the catalogue are skipped. Known ones get their
			// localized price for display, and the raw price is saved as an offline fallback.
			foreach (GoogleProductTemplate gp in AndroidInAppPurchaseManager.Client.Inventory.Products)
			{
				if (!_idToName.ContainsKey(gp.SKU))
					continue;

				PurchaseItem itm = purchaseItems[_idToName[gp.SKU]];
				itm.formattedPrice = gp.LocalizedPrice;
				SaveManager.SavePrice(itm.name, gp.Price.ToString());
			}

			// Iterates over a copy because OnProductConsumedHelp removes entries from _cashed. A
			// pending id that is still owned is consumed again; one no longer owned is treated as
			// consumed and reported as a success.
			string[] productIDs = _cashed.ToArray();
			foreach (string id in productIDs)
			{
				if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(id))
				{
					if (purchaseItems[_idToName[id]].consumable)
					{
						AndroidInAppPurchaseManager.Client.Consume(id);
					}
				}
				else
				{
					OnProductConsumedHelp(id);
				}
			}

			// Set before the replays so RestorePurchase and MakePurchase take their ready branches
			// instead of requesting the list again.
			_isProductListReceived = true;
			if (_queuedRestore)
			{
				_queuedRestore = false;
				RestorePurchase();
			}
			// When a queued purchase is replayed, ProductsLoaded_Event is not raised for this
			// load.
			if (_queuedPurchase != string.Empty)
			{
				MakePurchase(_queuedPurchase);
				_queuedPurchase = string.Empty;
			}
			else
			{
				if (ProductsLoaded_Event != null)
				{
					ProductsLoaded_Event();
				}
			}
		}
		else
		{
			// Prices fall back to values saved by an earlier successful load. A queued purchase or
			// restore stays queued until a later success.
			_isProductListReceived = false;
			foreach (PurchaseItem itm in purchaseItems.Values)
			{
				itm.formattedPrice = SaveManager.GetPrice(itm.name);
			}
			if (ProductsLoadFailed_Event != null)
			{
				ProductsLoadFailed_Event();
			}
		}
	}

	/// <summary>
	/// A failed connection changes nothing, so later purchases and restores try to connect again.
	/// </summary>
	private static void OnBillingConnected(BillingResult result)
	{
		if (result.isSuccess)
		{
			_isBillingConnected = true;
			AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
		}
	}
	#endregion
}
