/// <summary>
/// Seven mesh kinds numbered 0 to 6 in declared order, Tunnel through PrettyWall.
/// </summary>
public enum ZoneTileMeshType
{
	Tunnel,
	Skirt,
	Wall,
	Room,
	PrettySide,
	PrettyBottom,
	PrettyWall
}
