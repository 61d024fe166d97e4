/*
 * Places the furniture pieces listed in gemDigItems at random tiles inside each item's rectangle,
 * through FurnitureSpawner, each with a newly requested guid. Nothing spawns until InitGems is
 * called.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GemDigItem {
	public string furnitureDefID;
	public int layer;
	public int startX, startY, xRange, yRange;
}

[System.Serializable]
public class GemDigSpawner : MonoSingleton<GemDigSpawner> {

	public List<GemDigItem>	gemDigItems = new List<GemDigItem>();
	
	public GemDigSpawner() {
	}

	public void InitGems() {
		foreach(GemDigItem item in gemDigItems) {
			//spawn it
			float xx = Mathf.Round(Random.value * item.xRange) + item.startX + 0.5f;
			// Each layer adds 8 rows. Example: startY 3, layer 1, yRange 2 and Random.value 0.4
			// give round(0.8)=1, then 1+3+8-1+0.5 = 11.5, the centre of row 11.
			float yy = Mathf.Round(Random.value * item.yRange) + item.startY + (item.layer * 8) - 1 + 0.5f;
			
			FurnitureSpawnProps props 	= new FurnitureSpawnProps();
			props.guid 					= MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("normal");
			props.tilePos 				= new Vector2(xx, yy);
			props.rotation 				= Quaternion.identity;
			props.furnitureDefID		= item.furnitureDefID;
		
			//THIS IS THE GEM THING, SPAWN THINGS THAT CAN CONTAIN GEMS
			MonoSingleton<FurnitureSpawner>.instance.SpawnFurniture(props);
		}
	}
}
