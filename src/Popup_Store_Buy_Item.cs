/*
 * Buy-or-sell dialog for one store item: it shows the item's icon, name, price and owned count,
 * and either purchases itemDef or sells sellItem for gems. Callers set itemDef before Show, and
 * also sellItem and popupStoreCategory when selling. Show releases any old icon material, rebuilds
 * the UI and freezes the starburst at its first frame. Buy checks limits, then PlayerData answers
 * through onPurchaseComplete; Sell queues a yes/no dialog whose Yes action removes the item,
 * grants gems, logs counts and refreshes the category. Each frame, Update eases the bubble width
 * between the hidden and shown widths to slide the description panel in or out.
 */
using UnityEngine;
using BitwiseUtilities;
using GoogleAnalyticsV2;

public class Popup_Store_Buy_Item : Popup {

	public InventoryItemDef itemDef;
	public InventoryItem sellItem;
	
	public Popup_Store_Category popupStoreCategory;
	
	/// <summary>
	/// When true, CanBuy waives the player-level requirement.
	/// </summary>
	public bool levelUpMode = false;
	/// <summary>
	/// Switches the dialog from buying itemDef to selling sellItem; the price label then shows the
	/// sell value instead of the store cost.
	/// </summary>
	public bool sellMode = false;
	/// <summary>
	/// Target state of the description panel; Update moves the bubble width toward the matching
	/// width over several frames.
	/// </summary>
	public bool showDescription = false;
	
	public Transform groupBuy;
	public Transform groupInfo;
	/// <summary>
	/// Offset at full reveal: the buy group moves by this times the reveal fraction, and the info
	/// group by its negation.
	/// </summary>
	public float descriptionBuyGroupX = -50f;
	/// <summary>
	/// Bubble widths with and without the description; the reveal fraction is (width - hidden) /
	/// (shown - hidden), so 723 gives 0 and 1200 gives 1.
	/// </summary>
	public float descriptionShownWidth = 1200f;
	public float descriptionHiddenWidth = 723f;
	
	public exSpriteFont labelName;
	public exSpriteFont labelDescription;
	
	public GameObject groupOwnedNumber;
	public exSpriteFont labelOwnedNumber;
	
	public Button buttonBuy;
	public Button buttonColorChange;
	public Button buttonClose;
	public Button buttonInfo;
	
	public exSprite icon;
	public exSprite iconInteractMoney;
	public exSprite iconInteractEnergy;
	public TextureLoader iconHabitatLoader;
	public exSpriteFont labelHabitat;
	
	public exSpriteFont labelInfo;
	
	public exSpriteFont labelPrice;
	
	public GameObject groupStats;
	public exSpriteFont labelEnergy;
	public exSpriteFont labelXP;
	
	public GameObject iconGem;
	public GameObject iconCash;
	public GameObject iconStar;
	
	public GameObject animQuantity;
	public GameObject animStarburst;
	public GameObject animPrice;
	
	public GameObject iconQuad;
	
	/// <summary>
	/// Set once the icon material is built; UpdateUI only builds one while this is false, and
	/// ReleaseMemory clears it.
	/// </summary>
	private bool iconSet = false;
	private Material iconMat;
	private Texture2D iconTexture;
	private Texture2D iconMaskTexture;
	
	/// <summary>
	/// Path prefix for modal analytics; getAnalyticURI appends '#' and an item-specific suffix.
	/// </summary>
	public string analyticsURISoFar;

	/// <summary>
	/// Copies of itemDef the player holds, recomputed by each UpdateUI and read by CanBuy.
	/// </summary>
	private int ownedNumber;

	//***
	
	public override void Start() {
		base.Start();
	}
	
	public override void OnDisable() {
		base.OnDisable();
		// Unloads the icon textures whenever the popup object is disabled, so they are not held
		// while hidden.
		ReleaseMemory();
	}
	//***
	
	public void ReleaseMemory() {
		if ( iconSet ) {// manual memory release
			if (iconTexture != null) {
				Object.Destroy( iconMat );
				iconQuad.renderer.sharedMaterial = null;
				if (TextureManager.instance != null) {
					TextureManager.instance.UnloadTextureWithID (iconTexture.name);
					if (iconMaskTexture != null) {
						TextureManager.instance.UnloadTextureWithID (iconMaskTexture.name);
					}
				}
			}
		}
		iconSet = false;
	}

	public override void Show() {
		base.Show();
		// Clears the previous item's icon before UpdateUI, so a new itemDef gets its own texture
		// and material.
		ReleaseMemory ();
		UpdateUI();
		// One immediate Update step makes the bubble width and panel offsets match showDescription
		// before the first frame.
		Update();
		
		animPrice.animation.Rewind();
		animQuantity.animation.Rewind();
		animStarburst.animation.Rewind();
		
		//Static starburst
		animStarburst.animation["buy_starburst"].enabled = true;
		// Weight 1 with speed 0 pins the starburst clip at time 0 until a purchase sets its speed
		// back to 1.
		animStarburst.animation["buy_starburst"].weight = 1f;
		animStarburst.animation["buy_starburst"].time = 0f;
		animStarburst.animation["buy_starburst"].speed = 0f;
		
		// Pushes the modal entry that the Close action later pops.
		AnalyticsControl.pushModal();
		AnalyticsControl.trackModal(getAnalyticURI(), false);
	}

	//***
	
	string getAnalyticURI() {
		string inAction = analyticsURISoFar + "#";
		if(itemDef.itemType == InventoryType.Bunny) {
			inAction += itemDef.inGameName + "_" + itemDef.bunnyColorID;
		}
		else if(itemDef.itemType == InventoryType.Furniture) {
			inAction += itemDef.description;
		}
		else {
			inAction += itemDef.inGameName;
		}
		return inAction;
	}

	//***
	
	public override void Hide() {
		base.Hide();
	}
	
	//***
	
	public void ToggleDescription() {
		if(!showDescription) {
			showDescription = true;
			labelInfo.text = "Hide Info";
		}
		else {
			showDescription = false;
			labelInfo.text = "Show Info";
		}
	}
	
	//***
	
	public override void Update() {
		// While opening, the group's alpha follows the reveal fraction, so it fades in as the
		// bubble grows.
		if(showDescription && groupInfo.gameObject.active) {
			if(labelDescription.topColor.a < 1f) {
				float descriptionAlpha = (spriteBubble.width - descriptionHiddenWidth)/(descriptionShownWidth - descriptionHiddenWidth);
				groupInfo.SetAllChildEX2DColors(new Color(1f, 1f, 1f, descriptionAlpha));
			}
		}
		else if(!showDescription && groupInfo.gameObject.active) {
			// While closing, the fade follows the shrinking width, and at fraction 0 the group is
			// deactivated so it stops rendering.
			if(labelDescription.topColor.a > 0f) {
				float descriptionAlpha = (spriteBubble.width - descriptionHiddenWidth)/(descriptionShownWidth - descriptionHiddenWidth);
				groupInfo.SetAllChildEX2DColors(new Color(1f, 1f, 1f, descriptionAlpha));
				
				if(descriptionAlpha == 0 && groupInfo.gameObject.active) {
					groupInfo.gameObject.SetActiveRecursively(false);
				}
			}
		}
		
		// Grows the bubble at 1500 units per second, clamped at the shown width; e.g. at 30 fps it
		// gains 50 per frame, so 723 to 1200 takes about ten frames.
		if(showDescription && spriteBubble.width <= descriptionShownWidth) {
			if(!groupInfo.gameObject.active) {
				// The group is activated fully transparent so it fades in instead of appearing at
				// full opacity.
				groupInfo.SetAllChildEX2DColors(new Color(1f, 1f, 1f, 0f));
				groupInfo.gameObject.SetActiveRecursively(true);
			}
			
			spriteBubble.width = spriteBubble.width + 1500f*Time.deltaTime;
			if(spriteBubble.width >= descriptionShownWidth) {
				spriteBubble.width = descriptionShownWidth;
			}
			
			float descriptionAlpha = (spriteBubble.width - descriptionHiddenWidth)/(descriptionShownWidth - descriptionHiddenWidth);
			groupBuy.transform.localPosition = new Vector3(descriptionBuyGroupX * descriptionAlpha, 0f, 0f);
			groupInfo.transform.localPosition = new Vector3(-descriptionBuyGroupX * descriptionAlpha, 0f, 0f);
			
			// The close button moves from x 176 at fraction 0 to 356 at fraction 1, keeping its y
			// and z.
			buttonClose.transform.localPosition = new Vector3(176f + 180f*descriptionAlpha, buttonClose.transform.localPosition.y, buttonClose.transform.localPosition.z);
		}
		else if(!showDescription && spriteBubble.width >= descriptionHiddenWidth) {
			// Shrinks at the same rate, clamped at the hidden width, and moves the groups and
			// close button back with the falling fraction.
			spriteBubble.width = spriteBubble.width - 1500f*Time.deltaTime;
			if(spriteBubble.width <= descriptionHiddenWidth) {
				spriteBubble.width = descriptionHiddenWidth;
			}
			
			float descriptionAlpha = (spriteBubble.width - descriptionHiddenWidth)/(descriptionShownWidth - descriptionHiddenWidth);
			groupBuy.transform.localPosition = new Vector3(descriptionBuyGroupX * descriptionAlpha, 0f, 0f);
			groupInfo.transform.localPosition = new Vector3(-descriptionBuyGroupX * descriptionAlpha, 0f, 0f);
			
			buttonClose.transform.localPosition = new Vector3(176f + 180f*descriptionAlpha, buttonClose.transform.localPosition.y, buttonClose.transform.localPosition.z);
		}
	}
	
	//***
	
	public bool CanBuy() {
		// Only allow this player to buy one!
		if( itemDef.storeCanOnlyBuyOnce == true && ownedNumber > 0 ) {
			Popup_OK_Dialog popup = (Popup_OK_Dialog) HUDManager.instance.GetPopupPrefabWithName("OK_Dialog");
			popup.titleLabel.text = "Help";
			popup.dialogText = "You can only buy one of these!";
			popup.isSequential = false;
			HUDManager.instance.ShowPopup("OK_Dialog", false, false);
		}
		else if( ownedNumber >= 99 ) {
			Popup_OK_Dialog popup = (Popup_OK_Dialog) HUDManager.instance.GetPopupPrefabWithName("OK_Dialog");
			popup.titleLabel.text = "Help";
			popup.dialogText = "You can only buy 99 of these!";
			popup.isSequential = false;
			HUDManager.instance.ShowPopup("OK_Dialog", false, false);
		}
		else if(PlayerData.instance.level >= itemDef.storeRequiredLevelToBuy || levelUpMode == true) {
			if(itemDef.storeStarCost > 0) {
				return PlayerData.instance.CanAfford(itemDef, true, 0, 0);
			}
			else {
				return PlayerData.instance.CanAfford(itemDef, true, 0, 0);
			}
		}
		else {
			Popup_OK_Dialog popup = (Popup_OK_Dialog) HUDManager.instance.GetPopupPrefabWithName("OK_Dialog");
			popup.titleLabel.text = "Help";
			popup.dialogText = "You need to level up before you can buy this!";
			popup.isSequential = false;
			HUDManager.instance.ShowPopup("OK_Dialog", false, false);
		}
		return false;
	}
	
	private void TTUpdate(float deltaTime) {
	
	}
	
	public override void ButtonRelease(string inAction) {
		switch(inAction) {
			case "ToggleDescription":
				ToggleDescription();
				break;
			case "HabitatDescription":
				//habitat desc
				HUDManager.instance.ShowPopup("Bunny_Description", false, false);
				Popup_Description popupDesc = (Popup_Description) HUDManager.instance.GetPopupPrefabWithName("Bunny_Description");
				// The habitat is found through the bunny's species; the description popup is shown
				// first and then filled with that habitat's name and text.
				HabitatDef habitat = BreedData.instance.GetHabitatDefWithID(BreedData.instance.GetSpeciesDefWithID(itemDef.bunnySpeciesID).habitatID);
				popupDesc.titleText = habitat.name;
				popupDesc.SetText(habitat.description);
				AnalyticsControl.pushModal();
				break;
			case "Buy":
				// A purchase goes through CanBuy and then PlayerData.BuyItem, which reports back
				// through onPurchaseComplete.
				if(!sellMode) {
					if(CanBuy()) {
						PlayerData.instance.BuyItem(itemDef, onPurchaseComplete);
					}
				}
				else {
					// A bunny can be sold only while more than two are owned in the zone: with 3
					// owned the confirmation appears, with 2 the "keep at least two" dialog does.
					if(itemDef.itemType != InventoryType.Bunny || Zone.instance.GetTotalOwnedBunnyCount() > 2) {
						// A bunny's sell value is scaled by the level derived from its experience;
						// other items sell for the flat storeSellValue.
						int sellValue = itemDef.storeSellValue;
						if(itemDef.itemType == InventoryType.Bunny) {
							int bunnyLevel = FSMBunny.GetLevelFromExperienceAmt(sellItem.bunnyExperience);
							sellValue = FSMBunny.GetSellValueWithLevel(sellValue, bunnyLevel);
						}
						
						SequentialPopupItem seqItem = new SequentialPopupItem();
						seqItem.seqType = SequentialPopupType.YesNoDialog;
						seqItem.dialogText = "Are you sure you want to sell this for " + sellValue.ToString("N0") + " Gems?";
						// The queued dialog targets this popup, and the "Yes" case below completes
						// the sale.
						seqItem.targetResponder = this;
						
						MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(seqItem, false);
					}
					else {
						SequentialPopupItem seqItem = new SequentialPopupItem();
						seqItem.seqType = SequentialPopupType.NoMoney;
						seqItem.dialogText = "You need to keep at least two bunnies!";
						seqItem.titleText = "Uh Oh!";
						seqItem.targetResponder = this;
						
						MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(seqItem, false);
					}
				}
				break;
			case "Yes":
				// Completes a sale: removes sellItem, recomputes the value that the confirmation
				// showed, grants it as gems and plays the buy sound.
				PlayerData.instance.RemoveInventoryItem(sellItem, true);
					int gems = itemDef.storeSellValue;
					if(itemDef.itemType == InventoryType.Bunny) {
						int bunnyLevel = FSMBunny.GetLevelFromExperienceAmt(sellItem.bunnyExperience);
						gems = FSMBunny.GetSellValueWithLevel(gems, bunnyLevel);
					}
				PlayerData.instance.AddGems(gems, true, 0f);
				AudioManager.PlaySound("Buy");
				
				// manager count data:
				CountType ctype = CountType.Invalid;
				LogCurrencySourceId logSource = LogCurrencySourceId.None;
				switch ( itemDef.itemType ) {
				case InventoryType.Bunny:
					// log it: (for basic stats)
					LoggingControl.logInventoryAction(sellItem.guid, LogInvItemType.Bunny, itemDef.defID, LogInvAction.Sell, 0, -1 );
					// log it: (for count stats)
					ctype = CountType.BunnySold;
					logSource = LogCurrencySourceId.Bunny;
					// speciesdef counting: (separated by bunny type)
					BreedSpeciesDef speciesDef = BreedData.instance.GetSpeciesDefWithID(itemDef.bunnySpeciesID);
					if( speciesDef != null ) {
						CountData.instance.IncrementCount(speciesDef.defID, CountType.BunnySold, 1 );
					}
					break;
				case InventoryType.Furniture:
					// log it: (for basic stats)
					LoggingControl.logInventoryAction(sellItem.guid, LogInvItemType.Furniture, itemDef.defID, LogInvAction.Sell, 0, -1 );
					// log it: (for count stats)
					ctype = CountType.FurnitureSold;
					logSource = LogCurrencySourceId.Furniture;
					break;
				case InventoryType.Plant:
					// log it: (for basic stats)
					LoggingControl.logInventoryAction(sellItem.guid, LogInvItemType.Food, itemDef.defID, LogInvAction.Sell, 0, -1 );
					// quest counting:
					MonoSingleton<QuestData>.instance.IncrementQuestWithID(itemDef.plantSellQuest, 1, -1);
					// log it: (for count stats)
					ctype = CountType.PlantSold;
					logSource = LogCurrencySourceId.Food;
					break;
				}
				if( ctype != CountType.Invalid ) {
					CountData.instance.IncrementCount( itemDef.defID, ctype, 1 );
				}
				// log it:(for currency stats)
				LoggingControl.logCurrencyAction( LogCurrencyType.Gems, gems, PlayerData.instance.gems, LogCurrencySourceType.Store, logSource, itemDef.defID );
				
				// Hides this popup, then asks the category popup to refresh through its
				// RefreshAfterSell action.
				Hide();
				popupStoreCategory.ButtonRelease("RefreshAfterSell");
				break;
			case "ColorSwitch":
				//Find next color of the same type
				int itemDefIndex = 0;
				// Scans furnitureDefs once: firstItemDef keeps the group's first entry, and when
				// itemDef is found, the next array entry is used if it is in the same
				// storeGroupName, otherwise it wraps to firstItemDef. E.g. a group at indexes 4, 5
				// and 6 cycles 4, 5, 6, 4.
				InventoryItemDef firstItemDef = null;
				foreach(InventoryItemDef iDef in MonoSingleton<ItemData>.instance.furnitureDefs) {
					if(firstItemDef == null && iDef.storeGroupName == itemDef.storeGroupName) {
						firstItemDef = iDef;
					}
					
					if(iDef == itemDef) {
						InventoryItemDef nextiDef = null;
						if(MonoSingleton<ItemData>.instance.furnitureDefs.Length > itemDefIndex+1) {
							nextiDef = MonoSingleton<ItemData>.instance.furnitureDefs[itemDefIndex+1];
						}
						else {
							nextiDef = null;
						}

						if(nextiDef != null && nextiDef.storeGroupName == itemDef.storeGroupName) {
							itemDef = nextiDef;
						}
						else {
							itemDef = firstItemDef;
						}
						break;
					}
					itemDefIndex++;
				}
				// iconSet is still true here, so UpdateUI keeps the loaded texture and only
				// recolours the icon.
				UpdateUI();
				
				AnalyticsControl.trackModal(getAnalyticURI(), false);
				break;
			case "Close":
				AnalyticsControl.popModal(); // pop buy item
				break;

		}
		
 		// Every action, including those handled above, is also passed to the base popup.
 		base.ButtonRelease(inAction);
	}
	
	//***
	
	public void onPurchaseComplete(bool success) {
		if(success) {
			UpdateUI();
			AudioManager.PlaySound("Buy");
			
			MonoSingleton<FXManager>.instance.CreateDroppedEffect("BuyItem", 0f, 2f, 2f,
				animStarburst.transform.position + new Vector3(0f, 0f, 2f),
				Quaternion.Euler(90f, 0f, 0f));
			
			animPrice.animation.Rewind();
			animQuantity.animation.Rewind();
			animStarburst.animation.Rewind();
			
			//Play starburst once
			animStarburst.animation["buy_starburst"].speed = 1f;
			
			// The starburst speed was set back to 1 just above, undoing the freeze from Show so
			// the clip plays once.
			animPrice.animation.Play();
			animQuantity.animation.Play();
			animStarburst.animation.Play();
		}
	}
	
	//***
	
	public override void UpdateUI () {
		//Ownership number
		ownedNumber = 0;
		// Counts inventory entries of this definition; stacked SmoothMove items report their own
		// ownedNumber and end the scan. Placed furniture and bunnies in the zone are added on top,
		// e.g. 2 stored chairs plus 1 placed gives 3.
		foreach(InventoryItem invItem in PlayerData.instance.inventoryItemList) {
			if(invItem.itemDef == itemDef) {
				if(invItem.itemDef.itemType == InventoryType.SmoothMove ) {
					ownedNumber = invItem.ownedNumber;
					break;
				}
				else {
					ownedNumber++;
				}
			}
		}
		if(itemDef.itemType == InventoryType.Furniture) {
			foreach(Transform furnitureT in Zone.instance.furnitureGroup) {
				Furniture furnitureScript = furnitureT.GetComponent<Furniture>();
				if(furnitureScript.itemDef == itemDef) {
					ownedNumber++;
				}
			}
		}
		else if(itemDef.itemType == InventoryType.Bunny) {
			foreach(Transform bunnyT in Zone.instance.bunniesGroup) {
				FSMBunny fsmBunny = bunnyT.GetComponent<FSMBunny>();
				if(fsmBunny.itemDef == itemDef) {
					ownedNumber++;
				}
			}
		}
		labelOwnedNumber.text = ownedNumber.ToString();
		
		//show info button
		if(itemDef.itemType != InventoryType.Bunny) {
			// Only bunnies have a description panel; for other items it is forced closed, and the
			// bubble, close button and buy group snap to the hidden layout without animation.
			buttonInfo.active = false;
			labelInfo.text = "Show Info";
			labelInfo.active = false;
			showDescription = false;
			spriteBubble.width = descriptionHiddenWidth;
			buttonClose.transform.localPosition = new Vector3(176f, buttonClose.transform.localPosition.y, buttonClose.transform.localPosition.z);
			groupBuy.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
		else {
			buttonInfo.active = true;
			labelInfo.active = true;
		}
		
		// Builds the icon material once per Show, and only while the popup is active in the
		// hierarchy. Furniture uses a mask texture named with an "_alpha" suffix plus a colour
		// tint; other items use a vertex-tint shader.
		if(!iconSet && gameObject.activeInHierarchy) {
			
			if (itemDef == null)
			{
				Debug.LogError("Itemdef");
			}
			
			if(TextureManager.instance!=null) {
				iconTexture = TextureManager.instance.GetTextureWithID(itemDef.iconName);
				if(itemDef.itemType == InventoryType.Furniture) {
					iconMaskTexture = TextureManager.instance.GetTextureWithID(itemDef.iconName + "_alpha");
					iconMat = new Material(Shader.Find("SBI Mobile/Transparent/Diffuse (Alpha) (Mask Color Tint) (Clipping)"));
					if(itemDef.furnitureColorDef != null) {
						iconMat.SetColor("_Color", itemDef.furnitureColorDef.color);
					}
					iconMat.SetTexture("_MaskTex", iconMaskTexture);
				}
				else {
					iconMat = new Material(Shader.Find("SBI Mobile/Transparent/Diffuse (Alpha) (Vertex Tint) (Clipping)"));
				}
			}
			
			iconMat.SetTexture("_MainTex", iconTexture);
			
			iconQuad.renderer.sharedMaterial = iconMat;
			
			iconSet = true;
		}

		if(itemDef.itemType == InventoryType.Bunny) {
			// Writes the species' store name into the definition's inGameName, so the name label
			// and analytics path both use it.
			itemDef.inGameName = BreedData.instance.GetSpeciesDefWithID(itemDef.bunnySpeciesID).storeName;
		}
		
		if(itemDef.itemType == InventoryType.Bunny && sellMode) {
			// A sold bunny with a custom name shows that name; an empty name falls back to the
			// species store name.
			if(sellItem.bunnyName == string.Empty) {
				labelName.text = itemDef.inGameName;
			}
			else {
				labelName.text = sellItem.bunnyName;
			}
		}
		else {
			labelName.text = itemDef.inGameName;
		}


		if(itemDef.itemType == InventoryType.Bunny) {
			iconHabitatLoader.active = true;
			labelHabitat.active = true;
			HabitatDef habitat = BreedData.instance.GetHabitatDefWithID(BreedData.instance.GetSpeciesDefWithID(itemDef.bunnySpeciesID).habitatID);
			iconHabitatLoader.SetTextureAndReload(habitat.iconName, string.Empty);
			labelDescription.text = WordWrap.WrapText(BreedData.instance.GetSpeciesDefWithID(itemDef.bunnySpeciesID).description, labelDescription, 570);
			labelHabitat.text = habitat.name;
		}
		else {
			iconHabitatLoader.active = false;
			labelHabitat.active = false;
		}
		
		// In sell mode, the owned-count group shows only for stacked SmoothMove items.
		if(sellMode) {
			if(itemDef.itemType == InventoryType.SmoothMove ) {
				groupOwnedNumber.SetActiveRecursively(true);
			}
			else {
				groupOwnedNumber.SetActiveRecursively(false);
			}
		}
		
		// Star-store entries are named after what they grant: stars when starGiveStars is not -1,
		// otherwise gems, e.g. 50 stars gives "50 Stars".
		if(itemDef.itemType == InventoryType.StarStore) {
			groupOwnedNumber.SetActiveRecursively(false);
			//Get star gift item's name
			if(itemDef.starGiveStars != -1) {
				itemDef.inGameName = itemDef.starGiveStars + " Stars";
			}
			else {
				itemDef.inGameName = itemDef.starGiveGems + " Gems";
			}
		}
		
		// Star-store items show a cash price with two decimals; other items bought with stars show
		// a star price; everything else shows gems, with zero cost shown as FREE and sell mode
		// showing the level-scaled sell value.
		if(itemDef.itemType == InventoryType.StarStore) {
			iconGem.SetActiveRecursively(false);
			iconStar.SetActiveRecursively(false);
			iconCash.SetActiveRecursively(true);
			
			labelPrice.text = itemDef.starDollarCost.ToString("N2");
		}
		else if(itemDef.storeStarCost > 0 && !sellMode) {
			iconGem.SetActiveRecursively(false);
			iconStar.SetActiveRecursively(true);
			iconCash.SetActiveRecursively(false);
			
			labelPrice.text = itemDef.storeStarCost.ToString("N0");
		}
		else {
			iconGem.SetActiveRecursively(true);
			iconStar.SetActiveRecursively(false);
			iconCash.SetActiveRecursively(false);
			
			if(!sellMode) {
				string priceString = itemDef.storeCost > 0 ? itemDef.storeCost.ToString("N0") : "FREE";
				labelPrice.text = priceString;
			}
			else {
				int sellValue = itemDef.storeSellValue;
				if(itemDef.itemType == InventoryType.Bunny) {
					int bunnyLevel = FSMBunny.GetLevelFromExperienceAmt(sellItem.bunnyExperience);
					sellValue = FSMBunny.GetSellValueWithLevel(sellValue, bunnyLevel);
				}
				labelPrice.text = sellValue.ToString("N0");
			}
		}
		
		if(itemDef.itemType == InventoryType.Plant) {
			groupStats.SetActiveRecursively(true);
			labelEnergy.text = itemDef.plantGiveEnergy.ToString();
			labelXP.text = itemDef.plantGiveExperience.ToString();
		}
		else {
			groupStats.SetActiveRecursively(false);
		}

		// The colour button is hidden for anything other than furniture in a colour group
		// (storeGroupName not "-1"), and for coloured grouped furniture in sell mode; a colour
		// definition also tints the icon.
		buttonColorChange.gameObject.active = true;
		if(itemDef.itemType == InventoryType.Furniture && itemDef.storeGroupName != "-1") {
			if(itemDef.furnitureColorDef != null) {
				if(!sellMode) {
					buttonColorChange.gameObject.active = true;
				}
				else {
					buttonColorChange.gameObject.active = false;
				}
				iconQuad.renderer.material.SetColor("_Color", itemDef.furnitureColorDef.color);
			}
		}
		else {
			buttonColorChange.gameObject.active = false;
		}
		
		// Furniture that earns gems per minute shows the money icon; otherwise furniture that
		// gives energy per minute shows the energy icon. A rate of -1 means the item does not have
		// it.
		if(itemDef.itemType == InventoryType.Furniture && itemDef.furnitureGemsGainedPerMinute != -1f) {
			iconInteractMoney.active = true;
			iconInteractEnergy.active = false;
		}
		else if(itemDef.itemType == InventoryType.Furniture && itemDef.furnitureEnergyGainedPerMinute != -1f) {
			iconInteractMoney.active = false;
			iconInteractEnergy.active = true;
		}
		else {
			iconInteractMoney.active = false;
			iconInteractEnergy.active = false;
		}
	}
}
