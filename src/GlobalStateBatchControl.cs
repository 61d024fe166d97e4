/*
 * Entry-list batch for the full game state, whose file holds a timestamp, a state id and the state
 * data as its first three lines. Each save writes the file, records the current player's id as the
 * last played user and raises the has-data flag. Sending goes through the eight-argument sendData.
 * That method may refuse to send, keeps data local for local-only players, and otherwise wraps the
 * state with the key, save flags and den statistics before calling the base send.
 */
using System.Collections;
using UnityEngine;

public class GlobalStateBatchControl : EntryListBatchControl
{
	#region private control fields

	protected string _key = null;

	#endregion

	#region public control

	public GlobalStateBatchControl()
	{
	}

	public void init (string batchControlName, 
		string command, string key, delegateNetworkSendData sendDataCall, int repeatTimeSec,
		string fileName, string dirPath, bool deleteFileOnServerSuccess)
	{
		base.init (batchControlName, command, sendDataCall, repeatTimeSec, fileName, 
			dirPath, string.Empty, deleteFileOnServerSuccess, false);

		_key = key;
	}

	#endregion

	#region private control

	protected override void saveToFile (string[] data, bool append)
	{
		writeToDisk (data, append);
		savePlayerBVIdToSettings ();

		if (batchHasData (currSaveFileFullPath) == false)
			setBatchHasData (currSaveFileFullPath, true);
	}

	/// <summary>
	/// This three-argument override only logs an error. Every send in this class is routed to the
	/// eight-argument overload below instead.
	/// </summary>
	protected override void sendData (string command, Hashtable dataObj, delegateNetworkData callBack = null)
	{
		Debug.LogError("*** IF THIS HAPPENS, talk to Jordan or Casey");
	}

	/// <summary>
	/// Ignores deltaTime. The global state is flushed before getDataObject reads the file, and the
	/// flush result is forwarded as wasLastSaveOnline.
	/// </summary>
	protected override void sendBatch (float deltaTime=0)
	{
        // returns false if sending to server and server data queued
        // returns true if last server call or server is offline
        bool wasLastSaveOnline = DataStateControl.instance.flushGlobalStateToDisk (false);

		sendData (_command, getDataObject (), DataStateControl.instance.sendDataCallback, false, 
            false, wasLastSaveOnline, false);
	}

	public override Hashtable getDataObject ()
	{
		string[] data = getEntriesFromFile ();

		// Unlike the base class, a missing or empty file yields null rather than an empty table.
		// Otherwise at least three lines are needed, taken in order as timestamp, state id and
		// data.
		if (data == null)
			return null;
		
		Hashtable dataObj = new Hashtable ();

        dataObj["timestamp"] = data[0];
        dataObj["stateId"] = data[1]; // unused for now
        dataObj["data"] = data[2];

        dataObj["key"] = _key;
		return dataObj;
	}

	/// <summary>
	/// Lets callers send the current file at once, with explicit flags, instead of waiting for
	/// sendBatch.
	/// </summary>
	public void forceSendData (bool conflictStompServerData=false, bool isQuitting=false, 
        bool wasLastSaveOnline=false, bool amResuming=false, bool flagServerMessages=false)
	{
		sendData (_command, getDataObject (), DataStateControl.instance.sendDataCallback, 
            conflictStompServerData, isQuitting, wasLastSaveOnline, amResuming, flagServerMessages);
	}

	protected void sendData (string command, 
		Hashtable dataObj, 
		delegateNetworkData callBack=null,
		bool conflictStompServerData=false, 
        bool isQuitting=false,
        bool wasLastSaveOnline=false, 
        bool amResuming=false, 
        bool flagServerMessages=false)
	{
        Debug.Log("*** waitingForMultiDeviceToClose=" + DataStateControl.waitingForMultiDeviceWarningToClose
          + "  conflictScreen=" + SceneControl.onConflictScreen);

        // Nothing is sent while no server call can be attempted, while the multi-device warning is
        // open, or while the conflict screen shows before the game has fully loaded. In those
        // cases the method logs and returns.
        if ((!InternetConnectionControl.canAttemptServerCall()) 
            || DataStateControl.waitingForMultiDeviceWarningToClose 
            || (SceneControl.onConflictScreen && !SceneControl.gameFullyLoaded))
        {
            Debug.LogError("*** BLOCKING SEND SAVE DATA TO SERVER: canAttemptServerCall=" 
                + InternetConnectionControl.canAttemptServerCall() + " multiWarning=" 
                + DataStateControl.waitingForMultiDeviceWarningToClose
                + " conflict=" + SceneControl.onConflictScreen
                + " gameLoaded=" + SceneControl.gameFullyLoaded);
            return;
        }

		// State for local-only players never leaves the device. The ping is skipped when quitting.
		if (UserControl.isCurrentPlayerLocalOnly == true) // all data stays local
		{
			if (isQuitting == false)
				NetworkControl.instance.anonymousPing(null, null);
			return;
		}

		// The server object uses short keys: ts and k copied from the data object, the sd* save
		// flags, and ds* den counts read from DenScoreData.
		Hashtable dataCollection = new Hashtable ();
		dataCollection ["ts"] = dataObj ["timestamp"];
		dataCollection ["k"] = dataObj ["key"];
		dataCollection ["sdS"] = conflictStompServerData;
		dataCollection ["sdQ"] = isQuitting;
		dataCollection ["sdO"] = wasLastSaveOnline;  // was last save online?
		dataCollection ["sdR"] = amResuming; // is a resume save?

        dataCollection["dsSuB"] = true; // does data have a debugstat state with background scene order

        dataCollection["dsB"] = DenScoreData.NumBunniesInDen;
        dataCollection["dsBi"] = DenScoreData.NumBunniesInteractingInDen;
        dataCollection["dsBu"] = DenScoreData.NumBunniesUniqueInDen;
        dataCollection["dsF"] = DenScoreData.NumFurnitureInDen;
        dataCollection["dsFu"] = DenScoreData.NumFurnitureUniqueInDen;
        dataCollection["dsGD"] = DenScoreData.NumGemDigsUnlocked;
        dataCollection["dsTd"] = DenScoreData.NumTilesDug;
        dataCollection["dsTp"] = DenScoreData.NumTilesPretty;
        dataCollection["dsP"] = DenScoreData.NumPipes;

        if (flagServerMessages) // to avoid conflicts with messages and other data on server, use msg obj on server
            dataCollection["cMS"] = true;

        // A quitting save is always reported as online, overriding the wasLastSaveOnline argument.
        if (isQuitting)
            dataCollection["sdO"] = true;

        // With the debug flag set, the state text is sent unchanged. Otherwise it goes through
        // LocalState.Process together with the current player's id.
        if (DebugManager.instance.dontProcessLocalData == true)
            dataCollection["d"] = dataObj["data"].ToString();
        else
            dataCollection ["d"] = skCollisionDetectors.LocalState.Process (dataObj ["data"].ToString(), UserControl.bvIdOfCurrentPlayer);

		base.sendData (command, dataCollection, callBack);
	}

	private void savePlayerBVIdToSettings ()
	{
        SaveLoadManager.instance.saveBVIdOfLastPlayedUser(UserControl.bvIdOfCurrentPlayer);
    }

	#endregion
}
