// Stand-in of the Unity engine API: MonoBehaviour (lifecycle state, coroutines, Invoke).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, enabledNotified, started;

		// Runs Awake/OnEnable/OnDisable so that they match the current active and enabled state.
		internal void Sync()
		{
			if (destroyed || go == null)
				return;
			if (go.notifiedActive && !awoken)
			{
				awoken = true;
				EngineHost.Call(this, "Awake");
				if (destroyed)
					return;
			}
			bool want = awoken && go.notifiedActive && enabledFlag;
			if (want != enabledNotified)
			{
				enabledNotified = want;
				EngineHost.Call(this, want ? "OnEnable" : "OnDisable");
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (go == null || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineHost.StartCoroutine(this, routine, null);
		}

		public void StopAllCoroutines() => EngineHost.StopCoroutines(this);

		public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time, -1f);

		public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineHost.AddInvoke(this, methodName, time, repeatRate);

		public void CancelInvoke() => EngineHost.CancelInvokes(this, null);

		public void CancelInvoke(string methodName) => EngineHost.CancelInvokes(this, methodName);

		public bool IsInvoking(string methodName) => EngineHost.invokes.Exists(i => ReferenceEquals(i.owner, this) && i.method == methodName);
	}
}
