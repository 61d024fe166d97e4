using System.Collections.Generic;
using BVModels;
using UnityEngine;

/// <summary>
/// Records of the bunnies seated on furniture.
/// </summary>
public class BunnyInteractingDataManager : BunnyDataManager
{
	public BunnyInteractingDataManager()
	{
	}

	protected override bool Keeps(FSMBunny bunny)
	{
		return bunny.currentInteractFurniture != null;
	}

	/// <summary>
	/// Drops the records whose furniture is not in the den.
	/// </summary>
	public void cleanupList()
	{
		List<int> furnitureGuids = new List<int>();
		foreach (Furniture furniture in Object.FindObjectsOfType(typeof(Furniture)))
		{
			furnitureGuids.Add(furniture.guid);
		}
		List<int> stale = new List<int>();
		foreach (KeyValuePair<int, BunnyState> pair in voItems.serializableItems)
		{
			if (pair.Value == null || furnitureGuids.Contains(pair.Value.interactFurnitureGuid) == false)
			{
				stale.Add(pair.Key);
			}
		}
		foreach (int guid in stale)
		{
			voItems.serializableItems.Remove(guid);
		}
	}

	/// <summary>
	/// Credits what the seated bunnies earned on their furniture while the app was closed.
	/// </summary>
	public override void applyDeltaTime(double deltaTimeIn = -1)
	{
		foreach (Furniture furniture in Object.FindObjectsOfType(typeof(Furniture)))
		{
			furniture.giveCreditForBunniesOnFurnitureWhileAppClosed(deltaTimeIn);
		}
	}
}
