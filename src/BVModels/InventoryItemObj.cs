/*
 * Inventory entry: defID defaults to "-1", bunnyEnergy to 100, bunnyName empty.
 */
namespace BVModels
{
	public class InventoryItemObj
	{
		public string defID = "-1";
		public int guid;
		public int ownedNumber;
		public string bunnyName = string.Empty;
		public float bunnyEnergy = 100;
		public int bunnyExperience;
	}
}
