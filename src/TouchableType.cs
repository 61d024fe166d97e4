public enum TouchableType
{
	Box,
	Bunny,
	Furniture,
	PlantPatch
}
