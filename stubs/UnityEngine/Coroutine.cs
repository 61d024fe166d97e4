// Stand-in of the Unity engine API: YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal Coroutine waiter;      // the coroutine that yielded this one
		internal object waitFor;        // a Coroutine, or an object with a public bool isDone
		internal int readyFrame;
		internal float resumeAt;
		internal bool endOfFrame;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
