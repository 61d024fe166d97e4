using UnityEngine;

/// <summary>
/// The small camera of the bunny card. Dragging across it turns baseTransform, which carries the
/// camera, around the bunny; with limitRotation the turn stays within limitAngle each way.
/// </summary>
public class ViewportCamera : Touchable
{
	public Camera cam;
	public Transform baseTransform;
	public bool limitRotation;
	public float limitAngle = 35f;
	public float degreesPerPixel = 0.5f;

	private float _yaw;
	private Vector2 _lastDragPos;

	public void ResetRotation()
	{
		_yaw = 0f;
		ApplyRotation();
	}

	public override void TouchDragStart()
	{
		_lastDragPos = GetTouchPos(true);
	}

	public override void TouchDrag()
	{
		Vector2 pos = GetTouchPos(true);
		_yaw += (pos.x - _lastDragPos.x) * degreesPerPixel;
		_lastDragPos = pos;
		if (limitRotation)
		{
			_yaw = Mathf.Clamp(_yaw, -limitAngle, limitAngle);
		}
		ApplyRotation();
	}

	private void ApplyRotation()
	{
		if (baseTransform != null)
		{
			baseTransform.localRotation = Quaternion.Euler(0f, _yaw, 0f);
		}
	}
}
