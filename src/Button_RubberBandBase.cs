/*
 * Base for buttons inside a Rubberband_Scroller. A press stops the scroller's movement, a drag
 * forwards finger movement to the scroller as deltas, and a drag release hands control back to it.
 * Enabling refreshes the UI and registers for touches, and disabling unregisters.
 */
using UnityEngine;

public class Button_RubberBandBase : Button
{
	public Vector2 lastFingerPos;

	public Rubberband_Scroller scroller;

	public int customButtonSize = -1;

	public override void Start()
	{
		// When no scroller is assigned, it falls back to the grandparent's scroller. TouchPress
		// and the drag handlers use it without null checks.
		if (scroller == null && transform.parent != null && transform.parent.parent != null)
		{
			scroller = transform.parent.parent.GetComponent<Rubberband_Scroller>();
		}
	}

	public override bool TouchPress()
	{
		scroller.StopMovement();
		base.TouchPress();
		return true;
	}

	public override void UpdateUI()
	{
	}

	public override void OnEnable()
	{
		UpdateUI();
		TouchRegister(usesTouchLayerName);
	}

	public override void OnDisable()
	{
		TouchUnregister();
	}

	public override void TouchDragStart()
	{
		lastFingerPos = GetTouchPos(true);
		if (Zone.instance != null)
		{
			Zone.instance.SelectTouchable(null);
		}
		// Starting a drag clears the pressed state and redraws, so the button stops looking
		// pressed while the list scrolls.
		pressed = false;
		UpdateDisplay();
	}

	public override void TouchDrag()
	{
		Vector2 touchPos = GetTouchPos(true);
		// Horizontal lists drag by current minus last x. Vertical lists use last minus current y,
		// e.g. last y 300 and current y 320 give -20.
		if (!scroller.isVertical)
		{
			scroller.Drag(touchPos.x - lastFingerPos.x);
		}
		else
		{
			scroller.Drag(lastFingerPos.y - GetTouchPos(true).y);
		}
		lastFingerPos = touchPos;
	}

	public override void TouchDragRelease(Vector2 inPos)
	{
		scroller.DragRelease();
	}
}
