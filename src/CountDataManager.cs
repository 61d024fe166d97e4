using BVModels;

/// <summary>
/// Records of CountData's counters, rebuilt from them at each save once they exist.
/// </summary>
public class CountDataManager : BaseDataManager<CountStateList>
{
	public CountDataManager()
	{
	}

	public override object getData(bool skipParseChildren = false)
	{
		if (CountData.instance != null && CountData.instance.initted && CountData.instance.countObjects != null)
		{
			voItems.serializableItems.Clear();
			foreach (CountObject countObject in CountData.instance.countObjects)
			{
				CountState state = new CountState();
				state.guid = countObject.guid;
				state.defID = countObject.defID;
				state.typeID = (int)countObject.typeID;
				state.count = countObject.count;
				voItems.serializableItems[countObject.guid] = state;
			}
		}
		return voItems;
	}
}
