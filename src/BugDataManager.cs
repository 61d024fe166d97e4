/*
 * Rebuilds the bug save records from the scene's bugs at each save once the game is fully loaded;
 * before that, the loaded records are returned unchanged. removeChild drops a record at once and
 * holds the bug so that later scans skip it until addChild takes it back.
 */
using System.Collections.Generic;
using BVModels;
using UnityEngine;

/// <summary>
/// Records of the bugs wandering the den, rebuilt from the live bugs at each save once the game is
/// loaded.
/// </summary>
public class BugDataManager : BaseDataManager<BugStateList>
{
	private List<FSMBug> _removed = new List<FSMBug>();

	public BugDataManager()
	{
	}

	public override void addChild(object child)
	{
		_removed.Remove(child as FSMBug);
	}

	public override void removeChild(object child)
	{
		FSMBug bug = child as FSMBug;
		if (bug != null)
		{
			_removed.Add(bug);
			voItems.serializableItems.Remove(bug.guid);
		}
	}

	public override object getData(bool skipParseChildren = false)
	{
		if (SceneControl.gameFullyLoaded)
		{
			voItems.serializableItems.Clear();
			foreach (FSMBug bug in Object.FindObjectsOfType(typeof(FSMBug)))
			{
				if (bug.guid > 0 && _removed.Contains(bug) == false)
				{
					BugState state = new BugState();
					state.guid = bug.guid;
					Vector3 pos = bug.transform.position;
					state.position = new BVVector3(pos.x, pos.y, pos.z);
					state.patternID = bug.patternID;
					voItems.serializableItems[bug.guid] = state;
				}
			}
			// Destroyed bugs compare equal to null here, so they leave the list once they are
			// gone.
			_removed.RemoveAll(b => b == null);
		}
		return voItems;
	}
}
