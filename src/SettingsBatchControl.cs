/*
 * Entry-list batch whose file holds the last known server state id and a version as its first two
 * lines. getDataObject names those two lines, and returns an empty table when the file is missing
 * or empty.
 */
using System.Collections;
using UnityEngine;

// All GlobalState sets are flushed via DataStateControl
// Settings percolate up via GlobalState sets

public class SettingsBatchControl : EntryListBatchControl
{
	#region public control

	public SettingsBatchControl()
	{
	}

	public override void init (string batchControlName, string command, 
		delegateNetworkSendData sendDataCall, int repeatTimeSec, string dirPath, 
		string fileName, bool deleteFileOnServerSuccess)
	{
		base.init (batchControlName, command, sendDataCall, repeatTimeSec, dirPath, 
			fileName, string.Empty, deleteFileOnServerSuccess, false);
	}

	public override Hashtable getDataObject ()
	{
		string[] data = getEntriesFromFile ();

		Hashtable dataObj = new Hashtable ();

		if (data == null)
			return dataObj;
		
		dataObj ["lastKnownServerStateId"] = data[0]; 
		dataObj ["version"] = data[1];

		return dataObj;
	}

	#endregion
}
