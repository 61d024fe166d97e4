/*
 * Scrolls a group of buttons along one axis inside a BoxCollider, with drag, inertia and a
 * rubber-band overshoot at both ends. RearrangeButtons sorts the group's children by name, lays
 * them out, then refreshes button visibility and clipping. Touch callbacks pass finger deltas to
 * Drag, which moves the scalar internalPos and records velocity. Each LateUpdate decays or springs
 * internalPos back into range and turns it into the group's local position, re-checking visibility
 * whenever it changed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Rubberband_Scroller : Touchable
{
	public bool isVertical;
	public bool sortAscending = true;
	
	public Transform buttonsGroup;
	
	public float rubberBandDistance = 128;
	
	public exClipping clipper;
	public SpriteClipper spriteClipper;
	
	public float buttonSize = 64;
	
	public float buttonPadding = 10;
	
	public int buttonRows = 1;
	
	public string audioScroll = string.Empty;
	
	/// <summary>
	/// Scroll offset along the axis. The resting range runs from buttonPadding at the start down to
	/// colliderSize - cButtonsSize at the far end, and anything beyond either limit is overshoot
	/// that LateUpdate pulls back.
	/// </summary>
	public float internalPos = 10;
	
	private int lastChildCount = -1;
	
	private bool dragging;
	
	private BoxCollider boxCollider;
	
	private float colliderSize;
	
	private float velocity;
	
	private float lastInternalPos;
	
	private float cButtonsSize;
	
	private Vector2 lastFingerPos;
	
	public void OnEnable()
	{		
		TouchRegister("HUD");
		
		boxCollider = (BoxCollider)collider;
		
		RearrangeButtons();
	}
	
	/// <summary>
	/// Every child of buttonsGroup, active or not, is placed by its sorted index only, so added,
	/// removed or renamed buttons take new positions only when this runs again.
	/// </summary>
	public void RearrangeButtons()
	{
		boxCollider = (BoxCollider)collider;
		
		if(!isVertical)
			colliderSize = boxCollider.size.x;
		else
			colliderSize = boxCollider.size.y;

		int cRow = 0;
		// Integer division: with 3 rows this starts at -1, giving row IDs -1, 0, 1 before wrapping.
		int cRowID = -buttonRows / 2;
		float xPos = 0;
		float yPos = 0;
		
		List<Transform> inserts = new List<Transform>();
		
		foreach(Transform child in buttonsGroup)
		{
			inserts.Add(child);
		}
		
		if(sortAscending)
		{
			inserts.Sort(delegate(Transform obj1, Transform obj2) {return obj1.gameObject.name.CompareTo(obj2.gameObject.name);});
		}
		else
		{
			inserts.Sort(delegate(Transform obj1, Transform obj2) {return obj2.gameObject.name.CompareTo(obj1.gameObject.name);});
		}
		
		float lastButtonSize = -1;
		
		foreach(Transform child in inserts)
		{
			float cButtonSize = buttonSize;
			
			if(lastButtonSize == -1)
				lastButtonSize = cButtonSize;
			
			if(!isVertical)
			{
				// Single row from left to right: index n is centred at buttonSize/2 +
				// n*(buttonSize+buttonPadding), e.g. 32, 106, 180 for size 64 and padding 10,
				// whatever buttonRows is.
				child.transform.localPosition = new Vector3((cButtonSize / 2) + (cButtonSize * cRow) + (buttonPadding * cRow), 0f, -1f);
			}
			else
			{
				float addOffset = 0f;
				
				if(buttonRows > 1)
				{
					// For two columns with size 64 and padding 10, cRowID -1 and 0 give x offsets
					// -42 and 42.
					addOffset = (cButtonSize + (buttonPadding * 2)) * cRowID + (cButtonSize / 2) + buttonPadding;
				}

				// Each group of buttonRows children forms one row, buttonSize + buttonPadding
				// lower than the last, starting buttonSize/2 below colliderSize/2; cRow /
				// buttonRows is already integer division.
				child.transform.localPosition = new Vector3(addOffset, colliderSize / 2  - cButtonSize / 2 - (cButtonSize * Mathf.Floor(cRow / buttonRows)) - (buttonPadding * Mathf.Floor(cRow / buttonRows)), -1f);
			}
				
			cRowID++;
			cRow++;
			
			// Wraps the column index after buttonRows values, so it cycles through buttonRows
			// values starting at -buttonRows / 2.
			if(cRowID >= -buttonRows / 2 + buttonRows)
				cRowID = -buttonRows / 2;
			
			lastButtonSize = cButtonSize;
		}

		UpdateButtonVisibility();
		UpdateClip();
	}
	
	/// <summary>
	/// Registers the exPlane on inTrans and on every descendant, depth first, so sprites nested
	/// inside a button are clipped too.
	/// </summary>
	public void AddToClipper(Transform inTrans, exClipping inClipper)
	{
		exPlane aPlane = inTrans.GetComponent<exPlane>();
		
		if(aPlane != null)
		{
			inClipper.AddPlane(aPlane);
		}
		
		foreach(Transform insertTransform in inTrans)
		{
			AddToClipper(insertTransform, inClipper);
		}
	}

	public void UpdateClip()
	{
		if(spriteClipper == null)		
			spriteClipper = GetComponent<SpriteClipper>();
		
		if(spriteClipper != null)
			spriteClipper.UpdateClipping(true);
		
		
		if(clipper == null)
			clipper = GetComponent<exClipping>();		
		
		
		if(clipper != null)
		{
			clipper.Clear();

			foreach(Transform child in buttonsGroup)
			{
				AddToClipper(child, clipper);
			}
		}
	}
	
	public void OnDisable()
	{
		TouchUnregister();
	}
	
	public override bool TouchPress()
	{
		StopMovement();
		
		return true;
	}
	
	public override void TouchDragStart()
	{
		lastFingerPos = GetTouchPos();
		
		Zone.instance.SelectTouchable(null);
	}
	
	public override void TouchDrag()
	{
		// Vertical deltas are inverted because the group's y is -internalPos, so a finger moving
		// up lowers internalPos and lifts the content.
		if(!isVertical)
			Drag(GetTouchPos().x - lastFingerPos.x);
		else
			Drag(lastFingerPos.y - GetTouchPos().y);
		
		lastFingerPos = GetTouchPos();
	}
	
	public override void TouchDragRelease(Vector2 inPos)
	{
		DragRelease();
	}
		
	public void StopMovement()
	{
		velocity = 0;
	}
	
	/// <summary>
	/// Content no longer than the collider, or a non-draggable scroller, ignores drags. The latest
	/// delta is kept as velocity and becomes the glide speed after release.
	/// </summary>
	public void Drag(float inAmount)
	{
		if(cButtonsSize < colliderSize || !draggable)
			return;

			dragging = true;
			

		velocity = inAmount;
			internalPos += inAmount;
	}
	
	public void DragRelease()
	{
		dragging = false;
	}
	
	/// <summary>
	/// Recomputed only when the child count changes. Deactivated children count too, and partial
	/// rows round up when buttonRows &gt; 1: 5 buttons in 2 columns with size 64 and padding 10
	/// give 3 * 74 = 222.
	/// </summary>
	public void UpdateButtonsWidth()
	{
		if(buttonsGroup.childCount != lastChildCount)
		{
			int extraRow = 0;
			
			if(buttonRows > 1 && buttonsGroup.childCount % buttonRows != 0)
				extraRow = 1;
			
			cButtonsSize = (buttonSize + buttonPadding) * ((int)(buttonsGroup.childCount / buttonRows) + extraRow);
			
			lastChildCount = buttonsGroup.childCount;
		}
	}
	
	public void ResetScrolling()
	{
		internalPos = buttonPadding;
		
		velocity = 0;
	}
	
	public void LateUpdate()
	{
		if(buttonsGroup.childCount == 0)
			return;
		
		UpdateButtonsWidth();
		
		if(!dragging)
		{
			// If menu is smaller than the collider size, snap back to top
			if(cButtonsSize <= colliderSize && internalPos != buttonPadding)
			{
				// Fitting content closes 1/buttonPadding of the remaining gap per frame, e.g.
				// padding 10 and internalPos 30 step to 28.
				internalPos += (buttonPadding - internalPos) / buttonPadding;
			}
			else if(cButtonsSize > colliderSize && internalPos < -cButtonsSize + colliderSize)
			{
				// Past the far end, positive velocity is motion back toward the range and is
				// damped by 0.65 per frame. Any other velocity is dropped and a spring of strength
				// 13 pulls internalPos to the limit. The branch below mirrors this at
				// buttonPadding.
				if(velocity > 0.1f)
				{
					velocity *= 0.65f;

					internalPos += velocity;
				}
				else
				{
					velocity = 0;
					
					internalPos = NGUIMath.SpringLerp(internalPos, -cButtonsSize + colliderSize, 13f, Time.deltaTime);
				}
			}
			else if(internalPos > buttonPadding)
			{
				if(velocity < -0.1f)
				{
					velocity *= 0.65f;
				
					internalPos += velocity;
				}
				else
				{
					velocity = 0;
	
					internalPos = NGUIMath.SpringLerp(internalPos, buttonPadding, 13f, Time.deltaTime);
				}
			}
			else
			{
				// Inside the range the released velocity keeps gliding, losing 10% per frame.
				velocity *= 0.9f;
				
				internalPos += velocity;
			}
		}

		// The displayed overshoot saturates. The overshoot is divided by rubberBandDistance and
		// capped at 1, then handed to Mathfx2.Sinerp together with the limit and the limit pushed
		// rubberBandDistance further. With 128, an overshoot of 64 gives 0.5, and 128 or more
		// gives 1.
		if(cButtonsSize > colliderSize && internalPos < -cButtonsSize + colliderSize)
		{
			float newPos = Mathf.Min((Mathf.Abs(-cButtonsSize + colliderSize - internalPos)) / rubberBandDistance, 1);			
			
			if(!isVertical)
			{
			buttonsGroup.localPosition = new Vector3((Mathfx2.Sinerp(-cButtonsSize + colliderSize, -cButtonsSize + colliderSize - rubberBandDistance, newPos) - colliderSize / 2), this.buttonsGroup.localPosition.y, this.buttonsGroup.localPosition.z);
			}
			else
			{
				buttonsGroup.localPosition = new Vector3(this.buttonsGroup.localPosition.x, (Mathfx2.Sinerp(-cButtonsSize + colliderSize, -cButtonsSize + colliderSize - rubberBandDistance, newPos) * -1), this.buttonsGroup.localPosition.z);
			}
		}
		else if(internalPos > buttonPadding)
		{
			float newPos = Mathf.Min((Mathf.Abs(internalPos - buttonPadding)) / rubberBandDistance, 1);
			
			if(!isVertical)
			{
			buttonsGroup.localPosition = new Vector3((Mathfx2.Sinerp(buttonPadding, buttonPadding + rubberBandDistance, newPos) - colliderSize / 2), this.buttonsGroup.localPosition.y, this.buttonsGroup.localPosition.z);
			}
			else
			{
				buttonsGroup.localPosition = new Vector3(this.buttonsGroup.localPosition.x, (Mathfx2.Sinerp(buttonPadding, buttonPadding + rubberBandDistance, newPos) * -1), this.buttonsGroup.localPosition.z);
			}
		}
		else
		{
			if(!isVertical)
				buttonsGroup.localPosition = new Vector3(internalPos - colliderSize / 2, this.buttonsGroup.localPosition.y, this.buttonsGroup.localPosition.z);
			else
				buttonsGroup.localPosition = new Vector3(this.buttonsGroup.localPosition.x, internalPos * -1, this.buttonsGroup.localPosition.z);
		}
		
		if(internalPos != lastInternalPos)
		{
			UpdateButtonVisibility();
			lastInternalPos = internalPos;
		}
	}
	
	/// <summary>
	/// Deepens the collider to 100 on z so Contains is not rejected on depth, and leaves it at 0.1
	/// afterwards. Each child is tested at the two points half a button before and after its centre
	/// along the axis.
	/// </summary>
	public void UpdateButtonVisibility()
	{
		boxCollider.size = new Vector3(boxCollider.size.x, boxCollider.size.y, 100f);
		
		for(int i = 0 ; i < buttonsGroup.childCount ; i++)
		{
			Transform child = buttonsGroup.GetChild(i);
			
			if(child.gameObject.active)
			{
				if(!isVertical)
				{
					if(!boxCollider.bounds.Contains(child.position - new Vector3(buttonSize / 2, 0f, 0f)))
					{
						if(!boxCollider.bounds.Contains(child.position + new Vector3(buttonSize / 2, 0f, 0f)))
						{
							child.gameObject.SetActiveRecursively(false);
						}
					}
				}
				else
				{
					// Vertically, the hiding test adds 48, so a button must pass 24 further beyond
					// the edge before it is hidden than it needs to be shown again.
					if(!boxCollider.bounds.Contains(child.position - new Vector3(0f, (buttonSize + 48f) / 2f, 0f)))
					{
						if(!boxCollider.bounds.Contains(child.position + new Vector3(0f, (buttonSize + 48f) / 2f, 0f)))
						{
							child.gameObject.SetActiveRecursively(false);
						}
					}
				}
			}
			else
			{
				if(!isVertical)
				{
					if(boxCollider.bounds.Contains(child.position - new Vector3(buttonSize / 2, 0f, 0f)) 
						|| boxCollider.bounds.Contains(child.position + new Vector3(buttonSize / 2, 0f, 0f)))
					{
						child.gameObject.SetActiveRecursively(true);
						
						// The scroll sound plays for each button that becomes active, including
						// ones revealed when RearrangeButtons runs.
						if(audioScroll != string.Empty)
						{
							AudioManager.PlaySound(audioScroll);
						}
					}
				}
				else
				{
					if(boxCollider.bounds.Contains(child.position - new Vector3(0f, buttonSize / 2, 0f)) 
						|| boxCollider.bounds.Contains(child.position + new Vector3(0f, buttonSize / 2, 0f)))
					{
						child.gameObject.SetActiveRecursively(true);
						
						if(audioScroll != string.Empty)
						{
							AudioManager.PlaySound(audioScroll);
						}
					}
				}
			}
		}
		
		boxCollider.size = new Vector3(boxCollider.size.x, boxCollider.size.y, 0.1f);
	}
}
