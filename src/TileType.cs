using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A kind of dug tile, set in the inspector: the neighbour pattern that selects it, its prefabs,
/// rotation, room type and colliders.
/// </summary>
[System.Serializable]
public class TileType
{
	public static TileType RockyDirt = new TileType();

	public PatternEntry[] patternEntries = new PatternEntry[0];
	public TileRoomType roomType;
	public ZoneTileDirection direction;
	public bool aStarObstacle;
	public TileCollisionType collisionType;
	public GameObject prefab;
	public GameObject prefabLQ;
	public GameObject prettyPrefab;
	public GameObject prettyPrefabLQ;
	public float zRot;
	public bool createsCollision;
	public List<ZoneTileDirection> collisions = new List<ZoneTileDirection>();
}
