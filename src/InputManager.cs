/*
 * Routes the first finger's touch each frame to registered Touchable objects or, when none claims
 * it, to panning the underground camera. Touchables register by layer name into
 * TouchableLayerDefs; InitFromSingleton turns each def's Unity layers into a raycast mask and
 * selects the Normal touch layer set, which decides which defs take part. LateUpdate walks the
 * active defs in list order, sends press, hold, release and drag-start events to the touchable
 * that claims the finger, and carries an ongoing drag or pan until the finger lifts. A lift
 * without pan movement goes to Zone.instance as a tap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// START HELPER CLASSES

[Serializable]
public class TouchableLayerDef
{
	public string name;
	public List<Touchable> touchables = new List<Touchable>();
	/// <summary>
	/// Unity layer indices combined into unityLayerMask at init; a touchable counts as hit only if
	/// the nearest hit on these layers is its own collider.
	/// </summary>
	public int[] unityLayers = null;
	[HideInInspector] public int unityLayerMask = 0;
}

[Serializable]
public class TouchLayerSet
{
	public string name;
	public string[] layerNames = null;
}

// END HELPER CLASSES

public class InputManager : MonoSingletonNoCreate<InputManager>
{
	#region Vars
	// STATIC VARIABLES
	public static int activeLayerMask = 0;
	
	// PUBLIC VARIABLES
	public Camera hud_Camera = null;
	public Camera main_Camera = null;
	/// <summary>
	/// Named groups of layer def names; the active set filters which TouchableLayerDefs LateUpdate
	/// considers.
	/// </summary>
	public List<TouchLayerSet> touchLayerSets;
	public List<TouchableLayerDef> touchableLayerDefs;
	/// <summary>
	/// Sized by touchableLayerNum at init, with touchableWorld placed in the last slot.
	/// </summary>
	public ArrayList[] touchableLayers;
	public bool blockAllTouches = false;
	public Touchable touchableWorld;

	// PRIVATE VARIABLES
	private int touchableLayerNum = 6; // Set this to the maximum number of items in the TouchableLayer system;
	private TouchLayerSet activeTouchLayerSet;
	/// <summary>
	/// While set, LateUpdate skips hit testing and feeds only this touchable until the finger ends.
	/// </summary>
	private Touchable draggingTouchable = null;
	/// <summary>
	/// Set when a touch lands on no touchable; cleared when all touches lift.
	/// </summary>
	public bool panning = false;
	/// <summary>
	/// Becomes true once a panning finger moves blockRadius pixels from where it began; before that
	/// the camera does not move.
	/// </summary>
	private bool panningMoved = false;
	
	private Vector2 startTouchPos = Vector2.zero;
	#endregion
	
	public override void InitFromSingleton()
	{	
		SetActiveTouchLayerSetWithName("Normal");
		
		int bitShiftCount = 0;
		foreach(TouchableLayerDef touchableLayerDef in touchableLayerDefs)
		{
			foreach(int i in touchableLayerDef.unityLayers)
			{
				if (bitShiftCount == 0)
				{
					// Each listed layer adds one bit, e.g. layers 8 and 9 give (1<<8)|(1<<9) =
					// 768.
					touchableLayerDef.unityLayerMask = (1 << i);
				}
				else
				{
					touchableLayerDef.unityLayerMask = touchableLayerDef.unityLayerMask | (1 << i);
				}
				
				++bitShiftCount;
			}
		}
		
		touchableLayers = new ArrayList[touchableLayerNum];
		
		for(int ii = 0;ii < touchableLayerNum;ii++)
		{
			touchableLayers[ii] = new ArrayList();
		}
		
		// Add the world touchable to the slot from the back
		touchableLayers[touchableLayerNum - 1].Add(touchableWorld);
	}
	
	public void SetActiveTouchLayerSetWithName(string inName)
	{
		foreach(TouchLayerSet touchLayerSet in touchLayerSets)
		{
			if (touchLayerSet.name == inName)
			{
				activeTouchLayerSet = touchLayerSet;
				return;
			}
		}
		
		// An unknown name logs and leaves the active set unchanged.
		Debug.LogError("InputManager: Can't find touch layer set with name: " + inName);
	}
	
	/*
	 * Returns the FingerPhase of the first finger.
	 */
	public static FingerGestures.FingerPhase GetTouchPhase()
	{
		return FingerGestures.GetFinger(0).Phase;
	}
	
	/**
	 * Returns the Vector2, the screen coordinate of where the first finger is touching
	 */
	public static Vector2 GetTouchPos(bool inHUD = false)
	{
		Vector2 pos;
		
		pos = FingerGestures.GetFinger(0).Position;
		if (inHUD)
		{
			// With inHUD the screen position is converted through the HUD camera at depth 0 and
			// returned as world x and y.
			Vector3 worldpos = MonoSingletonNoCreate<HUDCamera>.instance.myCam.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0));
			return (Vector2)worldpos;
		}
		
		return pos;
	}
	
	/**
	 * Returns true if the specified collider was touched by the specified finger
	 */
	public static bool TouchedCollider(int inID, Collider inCollider, Camera inCam, int inLayerMask = Physics.AllLayers)
	{
		// Return false early if there are no touches, or no camera to check against
		if (FingerGestures.Touches.Count == 0 || inCam == null)
		{
			return false;
		}

		FingerGestures.Finger finger = FingerGestures.GetFinger(inID);
		bool success = false;
		FingerGestures.FingerPhase phase = finger.Phase;
		
		// Only a finger still down can hit, and the first collider on the mask along the ray must
		// be inCollider itself, so anything nearer on those layers blocks the touch.
		if (phase != FingerGestures.FingerPhase.Ended && phase != FingerGestures.FingerPhase.None)
		{
			Vector2 pos = finger.Position;
			Ray ray = inCam.ScreenPointToRay(pos);
		
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, inLayerMask))
			{
				if (hit.collider == inCollider)
				{
					success = true;
				}
			}
		}
		
		return success;
	}
	
	#region Update
	// Sets the draggingTouchable, and if something is pressed the responder's called
	public void LateUpdate()
	{
		// Quit the application when the back key is pressed
		if (Input.GetKeyDown(KeyCode.Escape) == true)
		{
			Application.Quit();
		}

		if (blockAllTouches == true)
		{
			return;
		}

		// Screen-pixel dead zone: movement below this counts as holding still for drag timing and
		// panning.
		float blockRadius = 50;
		FingerGestures.Finger finger = FingerGestures.GetFinger(0);
		FingerGestures.FingerPhase fingerPhase = finger.Phase;
		
		if (fingerPhase == FingerGestures.FingerPhase.Began)
		{
			// Kept for the panning test below; touchables store their own start position on press.
			startTouchPos = finger.Position;
		}

		Vector2 fingerPos = finger.Position;
		// if you're not dragging something
		if (draggingTouchable == null && panning == false && fingerPhase != FingerGestures.FingerPhase.None)
		{
			bool drag_handled = false;
			
			foreach(TouchableLayerDef touchableLayerDef in touchableLayerDefs)
			{	
				bool isActiveLayer = false;
				foreach(string layerName in activeTouchLayerSet.layerNames)
				{
					if (layerName == touchableLayerDef.name)
					{
						isActiveLayer = true;
					}
				}
				
				if (!isActiveLayer)
				{
					continue;
				}
				
				if (drag_handled == true)
				{
					break;
				}
				
				// Iterates a copy so callbacks may register or unregister touchables without
				// breaking the enumeration.
				List<Touchable> copyTouchables = new List<Touchable>(touchableLayerDef.touchables);

				
				foreach(Touchable touchable in copyTouchables)
				{
					// Without its own camera a touchable is ray-tested through the HUD or
					// underground camera.
					Camera cam = touchable.touchCam;
					if (cam == null)
					{
						if (touchable.touchUsingHUDCamera)
						{
							cam = hud_Camera;
						}
						else
						{
							cam = Camera_Underground.instance.cam;
						}
					}

					// A touchable already pressed keeps receiving events even after the finger
					// leaves its collider; an unpressed one needs a hit this frame.
					if ((draggingTouchable == null && touchable.isDown) ||
						(draggingTouchable == null && !touchable.isDown && FingerGestures.Touches.Count != 0 &&
						 TouchedCollider(0, touchable.collider, cam, touchableLayerDef.unityLayerMask)))
					{
						// A press only starts on the Began frame; sliding onto a touchable later
						// does not press it.
						if (!touchable.isDown && fingerPhase == FingerGestures.FingerPhase.Began)
						{
							touchable.isDown = true;
							touchable.downTime = 0;
							touchable.startTouchPos = fingerPos;
							touchable.TouchPress();
							drag_handled = true;
							break;
						}

						if (touchable.isDown)
						{
							if (fingerPhase == FingerGestures.FingerPhase.Ended)
							{
								touchable.isDown = false;
								touchable.TouchRelease();
								drag_handled = true;
								break;
							}
							
							// if the touchable is draggable and we have moved over the deadzone start dragging
							if (touchable.draggable)
							{
								// With timeBeforeDrag 0, dragging starts once the finger moves
								// blockRadius pixels; with a positive time it starts after holding
								// that long within blockRadius. E.g. timeBeforeDrag 0.5 with 3
								// pixels of movement after 0.6 s starts a drag.
								if ((touchable.timeBeforeDrag == 0 && Vector2.Distance(touchable.startTouchPos, fingerPos) >= blockRadius) ||
									(touchable.timeBeforeDrag > 0 && touchable.downTime >= touchable.timeBeforeDrag && Vector2.Distance(touchable.startTouchPos, fingerPos) < blockRadius))
								{
									draggingTouchable = touchable;
									
									touchable.isBeingDragged = true;
									touchable.TouchDragStart();
									drag_handled = true;
									break;
								}
							}
							
							// For a timed drag, moving 5 pixels or more before the hold time
							// elapses clears isDown, so the press no longer counts.
							if (touchable.draggable && touchable.timeBeforeDrag > 0 && Vector2.Distance(touchable.startTouchPos, fingerPos) >= 5f && touchable.downTime < touchable.timeBeforeDrag)
							{
								touchable.isDown = false;
								drag_handled = true;
							}
							else if (touchable.passThroughToWorldOnDrag && Vector2.Distance(touchable.startTouchPos, fingerPos) >= blockRadius)
							{
								// A pass-through touchable lets go of its press once the finger
								// moves blockRadius pixels.
								touchable.isDown = false;
								drag_handled = true;
								break;
							}
							
							touchable.downTime += Time.deltaTime;
							touchable.TouchHold();
							drag_handled = true;
						}
					}
					else if (touchable.isDown)
					{
						touchable.isDown = false;
					}
				}
			}

			if (Camera_Underground.instance != null && drag_handled == false && FingerGestures.Touches.Count != 0)
			{
				// Nothing claimed the finger, so the touch becomes a camera pan until all touches
				// lift.
				panning = true;
				panningMoved = false;
			}
		}
		else if (draggingTouchable != null)
		{
			if (fingerPhase == FingerGestures.FingerPhase.Ended)
			{
				// The drag ends only on the Ended phase, with the release position passed before
				// the touchable is cleared.
				draggingTouchable.TouchDragRelease(finger.Position);
				draggingTouchable.isDown = false;
				draggingTouchable = null;
			}
			else
			{
				draggingTouchable.TouchDrag();
			}
		}

		if (!Camera_Underground.NullOrNotInitted())
		{
			if (panning)
			{
				if (FingerGestures.Touches.Count == 0)
				{
					panning = false;
					// A pan that never passed the dead zone counts as a tap on the world zone.
					if (!panningMoved)
					{
						Zone.instance.TouchRelease();				
					}
				}
				else
				{
					if (InputManager.GetTouchPhase() == FingerGestures.FingerPhase.Moved && Vector2.Distance(startTouchPos, fingerPos) >= blockRadius)
					{
						panningMoved = true;	
					}
					
					if (panningMoved)
					{
						Camera_Underground.instance.TouchUpdate();
					}
				}
			}
			else
			{
				// When not panning, the camera's touch state is reset each frame.
				Camera_Underground.instance.TouchReset();
			}
		}
	}
	#endregion

	#region Touchables
	public TouchableLayerDef GetTouchableLayerDef(string inName)
	{
		foreach(TouchableLayerDef touchableLayerDef in touchableLayerDefs)
		{
			if (touchableLayerDef.name == inName)
			{
				return touchableLayerDef;
			}
		}
		
		return null;
	}
	
	public void RegisterTouchable(string inLayerName, Touchable inTouchable)
	{
		TouchableLayerDef container = GetTouchableLayerDef(inLayerName);
		
		if (container != null)
		{
			// Registering under an unknown layer name is ignored without a log, unlike
			// unregistering.
			container.touchables.Add(inTouchable);
		}
	}
	
	public void UnregisterTouchable(string inLayerName, Touchable inTouchable)
	{
		TouchableLayerDef container = GetTouchableLayerDef(inLayerName);
		
		if (container != null)
		{
			container.touchables.Remove(inTouchable);
		}
		else
		{
			Debug.LogError("Failed unregister touchable " + inLayerName + ":" + inTouchable.gameObject.name);
		}
	}
	#endregion
}
