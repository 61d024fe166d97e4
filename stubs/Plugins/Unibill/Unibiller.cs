// Stand-in of the Unibill plug-in: Unibiller, the in-app purchase service. Every purchase fails unless a test says otherwise.
using System;
using System.Collections.Generic;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public enum UnibillError { UNIBILL_INITIALISE_FAILED }

public struct PItem
{
	public string Id;
	public string Name;
	public string PurchaseType;
	public string Description;
}

public class PurchasableItem
{
	public string Id;
	public string name;
	public string localizedPriceString;
}

public static class Unibiller
{
	// Not Unibill's: only a test sets this, to make initiatePurchase answer paid.
	public static bool purchasesSucceed = false;

	public static event Action<UnibillState> onBillerReady;
	public static event Action<bool> onTransactionsRestored;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseComplete;

	static readonly List<PurchasableItem> _inventory = new List<PurchasableItem>();

	// No store answers with products or prices, so the list of products the store confirmed is empty.
	public static PurchasableItem[] AllPurchasableItems
	{
		get { return new PurchasableItem[0]; }
	}

	public static UnibillError[] Errors
	{
		get { return new UnibillError[0]; }
	}

	public static void AddStuffInInventory(PItem[] items)
	{
		_inventory.Clear();
		foreach (PItem item in items)
			_inventory.Add(new PurchasableItem { Id = item.Id, name = item.Name });
	}

	public static void Initialise()
	{
		if (onBillerReady != null)
			onBillerReady(UnibillState.SUCCESS);
	}

	public static string[] GetAllPurchaseReceipts(PurchasableItem item)
	{
		return new string[0];
	}

	public static void initiatePurchase(string productId)
	{
		PurchasableItem item = _inventory.Find(i => i.Id == productId) ?? new PurchasableItem { Id = productId, name = productId };
		Action<PurchasableItem> answer = purchasesSucceed ? onPurchaseComplete : onPurchaseFailed;
		if (answer != null)
			answer(item);
	}
}
