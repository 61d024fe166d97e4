/// <summary>
/// One row of the player quest chart: which player action advances quest questID. The flags are
/// whole numbers tested for 1 or more; isBunnyLevel holds the bunny level that counts.
/// </summary>
[System.Serializable]
public class PlayerQuestDef : CSVReaderItemBase
{
	public string defID = "-1";
	public string questID = "-1";
	public int isBug;
	public int isBunnyLevel;
	public int isDigTile;
	public int isDecorationFloor;
	public int isDecorationWall;
	public int isDecorationPipe;
	public int isPickVeggies;
	public int isPlantVeggies;
	public int isFriends;
	public bool isFacebookLink;

	public PlayerQuestDef() { }

	public override void LoadEntry()
	{
		defID = LoadString("DefID");
		questID = LoadString("QuestIDRef");
		isBug = LoadInt("IsBug");
		isBunnyLevel = LoadInt("IsBunnyLevel");
		isDigTile = LoadInt("IsDigTile");
		isDecorationFloor = LoadInt("IsDecorationFloor");
		isDecorationWall = LoadInt("IsDecorationWall");
		isDecorationPipe = LoadInt("IsDecorationPipe");
		isPickVeggies = LoadInt("IsPickVeggies");
		isPlantVeggies = LoadInt("IsPlantVeggies");
		isFriends = LoadInt("IsFriends");
		isFacebookLink = LoadBool("IsFacebookLink");
	}
}
