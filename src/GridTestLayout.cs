/// <summary>
/// Three test layouts for a grid, numbered from zero.
/// </summary>
public enum GridTestLayout
{
	Blank,
	EveryOther,
	Room
}
