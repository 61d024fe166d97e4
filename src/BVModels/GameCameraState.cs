/*
 * Camera record: a position vector and a zoom float, neither set.
 */
namespace BVModels
{
	public class GameCameraState
	{
		public BVVector3 position;
		public float zoom;
	}
}
