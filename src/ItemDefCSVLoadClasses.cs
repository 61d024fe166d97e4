/*
 * Each LoadEntry reads one record's named columns through the Load helpers of CSVReaderItemBase.
 * It fills an InventoryItemDef that it gets from ItemData.instance.AddNewItemDef for its inventory
 * type: star-store offer, bunny, veggie, seed packet or furniture. The icon atlas comes from
 * ItemData.instance.atlases at the index of that inventory type. Prefab names get a prefix such as
 * "Veggies:" or "Furniture:". Quest-reference columns are kept as raw '&'-joined strings, which
 * CountData.updateAllQuestsWithCountData later splits to link quests back to these definitions.
 */
using UnityEngine;
using System;


[System.Serializable]
public class StarStoreCSVLoad : CSVReaderItemBase {
	
	/// <summary>
	/// Star-store entries are always placed in the store at level 0; stars, gems, price and AppleID
	/// come from the record.
	/// </summary>
	public override void LoadEntry() {
		InventoryItemDef starStoreDef = ItemData.instance.AddNewItemDef(InventoryType.StarStore);
		starStoreDef.collapsed = true;
		starStoreDef.defName = this.LoadString("DefName");
		starStoreDef.name = starStoreDef.defName;
		starStoreDef.defID = this.LoadString("DefID");

		starStoreDef.iconName = this.LoadString("IconName");
		starStoreDef.iconAtlas = ItemData.instance.atlases[(int)InventoryType.StarStore];
		starStoreDef.storeInStore = true;
		starStoreDef.storeRequiredLevelToBuy = 0;
		
		starStoreDef.starGiveStars = this.LoadInt("Stars");
		starStoreDef.starGiveGems = this.LoadInt("Gems");
		starStoreDef.starDollarCost = this.LoadFloat("Money");
		starStoreDef.starAppleID = this.LoadString("AppleID");
	}
}

[System.Serializable]
public class BunnyCSVLoad : CSVReaderItemBase {

	public override void LoadEntry() {
		InventoryItemDef bunnyDef = ItemData.instance.AddNewItemDef(InventoryType.Bunny);
		bunnyDef.collapsed = true;
		bunnyDef.defName = this.LoadString("DefName");
		bunnyDef.name = bunnyDef.defName;
		bunnyDef.defID = this.LoadString("DefID");
		bunnyDef.name = "Bunny" + bunnyDef.defID;
		bunnyDef.iconName = this.LoadString("IconName");
		bunnyDef.iconAtlas = ItemData.instance.atlases[(int)InventoryType.Bunny];
		// Every bunny gets the same prefab resource, whatever its record says.
		bunnyDef.inGamePrefabResource = "Bunnies:Bunny_1";
		bunnyDef.storeCost = this.LoadInt("GemCost");		
		bunnyDef.storeStarCost = this.LoadInt("StarCost");
		bunnyDef.saleStatus = this.LoadInt("SaleStatus");
		bunnyDef.storeSellValue = this.LoadInt("SellGemValue");
		// A SellGemValue of -1 means half the gem cost, rounded down by integer division, so a
		// cost of 25 gives 12.
		if(bunnyDef.storeSellValue == -1) {
			bunnyDef.storeSellValue = bunnyDef.storeCost / 2;
		}
		bunnyDef.storeRequiredLevelToBuy = this.LoadInt("Level");
		bunnyDef.storeInStore = this.LoadBool("InStore");
		bunnyDef.storeCanOnlyBuyOnce = this.LoadBool("CanOnlyBuyOnce");
		bunnyDef.storeBuyQuest = this.LoadString("BuyQuestRef");
		// Links the bunny to a BreedSpeciesDef, and CountData keys bunny bought, owned and sold
		// counts by that species.
		bunnyDef.bunnySpeciesID = this.LoadString("SpeciesIDRef");
		bunnyDef.bunnyColorID = this.LoadInt("ColorID");	
		BreedData.instance = (BreedData)GameObject.FindObjectOfType(typeof(BreedData));
	}
}

[System.Serializable]
public class VeggieCSVLoad : CSVReaderItemBase {
	
	public override void LoadEntry() {
		InventoryItemDef plantDef = ItemData.instance.AddNewItemDef(InventoryType.Plant);
		plantDef.collapsed = true;
		plantDef.defName = this.LoadString("DefName");
		plantDef.name = plantDef.defName;
		plantDef.defID = this.LoadString("DefID");
		plantDef.inGameName = this.LoadString("InGameName");
		plantDef.inGamePrefabResource = "Veggies:" + this.LoadString("InGamePrefab");
		plantDef.description = this.LoadString("Description");
		plantDef.iconName = this.LoadString("IconName");
		plantDef.storeCost = this.LoadInt("GemCost");
		plantDef.storeStarCost = this.LoadInt("StarCost");
		plantDef.saleStatus = this.LoadInt("SaleStatus");
		plantDef.storeSellValue = this.LoadInt("SellGemValue");
		// The same -1 rule applies: half of storeCost.
		if(plantDef.storeSellValue == -1) {
			plantDef.storeSellValue = plantDef.storeCost / 2;
		}
		plantDef.storeRequiredLevelToBuy = this.LoadInt("Level");
		plantDef.storeInStore = this.LoadBool("InStore");
		plantDef.storeCanOnlyBuyOnce = this.LoadBool("CanOnlyBuyOnce");
		plantDef.storeBuyQuest = this.LoadString("BuyQuestRef");
		plantDef.iconAtlas = ItemData.instance.atlases[(int)InventoryType.Plant];
		plantDef.plantPatchName = this.LoadString("PatchName");
		plantDef.plantGrowingResource = "Veggies:" + this.LoadString("GrowingPlantPrefab");
		plantDef.plantGrowingAmount = this.LoadInt("GrowingAmount");
		// The chew effect is resolved to a prefab from PrefabManager at load time rather than kept
		// as a name.
		plantDef.plantChewFXPrefab = PrefabManager.instance.GetPrefabWithID("FX:"+this.LoadString("ChewFXPrefab"));
		
		// Only offsets are read for the start state, so its scale keeps PlantTransformState's
		// default; the end state also reads a scale.
		plantDef.plantStartTransformState = new PlantTransformState();
		plantDef.plantStartTransformState.offSet.x = this.LoadFloat("StartOffsetX");
		plantDef.plantStartTransformState.offSet.y = this.LoadFloat("StartOffsetY");
		
		plantDef.plantEndTransformState = new PlantTransformState();
		plantDef.plantEndTransformState.scale = this.LoadFloat("FinishGrowScale");
		plantDef.plantEndTransformState.offSet.x = this.LoadFloat("FinishOffsetX");
		plantDef.plantEndTransformState.offSet.y = this.LoadFloat("FinishOffsetY");
		
		// These three references and BuyQuestRef are the quest links CountData reads for this
		// plant.
		plantDef.plantFeedQuest = this.LoadString("FeedQuestRef");
		plantDef.plantSellQuest = this.LoadString("SellQuestRef");
		plantDef.plantPickQuest = this.LoadString("PickQuestRef");
		
		plantDef.plantGiveEnergy = this.LoadInt("BunnyEnergy");
		plantDef.plantGiveExperience = this.LoadInt("BunnyExperience");
		plantDef.plantPickExperience = this.LoadInt("PickExperience");
		plantDef.plantGrowthTime = this.LoadInt("GrowthTime");
		plantDef.plantPickTime = this.LoadInt("PickTime");
		plantDef.plantBonusTime = this.LoadInt("BonusTime");
		plantDef.plantBonusExperience = this.LoadInt("BonusExperience");
		plantDef.plantBonusGems = this.LoadInt("BonusGems");
	}
}

[System.Serializable]
public class SeedCSVLoad : CSVReaderItemBase {
	
	public override void LoadEntry() {
		InventoryItemDef seedDef = ItemData.instance.AddNewItemDef(InventoryType.SeedPacket);
		seedDef.collapsed = true;
		seedDef.defName = this.LoadString("DefName");
		seedDef.name = seedDef.defName;
		seedDef.defID = this.LoadString("DefID");
		seedDef.inGameName = this.LoadString("InGameName");
		seedDef.description = this.LoadString("Description");
		seedDef.iconName = this.LoadString("IconName");
		seedDef.storeCost = this.LoadInt("GemCost");
		seedDef.storeStarCost = this.LoadInt("StarCost");		
		seedDef.saleStatus = this.LoadInt("SaleStatus");
		seedDef.storeSellValue = this.LoadInt("SellGemValue");
		// The same -1 rule applies: half of storeCost.
		if(seedDef.storeSellValue == -1) {
			seedDef.storeSellValue = seedDef.storeCost / 2;
		}
		seedDef.storeRequiredLevelToBuy = this.LoadInt("Level");
		seedDef.storeInStore = this.LoadBool("InStore");			
		seedDef.iconAtlas = ItemData.instance.atlases[(int)InventoryType.SeedPacket];
		// All seed packets share ItemData's single in-game prefab.
		seedDef.inGamePrefab = ItemData.instance.seedPacketInGamePrefab;
		seedDef.seedPacketPlantID = this.LoadString("GrowPlantIDRef");
		seedDef.seedPlantQuest = this.LoadString("PlantQuestRef");
	}
}

[System.Serializable]
public class FurnitureCSVLoad : CSVReaderItemBase
{
	public override void LoadEntry()
	{
		InventoryItemDef furnitureDef = ItemData.instance.AddNewItemDef(InventoryType.Furniture);
		furnitureDef.collapsed = true;
		furnitureDef.defName = this.LoadString("DefName");
		furnitureDef.name = furnitureDef.defName;
		furnitureDef.defID = this.LoadString("DefID");
		furnitureDef.inGameName = this.LoadString("InGameName");
		furnitureDef.description = this.LoadString("Description");
		furnitureDef.iconName = this.LoadString("IconName");
		// The color group becomes storeGroupName, which CountData uses to total furniture counts
		// across a group.
		furnitureDef.storeGroupName = this.LoadString("ColorGroupName");
		furnitureDef.storeCost = this.LoadInt("GemCost");
		furnitureDef.storeStarCost = this.LoadInt("StarCost");	
		furnitureDef.saleStatus = this.LoadInt("SaleStatus");
		furnitureDef.storeSellValue = this.LoadInt("SellGemValue");
		// The same -1 rule applies: half of storeCost.
		if(furnitureDef.storeSellValue == -1) {
			furnitureDef.storeSellValue = furnitureDef.storeCost / 2;
		}
		furnitureDef.storeRequiredLevelToBuy = this.LoadInt("Level");
		furnitureDef.storeInStore = this.LoadBool("InStore");		
		furnitureDef.storeCanOnlyBuyOnce = this.LoadBool("CanOnlyBuyOnce");
		furnitureDef.storeBuyQuest = this.LoadString("BuyQuestRef");
		furnitureDef.iconAtlas = ItemData.instance.atlases[(int)InventoryType.Furniture];
		furnitureDef.inGamePrefabResource = "Furniture:" + this.LoadString("InGamePrefab");
		furnitureDef.furnitureSetName = this.LoadString("SetName");
		furnitureDef.furnitureColorID = this.LoadString("ColorIDRef");
		// The color def is looked up now, so it is found only if it was loaded before this record.
		furnitureDef.furnitureColorDef = ItemData.instance.GetFurnitureColorDefWithID(furnitureDef.furnitureColorID);
		furnitureDef.furnitureAudioDrop = this.LoadString("AudioDrop");
		furnitureDef.furnitureInteractionType = this.LoadString("InteractionType");
		furnitureDef.furnitureEnergyUsedPerMinute = this.LoadFloat("EnergyUsedPerMinute");
		furnitureDef.furnitureEnergyGainedPerMinute = this.LoadFloat("EnergyGainedPerMinute");
		furnitureDef.furnitureGemsGainedPerMinute = this.LoadInt("GemsGainedPerMinute");
		furnitureDef.furnitureGemsMax = this.LoadInt("GemMax");
		// The place and interact references, together with BuyQuestRef, are the quest links
		// CountData reads for furniture.
		furnitureDef.furniturePlaceQuest = this.LoadString("PlaceQuestRef");
		furnitureDef.furnitureInteractQuest = this.LoadString("InteractQuestRef");
	}
}
