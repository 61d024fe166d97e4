/*
 * Time of day plus camera and audio records, which start null.
 */
namespace BVModels
{
	public class GameState
	{
		public float timeOfDay;
		public GameCameraState gameCamera;
		public AudioState audioState;
	}
}
