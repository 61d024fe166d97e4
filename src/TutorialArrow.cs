using UnityEngine;

/// <summary>
/// The tutorial pointer with a caption. It stays beside follow2DTransform (a HUD object, offset
/// in HUD pixels) or beside follow3DTransform (a world object, offset in world units) and points
/// in direction.
/// </summary>
public class TutorialArrow : MonoBehaviour
{
	public ZoneTileDirection direction = ZoneTileDirection.Down;
	public Vector3 offset;
	public Transform follow2DTransform;
	public Transform follow3DTransform;
	public Transform arrow;
	public GameObject redSkin;
	public GameObject purpleSkin;
	public exSpriteFont label;

	private bool _red = true;

	public void SetRedSkin()
	{
		SetSkin(true);
	}

	public void SetPurpleSkin()
	{
		SetSkin(false);
	}

	public void SetText(string inText)
	{
		if (label != null)
		{
			label.text = inText;
		}
	}

	void LateUpdate()
	{
		if (follow2DTransform != null)
		{
			transform.position = new Vector3(follow2DTransform.position.x + offset.x, follow2DTransform.position.y + offset.y, transform.position.z);
		}
		else if (follow3DTransform != null && MonoSingletonNoCreate<PlatformManager>.instance != null)
		{
			Vector2 hudPoint = MonoSingletonNoCreate<PlatformManager>.instance.WorldToHUDPoint(follow3DTransform.position + offset);
			transform.position = new Vector3(hudPoint.x, hudPoint.y, transform.position.z);
		}
		if ((redSkin != null && redSkin.activeSelf != _red) || (purpleSkin != null && purpleSkin.activeSelf == _red))
		{
			SetSkin(_red);
		}
		if (arrow != null)
		{
			arrow.localEulerAngles = new Vector3(0f, 0f, AngleFor(direction));
		}
	}

	/// <summary>
	/// The arrow art points down at 0 degrees.
	/// </summary>
	private static float AngleFor(ZoneTileDirection inDirection)
	{
		switch (inDirection)
		{
		case ZoneTileDirection.Up:
			return 180f;
		case ZoneTileDirection.Left:
			return -90f;
		case ZoneTileDirection.Right:
			return 90f;
		default:
			return 0f;
		}
	}

	private void SetSkin(bool inRed)
	{
		_red = inRed;
		if (redSkin != null)
		{
			redSkin.SetActiveRecursively(inRed);
		}
		if (purpleSkin != null)
		{
			purpleSkin.SetActiveRecursively(!inRed);
		}
	}
}
