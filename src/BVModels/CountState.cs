/*
 * Plain counter record: guid, defID defaulting to "-1", type and count.
 */
namespace BVModels
{
	public class CountState
	{
		public int guid;
		public string defID = "-1";
		public int typeID;
		public int count;
	}
}
