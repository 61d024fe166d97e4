/*
 * Decides which asset bundles the game uses, downloads them one at a time, and pushes their
 * textures and audio clips into scene materials and the audio controller. AssetBundleControl.init
 * filters bundleList by enabled flag, retina support and quality level. It then either substitutes
 * local editor references, or resolves versioned file names from the server's version map or the
 * cached versions.txt and starts UpdateBundleList. That coroutine runs each
 * AssetBundleItem.StartDownload in list order, and each item loads its asset entries into their
 * loaded fields. ProcessLoadedAssets then hands those assets to their targets and unloads the
 * bundles, after which init's success or failure callback fires; deInit must run before init
 * repeats the whole sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Platform filter read by init: RetinaOnly items are dropped on non-retina devices, NonRetinaOnly
/// items on retina ones, and BothPlatforms items are kept on either.
/// </summary>
public enum AssetBundlePlatform : int
{
    RetinaOnly = 0,
    NonRetinaOnly,
    BothPlatforms
};

/// <summary>
/// Quality filter read by init against PlatformManager.qualityLevel: HighOnly is dropped below
/// High, LowOnly is dropped above Low.
/// </summary>
public enum AssetBundleQuality : int
{
    HighOnly = 0,
    LowOnly,
    BothQualities
}

/// <summary>
/// Picks which type LoadAssetItems asks the bundle for and which loaded field receives the result.
/// </summary>
public enum AssetBundleAssetItemType : int
{
    TextAsset = 0,
    Texture2D,
    AudioClip
}

/// <summary>
/// One named asset inside a bundle; local fields hold editor references used when bundles are
/// bypassed, loaded fields are filled from the downloaded bundle, and the target fields say where
/// ProcessLoadedAssets and ClearTargetAssets attach or detach the asset.
/// </summary>
[System.Serializable]
public class AssetBundleAssetItem
{
    public string           fileName;
    public AssetBundleAssetItemType itemType    = AssetBundleAssetItemType.TextAsset;
    public TextAsset        localTextAsset      = null;
    public Texture2D        localTexture2DAsset = null;
    public AudioClip        localAudioClipAsset = null;
    public bool             textureResize       = false;
    [System.NonSerialized]
    public int              textureOldSize      = 0;
    public Material         targetTexture2DMaterial = null;
    public string           targetTexture2DMaterialParam = "_MainTex";
    public exAtlas          targetTexture2DAtlas    = null;    //To be used to update Atlas texture.
    /// <summary>
    /// Empty means no audio target; otherwise it is matched against AudioItem.Name and the clip
    /// goes into that item's first sub item.
    /// </summary>
    public string           targetAudioClipControllerID = string.Empty;

    /// <summary>
    /// Runtime-only results, so they start null on every play session regardless of what the
    /// inspector holds.
    /// </summary>
    [System.NonSerialized]
    public TextAsset        loadedTextAsset     = null;
    [System.NonSerialized]
    public Texture2D        loadedTexture2DAsset= null;
    [System.NonSerialized]
    public AudioClip        loadedAudioClipAsset= null;
}

/// <summary>
/// One downloadable bundle; fileName is replaced by reloadVersions with the versioned name, and
/// finishedLoad, failedLoading and handle are the state UpdateBundleList polls between frames.
/// </summary>
[System.Serializable]
public class AssetBundleItem
{
    public string                   name            = string.Empty;
    public bool                     enabled         = true;
    public AssetBundlePlatform      platform;
    public string                   fileName        = string.Empty;
    public AssetBundleQuality       quality;
    public bool                     failedLoading   = false;
    public string                   splashDescription = string.Empty;
    public List<AssetBundleAssetItem> assets        = new List<AssetBundleAssetItem>();

    [System.NonSerialized]
    public bool                     finishedLoad    = false;
    [System.NonSerialized]
    public AssetBundle              bundle          = null;
    [System.NonSerialized]
    public BundleDownloadHandle     handle          = null;

    /// <summary>
    /// Coroutine that downloads this bundle from NetworkControl.assetBundleURL plus fileName plus
    /// ".unity3d", for example a fileName of "Audio12" requests "Audio12.unity3d" under that base
    /// URL.
    /// </summary>
    public IEnumerator StartDownload()
    {
        Debug.Log("Starting network download of AssetBundleItem: " + name + " from URL=" + MonoSingletonNoCreate<NetworkControl>.instance.assetBundleURL + fileName + ".unity3d");
        handle = BundleLoader.Instance.Download(MonoSingletonNoCreate<NetworkControl>.instance.assetBundleURL + fileName + ".unity3d", true);

        // Polls the handle once per frame until it leaves the Loading state.
        while (handle.state == BundleDownloadState.Loading)
        {
            yield return new WaitForEndOfFrame();


            // if we need to kick off download of something big
            // change description text we are looking for uncached assets!
            if (handle != null && !handle.IsCached())
            {
                MonoSingletonNoCreate<SplashScreen>.instance.SetText(splashDescription);
            }
        }
            
        if (handle.state == BundleDownloadState.Success)
        {
            MonoSingletonNoCreate<SplashScreen>.instance.SetText("Loading...");
            finishedLoad = true;
            failedLoading = false;

            // The bundle is kept for LoadAssetItems and later unloading, and the handle is cleared
            // because finishedLoad now marks this item as done.
            bundle = handle.asset;
            handle = null;

            LoadAssetItems();
        }
        else
        {
            // finishedLoad true together with failedLoading true is the combination
            // UpdateBundleList treats as a failed download.
            finishedLoad = true;
            failedLoading = true;

            handle = null;
        }
    }

    // Load the assets from the resource bundle into memory.
    private void LoadAssetItems()
    {
        foreach (AssetBundleAssetItem AABundleAsset in assets)
        {
            switch(AABundleAsset.itemType)
            {
                case AssetBundleAssetItemType.TextAsset:
                {
                    // Entries that already hold an object are skipped, so local references copied
                    // in by init or a second call keep their existing object.
                    if(AABundleAsset.loadedTextAsset == null)
                    {
                        AABundleAsset.loadedTextAsset = (TextAsset)bundle.Load(AABundleAsset.fileName, typeof(TextAsset));
                    }
                }   break;
                
                case AssetBundleAssetItemType.Texture2D:
                {
                    if(AABundleAsset.loadedTexture2DAsset == null)
                    {
                        AABundleAsset.loadedTexture2DAsset = (Texture2D)bundle.Load(AABundleAsset.fileName, typeof(Texture2D));
                    }
                }   break;
                
                case AssetBundleAssetItemType.AudioClip:
                {
                    if(AABundleAsset.loadedAudioClipAsset == null)
                    {
                        AABundleAsset.loadedAudioClipAsset = (AudioClip)bundle.Load(AABundleAsset.fileName, typeof(AudioClip));
                    }
                }   break;
            }

            // The check spans all three loaded fields, whatever the entry's type.
            if (AABundleAsset.loadedTextAsset == null &&
                AABundleAsset.loadedTexture2DAsset == null &&
                AABundleAsset.loadedAudioClipAsset == null)
            {
                Debug.LogError("Failed to load asset: " + AABundleAsset.fileName + " from bundle: " + name);
            }
        }
    }
}


/// <summary>
/// Scene singleton that owns bundleList and the version map, and is the entry point other code uses
/// for bundle loading and bundled text lookups.
/// </summary>
public class AssetBundleControl : MonoSingleton<AssetBundleControl>
{
    // Bundle names and versions are joined with nothing between them, e.g. "Audio" + "12".
    public const string AB_VERSION_DELIM = "";

    /// <summary>
    /// When true and a volatile server call is allowed, init asks the server for fresh version
    /// numbers before downloading.
    /// </summary>
    public bool reloadVersionNumbersFromServer = false;

    /// <summary>
    /// Set at the start of the first full init, so any later init, even one made while downloads
    /// are still running, takes the early return.
    /// </summary>
    private bool _initted = false;
    
    public List<AssetBundleItem> bundleList = new List<AssetBundleItem>();

    System.Action _failureCallBack = null;
    System.Action _successCallBack = null;

	public AudioController audioController = null;

    /// <summary>
    /// Maps bundle names to versioned file names, as last passed to reloadVersions.
    /// </summary>
    Dictionary<string,string> _assetVersions = null;
    public Dictionary<string,string> assetVersions{get{return _assetVersions;}}

    /// <summary>
    /// Clearing these flags makes the next init run the whole filter, version and download path
    /// again instead of returning early.
    /// </summary>
    public void deInit()
    {
        _initted = false;

        foreach(AssetBundleItem asset in bundleList)
        {
            asset.failedLoading = false;
        }
    }

    public void init(System.Action callBack, System.Action failureCallBack)
    {
        // Already initialised: reapply whatever is still in the loaded fields and report success
        // immediately.
        if (_initted) {
            ProcessLoadedAssets(false);
            callBack();
            return;
        }

        // save off callbacks
        _successCallBack = callBack;
        _failureCallBack = failureCallBack;
        // set here so that we don't continuously reparse bundle names this session
        _initted = true;

        // cleanup any bundles that should no longer be included
        List<AssetBundleItem> cleanUpAssets = new List<AssetBundleItem>();
        // An item failing both the platform and quality test is added twice; the second Remove
        // finds nothing and is harmless.
        foreach (AssetBundleItem assetBundleItem in bundleList)
        {
            // remove if not enabled
            if (!assetBundleItem.enabled)
            {
                cleanUpAssets.Add(assetBundleItem);
                continue;
            }

            // remove if does not match platform requirements
            switch (assetBundleItem.platform)
            {
            case AssetBundlePlatform.RetinaOnly:
                if (!MonoSingletonNoCreate<PlatformManager>.instance.isRetina)
                {
                    cleanUpAssets.Add(assetBundleItem);
                }
                break;
            case AssetBundlePlatform.NonRetinaOnly:
                if (MonoSingletonNoCreate<PlatformManager>.instance.isRetina)
                {
                    cleanUpAssets.Add(assetBundleItem);
                }
                break;
            default:
                // use both
                break;
            }

            // remove if does not match quality requirements
            switch (assetBundleItem.quality)
            {
            case AssetBundleQuality.HighOnly:   
                // For example a HighOnly bundle on a device whose quality level is below High is
                // removed before any download.
                if (MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel < PlatformQualityLevel.High)
                {
                    cleanUpAssets.Add(assetBundleItem);
                }
                break;
            case AssetBundleQuality.LowOnly:
                if (MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel > PlatformQualityLevel.Low)
                {
                    cleanUpAssets.Add(assetBundleItem);
                }
                break;
            default: 
                // use both
                break;
            }
        }

        // do actual removal from the bundlelist
        foreach (AssetBundleItem assetBundleItem in cleanUpAssets)
            bundleList.Remove(assetBundleItem);

        // cleanup local list
        cleanUpAssets.Clear();


        // we do not even need the scene if we wanna override asset bundles with local references
        if (MonoSingletonNoCreate<DebugManager>.instance.dontUseAssetBundles)
        {
			// Bypass mode copies editor references straight into the loaded fields, so no scene
			// download or version lookup happens.
			foreach (AssetBundleItem AB in bundleList)
        	{
				foreach (AssetBundleAssetItem assetItem in AB.assets)
				{
					assetItem.loadedTextAsset 		= assetItem.localTextAsset;
					assetItem.loadedTexture2DAsset 	= assetItem.localTexture2DAsset;
					assetItem.loadedAudioClipAsset 	= assetItem.localAudioClipAsset;
				}
			}

            // While playing, ProcessLoadedAssets returns at once under this flag, so the copied
            // references simply stay in place.
            ProcessLoadedAssets(true);
            callBack();
			return;
        }
		
        // The short-circuit means versions.txt is read only when no server call can be attempted;
        // with no cached file there is nothing to download by.
        if (!InternetConnectionControl.canAttemptServerCall() && !loadLastUsedVersions())
        {
            failureCallBack();
            return;
        }
        
        // Either flag off means downloading with the file names already set, from the inspector or
        // from versions.txt.
        if (!reloadVersionNumbersFromServer || !InternetConnectionControl.canAttemptVolatileServerCall())
        {
            startLoadingAssetBundlesFromCDN();
            return;
        }

        updateAssetVersionNumbersFromServer();
    }

    void updateAssetVersionNumbersFromServer()
    {
        delegateNetworkData callback = gotNewAssetVersionsFromServer;
        delegateNetworkData failBack = gotNewAssetVersionsFromServerFail;
        
        // tryyy to update map of asset versions (tries to reload versions.txt file from the server
        MonoSingletonNoCreate<NetworkControl>.instance.reloadAssetBundles(callback, failBack);
    }

    static Dictionary<string,int> ec;
    /// <summary>
    /// Handles the server's version reply, whose "aV" entry maps short bundle codes to version
    /// numbers; without that entry nothing further happens here.
    /// </summary>
    void gotNewAssetVersionsFromServer(object dataObj = null, string binary = "")
    {
        Dictionary<string,object> allData = (Dictionary<string,object>)dataObj;
        if (allData.ContainsKey("aV"))
        {
            Dictionary<string,string> newvers = new Dictionary<string, string>();
            foreach(KeyValuePair<string, object> entry in (allData["aV"] as Dictionary<string,object>))
            {
                string key = MonoSingleton<AssetBundleControl>.instance.translateAssetName(entry.Key.ToString());
                // For example "abA" with value 12 becomes key "Audio" and file name "Audio12"; a
                // value of "0" stays "0", which reloadVersions treats as no change.
                newvers[key] = entry.Value.ToString() == "0" ? "0" : key + string.Empty + entry.Value.ToString();
            }
            MonoSingleton<AssetBundleControl>.instance.reloadVersions(newvers, true);
            startLoadingAssetBundlesFromCDN();
        }
    }

    /// <summary>
    /// Left empty, so a failed version request starts no download from this path.
    /// </summary>
    void gotNewAssetVersionsFromServerFail(object dataObj = null, string binary = "")
    {
    }

    // loads last used versions of assets (or hard coded/baked into asset for the first play experience)
    // returns false if logical versions cannot be used
    public bool loadLastUsedVersions()
    {
        // Reads the file reloadVersions writes after a successful server reply.
        List<string> versionLines = MonoSingletonNoCreate<SaveLoadManager>.instance.readFile(Application.persistentDataPath + "/versions.txt");
            
        if (versionLines == null)
        {
            // THIS HAPPENS IF NEVER PLAYED ONLINE
            Debug.LogError("*** no versions.txt file exists and is required in offline mode or on server failure!");
            return false;
        }
        
        Dictionary<string,string> newversions = new Dictionary<string, string>();
        foreach (string currLine in versionLines)
        {
            if ( currLine.Contains("=") )
            {
                // A line such as "Audio=Audio12" gives key "Audio" and value "Audio12"; lines
                // without "=" are skipped.
                string[] keyParts = currLine.Split(new char[1] { '=' });
                if ( keyParts[0] is string && keyParts[1] is string)
                {
                    newversions[keyParts[0]] = keyParts[1];
                }
            }
        }
        
        // Passes false so the file just read is not written back.
        reloadVersions(newversions, false);
        return true;
    }
    
    
    void startLoadingAssetBundlesFromCDN()
    {
        StartCoroutine(UpdateBundleList());
    }
    
    public AssetBundleItem GetAssetBundleItem(string inName)
    {
        // Linear search returning the first bundle with that name, or null.
        foreach(AssetBundleItem AABItem in bundleList)
        {
            if(AABItem.name == inName)
            {
                return AABItem;
            }
        }

        return null;
    }
    
    public void ClearTargetAssets()
    {
        foreach(AssetBundleItem AABItem in bundleList)
        {
            if(!AABItem.enabled)
            {
                continue;
            }

            foreach(AssetBundleAssetItem AABAssetItem in AABItem.assets)
            {
                // The atlas texture is cleared only when a target material is also set.
                if(AABAssetItem.targetTexture2DMaterial != null)
                {
                    AABAssetItem.targetTexture2DMaterial.SetTexture(AABAssetItem.targetTexture2DMaterialParam, null);
                    if (AABAssetItem.targetTexture2DAtlas != null)
                    {
                        AABAssetItem.targetTexture2DAtlas.texture = null;
                    }
                }
                
                if(AABAssetItem.targetAudioClipControllerID != string.Empty)
                {
                    // Uses the serialized audioController field, whereas ProcessLoadedAssets looks
                    // up the AudioController singleton.
                    foreach (AudioCategory AC in audioController.AudioCategories)
                    {
                        foreach (AudioItem AI in AC.AudioItems)
                        {
                            if (AI.Name == AABAssetItem.targetAudioClipControllerID)
                            {
                                AI.subItems[0].Clip = null;
                                // The break only leaves the inner loop, so remaining categories
                                // are still searched.
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    public void ProcessLoadedAssets(bool inUseLocal)
    {
        // The debug shortcuts skip assignment only in play mode; in the editor the targets are
        // still updated.
        if(Application.isPlaying)
        {
            if(MonoSingletonNoCreate<DebugManager>.instance.dontUseAssetBundles || 
                MonoSingletonNoCreate<DebugManager>.instance.dontLoadFromDatabaseOrUseLocalStorage)
            {
                return;
            }
        }

        foreach(AssetBundleItem AABItem in bundleList)
        {
            foreach(AssetBundleAssetItem AABAssetItem in AABItem.assets)
            {
                if(AABAssetItem.loadedTexture2DAsset != null)
                {
                    // Any loaded texture is applied to targetTexture2DMaterial, so a Texture2D
                    // entry needs that material assigned.
                    AABAssetItem.targetTexture2DMaterial.SetTexture(AABAssetItem.targetTexture2DMaterialParam, AABAssetItem.loadedTexture2DAsset);
                }
                
                if(AABAssetItem.targetAudioClipControllerID != string.Empty && AABAssetItem.loadedAudioClipAsset != null)
                {
					AudioController audioControl = null;
					
					audioControl = SingletonMonoBehaviour<AudioController>.Instance;
					
					if(audioControl != null)
					{
						foreach (AudioCategory AC in audioControl.AudioCategories)
                    	{
                        	foreach (AudioItem AI in AC.AudioItems)
                        	{
                            	if (AI.Name == AABAssetItem.targetAudioClipControllerID)
                            	{
                                	AI.subItems[0].Clip = AABAssetItem.loadedAudioClipAsset;
                                	break;
                            	}
                        	}
                    	}
					}
                }
                
                // Unload(false) frees the bundle data but keeps objects already loaded from it; it
                // runs once per asset entry, not once per bundle.
                if (AABItem.bundle != null)
                {
                    AABItem.bundle.Unload(false);
                }
            }
            
            // Texture and audio references are dropped once handed to their targets, while text
            // assets stay so GetBundledTextAsset can still return them.
            foreach(AssetBundleAssetItem AABAssetItem in AABItem.assets)
            {
                AABAssetItem.loadedTexture2DAsset = null;
                AABAssetItem.loadedAudioClipAsset = null;
            }
        }
    }
    
    public TextAsset GetBundledTextAsset(string inBundleName, string inAssetName)
    {
        AssetBundleItem result = GetAssetBundleItem(inBundleName);
        if(result != null)
        {
            foreach(AssetBundleAssetItem assetItem in result.assets)
            {
                if(assetItem.fileName == inAssetName)
                {
                    // In bypass mode the editor reference is returned directly, whatever the
                    // loaded field holds.
                    if (MonoSingletonNoCreate<DebugManager>.instance.dontUseAssetBundles)
                    {
                        return assetItem.localTextAsset;
                    }
                    else
                    {
                        return assetItem.loadedTextAsset;
                    }
                }
            }
            
            // Reached when the bundle exists but has no entry with that file name; a missing
            // bundle returns null silently.
            Debug.LogError("Unable to find asset entry " + inAssetName + " in bundle entry " + inBundleName);
            return null;
        }
        
        return null;
    }

    /// <summary>
    /// Translates the server's short bundle codes into bundleList names; any other code yields an
    /// empty string, which matches no bundle.
    /// </summary>
    public string translateAssetName(string strIn)
    {
        string strRet = string.Empty;
        switch(strIn)
        {
            case "abCC"  : strRet = "CSVCharts";    break;
            case "abAsd" : strRet = "AtlasesSD";    break;
            case "abAhd" : strRet = "AtlasesHD";    break;
            case "abA"   : strRet = "Audio";        break;
            case "abALq" : strRet = "Audio_LQ";     break;
        }
        return strRet;
    }

    /// <summary>
    /// Applies a version map to bundleList and optionally caches it; a null map leaves everything
    /// unchanged.
    /// </summary>
    public void reloadVersions(Dictionary<string,string> inAssetVersions, bool saveToDisk)
    {
        if (inAssetVersions == null)
            return;

        // save off map
        _assetVersions = inAssetVersions;
        
        // cache out new versions of asset bundle versions to write out to disk
        List<string> arrVersions = new List<string>();

        // for each known name, try to update its version
        foreach(AssetBundleItem bItem in bundleList)
        {
            // Bundles absent from the map or mapped to "0" keep their current fileName and are
            // left out of the saved list.
            if ( inAssetVersions.ContainsKey(bItem.name) && inAssetVersions[bItem.name] != "0")
            {
                bItem.fileName = inAssetVersions[bItem.name];
                arrVersions.Add(bItem.name + "=" + bItem.fileName);
            }
        }
        
        // cache out current selection of asset versions
        if (saveToDisk)
        {
            // Overwrites versions.txt with "name=fileName" lines, the format loadLastUsedVersions
            // parses.
            MonoSingletonNoCreate<SaveLoadManager>.instance.saveFile(Application.persistentDataPath + MonoSingletonNoCreate<SaveLoadManager>.instance.dirSlash + "versions.txt", arrVersions.ToArray(), false);   
        }
    }

    /// <summary>
    /// Coroutine that downloads every bundle one at a time, then processes them and fires the
    /// stored success or failure callback.
    /// </summary>
    IEnumerator UpdateBundleList()
    {
        foreach(AssetBundleItem bItem in bundleList)
        {
            // unload if loaded
            if (bItem.bundle != null)
	            bItem.bundle.Unload(false);
        }
        
        bool foundUndownloadedAssetItem = true;
        bool failedLoading = false;
        // Each pass rescans from the start; with bundles A, B and C, pass one downloads A, pass
        // two skips A and downloads B, pass three downloads C, and pass four finds nothing left.
        while(foundUndownloadedAssetItem)
        {
            foundUndownloadedAssetItem = false;
            foreach(AssetBundleItem bItem in bundleList)
            {
                if (!bItem.finishedLoad)
                {
                    foundUndownloadedAssetItem = true;
                    
                    if(bItem.handle == null)
                    {
                        // Waits for the whole download, then breaks so the next pass rescans the
                        // list.
                        yield return StartCoroutine(bItem.StartDownload());
                        break;
                    }
                    else
                    {
                        // A handle still in progress or failed means wait for the next frame
                        // without starting another download.
                        if (bItem.handle.state == BundleDownloadState.Loading || bItem.handle.state == BundleDownloadState.Failure)
                        {
                            break;
                        }
                    }
                }

                if (bItem.failedLoading)
                {
                    // Resetting finishedLoad lets a later run download this bundle again, since
                    // its handle is already null.
                    bItem.finishedLoad = false;
                    failedLoading = true;
                    foundUndownloadedAssetItem = false;
                    break;
                }
            }
            
            // Yields a frame between passes.
            yield return null;
        }
        
        // Any failed bundle stops the loop early, so the remaining bundles are not downloaded and
        // nothing is processed.
        if (!failedLoading)
        {
            ProcessLoadedAssets(false);
            _successCallBack();
        }
        else if(_failureCallBack != null)
        {
            _failureCallBack();
        }
    }
}
