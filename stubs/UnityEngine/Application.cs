// Stand-in of the Unity engine API: Application (device side; level loading is in Application.Levels.cs).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

	public enum SystemLanguage { English = 10 }

	public static partial class Application
	{
		public static bool isPlaying => true;

		/// <summary>
		/// Fixed to Android here, whatever the machine; Unity reports the platform actually
		/// running.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;

		public static SystemLanguage systemLanguage => SystemLanguage.English;

		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath
		{
			get
			{
				string path = Path.GetFullPath(EngineHost.persistentDataPath);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

		public static void Quit()
		{
			EngineHost.ApplicationQuit();
			EngineHost.quitRequested = true;
		}
	}
}
