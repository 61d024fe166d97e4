/*
 * Stores a list of string entries in a single save file and sends it as one object. setEntry
 * writes the list to disk and raises the file's has-data flag. When that flag is set, sendBatch
 * records which path is being sent, builds the object through getDataObject and hands it to
 * sendData with the response callback. Subclasses override getDataObject to give the lines names,
 * and may override saveToFile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// All GlobalState sets are flushed via DataStateControl
// Settings percolate up via GlobalState sets

public class EntryListBatchControl : BatchControlBase
{
	#region public control

	public EntryListBatchControl()
	{
	}

	public virtual void init (string batchControlName, string command, 
		delegateNetworkSendData sendDataCall, int repeatTimeSec, string saveDirPath, 
		string fileName, bool deleteFileOnServerSuccess)
	{
		// No second file name is given here, unlike the log batches, which pass two.
		base.init (batchControlName, command, sendDataCall, 
			repeatTimeSec, saveDirPath, fileName, string.Empty, deleteFileOnServerSuccess, false);
	}

	public void setEntry (string[] data, bool append)
	{
		saveToFile (data, append);
	}

	#endregion

	#region private control

	protected override void sendBatch (float deltaTime)
	{
		if (batchHasData (currSaveFileFullPath) == true)
		{
			_saveFullPathNameBeingSent = currSaveFileFullPath;

			Hashtable data = getDataObject ();
			if(data == null)
			{
				Debug.Log ("** no save file");
				return;
			}
			// Only a non-empty "data" field, which subclass objects may carry, is URL-escaped
			// before sending. The index-keyed table built below has no such key.
			if((data.ContainsKey("data") == true) 
				&& ((string)data["data"] != string.Empty))
				data["data"] = WWW.EscapeURL(data["data"].ToString());

			sendData (_command, data, _sendDataResponseCallback);
		}
		else
		{
        }
	}

	// entry file synchronization
	protected virtual void saveToFile (string[] data, bool append)
	{
		writeToDisk (data, append);

		if (batchHasData (currSaveFileFullPath) == false)
			setBatchHasData (currSaveFileFullPath, true);
	}

	public override Hashtable getDataObject ()
	{
		string[] data = getEntriesFromFile ();

		Hashtable dataObj = new Hashtable ();

		if (data == null)
			return dataObj;
		
		// Keys are the integer line positions; for example, lines "a" and "b" give {0: "a", 1:
		// "b"}. A missing or empty file gives an empty table, never null.
		for (int i = 0; i < data.Length; ++i)
			dataObj [i] = data [i];

		return dataObj;
	}

	protected string[] getEntriesFromFile ()
	{
		List<string> entryList = SaveLoadManager.instance.readFile (currSaveFileFullPath);
		// Returns null for a missing or empty file, so callers must check before indexing;
		// otherwise the lines pass through deProcessIfEnabled.
		if ((entryList == null) || (entryList.Count == 0))
			return null;

		return deProcessIfEnabled (entryList);
	}

    #endregion
}
