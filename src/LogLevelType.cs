/// <summary>
/// A single level type, Bunny, with value zero.
/// </summary>
public enum LogLevelType
{
	Bunny
}
