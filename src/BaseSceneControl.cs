/*
 * Per-scene controller base: Start maps the runtime type to a TTScene and registers with
 * SceneControl. InitScene marks the scene InitStarted and initializes the listed singletons.
 * LoadDependencies polls SceneControl each frame until every dependency is InitFinished, then
 * calls OnDependenciesLoaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseSceneControl : MonoBehaviour
{
    protected TTScene _scene;
    protected TTScene[] _dependencies;

    public List<MonoSingletonNoCreateMB> monoSingletonInitList;

	protected BaseSceneControl()
    {
    }

    protected virtual void Start()
    {
        _scene = SceneControl.GetTTScene(this.GetType());
        SceneControl.LinkSceneControl(_scene, this);

        // The first controller to start in the session is recorded as the launch scene.
        if (SceneControl.launchScene == TTScene.Invalid)
        {
            SceneControl.launchScene = _scene;
        }
    }

    public virtual void InitScene()
    {
        SceneControl.SetSceneState(_scene, TTSceneState.InitStarted);

        for (int i = 0; i < monoSingletonInitList.Count; i++)
        {
            // The reference cast bypasses Unity's overloaded null check, so a destroyed singleton
            // is still logged, while the next check skips initializing it.
            if ((object)monoSingletonInitList[i] != null)
            {
			    DLogWarning("Initing singleton: " + monoSingletonInitList[i].GetType().ToString());
            }

            if (monoSingletonInitList[i] != null)
            {
                monoSingletonInitList[i].InitSingleton();
            }
        }
    }

    public virtual void DeInitScene()
    {
        DLogWarning("***@!#*@!#*@!*#! DeInitScene  " + _scene);
    }

    protected virtual void OnDependenciesLoaded()
    {
    }

    protected IEnumerator LoadDependencies()
    {
        if (_dependencies != null && _dependencies.Length > 0)
        {
			int i = 0;
			// i advances only once the current dependency reports InitFinished, so dependencies
			// are waited on in order, one frame per pass; Invalid entries are skipped without
			// waiting.
			while (i < _dependencies.Length)
			{
	            TTScene scene = _dependencies[i];

				if (scene != TTScene.Invalid)
				{
					if (SceneControl.HasSceneLoaded(scene) == false)
					{
						SceneControl.LoadScene(scene);
					}
					if (SceneControl.HasSceneInitStarted(scene) == false && SceneControl.GetSceneControl(scene) != null)
					{
						SceneControl.GetSceneControl(scene).InitScene();
					}
						
					if (SceneControl.HasSceneInitFinished(scene) == true)
					{
						i++;
					}
				}
				else
				{
					i++;
					continue;
				}
				yield return new WaitForEndOfFrame();
			}
        }

        OnDependenciesLoaded();
    }


    void OnDestroy()
    {
        SceneControl.SetSceneAsDestroyed(_scene);
    }
}
