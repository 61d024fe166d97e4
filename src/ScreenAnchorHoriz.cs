/// <summary>
/// Three horizontal anchor choices: centre, left or right.
/// </summary>
public enum ScreenAnchorHoriz
{
	CENTER,
	LEFT,
	RIGHT
}
