using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps log data in two alternating files, A and B. New writes go to whichever file is not
/// currently being sent, and a file's has-data flag is cleared only after the server replies with
/// "s" true.
/// </summary>
public abstract class BatchControlBase
{
    protected delegateNetworkSendData _sendDataCall = null;
    
    protected string _batchName;
    protected string _command;
    
    private bool            _useLogA;
    private bool            _deleteFileOnServerSuccess;
    
    // directory in which log files are written as {Path}/bvBatch_{dateTimeFileStamp}
    protected string _saveDirPath          = string.Empty;
    protected string _saveFileAFullPath    = string.Empty;
    protected string _saveFileBFullPath    = string.Empty;
    
    protected int _currentIntervalRate = -1;
    
    private string  _saveFileA             = string.Empty;
    private string  _saveFileB             = string.Empty;
    private Dictionary<string, bool> _fileNeedsToSendToDB = new Dictionary<string, bool>();
    
    protected string        _saveFullPathNameBeingSent = string.Empty;
    protected bool          _useCH;
    protected delegateNetworkData _sendDataResponseCallback;

    protected skCH_MaterialRenderer _skCH_renderer;

    protected bool _initted = false;

    protected BatchControlBase() {
    }

    public string batchName { get { return _batchName; } }

    public virtual void init(string batchName, string command, 
        delegateNetworkSendData sendDataCall, int repeatTimeSec, 
        string saveDirPath, string saveFileNameA, string saveFileNameB, 
        bool deleteFileOnServerSuccess,
        bool forceNoEncryption = false)
    {
        _initted = true;

        _batchName = batchName;
        _command = command;
        _sendDataCall = sendDataCall;
        
        _deleteFileOnServerSuccess = deleteFileOnServerSuccess;
        
        _fileNeedsToSendToDB = new Dictionary<string, bool>();
        
        _saveDirPath = saveDirPath;
        
        setupLogFiles(saveFileNameA, saveFileNameB);
        
        setBatchHasData(_saveFileAFullPath, false);
        setBatchHasData(_saveFileBFullPath, false);
        
        _saveFullPathNameBeingSent = string.Empty;
        
        if(!forceNoEncryption)
        {
            _useCH = !MonoSingletonNoCreate<DebugManager>.instance.dontProcessLocalData;
        }
        
        if (_useCH)
        {
            _skCH_renderer = MonoSingletonNoCreate<SaveLoadManager>.instance.getMaterialRenderer();
        }
            
        _sendDataResponseCallback = onSendDataResponse;

        // A repeatTimeSec of zero or less means no timed sends; data is then sent only through
        // forceSendData.
        if (repeatTimeSec > 0)
        {
            _currentIntervalRate = repeatTimeSec;
            IntervalControl.registerTimeCallBack(new System.Action<float>(sendBatch), repeatTimeSec);
        }
    }

    /// <summary>
    /// Re-registration happens only after init. Before that, only the stored rate changes.
    /// </summary>
    public void changeMyIntervalRate(int newRate = -1)
    {
        if (newRate > 0 && newRate != _currentIntervalRate)
        {
            _currentIntervalRate = newRate;
            
            if (_initted)
            {
                IntervalControl.removeTimeCallBack(new System.Action<float>(sendBatch));
                IntervalControl.registerTimeCallBack(new System.Action<float>(sendBatch), _currentIntervalRate);   
            }
        }
    }
    
    public virtual void purgeDataObjs()
    {
        // No bundles / array contents should be saved on disk (at this time)
        if (fileExists(_saveFileAFullPath))
            MonoSingletonNoCreate<SaveLoadManager>.instance.deleteFile(_saveFileAFullPath);
            
        if (fileExists(_saveFileBFullPath))
            MonoSingletonNoCreate<SaveLoadManager>.instance.deleteFile(_saveFileBFullPath);
    }
    
    /// <summary>
    /// Writes are switched away from the file being sent first, so sent data is never appended to.
    /// </summary>
    protected virtual void saveToFile(string data, bool append)
    {
        switchLogFileIfNeeded();
        
        writeToDisk(new string[1]{data}, append);

        // since we just wrote to the file make sure flag is flipped
        if(!batchHasData(currSaveFileFullPath))
            setBatchHasData(currSaveFileFullPath, true);
    }

    protected void writeToDisk(string[] data, bool append)
    {
        // if interval saves are disabled, do not save off to disk
        if (MonoSingletonNoCreate<DebugManager>.instance.dontSaveOnInterval)
            return;   
                     
        // encrypt batch as appropriate
        data = processIfEnabled(data);
        
        // save file with either a+ {append} or w+ flag {rebuild}
        MonoSingletonNoCreate<SaveLoadManager>.instance.saveFile(currSaveFileFullPath, data, append);
    }
    
    protected string currSaveFileFullPath
    {
        get 
        {
            return ((_useLogA) ? _saveFileAFullPath : _saveFileBFullPath);
        }
    }

    protected bool fileExists(string filePath)
    {
        return MonoSingletonNoCreate<SaveLoadManager>.instance.fileExists(filePath);
    }
    
    protected string[] processIfEnabled(string[] data)
    {
        string[] result = new string[data.Length];
        for (int i = 0; i < data.Length; ++i)
        {
            result[i] = processIfEnabled(data[i]);
        }
        
        return result;
    }
    
    protected string processIfEnabled(string data)
    {
        return (_useCH) ? _skCH_renderer.Process(data) : data;
    }
    
    /// <summary>
    /// The input array is changed in place and returned.
    /// </summary>
    protected string[] deProcessIfEnabled(string[] data)
    {
        // Deprocess only if encryption is enabled, else converting back only jumbles/changes the data.
        if (!_useCH)
            return data;
            
        for (int i = 0; i < data.Length; ++i)
        {
            data[i] = _skCH_renderer.DeProcess(data[i]);
        }
        
        return data;
    }
    
    // joint multi method so we avoid the extra safety check look up
    protected string deProcessIfEnabled(string data)
    {
        return (_useCH) ? _skCH_renderer.DeProcess(data) : data;
    }

    
    protected string[] deProcessIfEnabled(List<string> data)
    {
        string[] result = new string[data.Count];
        for (int i = 0; i < data.Count; ++i)
        {
            result[i] = deProcessIfEnabled(data[i]);
        }
        
        return result;
    }
    
    protected void switchLogFileIfNeeded()
    {
        // Toggles only when the current file is the one in flight. After a successful send clears
        // _saveFullPathNameBeingSent, writing stays on the same file.
        if (_saveFullPathNameBeingSent == currSaveFileFullPath)
        {
            _useLogA = !_useLogA;
        }
    }
    
    protected bool batchHasData(string fullPathName)
    {
        // Throws for any path that was never registered through setBatchHasData.
        return _fileNeedsToSendToDB[fullPathName];
    }
    
    protected void setBatchHasData(string fullPathName, bool hasData)
    {
        _fileNeedsToSendToDB[fullPathName] = hasData;
    }
    
    private void deleteLogFile(string nameOfFile)
    {
        MonoSingletonNoCreate<SaveLoadManager>.instance.deleteFile(nameOfFile);
    }
    
    /// <summary>
    /// Marks the current file as in flight before sending, so the next saveToFile switches to the
    /// other file.
    /// </summary>
    protected virtual void sendBatch(float deltaTime = 0)
    {
        // go ahead and send if necessary
        if ( batchHasData(currSaveFileFullPath) )
        {
            // setup flags
            _saveFullPathNameBeingSent = currSaveFileFullPath;

            sendData(_command, getDataObject(), _sendDataResponseCallback);            
        }
    }
    
    /// <summary>
    /// Sends even when the current file has no recorded data.
    /// </summary>
    public virtual void forceSendData()
    {
        setBatchHasData(currSaveFileFullPath, true);
        sendBatch();
    }
    
    protected virtual void sendData(string command, System.Collections.Hashtable dataObj, delegateNetworkData callBack = null)
    {
        // if we need to wipe our save files between gameplay sets (NOTE: Don't hit the server if not needed. 
        if (MonoSingletonNoCreate<DebugManager>.instance.dontSaveOnInterval)
            return;
        
        // if our internet is flaky or if the connection has been manually turned off
        // leave and do not attempt response -- the user data has already been saved to disk
        if (_sendDataCall != null && InternetConnectionControl.canAttemptServerCall())
            _sendDataCall.Invoke(command, dataObj, callBack);        
    }
    
    void onSendDataResponse(object dataObject, string binary = "")
    {
        if (dataObject == null)
        {
            Debug.Log("ERROR sending batch to server where dataObject=null!");
            return;
        }
        
        Dictionary<string,object> allData = (Dictionary<string,object>)dataObject;
        // Any reply without "s" true leaves the file flagged, so the next interval sends it again.
        if (!allData.ContainsKey ("s") || (bool)allData["s"] == false)
        {
            Debug.Log("ERROR sending batch to server!");
            return;
        }

        // server says it loved the send. Clear marker on send file to signal empty log files
        _fileNeedsToSendToDB[_saveFullPathNameBeingSent] = false;
        
        // for now, we just want to delete the files who uses a dummy delegate response
        // until each batch has an object that is used to save down to disk (while in offline mode)
        // at which time we will need another bool to determine if files is deleted
        // or if the buffer is cleared and written to that batch object stored on disk
        if (_deleteFileOnServerSuccess)
            deleteLogFile(_saveFullPathNameBeingSent);
            
        // now mark send to blank     
        _saveFullPathNameBeingSent = string.Empty;
    }
    
    private void setupLogFiles(string fileNameA, string fileNameB)
    {   
        // set global names
        _saveFileA = fileNameA;
        _saveFileB = fileNameB;
        
        // full local paths
        _saveFileAFullPath = _saveDirPath + fileNameA;
        _saveFileBFullPath = _saveDirPath + fileNameB;

        bool aExists = fileExists(_saveFileAFullPath);
        bool bExists = fileExists(_saveFileBFullPath);
        
        if (aExists) setBatchHasData(_saveFileAFullPath, true);
        if (bExists) setBatchHasData(_saveFileBFullPath, true);
        
        // setup logFile A/B
        _useLogA = (aExists) ? true : (bExists == false) ? true : false;
    }
    
    public void reInitMaterialRenderer()
    {
        _skCH_renderer = MonoSingletonNoCreate<SaveLoadManager>.instance.getMaterialRenderer();
    }
    
    /// <summary>
    /// Only the full paths change; _saveDirPath is kept. Both flags are set to false, so any
    /// existing files in the new directory are not treated as pending.
    /// </summary>
    public void switchDir(string newDir)
    {
        _saveFileAFullPath = newDir + _saveFileA;
		_saveFileBFullPath = newDir + _saveFileB;
		setBatchHasData(_saveFileAFullPath, false);
		setBatchHasData(_saveFileBFullPath, false);
    }
    
    public abstract System.Collections.Hashtable getDataObject();
}
