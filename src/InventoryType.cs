/// <summary>
/// Eight inventory types with values zero to seven fixed explicitly.
/// </summary>
public enum InventoryType
{
	Plant = 0,
	SeedPacket = 1,
	Furniture = 2,
	Decoration = 3,
	Bunny = 4,
	StarStore = 5,
	None = 6,
	SmoothMove = 7
}
