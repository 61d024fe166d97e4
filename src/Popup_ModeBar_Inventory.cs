/*
 * Builds and runs a scrolling bar of inventory buttons for one configured mode, which Show picks
 * by matching managerOption against the serialized options. Show sets the zone's interact mode,
 * places the bar at its hidden position and calls RefreshButtons to rebuild the list.
 * RefreshButtons detaches the existing buttons into cButtons, and AddButtonWithItemDef reuses any
 * whose item definition matches; buttons left over are despawned back to the pool. DragHide and
 * DragShow slide the bar away and back around a drag, and DragShow hides the bar when nothing is
 * left to offer. A tutorial arrow and a repeated-tap help dialog explain the drag mechanics.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Popup_ModeBar_Option
{
	public string name;
	public string title;
	public InventoryType inventoryType;
	public DecorationType decorationType;
	public string emptyStoreCategory;
	public bool isDrilldown;
	public InteractMode interactMode;
	/// <summary>
	/// Icon scale and offset are applied only to newly spawned buttons; reused buttons keep the
	/// values they already have.
	/// </summary>
	public float iconScale = 0.5f;
	public Vector3 iconOffset = Vector3.zero;
	public Vector2 showPosition = new Vector2(0, 82);
	public Vector2 hidePosition = new Vector2(0, -75);
}

[System.Serializable]
public class Popup_ModeBar_Inventory : Popup
{
	/// <summary>
	/// Scratch list used during RefreshButtons. It holds the buttons detached from the scroller so
	/// AddButtonWithItemDef can claim them, and whatever is still in it afterwards is despawned.
	/// </summary>
	private List<Transform> cButtons = new List<Transform>();
	
	public Popup_ModeBar_Option[] options;
	/// <summary>
	/// Option chosen in Show; RefreshButtons does nothing while it is null.
	/// </summary>
	private Popup_ModeBar_Option usesOption;
	
	public GameObject groupEmptyButton;
	public GameObject buttonTemplate;
	public Button buttonClose;
	public exSpriteBorder scrollerBG;
	public Rubberband_Scroller scroller;
	
	public TutorialArrow arrow;
	/// <summary>
	/// Set by ShowArrowIfShouldBeActive and cleared by Hide and Exit_Popup. While it is true,
	/// DragHide hides the arrow and DragShowComplete brings it back.
	/// </summary>
	private bool shouldArrowBeActive = false;
	/// <summary>
	/// Number of taps since the last reset; OnButtonTapped raises the help dialog at 3, and Show
	/// and the dialog path reset it.
	/// </summary>
	private int consecButtonTouchReleaseCount;
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the static helpers below return without doing
	/// anything while it is null.
	/// </summary>
	public static Popup_ModeBar_Inventory instance = null;
	public static void UpdateButtonUIs()
	{
		if (instance == null)
			return;
		
		// Calls UpdateUI on the Button_Inventory of every button currently in the scroller.
		foreach (Transform child in instance.scroller.buttonsGroup)
		{
			Button_Inventory iButtonInventory = child.GetComponent<Button_Inventory>();
			iButtonInventory.UpdateUI();
		}
	}
	
	public static void RefreshButtonsPlease(bool inUpdateUIs = true)
	{
		if (instance == null)
			return;
		
		instance.RefreshButtons(inUpdateUIs);
	}
	
	void Awake()
	{
		instance = this;

		// Widths are derived from the screen width, e.g. resolution.x 1024 gives a bubble width of
		// (1024-140)*2 = 1768, a close button x of 1768/4-10 = 432, a scroller background width of
		// 1700 and a collider width of 1700/2-4 = 846.
		spriteBubble.width = (MonoSingletonNoCreate<PlatformManager>.instance.resolution.x - 140) * 2.0f;
		
		buttonClose.transform.localPosition = new Vector3(spriteBubble.width / 2.0f / 2.0f - 10, buttonClose.transform.localPosition.y, buttonClose.transform.localPosition.z);
		scrollerBG.width = spriteBubble.width - 68;
		
		BoxCollider scrollerCollider = (BoxCollider)scroller.collider;
		scrollerCollider.size = new Vector3(scrollerBG.width / 2.0f - 4, scrollerCollider.size.y, scrollerCollider.size.z);
	}
	
	public override void OnDestroy()
	{
		// The instance is cleared and base cleanup runs only when the application is not shutting
		// down.
		if (!DataStateControl.applicationClosing)
		{
			instance = null;
			base.OnDestroy();
		}
	}
	
	public override void Init_Popup() {
	}
	
	/// <summary>
	/// Rebuilds the buttons without refreshing their UIs, then either slides the bar back to
	/// showPosition over 0.5 seconds or hides it. The hide path pops one analytics modal, pops a
	/// second one if the bar was a drilldown, and clears isDrilldown before Hide.
	/// </summary>
	public void DragShow()
	{
		RefreshButtons(false);

		bool shouldClose = false;
		// In seed packet mode the bar closes unless some plant patch is Clear, because a seed has
		// nowhere to go otherwise. An empty patch group also leaves shouldClose true.
		if (usesOption.inventoryType == InventoryType.SeedPacket)
		{
			shouldClose = true;
			foreach (Transform patchT in Zone.instance.plantPatchesGroup)
			{
				PlantPatch patch = patchT.GetComponent<PlantPatch>();
				if (patch.state == PlantPatchCurrentState.Clear)
				{
					shouldClose = false;
					break;
				}
			}
		}
		
		if (scroller.buttonsGroup.childCount == 0 || shouldClose)
		{
			if (isDrilldown)
			{
				AnalyticsControl.popModal();
			}
			AnalyticsControl.popModal();
			
			isDrilldown = false;
			Hide();
		}
		else
		{
			// When the tween finishes it calls DragShowComplete on this object, which restores the
			// tutorial arrow.
			iTween.MoveTo(gameObject, iTween.Hash("x", showPosition.x, "y", showPosition.y, "time", 0.5f, "oncomplete", "DragShowComplete", "oncompletetarget", gameObject));
		}
	}
	
	public void DragShowComplete()
	{
		if (shouldArrowBeActive)
		{
			ShowArrowIfShouldBeActive();
		}
	}
	
	public void DragHide()
	{
		if (shouldArrowBeActive)
		{
			// Only the arrow object is hidden; shouldArrowBeActive stays true so DragShowComplete
			// can show the arrow again.
			arrow.gameObject.SetActiveRecursively(false);
		}
		
		iTween.MoveTo(gameObject, iTween.Hash("x", hidePosition.x, "y", hidePosition.y, "time", 0.5f));
	}
	
	/// <summary>
	/// Order matters here: usesOption must be chosen before the positions, paint definition and
	/// sort order are derived from it. RefreshButtons does nothing unless shown is true, so it runs
	/// after base.Show.
	/// </summary>
	public override void Show()
	{
		Init();
		ResetConsecButtonTapCounter();
		
		// Takes the first option whose name equals managerOption. If none matches, usesOption
		// keeps whatever an earlier Show chose.
		foreach (Popup_ModeBar_Option option in options)
		{
			if (option.name == managerOption)
			{
				usesOption = option;
				Zone.instance.SetInteractMode(option.interactMode);
				break;
			}
		}
		
		isDrilldown = usesOption.isDrilldown;
		
		// Authored y values assume a 768-pixel-tall screen. At resolution.y 640 the shift is 128,
		// so a show y of 82 becomes -46 and a hide y of -75 becomes -203.
		showPosition.y = usesOption.showPosition.y - (768f - MonoSingletonNoCreate<PlatformManager>.instance.resolution.y);
		hidePosition.y = usesOption.hidePosition.y - (768f - MonoSingletonNoCreate<PlatformManager>.instance.resolution.y);
		transform.position = new Vector3(hidePosition.x, hidePosition.y, transform.position.z);
		
		// In decoration modes the zone's paintItemDef is set to a fixed item definition for the
		// wallpaper, floor or pipe type. Other modes leave paintItemDef unchanged.
		if (usesOption.inventoryType == InventoryType.Decoration)
		{
			switch (usesOption.decorationType)
			{
				case DecorationType.Wallpaper:
					Zone.instance.paintItemDef = MonoSingleton<ItemData>.instance.GetItemDefWithDefID("0x512bd78f001c008b");
					break;
				case DecorationType.Floor:
					Zone.instance.paintItemDef = MonoSingleton<ItemData>.instance.GetItemDefWithDefID("0x512bd78f001c00ac");
					break;
				case DecorationType.Pipe:
					Zone.instance.paintItemDef = MonoSingleton<ItemData>.instance.GetItemDefWithDefID("0x512bd78f001c00b4");
					break;
			}
		}
		
		// Seed and decoration modes sort ascending; their buttons are named with a zero-padded
		// unlock level and cost in AddButtonWithItemDef. Every other mode sorts descending.
		if (usesOption.inventoryType == InventoryType.Decoration || usesOption.inventoryType == InventoryType.SeedPacket)
		{
			scroller.sortAscending = true;
		}
		else
		{
			scroller.sortAscending = false;
		}

		base.Show();
		scroller.ResetScrolling();
		RefreshButtons(true);
		ShowArrowIfShouldBeActive();
	}
	
	/// <summary>
	/// Acts only in furniture mode while the quest with the given ID is incomplete, and hides the
	/// close button in that case. The arrow is configured only when it follows a different button
	/// or is inactive, so repeated calls from Show and DragShowComplete do not reset it.
	/// </summary>
	private void ShowArrowIfShouldBeActive()
	{
		if (usesOption.inventoryType == InventoryType.Furniture &&
			!MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02d3")
		)
		{
			buttonClose.gameObject.SetActive(false);
			
			bool haveAFurnitureItem = false;
			foreach (InventoryItem item in PlayerData.instance.inventoryItemList)
			{
				if (item.itemDef.itemType == InventoryType.Furniture)
				{
					haveAFurnitureItem = true;
					break;
				}
			}
			
			// The arrow is shown only when the player owns some furniture and the scroller holds
			// one or two buttons. It points at the last of those buttons.
			if (haveAFurnitureItem && scroller.buttonsGroup.childCount > 0 && scroller.buttonsGroup.childCount < 3)
			{
				shouldArrowBeActive = true;
				Transform lastButtonTransform = scroller.buttonsGroup.GetChild(scroller.buttonsGroup.childCount - 1);
				if (arrow.follow2DTransform != lastButtonTransform || !arrow.gameObject.activeSelf)
				{
					arrow.SetRedSkin();
					arrow.direction = ZoneTileDirection.Left;
					arrow.offset = new Vector3(115f, 0, 0);
					arrow.follow2DTransform = lastButtonTransform;
					arrow.follow3DTransform = null;
					arrow.SetText("Drag stuff into your burrow to place it.");
					arrow.gameObject.SetActiveRecursively(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Pops an analytics modal only when the bar is currently shown, so calling Hide again does not
	/// pop twice.
	/// </summary>
	public override void Hide()
	{
		if (shown)
		{
			AnalyticsControl.popModal();
		}
		
		if (shouldArrowBeActive)
		{
			shouldArrowBeActive = false;
			arrow.gameObject.SetActiveRecursively(false);
		}
		
		// On low-quality platforms, unused assets are unloaded each time the bar hides.
		if (MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Low)
		{
			Resources.UnloadUnusedAssets();
		}
		
		base.Hide();
	}
	
	/// <summary>
	/// Rebuilds the scroller from the current option and reuses button objects where it can. It
	/// returns without doing anything unless the bar is shown and an option has been chosen.
	/// </summary>
	public void RefreshButtons(bool inUpdateUIs = true)
	{
		if (!shown)
			return;
		
		if (usesOption == null)
			return;
		
		titleLabel.text = usesOption.title;
		
		// Children are copied into a list before they are detached, because changing a parent
		// while enumerating buttonsGroup would change the collection being walked.
		cButtons.Clear();
		foreach(Transform buttonTransform in scroller.buttonsGroup)
		{
			cButtons.Add(buttonTransform);
		}

		foreach (Transform buttonTransform in cButtons)
		{
			buttonTransform.parent = null;
		}
		
		// Seed and decoration buttons are catalogue entries: they have no inventory item and show
		// an owned count of 1. Until both seed-planting tutorials are done, only seeds sold in the
		// store that can be bought at level 1 or lower are listed.
		if (usesOption.inventoryType == InventoryType.SeedPacket)
		{
			if (!MonoSingleton<TutorialManager>.instance.IsSeedPlantingTutorialComplete() ||
				!MonoSingleton<TutorialManager>.instance.IsSeedPlanting2TutorialComplete()
			)
			{
				foreach (InventoryItemDef tSeedDef in MonoSingleton<ItemData>.instance.seedDefs)
				{
					if (tSeedDef.storeRequiredLevelToBuy <= 1 && tSeedDef.storeInStore)
					{
						Button_Inventory iButtonInventory = AddButtonWithItemDef(tSeedDef);
						iButtonInventory.inventoryItem = null;
						iButtonInventory.ownedNumber = 1;
					}
				}
			}
			else
			{
				foreach (InventoryItemDef tSeedDef in MonoSingleton<ItemData>.instance.seedDefs)
				{
					Button_Inventory iButtonInventory = AddButtonWithItemDef(tSeedDef);
					iButtonInventory.inventoryItem = null;
					iButtonInventory.ownedNumber = 1;
				}
			}
		}
		else if (usesOption.inventoryType == InventoryType.Decoration)
		{
			foreach (InventoryItemDef tDecorationDef in MonoSingleton<ItemData>.instance.decorationDefs)
			{
				if (tDecorationDef.itemType == InventoryType.Decoration && tDecorationDef.decorationType == usesOption.decorationType && tDecorationDef.storeInStore)
				{
					Button_Inventory iButtonInventory = AddButtonWithItemDef(tDecorationDef);
					iButtonInventory.inventoryItem = null;
					iButtonInventory.ownedNumber = 1;
				}
			}
		}
		else if (usesOption.inventoryType == InventoryType.None)
		{
			// Owned items with no type get their guid in the button name and carry their real
			// owned count.
			foreach (InventoryItem iInventoryItem in PlayerData.instance.inventoryItemList)
			{
				if (iInventoryItem.itemDef.itemType == InventoryType.None)
				{
					Button_Inventory iButtonInventory = AddButtonWithItemDef(iInventoryItem.itemDef, iInventoryItem.guid);
					iButtonInventory.inventoryItem = iInventoryItem;
					iButtonInventory.ownedNumber = iInventoryItem.ownedNumber;
				}
			}
		}
		else
		{
			// Every owned item of the option's type gets its own button with a count of 1. Reuse
			// matches on itemDef alone, so with two items of the same definition the first reuses
			// an old button and the second gets a freshly spawned one.
			foreach (InventoryItem iInventoryItem in PlayerData.instance.inventoryItemList)
			{
				if (iInventoryItem.itemDef.itemType == usesOption.inventoryType)
				{
					Button_Inventory iButtonInventory = AddButtonWithItemDef(iInventoryItem.itemDef, iInventoryItem.guid);
					iButtonInventory.inventoryItem = iInventoryItem;
					iButtonInventory.ownedNumber = 1;
				}
			}
		}

		// Buttons not claimed by AddButtonWithItemDef are unregistered, despawned and have their
		// memory released. A child without the component is only logged.
		foreach (Transform buttonTransform in cButtons)
		{
			Button_Inventory iButtonInventory = buttonTransform.GetComponent<Button_Inventory>();
			if (iButtonInventory != null)
			{
				iButtonInventory.TouchUnregisterAndDespawn("Button_Inventory");
				iButtonInventory.ReleaseMemory();
			}
			else
			{
				Debug.LogError(buttonTransform.name + " has no Button_Inventory component");
			}
		}

		if (inUpdateUIs)
		{
			UpdateButtonUIs();
		}

		// Lays out the buttons after they have all been parented.
		scroller.RearrangeButtons();
		
		if (usesOption.inventoryType == InventoryType.SeedPacket)
		{
			// In seed packet mode the tutorial manager decides whether the bar can be closed.
			buttonClose.gameObject.active = MonoSingleton<TutorialManager>.instance.CanCloseSeedPacketInventory();
		}
		else
		{
			buttonClose.gameObject.active = true;
		}

		// The empty-state group is shown only when no buttons remain.
		if (scroller.buttonsGroup.childCount == 0)
		{
			groupEmptyButton.active = true;
		}
		else
		{
			groupEmptyButton.active = false;
		}
	}
	
	/// <summary>
	/// Returns a button for inItemDef parented to the scroller. It first reuses a detached button
	/// from cButtons with the same itemDef and removes it from that list so it escapes despawning;
	/// otherwise it spawns one from the pool. Callers set inventoryItem and ownedNumber afterwards.
	/// </summary>
	private Button_Inventory AddButtonWithItemDef(InventoryItemDef inItemDef, int guid = -1)
	{
		GameObject buttonGO = null;
		Button_Inventory iButtonInventory = null;
		
		foreach (Transform button in cButtons)
		{
			Button_Inventory iBI = button.GetComponent<Button_Inventory>();
			if (iBI.itemDef == inItemDef)
			{
				buttonGO = button.gameObject;
				iButtonInventory = iBI;
				// Breaking right after Remove is needed because changing a list inside its foreach
				// would throw on the next step.
				cButtons.Remove(button);
				break;
			}
		}
		
		if (buttonGO == null)
		{
			buttonGO = PoolManager.Pools["Button_Inventory"].Spawn(buttonTemplate.transform).gameObject;
			
			if (inItemDef.itemType == InventoryType.SeedPacket || inItemDef.itemType == InventoryType.Decoration)
			{
				// Builds the catalogue name. For example, an item that needs level 5 while the
				// player is level 3, with no star cost and a coin cost of 250, is named
				// "005_0000250_" plus its name. At player level 5 or above the level part is
				// "000", and a star cost above 0 sets the leading digit to 1.
				int unlockLevel = PlayerData.instance.level >= inItemDef.storeRequiredLevelToBuy ? 0 : inItemDef.storeRequiredLevelToBuy;
				string unlockLevelString = string.Format("{0:000}", unlockLevel);
				string typeAndCostString = (inItemDef.storeStarCost > 0 ? "1" : "0") + string.Format("{0:000000}", Mathf.Max(inItemDef.storeCost, inItemDef.storeStarCost));
				buttonGO.name = unlockLevelString + "_" + typeAndCostString + "_" + inItemDef.name;
			}
			else
			{
				string itemGUIDName = string.Empty;
				// The default guid of -1 gives just the item name; a guid of 12 gives "12_" plus
				// the name.
				if (guid >= 0)
				{
					itemGUIDName = guid.ToString() + "_";
				}
				
				itemGUIDName += inItemDef.name;
				
				buttonGO.name = itemGUIDName;
			}
			
			iButtonInventory = buttonGO.GetComponent<Button_Inventory>();
			iButtonInventory.SetIconScale(usesOption.iconScale);
			iButtonInventory.SetIconOffset(usesOption.iconOffset);
			iButtonInventory.itemDef = inItemDef;
			// The count starts at 0 for a new button and is overwritten by every caller in
			// RefreshButtons.
			iButtonInventory.ownedNumber = 0;
		}
		
		buttonGO.transform.parent = scroller.buttonsGroup;
		
		return iButtonInventory;
	}
	
	public override void ButtonRelease(string inAction)
	{
		switch (inAction)
		{
			// Store does anything only when the option names a store category. It hides this bar
			// at once, opens that category, pops a drilldown modal if present, then pops one more
			// modal and pushes two tracked modals: one for the store and one for the category.
			case "Store":
				if (usesOption.emptyStoreCategory != string.Empty)
				{
					if (isDrilldown)
					{
						AnalyticsControl.popModal();
						isDrilldown = false;
					}
					
					InstantHide();
					Popup_Store_Category storeCategory = (Popup_Store_Category)HUDManager.instance.GetPopupPrefabWithName("ShopCategory");
					storeCategory.SetCategoryWithID(usesOption.emptyStoreCategory);
					storeCategory.Show();
					
					AnalyticsControl.popModal();
					AnalyticsControl.pushModal();
					AnalyticsControl.trackModal("/store", false);
					
					AnalyticsControl.pushModal();
					AnalyticsControl.trackModal("/store#" + Popup_Store_Categories.getCategoryAnalytic(usesOption.emptyStoreCategory), false);
				}
				break;
			// Close pops a modal here only when the bar is not a drilldown.
			case "Close":
				if (!isDrilldown)
				{
					AnalyticsControl.popModal();
				}
				break;
		}

		// The base handler runs after every action, whether or not this switch matched it.
		base.ButtonRelease(inAction);
	}
	
	/// <summary>
	/// Despawns every button, hides the arrow, then runs the base exit and puts the zone back in
	/// normal interact mode. The buttons are copied to a list first for the same reason as in
	/// RefreshButtons.
	/// </summary>
	public override void Exit_Popup()
	{
		List<Transform> iButtons = new List<Transform>();
		foreach(Transform buttonTransform in scroller.buttonsGroup)
		{
			iButtons.Add(buttonTransform);
		}
		
		foreach (Transform buttonTransform in iButtons)
		{
			Button_Inventory iButtonInventory = buttonTransform.GetComponent<Button_Inventory>();
			if (iButtonInventory != null)
			{
				iButtonInventory.TouchUnregisterAndDespawn("Button_Inventory");
				iButtonInventory.ReleaseMemory();
			}
			else
			{
				Debug.LogError(buttonTransform.name + " has no Button_Inventory component");
			}
		}
		
		if (shouldArrowBeActive)
		{
			shouldArrowBeActive = false;
			arrow.gameObject.SetActiveRecursively(false);
		}
		
		base.Exit_Popup();
		Zone.instance.SetInteractMode(InteractMode.Normal);
	}
	
	/// <summary>
	/// Decoration modes ignore taps. Otherwise the third consecutive tap queues a help dialog for
	/// seed, bunny, furniture or plant modes and resets the count. Other types have no text, so
	/// their count is never reset and keeps rising.
	/// </summary>
	public void OnButtonTapped()
	{
		if (usesOption.inventoryType == InventoryType.Decoration)
		{
			return;
		}
		
		consecButtonTouchReleaseCount++;
		
		if (consecButtonTouchReleaseCount >= 3)
		{
			string dialogDescription = string.Empty;
			string titleText = string.Empty;
			switch (usesOption.inventoryType)
			{
				case InventoryType.SeedPacket:
					dialogDescription = "You can plant crops by dragging seeds to an empty patch.";
					titleText = "Help";
					break;
				case InventoryType.Bunny:
					dialogDescription = "You can drag a bunny into your burrow.";
					titleText = "Help";
					break;
				case InventoryType.Furniture:
					dialogDescription = "Drag furniture into your burrow.";
					titleText = "Help";
					break;
				case InventoryType.Plant:
					dialogDescription = "Drag food to a bunny.";
					titleText = "Help";
					break;
			}
		
			if (dialogDescription != string.Empty)
			{
				MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(
					new SequentialPopupItem {
						seqType = SequentialPopupType.NoMoney,
						dialogText = dialogDescription,
						titleText = titleText
					}
					, false
				);
				ResetConsecButtonTapCounter();
			}
		}
	}
	
	public void ResetConsecButtonTapCounter()
	{
		consecButtonTouchReleaseCount = 0;
	}
}
