// Stand-in for the Google Play billing service of the native plug-in: the store loads with no purchases and lists the products the host registered as its catalogue; every purchase answers unpaid unless a test marked its SKU paid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class BillingResult {
	public bool isSuccess;
	public int response;
	public string message;
	public GooglePurchaseTemplate purchase;
}

public class GoogleProductTemplate {
	public string SKU;
	public string Title;
	public float Price;
	public string LocalizedPrice;
}

public class GooglePurchaseTemplate {
	public string SKU;
}

public class AndroidInventory {
	public readonly List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
	public readonly List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();

	/// <summary>null for an unknown SKU.</summary>
	public GoogleProductTemplate GetProductDetails(string SKU) {
		return Products.Find(p => p.SKU == SKU);
	}
}

/// <summary>Every answer comes through the static events on a later frame.</summary>
public class AndroidInAppPurchaseManager {
	static AndroidInAppPurchaseManager instance;
	static readonly List<string> paid = new List<string>();
	static readonly List<GoogleProductTemplate> catalogue = new List<GoogleProductTemplate>();

	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;
	public static event Action<BillingResult> ActionProductPurchased;
	public static event Action<BillingResult> ActionProductConsumed;

	static AndroidInAppPurchaseManager() {
		Engine.Resetting += () => {
			instance = null;
			paid.Clear();
			ActionBillingSetupFinished = ActionRetrieveProducsFinished = ActionProductPurchased = ActionProductConsumed = null;
		};
	}

	public static AndroidInAppPurchaseManager Instance {
		get { return instance ?? (instance = new AndroidInAppPurchaseManager()); }
	}

	public AndroidInventory Inventory { get; } = new AndroidInventory();

	/// <summary>For tests only: the next Purchase of this SKU succeeds. Nothing in the host, the game or a setting calls it.</summary>
	public static void MarkPaid(string sku) {
		paid.Add(sku);
	}

	/// <summary>A product of the store's catalogue, listed in Inventory.Products when the game asks for the products.</summary>
	public static void RegisterProduct(GoogleProductTemplate product) {
		catalogue.Add(product);
	}

	public void LoadStore() {
		Engine.Later(() => ActionBillingSetupFinished?.Invoke(new BillingResult { isSuccess = true }));
	}

	public void RetrieveProducDetails() {
		Engine.Later(() => {
			// Each store lists its own copies, as a store's answer is new each time.
			Inventory.Products.AddRange(catalogue.FindAll(p => Inventory.GetProductDetails(p.SKU) == null)
				.ConvertAll(p => new GoogleProductTemplate { SKU = p.SKU, Title = p.Title, Price = p.Price, LocalizedPrice = p.LocalizedPrice }));
			ActionRetrieveProducsFinished?.Invoke(new BillingResult { isSuccess = true });
		});
	}

	public void Purchase(string SKU) {
		bool success = paid.Remove(SKU);
		Debug.Log("Billing: purchase of " + SKU + (success ? " paid" : " not paid"));
		var result = success ? new BillingResult { isSuccess = true, purchase = new GooglePurchaseTemplate { SKU = SKU } }
			: new BillingResult { response = 6, message = "The payment was not completed." };
		Engine.Later(() => ActionProductPurchased?.Invoke(result));
	}

	public void Consume(string SKU) {
		Debug.Log("Billing: consumed " + SKU);
		Engine.Later(() => ActionProductConsumed?.Invoke(new BillingResult { isSuccess = true, purchase = new GooglePurchaseTemplate { SKU = SKU } }));
	}
}
