/*
 * Plain bunny record; an unset one has bunnyDefID "-1" and both interactFurnitureGuid and
 * interactiveNodeIdx at -1.
 */
namespace BVModels
{
	public class BunnyState
	{
		public int guid;
		public string bunnyDefID = "-1";
		public string name = string.Empty;
		public BVVector3 position;
		public int experience;
		public float energy;
		public int interactFurnitureGuid = -1;
		public int interactiveNodeIdx = -1;
	}
}
