/// <summary>
/// Node names inside the bunny body meshes and the material properties the bunny colours.
/// </summary>
public static class Constants
{
	public const string Bunny_RootTobject = "Root";
	public const string Bunny_objectName = "BunnyGeo";

	public const string Bunny_Animated_eyes = "Eyes";
	public const string Bunny_Animated_eyes_Closed = "EyesClosed";
	public const string Bunny_Animated_Head = "Head";
	public const string Bunny_Animated_Back = "Back";
	public const string Bunny_Animated_EarLeft = "EarLeft";
	public const string Bunny_Animated_EarRight = "EarRight";

	public const string Bunny_Static_eyes = "Eyes";
	public const string Bunny_Static_eyes_Closed = "EyesClosed";
	public const string Bunny_Static_Head = "Head";
	public const string Bunny_Static_Back = "Back";
	public const string Bunny_Static_EarLeft = "EarLeft";
	public const string Bunny_Static_EarRight = "EarRight";

	public const string Bunny_geoBodyColorName = "_Color";
	public const string Bunny_geoBodyTextureName = "_MainTex";
	public const string Bunny_geoPatternTextureName = "_MaskTex";
	public const string Bunny_geoPatternColorName = "_Color1";
	public const string Bunny_geoAccessoryColorName = "_ColorTint";

	// Pattern textures are this prefix plus the two-digit pattern number.
	public const string Bunny_patternPrefix = "BunnyPattern_";
}
