/*
 * Fills a scroller with one store button per item: in buy mode each def of the category's
 * inventory type marked for the store, in sell mode each owned inventory entry of that type.
 * SetCategoryWithID picks the category and resets to buy mode; Buy and Sell switch the mode. Every
 * mode switch, or category change while shown, tears down the old buttons and builds new ones.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop page of one category: items to buy, or in sell mode the owned items to sell. While
/// it is open only the HUD takes touches, the world camera is off and the shop music plays.
/// </summary>
public class Popup_Store_Category : Popup
{
	public List<CategoryType> categories = new List<CategoryType>();
	public GameObject buttonTemplate;
	public Rubberband_Scroller scroller;
	public Button buttonBack;
	public Button buttonClose;
	public Button buttonBuy;
	public Button buttonSell;
	public GameObject backgroundBuySell;

	private CategoryType _category;
	private bool _sellMode;

	public void SetCategoryWithID(string inID)
	{
		_category = null;
		// There is no break, so with duplicate IDs the last matching category wins.
		foreach (CategoryType category in categories)
		{
			if (category.ID == inID)
			{
				_category = category;
			}
		}
		// An unknown ID leaves _category null, which makes RefreshButtons do nothing and hides the
		// buy and sell controls.
		if (_category == null)
		{
			Debug.LogError("Popup_Store_Category: no category " + inID);
			return;
		}
		_sellMode = false;
		UpdateTitle(_category.labelName);
		// While hidden, the rebuild waits for Show.
		if (shown)
		{
			RefreshButtons();
		}
	}

	public override void Show()
	{
		base.Show();
		InputManager.instance.SetActiveTouchLayerSetWithName("HUDOnly");
		Camera_Underground.instance.camera.enabled = false;
		AudioManager.instance.SetShopMusic();
		UpdateUI();
		RefreshButtons();
	}

	public override void Hide()
	{
		InputManager.instance.SetActiveTouchLayerSetWithName("Normal");
		Camera_Underground.instance.camera.enabled = true;
		AudioManager.instance.SetWorldMusic();
		base.Hide();
	}

	public override void UpdateUI()
	{
		bool showBuySell = _category != null && _category.showBuySell;
		if (backgroundBuySell != null)
		{
			backgroundBuySell.SetActiveRecursively(showBuySell);
		}
		if (buttonBuy != null && buttonSell != null)
		{
			buttonBuy.gameObject.SetActiveRecursively(showBuySell);
			buttonSell.gameObject.SetActiveRecursively(showBuySell);
			// The button for the current mode is disabled, so only the other mode can be picked.
			if (_sellMode)
			{
				buttonBuy.Enable();
				buttonSell.Disable();
			}
			else
			{
				buttonBuy.Disable();
				buttonSell.Enable();
			}
		}
	}

	public override void ButtonRelease(string inAction)
	{
		switch (inAction)
		{
		case "Buy":
		case "Sell":
			_sellMode = inAction == "Sell";
			UpdateUI();
			RefreshButtons();
			break;
		case "RefreshAfterSell":
			RefreshButtons();
			break;
		case "Back":
			AnalyticsControl.popModal();
			InstantHide();
			Popup_Store_Categories.instance.Show();
			break;
		case "Close":
			AnalyticsControl.popModal();
			AnalyticsControl.popModal();
			Hide();
			break;
		}
		// Runs for every action, after the local handling.
		base.ButtonRelease(inAction);
	}

	/// <summary>
	/// Buttons are named so that the scroller lists items by required level, then price.
	/// </summary>
	private void RefreshButtons()
	{
		if (_category == null || scroller == null)
		{
			return;
		}
		// Children are copied to a list first so that buttonsGroup isn't changed while it is being
		// walked.
		List<Transform> oldButtons = new List<Transform>();
		foreach (Transform child in scroller.buttonsGroup)
		{
			oldButtons.Add(child);
		}
		foreach (Transform child in oldButtons)
		{
			// Detaching takes the old buttons out of buttonsGroup at once, since Destroy removes
			// them only at the end of the frame and RearrangeButtons runs before then.
			child.parent = null;
			Destroy(child.gameObject);
		}
		scroller.ResetScrolling();

		if (_sellMode)
		{
			foreach (InventoryItem item in PlayerData.instance.inventoryItemList)
			{
				if (item.itemDef != null && item.itemDef.itemType == _category.inventoryType && item.ownedNumber > 0)
				{
					AddButton(item.itemDef, item);
				}
			}
		}
		else
		{
			foreach (InventoryItemDef def in DefsOfType(_category.inventoryType))
			{
				if (def.storeInStore)
				{
					AddButton(def, null);
				}
			}
		}
		scroller.RearrangeButtons();
	}

	private void AddButton(InventoryItemDef inDef, InventoryItem inSellItem)
	{
		// The copy is made inactive so that its OnEnable runs only once its fields are set.
		bool templateActive = buttonTemplate.activeSelf;
		buttonTemplate.SetActive(false);
		GameObject buttonObject = (GameObject)Instantiate(buttonTemplate);
		buttonTemplate.SetActive(templateActive);
		// Zero padding makes text order match numeric order. Example: level 5, 120 gems and name
		// Carrot give 005_0000120_Carrot, which sorts before 012_0000010_Beet.
		buttonObject.name = inDef.storeRequiredLevelToBuy.ToString("D3") + "_" + inDef.storeCost.ToString("D7") + "_" + inDef.defName;
		buttonObject.transform.parent = scroller.buttonsGroup;
		Button_Store button = buttonObject.GetComponent<Button_Store>();
		button.itemDef = inDef;
		button.sellItem = inSellItem;
		// A button is in sell mode exactly when it was given an owned item.
		button.sellMode = inSellItem != null;
		button.scroller = scroller;
		buttonObject.SetActiveRecursively(true);
		button.UpdateUI();
		if (scroller.spriteClipper != null)
		{
			scroller.spriteClipper.SetClipRecursively(buttonObject.transform);
		}
	}

	private static InventoryItemDef[] DefsOfType(InventoryType inType)
	{
		ItemData itemData = MonoSingleton<ItemData>.instance;
		switch (inType)
		{
		case InventoryType.Plant:
			return itemData.veggieDefs;
		case InventoryType.SeedPacket:
			return itemData.seedDefs;
		case InventoryType.Furniture:
			return itemData.furnitureDefs;
		case InventoryType.Decoration:
			return itemData.decorationDefs;
		case InventoryType.Bunny:
			return itemData.bunnyDefs;
		case InventoryType.StarStore:
			return itemData.starStoreDefs;
		}
		// Any other inventory type, such as SmoothMove, lists no items.
		return new InventoryItemDef[0];
	}
}
