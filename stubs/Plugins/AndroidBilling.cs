// Stand-in for the Android in-app billing plugin.
// The store can't be had here: it answers unpaid. No product is owned and a purchase does
// not go through, unless a test's own call says so (SetProductPrice, QueuePurchaseOutcome,
// adding to Inventory.Purchases, FailProductDetails). Answers come on the next frame, as the
// store's messages do.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleProductTemplate
{
	public string SKU { get; set; }
	public string LocalizedPrice { get; set; }
	public long Price { get; set; }
}

public class GooglePurchaseTemplate
{
	public string SKU { get; set; }
}

public class BillingResult
{
	public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
	{
		this.response = response;
		this.message = message;
		this.purchase = purchase;
	}

	public bool isSuccess { get { return response == 0; } }
	public int response { get; private set; }
	public string message { get; private set; }
	public GooglePurchaseTemplate purchase { get; private set; }
}

public class AndroidInventory
{
	public List<GoogleProductTemplate> Products { get; private set; } = new List<GoogleProductTemplate>();

	// Owned products: empty unless a test adds to it (or a queued purchase goes through).
	public List<GooglePurchaseTemplate> Purchases { get; private set; } = new List<GooglePurchaseTemplate>();

	public bool IsProductPurchased(string SKU)
	{
		return Purchases.Exists(p => p.SKU == SKU);
	}
}

public class AndroidInAppPurchaseManager
{
	// Test control: what the next Purchase of a product does.
	public enum PurchaseOutcome
	{
		Bought,
		Cancelled,
		Failed
	}

	// Response codes of the billing service.
	private const int RESULT_OK = 0;
	private const int RESULT_USER_CANCELED = 1;
	private const int RESULT_ITEM_UNAVAILABLE = 4;
	private const int RESULT_ERROR = 6;
	private const int RESULT_ITEM_NOT_OWNED = 8;

	// Test control: makes RetrieveProducDetails answer with a failure.
	public static bool FailProductDetails = false;

	private static AndroidInAppPurchaseManager _client;
	private static Dictionary<string, KeyValuePair<string, long>> _prices = new Dictionary<string, KeyValuePair<string, long>>();
	private static Dictionary<string, Queue<PurchaseOutcome>> _outcomes = new Dictionary<string, Queue<PurchaseOutcome>>();

	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;
	public static event Action<BillingResult> ActionProductPurchased;
	public static event Action<BillingResult> ActionProductConsumed;

	public static AndroidInAppPurchaseManager Client
	{
		get
		{
			if (_client == null)
			{
				_client = new AndroidInAppPurchaseManager();
			}
			return _client;
		}
	}

	// Test control: the products the game added, in order.
	public List<string> AddedProducts { get; private set; } = new List<string>();

	public AndroidInventory Inventory { get; private set; } = new AndroidInventory();

	// Test control: the price the store gives for a product (otherwise "" and 0).
	public static void SetProductPrice(string SKU, string localizedPrice, long price)
	{
		_prices[SKU] = new KeyValuePair<string, long>(localizedPrice, price);
	}

	// Test control: queues what the next Purchase of this product does (otherwise it fails).
	public static void QueuePurchaseOutcome(string SKU, PurchaseOutcome outcome)
	{
		if (!_outcomes.ContainsKey(SKU))
		{
			_outcomes[SKU] = new Queue<PurchaseOutcome>();
		}
		_outcomes[SKU].Enqueue(outcome);
	}

	// Test control: back to the start (a fresh client, no prices, no queued outcomes,
	// product details succeed). Event subscribers are left as they are.
	public static void Reset()
	{
		_client = null;
		_prices.Clear();
		_outcomes.Clear();
		FailProductDetails = false;
	}

	public void AddProduct(string SKU)
	{
		AddedProducts.Add(SKU);
	}

	public void Connect(string base64EncodedPublicKey)
	{
		Raise(() => ActionBillingSetupFinished, new BillingResult(RESULT_OK, "Setup successful."));
	}

	public void RetrieveProducDetails()
	{
		if (FailProductDetails)
		{
			Raise(() => ActionRetrieveProducsFinished, new BillingResult(RESULT_ERROR, "Error refreshing inventory."));
			return;
		}

		Inventory.Products.Clear();
		foreach (string sku in AddedProducts)
		{
			GoogleProductTemplate product = new GoogleProductTemplate();
			product.SKU = sku;
			product.LocalizedPrice = string.Empty;
			if (_prices.ContainsKey(sku))
			{
				product.LocalizedPrice = _prices[sku].Key;
				product.Price = _prices[sku].Value;
			}
			Inventory.Products.Add(product);
		}
		Raise(() => ActionRetrieveProducsFinished, new BillingResult(RESULT_OK, "Inventory refresh successful."));
	}

	public void Purchase(string SKU)
	{
		PurchaseOutcome outcome = PurchaseOutcome.Failed;
		bool queued = _outcomes.ContainsKey(SKU) && _outcomes[SKU].Count > 0;
		if (queued)
		{
			outcome = _outcomes[SKU].Dequeue();
		}

		BillingResult result;
		if (!queued)
		{
			result = new BillingResult(RESULT_ITEM_UNAVAILABLE, "Item unavailable.");
		}
		else if (outcome == PurchaseOutcome.Bought)
		{
			GooglePurchaseTemplate purchase = new GooglePurchaseTemplate();
			purchase.SKU = SKU;
			Inventory.Purchases.Add(purchase);
			result = new BillingResult(RESULT_OK, "Success.", purchase);
		}
		else if (outcome == PurchaseOutcome.Cancelled)
		{
			result = new BillingResult(RESULT_USER_CANCELED, "User cancelled.");
		}
		else
		{
			result = new BillingResult(RESULT_ERROR, "Error.");
		}
		Raise(() => ActionProductPurchased, result);
	}

	public void Consume(string SKU)
	{
		GooglePurchaseTemplate purchase = Inventory.Purchases.Find(p => p.SKU == SKU);
		if (purchase == null)
		{
			Raise(() => ActionProductConsumed, new BillingResult(RESULT_ITEM_NOT_OWNED, "Item not owned."));
			return;
		}
		Inventory.Purchases.Remove(purchase);
		Raise(() => ActionProductConsumed, new BillingResult(RESULT_OK, "Success.", purchase));
	}

	// The event is read when the answer comes, as the plugin raises it then.
	private static void Raise(Func<Action<BillingResult>> action, BillingResult result)
	{
		EngineLoop.nextFrame.Add(() =>
		{
			Action<BillingResult> handler = action();
			if (handler != null)
			{
				handler(result);
			}
		});
	}
}
