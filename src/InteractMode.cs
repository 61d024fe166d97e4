/// <summary>
/// Eight interaction modes, Normal first and so the default value.
/// </summary>
public enum InteractMode
{
	Normal,
	Popup,
	Furniture,
	Dig,
	Fill,
	Wallpaper,
	Floor,
	Pipe
}
