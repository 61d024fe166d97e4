/*
 * Three-float vector with public fields; the empty constructor leaves all three at zero.
 */
namespace BVModels
{
	public class BVVector3
	{
		public float x;
		public float y;
		public float z;

		public BVVector3()
		{
		}

		public BVVector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}
}
