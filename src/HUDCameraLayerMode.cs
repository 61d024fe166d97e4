/// <summary>
/// Three HUD camera layer modes, numbered from zero.
/// </summary>
public enum HUDCameraLayerMode
{
	Splash,
	Normal,
	BunnyCard
}
