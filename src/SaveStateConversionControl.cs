/*
 * Brings an older loaded GlobalState up to LATEST_VERSION by filling each missing sub-state with
 * the matching part of a newly built GlobalState. The player data, its inventory, the game data
 * and each of the game data's lists are filled in turn, and the version is set last. A null state,
 * or one already at or past the latest version, comes back as it was.
 */
using BVModels;

public static class SaveStateConversionControl
{
	public const int LATEST_VERSION = 1;

	/// <summary>
	/// Version 0 saves may lack whole sub-states; they are filled with empty ones.
	/// </summary>
	public static GlobalState ConvertToLatestState(GlobalState globalState)
	{
		// A save at version 1 or higher is not touched, so conversion runs at most once per state.
		if (globalState == null || globalState.version >= LATEST_VERSION)
		{
			return globalState;
		}
		// Built only to lend its default parts; each one taken is handed over, not copied.
		GlobalState fresh = new GlobalState();
		if (globalState.socialAccounts == null)
		{
			globalState.socialAccounts = fresh.socialAccounts;
		}
		if (globalState.playerData == null)
		{
			globalState.playerData = fresh.playerData;
		}
		// Checked after playerData is filled, since a loaded playerData may still lack its
		// inventory.
		if (globalState.playerData.inventory == null)
		{
			globalState.playerData.inventory = new InventoryState();
		}
		if (globalState.gameData == null)
		{
			globalState.gameData = fresh.gameData;
		}
		GameDataState game = globalState.gameData;
		if (game.gameState == null) game.gameState = fresh.gameData.gameState;
		if (game.bunnyList == null) game.bunnyList = fresh.gameData.bunnyList;
		if (game.bunnyInteractingList == null) game.bunnyInteractingList = fresh.gameData.bunnyInteractingList;
		if (game.bugList == null) game.bugList = fresh.gameData.bugList;
		if (game.bugCollectionList == null) game.bugCollectionList = fresh.gameData.bugCollectionList;
		if (game.eggList == null) game.eggList = fresh.gameData.eggList;
		if (game.furnitureList == null) game.furnitureList = fresh.gameData.furnitureList;
		if (game.danceFloorList == null) game.danceFloorList = fresh.gameData.danceFloorList;
		if (game.countList == null) game.countList = fresh.gameData.countList;
		if (game.gemList == null) game.gemList = fresh.gameData.gemList;
		if (game.plantPatchList == null) game.plantPatchList = fresh.gameData.plantPatchList;
		if (game.questList == null) game.questList = fresh.gameData.questList;
		if (game.seqPopUpList == null) game.seqPopUpList = fresh.gameData.seqPopUpList;
		if (game.zoneGridList == null) game.zoneGridList = fresh.gameData.zoneGridList;
		if (game.zoneGridTaggedList == null) game.zoneGridTaggedList = fresh.gameData.zoneGridTaggedList;
		// Set after filling, so the returned state passes the version check next time.
		globalState.version = LATEST_VERSION;
		return globalState;
	}
}
