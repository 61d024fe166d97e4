/*
 * Builds and serves the game's item definitions. init can fetch the seven CSV charts from the
 * "CSVCharts" asset bundle and reload each type's array. It then rebuilds itemDefsDict from all
 * six arrays, fills each def's longDefID from its hex defID and calls the callback. Each Reload
 * method empties its array before its CSV reader runs, because row loaders such as
 * DecorationCSVLoad append through AddNewItemDef. Lookups by apple ID, furniture color ID and
 * atlas name scan arrays and cache hits only once SceneControl.gameFullyLoaded is true; init and
 * the Reload methods clear those caches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemData : MonoSingleton<ItemData>{

	public TextAsset csvBunnyChart;
	public TextAsset csvStarStoreChart;
	public TextAsset csvVeggieChart;
	public TextAsset csvSeedChart;
	public TextAsset csvFurnitureChart;
	public TextAsset csvFurnitureColorChart;
	public TextAsset csvDecorationChart;
	/// <summary>
	/// The six def arrays are replaced by the Reload methods and grown one def at a time by
	/// AddNewItemDef.
	/// </summary>
	[HideInInspector] public InventoryItemDef[] veggieDefs;
	[HideInInspector] public bool veggieDefsCollapsed;
	[HideInInspector] public InventoryItemDef[] seedDefs;
	[HideInInspector] public bool seedDefsCollapsed;
	[HideInInspector] public InventoryItemDef[] furnitureDefs;
	[HideInInspector] public bool furnitureDefsCollapsed;
	[HideInInspector] public InventoryItemDef[] decorationDefs;
	[HideInInspector] public bool decorationDefsCollapsed;
	[HideInInspector] public InventoryItemDef[] bunnyDefs;
	[HideInInspector] public bool bunnyDefsCollapsed;
	[HideInInspector] public InventoryItemDef[] starStoreDefs;
	[HideInInspector] public bool starStoreDefsCollapsed;
	public FurnitureColorDef[] furnitureColorDefs = new FurnitureColorDef[0];
	/// <summary>
	/// Searched by name in GetAtlasByName; DecorationCSVLoad also reads slot 3 directly.
	/// </summary>
	public exAtlas[] atlases;
	public GameObject seedPacketInGamePrefab;
	public GameObject decorationInGamePrefab;
	public Material decorationDefaultWall;
	public Material decorationDefaultFloor;
	public Material decorationDefaultTunnel;
	public Material decorationDefaultTunnelHidden;
	/// <summary>
	/// Holds every def of all six arrays by defID and is rebuilt only by init, so defs loaded by a
	/// later Reload call are absent until init runs again.
	/// </summary>
	public Dictionary<string,InventoryItemDef> itemDefsDict;
	
	/// <summary>
	/// Lookup caches, filled only once the game is fully loaded and cleared by init and the
	/// matching Reload methods.
	/// </summary>
	private Dictionary <string, FurnitureColorDef > furnitureColorDefCache = new Dictionary<string, FurnitureColorDef>();
	private Dictionary <string, InventoryItemDef > starStoreDefCache = new Dictionary<string, InventoryItemDef>();
	private Dictionary <string, exAtlas> exAtlasCache = new Dictionary<string, exAtlas>();
	
	public void init( Action callBack )
	{
		// With dontReloadCSVs set, the arrays the component already holds are indexed as they are,
		// and each must then be non-null or the loops below throw.
		if (!MonoSingletonNoCreate<DebugManager>.instance.dontReloadCSVs)
		{
			csvFurnitureChart = MonoSingleton<AssetBundleControl>.instance.GetBundledTextAsset("CSVCharts","FurnitureChart");
			csvFurnitureColorChart = MonoSingleton<AssetBundleControl>.instance.GetBundledTextAsset("CSVCharts","FurnitureColorChart");
			csvDecorationChart = MonoSingleton<AssetBundleControl>.instance.GetBundledTextAsset("CSVCharts","DecorationChart");
			csvSeedChart = MonoSingleton<AssetBundleControl>.instance.GetBundledTextAsset("CSVCharts","SeedChart");
			csvVeggieChart = MonoSingleton<AssetBundleControl>.instance.GetBundledTextAsset("CSVCharts","VeggieChart");
			csvBunnyChart = MonoSingleton<AssetBundleControl>.instance.GetBundledTextAsset("CSVCharts","BunnyStoreChart");
			csvStarStoreChart = MonoSingleton<AssetBundleControl>.instance.GetBundledTextAsset("CSVCharts","StarChart");

			// ReloadFurnitureCSV also reloads furnitureColorDefs from the color chart.
			ReloadFurnitureCSV();
			ReloadVeggiesCSV();
			ReloadSeedCSV();
			ReloadDecorationCSV();
			ReloadBunnyCSV();
			ReloadStarStoreCSV();
		}
		
		starStoreDefCache.Clear();
		furnitureColorDefCache.Clear();
		exAtlasCache.Clear();
		// Add throws ArgumentException when a defID repeats within or across arrays, so defIDs
		// must be unique over all item types.
		itemDefsDict = new Dictionary<string,InventoryItemDef>();

		foreach(InventoryItemDef itemDef in veggieDefs)
		{			
			itemDefsDict.Add(itemDef.defID, itemDef);
		}
		
		foreach(InventoryItemDef itemDef in seedDefs)
		{			
			itemDefsDict.Add(itemDef.defID, itemDef);		
		}
		
		foreach(InventoryItemDef itemDef in furnitureDefs)
		{						
			itemDefsDict.Add(itemDef.defID, itemDef);		
		}
		
		foreach(InventoryItemDef itemDef in decorationDefs)
		{						
			itemDefsDict.Add(itemDef.defID, itemDef);		
		}
		
		foreach(InventoryItemDef itemDef in bunnyDefs)
		{						
			itemDefsDict.Add(itemDef.defID, itemDef);		
		}
		
		foreach(InventoryItemDef itemDef in starStoreDefs)
		{						
			itemDefsDict.Add(itemDef.defID, itemDef);		
		}

		// Runs after all arrays are added, so each def gets its numeric ID once per init.
		foreach(InventoryItemDef itemDef in itemDefsDict.Values )
		{						
			itemDef.longDefID = DefIDUtil.GetDefIDFromHexString(itemDef.defID);		
		}

		if(callBack != null)
			callBack();
	}

	/// <summary>
	/// Returns the cached atlas if present, else the first non-null atlas with that name. Misses
	/// are logged, return null and are not cached, so each repeat scans again.
	/// </summary>
	public exAtlas GetAtlasByName (string inName)
	{
		if (exAtlasCache.ContainsKey(inName)) { 
			return exAtlasCache [inName];
		}
		foreach (exAtlas atlas in atlases) {		
			if (atlas != null && atlas.name == inName) {
				// Before the game is fully loaded, hits are returned without caching, so every
				// lookup in that phase scans the array.
				if (SceneControl.gameFullyLoaded) {
					exAtlasCache [inName] = atlas;
				}
				
				return atlas;
			}
		}

		Debug.LogError( "Atlas not found in ItemData.atlases: " + inName );

		return null;
	}

	/// <summary>
	/// Copies the type's array into a list, appends the new def and stores the result as a new
	/// array, so each call costs the length of that array and rows keep their load order. The array
	/// must be non-null, since AddRange throws on null. A type not in the switch gets a def that is
	/// returned but stored nowhere.
	/// </summary>
	public InventoryItemDef AddNewItemDef (InventoryType inType)
	{
		InventoryItemDef def = new InventoryItemDef();
		def.itemType = inType;
		switch( inType )
		{
		case InventoryType.Plant:
			List<InventoryItemDef> vegTempDefArray = new List<InventoryItemDef>();
			vegTempDefArray.AddRange(veggieDefs);
			vegTempDefArray.Add(def);
			veggieDefs = vegTempDefArray.ToArray();
			break;
		case InventoryType.SeedPacket:
			List<InventoryItemDef> seedTempDefArray = new List<InventoryItemDef>();
			seedTempDefArray.AddRange(seedDefs);
			seedTempDefArray.Add(def);
			seedDefs = seedTempDefArray.ToArray();
			break;
		case InventoryType.Furniture:
			List<InventoryItemDef> furnTempDefArray = new List<InventoryItemDef>();
			furnTempDefArray.AddRange(furnitureDefs);
			furnTempDefArray.Add(def);
			furnitureDefs = furnTempDefArray.ToArray();
			break;
		case InventoryType.Decoration:
			List<InventoryItemDef> decTempDefArray = new List<InventoryItemDef>();
			decTempDefArray.AddRange(decorationDefs);
			decTempDefArray.Add(def);
			decorationDefs = decTempDefArray.ToArray();
			break;
		case InventoryType.Bunny:
			List<InventoryItemDef> bunTempDefArray = new List<InventoryItemDef>();
			bunTempDefArray.AddRange(bunnyDefs);
			bunTempDefArray.Add(def);
			bunnyDefs = bunTempDefArray.ToArray();
			break;
		case InventoryType.StarStore:
			List<InventoryItemDef> starTempDefArray = new List<InventoryItemDef>();
			starTempDefArray.AddRange(starStoreDefs);
			starTempDefArray.Add(def);
			starStoreDefs = starTempDefArray.ToArray();
			break;
		}
		return def;
	}
	
	public InventoryItemDef GetItemDefWithAppleID( string inAppleID )
	{
		if(starStoreDefCache.ContainsKey(inAppleID)) 
		{ 	
			return starStoreDefCache[inAppleID]; 
		}
		
		// The first def whose starAppleID matches wins.
		foreach ( InventoryItemDef itemDef in starStoreDefs )
		{
			if ( itemDef.starAppleID == inAppleID )
			{
				if(SceneControl.gameFullyLoaded) 
				{ 
					starStoreDefCache[inAppleID] = itemDef; 
				}
				
				return itemDef;
			}
		}
		
		Debug.LogError( "MAJOR: Could not find star/gem item for apple ID: " + inAppleID );
		
		return null;
	}
	
	/// <summary>
	/// Reads itemDefsDict as built by the last init; unknown IDs are logged and give null.
	/// </summary>
	public InventoryItemDef GetItemDefWithDefID( string inID )
	{
		if(itemDefsDict.ContainsKey(inID))
		{
			return itemDefsDict[inID];
		}

		Debug.LogError( "Item Definition Not Found:" + inID );

		return null;
	}
		
	/// <summary>
	/// Prefers the def that matches both species and color. Failing that, it returns the species'
	/// first def in bunnyDefs order with a log message, or null with an error if the species is
	/// absent. For example, with a species listed with colors 2 then 5, asking for color 5 returns
	/// the color-5 def and color 7 returns the color-2 def.
	/// </summary>
	public InventoryItemDef GetBunnyItemDefWithSpeciesID( string inID, int inColorID )
	{
		InventoryItemDef defWithColor = null;
		
		foreach ( InventoryItemDef itemDef in bunnyDefs )
		{						
			if ( itemDef.bunnySpeciesID == inID  && defWithColor == null )
			{
				defWithColor = itemDef;
			}
			
			if ( itemDef.bunnySpeciesID == inID  && itemDef.bunnyColorID == inColorID)
			{				
				return itemDef;
			}						
		}

		if ( defWithColor == null )
		{			
			Debug.LogError( "Item Definition Not Found:" + inID );
			return null;
		}
		else
		{
			Debug.Log( "Could not find color ID " + inColorID + " for bunny " + inID + ", returning first color, check bunny store definitions" );
			return defWithColor;
		}
	}
	
	public FurnitureColorDef GetFurnitureColorDefWithID( string inID )
	{
		// -1 marks no color and returns null without logging.
		if ( inID == "-1" )
		{
			return null;
		}
		
		if(furnitureColorDefCache.ContainsKey(inID)) 
		{ 
			return furnitureColorDefCache[inID]; 
		}
		
		foreach ( FurnitureColorDef colorDef in furnitureColorDefs )
		{
			if ( colorDef.defID == inID )
			{
				if(SceneControl.gameFullyLoaded) 
				{ 
					furnitureColorDefCache[inID] = colorDef; 
				}
				
				return colorDef;
			}
		}
		
		Debug.Log( "ERROR: Cannot find Furniture Color Definition with ID: " + inID );
		
		return null;
	}
	
	/// <summary>
	/// One entry per star-store def, in array order, each marked Consumable;
	/// GetAppleIDsForStarStore lists the same IDs in the same order.
	/// </summary>
	public PItem[] GetPurchasableItemsForStarStore()
	{
		PItem[] items = new PItem[starStoreDefs.Length];
		
		for(int i = 0; i < starStoreDefs.Length; i++)
		{
			items[i].Id 			= starStoreDefs[i].starAppleID;
			items[i].Name 			= starStoreDefs[i].defName;
			items[i].PurchaseType 	= "Consumable";
			items[i].Description	= starStoreDefs[i].description;
		}
		
		return items;
	}
	
	public string[] GetAppleIDsForStarStore()
	{
		string[] appleIDs = new string[starStoreDefs.Length];
		
		for(int i = 0; i < starStoreDefs.Length; i++)
		{
			appleIDs[i] = starStoreDefs[i].starAppleID;
		}
		
		return appleIDs;
	}
		
	public void ReloadVeggiesCSV()
	{
		veggieDefs = new InventoryItemDef[0];

		CSVReader<VeggieCSVLoad>.LoadCSV( csvVeggieChart);
	}
	
	public void ReloadSeedCSV()
	{		
		if(exAtlasCache != null)
			exAtlasCache.Clear();
		
		seedDefs = new InventoryItemDef[0];

		CSVReader<SeedCSVLoad>.LoadCSV( csvSeedChart);
	}
	
	public void ReloadFurnitureCSV()
	{	
		if(exAtlasCache != null)
			exAtlasCache.Clear();	
		
		if(furnitureColorDefCache != null)
			furnitureColorDefCache.Clear();
		
		// Color defs are taken from the list the reader returns and replace the array whole.
		furnitureColorDefs = CSVReader<FurnitureColorDef>.LoadCSV( csvFurnitureColorChart).ToArray();
		furnitureDefs = new InventoryItemDef[0];

		CSVReader<FurnitureCSVLoad>.LoadCSV( csvFurnitureChart);
	}
	
	public void ReloadDecorationCSV()
	{
		if(exAtlasCache != null)
			exAtlasCache.Clear();
		
		decorationDefs = new InventoryItemDef[0];

		CSVReader<DecorationCSVLoad>.LoadCSV( csvDecorationChart);
	}
	
	public void ReloadBunnyCSV()
	{		
		if(exAtlasCache != null)
			exAtlasCache.Clear();
		
		bunnyDefs = new InventoryItemDef[0];

		CSVReader<BunnyCSVLoad>.LoadCSV( csvBunnyChart);
	}
	
	public void ReloadStarStoreCSV()
	{
		// Clears the apple-ID cache so lookups do not return defs from the previous load.
		if(starStoreDefCache != null)
			starStoreDefCache.Clear();
		
		starStoreDefs = new InventoryItemDef[0];

		CSVReader<StarStoreCSVLoad>.LoadCSV( csvStarStoreChart);
	}	
}
