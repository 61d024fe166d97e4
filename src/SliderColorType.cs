/// <summary>
/// Two slider colour kinds, Hue or Light; Hue is default.
/// </summary>
public enum SliderColorType
{
	Hue,
	Light
}
