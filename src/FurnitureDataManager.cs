/*
 * Keeps the furniture records and the dance-floor records side by side, both keyed by furniture
 * guid. removeChild marks an object as removed and drops its records at once; addChild unmarks it,
 * so a re-added object is saved again. getData rebuilds both lists only after the game is fully
 * loaded; before then it returns what was loaded or left after removals.
 */
using System.Collections.Generic;
using BVModels;
using UnityEngine;

/// <summary>
/// Records of the placed furniture, and of the dance floors' breeding state beside them. Once the
/// game is loaded both are rebuilt from the live furniture at each save.
/// </summary>
public class FurnitureDataManager : BaseDataManager<FurnitureStateList>
{
	/// <summary>
	/// Replaced with the loaded list by GlobalDataManager.setData and read back by collectState,
	/// not returned by getData.
	/// </summary>
	public DanceFloorStateList danceFloorVoItems = new DanceFloorStateList();

	/// <summary>
	/// Removed objects can still be found by FindObjectsOfType until destroyed, so getData checks
	/// this list.
	/// </summary>
	private List<Furniture> _removed = new List<Furniture>();

	public FurnitureDataManager()
	{
	}

	public override void addChild(object child)
	{
		_removed.Remove(child as Furniture);
	}

	public override void removeChild(object child)
	{
		Furniture furniture = child as Furniture;
		if (furniture != null)
		{
			_removed.Add(furniture);
			// Matters when getData runs before the game is fully loaded, since voItems is then
			// returned unchanged.
			voItems.serializableItems.Remove(furniture.guid);
			danceFloorVoItems.serializableItems.Remove(furniture.guid);
		}
	}

	public override object getData(bool skipParseChildren = false)
	{
		if (SceneControl.gameFullyLoaded)
		{
			voItems.serializableItems.Clear();
			danceFloorVoItems.serializableItems.Clear();
			foreach (Furniture furniture in Object.FindObjectsOfType(typeof(Furniture)))
			{
				if (furniture is Egg || furniture.guid <= 0 || furniture.itemDef == null || furniture.wasReleasedFromInventory == false || _removed.Contains(furniture))
				{
					continue;
				}
				FurnitureState state = new FurnitureState();
				state.guid = furniture.guid;
				state.furnitureDefID = furniture.itemDef.defID;
				Vector3 pos = furniture.transform.position;
				state.tilePos = new BVVector3(pos.x, pos.y, pos.z);
				state.gameRotation = furniture.gameRotation;
				Quaternion rot = furniture.transform.rotation;
				state.rotation = new BVQuaternion(rot.x, rot.y, rot.z, rot.w);
				state.currentGems = furniture.currentGems;
				voItems.serializableItems[furniture.guid] = state;

				DanceFloor danceFloor = furniture as DanceFloor;
				if (danceFloor != null)
				{
					DanceFloorState floorState = new DanceFloorState();
					floorState.guid = danceFloor.guid;
					floorState.state = (int)danceFloor.state;
					floorState.speciesId = danceFloor.speciesId;
					floorState.eggReservedGuid = danceFloor.eggReservedGuid;
					danceFloorVoItems.serializableItems[danceFloor.guid] = floorState;
				}
			}
			// Destroyed objects compare equal to null in Unity, so only those are pruned; live
			// removed ones stay marked.
			_removed.RemoveAll(f => f == null);
		}
		return voItems;
	}

	/// <summary>
	/// Advances breeding on the dance floors by the time since the last saved state.
	/// </summary>
	public void applyDanceFloorDeltaTime()
	{
		double deltaTime = EpochUtils.getNowUTCSeconds() - GlobalDataControl.instance.lastStateTs;
		// Example: now 1000 and lastStateTs 940 give each floor 60 seconds; a clock behind the
		// saved time adds nothing.
		if (deltaTime <= 0)
		{
			return;
		}
		foreach (DanceFloor danceFloor in Object.FindObjectsOfType(typeof(DanceFloor)))
		{
			danceFloor.AddBreedingTime(deltaTime);
		}
	}
}
