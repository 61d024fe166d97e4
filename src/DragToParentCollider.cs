using UnityEngine;

/// <summary>
/// A collider on a child of a bunny that passes its touches on to the bunny, which keeps the touch
/// and drag state as if it had been touched itself.
/// </summary>
public class DragToParentCollider : Touchable
{
	private Touchable _target;

	private Touchable Target()
	{
		if (_target == null)
		{
			for (Transform t = transform.parent; t != null && _target == null; t = t.parent)
			{
				_target = t.GetComponent<Touchable>();
			}
			if (_target != null)
			{
				draggable = _target.draggable;
				timeBeforeDrag = _target.timeBeforeDrag;
				passThroughToWorldOnDrag = _target.passThroughToWorldOnDrag;
			}
		}
		if (_target != null)
		{
			_target.isDown = isDown;
			_target.downTime = downTime;
			_target.startTouchPos = startTouchPos;
			_target.isBeingDragged = isBeingDragged;
		}
		return _target;
	}

	public void Start()
	{
		TouchRegister(usesTouchLayerName);
	}

	public override bool TouchPress()
	{
		Touchable target = Target();
		return target != null && target.TouchPress();
	}

	public override bool TouchRelease()
	{
		Touchable target = Target();
		return target != null && target.TouchRelease();
	}

	public override bool TouchHold()
	{
		Touchable target = Target();
		return target != null && target.TouchHold();
	}

	public override void TouchDragStart()
	{
		Touchable target = Target();
		if (target != null)
		{
			target.TouchDragStart();
		}
	}

	public override void TouchDrag()
	{
		Touchable target = Target();
		if (target != null)
		{
			target.TouchDrag();
		}
	}

	public override void TouchDragRelease(Vector2 inPos)
	{
		base.TouchDragRelease(inPos);
		Touchable target = Target();
		if (target != null)
		{
			target.TouchDragRelease(inPos);
		}
	}
}
