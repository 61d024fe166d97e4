// Stand-in of the Unity engine API: host side of input, screen size, keyboard and device folders (not Unity's).
namespace UnityEngine
{
	public static partial class EngineHost
	{
		/// <summary>Screen.width/height in pixels.</summary>
		public static float screenWidth = 1024f;
		public static float screenHeight = 768f;

		/// <summary>Application.persistentDataPath (saves, caches, PlayerPrefs); default ./run-data.</summary>
		public static string persistentDataPath = "run-data";

		/// <summary>Set by Application.Quit; the host stops stepping when it sees it.</summary>
		public static bool quitRequested { get; internal set; }

		// Each injected event is played on its own frame per finger, in order, from the next Step on.
		// A point outside the screen is no touch: a device can't take one there.
		public static bool OnScreen(Vector2 screenPoint) => screenPoint.x >= 0f && screenPoint.y >= 0f && screenPoint.x < screenWidth && screenPoint.y < screenHeight;

		public static void Touch(Vector2 screenPoint, int fingerId = 0)
		{
			TouchDown(screenPoint, fingerId);
			TouchUp(screenPoint, fingerId);
		}

		public static void TouchDown(Vector2 screenPoint, int fingerId = 0) => Inject(fingerId, Input.EventKind.Down, screenPoint);
		public static void TouchMove(Vector2 screenPoint, int fingerId = 0) => Inject(fingerId, Input.EventKind.Move, screenPoint);
		public static void TouchUp(Vector2 screenPoint, int fingerId = 0) => Inject(fingerId, Input.EventKind.Up, screenPoint);

		static void Inject(int fingerId, Input.EventKind kind, Vector2 screenPoint)
		{
			if (OnScreen(screenPoint))
				Input.Inject(fingerId, kind, screenPoint);
			else
				Debug.LogWarning("host: no touch outside the screen, at " + screenPoint);
		}

		/// <summary>Input.GetKeyDown(key) is true during the next frame.</summary>
		public static void PressKey(KeyCode key) => Input.InjectKey(key);

		/// <summary>Fills the open on-screen keyboard with text and closes it as Done; false if none is open.</summary>
		public static bool TypeText(string text) => TouchScreenKeyboard.Type(text);

		/// <summary>Drops injected input, the open keyboard and the cached PlayerPrefs (for Reset).</summary>
		internal static void ResetIO()
		{
			Input.Clear();
			TouchScreenKeyboard.Type(null);
			PlayerPrefs.Forget();
			quitRequested = false;
		}
	}
}
