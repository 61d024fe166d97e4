/*
 * Player totals and flags, with newsVersionSeen as text defaulting to "0" and an inventory created
 * empty.
 */
namespace BVModels
{
	public class PlayerDataState
	{
		public int experience;
		public int gems;
		public int stars;
		public int starGifts;
		public int numTTOpenOrResume;
		public int playerFlags;
		public string newsVersionSeen = "0";
		public InventoryState inventory = new InventoryState();
	}
}
