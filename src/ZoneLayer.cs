using UnityEngine;

/// <summary>
/// One band of dirt: its material and texture, and the side renderers that show it.
/// </summary>
[System.Serializable]
public class ZoneLayer
{
	public Material mat;
	public Texture tex;
	public Renderer leftRenderer;
	public Renderer rightRenderer;
}
