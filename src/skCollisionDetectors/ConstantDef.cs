/*
 * Holds one shared key string, "bvId", as a compile-time constant.
 */
namespace skCollisionDetectors
{
	public static class ConstantDef
	{
		public const string BV_ID = "bvId";
	}
}
