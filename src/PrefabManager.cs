/*
 * Resolves prefab IDs of the form "group:name" to GameObjects and reference-counts those loaded
 * from Resources. PrefabManager picks the PrefabGroup by the part before the colon, and the group
 * then looks up the part after it. It checks its own prefabs array first, returning that same
 * object without instantiating. Next it checks already loaded resources, and last it uses
 * Resources.Load, preferring a "_LQ" variant at low quality. Loaded resources are instantiated and
 * tagged with a LoadedResource component naming the group and ID; DestroyLoadedResource decrements
 * the count and drops the entry at zero.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PrefabLoadedResource
{
	/// <summary>
	/// Holds the prefab part of the ID, without the group prefix.
	/// </summary>
	public string id;
	public GameObject loadedResource;
	/// <summary>
	/// Incremented for each instance handed out and decremented by DestroyLoadedResource.
	/// </summary>
	public int refCount;

}

[System.Serializable]
public class PrefabGroup
{
	public string groupID;
	public Transform parentGroup;
	public string saveObjectID;
	public string saveFileID;	
	public GameObject[] prefabs;
	public List<PrefabLoadedResource> prefabLoadedResources = new List<PrefabLoadedResource>();

	/// <summary>
	/// Unknown IDs are ignored, and a count still above zero returns early: for example, 2 drops to
	/// 1 and the entry stays. At zero or below, the entry is reset to 0 and removed, optionally
	/// after an UnloadUnusedAssets sweep.
	/// </summary>
	public void DestroyLoadedResource(string inID, bool inTriggersFreeResourceAtZeroRefCount = true)
	{
		PrefabLoadedResource toDelete = null;
		foreach(PrefabLoadedResource plr in prefabLoadedResources)
		{
			if(plr.id == inID)
			{
				plr.refCount --;
				
				if(plr.refCount <= 0)
				{
					toDelete = plr;
				}
				else{
					return;
				}
				break;
			}
		}
		
		if(toDelete != null)
		{
			toDelete.refCount = 0;
			
			if(inTriggersFreeResourceAtZeroRefCount)
			{
				// clean up memory no longer in use
				// memory expensive
				Resources.UnloadUnusedAssets();
			}

			prefabLoadedResources.Remove(toDelete);
		}
	}
	
	public GameObject GetPrefabWithID(string inID, Vector3 inPosition = default(Vector3), Quaternion inRotation = default(Quaternion))
	{
		char[] charSplit = new char[] { ':' };
		// The ID must contain a colon, otherwise indexing asys[1] throws; a prefab part of "-1"
		// means no prefab.
		string[] asys = inID.Split(charSplit);
		inID = asys[1];
		
		if(inID == "-1")
		{
			return null;
		}
	
		// try check prefabs
		foreach(GameObject go in prefabs)
		{
			if(go != null && go.name == inID)
			{
				// return same instance without instantiating
				// transform and game object controller will unparent item
				return go;
			}
		}

		// try check pre-loaded
		foreach(PrefabLoadedResource plr in prefabLoadedResources)
		{
			if(plr.id == inID)
			{
				plr.refCount ++;
				
				GameObject returnV = (GameObject)UnityEngine.Object.Instantiate(plr.loadedResource, inPosition, inRotation);
				
				LoadedResource returnVLR = returnV.GetComponent<LoadedResource>();
				if(returnVLR == null)
				{
					returnVLR = (LoadedResource)returnV.AddComponent<LoadedResource>();
				}
				
				returnVLR.prefabGroup = this;
				returnVLR.prefabID = inID;
				
				return returnV;
			}
		}
		
		GameObject rv = null;

		// Low, or any level ordered below it, tries the low-quality variant first: "props:crate"
		// loads "crate_LQ" and falls back to "crate".
		if(PlatformManager.instance.qualityLevel <= PlatformQualityLevel.Low)
		{
			rv = Resources.Load(inID+"_LQ") as GameObject;
		}
		
		if(rv == null)
		{
			rv = Resources.Load(inID) as GameObject;
		}
		
		if(rv != null)
		{
			// A freshly loaded prefab starts at one reference, for the instance returned below.
			prefabLoadedResources.Add(new PrefabLoadedResource{id = inID, refCount = 1, loadedResource = rv});
			
			GameObject returnV = (GameObject)UnityEngine.Object.Instantiate(rv, inPosition, inRotation);
			
			LoadedResource returnVLR = returnV.GetComponent<LoadedResource>();
			if(returnVLR == null)
			{
				returnVLR = (LoadedResource)returnV.AddComponent<LoadedResource>();
			}
			
			returnVLR.prefabGroup = this;
			returnVLR.prefabID = inID;
			
			return returnV;
		}
		
		Debug.LogError("Unable to find Prefab for ID: "+inID);
		return null;


	}
}

[System.Serializable]
public class PrefabManager : MonoSingleton<PrefabManager>
{
	public PrefabGroup[] prefabGroups;

	/// <summary>
	/// Takes a full "group:name" ID, whereas GetPrefabGroup takes the bare group ID; both log and
	/// return null when no group matches.
	/// </summary>
	public PrefabGroup GetPrefabGroupFromID(string inID)
	{
		char[] charSplit = new char[] { ':' };
		string[] asys = inID.Split(charSplit);
		string groupID = asys[0];
		
		foreach(PrefabGroup pg in prefabGroups)
		{
			if(pg.groupID == groupID)
			{
				return pg;
			}
		}
		
		Debug.Log("ERROR: Unable to find Prefab Group for ID: "+inID);
		
		return null;
	}
	
	public PrefabGroup GetPrefabGroup(string inID)
	{
		foreach(PrefabGroup pg in prefabGroups)
		{
			if(pg.groupID == inID)
			{
				return pg;
			}
		}
		
		Debug.Log("ERROR: Unable to find Prefab Group for ID: "+inID);
		
		return null;
	}

	public GameObject GetPrefabWithID(string inID, Vector3 inPosition = default(Vector3), Quaternion inRotation = default(Quaternion))
	{
		// The group part must name an existing group, since the result is used without a null
		// check.
		PrefabGroup grp = GetPrefabGroupFromID(inID);
		
		return grp.GetPrefabWithID(inID, inPosition, inRotation);
	}
}
