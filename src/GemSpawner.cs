using System.Collections.Generic;
using BVModels;
using UnityEngine;

/// <summary>
/// Puts the saved gems back and places gems randomly at the first init, plus rare and frequent drop helpers.
/// </summary>
public class GemSpawner : MonoSingleton<GemSpawner> {	
	private Zone zone;
	
	public GameObject[] gems;
	public Transform gemGroup;
	
	private float timer;
	
	private bool _initted;
	
	public bool gemSpawnBonus = false;
	
	private int _randomGemsSpawned;
	private int _randomGemsLimit;
	
	/// <summary>
	/// The callback runs only on the first call, unlike BugSpawner.
	/// </summary>
	public void init(System.Action callBack) {
		if (!_initted) {
			_initted = true;
			
			zone = Zone.instance;
			
			// The gems saved lying in the den come back first.
			foreach (GemState gem in new List<GemState>(GemStateDataControl.instance.dataManager.voItems.serializableItems.Values)) {
				SpawnGem(new Vector2(gem.position.x, gem.position.y * -1), gem.gemId, gem.guid);
			}
			
			if (gemSpawnBonus && MonoSingleton<TutorialManager>.instance.IsMainTutorialCompleted()) {
				// Picks between 2 and 14 gems; the upper bound is exclusive.
				_randomGemsLimit = Random.Range(2, 15);
				// Repeats full passes over the grid until the limit is met. Each dug tile has a 1
				// in 10 chance, so the loop runs only if at least one dug tile exists (placing gems digs
				// none, so that is checked once).
				bool anyDugTile = hasDugTile();
				while (_randomGemsSpawned < _randomGemsLimit && anyDugTile) {
					loopGridForRandomGemPlacement();
				}
			}
			
			callBack();
		}
	}
	
	//intended only to run once on game init (the first time the player plays)
	private void loopGridForRandomGemPlacement() {
		for (int xx = 0; xx < zone.gridSizeX; ++xx) {
			
			if (_randomGemsSpawned < _randomGemsLimit) {
				for (int yy = 0; yy < zone.gridSizeY; ++yy) {
					
					if (zone.GetDigStateForTile(xx, yy) != DigStateEnum.Filled) {
						
						if (_randomGemsSpawned < _randomGemsLimit) {
							SpawnRandomGemRarely(new Vector2(xx, yy));						
						} else {
							break;
						}
					}
				}
			} else {
				break;
			}
		}
	}
	
	private bool hasDugTile() {
		for (int xx = 0; xx < zone.gridSizeX; ++xx) {
			for (int yy = 0; yy < zone.gridSizeY; ++yy) {
				if (zone.GetDigStateForTile(xx, yy) != DigStateEnum.Filled) {
					return true;
				}
			}
		}
		return false;
	}
	
	public void SpawnRandomGemRarely(Vector2 inPos) {
		// A 1 in 10 chance. Only these rare drops count toward the init limit.
		if (Random.Range(0, 10) == 5) {
			_randomGemsSpawned++;
			SpawnGem(inPos, Random.Range(0, gems.Length));
		}
	}
	
	public void SpawnRandomGemOften(Vector2 inPos) {
		// A 1 in 3 chance that is not counted toward any limit.
		if (Random.Range(0, 3) == 2) {
			SpawnGem(inPos, Random.Range(0, gems.Length));	
		}
	}
	
	/// <summary>
	/// inGemID must index gems. A guid of -1 is passed through to Init as is.
	/// </summary>
	public void SpawnGem(Vector2 inPos, int inGemID, int guid = -1) {
		GameObject newGem = (GameObject)Instantiate(gems[inGemID]);
		Collectible collect = newGem.transform.GetComponent<Collectible>();
		collect.Init(guid);
		collect.gameObjIdx = inGemID;
		newGem.transform.position = new Vector3(inPos.x, inPos.y * -1, 0.15f);
		newGem.transform.parent = gemGroup;
	}
}
