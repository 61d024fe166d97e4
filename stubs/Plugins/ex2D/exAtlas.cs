// Stand-in of the ex2D plug-in: exAtlas, the asset listing a texture's sprite elements by name.
using System.Collections.Generic;
using UnityEngine;

public class exAtlas : ScriptableObject
{
	public Texture2D texture;
	public List<string> elementNames = new List<string>();

	public int GetIndexByName(string name)
	{
		return elementNames.IndexOf(name);
	}
}
