public enum TileCollisionType
{
	Ground,
	Tunnel,
	Fall,
	HopUp,
	Obstacle
}
