using UnityEngine;

/// <summary>
/// A thought bubble over a world object on the HUD.
/// </summary>
public class ThoughtBubbleFollow : MonoBehaviour
{
	public Transform followTransform;
	public Vector2 offset;

	public void Show()
	{
		gameObject.SetActiveRecursively(true);
		LateUpdate();
	}

	public void Hide()
	{
		gameObject.SetActiveRecursively(false);
	}

	void LateUpdate()
	{
		if (followTransform != null && MonoSingletonNoCreate<PlatformManager>.instance != null)
		{
			transform.position = MonoSingletonNoCreate<PlatformManager>.instance.WorldToHUDPoint(followTransform.position, offset);
		}
	}
}
