using System.Collections;
using UnityEngine;

//
// BatchControl is used to organize all egress data transfer to the server-side.
// A BatchControl sets a timer interval to self-invoke sendBatch() for data transfer.
//

public class SingleKeyBatchControl : EntryListBatchControl
{
	#region data fields

	private string _key = null;

	#endregion

	#region public control

	public SingleKeyBatchControl ()
	{
	}

	/// <summary>
	/// The player id and bvId are forwarded in the base's saveDirPath and fileName positions, and
	/// fileName in the second-file position.
	/// </summary>
	public void init (string batchName, string command, string key, delegateNetworkSendData sendDataCall, 
		int repeatTimeSec, string playerGCId, string playerBVIdentifier, 
		string fileName, bool deleteFileOnServerSuccess)
	{
		base.init (batchName, command, sendDataCall, repeatTimeSec, playerGCId, playerBVIdentifier,
			fileName, deleteFileOnServerSuccess, false);
		_key = key;
	}

	/// <summary>
	/// The base result is never null, so the key can always be added.
	/// </summary>
	public override Hashtable getDataObject ()
	{
		Hashtable dataObj = base.getDataObject ();
		dataObj ["key"] = _key;
		return dataObj;
	}

	#endregion
}
