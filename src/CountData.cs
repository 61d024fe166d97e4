/*
 * Keeps event counters keyed by a definition ID plus a CountType, and uses them to bring quest
 * progress up to date. Counts arrive either from stored state through SetCountDataList or from
 * play through IncrementCount. Both paths go through AddCountObject, which keeps a flat list, a
 * key lookup and a per-type lookup in step. updateAllQuestsWithCountData first links each quest to
 * the definitions whose quest references name it. It then reads the matching count for each
 * eligible quest and raises that quest's progress. init must run before any of this, because only
 * init creates the three collections.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class CountData : MonoBehaviour
{
	/// <summary>
	/// Set once init has built the collections, so later init calls keep the existing counts.
	/// </summary>
	public bool initted;
	
	private List<CountObject> _countObjects;
	public List<CountObject> countObjects {
		get {
			return _countObjects;
		}
	}

	/// <summary>
	/// Maps the key from CountObject.GetDefIDTypeKey to its counter, so each defID and CountType
	/// pair has at most one CountObject.
	/// </summary>
	private Dictionary<string, CountObject> _defIdAndTypeLookup;
	/// <summary>
	/// Groups counters by CountType, so totals over a whole type are summed without scanning every
	/// counter.
	/// </summary>
	private Dictionary<CountType, List<CountObject>> _typeLookup;

	/// <summary>
	/// Awake sets this and any instance's OnDestroy sets it to null; with several instances it
	/// holds whichever woke last.
	/// </summary>
	public static CountData instance = null;

	void Awake() {
		CountData.instance = this;
	}
	
	void OnDestroy() {
		CountData.instance = null;
	}
	
	/// <summary>
	/// Builds the collections on the first call only, so repeated calls keep the counts. The
	/// callback runs on every call, whether or not this call did the setup.
	/// </summary>
	public void init(System.Action callBack) {
		if(!this.initted ) {
			this._countObjects = new List<CountObject>();
			this._defIdAndTypeLookup = new Dictionary<string, CountObject>();
			this._typeLookup = new Dictionary<CountType, List<CountObject>>();
			this.initted = true;
		}
		callBack();
	}
	
	/// <summary>
	/// Loads counters from stored states and keeps each state's guid, so no new GUID is requested.
	/// A null dictionary does nothing. A pair that is already present keeps its current count
	/// rather than the state's, because AddCountObject ignores existing keys.
	/// </summary>
	public void SetCountDataList(Dictionary<int, BVModels.CountState> countDataList) {
		if(countDataList != null) {
			foreach(BVModels.CountState countDataState in countDataList.Values) {
				// The state stores the type as an int, which is cast back to CountType here.
				this.AddCountObject(countDataState.defID, (CountType)countDataState.typeID, countDataState.count, countDataState.guid);
			}
		}
	}
	
	/// <summary>
	/// Adds to an existing counter, or creates one that starts at incrementAmount with guid -1 so
	/// CountObject requests a fresh GUID. Example: IncrementCount("a", PlantPicked, 2) on an empty
	/// store gives 2, and a second call with the default amount gives 3.
	/// </summary>
	public void IncrementCount(string defID, CountType typeID, int incrementAmount = 1) {
		CountObject countObject = GetCountObject(defID, typeID);
		if(countObject == null) {
			AddCountObject(defID, typeID, incrementAmount, -1);
		} else {
			countObject.count += incrementAmount;
		}
	}
	
	/// <summary>
	/// Returns 0 for a pair that has never been counted, so callers need no existence check.
	/// </summary>
	public int GetCount(string defID, CountType typeID) {
		CountObject countObject = GetCountObject(defID, typeID);
		if(countObject != null) {
			return countObject.count;
		}
		return 0;
	}
	
	/// <summary>
	/// Sums every counter of typeID whose item definition has the given storeGroupName, and skips
	/// counters whose defID has no item definition. Example: FurnitureBought counters of 2 and 3 in
	/// group "red" and 4 in "blue" give 5 for "red". A type with no counters gives 0.
	/// </summary>
	public int GetCountByStoreGroupNameAndCountType(string storeGroupName, CountType typeID) {
		int ret = 0;
		if(this._typeLookup.ContainsKey(typeID)) {
			List<CountObject> subList = this._typeLookup[typeID];
			foreach(CountObject countObject in subList) {
				InventoryItemDef itemDef = ItemData.instance.GetItemDefWithDefID(countObject.defID);
				if(itemDef != null && itemDef.storeGroupName == storeGroupName) {
					ret += countObject.count;
				}
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Totals all counters of one type across every defID, and gives 0 when the type has never been
	/// counted.
	/// </summary>
	public int GetCountByType(CountType typeID) {
		if(!this._typeLookup.ContainsKey(typeID)) {
			return 0;
		}
		List<CountObject> subList = this._typeLookup[typeID];
		int ret = 0;
		foreach(CountObject countObject in subList) {
			ret+=countObject.count;
		}
		return ret;
	}
	
	/// <summary>
	/// Registers a new counter in all three collections and leaves an existing pair unchanged, so
	/// this never replaces a count. The per-type list is created when the first counter of that
	/// type arrives.
	/// </summary>
	private void AddCountObject(string defID, CountType typeID, int count = 1, int guid = -1) {
		CountObject countObject = GetCountObject(defID, typeID);
		if(countObject == null) {
			countObject = new CountObject(defID, typeID, count, guid);
			this._countObjects.Add(countObject);
			this._defIdAndTypeLookup.Add(countObject.defIdTypeString, countObject);
			
			List<CountObject> countObjectsByType = null;
			if(!this._typeLookup.ContainsKey(countObject.typeID) || this._typeLookup[countObject.typeID] == null) {
				countObjectsByType = new List<CountObject>();
				countObjectsByType.Add(countObject);
				this._typeLookup.Add(countObject.typeID, countObjectsByType);
			} else {
				countObjectsByType = this._typeLookup[countObject.typeID];
				countObjectsByType.Add(countObject);
			}
		}
	}
	
	private void RemoveCountObject(CountObject countObject) {
		if(this.Exists(countObject)) {
			this._countObjects.Remove(countObject);
			this._defIdAndTypeLookup.Remove(countObject.defIdTypeString);
			if(!this._typeLookup.ContainsKey(countObject.typeID)) {
				this._typeLookup.Remove(countObject.typeID);
			}
		}
	}
	
	private void RemoveCountObject(string defID, CountType typeID) {
		CountObject countObject = GetCountObject(defID, typeID);
		if(countObject != null) {
			RemoveCountObject(countObject);
		}
	}
	
	/// <summary>
	/// Builds the key the same way CountObject.defIdTypeString does, so lookups match the stored
	/// entries.
	/// </summary>
	private CountObject GetCountObject(string defID, CountType typeID) {
		if(_defIdAndTypeLookup.ContainsKey(CountObject.GetDefIDTypeKey(defID, typeID))) {
			return _defIdAndTypeLookup[CountObject.GetDefIDTypeKey(defID, typeID)];
		}
		return null;
	}
	
	private bool Exists(CountObject countObject) {
		return _defIdAndTypeLookup.ContainsKey(countObject.defIdTypeString);
	}
	
	private bool Exists(string defID, CountType typeID) {
		return _defIdAndTypeLookup.ContainsKey(CountObject.GetDefIDTypeKey(defID, typeID));
	}
	
	/// <summary>
	/// Runs in two phases. First it records back links on each QuestDef to every seed, veggie,
	/// bunny, furniture, decoration, bug pattern, breed species and player quest whose reference
	/// names that quest. Then, for each quest that qualifies, it picks the counter that fits both
	/// the link's type and the quest's count type, and passes that counter to
	/// UpdateQuestDefProgress. Combinations with no rule are logged as goal-parsing errors.
	/// </summary>
	public void updateAllQuestsWithCountData() {
		InventoryItemDef inventoryDef;

		InventoryItemDef[] seedDefs = ItemData.instance.seedDefs;
		for(int i = 0; i < seedDefs.Length; i++) {
			inventoryDef = seedDefs[i];
			this.AddQuestBackLinkReferences(inventoryDef.seedPlantQuest, inventoryDef.defID, typeof(InventoryItemDef));
		}
		
		
		InventoryItemDef[] veggieDefs = ItemData.instance.veggieDefs;
		for(int i = 0; i < veggieDefs.Length; i++) {
			inventoryDef = veggieDefs[i];
			this.AddQuestBackLinkReferences(inventoryDef.plantFeedQuest, inventoryDef.defID, typeof(InventoryItemDef));
			this.AddQuestBackLinkReferences(inventoryDef.plantPickQuest, inventoryDef.defID, typeof(InventoryItemDef));
			this.AddQuestBackLinkReferences(inventoryDef.storeBuyQuest, inventoryDef.defID, typeof(InventoryItemDef));
			this.AddQuestBackLinkReferences(inventoryDef.plantSellQuest, inventoryDef.defID, typeof(InventoryItemDef));
		}
		
		InventoryItemDef[] bunnyDefs = ItemData.instance.bunnyDefs;
		for(int i = 0; i < bunnyDefs.Length; i++) {
			inventoryDef = bunnyDefs[i];
			this.AddQuestBackLinkReferences(inventoryDef.storeBuyQuest, inventoryDef.defID, typeof(InventoryItemDef));
		}
		
		InventoryItemDef[] furnitureDefs = ItemData.instance.furnitureDefs;
		for(int i = 0; i < furnitureDefs.Length; i++) {
			inventoryDef = furnitureDefs[i];
			this.AddQuestBackLinkReferences(inventoryDef.storeBuyQuest, inventoryDef.defID, typeof(InventoryItemDef));
			this.AddQuestBackLinkReferences(inventoryDef.furnitureInteractQuest, inventoryDef.defID, typeof(InventoryItemDef));
			this.AddQuestBackLinkReferences(inventoryDef.furniturePlaceQuest, inventoryDef.defID, typeof(InventoryItemDef));
		}

		InventoryItemDef[] decorationDefs = ItemData.instance.decorationDefs;
		for(int i = 0; i < decorationDefs.Length; i++) {
			inventoryDef = decorationDefs[i];
			this.AddQuestBackLinkReferences(inventoryDef.decorationQuest, inventoryDef.defID, typeof(InventoryItemDef));
		}
		
		foreach(BugPatternDef bugPatternDef in BugData.instance.patternDefs) {
			// Bug patterns are linked by their numeric patternID as text, which the second phase
			// parses back to an int for the lookup.
			this.AddQuestBackLinkReferences(bugPatternDef.bugQuest, bugPatternDef.patternID.ToString(), typeof(BugPatternDef));
		}
		
		foreach(BreedSpeciesDef breedSpeciesDef in BreedData.instance.speciesDefs) {
			this.AddQuestBackLinkReferences(breedSpeciesDef.breedQuest, breedSpeciesDef.defID, typeof(BreedSpeciesDef));
		}
		
		foreach(PlayerQuestDef playerQuestDef in QuestData.instance.playerQuestDefs) {
			// Player quests link through their questID field rather than through a quest-reference
			// string.
			this.AddQuestBackLinkReferences(playerQuestDef.questID, playerQuestDef.defID, typeof(PlayerQuestDef));
		}
				
		foreach(QuestDef questDef in QuestData.instance.questDefs) {
			if(questDef.isCompleted || !questDef.incrementWhenInactive || questDef.countType == CountType.Invalid) {
				continue;
			}
			
			Dictionary<string, Type> questBackLinks = questDef.backLinks;
			if(questBackLinks.Count > 0) {
				
				foreach(KeyValuePair<string, Type> questBackLink in questBackLinks) {
					Type backLinkType = questBackLink.Value;
					string backLinkDefId = questBackLink.Key;
					if(backLinkType == typeof(BugPatternDef)) {
						if(questDef.countType == CountType.BugCollected) {
							// The count is keyed by the pattern def's defID, not by the patternID
							// held in the link. The pattern's ownedNumber is raised to that count
							// when it is lower, and is never lowered.
							BugPatternDef bugPatternDef = BugData.instance.GetPatternDefWithID(int.Parse(backLinkDefId));
							if(bugPatternDef == null) { continue; }
							int count = this.GetCount(bugPatternDef.defID, CountType.BugCollected);
							this.UpdateQuestDefProgress(questDef, count);
							if(bugPatternDef.ownedNumber < count) {
								bugPatternDef.ownedNumber = count;
							}
						} else {
							this.LogGoalParsingCountTypeMismatchError(questDef, backLinkType, CountType.BugCollected);
						}
					} else if(backLinkType == typeof(BreedSpeciesDef)) {
						if(questDef.countType == CountType.BunnyBred) {
							// Breed links read the BunnyBred counter stored under the species
							// defID itself.
							BreedSpeciesDef breedSpeciesDef = BreedData.instance.GetSpeciesDefWithID(backLinkDefId);
							if(breedSpeciesDef == null) { continue; }
							int count = this.GetCount(breedSpeciesDef.defID, CountType.BunnyBred);
							this.UpdateQuestDefProgress(questDef, count);
						} else {
							this.LogGoalParsingCountTypeMismatchError(questDef, backLinkType, CountType.BunnyBred);
						}
					} else if(backLinkType == typeof(InventoryItemDef)) {
						InventoryItemDef inventoryItemDef = ItemData.instance.GetItemDefWithDefID(backLinkDefId);
						if(inventoryItemDef == null) {continue;}
						if(questDef.countType == CountType.BunnyBought) {
							// Bunny bought, owned and sold counts are keyed by breed species, so
							// the item's bunnySpeciesID is resolved first. Every bunny item of one
							// species therefore shares one counter.
							BreedSpeciesDef breedSpeciesDef = BreedData.instance.GetSpeciesDefWithID(inventoryItemDef.bunnySpeciesID);
							if(breedSpeciesDef == null) { continue; }
							int count = this.GetCount(breedSpeciesDef.defID, CountType.BunnyBought);
							this.UpdateQuestDefProgress(questDef, count);
						} else if(questDef.countType == CountType.BunnyOwned) {
							BreedSpeciesDef breedSpeciesDef = BreedData.instance.GetSpeciesDefWithID(inventoryItemDef.bunnySpeciesID);
							if(breedSpeciesDef == null) { continue; }
							int count = this.GetCount(breedSpeciesDef.defID, CountType.BunnyOwned);
							this.UpdateQuestDefProgress(questDef, count);
						} else if(questDef.countType == CountType.BunnySold) {
							BreedSpeciesDef breedSpeciesDef = BreedData.instance.GetSpeciesDefWithID(inventoryItemDef.bunnySpeciesID);
							if(breedSpeciesDef == null) { continue; }
							int count = this.GetCount(breedSpeciesDef.defID, CountType.BunnySold);
							this.UpdateQuestDefProgress(questDef, count);
						} else if(questDef.countType == CountType.FurnitureBought) {
							// Furniture quests total the whole store group of the linked item, so
							// a count on any item in that group advances the quest.
							int count = this.GetCountByStoreGroupNameAndCountType(inventoryItemDef.storeGroupName, CountType.FurnitureBought);
							this.UpdateQuestDefProgress(questDef, count);
						} else if(questDef.countType == CountType.FurnitureOwned) {
							int count = this.GetCountByStoreGroupNameAndCountType(inventoryItemDef.storeGroupName, CountType.FurnitureOwned);
							this.UpdateQuestDefProgress(questDef, count);
						} else if(questDef.countType == CountType.FurnitureSold) {
							int count = this.GetCountByStoreGroupNameAndCountType(inventoryItemDef.storeGroupName, CountType.FurnitureSold);
							this.UpdateQuestDefProgress(questDef, count);
						} else if(questDef.countType == CountType.PlantPlanted) {
							// Plant quests read the linked item's own defID under the quest's
							// count type.
							int count = this.GetCount(inventoryItemDef.defID, questDef.countType);
							this.UpdateQuestDefProgress(questDef, count);
						} else if(questDef.countType == CountType.PlantPicked) {
							int count = this.GetCount(inventoryItemDef.defID, questDef.countType);
							this.UpdateQuestDefProgress(questDef, count);
						} else if(questDef.countType == CountType.PlantFed) {
							int count = this.GetCount(inventoryItemDef.defID, questDef.countType);
							this.UpdateQuestDefProgress(questDef, count);
						} else if(questDef.countType == CountType.PlantBought) {
							int count = this.GetCount(inventoryItemDef.defID, questDef.countType);
							this.UpdateQuestDefProgress(questDef, count);
						} else if(questDef.countType == CountType.PlantSold) {
							int count = this.GetCount(inventoryItemDef.defID, questDef.countType);
							this.UpdateQuestDefProgress(questDef, count);
						} else {
							// Any other count type has no rule for item links and is reported with
							// Invalid as the expected type.
							this.LogGoalParsingCountTypeMismatchError(questDef, backLinkType, CountType.Invalid);
						}
					} else if(backLinkType == typeof(PlayerQuestDef)) {
						// Player-quest links use totals over the whole count type. The flags are
						// tested in order and only the first one above zero is used. A player
						// quest with no flag set is skipped without logging.
						PlayerQuestDef playerQuestDef = QuestData.instance.GetPlayerQuestDefWithDefID(backLinkDefId);
						if(playerQuestDef == null) {continue;}
						if(playerQuestDef.isBug > 0) {
							if(questDef.countType == CountType.BugCollected) {
								int count = this.GetCountByType(questDef.countType);
								this.UpdateQuestDefProgress(questDef, count);
							} else {
								this.LogGoalParsingCountTypeMismatchError(questDef, backLinkType, CountType.BugCollected);
							}
						} else if(playerQuestDef.isDecorationFloor > 0) {
							if(questDef.countType == CountType.FloorBought) {
								int count = this.GetCountByType(questDef.countType);
								this.UpdateQuestDefProgress(questDef, count);
							} else {
								this.LogGoalParsingCountTypeMismatchError(questDef, backLinkType, CountType.FloorBought);
							}
						} else if(playerQuestDef.isDecorationWall > 0) {
							if(questDef.countType == CountType.WallpaperBought) {
								int count = this.GetCountByType(questDef.countType);
								this.UpdateQuestDefProgress(questDef, count);
							} else {
								this.LogGoalParsingCountTypeMismatchError(questDef, backLinkType, CountType.WallpaperBought);
							}
						} else if(playerQuestDef.isDecorationPipe > 0) {
							if(questDef.countType == CountType.PipeBought) {
								int count = this.GetCountByType(questDef.countType);
								this.UpdateQuestDefProgress(questDef, count);
							} else {
								this.LogGoalParsingCountTypeMismatchError(questDef, backLinkType, CountType.PipeBought);
							}
						} else if(playerQuestDef.isPickVeggies > 0) {
							if(questDef.countType == CountType.PlantPicked) {
								int count = this.GetCountByType(questDef.countType);
								this.UpdateQuestDefProgress(questDef, count);
							} else {
								this.LogGoalParsingCountTypeMismatchError(questDef, backLinkType, CountType.PlantPicked);
							}
						} else if(playerQuestDef.isPlantVeggies > 0) {
							if(questDef.countType == CountType.PlantPlanted) {
								int count = this.GetCountByType(questDef.countType);
								this.UpdateQuestDefProgress(questDef, count);
							} else {
								this.LogGoalParsingCountTypeMismatchError(questDef, backLinkType, CountType.PlantPlanted);
							}
						} else if(playerQuestDef.isDigTile > 0) {
							if(questDef.countType == CountType.TileDug) {
								int count = this.GetCountByType(questDef.countType);
								this.UpdateQuestDefProgress(questDef, count);
							} else {
								this.LogGoalParsingCountTypeMismatchError(questDef, backLinkType, CountType.TileDug);
							}
						}
					} else {
						// A link type with no branch is reported both to the Unity console and to
						// LoggingControl.
						Debug.LogError("GoalParsingError: UNKOWN backLinkType=" +  backLinkType.ToString() + " questDefId=" + questDef.defID + " questDef.countType=" + questDef.countType);
						LoggingControl.logErrorAction(ErrorType.ClientGoalParsingError, null, "GoalParsingError: UNKOWN backLinkType=" +  backLinkType.ToString() + " questDefId=" + questDef.defID + " questDef.countType=" + questDef.countType, string.Empty);
					}
				}	
			}
		}
	}
	
	/// <summary>
	/// Writes one mismatch report to the Unity console and to LoggingControl under
	/// ClientGoalParsingError.
	/// </summary>
	private void LogGoalParsingCountTypeMismatchError(QuestDef questDef, Type backLinkType, CountType shouldBeCountType) {
		Debug.LogError("!!!!!!!!!!!!!!!!!!!!!!! GoalParsingError: questDefId=" + questDef.defID + " backLinkType=" +  backLinkType.ToString() + " questDef.countType=" + questDef.countType + " countTypeShouldBe=" + shouldBeCountType.ToString() + " !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
		LoggingControl.logErrorAction(ErrorType.ClientGoalParsingError, null, "GoalParsingError: questDefId=" + questDef.defID + " backLinkType=" +  backLinkType.ToString() + " questDef.countType=" + questDef.countType + " countTypeShouldBe=" + shouldBeCountType.ToString(), string.Empty);
	}
	
	/// <summary>
	/// Adds only the gap between count and current progress, capped at requiredQuantity minus
	/// progress, and never lowers progress. Example: with progress 3 and required 10, a count of 7
	/// adds 4, a count of 15 adds 7, and a count of 2 adds nothing.
	/// </summary>
	private void UpdateQuestDefProgress(QuestDef questDef, int count) {
		if(count > questDef.progress) {
			if(questDef.progress < questDef.requiredQuantity) {
				int countBonus = Mathf.Min(count - questDef.progress, questDef.requiredQuantity - questDef.progress);
				QuestData.instance.IncrementSingleQuestWithID(questDef.defID, countBonus, -1);
			}
		}
	}
	
	/// <summary>
	/// quests holds quest IDs joined by '&amp;', and "-1" means none. Empty entries, "-1" entries
	/// and IDs with no QuestDef are skipped. Example: "12&amp;-1&amp;34" links the definition to
	/// quests 12 and 34.
	/// </summary>
	private void AddQuestBackLinkReferences(string quests, string backLinkDefId, Type backLinkType) {
		if(quests != "-1") {
			string[] questDefIds = quests.Split(new char[]{'&'});
			for(int i = 0; i < questDefIds.Length; i++) {
				string questDefId = questDefIds[i];
				if(questDefId != string.Empty && questDefId != "-1") {
					QuestDef questDef = QuestData.instance.GetQuestDefWithDefID(questDefId);
					if(questDef != null) {
						questDef.AddBackLink(backLinkDefId, backLinkType);
					}
				}
			}
		}	
	}
	
	/// <summary>
	/// Maps a decoration kind to its bought or sold count type; any kind other than Floor,
	/// Wallpaper or Pipe yields Invalid.
	/// </summary>
	public CountType GetCountTypeFromDecorationType(DecorationType decorationType, bool purchasing) {
		switch(decorationType) {
			case DecorationType.Floor:
				return purchasing ? CountType.FloorBought : CountType.FloorSold;
			case DecorationType.Wallpaper:
				return purchasing ? CountType.WallpaperBought : CountType.WallpaperSold;
			case DecorationType.Pipe:
				return purchasing ? CountType.PipeBought : CountType.PipeSold;
			default:
				return CountType.Invalid;
		}
	}
}
