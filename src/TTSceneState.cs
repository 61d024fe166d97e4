/// <summary>
/// Scene stages in order; None is the default value.
/// </summary>
public enum TTSceneState
{
	None,
	SceneLoaded,
	InitStarted,
	InitFinished
}
