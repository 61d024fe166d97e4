/*
 * Destroys its own game object in release mode, checked in DelayedStart once the core scene has
 * finished initialising.
 */
using UnityEngine;

public class DebugHideInReleaseMode : MonoBehaviour {
	
	void Awake () 
	{
		StartWhenSceneInitFinished(TTScene.Core);
	}

	public override void DelayedStart ()
	{
		if(DebugManager.instance.releaseMode)
			DestroyObject(gameObject);
	}
}
