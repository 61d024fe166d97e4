/*
 * Log batch that caches lines in memory and appends them to disk in groups, across two files, A
 * and B. addEntryToBatch only fills the cache; writeCachedLogEntriesToDisk appends the whole cache
 * and clears it, so lines reach disk only after that call. getDataObject reads the current file
 * for sending, getAllEntries merges the cache and both files for local reading, and purgeDataObjs
 * discards all three. init must run before any entry is added, because it creates the cache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LogEntryBatchControl : BatchControlBase
{
    #region data fields

    private List<string> _entriesToWrite = null;

	private char[] _cmdEntrySeparator = null; // separate command from entry values

	#endregion

	#region public control

	public LogEntryBatchControl()
	{
	}

	public void init (string batchControlName, delegateNetworkSendData sendDataCall, 
		int repeatTimeSec, string saveDirPath, string logFileNameA, string logFileNameB,
		bool forceNoEncryption=false)
	{
		// Log batches pass delete-on-success as true and have no command of their own; commands
		// travel inside each line.
		base.init (batchControlName, string.Empty, sendDataCall, repeatTimeSec,
			saveDirPath, logFileNameA, logFileNameB, true, forceNoEncryption);

		_entriesToWrite = new List<string> ();
		_cmdEntrySeparator = new char[] { '~' };
	}

	public void addEntryToBatch (string command, string entry)
	{
		string entryStr = string.Empty;
		// Only the empty string counts as no command. A null command still gets the separator,
		// giving "~entry".
		if (command == string.Empty)
			entryStr = entry;
		else
			entryStr = command + _cmdEntrySeparator [0] + entry;

		_entriesToWrite.Add (entryStr);
	}

	public void writeCachedLogEntriesToDisk (float elapsedTime = 0)
	{
		// Nothing is written when the cache is empty, so an empty append never touches the file.
		if (_entriesToWrite.Count > 0) {
			writeToDisk (_entriesToWrite.ToArray (), true);
			_entriesToWrite.Clear ();
		}
	}

	public override Hashtable getDataObject ()
	{
		List<string> rowEntries = getBatchFromFile ();

		Hashtable entryList = new Hashtable ();
		// The batch value is whatever readFile returns for the current file and is not passed
		// through deProcessIfEnabled.
		entryList ["batch"] = rowEntries;

		return entryList;
	}

	/// <summary>
	/// Returns a new list of the in-memory cache followed by both files' contents; the cache is
	/// left as it is.
	/// </summary>
	public List<string> getAllEntries ()
	{
		List<string> fileAEntries = SaveLoadManager.instance.readFile (_saveFileAFullPath);
		List<string> fileBEntries = SaveLoadManager.instance.readFile (_saveFileBFullPath);
		if ((fileAEntries == null) && (fileBEntries == null) && (_entriesToWrite.Count <= 0))
			return new List<string> ();

		List<string> allEntries = new List<string> (_entriesToWrite);
		if ((fileAEntries != null) && (fileAEntries.Count > 0))
		{
			// With _useCH set, each file line passes through deProcessIfEnabled. Cached lines are
			// never processed, since they have not been written yet.
			if (_useCH == true)
			{
				foreach (string s in fileAEntries)
					allEntries.Add(deProcessIfEnabled(s));
			}
			else
				allEntries.AddRange (fileAEntries);
		}

		if ((fileBEntries != null) && (fileBEntries.Count > 0))
		{
			if (_useCH == true)
			{
				foreach (string s in fileBEntries)
					allEntries.Add(deProcessIfEnabled(s));
			}
			else
				allEntries.AddRange (fileBEntries);
		}

		return allEntries;
	}

	public override void purgeDataObjs ()
	{
		SaveLoadManager.instance.deleteFile (_saveFileAFullPath);
		SaveLoadManager.instance.deleteFile (_saveFileBFullPath);
		_entriesToWrite.Clear ();
	}

	#endregion

	#region private control

	private List<string> getBatchFromFile ()
	{
		// single path will encompass both A and B files via currSaveFileFullPath
		// LogEntryBatchControl disamibgigates at client and server
		List<string> rowEntries = SaveLoadManager.instance.readFile (currSaveFileFullPath);

		return rowEntries;
	}

	#endregion
}
