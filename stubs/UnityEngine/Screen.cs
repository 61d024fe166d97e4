// Stand-in of the Unity engine API: Screen (a fixed size set by the host).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width => (int)EngineHost.screenWidth;
		public static int height => (int)EngineHost.screenHeight;
	}
}
