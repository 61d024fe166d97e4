using BVModels;
using UnityEngine;

/// <summary>
/// Records of the unhatched eggs, rebuilt from the live eggs at each save once the game is loaded.
/// </summary>
public class EggDataManager : BaseDataManager<EggStateList>
{
	public EggDataManager()
	{
	}

	public override object getData(bool skipParseChildren = false)
	{
		if (SceneControl.gameFullyLoaded)
		{
			voItems.serializableItems.Clear();
			foreach (Egg egg in Object.FindObjectsOfType(typeof(Egg)))
			{
				if (egg.guid > 0)
				{
					EggState state = new EggState();
					state.guid = egg.guid;
					state.state = egg.state;
					state.speciesId = egg.speciesId;
					state.danceFloorGuid = egg.danceFloorGuid;
					voItems.serializableItems[egg.guid] = state;
				}
			}
		}
		return voItems;
	}
}
