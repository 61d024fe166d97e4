using UnityEngine;

/// <summary>
/// Additive scene that is loaded once per launch, as the Control scene is.
/// </summary>
public class CoreSceneControl : ControlSceneControl
{
	public CoreSceneControl()
	{
	}
}
