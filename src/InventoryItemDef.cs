/*
 * Holds every property an item definition can have across plants, seed packets, furniture,
 * decorations, bunnies and star-store entries. Each type's loader fills the fields that fit it,
 * and the rest keep their defaults; DecorationCSVLoad, for example, sets only store, icon and
 * decoration fields. ItemData keeps these defs in per-type arrays and in a dictionary keyed by
 * defID. ExportProps writes one def back out as a comma-separated line.
 */
using System;
using System.IO;
using UnityEngine;

[System.Serializable]
public class InventoryItemDef : FigEditableArrayItemBase {

	public string defName = "-1";
	/// <summary>
	/// Stays -1 until ItemData.init converts defID into it with DefIDUtil.GetDefIDFromHexString.
	/// </summary>
	public long longDefID = (long)-1;
	/// <summary>
	/// Key of ItemData.itemDefsDict, so it must be unique across every item type.
	/// </summary>
	public string defID = "-1";
	public string inGameName = string.Empty;
	public string description = string.Empty;
	public string storeGroupName = "-1";
	public bool storeNewItem = true;
	public string storeBuyQuest = "-1";
	public InventoryType itemType;
	public bool infinite;
	public int storeCost;
	public int storeStarCost;
	public int storeRequiredLevelToBuy;
	public int storeSellValue;
	public bool storeInStore;
	public int saleStatus;
	public bool storeCanOnlyBuyOnce;
	public int starGiveStars;
	public int starGiveGems;
	public float starDollarCost;			
	public string seedPacketPlantID = string.Empty;
	public string seedPlantQuest = string.Empty;
	/// <summary>
	/// Matched by ItemData.GetItemDefWithAppleID and listed as the product ID by the star-store
	/// getters.
	/// </summary>
	public string starAppleID = string.Empty;
	public string starCurrencyCode = string.Empty;
	public string bunnySpeciesID = "-1";
	public int bunnyColorID;
	public string furnitureSetName = string.Empty;
	public string furnitureColorID = string.Empty;
	public string furnitureAudioDrop = string.Empty;
	public string furnitureInteractionType = string.Empty;
	public float furnitureEnergyUsedPerMinute;
	public float furnitureGemsGainedPerMinute;
	public float furnitureEnergyGainedPerMinute;
	public int furnitureGemsMax;
	public string furniturePlaceQuest = string.Empty;
	public string furnitureInteractQuest = string.Empty;
	public FurnitureColorDef furnitureColorDef;
	public string plantPatchName = string.Empty;
	public string plantGrowingResource = string.Empty;
	public int plantGrowingAmount;
	public float plantGiveEnergy = (float)1;
	public float plantGiveExperience = (float)10;
	public int plantPickExperience;
	public string plantFeedQuest = string.Empty;
	public string plantSellQuest = string.Empty;
	public string plantPickQuest = string.Empty;
	public int plantPickGems;
	public int plantGrowthTime;
	public int plantPickTime;
	public int plantBonusTime;
	public int plantBonusExperience;
	public int plantBonusGems;
	public GameObject plantChewFXPrefab;
	public PlantTransformState plantStartTransformState;
	public PlantTransformState plantEndTransformState;
	public string decorationQuest = string.Empty;
	public DecorationType decorationType;
	/// <summary>
	/// Set by DecorationCSVLoad from the pipe, floor or wallpaper material column; decorationMat2
	/// is set only for pipes, from the hidden pipe material.
	/// </summary>
	public Material decorationMat;
	public Material decorationMat2;
	public string decorationMatResource;
	public string decorationMat2Resource;
	public string iconName = string.Empty;
	public exAtlas iconAtlas;
	public GameObject inGamePrefab;
	public string inGamePrefabResource;

	public InventoryItemDef ()
	{
	}

	/// <summary>
	/// Builds one comma-separated line and writes it with Write, so no line break is added and the
	/// caller must separate rows. Values are not quoted, so a comma inside a name or description
	/// adds a column.
	/// </summary>
	public void ExportProps (StreamWriter inWriter)
	{
		string propLine = string.Empty;
		
		propLine += inGameName;
		propLine += ",";
		// inGamePrefab and iconAtlas must be set, as their names are read without a null check.
		propLine += inGamePrefab.name;
		propLine += ",";
		propLine += description;
		propLine += ",";
		propLine += infinite ? "1" : "-1";
		propLine += ",";
		propLine += storeCost.ToString ();
		propLine += ",";
		propLine += storeStarCost.ToString ();
		propLine += ",";
		propLine += storeRequiredLevelToBuy.ToString ();
		propLine += ",";
		propLine += storeSellValue.ToString ();
		propLine += ",";
		propLine += iconAtlas.name;
		propLine += ",";
		propLine += iconName;
		// The ten common columns end here and type-specific columns follow; a seed packet row has
		// 11 columns and a plant row 28.
		if (itemType == InventoryType.SeedPacket) {
			propLine += ",";
			propLine += seedPacketPlantID;
		}
		if (itemType == InventoryType.Plant) {
			propLine += ",";
			propLine += plantPatchName;
			propLine += ",";
			// Leaves an empty column between plantPatchName and plantGrowingAmount.
			propLine += ",";
			propLine += plantGrowingAmount.ToString ();
			propLine += ",";
			propLine += plantPickExperience.ToString ();
			propLine += ",";
			propLine += plantPickGems.ToString ();
			propLine += ",";
			propLine += plantGrowthTime.ToString ();
			propLine += ",";
			propLine += plantPickTime.ToString ();
			propLine += ",";
			propLine += plantBonusTime.ToString ();
			propLine += ",";
			propLine += plantBonusExperience.ToString ();
			propLine += ",";
			propLine += plantBonusGems.ToString ();
			propLine += ",";
			propLine += plantGiveEnergy.ToString ();
			propLine += ",";
			propLine += plantGiveExperience.ToString ();
			propLine += ",";
			// plantChewFXPrefab and both transform states must be set for plant rows.
			propLine += plantChewFXPrefab.name;
			propLine += ",";
			propLine += plantStartTransformState.offSet.x.ToString ();
			propLine += ",";
			propLine += plantStartTransformState.offSet.y.ToString ();
			propLine += ",";
			propLine += plantEndTransformState.scale.ToString ();
			propLine += ",";
			propLine += plantEndTransformState.offSet.x.ToString ();
			propLine += ",";
			propLine += plantEndTransformState.offSet.y.ToString ();
		}
		if (itemType == InventoryType.Decoration) {
			propLine += ",";
			propLine += decorationType.ToString ();
			// Each material adds a column only when set, so a decoration row has 11 to 13 columns
			// and a missing first material moves the second into its place.
			if (decorationMat != null) {
				propLine += ",";
				propLine += decorationMat.name;
			}
			if (decorationMat2 != null) {
				propLine += ",";
				propLine += decorationMat2.name;
			}
		}
		
		inWriter.Write (propLine);
	}
}
