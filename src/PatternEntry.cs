using UnityEngine;

/// <summary>
/// One cell of a tile pattern: the dig state required at pos, relative to the tile.
/// </summary>
[System.Serializable]
public class PatternEntry
{
	public Vector2 pos;
	public DigStateEnum digState;
}
