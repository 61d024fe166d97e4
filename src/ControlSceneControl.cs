using UnityEngine;

/// <summary>
/// Additive scene that is loaded once per launch: its objects are kept across later scene loads.
/// </summary>
public class ControlSceneControl : BaseSceneControl
{
	public ControlSceneControl()
	{
	}

	protected override void Start()
	{
		base.Start();

		// LoadDependencies of the launch scene may already have initialised it.
		if (SceneControl.HasSceneInitStarted(_scene) == false)
		{
			InitScene();
		}
	}

	public override void InitScene()
	{
		DontDestroyOnLoad(transform.root.gameObject);

		base.InitScene();

		SceneControl.SetSceneState(_scene, TTSceneState.InitFinished);
	}
}
