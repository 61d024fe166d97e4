/*
 * Dance floor record; speciesId defaults to "-1" and eggReservedGuid to -1.
 */
namespace BVModels
{
	public class DanceFloorState
	{
		public int guid;
		public int state;
		public string speciesId = "-1";
		public int eggReservedGuid = -1;
	}
}
