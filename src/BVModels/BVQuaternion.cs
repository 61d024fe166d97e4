/*
 * Plain quaternion; w defaults to 1, so new BVQuaternion() holds (0,0,0,1), the identity rotation.
 */
namespace BVModels
{
	public class BVQuaternion
	{
		public float x;
		public float y;
		public float z;
		public float w = 1f;

		public BVQuaternion()
		{
		}

		public BVQuaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
	}
}
