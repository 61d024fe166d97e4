/*
 * Builds a bunny from spawn props. It loads the bunny prefab, places it at the tile and names it.
 * It then copies the guid, item def, experience and energy onto its FSMBunny, and only after that
 * calls Init, so Init sees those values. Test spawns one with fixed values.
 */
using UnityEngine;
using BitsAndBytes;

public class BunnySpawnProps {
	public int guid;
	public string name;
	public Vector2 tilePos;
	public string bunnyDefID;
	public int experience;
	public float energy;
}


public class BunnySpawner : MonoSingleton<BunnySpawner> {
	public void Test() {
		BunnySpawnProps props = new BunnySpawnProps();
		props.name = "test";
		props.tilePos = new Vector2(9, 7);
		props.bunnyDefID = "-1";
		props.experience = 250;
		props.energy = 5f;
		// Test leaves guid at 0, so SpawnBunny takes its warning branch for the guid.
		MonoSingleton<BunnySpawner>.instance.SpawnBunny(props);
	}
	
	public FSMBunny SpawnBunny(BunnySpawnProps inProps) {
		InventoryItemDef def = MonoSingleton<ItemData>.instance.GetItemDefWithDefID(inProps.bunnyDefID);
		GameObject go = MonoSingleton<PrefabManager>.instance.GetPrefabWithID("Bunnies:Bunny_1", Vector3.zero, Quaternion.identity);
		// Tile y is negated for world space; z is fixed at 0.35.
		go.transform.position = new Vector3(inProps.tilePos.x, (inProps.tilePos.y * -1), 0.35f);
		
		// With no name given, a random name comes from the species of the item def, so the def
		// lookup must have succeeded.
		if (string.IsNullOrEmpty(inProps.name)) {
			BreedSpeciesDef speciesDef = BreedData.instance.GetSpeciesDefWithID(def.bunnySpeciesID);
			go.name = speciesDef.GetRandomName();
		} else {
			go.name = inProps.name;
		}
		
		FSMBunny fsmBunny = go.GetComponent<FSMBunny>();
		// The props guid is copied only when the prefab has none (below 1) and the props carry a
		// positive one; otherwise the prefab's guid stays and a warning is logged.
		if (fsmBunny.guid < 1 && inProps.guid > 0) {
			fsmBunny.guid = inProps.guid;
		} else {
			Debug.LogWarning("BUNNY SPAWNER :: THIS SHOULD NEVER HAPPEN");
			Debug.LogWarning("BUNNY SPAWNER :: THIS SHOULD NEVER HAPPEN");
		}
		fsmBunny.itemDef = def;
		fsmBunny.experience = inProps.experience;
		fsmBunny.energy = inProps.energy;
		fsmBunny.wasReleasedFromInventory = true;
		
		fsmBunny.Init();
		return fsmBunny;
	}
	
}

/// <summary>
/// A bunny placed at start-up from the inspector (Zone.bunnySpawns): item def id, name and tile.
/// </summary>
[System.Serializable]
public class BunnySpawn {
	public string bunnyID;
	public string name;
	public Vector2 tilePos;
}
