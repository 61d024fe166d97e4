/// <summary>
/// Dance floor stages: empty, two bunnies ready, breeding under way.
/// </summary>
public enum DanceFloorStateEnum
{
	Empty,
	BreedStart,
	Breeding
}
