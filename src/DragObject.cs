using UnityEngine;

/// <summary>
/// An inventory item dragged out into the world; the subclasses move it and drop it. An item
/// that cannot stay goes back to the inventory.
/// </summary>
public class DragObject : Touchable
{
	public InventoryItemDef itemDef;
	public int guid = -1;
	public Zone zone;
	public bool wasReleasedFromInventory = false;

	private bool _returnedToInventory = false;

	// Placed in the world: touchable from the first frame (Furniture's camera check only registers
	// a piece again after it has left the view). One without a collider of its own, as the bunny,
	// is touched through a child's DragToParentCollider instead.
	public virtual void Start()
	{
		if (collider != null)
		{
			TouchRegister(usesTouchLayerName);
		}
	}

	public virtual void Init(int inGuid = -1)
	{
		zone = Zone.instance;
		if (inGuid >= 1)
		{
			guid = inGuid;
		}
	}

	public virtual void EnableTouch()
	{
		TouchRegister(usesTouchLayerName);
	}

	public virtual void DisableTouch()
	{
		TouchUnregister();
	}

	public override bool TouchRelease()
	{
		(zone != null ? zone : Zone.instance).SelectTouchable(this);
		return true;
	}

	public override void TouchDragStart()
	{
		isBeingDragged = true;
	}

	public virtual void ReturnToInventory(bool inWasError = false)
	{
		if (_returnedToInventory)
		{
			return;
		}
		_returnedToInventory = true;

		if (itemDef != null)
		{
			PlayerData.instance.AddInventoryItemWithDefID(itemDef.defID, true, guid);
		}
		TouchUnregister();
		Destroy(gameObject);
	}
}
