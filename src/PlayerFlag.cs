/// <summary>
/// Bit positions in PlayerData's flag word; each value selects one bit.
/// </summary>
public enum PlayerFlag
{
	CollectedBug = 0,
	PutBunnyAway = 1,
	LikedFacebook = 2
}
