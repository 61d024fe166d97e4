using System;

using UnityEngine;

[Serializable]
public class MaterialGroup
{
	public string groupID;
	public Material[] Materials; // all the materials to be switched to coloring
	
	public MaterialGroup(){}
	
	/// <summary>
	/// inID must be "group:material"; the part after the first colon is matched against material
	/// names. An ID without a colon throws IndexOutOfRangeException.
	/// </summary>
	public Material GetMaterialWithID(string inID)
	{
		char[] splitter = { ':' };
		string[] mySplit = inID.Split(splitter);
		inID = mySplit[1];
		foreach(Material mat in Materials)
		{
			if(mat.name == inID)
			{
				return mat;
			}
		}
		
		Debug.Log("ERROR: Unable to find Material for ID: " + inID);
		return null; // unable to find material	
	}
}

[Serializable]
public class MaterialManager : MonoSingleton<MaterialManager>
{
	// We force load these shaders so that they get included in the bundle
	public Shader[] forceLoadShaders;
	public MaterialGroup[] MaterialGroups; // all the material groups connected to keys

	/// <summary>
	/// Matches only the text before the first colon, so "group:mat" and a bare "group" both find
	/// the group.
	/// </summary>
	public MaterialGroup GetMaterialGroupFromID(string inID)
	{
		char[] splitter = { ':' };
		string[] mySplit = inID.Split(splitter);
		string key = mySplit[0];
		foreach(MaterialGroup group in MaterialGroups)
		{
			if(group.groupID == key)
			{
				return group;
			}
		}
		
		Debug.Log("ERROR: Unable to find Material Group for ID: " + inID);
		return null;// couldn't find material group
	}
	
	/// <summary>
	/// A group miss returns null from the lookup and then throws NullReferenceException here.
	/// </summary>
	public Material GetMaterialWithID(string inID)
	{
		MaterialGroup group = GetMaterialGroupFromID(inID);
		return group.GetMaterialWithID(inID);
	}
}
