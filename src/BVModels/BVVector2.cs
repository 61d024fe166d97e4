namespace BVModels
{
	// A BVVector3 so that record fields typed BVVector3 take either kind of vector.
	public class BVVector2 : BVVector3
	{
		public BVVector2()
		{
		}

		public BVVector2(float x, float y) : base(x, y, 0f)
		{
		}
	}
}
