/*
 * Turns one decoration chart row into an InventoryItemDef. ItemData.ReloadDecorationCSV empties
 * decorationDefs and then hands the chart to CSVReader<DecorationCSVLoad>. Each LoadEntry call
 * appends a new Decoration def through ItemData.AddNewItemDef and copies the row's columns into
 * it. For pipe, wallpaper and floor types it also resolves material names through MaterialManager
 * with a "Decorations:" prefix.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DecorationCSVLoad : CSVReaderItemBase
{
	
	public DecorationCSVLoad()
	{
	}

	public override void LoadEntry ()
	{		
		// The def is already stored in decorationDefs at this point, so a column that throws below
		// leaves it in the array partly filled.
		InventoryItemDef itemDef = MonoSingleton<ItemData>.instance.AddNewItemDef(InventoryType.Decoration);
		
		itemDef.collapsed = true;
		itemDef.defName = LoadString( "DefName" );
		itemDef.name = itemDef.defName;		
		itemDef.defID = LoadString( "DefID" );
		itemDef.inGameName = LoadString( "InGameName" );
		itemDef.description = LoadString( "Description" );
		itemDef.iconName = LoadString( "IconName" );
		itemDef.storeCost = LoadInt( "GemCost" );
		itemDef.saleStatus = LoadInt( "SaleStatus" );
		itemDef.storeInStore = LoadBool( "InStore" );
		itemDef.storeRequiredLevelToBuy = LoadInt( "Level" );
		// Fixed slot 3 of ItemData.atlases, so that array needs at least four entries.
		itemDef.iconAtlas = MonoSingleton<ItemData>.instance.atlases[3];
		itemDef.inGamePrefab = MonoSingleton<ItemData>.instance.decorationInGamePrefab;
		itemDef.decorationQuest = LoadString( "DecorateQuestRef" );
		
		// Enum.Parse throws if the cell is not a DecorationType name.
		itemDef.decorationType = (DecorationType)System.Enum.Parse(typeof(DecorationType),LoadString( "DecorationType" ) );

		if (itemDef.decorationType == DecorationType.Pipe)	//pipe material
		{			
			string matName = LoadString("PipeMaterial");

			// A cell of -1 means no material, and the field is then left unchanged.
			if (matName != "-1")
			{					
				itemDef.decorationMat = MonoSingleton<MaterialManager>.instance.GetMaterialWithID("Decorations:"+matName);
			}

			matName = LoadString("PipeMaterialHidden");

			if (matName != "-1")
			{
				itemDef.decorationMat2 = MonoSingleton<MaterialManager>.instance.GetMaterialWithID("Decorations:"+matName);
			}
		}
		else if (itemDef.decorationType == DecorationType.Wallpaper || itemDef.decorationType == DecorationType.Floor )	//wall or floor material
		{
			string matName = LoadString("FloorMaterial");

			if (matName != "-1")
			{					
				itemDef.decorationMat = MonoSingleton<MaterialManager>.instance.GetMaterialWithID("Decorations:"+matName);
			}

			matName = LoadString("WallPaperMaterial");

			if (matName != "-1")
			{
				itemDef.decorationMat = MonoSingleton<MaterialManager>.instance.GetMaterialWithID("Decorations:"+matName);
			}			
		}
	}
}
