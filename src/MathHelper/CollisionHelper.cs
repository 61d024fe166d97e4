namespace MathHelper
{
	public static class CollisionHelper
	{
		/// <summary>
		/// Boxes that only touch on a face do not intersect.
		/// </summary>
		public static bool BoxIntersectsBox(ref BoundingBox a, ref BoundingBox b)
		{
			return a.min.x < b.max.x && a.max.x > b.min.x
				&& a.min.y < b.max.y && a.max.y > b.min.y
				&& a.min.z < b.max.z && a.max.z > b.min.z;
		}
	}
}
