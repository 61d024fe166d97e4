// Stand-in of the Unity engine API: AudioListener and AudioClip (values kept; nothing plays).
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}
}
