using System;
using System.Collections.Generic;
using BVModels;
using UnityEngine;

/// <summary>
/// The global state: the player's identity and clock records here, every other part in the data
/// control that owns it. setData hands each part to its control; collectState takes them back.
/// </summary>
public class GlobalDataManager : BaseDataManager<GlobalState>
{
	public GlobalDataManager()
	{
	}

	public void globalDataStateInit(Action callBack)
	{
		updatePlayerInfo();
		if (voItems.lastSystemTime <= 0)
		{
			voItems.lastSystemTime = EpochUtils.getNowUTCSeconds();
		}
		callBack();
	}

	/// <summary>
	/// Only the own den's state takes the current player's identity.
	/// </summary>
	public void updatePlayerInfo()
	{
		if (!UserControl.IsMyDen)
		{
			return;
		}
		voItems.bvId = UserControl.bvIdOfCurrentPlayer;
		voItems.saveAlias = UserControl.saveAliasOfCurrentPlayer;
		voItems.socialAccounts = new Dictionary<string, SocialAccount>(UserControl.socialAccounts);
	}

	/// <summary>
	/// True the first time a gift id is seen; the id is then remembered in the saved state.
	/// </summary>
	public bool useStar(string giftId)
	{
		if (voItems.usedGiftIds == null)
		{
			voItems.usedGiftIds = new List<string>();
		}
		if (string.IsNullOrEmpty(giftId) || voItems.usedGiftIds.Contains(giftId))
		{
			return false;
		}
		voItems.usedGiftIds.Add(giftId);
		return true;
	}

	/// <summary>
	/// Takes a loaded state (null: a new player) and hands its parts to their controls.
	/// </summary>
	public override void setData(object data)
	{
		GlobalState globalState = SaveStateConversionControl.ConvertToLatestState((data as GlobalState) ?? new GlobalState());
		voItems = globalState;
		GameDataState game = globalState.gameData;
		apply(PlayerDataControl.instance, globalState.playerData);
		apply(GameStateDataControl.instance, game.gameState);
		apply(BunnyDataControl.instance, game.bunnyList);
		apply(BunnyInteractingDataControl.instance, game.bunnyInteractingList);
		apply(BugDataControl.instance, game.bugList);
		apply(BugCollectionDataControl.instance, game.bugCollectionList);
		apply(EggDataControl.instance, game.eggList);
		apply(FurnitureDataControl.instance, game.furnitureList);
		if (FurnitureDataControl.instance != null && FurnitureDataControl.instance.dataManager is FurnitureDataManager)
		{
			((FurnitureDataManager)FurnitureDataControl.instance.dataManager).danceFloorVoItems = game.danceFloorList;
		}
		apply(CountDataControl.instance, game.countList);
		apply(GemStateDataControl.instance, game.gemList);
		apply(PlantPatchDataControl.instance, game.plantPatchList);
		apply(QuestStateDataControl.instance, game.questList);
		apply(SeqPopUpStateDataControl.instance, game.seqPopUpList);
		apply(ZoneGridDataControl.instance, game.zoneGridList);
		apply(ZoneGridTaggedDataControl.instance, game.zoneGridTaggedList);
		restoreGuids(globalState.guidControl);
	}

	/// <summary>
	/// Has every control refresh its part from the live game and puts the parts in the state.
	/// </summary>
	public GlobalState collectState()
	{
		updatePlayerInfo();
		GlobalState globalState = voItems;
		GameDataState game = globalState.gameData;
		globalState.playerData = collect(PlayerDataControl.instance, globalState.playerData);
		game.gameState = collect(GameStateDataControl.instance, game.gameState);
		game.bunnyList = collect(BunnyDataControl.instance, game.bunnyList);
		game.bunnyInteractingList = collect(BunnyInteractingDataControl.instance, game.bunnyInteractingList);
		game.bugList = collect(BugDataControl.instance, game.bugList);
		game.bugCollectionList = collect(BugCollectionDataControl.instance, game.bugCollectionList);
		game.eggList = collect(EggDataControl.instance, game.eggList);
		game.furnitureList = collect(FurnitureDataControl.instance, game.furnitureList);
		if (FurnitureDataControl.instance != null && FurnitureDataControl.instance.dataManager is FurnitureDataManager)
		{
			game.danceFloorList = ((FurnitureDataManager)FurnitureDataControl.instance.dataManager).danceFloorVoItems;
		}
		game.countList = collect(CountDataControl.instance, game.countList);
		game.gemList = collect(GemStateDataControl.instance, game.gemList);
		game.plantPatchList = collect(PlantPatchDataControl.instance, game.plantPatchList);
		game.questList = collect(QuestStateDataControl.instance, game.questList);
		game.seqPopUpList = collect(SeqPopUpStateDataControl.instance, game.seqPopUpList);
		game.zoneGridList = collect(ZoneGridDataControl.instance, game.zoneGridList);
		game.zoneGridTaggedList = collect(ZoneGridTaggedDataControl.instance, game.zoneGridTaggedList);
		NetworkControl network = MonoSingletonNoCreate<NetworkControl>.instance;
		if (network != null && network.guidControl != null && network.guidControl.initted)
		{
			globalState.guidControl = network.guidControl.getState();
		}
		return globalState;
	}

	private static void apply<T>(BaseDataControl<T> control, T part) where T : class, new()
	{
		if (control == null || control.dataManager == null)
		{
			return;
		}
		try
		{
			control.dataManager.setData(part ?? new T());
		}
		catch (Exception e)
		{
			MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(e, control);
		}
	}

	private static T collect<T>(BaseDataControl<T> control, T part) where T : class, new()
	{
		if (control == null || control.dataManager == null)
		{
			return part;
		}
		try
		{
			control.saveData(false);
		}
		catch (Exception e)
		{
			MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(e, control);
		}
		return control.dataManager.voItems;
	}

	/// <summary>
	/// Ids handed out this session before the load (tiles, patches) stay below the counters.
	/// </summary>
	private static void restoreGuids(GuidControl saved)
	{
		NetworkControl network = MonoSingletonNoCreate<NetworkControl>.instance;
		if (saved == null || network == null || network.guidControl == null)
		{
			return;
		}
		GUIDControl guids = network.guidControl;
		if (!guids.initted)
		{
			guids.requestGUID("singleton");
		}
		GuidControl current = guids.getState();
		guids.initState(new GuidControl(
			Mathf.Max(saved.lastAssignedGUID, current.lastAssignedGUID),
			Mathf.Max(saved.lastAssignedZoneGridGUID, current.lastAssignedZoneGridGUID),
			Mathf.Max(saved.lastAssignedPlantPatchGridGUID, current.lastAssignedPlantPatchGridGUID),
			Mathf.Max(saved.lastAssignedSingletonGUID, current.lastAssignedSingletonGUID)));
	}
}
