// The chart spells wallpaper rows either way.
public enum DecorationType
{
	None = 0,
	Floor,
	Wallpaper,
	Wall = Wallpaper,
	Pipe,
	Clear,
	Fill
}
