public enum TileRoomType
{
	None,
	BackWallOnly,
	HasFloor,
	Pipe
}
