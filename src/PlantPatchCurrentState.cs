/// <summary>
/// Named states of a plant patch; FullGrownPlant is pinned to zero.
/// </summary>
public enum PlantPatchCurrentState
{
	FullGrownPlant = 0,
	Overgrown,
	Clear,
	FallingSeeds,
	GrowingPlant,
	PaidPlant
}
