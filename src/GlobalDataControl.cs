/*
 * saveData stamps lastStateTs with the same whole-second timestamp it saves, which
 * FurnitureDataManager later subtracts from the current time. A debug flag decides whether the
 * state is batched or sent through NetworkControl.
 */
using BVModels;
using UnityEngine;

/// <summary>
/// Owns the whole saved state. saveData gathers every part from its control and writes the GS
/// batch lines: timestamp (whole seconds), state id, serialized state.
/// </summary>
public class GlobalDataControl : BaseDataControl<GlobalState>
{
	public double lastStateTs;
	public string lastKnownServerDeviceId = string.Empty;

	private static GlobalDataControl _instance;

	public static GlobalDataControl instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(GlobalDataControl)) as GlobalDataControl;
				if (_instance == null)
				{
					Debug.Log("No GlobalDataControl found!");
				}
			}
			return _instance;
		}
	}

	public override void initDataControl()
	{
		dataManager = new GlobalDataManager();
	}

	public override void saveData(bool skipParseChildren = false)
	{
		// Needs initDataControl to have run, as collectState is called on the manager it created.
		GlobalDataManager manager = (GlobalDataManager)dataManager;
		GlobalState globalState = manager.collectState();
		// Truncated, not rounded: 1700.9 seconds becomes 1700, and lastStateTs holds that same
		// value.
		long timestamp = (long)EpochUtils.getNowUTCSeconds();
		lastStateTs = timestamp;
		// With the flag set, the batch is skipped and the state goes to NetworkControl under the
		// key GlobalState.
		if (!MonoSingletonNoCreate<DebugManager>.instance.dontLoadFromDatabaseOrUseLocalStorage)
		{
			string[] lines = new string[3]
			{
				timestamp.ToString(),
				manager.stateId.ToString(),
				SerializerUtil.serializeGlobalState(globalState)
			};
			MonoSingletonNoCreate<BatchManagerControl>.instance.addToGlobalStateBatchControl(lines, false);
		}
		else
		{
			MonoSingletonNoCreate<NetworkControl>.instance.saveGlobalState("GlobalState", globalState, manager.stateId);
		}
	}
}
