using UnityEngine;

/// <summary>
/// Launch scene: loads the Control and Core scenes it depends on, then moves on to the intro.
/// </summary>
public class InitIntroSceneControl : BaseSceneControl
{
	public InitIntroSceneControl()
	{
	}

	protected override void Start()
	{
		base.Start();

		InitScene();
	}

	public override void InitScene()
	{
		base.InitScene();

		SceneControl.SetSceneState(_scene, TTSceneState.InitFinished);

		_dependencies = new TTScene[] { TTScene.Control, TTScene.Core };
		StartCoroutine(LoadDependencies());
	}

	protected override void OnDependenciesLoaded()
	{
		SceneControl.LoadScene(TTScene.Intro);
	}
}
