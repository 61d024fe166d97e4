/// <summary>
/// Enumeration holding a single member, None, its default value.
/// </summary>
public enum SimpleStateActionType
{
	None
}
