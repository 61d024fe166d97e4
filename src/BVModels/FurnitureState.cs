/*
 * Furniture record holding both a float gameRotation and a BVQuaternion rotation.
 */
namespace BVModels
{
	public class FurnitureState
	{
		public int guid;
		public string furnitureDefID = "-1";
		public BVVector3 tilePos;
		public float gameRotation;
		public BVQuaternion rotation;
		public double currentGems;
	}
}
