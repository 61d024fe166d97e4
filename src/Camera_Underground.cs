/*
 * Drives the main world camera. It pans the parent transform each frame, either from a decaying
 * velocity set by finger drags and screen-edge drags, or by easing toward a target set by game
 * code. It zooms by moving the parent along z between a near and a far limit. Update then clamps
 * the view inside the min/max bounds, reports changes of the top visible row to the grid selection
 * manager, and switches surface art, seasonal art and lava on or off by how far down the view is.
 * Nothing in Update runs until init has been called once.
 */
using UnityEngine;
using System;

public class Camera_Underground : MonoSingletonNoCreate<Camera_Underground>
{
	#region Exposed Interface

	/// <summary>
	/// Row index that Update derives from the top edge of the view. init resets it to 0 so that the
	/// next Update reports a fresh row to the grid.
	/// </summary>
	public int TopVisibleLayerId
	{
		get
		{
			return topVisibleLayerId;
		}
	}
	#endregion

	#region Camera Vars
	/// <summary>
	/// Moved for both panning and zooming. Its z is kept at the negated zoom distance, and the
	/// screen and viewport conversions below use -z as the depth.
	/// </summary>
	public Transform parentTransform;
	public Camera cam;
	public Transform camTrans;
	public Transform listenerTrans;
	
	/// <summary>
	/// While gameControlled is true, Update eases the parent toward gameControlledPos instead of
	/// applying velocity. The flags below set the ease speed, whether control ends on arrival
	/// within 0.1 units, and whether the bounds clamp still applies.
	/// </summary>
	public bool gameControlled = false;
	public Vector3 gameControlledPos = Vector3.zero;
	public float gameControlledSpeedMult = 1f;
	public bool releaseGameControlWhenDone = false;
	public bool gameControlledRespectsLimits = false;
	
	private bool initted = false;
	private int topVisibleLayerId = 0;
	
	public Vector3 startPanPos = Vector3.zero;
	private float cPanTime = 0f;
	public float totalPanTime = 5f;
	
	/// <summary>
	/// Recomputed from cam on every Update once init has run.
	/// </summary>
	public Plane[] planes;
	
	/// <summary>
	/// Horizontal world bounds for the view edges. Update moves the parent when the left edge goes
	/// below minX or the right edge goes past maxX.
	/// </summary>
	public float minX = -9.5f;
	public float maxX = 7.5f;
	// bottom
	public float maxY = -10;
	public Transform artTopLevelObject;
	
	public Transform seasonalTopLevelObject;
	
	public Transform lavaObject;
	
	/// <summary>
	/// The bottom edge of the view may not rise above minY or sink below maxY, so with the defaults
	/// it stays between -10 and 0.
	/// </summary>
	public float minY = 0f;
    
    /// <summary>
    /// Positive distances that Zoom clamps zoomDistance between. InitFromSingleton overwrites these
    /// defaults.
    /// </summary>
    public float zoomNearLimit = 1f;
    public float zoomFarLimit = 4f;
	public float orthoSize = 6f;
    
    /// <summary>
    /// init replaces this starting value through SetZoomDistance. From then on the parent z is kept
    /// at -zoomDistance.
    /// </summary>
    public float zoomDistance = -4f;
	
	/// <summary>
	/// Width in pixels of the band along each screen edge that triggers border dragging.
	/// </summary>
	public float dragBorderSize = 50;
	
	/// <summary>
	/// World units added to the parent per frame, not scaled by deltaTime. Update multiplies it by
	/// 0.9 each frame while not game controlled, so a released drag coasts to a stop.
	/// </summary>
	public Vector2 velocity = Vector2.zero;
	#endregion

	#region Monobehaviour Functions
	/// <summary>
	/// Whichever branch runs, the assignments after the if/else decide the final values: ortho size
	/// 4, near limit 2, far limit 6.
	/// </summary>
	public override void InitFromSingleton()
	{
		if (!MonoSingletonNoCreate<PlatformManager>.instance.isTablet)
		{
			zoomFarLimit = 10f;
			zoomNearLimit = 2f;
			orthoSize = 3f;
		}
		else
		{
			zoomFarLimit = 10f;
		}		
		
		// android is shaking if cam is smaller than 4
		orthoSize = 4f;
		
		zoomNearLimit = 2f;
		zoomFarLimit = 6f;
	}
	// this function is called after view and model are init.
	// we set up camera poisiton here
	// this instance should be instantiated so that callback do not need to check null
	public void init(Action callBack)
	{
		// Saved position and zoom are restored only on the first call. Later calls only reset the
		// visible row and invoke the callback.
		if (!initted)
		{						
			// The saved x/y replace the parent's x/y. z is left for SetZoomDistance to set.
			if (GameStateDataControl.instance.dataManager.voItems.gameCamera != null && GameStateDataControl.instance.dataManager.voItems.gameCamera.position != null)
			{
				parentTransform.position = new Vector3(GameStateDataControl.instance.dataManager.voItems.gameCamera.position.x, 
					GameStateDataControl.instance.dataManager.voItems.gameCamera.position.y, parentTransform.position.z);
			}
			
			if (GameStateDataControl.instance.dataManager.voItems.gameCamera != null)
			{
				// The saved zoom is capped at zoomFarLimit. Without saved camera data the camera
				// starts fully zoomed out.
				SetZoomDistance(Mathf.Min(
					GameStateDataControl.instance.dataManager.voItems.gameCamera.zoom
					, zoomFarLimit));
			}
			else
			{
				SetZoomDistance(zoomFarLimit);
			}
			
			initted = true;
		}
		
		// reset this since we will need to refresh the lastVisible layers
		topVisibleLayerId = 0;		
		
		// Runs on every call, including calls after the first.
		callBack();
	}
	
	/// <summary>
	/// Turning the mode on applies orthoSize, which InitFromSingleton sets to 4.
	/// </summary>
	public void SetOrthoMode(bool inEnable)
	{
		if (inEnable)
		{
			cam.orthographic = true;
			cam.orthographicSize = orthoSize;
		}
		else
		{
			cam.orthographic = false;	
		}
	}
	
	/// <summary>
	/// True when the screen point lies within dragBorderSize pixels of any edge. For example, on a
	/// 1024-pixel-wide camera with border 50, an x of 980 or of 30 both count.
	/// </summary>
	public bool IsInDragBorder(Vector2 inPos)
	{
		if (inPos.x >= cam.pixelWidth - dragBorderSize || inPos.x <= dragBorderSize || 
			inPos.y >= cam.pixelHeight - dragBorderSize || inPos.y <= dragBorderSize)
		{
			return true;
		}
		return false;
	}	
	
	/// <summary>
	/// Pushes velocity toward the touched edge at 4 units per second, capped at 0.15 per frame. At
	/// 60 fps each frame adds about 0.067, so the cap is reached on the third frame. The x and y
	/// axes are handled independently, so a corner touch pans diagonally.
	/// </summary>
	public void ProcessBorderDrag(Vector2 inPos)
	{				
		if (inPos.x >= cam.pixelWidth - dragBorderSize)
		{
			velocity.x = Mathf.Min(velocity.x + ( 4 * Time.deltaTime), 0.15f);
		}
		else if (inPos.x <= dragBorderSize)
		{
			velocity.x = Mathf.Max(velocity.x + (-4 * Time.deltaTime), -0.15f);
		}
		
		if (inPos.y >= cam.pixelHeight - dragBorderSize)
		{
			velocity.y = Mathf.Min(velocity.y + ( 4 * Time.deltaTime), 0.15f);
		}
		else if (inPos.y <= dragBorderSize)
		{
			velocity.y = Mathf.Max(velocity.y + (-4 * Time.deltaTime), -0.15f);
		}
	}	
	#endregion
	
	#region Pinch
		#region BINGO PINCH
		#region MORE TO INTEGRATE

	public void PinchRelease()
	{
		zooming = false;
	}
	
	public void PinchStart()
	{            
		zooming = false;
	}
	
	/// <summary>
	/// Turns a pixel change in finger spacing into zoom distance. For example, fingers spreading by
	/// 50 pixels give a delta of -50 after the sign flip and a zoom of -1.0, which moves the camera
	/// nearer.
	/// </summary>
	const float pinchMultiplier = 0.02f;
	float pinchDelta; 
	/// <summary>
	/// Null until the first moved frame of a pinch. TouchReset and TouchUpdate clear it when the
	/// pinch ends, so a new pinch measures from its own start.
	/// </summary>
	float? lastTouchDistance;
	bool zooming;

	/// <summary>
	/// Ignored until the main tutorial is complete. It reads touches 0 and 1, and TouchUpdate only
	/// calls it when exactly two touches are down.
	/// </summary>
	public void PinchUpdate()
	{
		if (!MonoSingleton<TutorialManager>.instance.IsMainTutorialCompleted())
		{
			return;
		}
		
		
		// fuck it, we only have two fingers
		velocity = Vector2.zero;
		// Velocity is cleared above so that a pinch does not also keep the view drifting.
		Touch Finger0 = Input.GetTouch(0);
		Touch Finger1 = Input.GetTouch(1);
		Vector3 Finger0Pos = new Vector3(Finger0.position.x, Finger0.position.y, 0);
		Vector3 Finger1Pos = new Vector3(Finger1.position.x, Finger1.position.y, 0);
		float f0f1Dist = Vector3.Distance(Finger0.position, Finger1.position);
		Vector2 midFinger = (Finger0Pos + Finger1Pos) / 2;
		
		if (Finger0.phase == TouchPhase.Moved || Finger1.phase == TouchPhase.Moved)
		{
			if (lastTouchDistance != null)
			{
				pinchDelta = f0f1Dist - (float)lastTouchDistance;
			}
			
			lastTouchDistance = f0f1Dist;
			
			if (!zooming)
			{
				zooming = true;
			}
			
			// The sign flip makes spreading fingers, a positive change, shrink zoomDistance and so
			// zoom in.
			pinchDelta *= -1;
			
			// Changes of one pixel or less produce no zoom.
			if (Mathf.Abs(pinchDelta) > 1)
			{
				Zoom(midFinger, pinchDelta * pinchMultiplier);
			}
		}
	}
		#endregion
	
	// zoom in or out centered on scren position
	public void Zoom(Vector2 inCenter, float inAmount)
	{
		// A zero amount returns before any repositioning.
		if (inAmount == 0f)
		{
			return;
		}
		
		// The world point under inCenter is sampled before and after the distance changes, and the
		// parent is shifted by the difference, so that point stays under the fingers.
		Vector3 beforeZoom = cam.ScreenToWorldPoint(new Vector3(inCenter.x, inCenter.y, zoomDistance * -1));
		
		zoomDistance += inAmount;
		
		// The result always lies within [zoomNearLimit, zoomFarLimit].
		if (zoomDistance < zoomNearLimit)
		{
			zoomDistance = zoomNearLimit;
		}
		else if (zoomDistance > zoomFarLimit)
		{
			zoomDistance = zoomFarLimit;
		}
		
		Vector3 afterZoom = cam.ScreenToWorldPoint(new Vector3(inCenter.x, inCenter.y, zoomDistance * -1));
		
		// z becomes -zoomDistance; for example, a distance of 4 puts the parent at z = -4.
		parentTransform.position = new Vector3(parentTransform.position.x + (afterZoom.x - beforeZoom.x), parentTransform.position.y + (afterZoom.y - beforeZoom.y), zoomDistance * -1);	
	}
	
	// zoom in or out centered on scren position
	public void SetZoomDistance(float inDistance)
	{
		// Uses the same before/after shift as Zoom, but applies inDistance without clamping it to
		// the near and far limits.
		Vector3 beforeZoom = cam.ScreenToWorldPoint(new Vector3(parentTransform.position.x, parentTransform.position.y, zoomDistance * -1));
		
		zoomDistance = inDistance;
		
		Vector3 afterZoom = cam.ScreenToWorldPoint(new Vector3(parentTransform.position.x, parentTransform.position.y, zoomDistance * -1));
		
		parentTransform.position = new Vector3(parentTransform.position.x + (afterZoom.x - beforeZoom.x), parentTransform.position.y + (afterZoom.y - beforeZoom.y), zoomDistance * -1);	
	}
		#endregion
	#endregion

	#region Game Controls
	/// <summary>
	/// Hands the camera over to Update's easing. With inInstantSnap the parent jumps to inPos at
	/// once; otherwise it eases there at a rate scaled by inSpeedMult. inPos.z is the parent z,
	/// that is, the negated zoom distance.
	/// </summary>
	public void SetGameControlledPosition(Vector3 inPos, bool inInstantSnap = true, bool inReleaseWhenDone = false, float inSpeedMult = 1f, bool inGameControlledRespectsLimits = false)
	{
		gameControlled = true;
		gameControlledSpeedMult = inSpeedMult;
		releaseGameControlWhenDone = inReleaseWhenDone;
		gameControlledRespectsLimits = inGameControlledRespectsLimits;
		gameControlledPos = inPos;
		startPanPos = parentTransform.position;
		cPanTime = 0f;
		
		if (inInstantSnap)
		{
			parentTransform.position = new Vector3(inPos.x, inPos.y, inPos.z);
		}
	}
	
	/// <summary>
	/// Returns the camera to velocity-driven panning and unconditional clamping on the next Update.
	/// </summary>
	public void ReleaseGameControl()
	{
		gameControlled = false;
	}
	#endregion
	
	#region Update
	void Update()
	{
		if (!initted)
		{
			return;
		}
		planes = GeometryUtility.CalculateFrustumPlanes(cam);
		// Captured before this frame's movement and clamping. The clamp step compares against it
		// to decide whether game control has stalled.
		Vector2 beforeLimitPos = new Vector2(parentTransform.position.x, parentTransform.position.y);		
		
		// The audio listener follows the camera's x/y at a fixed z of 1.5.
		listenerTrans.position = new Vector3(beforeLimitPos.x, beforeLimitPos.y, 1.5f);
		
		if(!gameControlled)
		{
			// Free panning: velocity is added once per frame.
			parentTransform.position = new Vector3(parentTransform.position.x + velocity.x, parentTransform.position.y + velocity.y, 
				parentTransform.position.z);
		}
		else if(parentTransform.position.x != gameControlledPos.x || 
				parentTransform.position.y != gameControlledPos.y || 
				parentTransform.position.z != gameControlledPos.z )
		{
			float distX = gameControlledPos.x - parentTransform.position.x;
			float distY = gameControlledPos.y - parentTransform.position.y;
			float distZ = gameControlledPos.z - parentTransform.position.z;
			
			// Each frame covers 2 × speed multiplier × deltaTime of the remaining distance, which
			// gives an exponential ease. For example, 10 units away at 60 fps with multiplier 1,
			// the camera moves about 0.33 units.
			float moveX = distX * Time.deltaTime * 2f * gameControlledSpeedMult;
			float moveY = distY * Time.deltaTime * 2f * gameControlledSpeedMult;
			float moveZ = distZ * Time.deltaTime * 2f * gameControlledSpeedMult;
			
			
			float preMoveX = moveX;
			float preMoveY = moveY;
			float preMoveZ = moveZ;
			
			// this is to prevent camera moving back and forth
			if (Math.Abs(moveX) > Math.Abs(distX))
			{
				// For example, with speed multiplier 5 and a 0.1-second frame the factor is
				// exactly 1.0. Any larger factor is cut back so the camera lands on the target.
				moveX = distX;
			}
			
			if (Math.Abs(moveY) > Math.Abs(distY))
			{
				moveY = distY;
			}
			
			if (Math.Abs(moveZ) > Math.Abs(distZ))
			{
				moveZ = distZ;
			}
			
			// after move pos
			parentTransform.position = new Vector3(parentTransform.position.x  + moveX, parentTransform.position.y + moveY, parentTransform.position.z + moveZ);
			// release 
			if (releaseGameControlWhenDone && Vector3.Distance(parentTransform.position,gameControlledPos) <= 0.1f)
			{
				// Released here only when releaseGameControlWhenDone was set. Otherwise control
				// lasts until ReleaseGameControl or the limit check below.
				gameControlled = false;
			}
		}
		
		
		
		
		
		// View corners on the world plane at depth -parent z, used for the row, bounds and art
		// checks.
		Vector3 topLeft = cam.ViewportToWorldPoint(new Vector3(0,1, parentTransform.position.z * -1));
		Vector3 bottomRight = cam.ViewportToWorldPoint(new Vector3(1, 0, parentTransform.position.z * -1));
		
		int lVisibleId = topVisibleLayerId;
		// The top edge is rounded to the nearest row; for example, a topLeft.y of -3.4 gives
		// floor(-2.9) = -3.
		int newVisibleId = (int)Mathf.Floor(topLeft.y + 0.5f);
		
		// grid			
		if (lVisibleId != newVisibleId && SceneControl.gameFullyLoaded == true)
		{			
			// Until the scene is fully loaded, the stored row is left unchanged, so the change is
			// still reported on a later frame.
			topVisibleLayerId = newVisibleId;
			MonoSingleton<GridSelectManager>.instance.UpdateGridLocation(topVisibleLayerId,lVisibleId);
		}
		
		// Block camera's location based on the corners of the camera		
		if(!gameControlled || (gameControlled && gameControlledRespectsLimits == true))
		{
			// Clamp on the Top and Bottom
			float viewHeight = topLeft.y - bottomRight.y;
			// viewWidth comes out negative (left minus right), so minX - viewWidth/2 centres the
			// parent half a view to the right of minX and puts the left edge on the bound. For
			// example, minX -9.5 with a view 8 units wide gives a centre of -5.5.
			float viewWidth = topLeft.x - bottomRight.x;
			
			if (topLeft.x < minX)
			{			
				parentTransform.position = new Vector3(minX - (viewWidth/2), parentTransform.position.y, parentTransform.position.z);			
			}
			else if (bottomRight.x > maxX)
			{
				parentTransform.position = new Vector3(maxX + (viewWidth/2), parentTransform.position.y, parentTransform.position.z);
			}
			
			if (bottomRight.y > minY)
			{				
				// Pins the bottom edge to the bound; for example, a view height of 6 against maxY
				// -10 gives a centre y of -7.
				parentTransform.position = new Vector3(parentTransform.position.x, minY + (viewHeight/2), parentTransform.position.z);
			}
			else if (bottomRight.y < maxY)
			{
				parentTransform.position = new Vector3(parentTransform.position.x, maxY + (viewHeight/2), parentTransform.position.z);
			}
			
			//set cam controlled flags off when controlled and limits hit
			if (gameControlled)
			{
				Vector3  hitLimitPosV3 =  new Vector3(parentTransform.position.x, parentTransform.position.y, parentTransform.position.z);
				Vector2 hitLimitPos = new Vector2(hitLimitPosV3.x, hitLimitPosV3.y);
				// If the parent ends the frame within 0.1 units of where it began, game control
				// ends. This happens when the bounds block the move or the ease has nearly
				// arrived.
				if (Vector2.Distance(hitLimitPos,beforeLimitPos) <= 0.1f)
				{
					gameControlled = false;
				}
			}
		}
		
		// display art if above a certain line so we don't take too many memery / draw calls
		if (parentTransform.position.y >= 0f)
		{
			// The above-ground flag follows the parent's y against 0 on every frame.
			HUDManager.instance.SetAboveGround(true);
		}
		else
		{
			HUDManager.instance.SetAboveGround(false);
		}
		
		// Surface art is shown while the top edge is at or above y -1.3. Activation, and the plant
		// patch updates that go with it, happen only on the frame the state flips.
		if (topLeft.y >= -1.3f)
		{						
			if (!artTopLevelObject.gameObject.active)
			{																						
				artTopLevelObject.gameObject.SetActiveRecursively(true);
				
				// show all chopped grass on the layers
				foreach(PlantPatch patch in PlayerData.instance.plantPatches)
				{
					patch.SetOnCamera(true);
				}
			}
			
			if (seasonalTopLevelObject != null)
			{
				if (!seasonalTopLevelObject.gameObject.active)
				{
					seasonalTopLevelObject.gameObject.SetActiveRecursively(true);
				}
			}
			
		}		
		else
		{									
			if (artTopLevelObject.gameObject.active)
			{																				
				artTopLevelObject.gameObject.SetActiveRecursively(false);
				
				// hide all chopped grass from the layers
				foreach(PlantPatch patch in PlayerData.instance.plantPatches)
				{
					patch.SetOnCamera(false);
				}
				
				// need to Hide "Seeds" because they are not rearrangeable now
				Popup_ModeBar_Inventory s= (Popup_ModeBar_Inventory)HUDManager.instance.GetPopupPrefabWithName("ModeBar_Furniture");
				
				if (s.shown)
				{
					if (s.managerOption == "SeedPacket")
					{
						s.Hide();
					}
				}
			}
			
			if (seasonalTopLevelObject != null)
			{
				if (seasonalTopLevelObject.gameObject.active)
				{
					seasonalTopLevelObject.gameObject.SetActiveRecursively(false);
				}
			}
		}
		
		if (lavaObject != null)
		{
			// Lava is switched only when the quality level is above 0, and shows once the bottom
			// edge is at or below y -40. At quality 0 its active state is left as it is.
			if ((int)MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel > 0)
			{
				if (bottomRight.y <= (-40)) 
				{																			
					if (!lavaObject.gameObject.active)
					{																						
						lavaObject.gameObject.SetActiveRecursively(true);					
					}
				}		
				else
				{									
					if (lavaObject.gameObject.active)
					{																				
						lavaObject.gameObject.SetActiveRecursively(false);					
					}
				}
			}
		}
		
		if (!gameControlled)
		{
			// Coasting decay: a velocity of 0.15 falls below 0.01 after about 26 frames.
			velocity = velocity * 0.9f;
		}
	}
	#endregion
	
	#region Touch
	public void TouchRelease()
	{	
	}

	/// <summary>
	/// Ends any two-finger state so that the next pinch starts without a stored distance.
	/// </summary>
	public void TouchReset()
	{
		twoFingers = false;
		lastTouchDistance = null;		
	}
		#region Multitouch scroll
		bool twoFingers = false;
		bool lastWasTwoFingers = false;
		/// <summary>
		/// Called per input frame. Two touches go to PinchUpdate, and any other count clears the
		/// pinch distance. In both cases the loop below can still set pan velocity from a moving
		/// finger.
		/// </summary>
		public void TouchUpdate()
		{			
			lastWasTwoFingers = twoFingers;
			if (Input.touchCount == 2)
			{
				twoFingers = true;
				PinchUpdate();
			}
			else
			{
				twoFingers = false;
				lastTouchDistance = null;
			}
				
				Vector2 zeroPosition = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth / 2, cam.pixelHeight / 2, parentTransform.position.z * -1));
				Vector2 topRight = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth, cam.pixelHeight, parentTransform.position.z * -1));
				Vector2 truePositionDistance = zeroPosition - topRight;
				truePositionDistance.x = Mathf.Abs(truePositionDistance.x);
				truePositionDistance.y = Mathf.Abs(truePositionDistance.y);
				
				// World units per screen pixel at the current depth: half the view width in world
				// units divided by half the screen width. For example, 4 world units over 512
				// pixels gives about 0.0078.
				float truePositionMultiplier = truePositionDistance.x / (cam.pixelWidth / 2);
				
				for (int j = 0; j < FingerGestures.Instance.MaxFingers; j++)
		    	{		        
					FingerGestures.Finger finger = FingerGestures.GetFinger(j);
					
					FingerGestures.FingerPhase phase = finger.Phase;    // light-weight operation! no construction.
		        	
					if (j == 0)
					{
						// A single finger that has just touched down or is holding still stops the
						// camera's coasting.
						if (phase == FingerGestures.FingerPhase.Stationary ||
							phase == FingerGestures.FingerPhase.Began)
						{
							// stop the velocity when the touch begins or holds still.
							if (FingerGestures.Touches.Count == 1)
							{
								velocity = new Vector2(0,0);
							}
						}
					}										
		        	// Check if this finger is moving => a drag is going on
					if (phase == FingerGestures.FingerPhase.Moved)
		        	{	
						// A drag sets velocity directly to the finger's pixel delta, negated and
						// scaled to world units, so the world follows the finger. The first moving
						// finger wins and the loop stops.
						Vector2 delta = finger.DeltaPosition;
						delta *= -1;
						delta *= truePositionMultiplier;						
						velocity = delta;
						break;
		        	}		        	
				}					
		}
		#endregion
	#endregion
}
