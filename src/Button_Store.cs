/*
 * Store list entry for buying or selling one item. UpdateUI builds a per-button material from
 * textures fetched through TextureManager and keeps it until ReleaseMemory. ReleaseMemory runs on
 * OnSpawned and OnDisable; it destroys the material and unloads the textures. UpdateUI then lays
 * out the name, habitat icon, price or level lock, owned count, sale badge and energy.
 * ButtonRelease hands the item, sell item and mode to the Store_Buy_Item popup, and CanBuy tests
 * the level plus the star or gem balance.
 */
using UnityEngine;

public class Button_Store : Button_RubberBandBase
{
	/// <summary>
	/// UpdateUI and ButtonRelease both need itemDef. sellItem is read only in sell mode, for a
	/// bunny's name and experience.
	/// </summary>
	public InventoryItemDef itemDef;

	public InventoryItem sellItem;

	public Bonus_Amount_Icon bonusAmountIcon;

	public exSpriteBorder spriteBG;

	public GameObject groupStarBurst;

	public exSpriteFont labelName;

	public exSpriteFont bonusAmountName;

	public exSpriteFont bonusAmountType;

	public exSpriteFont labelPrice;

	public GameObject iconGem;

	public GameObject iconCash;

	public GameObject iconStar;

	public GameObject iconSale;

	public GameObject iconNew;

	public GameObject iconClearance;

	public GameObject iconBonus;

	public TextureLoader iconHabitatLoader;

	public exSprite iconInteractMoney;

	public exSprite iconInteractEnergy;

	public GameObject groupOwnedNumber;

	public exSpriteFont labelOwnedNumber;

	public GameObject groupEnergy;

	public exSpriteFont labelEnergy;

	public GameObject groupLevelLock;

	public exSpriteFont labelLevelLock;

	public exSprite iconLevelLock;

	public bool sellMode;

	public GameObject iconQuad;

	/// <summary>
	/// True while iconMat and the fetched textures belong to this button. It stops UpdateUI from
	/// rebuilding the material and tells ReleaseMemory there is something to free.
	/// </summary>
	private bool iconSet;

	private Material iconMat;

	private Texture2D iconTexture;

	private Texture2D iconMaskTexture;

	/// <summary>
	/// Frees the previous icon before UpdateUI runs, so the following UpdateUI fetches textures for
	/// the current itemDef instead of keeping the old material.
	/// </summary>
	public void OnSpawned()
	{
		ReleaseMemory();
		UpdateUI();
	}

	/// <summary>
	/// The level gate comes first. Items with a star cost are then checked only against stars,
	/// others against gems, e.g. storeStarCost 0 and storeCost 50 need at least 50 gems.
	/// </summary>
	public bool CanBuy()
	{
		if (PlayerData.instance.level >= itemDef.storeRequiredLevelToBuy)
		{
			if (itemDef.storeStarCost > 0)
			{
				if (PlayerData.instance.stars >= itemDef.storeStarCost)
				{
					return true;
				}
			}
			else if (PlayerData.instance.gems >= itemDef.storeCost)
			{
				return true;
			}
		}
		return false;
	}

	public override void ButtonRelease(string inAction)
	{
		// While the shop tutorial runs, only the item with this definition ID opens the popup.
		// Other touches return before the base release.
		if (itemDef.defID != "0x512bd78f001c0263" && MonoSingleton<TutorialManager>.instance.IsLearningHowToShop())
		{
			return;
		}
		Popup_Store_Buy_Item popup_Store_Buy_Item = (Popup_Store_Buy_Item)HUDManager.instance.GetPopupPrefabWithName("Store_Buy_Item");
		popup_Store_Buy_Item.itemDef = itemDef;
		popup_Store_Buy_Item.sellItem = sellItem;
		popup_Store_Buy_Item.sellMode = sellMode;
		popup_Store_Buy_Item.levelUpMode = false;
		HUDManager.instance.ShowPopup("Store_Buy_Item", false, false);
		base.ButtonRelease(inAction);
	}

	public override void OnDisable()
	{
		base.OnDisable();
		ReleaseMemory();
	}

	/// <summary>
	/// Frees only when a material was built and a texture is held. The shared material reference is
	/// cleared after the destroy so the quad holds no reference to it, then the textures are
	/// unloaded by name.
	/// </summary>
	public override void ReleaseMemory()
	{
		if (iconSet && !(iconTexture == null))
		{
			Object.Destroy(iconMat);
			iconQuad.renderer.sharedMaterial = null;
			if (MonoSingleton<TextureManager>.instance != null)
			{
				MonoSingleton<TextureManager>.instance.UnloadTextureWithID(iconTexture.name);
				if (iconMaskTexture != null)
				{
					MonoSingleton<TextureManager>.instance.UnloadTextureWithID(iconMaskTexture.name);
				}
			}
		}
		// Reset even when nothing was freed, so the next UpdateUI builds the material again.
		iconSet = false;
	}

	public override void UpdateUI()
	{
		// At quality level 0 or below, the icon quad is set to 192 on every axis.
		if ((int)MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= 0)
		{
			iconQuad.transform.localScale = new Vector3(192f, 192f, 192f);
		}
		// The material is built once per spawn, and only while the button is active in the
		// hierarchy. A missing texture leaves iconSet false so a later UpdateUI can try again.
		if (!iconSet && base.gameObject.activeInHierarchy)
		{
			if (itemDef == null)
			{
				Debug.LogError("Itemdef");
			}
			if (MonoSingleton<TextureManager>.instance != null)
			{
				iconTexture = MonoSingleton<TextureManager>.instance.GetTextureWithID(itemDef.iconName);
				if (iconTexture == null)
				{
					iconSet = false;
					return;
				}
				iconMat = new Material(Shader.Find("SBI Mobile/Transparent/Diffuse (Alpha) (Mask Color Tint) (Clipping)"));
				// Furniture uses its "_alpha" texture as the mask; other items use their main
				// texture as their own mask.
				if (itemDef.itemType == InventoryType.Furniture)
				{
					iconMaskTexture = MonoSingleton<TextureManager>.instance.GetTextureWithID(itemDef.iconName + "_alpha");
				}
				else
				{
					iconMaskTexture = MonoSingleton<TextureManager>.instance.GetTextureWithID(itemDef.iconName);
				}
			}
			iconMat.SetTexture("_MainTex", iconTexture);
			Color white = Color.white;
			// The tint stays white unless furniture has a color def.
			if (itemDef.itemType == InventoryType.Furniture && itemDef.furnitureColorDef != null)
			{
				white = itemDef.furnitureColorDef.color;
			}
			iconMat.SetTexture("_MaskTex", iconMaskTexture);
			iconMat.SetColor("_Color", white);
			iconQuad.renderer.sharedMaterial = iconMat;
			iconSet = true;
		}
		// -1 means a rate is unset. Furniture with a gem rate shows the money icon (money wins if
		// both rates are set), furniture with only an energy rate shows energy, and everything
		// else shows neither.
		if (itemDef.itemType == InventoryType.Furniture && itemDef.furnitureGemsGainedPerMinute != -1f)
		{
			((Component)iconInteractMoney).active = true;
			((Component)iconInteractEnergy).active = false;
		}
		else if (itemDef.itemType == InventoryType.Furniture && itemDef.furnitureEnergyGainedPerMinute != -1f)
		{
			((Component)iconInteractMoney).active = false;
			((Component)iconInteractEnergy).active = true;
		}
		else
		{
			((Component)iconInteractMoney).active = false;
			((Component)iconInteractEnergy).active = false;
		}
		// Star store and bunny entries write their generated name into itemDef.inGameName, not
		// just the label, e.g. starGiveStars 1500 gives "1,500 Stars" under a culture that groups
		// with commas.
		if (itemDef.itemType == InventoryType.StarStore)
		{
			if (itemDef.starGiveStars != -1)
			{
				itemDef.inGameName = itemDef.starGiveStars.ToString("N0") + " Stars";
			}
			else
			{
				itemDef.inGameName = itemDef.starGiveGems.ToString("N0") + " Gems";
			}
		}
		if (itemDef.itemType == InventoryType.Bunny)
		{
			itemDef.inGameName = BreedData.instance.GetSpeciesDefWithID(itemDef.bunnySpeciesID).storeName;
		}
		// When selling a bunny, its own name replaces the species store name unless that name is
		// empty.
		if (itemDef.itemType == InventoryType.Bunny && sellMode)
		{
			if (sellItem.bunnyName == string.Empty)
			{
				labelName.text = itemDef.inGameName;
			}
			else
			{
				labelName.text = sellItem.bunnyName;
			}
		}
		else
		{
			labelName.text = itemDef.inGameName;
		}
		if (itemDef.itemType == InventoryType.Bunny)
		{
			((Component)iconHabitatLoader).active = true;
			HabitatDef habitatDefWithID = BreedData.instance.GetHabitatDefWithID(BreedData.instance.GetSpeciesDefWithID(itemDef.bunnySpeciesID).habitatID);
			iconHabitatLoader.SetTextureAndReload(habitatDefWithID.iconName, string.Empty);
		}
		else
		{
			((Component)iconHabitatLoader).active = false;
		}
		// The level lock applies only when buying; sell mode always shows a price.
		if (PlayerData.instance.level < itemDef.storeRequiredLevelToBuy && !sellMode)
		{
			iconGem.SetActiveRecursively(false);
			iconStar.SetActiveRecursively(false);
			iconCash.SetActiveRecursively(false);
			groupLevelLock.SetActiveRecursively(true);
			labelLevelLock.text = "Level " + itemDef.storeRequiredLevelToBuy;
			// The mesh is refreshed first so the label's bounding rect fits the new text. The icon
			// and label are then centered as a pair: the icon width plus a 12 gap plus the label
			// width gives x, e.g. 40 + 12 + 80 = 132, putting the icon at -66 and the label at 66.
			MeshFilter component = ((Component)labelLevelLock).GetComponent<MeshFilter>();
			labelLevelLock.ForceUpdateMesh(component.mesh);
			float num2 = ((exPlane)iconLevelLock).boundingRect.width + 12f;
			Rect boundingRect = ((exPlane)labelLevelLock).boundingRect;
			float x = num2 + boundingRect.width;
			((Component)iconLevelLock).transform.localPosition = new Vector3(0f - x / 2f, ((Component)iconLevelLock).transform.localPosition.y, ((Component)iconLevelLock).transform.localPosition.z);
			((Component)labelLevelLock).transform.localPosition = new Vector3(x / 2f, ((Component)labelLevelLock).transform.localPosition.y, ((Component)labelLevelLock).transform.localPosition.z);
			((Component)labelPrice).active = false;
		}
		else
		{
			groupLevelLock.SetActiveRecursively(false);
			((Component)labelPrice).active = true;
			exSprite val = null;
			// Star store items show a cash price with two decimals, items with a star cost show
			// stars when buying, and everything else shows gems.
			if (itemDef.itemType == InventoryType.StarStore)
			{
				iconGem.SetActiveRecursively(false);
				iconStar.SetActiveRecursively(false);
				iconCash.SetActiveRecursively(true);
				val = iconCash.GetComponent<exSprite>();
				labelPrice.text = itemDef.starDollarCost.ToString("N2");
			}
			else if (itemDef.storeStarCost > 0 && !sellMode)
			{
				iconGem.SetActiveRecursively(false);
				iconStar.SetActiveRecursively(true);
				iconCash.SetActiveRecursively(false);
				val = iconStar.GetComponent<exSprite>();
				labelPrice.text = itemDef.storeStarCost.ToString("N0");
			}
			else
			{
				iconGem.SetActiveRecursively(true);
				iconStar.SetActiveRecursively(false);
				iconCash.SetActiveRecursively(false);
				val = iconGem.GetComponent<exSprite>();
				if (!sellMode)
				{
					// A gem cost of zero or less shows "FREE".
					string text = ((itemDef.storeCost <= 0) ? "FREE" : itemDef.storeCost.ToString("N0"));
					labelPrice.text = text;
				}
				else
				{
					// The sell price starts from storeSellValue. For bunnies it is recomputed from
					// the level derived from the sold bunny's experience.
					int num3 = itemDef.storeSellValue;
					if (itemDef.itemType == InventoryType.Bunny)
					{
						int levelFromExperienceAmt = FSMBunny.GetLevelFromExperienceAmt(sellItem.bunnyExperience);
						num3 = FSMBunny.GetSellValueWithLevel(num3, levelFromExperienceAmt);
					}
					labelPrice.text = num3.ToString("N0");
				}
			}
			// Same centering as the level lock, using the currency sprite chosen above.
			if (((Component)labelPrice).active)
			{
				MeshFilter component2 = ((Component)labelPrice).GetComponent<MeshFilter>();
				labelPrice.ForceUpdateMesh(component2.mesh);
				float num5 = ((exPlane)val).boundingRect.width + 12f;
				Rect boundingRect2 = ((exPlane)labelPrice).boundingRect;
				float num6 = num5 + boundingRect2.width;
				((Component)val).transform.localPosition = new Vector3(0f - num6 / 2f, ((Component)val).transform.localPosition.y, ((Component)val).transform.localPosition.z);
				((Component)labelPrice).transform.localPosition = new Vector3(num6 / 2f, ((Component)labelPrice).transform.localPosition.y, ((Component)labelPrice).transform.localPosition.z);
			}
		}
		// For inventory item types the label gets the owned count, or "0" when the player doesn't
		// have the item.
		switch (itemDef.itemType)
		{
		case InventoryType.Plant:
		case InventoryType.Furniture:
		case InventoryType.SeedPacket:
		case InventoryType.Decoration:
		case InventoryType.Bunny:
		{
			groupOwnedNumber.SetActiveRecursively(false);
			InventoryItem inventoryItem = PlayerData.instance.GetInventoryItem(itemDef.defID);
			if (inventoryItem != null)
			{
				labelOwnedNumber.text = inventoryItem.ownedNumber.ToString();
			}
			else
			{
				labelOwnedNumber.text = "0";
			}
			break;
		}
		default:
			groupOwnedNumber.SetActiveRecursively(false);
			break;
		}
		// saleStatus 0 hides all badges, 1 shows New, 2 shows Sale and 3 shows Clearance. Other
		// values leave the badges unchanged.
		if (itemDef.saleStatus == 0)
		{
			iconSale.SetActiveRecursively(false);
			iconNew.SetActiveRecursively(false);
			iconClearance.SetActiveRecursively(false);
		}
		else if (itemDef.saleStatus == 1)
		{
			iconSale.SetActiveRecursively(false);
			iconNew.SetActiveRecursively(true);
			iconClearance.SetActiveRecursively(false);
		}
		else if (itemDef.saleStatus == 2)
		{
			iconSale.SetActiveRecursively(true);
			iconNew.SetActiveRecursively(false);
			iconClearance.SetActiveRecursively(false);
		}
		else if (itemDef.saleStatus == 3)
		{
			iconSale.SetActiveRecursively(false);
			iconNew.SetActiveRecursively(false);
			iconClearance.SetActiveRecursively(true);
		}
		// Only plants show the energy they give.
		switch (itemDef.itemType)
		{
		case InventoryType.Plant:
			groupEnergy.SetActiveRecursively(true);
			labelEnergy.text = itemDef.plantGiveEnergy.ToString();
			break;
		default:
			groupEnergy.SetActiveRecursively(false);
			break;
		}
		bonusAmountIcon.BonusAmountUI();
	}
}
