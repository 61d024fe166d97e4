/*
 * Keeps a registry of Furniture objects and spreads their per-frame upkeep over several frames.
 * Register and Unregister maintain the full list plus a separate list of mines. FixedUpdate ticks
 * every mover on each physics step. Update ticks every mine each frame, then walks a window of the
 * main list that resumes from lastUpdatedIndex. For each item it visits, it refreshes interaction
 * state, cached position and bounds, shadows and tiles. On frames when the camera moved it also
 * updates visibility, which toggles touch and, at low quality, physics. Items whose bounds center
 * sits on an unsupported tile are returned to inventory. Update does nothing until the
 * Camera_Underground singleton exists and is initialised.
 */
using UnityEngine;
using System.Collections.Generic;

// Optimizes Furniture on Camera
public class FurnitureControl : MonoSingletonNoCreate<FurnitureControl>
{
    private bool _initted = false;
    public Transform furnitureGroup;
    /// <summary>
    /// Every registered item, in registration order. Update's rolling window indexes into this
    /// list, so a removal shifts which item comes next.
    /// </summary>
    public List<Furniture> furnitureList = new List<Furniture>();
    /// <summary>
    /// Items whose isAMine was true when they registered. These are ticked every frame, outside the
    /// rolling window.
    /// </summary>
    private List<Furniture> mineList = new List<Furniture>();

    /// <summary>
    /// Caps the size of each frame's window in Update. InitFromSingleton lowers it on low-quality
    /// platforms.
    /// </summary>
    public float maxFurniturePerUpdate = 100f;
    private Zone zone;
    private Camera_Underground mainCamComp;
	/// <summary>
	/// Camera position from the previous Update. Visibility and shadow checks run only on frames
	/// where this changes.
	/// </summary>
	private Vector3 lastCamPos;
    /// <summary>
    /// Index of the last item visited. The value 0 means the next window starts from the beginning
    /// of the list.
    /// </summary>
    private int lastUpdatedIndex = 0;

    public override void InitFromSingleton()
    {
        // Cached for the center-tile lookup in Update. The neighbour probes read Zone.instance
        // directly.
        zone = Zone.instance;

        if(MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Low)
        {
            // At Low quality or below, the per-frame window budget drops to 35.
            maxFurniturePerUpdate = 35f;
        }
        else if (MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Low)
        {
            maxFurniturePerUpdate = 50f;
        }
    }

    public void RegisterFurnitureObj(Furniture inFurniture)
    {
        furnitureList.Add(inFurniture);
        // A mine enters mineList at most once, but furnitureList accepts duplicates.
        if(inFurniture.isAMine && !mineList.Contains(inFurniture))
        {
            mineList.Add(inFurniture);
        }
    }

    public void UnregisterFurnitureObj(Furniture inFurniture)
    {
        // List.Remove drops only the first matching entry and does nothing if the item is absent.
        furnitureList.Remove(inFurniture);
        mineList.Remove(inFurniture);
    }

    public void init()
    {
    }

    void FixedUpdate()
    {
        // Movers are ticked every physics step, independent of the window that Update walks.
        if (furnitureList.Count <= 0)
            return;

        for (int i = 0; i < furnitureList.Count; i++)
        {
            Furniture f = furnitureList[i];
            if (f.mover)
            {
                f.UpdateMover();
            }
        }
    }

    void Update()
    {
        if (MonoSingletonNoCreate<Camera_Underground>.NullOrNotInitted())
        {
            return;
        }
        // Fetched fresh each frame, because the camera singleton can appear after this component
        // starts.
        mainCamComp = MonoSingletonNoCreate<Camera_Underground>.instance;

        float furnitureListCount = furnitureList.Count;
        // The window size follows the list length. Example with a budget of 100: 250 items gives
        // numIterations = ceil(2.5) = 3 and, since 250 > 200, a window of ceil(250/3) = 84. With
        // 150 items, 150 <= 200, so the window is ceil(75) = 75, half the list. An empty list
        // yields 0.
        float numIterations = Mathf.Ceil(furnitureListCount / maxFurniturePerUpdate);
        int numElementsIterate = furnitureListCount <= maxFurniturePerUpdate * 2f ? (int)Mathf.Ceil(furnitureListCount / 2f) : (int)Mathf.Ceil(furnitureListCount / numIterations);

		bool didCamMove = false;
		// Unity's Vector3 inequality is approximate, so tiny jitter does not count as camera
		// movement.
		if(mainCamComp.camTrans.position != lastCamPos)
		{
			didCamMove = true;
			lastCamPos = mainCamComp.camTrans.position;
        }

        Camera camComp = mainCamComp.cam;

        for (int i = 0; i < mineList.Count; i++)
        {
            Furniture f = mineList[i];
            // Mines get this call every frame, whether or not the window reaches them.
            f.UpdateMineAlways();
        }

        // FORCED-LOOP TO UPDATE .ISOncamera state
        // loop through and update only a few furniture per-frame
        if (furnitureList.Count > 0)
        {
            // Resumes one past the last visited item. Because 0 marks both a fresh start and a
            // wrap, a wrapped pass restarts at index 0.
            int loopStart = lastUpdatedIndex == 0 ? 0 : lastUpdatedIndex + 1;
            // The bound is inclusive, so up to numElementsIterate + 1 items are visited. Example:
            // start 0 with a window of 75 visits indices 0 to 75.
            for (int i = loopStart; i <= loopStart + numElementsIterate; i++)
            {
                // Running off the end resets the cursor and ends this frame's work early. The next
                // frame starts again from index 0.
                if (i >= furnitureList.Count)
                {
                    lastUpdatedIndex = 0;
                    break;
                }

                lastUpdatedIndex = i;
                // Visiting the final element also wraps the cursor, so the next window begins at
                // 0.
                if (lastUpdatedIndex == furnitureListCount - 1)
                {
                    lastUpdatedIndex = 0;
                }
                Furniture furniture = furnitureList[i];

                //==============================================//
                // INTERACTION METHODS START
                //==============================================//
                furniture.isInteracting = furniture.IsInteracting();
                // Both values are captured before the transitions below, which compare the current
                // and previous interaction state.
                bool isInteractingNow = furniture.isInteracting;
                bool wasInteracting = furniture.lastWasInteracting;
                //==============================================//
                // INTERACTION METHODS END
                //==============================================//

                // Movement test
                bool isDirty = false;
                bool isPositionDirty = false;
                Vector3 trans = furniture.trans.position;
                // Only moves of at least 0.2 on x or y count for tile updates, and z is ignored.
                // lastPosOptimized advances only when the threshold is crossed, so slow drift adds
                // up. Example: 0.1 per visit triggers on the second visit.
                if (trans.y - furniture.lastPosOptimized.y >= 0.2f || trans.y - furniture.lastPosOptimized.y <= -0.2f
                    || trans.x - furniture.lastPosOptimized.x >= 0.2f || trans.x - furniture.lastPosOptimized.x <= -0.2f)
                {
                    isPositionDirty = true;
                    furniture.lastPosOptimized = trans;
                }
                // Any change by IsEqual refreshes the shadow and the cached bounds. Those cached
                // bounds drive the camera test and the clipping check, so they are only as fresh
                // as the last visit that saw movement.
                if (!furniture.lastPos.IsEqual(trans))
                {
                    isDirty = true;
                    if (furniture.shadowObject != null && furniture.useShadow)
                    {
                        furniture.UpdateShadow();
                    }

                    furniture.colliderBounds = furniture.boxCollider.bounds;
                    furniture.lastPos = trans;
                }

                // Tile updates are skipped while an item is dragged and for mines and eggs.
                if (isPositionDirty && !furniture.isBeingDragged && !furniture.isAMine && !furniture.isAnEgg)
                {
                    furniture.UpdateTiles();
                }

                //======================================================//
                // RENDERER ON CAMERA
                //======================================================//        
                if (didCamMove)
                {
                    // Optimization with GeometryUtility BOUNDS TESTING
                    if (GeometryUtility.TestPlanesAABB(mainCamComp.planes, furniture.colliderBounds))
                    {
                        // Only the transition into view enables touch and, at low quality,
                        // unpauses physics. Items that were already visible are left as they are.
                        if (!furniture.isOnCamera)
                        {
                            furniture.EnableTouch();
                            if (MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Low)
                            {
                                furniture.PausePhysics(false);
                            }
                        }
                        furniture.isOnCamera = true;
                    }
                    else
                    {
                        // Mirrors the case above: only the transition out of view disables touch
                        // and, at low quality, pauses physics.
                        if (furniture.isOnCamera)
                        {
                            furniture.DisableTouch();
                            if (MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Low)
                            {
                                furniture.PausePhysics(true);
                            }
                        }
                        furniture.isOnCamera = false;
                    }

                    // Update Drop Shadows
                    if (furniture.shadowObject != null && camComp != null)
                    {
                        // Shadows are forced off when camera z is below -7 or the item is off
                        // camera, and on when z is -7 or above and the item is visible. Example: z
                        // = -8 turns a shadow off, and z = -6 turns it back on for a visible item.
                        float camZ = mainCamComp.camTrans.position.z;
                        if (camZ < -7f || !furniture.isOnCamera)
                        {
                            // Turn Forced Shadow Off
                            if (furniture.useShadow)
                            {
                                furniture.useShadow = false;
                                furniture.UpdateShadow();
                            }
                        }

                        if (camZ >= -7f && furniture.isOnCamera && !furniture.useShadow)
                        {
                            // Turn Forced Shadow On
                            furniture.useShadow = true;
                            furniture.UpdateShadow();
                        }
                    }
                }
                //======================================================//
                // RENDERER ON CAMERA
                //======================================================//

                if (furniture.isAMine && furniture.isOnCamera)
                {
                    // Visible mines get this extra call on frames when the window reaches them, on
                    // top of UpdateMineAlways.
                    furniture.UpdateMineOnCamera();
                }
 
                if (!furniture.mover && isInteractingNow)
                {
                    // Eject stowed bunnies if not a mover
                    float rotZ = furniture.trans.eulerAngles.z;
                    // eulerAngles.z lies in [0, 360), so this tests for a tilt of more than 45
                    // degrees either way from upright. Example: 30 or 330 keeps the bunnies, and
                    // 90 ejects them.
                    if(Mathf.Abs(rotZ) >= 45f && Mathf.Abs(rotZ) <= 315f)
                    {
                        furniture.EjectBunnies();
                    }
                }

                // Start and end fire only on a change of interaction state, not every frame.
                if (isInteractingNow && !wasInteracting)
                {
                    furniture.InteractStart();
                }
                else if (!isInteractingNow && wasInteracting)
                {
                    furniture.InteractEnd();
                }

                if (furniture.isOnCamera && furniture.rotator)
                {
                    furniture.UpdateRotator();
                }

                //======================================================//
                // UPDATE TILES FOR CLIPPING
                //======================================================//
                if (furniture.isAMine || furniture.isAnEgg || furniture.isBeingDragged)
                    continue;

                // Off-camera items that have not moved skip the clipping check.
                if ((!furniture.isOnCamera && !isDirty))
                {
                    continue;
                }

                bool doOutOfBoundsCheck = false;

                Vector3 colBoundsCenter = furniture.colliderBounds.center;

                ZoneGridElement tile = zone.GetTileAtPosition(colBoundsCenter);
                // The center tile is suspect if it is missing, a tunnel, or an obstacle, or if it
                // is empty while the center y is below -1 (-4 + 3). The four probes below then
                // look half a unit away, and any missing, obstacle or empty neighbour flags the
                // item.
                if (tile == null || tile.collisionType == TileCollisionType.Tunnel || tile.aStarObstacle || (tile.tileObject == null && tile.tileObjectPretty == null && colBoundsCenter.y < -4 + 3))   // 3 is the height bias
                {

                    // Grid rows are the negated, truncated world y. Example: center (3.2, -5.7)
                    // gives up row (int)(-5.2) = -5, negated to 5, in column 3.
                    ZoneGridElement upTile = Zone.instance.GetTile((int)colBoundsCenter.x, ((int)(colBoundsCenter.y + 0.5f) * -1));

                    if (upTile == null || upTile.aStarObstacle || upTile.tileObject == null && upTile.tileObjectPretty == null)
                    {
                        doOutOfBoundsCheck = true;
                    }

                    // Each later probe runs only if no earlier one has flagged the item.
                    if (!doOutOfBoundsCheck)
                    {
                        ZoneGridElement leftTile = Zone.instance.GetTile((int)(colBoundsCenter.x - 0.5f), ((int)colBoundsCenter.y * -1));

                        if (leftTile == null || leftTile.aStarObstacle || leftTile.tileObject == null && leftTile.tileObjectPretty == null)
                        {
                            doOutOfBoundsCheck = true;
                        }
                    }

                    if (!doOutOfBoundsCheck)
                    {
                        ZoneGridElement rightTile = Zone.instance.GetTile((int)(colBoundsCenter.x + 0.5f), ((int)colBoundsCenter.y * -1));

                        if (rightTile == null || rightTile.aStarObstacle || rightTile.tileObject == null && rightTile.tileObjectPretty == null)
                        {
                            doOutOfBoundsCheck = true;
                        }
                    }

                    if (!doOutOfBoundsCheck)
                    {
                        ZoneGridElement botTile = Zone.instance.GetTile((int)colBoundsCenter.x, ((int)(colBoundsCenter.y - 0.5f) * -1));

                        if (botTile == null || botTile.aStarObstacle || botTile.tileObject == null && botTile.tileObjectPretty == null)
                        {
                            doOutOfBoundsCheck = true;
                        }
                    }
                }

                // return to inventory if clipped
                if (doOutOfBoundsCheck)
                {
                    Debug.Log("RETURNING LOST FURNITURE " + furniture.gameObject.name + " TO INVENTORY  pos.y=" + colBoundsCenter.y + " currentElement=" + tile);
                    // The log records the center y and the center tile that led to the return.
                    furniture.ReturnToInventory(true);
                }
            }
        }
    }
}
