using BVModels;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

// save and load manager
public class SaveLoadManager :MonoSingletonNoCreate<SaveLoadManager>
{
	public string _dirSlash = "/";	// dont use Directory.separatorChar because it may be "\" which will not work for saving folder items for iOS Native File System

	public string dirSlash
	{
		get{ return _dirSlash;}
	}
	
	public string basePath
	{
		get{ return Application.persistentDataPath + _dirSlash;}
	}
	
	private Dictionary<string, skCH_MaterialRenderer> _materialRenderers;
	
	private skCH_MaterialRenderer _mainMaterialRenderer;

	static int CACHED_TEXTURE_EXPIRE_TIME = 60 * 60; // 1 hour, 60 seconds * 60 minutes
	
	void Awake()
	{
		DontDestroyOnLoad(this);
		
		_materialRenderers = new Dictionary<string, skCH_MaterialRenderer>();
	}
	
	/// <summary>
	/// Renderers are cached under "K|S", so the same pair reuses one instance unless forceReInit is
	/// set.
	/// </summary>
	public void setMainMaterialRenderer(string paramK, string paramS, bool forceReInit = false)
	{
		// paramK and paramS need to be longer than 8 chars
		if(paramK == string.Empty || paramS == string.Empty || paramK.Length < 8 || paramS.Length < 8)
		{
			Debug.LogError("ERROR: param1 and param2 must both be longer than 8 chars!");
			return;
		}
		
		string storeStr = paramK+"|"+paramS;
		
		if(!forceReInit && _materialRenderers.ContainsKey(storeStr))
		{
			_mainMaterialRenderer = _materialRenderers[storeStr];
			return;
		}
		
		_mainMaterialRenderer = new skCH_MaterialRenderer(paramK, paramS);
		_materialRenderers[storeStr] = _mainMaterialRenderer;
	}
	
	// intentionally not overloaded by parameters so that these methods are more expletive than they would otherwise be
	public skCH_MaterialRenderer getMaterialRenderer(string paramK = null, string paramS = null)
	{
		// If either parameter is null, the main renderer is returned, which stays null until
		// setMainMaterialRenderer succeeds.
		if(paramK == null || paramS == null)
		{
			// return mankind (main, default)
			return _mainMaterialRenderer;
		}
		
		// paramK and paramS need to be longer than 8 chars
		if(paramK == string.Empty || paramS == string.Empty || paramK.Length < 8 || paramS.Length < 8)
		{
			return null;
		}
		
		string lookupStr = paramK+"|"+paramS;
		
		if(_materialRenderers.ContainsKey(lookupStr))
		{
			return _materialRenderers[lookupStr];
		}
		
		skCH_MaterialRenderer retV = new skCH_MaterialRenderer(paramK, paramS);
		_materialRenderers.Add(lookupStr, retV);
		
		return retV;
	}
	
	// read a file from disk into an array of string lines
	public List<string> readFile(string filePath)
	{
		if(!fileExists(filePath))
		{
			return null;
		}
		
		List<string> lines = new List<string>();
		
		using (StreamReader r = new StreamReader(filePath)) 
		{	
			string line;
			
			while ((line = r.ReadLine()) != null) 
			{					
				lines.Add(line);
			}
		}
		
		return lines;
	}
	
	// save a file to disk as array of string lines
	public void saveFile(string filePath, string[] lines, bool append)
	{			
		// create folder structure if it doesn't exist yet
		string dirPath = getDirPath(filePath);
		// Creates any missing folders and does nothing if they already exist.
		Directory.CreateDirectory(dirPath);		
		
		// With append false the file is overwritten.
		StreamWriter outStreamWriter = new StreamWriter(filePath, append);
		
		foreach(string s in lines)
		{			
			outStreamWriter.WriteLine(s);				
		}
		
		outStreamWriter.Close();		
	}

	// delete a file from disk
	public bool deleteFile(string filePath)
	{
		if(!fileExists(filePath))
		{
			return false;
		}
		
		File.Delete(filePath);
		return true;
	}

	// delete a directory from disk
	public bool deleteDirectory(string dirPath, bool recursive = true)
	{
		if(!dirExists(dirPath))
		{
			return false;
		}
		
		// Only files directly inside are deleted. Directory.Delete without recursion throws if
		// subfolders remain.
		if(recursive)
		{
			string[] files = Directory.GetFiles(dirPath);			
			foreach(string file in files)
			{
				string curFilePath = file;
				deleteFile(curFilePath);
			}			
		}

		Directory.Delete(dirPath);
		return true;
	}

	public void DeleteUserFiles(string bvId)
	{
		// If the deleted user was the last played, settings move to another valid save. If none
		// exists, settings still name the deleted id.
		MonoSingletonNoCreate<SaveLoadManager>.instance.deleteDirectory(MonoSingletonNoCreate<SaveLoadManager>.instance.basePath+bvId, true);
		// check that we didnt just delete the last played user (the top level setting file)
		if(bvId == MonoSingletonNoCreate<SaveLoadManager>.instance.getBVIdOfLastPlayedUser())
		{
			// is there another local file that we could use as the last player?
			GlobalStateSaveData foundValidFile = MonoSingletonNoCreate<SaveLoadManager>.instance.getFirstFoundValidSaveFile();
			if(foundValidFile != null)
			{
				Debug.LogError("*** saving new bvId="+foundValidFile.globalState.bvId);
				MonoSingletonNoCreate<SaveLoadManager>.instance.saveBVIdOfLastPlayedUser(foundValidFile.globalState.bvId);
			}
		}
	}
	
	// check if a file exists on disk
	public bool fileExists(string filePath)
	{
		string dirPath = getDirPath(filePath);
		if(!Directory.Exists(dirPath) || !File.Exists(filePath))
		{
			return false;
		}
		
		return true;
	}
	
	public bool dirExists(string dirPath)
	{
		if(!Directory.Exists(dirPath))
		{
			return false;
		}
		
		return true;
	}
	
	// get directory path of a file path
	public string getDirPath(string filePath)
	{
		// Example: "a/b/c.txt" gives "a/b/".
		return filePath.Substring(0, filePath.Length - getFileName(filePath).Length);
	}

	// get filename from a file path
	public string getFileName(string filePath)
	{
		// With no slash, LastIndexOf returns -1 and the whole string is returned.
		return filePath.Substring(filePath.LastIndexOf(_dirSlash) + 1);
	}

	public string getBVIdOfLastPlayedUser()
	{
		// check if local settings file exists
		if(!File.Exists(Application.persistentDataPath+_dirSlash+"settings.txt"))
		{
			return null;
		}
		
		string lastPlayedBVId = null;
		
		// load local settings data
		using (StreamReader r = new StreamReader(Application.persistentDataPath+_dirSlash+"settings.txt")) 
		{	
			// Only the first line is read, because settings.txt holds a single bv id.
			lastPlayedBVId = r.ReadLine();
		}
		
		Debug.Log("SaveLoadManager.getBVIdOfLastPlayedUser() : from settings.txt:"+lastPlayedBVId);
		
		return lastPlayedBVId;
	}
	
	public void saveBVIdOfLastPlayedUser(string bvId)
	{
		// Same path that getBVIdOfLastPlayedUser reads, since _dirSlash is "/".
		string filePath = Application.persistentDataPath+"/settings.txt";
		// save bv id to settings file, without appending!
		MonoSingletonNoCreate<SaveLoadManager>.instance.saveFile(filePath, new string[] {bvId}, false);
	}
	
	public GlobalStateSaveData getSaveDataOfLastPlayedUser()
	{
		GlobalStateSaveData lastSavedData = null;
		
		string lastPlayedBVId = getBVIdOfLastPlayedUser();
		if(lastPlayedBVId != null)
		{
			lastSavedData = getSavedDataFileIfExistsAndIsValid(lastPlayedBVId);
		}
		
		if(lastSavedData == null)
		{
			// look for the first valid user account save
			lastSavedData = getFirstFoundValidSaveFile();
		}
	
		return lastSavedData;
	}
	
	public Dictionary<string, GlobalStateSaveData> getAllSaveFilesOnDisk()
	{
        string curBvId;
		Dictionary<string, GlobalStateSaveData> allSaveDataOnDisk = new Dictionary<string, GlobalStateSaveData>();
			
        // foreach bv id, grab save data (profile names, etc.)

        string[] bvIdDirectories = Directory.GetDirectories(Application.persistentDataPath);
		foreach(string bvIdDirectory in bvIdDirectories)
		{
			string curDirectory = bvIdDirectory;
			// The folder name is the bv id. The bundlecache folder is not a save and is skipped.
			curBvId = curDirectory.Substring(curDirectory.LastIndexOf(_dirSlash) + 1);
			
			if(curBvId == "bundlecache")continue;
                                                                            	
			GlobalStateSaveData curSavedData = getSavedDataFileIfExistsAndIsValid(curBvId);
			if(curSavedData != null)
			{
				// Keys are folder names, so each bv id appears only once.
				allSaveDataOnDisk.Add(curBvId, curSavedData);
			}
		}
		
		return allSaveDataOnDisk;
	}
	
	public GlobalStateSaveData getSavedDataFileIfExistsAndIsValid(string bvId)
	{
		if(bvId == null || bvId == string.Empty)
		{
			return null;
		}

		// handle shitty savefile that somehow has "Tunnel Town/Tunnel Town" as the BV ID...

		string actualSaveFilePath = Application.persistentDataPath+_dirSlash+bvId;
		actualSaveFilePath = actualSaveFilePath.Replace(_dirSlash+"Tunnel Town"+_dirSlash+"Tunnel Town", _dirSlash+"Tunnel Town");

		if(!MonoSingletonNoCreate<SaveLoadManager>.instance.dirExists(actualSaveFilePath))
		{
			Debug.Log("** getSavedDataFileIfExistsAndIsValid  save dir doesn't exist! dirPath="+actualSaveFilePath);
			
			return null;
		}

		GlobalStateSaveData foundSaveData = new GlobalStateSaveData();

		string[] files = Directory.GetFiles(actualSaveFilePath);					
		foreach(string filePath in files)
		{
			string curFilePath = filePath;

			// Only GS.txt is parsed, and it is accepted only with 3 to 5 lines.
			if(curFilePath == (actualSaveFilePath + _dirSlash + "GS.txt"))
			{
				List<string> fileLines = readFile(curFilePath);

				if(fileLines == null || fileLines.Count < 3 || fileLines.Count > 5)
				{
					Debug.Log("** getSavedDataFileIfExistsAndIsValid  GS file exists but data doesn't match how much we are expecting");
					return null;
				}
				
                // The key is set before init runs.
                foundSaveData.deProcessKey = bvId;
				foundSaveData.init(fileLines);

				if (GlobalStateSaveData.isValidSaveFile(foundSaveData))
				{
					// before we give this back, always upgrade it to the latest version!
					foundSaveData.globalState = SaveStateConversionControl.ConvertToLatestState(foundSaveData.globalState);

					return foundSaveData;
				}

				return null;
			}
		}
		
		// Reached when GS.txt is missing; globalState is then still null and
		// null is returned.
		if(foundSaveData.globalState == null)
		{
			Debug.Log("saveData file exists but savedData.globalState == null");
			
			return null;
		}
		
		return foundSaveData;
	}



	/// <summary>
	/// Loads and upgrades every save on disk, then returns the first whose account of this type has
	/// socialId, in dictionary order.
	/// </summary>
	public GlobalStateSaveData getSavedDataFileBySocialIdIfExistsAndIsValid_SlowFunction(string socialAccountType, string socialId)
	{
		GlobalStateSaveData retDat = null;
		Dictionary<string, GlobalStateSaveData> allSavesOnDisk = getAllSaveFilesOnDisk();
		if(allSavesOnDisk != null && allSavesOnDisk.Count > 0)
		{
			foreach(GlobalStateSaveData saveDataOnDisk in  allSavesOnDisk.Values)
			{
				if (saveDataOnDisk == null || saveDataOnDisk.globalState == null || saveDataOnDisk.globalState.socialAccounts == null || !saveDataOnDisk.globalState.socialAccounts.ContainsKey(socialAccountType))
				{
					continue;
				}

				SocialAccount saveDataOnDiskSocialAccount = saveDataOnDisk.globalState.socialAccounts[socialAccountType];
				if (saveDataOnDiskSocialAccount == null)
				{
					continue;
				}
				
				if (saveDataOnDiskSocialAccount.socialId == socialId)
				{
					// we found a match! do not convert (detached version), simply return the reference

					retDat = saveDataOnDisk;
					break;
				}
			}
		}

		return retDat;
	}

	
	public GlobalStateSaveData getLocalPlayerOfflineSaveFile()
	{
		string lastPlayedBvId = getBVIdOfLastPlayedUser();
		// A local-only save is one whose bv id contains this device's unique identifier.
		if (string.IsNullOrEmpty(lastPlayedBvId) || !lastPlayedBvId.Contains(SystemInfo.deviceUniqueIdentifier))
		{
			lastPlayedBvId = string.Empty;
		}
		
		Dictionary<string, GlobalStateSaveData> allSavesOnDisk = getAllSaveFilesOnDisk();
		
		GlobalStateSaveData firstLocalSave = null;
		// Returns any local save if there is no local last-played id, or the local save that
		// matches it. Otherwise the last local save in enumeration order is returned.
		foreach (KeyValuePair<string, GlobalStateSaveData> curKeyValuePair in allSavesOnDisk)
		{
			if (isSaveFileLocalOnly(curKeyValuePair.Value))
			{
				if (lastPlayedBvId == string.Empty)
				{
					// we are done, this is probably a brand new player that was never saved to local disk
					return curKeyValuePair.Value;
				}
				
				if (lastPlayedBvId == curKeyValuePair.Value.globalState.bvId)
				{
					// we are done, this is the last player to use the device, which is almost certainly the facebookAnon1 user (only one user could be saved locally, deviceUniqueIdentifier)
					return curKeyValuePair.Value;
				}
				
				// still hasnt been found, will be last save found
				firstLocalSave = curKeyValuePair.Value;
			}
		}
		
		// take the last local user, anyway
		return firstLocalSave;
	}
	
	public bool isSaveFileLocalOnly(GlobalStateSaveData saveFile)
	{
		if (saveFile.globalState.bvId.Contains(SystemInfo.deviceUniqueIdentifier))
		{
			return true;
		}
		
		// no social profiles
		return false;
	}
	
	public int getNumberOfSaveFiles()
	{
		Dictionary<string, GlobalStateSaveData> allSaveFiles = getAllSaveFilesOnDisk();
		return allSaveFiles.Count;
	}
	
	private GlobalStateSaveData getFirstFoundValidSaveFile()
	{
		Debug.Log("*** getFirstFoundValidSaveFile");

		string curBvId;

        // foreach bv id, grab save data (profile names, etc.)

        string[] bvIdDirectories = Directory.GetDirectories(Application.persistentDataPath);
		foreach(string bvIdDirectory in bvIdDirectories)
		{
			string curDirectory = bvIdDirectory;
			curBvId = curDirectory.Substring(curDirectory.LastIndexOf(_dirSlash) + 1);				
			if(curBvId == "bundlecache")continue;

			GlobalStateSaveData curSavedData = getSavedDataFileIfExistsAndIsValid(curBvId);
			if(curSavedData != null)
			{
				return curSavedData;
			}
		}

		return null;
	}
		
	#region image downloads
	/// <summary>
	/// Only one callback can wait at a time. A second GetCachedTexture before the first finishes
	/// replaces it, and the earlier caller is never called.
	/// </summary>
	private delegateTextureLoaded waitingForTexture;
	private int textureRequestId;
	
	public void GetCachedTexture(delegateTextureLoaded callBack, string fileStr, int customExpireTime = -1)
	{
		try
		{
			// ensure parent folder structure exists
			if (!dirExists(getDirPath(fileStr)))
			{
				Directory.CreateDirectory(getDirPath(fileStr));
			}
			
			waitingForTexture = callBack;
			textureRequestId++;
			
			if (File.Exists(fileStr))
			{
				// Age is measured from creation time. The limit is 3600 seconds unless
				// customExpireTime is above zero.
				TimeSpan ts = DateTime.Now - File.GetCreationTime(fileStr);
				double secsFromCreation = ts.TotalSeconds;
				if (secsFromCreation >= (customExpireTime > 0 ? customExpireTime : CACHED_TEXTURE_EXPIRE_TIME))
				{
					// texture (file) is expired
					triggerTextureCallBack();
					return;
				}
				
				// cached small texture found and is within expirey time
				StartCoroutine(loadCachedTextureFromDisk(fileStr));
			}
			else
			{
				triggerTextureCallBack();
			}
		}
		catch (System.Exception ex)
		{
			MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(ex, this);
			triggerTextureCallBack();
		}
	}
	
	private IEnumerator loadCachedTextureFromDisk(string fileStr)
	{
		int requestId = textureRequestId;
		WWW wwwL = new WWW("file://" + fileStr);
		yield return wwwL;
		if (requestId != textureRequestId)
		{
			yield break;
		}
		if (wwwL != null && wwwL.texture != null)
		{
			triggerTextureCallBack(wwwL.texture);
		}
		else
		{
			triggerTextureCallBack();
		}
	}
	
	private void triggerTextureCallBack(Texture2D texture = null)
	{
		if (waitingForTexture != null)
		{
			// Cleared before invoking, so the callback can start a new request.
			delegateTextureLoaded tmpDele = waitingForTexture;
			waitingForTexture = null;		
			tmpDele(texture);
		}
	}
	
	public void CacheTexture(string fileStr, byte[] textureBytes)
	{
		try
		{
			// ensure parent folder structure exists
			if (!dirExists(getDirPath(fileStr)))
			{
				Directory.CreateDirectory(getDirPath(fileStr));
			}
			
			// cache texture to disk
			File.WriteAllBytes(fileStr, textureBytes);
		}
		catch (System.Exception ex)
		{
			MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(ex, this);
		}
	}
	#endregion	
}
