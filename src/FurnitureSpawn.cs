/*
 * Turns FurnitureSpawnProps into a live Furniture. It looks up the item def by furnitureDefID and
 * spawns its prefab at the tile with y negated. It fills in guid, rotation, quest flags and gems,
 * and calls Init last. An unknown def id logs an error and returns null.
 */
using UnityEngine;
using BitsAndBytes;

public class FurnitureSpawnProps {
	public int guid;
	
	//tilePos
	public Vector2 tilePos;
	
	/// <summary>
	/// Both rotation forms are copied onto the furniture as given.
	/// </summary>
	public float gameRotation;
	public Quaternion rotation;
	
	public bool didSetPlaceQuest;
	public bool didSetInteractQuest;
	
	public int currentGems;

	public string furnitureDefID;
}

public class FurnitureSpawner : MonoSingleton<FurnitureSpawner> {
	void Start() {
	}
	
	public Furniture SpawnFurniture(FurnitureSpawnProps inProps) {
		InventoryItemDef def = MonoSingleton<ItemData>.instance.GetItemDefWithDefID(inProps.furnitureDefID);
		
		if (def != null) {
			GameObject go = MonoSingleton<PrefabManager>.instance.GetPrefabWithID(def.inGamePrefabResource, new Vector2(inProps.tilePos.x, inProps.tilePos.y * -1), Quaternion.identity);
			go.name = def.inGameName;
			Furniture furniture = go.GetComponent<Furniture>();
						
			// Keeps the props guid only if the prefab has none and the props value is positive;
			// otherwise a fresh "normal" guid is requested, so every spawned piece ends up with a
			// guid.
			if (furniture.guid < 1 && inProps.guid > 0) {
				furniture.guid = inProps.guid;
			} else {
				furniture.guid = MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("normal");
			}
			
			furniture.itemDef = def;
			// Keeps the spawned x and y but takes z from the furniture's own zDepth.
			furniture.transform.position = new Vector3(furniture.transform.position.x, furniture.transform.position.y, furniture.zDepth);
			furniture.transform.rotation = inProps.rotation;
			furniture.gameRotation 			= inProps.gameRotation;

			furniture.didSetPlaceQuest 		= inProps.didSetPlaceQuest;
			furniture.didSetInteractQuest 	= inProps.didSetInteractQuest;
			
			furniture.currentGems			= inProps.currentGems;
			furniture.wasReleasedFromInventory = true;
			
			furniture.Init();

			return furniture;
		} else {
			Debug.LogError("Furniture Spawner cannot find furniture itemdef with gameID: " + inProps.furnitureDefID);
		}
		
		return null;
	}
}

/// <summary>
/// A piece of furniture placed at start-up from the inspector (Zone.furnitureSpawns).
/// </summary>
[System.Serializable]
public class FurnitureSpawn {
	public string furnitureID;
	public Vector2 tilePos;
}
