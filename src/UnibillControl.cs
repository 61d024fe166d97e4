/*
 * Wraps the Unibiller in-app purchase library for the star store. Initialize attaches event
 * handlers, registers the star-store items and starts Unibiller; readiness arrives later through
 * OnBillerReady, which sets the initialized flag and reads the product list to refresh prices.
 * PurchaseProduct shows a Purchasing dialog and starts a purchase, and the outcome returns through
 * the handlers: completion grants currency and turns the same dialog into a success message,
 * failure and cancellation update or hide it, and each path lowers isAttemptingPurchase. OnReceipt
 * turns a server receipt reply's result code into success or failure and reports it to the stored
 * purchase callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnibillControl : MonoSingleton<UnibillControl>
{
	private Action<bool> _purchaseCallBack;
	/// <summary>
	/// Set by OnBillerReady; PurchaseProduct refuses to buy while it is false.
	/// </summary>
	private static bool _unibillerInitailized = false;
	private PurchasableItem[] _items;
	private string[] _receipts;
	
	/// <summary>
	/// Raised when a purchase starts and lowered by the success, failure and cancel popups.
	/// </summary>
	public static bool isAttemptingPurchase = false;
	

	public void Initialize(Action callBack)
	{
		// Keeps this object across scene loads so the Unibiller handlers stay attached.
		DontDestroyOnLoad(this);
		
		addListeners();
		
		Unibiller.AddStuffInInventory(MonoSingleton<ItemData>.instance.GetPurchasableItemsForStarStore());
		
		Unibiller.Initialise();
		
		// Runs as soon as Initialise returns; the initialized flag is set only later by
		// OnBillerReady.
		callBack();
	}

	void addListeners()
	{
		Unibiller.onBillerReady += OnBillerReady;
		Unibiller.onTransactionsRestored += OnTransactionsRestored;
		Unibiller.onPurchaseCancelled += OnCancelled;
		Unibiller.onPurchaseFailed += OnFailed;
		Unibiller.onPurchaseComplete += OnPurchased;
	}
	
	void removeListeners()
	{
		Unibiller.onBillerReady -= OnBillerReady;
		Unibiller.onTransactionsRestored -= OnTransactionsRestored;
		Unibiller.onPurchaseCancelled -= OnCancelled;
		Unibiller.onPurchaseFailed -= OnFailed;
		Unibiller.onPurchaseComplete -= OnPurchased;		
	}
	
	private void OnBillerReady( UnibillState i_state )
	{
		UnityEngine.Debug.Log("onBillerReady: " + i_state.ToString());
		_unibillerInitailized = true;
		// On a critical error each reported error is logged and the flag lowered, and the product
		// list is not read.
		if( i_state == UnibillState.CRITICAL_ERROR ){
			var errorList = Unibiller.Errors;
			foreach (UnibillError item in errorList) {
				
				UnityEngine.Debug.LogError (item.ToString());	
				_unibillerInitailized = false;
			}		 
		} else { Initialization(); }
	}
	
	void Initialization()
	{
		_items = Unibiller.AllPurchasableItems;
		productListReceived(_items);
	}
	
	private void OnTransactionsRestored( bool i_success )
	{
		UnityEngine.Debug.Log("onTransactionsRestored: " + i_success);				
	}
	
	private void OnCancelled( PurchasableItem i_item )
	{
		UnityEngine.Debug.Log("purchase cancelled: " + i_item.name);
		PurchaseCancelledHidePopup();
	}
	
	private void OnFailed( PurchasableItem i_item )
	{
		UnityEngine.Debug.Log("purchase failed : " + i_item.name);
		PurchaseFailedPopup();
	}
	
	/// <summary>
	/// Grants the item through OnPurchaseSuccess using the store item Id, with unknownItemId as the
	/// id passed to purchase logging; the item's receipts are kept in _receipts.
	/// </summary>
	private void OnPurchased( PurchasableItem i_item )
	{
		delegateNetworkData callback = new delegateNetworkData(OnReceipt);
		UnityEngine.Debug.Log("UnibillControl: name=" + i_item.name + "  id=" + i_item.Id);
		_receipts = Unibiller.GetAllPurchaseReceipts(i_item);
		
		string lastestReceipt = GetLastestReceipt();
		
		string ourId = "itemId";
		
		UnityEngine.Debug.Log("UnibillControl: UNKNOWN System");
		
		ourId = "unknownItemId";
		OnPurchaseSuccess(i_item.Id, ourId);
	}
	
	//-------------------------------------------------
	private void OnReceipt(object dataObject = null, string binary = "")
	{
		var dict = (Dictionary<string, object>)dataObject;
		
		// Defaults read as failure, so null data or a missing r key ends in the generic failure
		// branch and the callback receives false.
		string result = "failure";
		string prodId = "invalid";
		string inventoryItemId = "invalid";
		
		if ( dict != null )
		{
			if( dict.ContainsKey("r") && dict["r"] != null) {
				result = (string)dict["r"];	
			}
					
			if( dict.ContainsKey("iapPd") && dict["iapPd"] != null) {
				prodId = (string)dict["iapPd"];	
			}
			
			if( dict.ContainsKey("iapIid") && dict["iapIid"] != null) {
				inventoryItemId = (string)dict["iapIid"];	
			}		
		}
		
		UnityEngine.Debug.Log("*** ON RECEIPT *** result=" + result + " prodId=" + prodId);
		
		// Result codes: s is success; iapE carries eN and eS, iapAe carries iapEc; iapNe and iapPs
		// are rejected purchases; any other value is a generic failure. Every non-success branch
		// shows the failure popup.
		if(result == "s")
		{
			UnityEngine.Debug.Log("*** Successful purchase of prodId=" + prodId + "  itemId=" + inventoryItemId);
			OnPurchaseSuccess(prodId, inventoryItemId);
		}
		else if(result == "iapE")
		{
			long errNo = -1;
			string errStr = "invalid";
			if(dict.ContainsKey("eN") && dict["eN"] != null) {
				// The cast needs the value boxed as long; any other numeric type throws
				// InvalidCastException.
				errNo = (long)dict["eN"];		
			}
			
			if(dict.ContainsKey("eS") && dict["eS"] != null) {
				errStr = (string)dict["eS"];		
			}
			
			UnityEngine.Debug.Log("*** Http error on purchase of prodId=" + prodId + " errNo=" + errNo + " errStr=" + errStr);
			PurchaseFailedPopup();
		}
		else if(result == "iapAe")
		{
			long errCode = -1;
			if(dict.ContainsKey("iapEc") && dict["iapEc"] != null) {
				errCode = (long)dict["iapEc"];		
			}
			
			UnityEngine.Debug.Log("*** Http error on purchase of prodId=" + prodId + " errCode=" + errCode);
			PurchaseFailedPopup();
		}
		else if(result == "iapNe")
		{
			UnityEngine.Debug.Log("*** Potential hacker alert! prodId=" + prodId + " belongs to another user!");
			PurchaseFailedPopup();
		}
		else if(result == "iapPs")
		{
			UnityEngine.Debug.Log("*** Potential hacker alert! User is trying to re-use an old purchase!");
			PurchaseFailedPopup();
		}
		else
		{
			UnityEngine.Debug.Log("Generic failure!");
			PurchaseFailedPopup();
		}
		
		if(_purchaseCallBack != null)
		{
			// The callback gets true only for result s.
			_purchaseCallBack(result == "s");
		}
	}
	
	private void OnPurchaseSuccess(string prodId, string itemId)
	{
		PurchaseGiveToPlayer(prodId);
		PurchaseSuccessfulPopup();
		LoggingControl.logInAppPurchases(itemId, prodId);
		
		InventoryItemDef iid = MonoSingleton<ItemData>.instance.GetItemDefWithAppleID(prodId);
		if(iid != null) {
			UnityEngine.Debug.LogError("**** SENDING PURCHASE EVENT TO FIKSU: cost=" + iid.starDollarCost + " currencyCode=" + iid.starCurrencyCode);
			// Only in the prod environment is the purchase reported to the two tracking services
			// called here, with the item's dollar cost and currency code.
			if (ConfControl.environment == "prod") {
				Fiksu.UploadPurchaseEvent(string.Empty, iid.starDollarCost, iid.starCurrencyCode);
				FB.AppEvents.LogPurchase(iid.starDollarCost, iid.starCurrencyCode, null);
			}
		}
	}

	private string GetLastestReceipt ()
	{
		// Returns the last receipt, or an empty string when none were stored.
		return (_receipts == null || _receipts.Length == 0) ? string.Empty : _receipts[_receipts.Length - 1];
	}
	
	public void PurchaseProduct(string inProductID, Action<bool> purchaseCallBack)
	{	
		// Without a ready biller, the disabled dialog is shown, the callback receives false at
		// once and Initialise is called again so a later attempt can succeed.
		if(!_unibillerInitailized)
		{
			Popup_Description newJoystickAlert = (Popup_Description)HUDManager.instance.GetPopupPrefabWithName("Generic_Dialog");
			newJoystickAlert.showHideButton = true;
			newJoystickAlert.titleText = "In-App Purchases Disabled";
			newJoystickAlert.dialogText = "In-App Purchases are disabled in your device Settings.  Some game features will not be available.";
			HUDManager.instance.ShowPopup("Generic_Dialog");
			
			if(purchaseCallBack != null) {
				purchaseCallBack(false);
			}
			
			Unibiller.Initialise();
			return;
		}
		
		// Replaces any earlier callback, so only the latest purchase's caller is told the outcome.
		_purchaseCallBack = purchaseCallBack;
		Popup_Description newBuyingAlert = (Popup_Description)HUDManager.instance.GetPopupPrefabWithName("Generic_Dialog");
		newBuyingAlert.showHideButton = false;
		newBuyingAlert.titleText = "Store Update";
		newBuyingAlert.dialogText = "Purchasing...";
		HUDManager.instance.ShowPopup("Generic_Dialog");
		isAttemptingPurchase = true;
		
		Unibiller.initiatePurchase(inProductID);
	}
	
	
	void PurchaseSuccessfulPopup()
	{
		// Reuses the Generic_Dialog opened by PurchaseProduct; UpdateUI refreshes it in place with
		// its hide button shown.
		Popup_Description purchSuccPopup = (Popup_Description)HUDManager.instance.GetPopupPrefabWithName("Generic_Dialog");
		purchSuccPopup.showHideButton = true;
		
		purchSuccPopup.titleText = "Store Update";
		purchSuccPopup.dialogText = "Purchase succeeded!  Tap OK to continue.";
		purchSuccPopup.UpdateUI();
		
		isAttemptingPurchase = false;
	}
		
	
	void PurchaseFailedPopup()
	{
		Popup_Description purchFailPopup = (Popup_Description)HUDManager.instance.GetPopupPrefabWithName("Generic_Dialog");
		purchFailPopup.showHideButton = true;
		
		purchFailPopup.titleText = "Alert";
		purchFailPopup.dialogText = "Purchase failed!  Contact Google for assistance.  Tap OK to continue.";
		purchFailPopup.UpdateUI();
		
		isAttemptingPurchase = false;
	}
	
	
	void PurchaseCancelledHidePopup()
	{
		Popup_Description purchFailPopup = (Popup_Description)HUDManager.instance.GetPopupPrefabWithName("Generic_Dialog");
		// Hides the Purchasing dialog instead of showing a message.
		purchFailPopup.Hide();
		purchFailPopup.UpdateUI();
		
		isAttemptingPurchase = false;
	}
	
	
	void PurchaseGiveToPlayer(string inProductID)
	{
		// Looks the item up by store product id; with no match, nothing is granted and an error is
		// logged.
		InventoryItemDef iid = MonoSingleton<ItemData>.instance.GetItemDefWithAppleID(inProductID);
		
		if(iid != null)
		{
			// Stars and gems are each added only when positive, and each grant is logged with the
			// new balance.
			if(iid.starGiveStars > 0) {
				PlayerData.instance.AddStars(iid.starGiveStars, true);
				LoggingControl.logCurrencyAction(LogCurrencyType.Stars, iid.starGiveStars, PlayerData.instance.stars, LogCurrencySourceType.RealMoney, LogCurrencySourceId.None, iid.defID);
			}
			
			if(iid.starGiveGems > 0) {
				PlayerData.instance.AddGems(iid.starGiveGems, true);
				LoggingControl.logCurrencyAction(LogCurrencyType.Gems, iid.starGiveGems, PlayerData.instance.gems, LogCurrencySourceType.RealMoney, LogCurrencySourceId.None, iid.defID);
			}
		}
		else
		{
			Debug.LogError("MAJOR: Player paid money for product ID: " + inProductID + " and got nothing in return as there was no matching item definition");
		}
	}
	
	void productListReceived (PurchasableItem[] productList)
	{
		UnityEngine.Debug.Log("*** Products received from Apple: numReceived=" + productList.Length);
		
		List<InventoryItemDef> itemDefsForStore = new List<InventoryItemDef>(MonoSingleton<ItemData>.instance.starStoreDefs);
		bool isStillValid;
		// remove all store items that did not show up as valid in the store
		for(int i = 0; i < itemDefsForStore.Count; i++){
			InventoryItemDef iid = itemDefsForStore[i];
			isStillValid = false;
			foreach(PurchasableItem prod in productList)
			{
				if(iid.starAppleID == prod.Id)
				{
					isStillValid = true;
					// Strip off ... $
					char[] trimChars = {'$'};
					// Trim removes only '$' from the ends, so $4.99 parses as 4.99.
					float newPrice = float.Parse(prod.localizedPriceString.Trim(trimChars));
					
					// A changed price is written onto the shared item definition.
					if(iid.starDollarCost != newPrice)
					{
						UnityEngine.Debug.Log("*** Updating price for " + prod.Id + " from " + iid.starDollarCost + " to " + newPrice);
						iid.starDollarCost = newPrice;
					}
					break;
				}
			}
			
			if(!isStillValid)
			{
				itemDefsForStore.RemoveAt(i);
				// Stepping back keeps the index on the element that slid into the removed slot:
				// with [A, B, C] and B unmatched at 1, i returns to 0 and the loop moves on to C
				// at 1.
				i--;
			}
		}
	}
}
