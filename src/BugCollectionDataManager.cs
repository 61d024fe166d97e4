/*
 * Keeps the collected-bug records keyed by patternID: addChild puts in a fresh record built from a
 * BugPatternDef, and removeChild drops it.
 */
using BVModels;

/// <summary>
/// One record per bug pattern the player has collected.
/// </summary>
public class BugCollectionDataManager : BaseDataManager<BugStateList>
{
	public BugCollectionDataManager()
	{
	}

	public override void addChild(object child)
	{
		BugPatternDef def = child as BugPatternDef;
		if (def != null)
		{
			BugState state = new BugState();
			state.guid = def.patternID;
			state.patternID = def.patternID;
			// Assigning by key replaces any record already held for that pattern, so collecting it
			// twice keeps one record.
			voItems.serializableItems[def.patternID] = state;
		}
	}

	public override void removeChild(object child)
	{
		BugPatternDef def = child as BugPatternDef;
		if (def != null)
		{
			voItems.serializableItems.Remove(def.patternID);
		}
	}
}
