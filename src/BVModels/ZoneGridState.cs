/*
 * Grid cell record: state and props ints, three empty decoration ids, and hp defaulting to -1.
 */
namespace BVModels
{
	public class ZoneGridState
	{
		public int guid;
		public int state;
		public int props;
		public string wallPaperId = string.Empty;
		public string floorId = string.Empty;
		public string pipeId = string.Empty;
		public float hp = -1f;
	}
}
