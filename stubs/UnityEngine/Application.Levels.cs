// Stand-in of the Unity engine API: Application level loading (scenes registered with EngineHost.RegisterScene).
namespace UnityEngine
{
	public static partial class Application
	{
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isLoadingLevel => EngineHost.isLoadingLevel;

		// Loads run at the start of the next EngineHost.Step.
		public static void LoadLevel(string name) => EngineHost.QueueLoad(name, false);

		public static void LoadLevelAdditive(string name) => EngineHost.QueueLoad(name, true);

		public static AsyncOperation LoadLevelAsync(string levelName) => EngineHost.QueueLoad(levelName, false);
	}
}
