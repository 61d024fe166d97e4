// Stand-in of the Unity engine API: AsyncOperation (level loads, UnloadUnusedAssets).
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }

		internal static AsyncOperation Done() => new AsyncOperation { isDone = true, progress = 1f };
	}
}
