/// <summary>
/// Which mesh a bunny shows: the animated one or a static pose.
/// </summary>
public enum BunnyVisibleMeshState
{
	Animated,
	StaticIdle,
	StaticSleeping,
	StaticSitting,
	StaticTunnel,
	StaticGem,
	StaticReading
}
