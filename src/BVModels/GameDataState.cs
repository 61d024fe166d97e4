/*
 * Groups the game's state collections under one object, next to the single-value gameState. Every
 * field starts as a new empty instance, so a fresh GameDataState holds no null lists. bunnyList
 * and bunnyInteractingList share one type, as do bugList and bugCollectionList. If this is read by
 * ValueObjectJson, a list missing from the text stays empty rather than null.
 */
namespace BVModels
{
	public class GameDataState
	{
		public GameState gameState = new GameState();
		public BunnyStateList bunnyList = new BunnyStateList();
		public BunnyStateList bunnyInteractingList = new BunnyStateList();
		public BugStateList bugList = new BugStateList();
		public BugStateList bugCollectionList = new BugStateList();
		public EggStateList eggList = new EggStateList();
		public FurnitureStateList furnitureList = new FurnitureStateList();
		public DanceFloorStateList danceFloorList = new DanceFloorStateList();
		public CountStateList countList = new CountStateList();
		public GemStateList gemList = new GemStateList();
		public PlantPatchStateList plantPatchList = new PlantPatchStateList();
		public QuestStateList questList = new QuestStateList();
		public SeqPopUpStateList seqPopUpList = new SeqPopUpStateList();
		public ZoneGridStateList zoneGridList = new ZoneGridStateList();
		public ZoneGridTaggedList zoneGridTaggedList = new ZoneGridTaggedList();
	}
}
