/// <summary>
/// Supported platforms: iOS, Android and Web, numbered in that order.
/// </summary>
public enum PlatformType
{
	iOS,
	Android,
	Web
}
