/*
 * Holds one saved copy of the global game state, with its timestamp and state id. It can be filled
 * from a Hashtable, from explicit values, or from three text lines that may be decoded with
 * LocalState.DeProcess. The value -2 in timestamp and stateId marks a field that was never set,
 * and the GlobalStateSaveData overload of isValidSaveFile checks for it. The Hashtable init calls
 * the Hashtable overload of isValidSaveFile before it reads any key. Both validators report
 * failures through DebugManager, with SaveLoadManager as context, and return false instead of
 * throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BVModels;
using skCollisionDetectors;
using UnityEngine;

public class GlobalStateSaveData
{
	public bool isLocalUser;
	public GlobalState globalState;
	/// <summary>
	/// -2 means not loaded; isValidSaveFile(GlobalStateSaveData) treats this value, and the same
	/// value for stateId, as missing.
	/// </summary>
	public long timestamp = -2;
	public int stateId = -2;
	/// <summary>
	/// Must be set before init(List&lt;string&gt;) runs in processed mode, because each line is
	/// decoded with this key.
	/// </summary>
	public string deProcessKey = String.Empty;

	private static bool _verbose = true;

	public void init(Hashtable data)
	{

		if (!isValidSaveFile(data))
		{
			Debug.LogError("SaveLoadManager.init() Invalid save file!");
			return;
		}

		// These are direct unboxing casts, so the table must hold a boxed long under "timestamp"
		// and a boxed int under "stateId"; any other boxed type throws InvalidCastException.
		timestamp = (long)data["timestamp"];
		stateId = (int)data["stateId"];

		globalState = (GlobalState)data["globalState"];
	
	}

	public void init(long timestamp, int stateId, string socialId, string playerBVIdentifier, GlobalState globalState)
	{
		this.timestamp = timestamp;
		this.stateId = stateId;
		this.globalState = globalState;

		// The user counts as local only when the player identifier contains this device's unique
		// identifier.
		isLocalUser = playerBVIdentifier.Contains(SystemInfo.deviceUniqueIdentifier);

	}

	/// <summary>
	/// Expects lines[0] to be the timestamp, lines[1] the state id and lines[2] the serialized
	/// global state, in that order. The DebugManager flag chooses between decoding each line with
	/// deProcessKey and parsing it as plain text.
	/// </summary>
	public void init(List<string> lines)
	{

		if (!MonoSingletonNoCreate<DebugManager>.instance.dontProcessLocalData)
		{

			// unprocess the variables here
			if (deProcessKey != string.Empty)
			{
				timestamp = long.Parse(LocalState.DeProcess(lines[0], deProcessKey));

				stateId = int.Parse(LocalState.DeProcess(lines[1], deProcessKey));

				globalState = SerializerUtil.deserializeGlobalState(
					LocalState.DeProcess(lines[2], deProcessKey));
			}
			else
			{
				Debug.LogError("THIS SHOULD NEVER HAPPEN!!!!!!");
				Debug.LogError("!!!!! NO BVID, so how can we DeProcess !!!!!");
				Debug.LogError("THIS SHOULD NEVER HAPPEN!!!!!!");
			}
		}
		else
		{
			timestamp = long.Parse(lines[0]);

			stateId = int.Parse(lines[1]);

			globalState = SerializerUtil.deserializeGlobalState(lines[2]);
		}

		// Ownership is taken from the bvId stored inside the deserialized state, not from a
		// separate argument.
		isLocalUser = globalState.bvId.Contains(SystemInfo.deviceUniqueIdentifier);

	}


	public static bool isValidSaveFile(Hashtable saveData)
	{
		string badSaveFileReason = "SaveLoadManager.isValidSaveFile(Hashtable) Invalid save file:";
		string goodSaveFileReason = "SaveLoadManager.isValidSaveFile(Hashtable) good:";
		try
		{

			// Every check runs even after one fails, so a single log names all the missing keys.
			bool isValidFile = true;

			if (saveData == null)
			{
				badSaveFileReason += ",save file null";

				Debug.Log(badSaveFileReason);

				return (false);
			}

			goodSaveFileReason += ",saveData!=null";

			// validation is not a method to check if data is 100% correct so much, but more to ensure that all variables it will request exist

			if (saveData["timestamp"] == null)
			{
				badSaveFileReason += ",missing timestamp";
				isValidFile = false;
			}
			else
			{
				goodSaveFileReason += ",timestamp:" + saveData["timestamp"].ToString();
			}

			if (saveData["stateId"] == null)
			{
				badSaveFileReason += ",missing stateId";
				isValidFile = false;
			}
			else
			{
				goodSaveFileReason += ",stateId:" + saveData["stateId"].ToString();
			}

			if (saveData["data"] == null)
			{
				badSaveFileReason += ",missing data";
				isValidFile = false;
			}
			else
			{
				goodSaveFileReason += ",data:" + saveData["data"].ToString();

			}

			// The reasons are logged only on failure: the good trail lists the keys that were
			// present, beside the missing ones passed to DebugManager.
			if (!isValidFile)
			{
				Debug.Log(goodSaveFileReason);

				MonoSingletonNoCreate<DebugManager>.instance.handleErrorPrevention(
					badSaveFileReason, MonoSingletonNoCreate<SaveLoadManager>.instance);
			}

			return isValidFile;
		}
		catch (Exception e)
		{
			// Any exception during the checks, such as one thrown from a value's ToString, is
			// reported to DebugManager and counted as an invalid file.
			Debug.LogError("catch(exception) " + badSaveFileReason);

			MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(
				e,
				MonoSingletonNoCreate<SaveLoadManager>.instance);

			return false;
		}
	}

	public static bool isValidSaveFile(GlobalStateSaveData saveData)
	{
		string badSaveFileReason = "SaveLoadManager.isValidSaveFile(GlobalStateSaveData) Invalid save file:";
		string goodSaveFileReason = "SaveLoadManager.isValidSaveFile(GlobalStateSaveData) good:";
		try
		{

			// Checks the -2 sentinels and a null globalState, so a real timestamp or state id
			// equal to -2 would also be reported as missing.
			bool isValidFile = true;

			if (saveData == null)
			{
				badSaveFileReason += ",save file null";
				// A null argument returns false without logging and without notifying
				// DebugManager, unlike the Hashtable overload.
				return (false);
			}

			goodSaveFileReason += ",saveData!=null";

			// validation is not a method to check if data is 100% correct so much, but more to ensure that all variables it will request exist

			if (saveData.timestamp == -2)
			{
				badSaveFileReason += ",missing timestamp";
				isValidFile = false;
			}
			else
			{
				goodSaveFileReason += ",timestamp:" + saveData.timestamp.ToString();
			}

			if (saveData.stateId == -2)
			{
				badSaveFileReason += ",missing stateId";
				isValidFile = false;
			}
			else
			{
				goodSaveFileReason += ",stateId:" + saveData.stateId.ToString();
			}

			if (saveData.globalState == null)
			{
				badSaveFileReason += ",missing globalState";
				isValidFile = false;
			}
			else
			{
				goodSaveFileReason += ",has global state";

			}

			if (!isValidFile)
			{
				Debug.Log(goodSaveFileReason);

				MonoSingletonNoCreate<DebugManager>.instance.handleErrorPrevention(
					badSaveFileReason, MonoSingletonNoCreate<SaveLoadManager>.instance);
			}

			return isValidFile;
		}
		catch (Exception e)
		{
			Debug.LogError("catch(exception) " + badSaveFileReason);

			MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(
				e,
				MonoSingletonNoCreate<SaveLoadManager>.instance);

			return false;
		}
	}
}
