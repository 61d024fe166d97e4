/// <summary>
/// Four kinds of gift, with values zero to three fixed explicitly.
/// </summary>
public enum GiftTypes
{
	Star = 0,
	Gems = 1,
	Furniture = 2,
	Bunny = 3
}
