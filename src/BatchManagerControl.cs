/*
 * Singleton hub that creates and holds five batch controls: a global-state control and a settings
 * control, which store whole entry lists, and three log-entry controls for metrics, analytics and
 * output lines. Each init method builds a fresh control, keeps it in its field and returns it.
 * Until a control's init runs, its field is null, and the add methods and bulk operations skip it
 * silently. Callers push data through the add methods, which route to setEntry on entry-list
 * controls or addEntryToBatch on log controls. switchBvId and purgeLocalBatches act on four
 * controls; the output control is left out of both.
 */
using UnityEngine;

public class BatchManagerControl : MonoSingletonNoCreate<BatchManagerControl>
{
	#region data fields

	// specialized batch controls
	private GlobalStateBatchControl _globalStateBatchControl = null;
	private SettingsBatchControl _settingsBatchControl = null;
	// relays
	private LogEntryBatchControl _metricsBatchControl = null;
	private LogEntryBatchControl _analyticsBatchControl = null;
	private LogEntryBatchControl _outputBatchControl = null;

	#endregion

	#region public properties

	/// <summary>
	/// Points each existing control at SaveLoadManager.instance.basePath + bvId by plain
	/// concatenation, so basePath must already end in any separator needed. All directories are
	/// switched first. The main material renderer is then set up for bvId from the local state's
	/// bounding box. Only after that is each control's renderer reinitialized, so the reinit calls
	/// run after the renderer for the new id is configured.
	/// </summary>
	public void switchBvId (string bvId)
	{
		if (globalStateBatchControl != null)
			globalStateBatchControl.switchDir (SaveLoadManager.instance.basePath + bvId);

		if (analyticsBatchControl != null)
			analyticsBatchControl.switchDir (SaveLoadManager.instance.basePath + bvId);

		if (metricsBatchControl != null)
			metricsBatchControl.switchDir (SaveLoadManager.instance.basePath + bvId);

		if (settingsBatchControl != null)
			settingsBatchControl.switchDir (SaveLoadManager.instance.basePath + bvId);

		SaveLoadManager.instance.setMainMaterialRenderer (bvId,
			skCollisionDetectors.LocalState.GetAABB(), true);

		if (globalStateBatchControl != null)
			globalStateBatchControl.reInitMaterialRenderer ();

		if (analyticsBatchControl != null)
			analyticsBatchControl.reInitMaterialRenderer ();

		if (metricsBatchControl != null)
			metricsBatchControl.reInitMaterialRenderer ();

		if (settingsBatchControl != null)
			settingsBatchControl.reInitMaterialRenderer ();
	}

	/// <summary>
	/// Purges the stored data of the four controls. For log controls this deletes both files and
	/// clears the in-memory cache, so lines not yet written are lost as well.
	/// </summary>
	public void purgeLocalBatches ()
	{
		if (globalStateBatchControl != null)
			globalStateBatchControl.purgeDataObjs ();

		if (analyticsBatchControl != null)
			analyticsBatchControl.purgeDataObjs ();

		if (metricsBatchControl != null)
			metricsBatchControl.purgeDataObjs ();

		if (settingsBatchControl != null)
			settingsBatchControl.purgeDataObjs ();
	}

    #region multi-devices

    public GlobalStateBatchControl globalStateBatchControl
	{
		get { return _globalStateBatchControl; }
	}

	public SettingsBatchControl settingsBatchControl
	{
		get { return _settingsBatchControl; }
	}

	public LogEntryBatchControl metricsBatchControl
	{
		get { return _metricsBatchControl; }
	}

	public LogEntryBatchControl analyticsBatchControl
	{
		get { return _analyticsBatchControl; }
	}

	public LogEntryBatchControl outputBatchControl
	{
		get { return _outputBatchControl; }
	}


    #endregion

    #endregion

    #region public control
    #region multi-devices

    /// <summary>
    /// Replaces any previous global-state control. The private helper already assigns the field, so
    /// the assignment here stores the same instance again.
    /// </summary>
    public GlobalStateBatchControl initGlobalStateBatchControl (string batchControlName, string command, string key, 
		delegateNetworkSendData sendDataCall, int repeatTimeSec, string dirPathName, string fileName,
		bool deleteFileOnServerSuccess)
	{
		_globalStateBatchControl = initGlobalStateBatchController (batchControlName, command, key, 
			sendDataCall, repeatTimeSec, dirPathName, fileName, deleteFileOnServerSuccess);
		return _globalStateBatchControl;
	}

	public SettingsBatchControl initSettingsBatchControl (string batchControlName, 
		string dirPathName, string fileName)
	{
		_settingsBatchControl = initSettingsBatchController (batchControlName, dirPathName, fileName);
		return _settingsBatchControl;
	}

	public LogEntryBatchControl initMetricsBatchControl (string batchControlName, 
		delegateNetworkSendData sendDataCall, int repeatTimeSec, string saveDirPath, 
		string fileNameA, string fileNameB)
	{
		_metricsBatchControl = initLogEntryController (batchControlName, sendDataCall, repeatTimeSec, 
			saveDirPath, fileNameA, fileNameB);
		return _metricsBatchControl;
	}

	public LogEntryBatchControl initAnalyticsBatchControl (string batchControlName, 
		delegateNetworkSendData sendDataCall, int repeatTimeSec, string saveDirPath, 
		string fileNameA, string fileNameB)
	{
		_analyticsBatchControl = initLogEntryController (batchControlName, sendDataCall, repeatTimeSec,
			saveDirPath, fileNameA, fileNameB);
		return _analyticsBatchControl;
	}

	public LogEntryBatchControl initOutputBatchControl (string batchControlName, 
		delegateNetworkSendData sendDataCall, int repeatTimeSec, string saveDirPath, 
		string fileNameA, string fileNameB)
	{
		// Output lines form the only log batch created with forceNoEncryption set.
		_outputBatchControl = initLogEntryController (batchControlName, sendDataCall, 
			repeatTimeSec, saveDirPath, fileNameA, fileNameB, true);
		return _outputBatchControl;
	}

    #endregion

    /// <summary>
    /// Entry lists are stored whenever the control exists. Unlike the log methods below, no debug
    /// opt-out is checked; append is passed through to writeToDisk.
    /// </summary>
    public void addToGlobalStateBatchControl (string[] entryList, bool append = false)
	{
		addToEntryListBatch (_globalStateBatchControl, entryList, append);
	}

	public void addToSettingsBatchControl (string[] entryList, bool append = false)
	{
		addToEntryListBatch (_settingsBatchControl, entryList, append);
	}

	/// <summary>
	/// Metrics and analytics lines carry no command, so they are stored without a '~' prefix.
	/// </summary>
	public void addToMetricsBatchControl (string entry)
	{
		addToLogEntryBatch (_metricsBatchControl, string.Empty, entry);
	}

	public void addToAnalyticsBatchControl (string entry)
	{
		addToLogEntryBatch (_analyticsBatchControl, string.Empty, entry);
	}

	/// <summary>
	/// A non-empty command is stored as command~entry; for example, "buy" and "42" become "buy~42".
	/// </summary>
	public void addToOutputBatchControl (string command, string entry)
	{
		addToLogEntryBatch (_outputBatchControl, command, entry);
	}

    #endregion

    #region private control



    private LogEntryBatchControl initLogEntryController (string batchControlName, 
		delegateNetworkSendData sendDataCall, int repeatTimeSec, string saveDirPath, 
		string fileNameA, string fileNameB, bool forceNoEncryption = false)
	{
		LogEntryBatchControl logEntryBatchControl = new LogEntryBatchControl ();
		logEntryBatchControl.init (batchControlName, sendDataCall, repeatTimeSec,
			saveDirPath, fileNameA, fileNameB, forceNoEncryption);
	
		return logEntryBatchControl;
	}

	private GlobalStateBatchControl initGlobalStateBatchController (string batchControlName,
		string command, string key, delegateNetworkSendData sendDataCall, int repeatTimeSec,
		string dirPathName, string fileName, bool deleteFileOnServerSuccess)
	{
		_globalStateBatchControl = new GlobalStateBatchControl ();
		_globalStateBatchControl.init (batchControlName, command, key,
			sendDataCall, repeatTimeSec, dirPathName, fileName, deleteFileOnServerSuccess);
		
		return _globalStateBatchControl;
	}

	private SettingsBatchControl initSettingsBatchController (string batchControlName,
		string dirPathName, string fileName)
	{
		_settingsBatchControl = new SettingsBatchControl ();
		// Settings get an empty command, no send callback, a repeat time of -1 and no
		// delete-on-success. The call reaches the seven-argument init that SettingsBatchControl
		// overrides.
		_settingsBatchControl.init (batchControlName, string.Empty, null, -1, dirPathName, 
			fileName, false);

		return _settingsBatchControl;
	}

	private void addToLogEntryBatch (LogEntryBatchControl batchControl, string command, string entry)
	{
		// When the debug flag opts out of storage, the entry is dropped outright, before the null
		// check, and never reaches the cache.
		if (DebugManager.instance.dontLoadFromDatabaseOrUseLocalStorage == true) // return true to opt out of local or remote storage
			return;
		
		if (batchControl == null)
			return;
		
		batchControl.addEntryToBatch (command, entry);
	}

	private void addToEntryListBatch (EntryListBatchControl batchControl, string[] entryList, bool append)
	{
		if (batchControl == null)
			return;

		batchControl.setEntry (entryList, append);
	}

    #endregion
}
