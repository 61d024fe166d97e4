using System.Collections;
using UnityEngine;

/// <summary>
/// Game-wide base for behaviours: declared in the global namespace so that scripts naming
/// MonoBehaviour get these helpers before the UnityEngine import is looked at.
/// </summary>
public class MonoBehaviour : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Calls DelayedStart once the scene has finished initialising; at once when it already has.
	/// </summary>
	public void StartWhenSceneInitFinished(TTScene scene)
	{
		if (SceneControl.HasSceneInitFinished(scene))
		{
			DelayedStart();
		}
		else
		{
			StartCoroutine(WaitForSceneInit(scene));
		}
	}

	private IEnumerator WaitForSceneInit(TTScene scene)
	{
		while (SceneControl.HasSceneInitFinished(scene) == false)
		{
			yield return null;
		}
		DelayedStart();
	}

	public virtual void DelayedStart()
	{
	}

	public void DLog(string msg, object context = null)
	{
		Debug.Log(msg);
	}

	public void DLogWarning(string msg)
	{
		Debug.LogWarning(msg);
	}
}
