/// <summary>
/// Three vertical anchor choices: centre, bottom or top.
/// </summary>
public enum ScreenAnchorVert
{
	CENTER,
	BOTTOM,
	TOP
}
