using UnityEngine;
using BitsAndBytes;

public class EggSpawnProps {
	public int guid;
	
	//tilePos
	//on starup this is incorrect, because the server will push down whatever ROW it feels like be
	//it'll be whatever the last server location was. Whenever Zone.adjustServerGrid happens, this value
	//will be changed to the correct spot...but... the server will never push down a position update for the
	//egg, because it remains static and will never actually move by itself, so it won't fire any position updates
	public Vector2 tilePos;
	
	public string breedSpeciesID;
	public int musicTrackID;
	
	public bool didSetPlaceQuest;
	public bool didSetInteractQuest;
	
	//bit state functions
	public void setFromBitState(int bitState, string speciesID) {
		// Bits 8 to 15 hold the music track (0 to 255), bit 29 holds the place quest flag and bit
		// 30 holds the interact quest flag.
		breedSpeciesID 		= speciesID;
		musicTrackID 		= (bitState >> 8) & (0xff);
		didSetPlaceQuest 	= (bitState & (1 << 29)) > 0 ? true : false;
		didSetInteractQuest = (bitState & (1 << 30)) > 0 ? true : false;
	}
}

public class EggSpawner : MonoSingleton<EggSpawner> {
	void Start() {
	}
	
	public void Test() {
		EggSpawnProps props = new EggSpawnProps();
		props.guid = MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("normal");
		props.tilePos = new Vector2(9, 7);
		MonoSingleton<EggSpawner>.instance.SpawnEgg(props);
	}
	
	/// <summary>
	/// The egg always uses one fixed item def; returns null if it is missing.
	/// </summary>
	public Egg SpawnEgg(EggSpawnProps inProps) {
		InventoryItemDef def = MonoSingleton<ItemData>.instance.GetItemDefWithDefID("0x512bd78f001c0231");
		
		if (def != null) {
			GameObject go = MonoSingleton<PrefabManager>.instance.GetPrefabWithID(def.inGamePrefabResource, 
				new Vector2(inProps.tilePos.x, inProps.tilePos.y * -1), Quaternion.identity);
			
			go.name = "Egg";
			Egg egg = go.GetComponent<Egg>();
			
			//for testing purposes, when we spawn an egg, we're going to pull from the request guid direct, instead
			//of having the inProps.guid. But if we do pass in a guid, assume that is correct
			if (egg.guid < 1 && inProps.guid > 0) {
				egg.guid = inProps.guid;
			} else {
				egg.guid = MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("normal");
			}
			
			egg.itemDef = def;
			// Keeps x and y but sets the depth from the egg's own zDepth.
			egg.transform.position = new Vector3(egg.transform.position.x, egg.transform.position.y, egg.zDepth);
			
			egg.didSetPlaceQuest 		= inProps.didSetPlaceQuest;
			egg.didSetInteractQuest 	= inProps.didSetInteractQuest;
			
			// An unknown species falls back to a fixed species def so the egg can still be set up.
			egg.breedSpeciesDef = BreedData.instance.GetSpeciesDefWithID(inProps.breedSpeciesID);
			if (egg.breedSpeciesDef == null) {
				Debug.LogError("NULL Egg breed species with ID: " + inProps.breedSpeciesID + ", spitting out dust bunny instead!");
				egg.breedSpeciesDef = BreedData.instance.GetSpeciesDefWithID("0x512bd78f001c002b");
			}
			egg.musicTrackID = inProps.musicTrackID;
			egg.wasReleasedFromInventory = true;
			egg.Init();
			
			return egg;
		} else {
			Debug.LogError("Egg Spawner cannot find egg itemdef");
		}
		
		return null;
	}
}
