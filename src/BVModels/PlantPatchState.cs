/*
 * Plant patch record; timeSincePlanted is a double, while growth, pick and bonus times are ints.
 */
namespace BVModels
{
	public class PlantPatchState
	{
		public int guid;
		public string plantDefId = "-1";
		public int reservedFoodGuid = -1;
		public double timeSincePlanted;
		public int growthTime;
		public int pickTime;
		public int bonusTime;
	}
}
