// Stand-in of the Unity engine API: QualityLevel.
namespace UnityEngine
{
	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }
}
