using UnityEngine;

/// <summary>
/// Intro scene: once initialised, hands over to the main menu.
/// </summary>
public class IntroSceneControl : BaseSceneControl
{
	public IntroSceneControl()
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

		SceneControl.LoadScene(TTScene.MainMenu);
	}
}
