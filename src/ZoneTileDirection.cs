/// <summary>
/// Seven values numbered 0 to 6 in declared order, Left first, DONT_CARE last.
/// </summary>
public enum ZoneTileDirection
{
	Left,
	Right,
	Up,
	Down,
	Toward,
	Away,
	DONT_CARE
}
