using System.Collections.Generic;

/// <summary>
/// Serializable so build items can be listed and edited in the Inspector.
/// </summary>
[System.Serializable]
public class BuildControlItem
{
	/// <summary>
	/// Name of project and/or simulator root folder that contains build configuration
	/// Ex:  TTBuild, TTBuildMP
	/// </summary>
	public string projectFolder = "TTBuild";
	public string name = "Untitled";
    public bool devMode = false;
    public bool allowDebug = false;
	public bool connectProfiler = false;
    public bool symLinkLibraries = false;
}


/// <summary>
/// Holds build options only; this class has no behaviour of its own.
/// </summary>
public class BuildControl : MonoSingleton<BuildControl>
{
	public AssetBundleControl assetBundleControl;
	public string[] scenes;
	public string defaultBuildItemName = "Debug";
	
	public List<BuildControlItem> buildItemList = new List<BuildControlItem>();
	
	public bool runAfterBuilding = false;
	public bool replaceCurrentProject = false;
	public bool runPreProcess = true;
	public bool runPostProcess = true;
}
