using System.Collections.Generic;
using BVModels;
using UnityEngine;

/// <summary>
/// Records of the bunnies that roam the den (not seated on furniture). Once the game is loaded the
/// records are rebuilt from the live bunnies at each save; before that they stay as loaded.
/// </summary>
public class BunnyDataManager : BaseDataManager<BunnyStateList>
{
	// Bunnies taken out by removeChild but not yet gone from the scene.
	protected List<FSMBunny> _removed = new List<FSMBunny>();

	public BunnyDataManager()
	{
	}

	protected virtual bool Keeps(FSMBunny bunny)
	{
		return bunny.currentInteractFurniture == null;
	}

	public override void addChild(object child)
	{
		_removed.Remove(child as FSMBunny);
	}

	public override void removeChild(object child)
	{
		FSMBunny bunny = child as FSMBunny;
		if (bunny != null)
		{
			_removed.Add(bunny);
			voItems.serializableItems.Remove(bunny.guid);
		}
	}

	public override object getData(bool skipParseChildren = false)
	{
		if (SceneControl.gameFullyLoaded)
		{
			voItems.serializableItems.Clear();
			foreach (FSMBunny bunny in Object.FindObjectsOfType(typeof(FSMBunny)))
			{
				if (bunny.guid > 0 && bunny.itemDef != null && bunny.wasReleasedFromInventory && _removed.Contains(bunny) == false && Keeps(bunny))
				{
					voItems.serializableItems[bunny.guid] = MakeState(bunny);
				}
			}
			_removed.RemoveAll(b => b == null);
		}
		return voItems;
	}

	private static BunnyState MakeState(FSMBunny bunny)
	{
		BunnyState state = new BunnyState();
		state.guid = bunny.guid;
		state.bunnyDefID = bunny.itemDef.defID;
		state.name = bunny.name;
		Vector3 pos = bunny.transform.position;
		state.position = new BVVector3(pos.x, pos.y, pos.z);
		state.experience = bunny.experience;
		state.energy = bunny.energy;
		if (bunny.currentInteractFurniture != null)
		{
			state.interactFurnitureGuid = bunny.currentInteractFurniture.guid;
			state.interactiveNodeIdx = bunny.currentInteractiveNodeID;
		}
		return state;
	}

	/// <summary>
	/// Credits the energy the roaming bunnies gained while the app was closed.
	/// </summary>
	public override void applyDeltaTime(double deltaTimeIn = -1)
	{
		foreach (FSMBunny bunny in Object.FindObjectsOfType(typeof(FSMBunny)))
		{
			if (Keeps(bunny))
			{
				bunny.giveCreditForRestingWhileAppClosed(deltaTimeIn);
			}
		}
	}
}
