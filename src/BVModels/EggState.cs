/*
 * Egg record; speciesId defaults to "-1" and danceFloorGuid to -1.
 */
namespace BVModels
{
	public class EggState
	{
		public int guid;
		public int state;
		public string speciesId = "-1";
		public int danceFloorGuid = -1;
	}
}
