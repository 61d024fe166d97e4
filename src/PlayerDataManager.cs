using BVModels;

/// <summary>
/// The player's record, copied from PlayerData at each save once the game is loaded.
/// </summary>
public class PlayerDataManager : BaseDataManager<PlayerDataState>
{
	public PlayerDataManager()
	{
	}

	public override object getData(bool skipParseChildren = false)
	{
		if (SceneControl.gameFullyLoaded && PlayerData.instance != null)
		{
			PlayerData.instance.writeState(voItems);
		}
		return voItems;
	}
}
