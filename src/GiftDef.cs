/// <summary>
/// One row of the gift chart. A gift gives the item GiftItemIDRef names, or else its stars or
/// gems. Friends' star gifts are made in code with isStar or isGems set.
/// </summary>
[System.Serializable]
public class GiftDef : CSVReaderItemBase
{
	public string defName = "-1";
	public long longDefID = -1;
	public string defID = "-1";
	public string description = string.Empty;
	public string giftItemID = "-1";
	public int giveStars;
	public int giveGems;
	public bool isStar;
	public bool isGems;

	public GiftDef() { }

	public override void LoadEntry()
	{
		defName = LoadString("DefName");
		defID = LoadString("DefID");
		description = LoadString("Description");
		giftItemID = LoadString("GiftItemIDRef");
		giveStars = LoadInt("GiveStars");
		giveGems = LoadInt("GiveGems");
	}

	public string GetGiftID()
	{
		if (isStar || isGems || string.IsNullOrEmpty(giftItemID))
		{
			return "-1";
		}
		return giftItemID;
	}
}
