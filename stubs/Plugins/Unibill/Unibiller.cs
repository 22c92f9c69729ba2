// Stand-in for the Unibill billing plug-in (Unibiller, PurchasableItem, PurchaseEvent, UnibillState,
// UnibillError): no store takes payment. The biller initialises with the items in Unibiller.StoreItems and
// every purchase it is asked for ends failed; only a test's own call (CompletePurchase) completes one.
// Answers come on the engine loop's thread during the next frame, as the real store's would come later.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIns;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public enum UnibillError { STOREKIT_BILLING_UNAVAILABLE, STOREKIT_FAILED_RETRIVE_PRODUCTS, STOREKIT_MISSING_RECEIPT }

public class PurchasableItem
{
	public string LocalId { get; set; }
	public string name { get; set; }
	public string localizedTitle { get; set; }
	public string localizedDescription { get; set; }
	public string localizedPriceString { get; set; }
	public decimal priceInLocalCurrency { get; set; }
	public string isoCurrencySymbol { get; set; }
	public string countryCode { get; set; }
}

public class PurchaseEvent
{
	public PurchaseEvent(PurchasableItem purchasedItem, string receipt)
	{
		PurchasedItem = purchasedItem;
		Receipt = receipt;
	}

	public PurchasableItem PurchasedItem { get; private set; }
	public string Receipt { get; private set; }
}

public static class Unibiller
{
	/// <summary>The items the platform store lists (set by the program or a test); none by default.</summary>
	public static PurchasableItem[] StoreItems = new PurchasableItem[0];

	static readonly Dictionary<string, int> s_purchases = new Dictionary<string, int>();

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchasableItem> onPurchaseRefunded;
	public static event Action<bool> onTransactionsRestored;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;

	public static PurchasableItem[] AllPurchasableItems { get; private set; } = new PurchasableItem[0];

	public static UnibillError[] Errors { get; private set; } = new UnibillError[0];

	/// <summary>Reads the store's items and reports ready (onBillerReady, SUCCESS).</summary>
	public static void Initialise()
	{
		PluginLoop.EnsurePump();
		PluginLoop.Post(() =>
		{
			AllPurchasableItems = (StoreItems ?? new PurchasableItem[0]).ToArray();
			if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
		});
	}

	/// <summary>Reads the store's items again; answered as Initialise is.</summary>
	public static void RefreshPurchasableItems() { Initialise(); }

	/// <summary>No payment can be taken: the purchase ends failed.</summary>
	public static void initiatePurchase(PurchasableItem item)
	{
		PluginLoop.EnsurePump();
		PluginLoop.Post(() => { if (onPurchaseFailed != null) onPurchaseFailed(item); });
	}

	/// <summary>For a test only: completes a purchase of the item with the given receipt now.</summary>
	public static void CompletePurchase(PurchasableItem item, string receipt)
	{
		int count;
		s_purchases.TryGetValue(item.LocalId ?? "", out count);
		s_purchases[item.LocalId ?? ""] = count + 1;
		if (onPurchaseCompleteEvent != null) onPurchaseCompleteEvent(new PurchaseEvent(item, receipt));
	}

	public static int GetPurchaseCount(PurchasableItem item)
	{
		int count;
		return s_purchases.TryGetValue(item.LocalId ?? "", out count) ? count : 0;
	}
}
