using UnityEngine;
using System;

/// <summary>
/// Base for objects that receive touch input from InputManager, registered under one named layer at
/// a time. Subclasses override the press, release, hold and drag hooks. registeredLayerName records
/// the registration, and an empty value means unregistered.
/// </summary>
public class Touchable : MonoBehaviour
{
    public bool touchUsingHUDCamera = true;
    private string registeredLayerName = string.Empty;
    [HideInInspector]
    public TouchableType touchableType = TouchableType.Box;
    public string usesTouchLayerName = "Furniture";
    public Camera touchCam;

    public bool touchWorldCollider = false;

    [HideInInspector]
    public Vector2 startTouchPos;

    [HideInInspector]
    public bool isDown;
    [HideInInspector]
    public float downTime;
	public bool draggable;
	public float timeBeforeDrag;
	public bool passThroughToWorldOnDrag;
	[HideInInspector]
	public bool isBeingDragged;
	[HideInInspector]
	public Vector2 lastPosition;

    [HideInInspector]
    public bool unregisterMe = false;

    public virtual bool TouchPress()
    {
        return false;
    }

    public virtual bool TouchRelease()
    {
        return false;
    }

    public virtual bool TouchHold()
    {
        return false;
    }

    public virtual void TouchDragStart()
    {
    }

    public virtual void TouchDrag()
    {
    }

    /// <summary>
    /// Overrides should call this so isBeingDragged is cleared.
    /// </summary>
    public virtual void TouchDragRelease(Vector2 inPos)
    {
		isBeingDragged = false;
    }

    public Vector2 GetTouchPos(bool inHUD = false)
    {
        return InputManager.GetTouchPos(inHUD);
    }

    public FingerGestures.FingerPhase GetTouchPhase()
    {
        return InputManager.GetTouchPhase();
    }

    public void TouchRegister(string inLayerName)
    {
        // A second registration is ignored until TouchUnregister clears the stored name.
        if (registeredLayerName == string.Empty)
        {
            registeredLayerName = inLayerName;
            if (MonoSingletonNoCreate<InputManager>.instance != null)
            {
                MonoSingletonNoCreate<InputManager>.instance.RegisterTouchable(inLayerName, this);
            }
        }
    }

    public void TouchUnregisterAndDestroy()
    {
        TouchUnregister();
        // The object is detached and deactivated at once and destroyed half a second later.
        transform.parent = null;
        gameObject.SetActiveRecursively(false);
        UnityEngine.Object.Destroy(gameObject, 0.5f);
    }

    public void TouchUnregisterAndDespawn(string inPoolName)
    {
        TouchUnregister();
        // Despawns to the named pool and reparents the object under that pool's group.
        PoolManager.Pools[inPoolName].Despawn(this.transform);
        transform.parent = PoolManager.Pools[inPoolName].group;
    }

    public void TouchUnregister()
    {
        if (MonoSingletonNoCreate<InputManager>.instance != null && registeredLayerName != string.Empty)
        {
            MonoSingletonNoCreate<InputManager>.instance.UnregisterTouchable(registeredLayerName, this);
            registeredLayerName = string.Empty;
        }
    }

    public virtual void OnDestroy()
    {
        // Unregistering is skipped while the application is closing.
        if (DataStateControl.applicationClosing == false)
        {
            TouchUnregister();
        }
    }
}
