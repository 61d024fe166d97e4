// Numbers are the QuestCountType column of the quest chart and CountState.typeID in saves.
public enum CountType
{
	Invalid = -1,
	NORMAL = 0,
	BugCollected = 1,
	BunnyBirthShared = 2,
	BunnyBought = 3,
	BunnyBred = 4,
	BunnyOwned = 5,
	BunnySold = 6,
	FurnitureBought = 7,
	FurnitureOwned = 8,
	FurnitureSold = 9,
	PlantBought = 10,
	PlantFed = 11,
	PlantPicked = 12,
	PlantPlanted = 13,
	PlantSold = 14,
	FloorBought = 15,
	FloorSold = 16,
	WallpaperBought = 17,
	WallpaperSold = 18,
	PipeBought = 19,
	PipeSold = 20,
	TileDug = 21,
	TileFilled = 22
}
