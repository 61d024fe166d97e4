/*
 * Tagged grid entry holding only a guid and a position vector.
 */
namespace BVModels
{
	public class ZoneGridTag
	{
		public int guid;
		public BVVector3 position;
	}
}
