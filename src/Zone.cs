/*
 * Owns the den's underground tile grid and everything that acts on it. It handles player taps in
 * the dig, fill and decorate modes, builds each tile's prefab and colliders from its neighbours'
 * dig states, and runs A* path search over the grid. Setup runs in a fixed order: init builds the
 * grid, world art and popup references, then dataInit calls zoneInitted to lay out every tile and
 * respawns saved bunnies, furniture, dance-floor state, bugs and eggs. Grid rows grow downward
 * while world y grows upward, so positions convert with y * -1, and tile centres sit on whole
 * world units. AStarSearch and its helpers share per-node search fields and reusable lists, which
 * ClearAllParents resets before each search.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BVModels;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Other code reaches this object through the static instance property, which caches the first Zone
/// found in the scene. ButtonResponder supplies the button and touch callbacks overridden below.
/// </summary>
public class Zone : ButtonResponder
{
	/// <summary>
	/// Grid width and height in tiles; init sizes ZoneGrid from them and every bounds check reads
	/// them. With 48 rows, the j / 8 in init picks digLayerDefs indices 0 to 5, matching the six
	/// entries of layers loaded there.
	/// </summary>
	public int gridSizeX = 32;
	public int gridSizeY = 48;
	/// <summary>
	/// Static, so it outlives any one instance. zoneInitted sets it once and OnDestroy clears it,
	/// and SelectTouchable ignores every touch until it is true.
	/// </summary>
	public static bool initted = false;
	/// <summary>
	/// GetTile returns this element for any in-range column with a negative row, so lookups above
	/// the grid yield it instead of null.
	/// </summary>
	public ZoneGridElement skyGridElement;
	public GridTestLayout gridTestLayout;
	public Material layerLQMat;
	public ZoneLayer[] layers;
	public Transform gridFlat;
	public FurnitureSpawn[] furnitureSpawns;
	public GameObject bunny;
	public Transform bunny1Prefab;
	public BunnySpawn[] bunnySpawns;
	public Transform bunniesGroup;
	public int numBunniesInWorld;
	public int numEggsInWorld;
	public int numFetusesInWorld;
	public Transform furnitureGroup;
	public int furnitureCount;
	public Transform plantPatchesGroup;
	public Transform shadowGroup;
	public Transform hudGroup;
	public Transform selectFXGroup;
	public Transform eggGroup;
	public Transform bugGroup;
	public Transform gridDigSquareGroup;
	public Transform gridFillSquareGroup;
	public Transform gridBackgroundChunksGroup;
	public TileType defaultTileType;
	public TileType upperGroundTileType;
	public TileType[] tileTypeDefs;
	public PhysicMaterial tilePhysicsMat;
	/// <summary>
	/// Decoration chosen for the Wallpaper, Floor and Pipe modes. TouchRelease buys it and applies
	/// it to the touched tile, and reports an error if it is still null at that point.
	/// </summary>
	[NonSerialized]
	public InventoryItemDef paintItemDef;
	public ZoneGrid zoneGrid;
	public Transform tilesGroup;
	private Action initCallBack;
	public Material gridMaterial;
	public GameObject sprite_Tag_Dig;
	public GameObject tagPrefab;
	public GameObject crackPrefab;
	public GameObject fxDiggingPrefab;
	public GameObject fxExplodingTileGeometryPrefab;
	/// <summary>
	/// Tiles tagged by TagTileForDig, kept in step with each element's tag_Dig flag; adding stops
	/// at 40 entries.
	/// </summary>
	public List<ZoneGridElement> digTiles = new List<ZoneGridElement>();
	/// <summary>
	/// Tiles tagged by TagTileForFill, kept in step with each element's tag_Fill flag.
	/// </summary>
	public List<ZoneGridElement> fillTiles = new List<ZoneGridElement>();
	public Shader shader_Tag_Dig;
	/// <summary>
	/// Reachability result for each tagged dig tile, rebuilt from scratch by
	/// UpdateTileColorsForDigTiles. IsReachable and its neighbour checks read the entries already
	/// written earlier in that same rebuild.
	/// </summary>
	private Dictionary<ZoneGridElement, bool> digTileHelper;
	private List<ZoneGridElement> digTileQueue = new List<ZoneGridElement>();
	/// <summary>
	/// Nodes whose search fields AStarSearch wrote, so ClearAllParents can reset just those before
	/// the next search instead of the whole grid.
	/// </summary>
	private List<ZoneGridElement> lastTouchedNodes = new List<ZoneGridElement>();
	/// <summary>
	/// Reused buffer that GetNeighbors fills for each node AStarSearch expands.
	/// </summary>
	private List<ZoneGridElement> neighbors = new List<ZoneGridElement>();
	/// <summary>
	/// Frontier and finished sets of AStarSearch; they are shared across calls and cleared at the
	/// start of each search.
	/// </summary>
	private PriorityQueue openList = new PriorityQueue();
	private PriorityQueue closedList = new PriorityQueue();
	public Popup popup_Bunny_Actions;
	public Popup popup_Furniture_Actions;
	public Popup popup_WallFurniture_Actions;
	public Popup popup_DanceFloor_Actions;
	public Popup popup_Furniture_Interact;
	public Popup popup_PlantPatch_Actions;
	public Popup popup_Breed_Start;
	public Popup popup_Breeding;

	public Transform selectedBunny;
	public Transform selectedFurniture;
	public Transform selectedPlantPatch;
	public Camera hud_Camera;
	/// <summary>
	/// The mode TouchRelease branches on. SetInteractMode copies the old value into
	/// lastInteractMode whenever the mode actually changes.
	/// </summary>
	public InteractMode interactMode;
	public InteractMode lastInteractMode;
	private float gridAlphaTo;
	private bool paintingDig = false;
	private bool touchEnded;
	
	private static Zone _instance = null;
	
	/// <summary>
	/// Unity's overloaded == reports a destroyed object as null, so after the cached Zone is
	/// destroyed the next read searches the scene again. The getter returns null when the scene has
	/// no Zone.
	/// </summary>
	public static Zone instance {
		get {
			if(_instance == null) {
				_instance = (Zone)FindObjectOfType(typeof(Zone));
	 
				if (_instance == null) {
					return null;
				}
			}
            
			return _instance;
		}
	}
	
	/// <summary>
	/// Maps button action strings to interaction modes; any other string is ignored.
	/// </summary>
	public override void ButtonRelease(string inAction)
	{
		switch(inAction)
		{
			case "Mode:Normal":
				this.SetInteractMode(InteractMode.Normal);
			break;
			case "Mode:Dig":
				this.SetInteractMode(InteractMode.Dig);
			break;
			case "Mode:Fill":
				this.SetInteractMode(InteractMode.Fill);
			break;
			case "Mode:Wallpaper":
				this.SetInteractMode(InteractMode.Wallpaper);
			break;
			case "Mode:Floor":
				this.SetInteractMode(InteractMode.Floor);
			break;
			case "Mode:Pipe":
				this.SetInteractMode(InteractMode.Pipe);
			break;
		}
	}
	
	/// <summary>
	/// Clearing initted lets the next Zone rerun the one-time setup in zoneInitted. The flag stays
	/// set while the application is closing.
	/// </summary>
	public override void OnDestroy()
	{
		if (!DataStateControl.applicationClosing)
		{
			Zone.initted = false;
		}
	}
	
	/// <summary>
	/// Adds bunny items in the player's inventory to the bunnies live in the world. Example: 3
	/// inventory bunnies and numBunniesInWorld 4 give 7.
	/// </summary>
	public int GetTotalOwnedBunnyCount()
	{
		int result = 0;
		foreach (InventoryItem current in PlayerData.instance.inventoryItemList) 
		{
			if (current.itemDef.itemType == InventoryType.Bunny) 
			{
				result++;
			}
		}
		result += this.numBunniesInWorld;
		return result;
	}
	
	/// <summary>
	/// Checks capacity against PlayerData.maxBunnies. Each breeding dance floor counts as one
	/// pending bunny, and the bunnies in the world and every egg under eggGroup are added. Example:
	/// 5 bunnies, 1 breeding floor and 2 eggs make 8, so with maxBunnies 8 the result is false.
	/// </summary>
	public bool CanAddMoreBunniesToWorld()
	{
		int num = 0;
		foreach (Transform transform in this.furnitureGroup) 
		{
			Furniture component = transform.GetComponent<Furniture>() as Furniture;
			if (component is DanceFloor && ((DanceFloor)component).state == DanceFloorStateEnum.Breeding)
			{
				num++;
			}
		}
		num += this.numBunniesInWorld;
		num += this.eggGroup.childCount;
		return num < PlayerData.instance.maxBunnies;
	}
	
	/// <summary>
	/// Switches the touch layer set, grid overlay, layer labels and camera projection to suit a
	/// mode. Setting the current mode again does nothing, so lastInteractMode keeps the mode in
	/// force before the last real change. Popup and Furniture only update the two mode fields.
	/// </summary>
	public void SetInteractMode(InteractMode inMode)
	{
		if (inMode != this.interactMode)
		{
			this.lastInteractMode = this.interactMode;
			this.interactMode = inMode;
			switch (inMode)
			{
				case InteractMode.Normal:
					MonoSingletonNoCreate<InputManager>.instance.SetActiveTouchLayerSetWithName("Normal");
					MonoSingletonNoCreate<Camera_Underground>.instance.SetOrthoMode(false);
					this.gridAlphaTo = 0f;
					this.HideGrid();
					PlayerData.instance.SetLayerLabelsVisibility(false);
					break;
				case InteractMode.Popup:
					break;
				case InteractMode.Furniture:
					break;
				case InteractMode.Dig:
				case InteractMode.Fill:
					MonoSingletonNoCreate<InputManager>.instance.SetActiveTouchLayerSetWithName("Dig");
					// Entering Dig or Fill cancels any dig a bunny is carrying out and clears the
					// selection before the grid and the orthographic camera come up.
					foreach (Transform transform in this.bunniesGroup)
					{
						FSMBunny component = transform.GetComponent<FSMBunny>();
						if (component != null)
						{
							component.CancelDig();
						}
					}
					this.SelectTouchable(null);
					this.ShowGrid();
					PlayerData.instance.SetLayerLabelsVisibility(true);
					MonoSingletonNoCreate<Camera_Underground>.instance.SetOrthoMode(true);
					break;
				case InteractMode.Wallpaper:
				case InteractMode.Pipe:
					MonoSingletonNoCreate<InputManager>.instance.SetActiveTouchLayerSetWithName("Decorate");
					this.SelectTouchable(null);
					this.ShowGrid();
					PlayerData.instance.SetLayerLabelsVisibility(false);
					break;
				case InteractMode.Floor:
					MonoSingletonNoCreate<InputManager>.instance.SetActiveTouchLayerSetWithName("Decorate");
					this.SelectTouchable(null);
					this.ShowGrid();
					PlayerData.instance.SetLayerLabelsVisibility(false);
					break;
				default:
					break;
			}
		}
	}
	
	public void ShowGrid()
	{
		MonoSingleton<GridSelectManager>.instance.ShowGrid();
	}
	
	public void HideGrid()
	{
		MonoSingleton<GridSelectManager>.instance.HideGrid();
	}
	
	/// <summary>
	/// Adds or removes a dig tag. Rows 0 and 1 and the last two rows are refused, so with gridSizeY
	/// 48 only rows 2 to 45 can be tagged. Tagging an already tagged tile, or untagging an untagged
	/// one, changes nothing.
	/// </summary>
	public void TagTileForDig(ZoneGridElement inElement, bool inSet)
	{
        if(inElement.position.y <= 1f || inElement.position.y >= this.gridSizeY - 2)
        {
			// element is out of bounds, cannot mark tiles
			return;
		}

		// The 40-tag limit only blocks adding, so removal still works when the list is full. A
		// 41st tag attempt shows a dialog and leaves the tile untouched.
		if (inSet && digTiles.Count >= 40)
		{
			Popup_Description popup = (Popup_Description) HUDManager.instance.GetPopupPrefabWithName("Generic_Dialog");
			popup.showHideButton = true;
			popup.titleText = "Uh oh!";
			popup.dialogText = "You can't dig all those at once!";
			HUDManager.instance.ShowPopup("Generic_Dialog", false, false);
			return;
		}

        if(inSet && !inElement.tag_Dig)
        {
            inElement.tag_Dig = true;
			inElement.isBeingWorkedOn = false;
			// The element is also added to the ZoneGridTaggedDataControl data manager. The untag
			// branch removes it there as well, so both collections stay matched.
			ZoneGridTaggedDataControl.instance.dataManager.addChild(inElement);

            digTiles.Add(inElement);
        }
        else if(!inSet && inElement.tag_Dig)
        {
            inElement.tag_Dig = false;
			inElement.isBeingWorkedOn = false;
			ZoneGridTaggedDataControl.instance.dataManager.removeChild(inElement);
			digTiles.Remove(inElement);
			inElement.SetDigSiteColor(false, false);
        }
	}

	/// <summary>
	/// Uses the same row limits as TagTileForDig, but puts no cap on the number of fill tags and
	/// makes no colour or data-manager update.
	/// </summary>
	public void TagTileForFill(ZoneGridElement inElement, bool inSet)
	{
        if(inElement.position.y <= 1f || inElement.position.y >= this.gridSizeY - 2)
        {
			// element is out of bounds, cannot tag
			return;
		}
		
		if(inSet && !inElement.tag_Fill)
        {
            inElement.tag_Fill = true;
		    inElement.isBeingWorkedOn = false;
            fillTiles.Add(inElement);
        }
        else if(!inSet && inElement.tag_Fill)
        {
            inElement.tag_Fill = false;
			inElement.isBeingWorkedOn = false;
			fillTiles.Remove(inElement);
        }
	}
	
	public override bool TouchPress()
	{
		return true;
	}
	
	/// <summary>
	/// Handles a tap on the grid. Every release first clears the current selection; then, in the
	/// editing modes, the touch is converted to a tile and the mode's action is applied. Returns
	/// false when the camera or tile is missing, a decoration is unset or an exception is caught.
	/// Otherwise it returns true, including in Normal mode.
	/// </summary>
	public override bool TouchRelease()
	{
		try
		{
			MonoSingletonNoCreate<Camera_Underground>.instance.TouchRelease();
			this.SelectTouchable(null);
			switch (this.interactMode)
			{
				case InteractMode.Dig:
				case InteractMode.Fill:
				case InteractMode.Wallpaper:
				case InteractMode.Floor:
				case InteractMode.Pipe:
				{
					// vector starts at (-1, -1), so a floor raycast that hits nothing leaves a
					// value the check below rejects.
					Vector2 touchPos = InputManager.GetTouchPos(false);
					Vector2 vector = new Vector2(-1f, -1f);
					Camera cam = MonoSingletonNoCreate<Camera_Underground>.instance.cam;
					if (cam == null)
					{
						return false;
					}
					if (this.interactMode == InteractMode.Floor)
					{
						// Floor mode picks through physics. Mask 2048 is 1 << 11, which selects
						// only layer 11, the layer AutoSetTile gives its tile colliders. Each
						// collider sits at its tile's origin, so the hit transform's x and negated
						// y are the tile's column and row.
						Ray ray = cam.ScreenPointToRay(touchPos);
						RaycastHit raycastHit;
						if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, 2048))
						{
							vector.x = raycastHit.transform.position.x;
							vector.y = raycastHit.transform.position.y * -1f;
						}
					}
					else
					{
						// Other modes project the screen point onto a world plane at the camera's
						// distance from z = 0, three units further for Wallpaper. Adding 0.5 and
						// truncating picks the nearest tile centre: world (3.4, -5.7) becomes
						// (3.9, 6.2) and then tile (3, 6).
						float z = (float)((this.interactMode != InteractMode.Wallpaper) ? 0 : 3);
						Vector3 vector2 = cam.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, cam.transform.position.z * -1f + z));
						vector2.y *= -1f;
						vector2.y += 0.5f;
						vector2.x += 0.5f;
						vector.x = (float)((int)vector2.x);
						vector.y = (float)((int)vector2.y);
					}
					if (vector.x != -1f && vector.y != -1f)
					{
						ZoneGridElement tile = this.GetTile((int)vector.x, (int)vector.y);
						if (tile == null)
						{
							MonoSingletonNoCreate<DebugManager>.instance.handleErrorPrevention("Zone.TouchRelease : cElement == null", this);
							return false;
						}
						switch (this.interactMode)
						{
							case InteractMode.Dig:
                                // ezDig skips tagging and bunny work entirely. A tile below row 1
                                // with no furniture goes straight to its rough dug state, is
                                // rebuilt with a forced AutoSetTile, has its grid-select row
                                // refreshed and is removed from the ZoneGridDataControl data
                                // manager.
                                if(MonoSingletonNoCreate<DebugManager>.instance.ezDig)
                                {
                                    if (tile.position.y > 1f && tile.digState != DigStateEnum.Rough && tile.furnitureCount <= 0)
                                    {
                                        // Bypass the mining process and just move the given tile to a rough state
                                        tile.isPrettyFloor = false;
                                        tile.isPrettyWall = false;
                                        tile.isPrettyTunnel = false;
                                        tile.setToRoughDugState();
                                        this.AutoSetTile(tile, 2, true);
                                        MonoSingleton<GridSelectManager>.instance.UpdateRow((int)tile.position.y);
                                        ZoneGridDataControl.instance.dataManager.removeChild(tile);
                                    }    
                                }
                                else
                                {
                                    // Only solid, diggable tiles without a fill tag respond. A tap
                                    // toggles the dig tag, so tapping a tagged tile again untags
                                    // it; dug tiles are ignored here.
                                    if (tile.digState == DigStateEnum.Filled && tile.tag_Fill == false && tile.allowDigging == true)
                                    {
										tile.Init();
                                        if (!tile.tag_Dig)
                                        {
                                            this.TagTileForDig(tile, true);
                                            AudioManager.PlaySound("bv_dirtSurfaceHighlight");
                                        }
                                        else
                                        {
                                            this.TagTileForDig(tile, false);
                                            AudioManager.PlaySound("bv_dirtSurfaceHighlight");
                                        }
                                    }
                                }
                                break;
                            case InteractMode.Fill:
                                Debug.Log("DigState: " + tile.digState + " allowDigging: " + tile.allowDigging + " FurnitureCount: " + tile.furnitureCount + " BunnyCount: " + tile.bunnyCount);
								// A tile can be refilled only when it is below row 1, already dug,
								// both diggable and fillable, and free of furniture and bunnies.
								// Refilling restores hp to maxHP so a later dig starts from full,
								// and the forced AutoSetTile reshapes the tile and its neighbours.
								if (tile.position.y > 1f && tile.digState != DigStateEnum.Filled && tile.allowDigging == true && tile.furnitureCount <= 0 && tile.allowFilling == true && tile.bunnyCount <= 0 && tile.furnitureCount <= 0)
								{
									tile.digState = DigStateEnum.Filled;
									tile.hp = tile.maxHP;    
									this.AutoSetTile(tile, 2, true);
									MonoSingleton<GridSelectManager>.instance.UpdateRow((int)tile.position.y);
                                    AnalyticsControl.trackEvent("/fill#" + tile.position.x + "x" + tile.position.y);
                                    CountData.instance.IncrementCount("fillTile", CountType.TileFilled, 1);
                                    ZoneGridDataControl.instance.dataManager.removeChild(tile);
								}
                                break;
							case InteractMode.Wallpaper:
								// Wallpaper applies to any dug tile whose type is not a pipe. The
								// purchase is skipped when the same decoration is already shown on
								// the tile.
								if (tile.digState != DigStateEnum.Filled && tile.cTileType.roomType != TileRoomType.Pipe)
								{
									if (!tile.isPrettyWall || tile.prettyWallDef == null || tile.prettyWallDef != this.paintItemDef)
									{
										if (this.paintItemDef == null)
										{
											MonoSingletonNoCreate<DebugManager>.instance.handleErrorPrevention("Zone.TouchRelease.InteractMode.Wallpaper : paintItemDef == null", this);
											return false;
										}
										// BuyDecoration receives the tile's current wall
										// decoration along with the new one; nothing on the tile
										// changes unless it returns true.
										if (PlayerData.instance.BuyDecoration(this.paintItemDef, new Vector3(tile.position.x, tile.position.y * -1f, tile.position.z), tile.prettyWallDef))
										{
											// A successful purchase advances every quest flagged
											// as a wall-decoration quest, plus the decoration's
											// own quest unless that is "-1".
											foreach (PlayerQuestDef current in MonoSingleton<QuestData>.instance.playerQuestDefs)
											{
												if (current.isDecorationWall >= 1)
												{
													MonoSingleton<QuestData>.instance.IncrementQuestWithID(current.questID, 1, -1);
												}
											}
											if (paintItemDef.decorationQuest != "-1")
											{
												MonoSingleton<QuestData>.instance.IncrementQuestWithID(paintItemDef.decorationQuest, 1, -1);
											}
											AudioManager.PlaySound("bv_wallPaperPlaced");
											tile.prettyWallDef = this.paintItemDef;
											// A decoration with no material acts as a removal: the
											// tile returns to its plain wall and the action is
											// logged as a removal. With a material, the tile is
											// marked pretty, and a placement is logged only if the
											// tile was plain before.
											if (this.paintItemDef.decorationMat == null)
											{
												LoggingControl.logInventoryAction(-1, LogInvItemType.Decor, this.paintItemDef.defID, LogInvAction.PlaceInInventoryOrHarvestOrRemove, 0, -1);
												tile.isPrettyWall = false;
											}
											else if (!tile.isPrettyWall)
											{
												LoggingControl.logInventoryAction(-1, LogInvItemType.Decor, this.paintItemDef.defID, LogInvAction.PlaceInWorldOrFeed, 0, -1);
												tile.isPrettyWall = true;
											}
											// A forced rebuild swaps between the pretty and the
											// plain prefab even though the tile's type did not
											// change; the grid is then auto-saved.
											this.AutoSetTile(tile, 2, true);
											ZoneGridDataControl.instance.autoSave(this);
										}
									}
								}
								break;
							case InteractMode.Floor:
								// Floors go only on dug tiles whose type has a floor. The flow
								// mirrors Wallpaper, using the floor fields and floor quests.
								if (tile.digState != DigStateEnum.Filled && tile.cTileType.roomType == TileRoomType.HasFloor)
								{
									if (!tile.isPrettyFloor || tile.prettyFloorDef == null || tile.prettyFloorDef != this.paintItemDef)
									{
										if (this.paintItemDef == null)
										{
											MonoSingletonNoCreate<DebugManager>.instance.handleErrorPrevention("Zone.TouchRelease.InteractMode.Floor : paintItemDef == null", this);
											return false;
										}
										if (PlayerData.instance.BuyDecoration(this.paintItemDef, new Vector3(tile.position.x, tile.position.y * -1f, tile.position.z), tile.prettyFloorDef))
										{
											foreach (PlayerQuestDef current2 in MonoSingleton<QuestData>.instance.playerQuestDefs)
											{
												if (current2.isDecorationFloor >= 1)
												{
													MonoSingleton<QuestData>.instance.IncrementQuestWithID(current2.questID, 1, -1);
												}
											}
											if (paintItemDef.decorationQuest != "-1")
											{
												MonoSingleton<QuestData>.instance.IncrementQuestWithID(paintItemDef.decorationQuest, 1, -1);
											}
											AudioManager.PlaySound("bv_wallPaperPlaced");
											tile.prettyFloorDef = this.paintItemDef;
											if (this.paintItemDef.decorationMat == null)
											{
												LoggingControl.logInventoryAction(-1, LogInvItemType.Decor, this.paintItemDef.defID, LogInvAction.PlaceInInventoryOrHarvestOrRemove, 0, -1);
												tile.isPrettyFloor = false;
											}
											else if (!tile.isPrettyFloor)
											{
												LoggingControl.logInventoryAction(-1, LogInvItemType.Decor, this.paintItemDef.defID, LogInvAction.PlaceInWorldOrFeed, 0, -1);
												tile.isPrettyFloor = true;
											}
											this.AutoSetTile(tile, 2, true);
											ZoneGridDataControl.instance.autoSave(this);
										}
									}
								}
								break;
							case InteractMode.Pipe:
								// Pipe decorations go only on dug pipe tiles. The flow mirrors
								// Wallpaper, using the tunnel fields, pipe quests and a different
								// sound.
								if (tile.digState != DigStateEnum.Filled && tile.cTileType.roomType == TileRoomType.Pipe)
								{
									if (!tile.isPrettyTunnel || tile.prettyTunnelDef == null || tile.prettyTunnelDef != this.paintItemDef)
									{
										if (this.paintItemDef == null)
										{
											MonoSingletonNoCreate<DebugManager>.instance.handleErrorPrevention("Zone.TouchRelease.InteractMode.Pipe : paintItemDef == null", this);
											return false;
										}
										if (PlayerData.instance.BuyDecoration(this.paintItemDef, new Vector3(tile.position.x, tile.position.y * -1f, tile.position.z), tile.prettyTunnelDef))
										{
											foreach (PlayerQuestDef current3 in MonoSingleton<QuestData>.instance.playerQuestDefs)
											{
												if (current3.isDecorationPipe >= 1)
												{
													MonoSingleton<QuestData>.instance.IncrementQuestWithID(current3.questID, 1, -1);
												}
											}
											if (paintItemDef.decorationQuest != "-1")
											{
												MonoSingleton<QuestData>.instance.IncrementQuestWithID(paintItemDef.decorationQuest, 1, -1);
											}
											AudioManager.PlaySound("bv_pipe");
											tile.prettyTunnelDef = this.paintItemDef;
											if (this.paintItemDef.decorationMat == null)
											{
												LoggingControl.logInventoryAction(-1, LogInvItemType.Decor, this.paintItemDef.defID, LogInvAction.PlaceInInventoryOrHarvestOrRemove, 0, -1);
												tile.isPrettyTunnel = false;
											}
											else if (!tile.isPrettyTunnel)
											{
												LoggingControl.logInventoryAction(-1, LogInvItemType.Decor, this.paintItemDef.defID, LogInvAction.PlaceInWorldOrFeed, 0, -1);
												tile.isPrettyTunnel = true;
											}
											this.AutoSetTile(tile, 2, true);
											ZoneGridDataControl.instance.autoSave(this);
										}
									}
								}
								break;
							default:
							break;
						}
						// After any Dig-mode tap, the reachability colours of all tagged tiles are
						// recomputed, since adding or removing one tag can change whether its
						// neighbours connect to open space.
						if (interactMode == InteractMode.Dig)
						{
							UpdateTileColorsForDigTiles(true);
						}
					}
					break;
				}
			}
			return true;
		}
		catch (Exception e)
		{
			MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(e, this);
			return false;
		}
	}
	
	/// <summary>
	/// Rebuilds digTileHelper in digTiles order, storing IsReachable for each tag. It colours
	/// reachable tags, and unreachable ones too when showInvalidTiles is true. Order matters: a
	/// tile checked later can rely on earlier results through the helper.
	/// </summary>
	public void UpdateTileColorsForDigTiles(bool showInvalidTiles)
	{
		digTileHelper = new Dictionary<ZoneGridElement, bool>();
		ZoneGridElement item;
		for (int i = 0; i < digTiles.Count; i++)
		{
			item = digTiles[i];
			digTileHelper[item] = this.IsReachable(item);
			// This reduces to reachable or showInvalidTiles, so an unreachable tile keeps its
			// previous colour when showInvalidTiles is false.
			if (digTileHelper[item] || (!digTileHelper[item] && showInvalidTiles))
			{
				item.SetDigSiteColor(true, digTileHelper[item]);
			}
		}	
	}
	
	/// <summary>
	/// Shows or hides only the tags recorded as unreachable in the last UpdateTileColorsForDigTiles
	/// pass. That pass must have run at least once so digTileHelper exists, and tags added since
	/// then are skipped.
	/// </summary>
	public void ShowNonReachableDigTiles(bool show)
	{
		ZoneGridElement item;
		for (int i = 0; i < digTiles.Count; i++)
		{
			item = digTiles[i];
			if (digTileHelper.ContainsKey(item))
			{
				if (digTileHelper[item] == false)
				{
					item.SetDigSiteColor(show, false);
				}
			}
		}	
	}
	
	/// <summary>
	/// Walks breadth-first through connected dig-tagged tiles from the given tile. It succeeds as
	/// soon as a visited tile touches a non-obstacle tile or a tag already found reachable, and
	/// fails when one touches a tag already found unreachable. Reachability is tested first, so it
	/// wins. Example: tag B sits under tag A, and A touches an open tunnel; whichever is checked
	/// first, the walk from B reaches A and returns true.
	/// </summary>
	private bool IsReachable(ZoneGridElement tile)
	{
		Dictionary<ZoneGridElement, bool> processed = new Dictionary<ZoneGridElement, bool>();
		List<ZoneGridElement> q = new List<ZoneGridElement>();
		q.Add(tile);

		while (q.Count > 0)
		{
			// RemoveAt(0) gives first-in, first-out order; a tile queued twice is skipped by the
			// processed check.
			ZoneGridElement item = q[0];
			q.RemoveAt(0);
			if (processed.ContainsKey(item))
			{
				continue;
			}

			if (this.HasReachableNeighbor(item))
			{
				return true;
			}

			if (this.HasNonReachableNeighbor(item))
			{
				return false;
			}

			processed.Add(item, true);
			List<ZoneGridElement> neighbors = GetReachabilityNeighbors(item);
			for (int i = 0; i < neighbors.Count; i++)
			{
				ZoneGridElement neighbor = neighbors[i];
                // Only tagged tiles extend the walk, so a cluster of tags counts as reachable as a
                // whole when any member borders open space.
                if (!processed.ContainsKey(neighbor) && neighbor.tag_Dig)
                {
                    q.Add(neighbor);
                }
			}
		}

		return false;
	}
	
	/// <summary>
	/// True when any of the four neighbours is not an A* obstacle, whatever its tags, or is a tag
	/// already marked reachable in digTileHelper.
	/// </summary>
	private bool HasReachableNeighbor(ZoneGridElement tile)
	{
		List<ZoneGridElement> neighbors = GetReachabilityNeighbors(tile);
		ZoneGridElement item;
		for (int i = 0; i < neighbors.Count; i++)
		{
			item = neighbors[i];
			if (!item.aStarObstacle)
			{
				return true;
			}
			
			if (digTileHelper.ContainsKey(item))
			{
				if (digTileHelper[item] == true)
				{
					return true;
				}
			}
		}

		return false;
	}
	
	/// <summary>
	/// True when a neighbour is a tag already marked unreachable; neighbours not yet in
	/// digTileHelper do not count.
	/// </summary>
	private bool HasNonReachableNeighbor(ZoneGridElement tile)
	{
		List<ZoneGridElement> neighbors = GetReachabilityNeighbors(tile);
		for (int i = 0; i < neighbors.Count; i++)
		{
			ZoneGridElement item = neighbors[i];
			if (digTileHelper.ContainsKey(item))
			{
				if (digTileHelper[item] == false)
				{
					return true;
				}
			}
		}

		return false;
	}
	
	/// <summary>
	/// Returns four-way neighbours in left, up, right, down order with no collision filtering.
	/// Sides off the grid are dropped, and a row of -1 yields skyGridElement through GetTile.
	/// </summary>
	private List<ZoneGridElement> GetReachabilityNeighbors(ZoneGridElement tile)
	{
		List<ZoneGridElement> neighbors = new List<ZoneGridElement>();
		int x = (int)tile.position.x;
		int y = (int)tile.position.y;
		
		// left
		ZoneGridElement item = GetTile(x - 1, y);
		if (item != null)
			neighbors.Add(item);
		
		// up
		item = GetTile(x, y - 1);
		if (item != null)
			neighbors.Add(item);
		
		// right
		item = GetTile(x + 1, y);
		if (item != null)
			neighbors.Add(item);
		
		// down
		item = GetTile(x, y + 1);
		if (item != null)
			neighbors.Add(item);
		
		return neighbors;
	}
	
	public void Awake()
	{
		Application.targetFrameRate = 60;
	}
	
	public override void TouchDragStart()
	{
	}
	
	public override void TouchDrag()
	{
		if (MonoSingletonNoCreate<InputManager>.instance.panning)
		{
		}
	}
	
	/// <summary>
	/// Ending a drag only forwards the release to the camera; unlike TouchRelease, no tile action
	/// runs and the selection stays.
	/// </summary>
	public override void TouchDragRelease(Vector2 inPos)
	{
		MonoSingletonNoCreate<Camera_Underground>.instance.TouchRelease();
	}
	
	/// <summary>
	/// Selects a bunny, furniture piece or plant patch and shows the matching popup, or clears all
	/// selections when given null. It does nothing until zoneInitted has set initted.
	/// </summary>
	public void SelectTouchable(Touchable inTouchable)
	{
		if(!initted)
		{
			return;
		}

		// Each kind is cleared only when the new touch is not of that kind. Touching furniture
		// therefore closes plant-patch popups but leaves a selected bunny selected; only null
		// deselects the bunny.
		if (inTouchable == null || inTouchable.touchableType != TouchableType.Furniture)
		{
			this.hideAllFurniturePopupsExcept(null);
			this.selectedFurniture = null;
		}
		
		if (inTouchable == null || inTouchable.touchableType != TouchableType.PlantPatch)
		{
			if (this.popup_PlantPatch_Actions.shown == true)
			{
				this.hideZonePopup(this.popup_PlantPatch_Actions);   
				this.selectedPlantPatch = null;
			}
		}
		
		if (inTouchable == null)
		{
			this.hideZonePopup(this.popup_Bunny_Actions);
			if (this.selectedBunny != null)
			{
				// The deselected bunny's state machine is forced out of its current state before
				// the reference is dropped.
				SimpleStateMachine component = this.selectedBunny.GetComponent<SimpleStateMachine>() as SimpleStateMachine;
				component.ForceExitCurrentState();
			}
			this.selectedBunny = null;
		}
		
		if (inTouchable == null)
		{
			return;
		}
		
		switch (inTouchable.touchableType)
		{
			case TouchableType.Bunny:
			{
				// Tutorial gates block bunny and furniture selection entirely. Tapping the bunny
				// or furniture that is already selected changes nothing.
				if (!MonoSingleton<TutorialManager>.instance.allowBunnyCard) 
				{
					return;
				}
				if (this.selectedBunny != inTouchable.transform)
				{
					if (this.selectedBunny != null)
					{
						SimpleStateMachine component = this.selectedBunny.GetComponent<SimpleStateMachine>() as SimpleStateMachine;
						component.ForceExitCurrentState();
					}
					this.selectedBunny = inTouchable.transform;
					SimpleStateMachine component2 = this.selectedBunny.GetComponent<SimpleStateMachine>() as SimpleStateMachine;
					component2.SetState("Attention Transition");
					// The bunny card is shown through HUDManager rather than showZonePopup, so
					// trackAnalytics records nothing when it opens.
					HUDManager.instance.ShowPopup("Bunny_Card", false, false);
				}
				break;
			}
			case TouchableType.Furniture:
			{
				if (!MonoSingleton<TutorialManager>.instance.allowTouchFurniture) 
				{
					return;
				}
				if (this.selectedFurniture != inTouchable.transform)
				{
					this.selectedFurniture = inTouchable.transform;
					Furniture component3 = this.selectedFurniture.GetComponent<Furniture>() as Furniture;
					DanceFloor component4 = this.selectedFurniture.GetComponent<DanceFloor>() as DanceFloor;
					Egg component5 = this.selectedFurniture.GetComponent<Egg>() as Egg;
					// The popup is chosen in priority order. An egg, or a dance floor holding one,
					// shows nothing. An empty dance floor shows its actions only once a given
					// quest is complete. Breeding and breed-start floors get their own popups. A
					// mine, or energy-producing furniture in use, gets the interact popup. For
					// anything else, editSpin true picks the furniture popup and false the wall
					// furniture popup.
					if (component5 || (component4 != null && component4.hasEgg))
					{
						this.hideAllFurniturePopupsExcept(null);
					}
					else if (component4 != null && component4.state == DanceFloorStateEnum.Empty)
					{
						if (MonoSingleton<QuestData>.instance.IsQuestComplete("0x5244a49800800001"))
						{
							this.hideAllFurniturePopupsExcept(this.popup_DanceFloor_Actions);
							this.showZonePopup(this.popup_DanceFloor_Actions, this.selectedFurniture);
						}
					}
					else if (component4 != null && component4.state == DanceFloorStateEnum.Breeding)
					{
						this.hideAllFurniturePopupsExcept(this.popup_Breeding);
						this.showZonePopup(this.popup_Breeding, this.selectedFurniture);
					}
					else if (component4 != null && component4.state == DanceFloorStateEnum.BreedStart)
					{
						this.hideAllFurniturePopupsExcept(this.popup_Breed_Start);
						this.showZonePopup(this.popup_Breed_Start, this.selectedFurniture);
					}
					else if (component3.isAMine || (component3.itemDef.furnitureEnergyGainedPerMinute > 0f && component3.IsInteracting()))
					{
						this.hideAllFurniturePopupsExcept(this.popup_Furniture_Interact);
						this.showZonePopup(this.popup_Furniture_Interact, this.selectedFurniture);
					}
					else if (!component3.editSpin)
					{
						this.hideAllFurniturePopupsExcept(this.popup_WallFurniture_Actions);
						this.showZonePopup(this.popup_WallFurniture_Actions, this.selectedFurniture);
					}
					else
					{
						this.hideAllFurniturePopupsExcept(this.popup_Furniture_Actions);
						this.showZonePopup(this.popup_Furniture_Actions, this.selectedFurniture);
					}
				}
				break;
			}
			case TouchableType.PlantPatch:
			{
				// A newly tapped plant patch gets the actions popup, which follows it; tapping the
				// selected patch again does nothing.
				if (this.selectedPlantPatch != inTouchable.transform)
				{
					this.selectedPlantPatch = inTouchable.transform;
					this.showZonePopup(this.popup_PlantPatch_Actions, this.selectedPlantPatch);                    
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Hides each of the six furniture-related popups except the one given; pass null to hide all
	/// six.
	/// </summary>
	private void hideAllFurniturePopupsExcept(Popup popup)
	{
		if (popup != this.popup_Furniture_Actions) 
		{
			this.hideZonePopup(this.popup_Furniture_Actions);
		}
		if (popup != this.popup_WallFurniture_Actions) 
		{
			this.hideZonePopup(this.popup_WallFurniture_Actions);
		}
		if (popup != this.popup_DanceFloor_Actions) 
		{
			this.hideZonePopup(this.popup_DanceFloor_Actions);
		}
		if (popup != this.popup_Furniture_Interact) 
		{
			this.hideZonePopup(this.popup_Furniture_Interact);
		}
		if (popup != this.popup_Breed_Start) 
		{
			this.hideZonePopup(this.popup_Breed_Start);
		}
		if (popup != this.popup_Breeding) 
		{
			this.hideZonePopup(this.popup_Breeding);
		}
	}
	
	/// <summary>
	/// Hides a popup that is shown and records the close; a popup already hidden produces no
	/// analytics event.
	/// </summary>
	private void hideZonePopup(Popup popup)
	{       
		if (popup == null) 
		{
			return;
		}
		if (popup.shown)
		{
			popup.Hide();
			this.trackAnalytics(popup, true);
		}
	}
	
	/// <summary>
	/// A null followTransform keeps whatever the popup followed before. Analytics runs before Show
	/// so trackAnalytics can see whether the popup was already open and avoid pushing a second card
	/// for it.
	/// </summary>
	private void showZonePopup(Popup popup, Transform followTransform = null)
	{
		if (popup == null) 
		{
			return;
		}
		if (followTransform != null)
		{
			popup.followTransform = followTransform;
		}
		this.trackAnalytics(popup, false);
		popup.Show();
	}

	/// <summary>
	/// Plant-patch popups are never tracked. Closing pops a card. Opening pushes a card only if the
	/// popup was not already shown, then tracks the attribute chosen for that popup. Popups with no
	/// attribute, such as the bunny card, are not tracked on opening.
	/// </summary>
	private void trackAnalytics(Popup popup, bool isClosingPopup)
	{
		if (popup == this.popup_PlantPatch_Actions)
		{
			return;
		}

		if (isClosingPopup)
		{
			AnalyticsControl.popCard();
		}
		else
		{
			String attribute = String.Empty;
			if (popup == this.popup_Furniture_Actions || popup == this.popup_WallFurniture_Actions)
			{
				// The attribute names the selected furniture by its item description, so
				// selectedFurniture must be set before this popup is shown, as SelectTouchable
				// does.
				Furniture furniture = this.selectedFurniture.GetComponent<Furniture>() as Furniture;
				attribute = "/furniture#" + furniture.itemDef.description;
			}
			else if (popup == this.popup_DanceFloor_Actions)
			{
				attribute = "/danceFloor";
			}
			else if (popup == this.popup_Furniture_Interact)
			{
				attribute = "/popup#gemDigCard";
			}
			else if (popup == this.popup_Breed_Start)
			{
				attribute = "/danceFloor#chooseSong";
			}
			else if (popup == this.popup_Breeding)
			{
				attribute = "/danceFloor#breeding";
			}
			
			if (attribute != String.Empty)
			{
				if (!popup.shown)
				{
					AnalyticsControl.pushCard();
				}

				AnalyticsControl.trackCard(attribute, false);
			}

		}
	}
	
	private void Start()
	{
	}
	
	/// <summary>
	/// Builds the empty grid and the world presentation, and must run before dataInit, which writes
	/// into zoneGrid. callBack is invoked synchronously at the end.
	/// </summary>
	public void init(Action callBack)
	{
		this.zoneGrid = new ZoneGrid(this.gridSizeX, this.gridSizeY);
		for (int i = 0; i < this.gridSizeX; i++)
		{
			for (int j = 0; j < this.gridSizeY; j++)
			{
				this.zoneGrid.grid[i, j] = new ZoneGridElement();
                this.zoneGrid.grid[i, j].Init();

                // Each band of eight rows shares a dig cost from digLayerDefs, and full HP equals
                // that cost; row 17, for example, uses index 2.
                int index = j / 8;
                this.zoneGrid.grid[i, j].maxHP = PlayerData.instance.digLayerDefs[index].cost;
				this.zoneGrid.grid[i, j].hp = this.zoneGrid.grid[i, j].maxHP;
				this.zoneGrid.grid[i, j].position = new Vector3((float)i, (float)j, 0f);
				
				// Row 0 always starts dug and row 1 keeps the state Init leaves it in. Deeper rows
				// are dug only for the Blank test layout, or on even rows for EveryOther.
				if (j == 0)
				{
					zoneGrid.grid[i, j].setToRoughDugState();
				}
				else if (j > 1)
				{
					if (this.gridTestLayout == GridTestLayout.Blank)
					{
						this.zoneGrid.grid[i, j].setToRoughDugState();
					} 
					else if (this.gridTestLayout == GridTestLayout.EveryOther && j % 2 == 0)
					{
						this.zoneGrid.grid[i, j].setToRoughDugState();
					}
				}
			}
		}
		foreach (Transform transform in this.plantPatchesGroup)
		{
			PlantPatch component = transform.GetComponent<PlantPatch>() as PlantPatch;
			component.Init();
		}
		// The world is always looked up by this fixed name, which also prefixes the dirt layer
		// material names below.
		String worldName = "Appondale";
		WorldDef worldDefWithName = WorldData.instance.GetWorldDefWithName(worldName);
		WorldArtObject worldArt = null;
		// When the top-level art prefab exists, it is parented under the camera's art root and its
		// day and night object lists are added to DayCycleManager.
		GameObject prefabWithID3 = MonoSingleton<PrefabManager>.instance.GetPrefabWithID("World:" + worldDefWithName.topLevelArt, default(Vector3), default(Quaternion));
		if (prefabWithID3 != null)
		{
			prefabWithID3.transform.parent = MonoSingletonNoCreate<Camera_Underground>.instance.artTopLevelObject;
			prefabWithID3.transform.localPosition = Vector3.zero;
			worldArt = prefabWithID3.GetComponent<WorldArtObject>();
			if (worldArt != null)
			{
				MonoSingleton<DayCycleManager>.instance.fullDarkObjects.AddRange(worldArt.fullDarkObjects);
				MonoSingleton<DayCycleManager>.instance.fullDarkObjects_Low.AddRange(worldArt.fullDarkObjects_Low);
				MonoSingleton<DayCycleManager>.instance.fullLightObjects.AddRange(worldArt.fullLightObjects);
				MonoSingleton<DayCycleManager>.instance.fullLightObjects_Low.AddRange(worldArt.fullLightObjects_Low);
				MonoSingleton<DayCycleManager>.instance.dayNightObjects.AddRange(worldArt.dayNightObjects);
			}
		}
		// Seasonal art is skipped when the world def gives an empty name or "-1".
		if (worldDefWithName.seasonalArt != string.Empty
			&& worldDefWithName.seasonalArt != "-1")
		{
			GameObject prefabWithID4 = MonoSingleton<PrefabManager>.instance.GetPrefabWithID("World:" + worldDefWithName.seasonalArt, default(Vector3), default(Quaternion));
			if (prefabWithID4 != null)
			{
				prefabWithID4.transform.parent = MonoSingletonNoCreate<Camera_Underground>.instance.seasonalTopLevelObject;
				prefabWithID4.transform.position = Vector3.zero;
			}
		}
		GameObject prefabWithID5 = MonoSingleton<PrefabManager>.instance.GetPrefabWithID("World:Lava", default(Vector3), default(Quaternion));
		if (prefabWithID5 != null)
		{
			MonoSingletonNoCreate<Camera_Underground>.instance.lavaObject = prefabWithID5.transform;
		}
		MonoSingletonNoCreate<Camera_Underground>.instance.minX = worldDefWithName.cameraMinXSize;
		MonoSingletonNoCreate<Camera_Underground>.instance.minY = worldDefWithName.cameraMinYSize;
		MonoSingletonNoCreate<Camera_Underground>.instance.maxX = worldDefWithName.cameraMaxXSize;
		MonoSingletonNoCreate<Camera_Underground>.instance.maxY = worldDefWithName.cameraMaxYSize;
		// Loads six dirt layer materials by name, adding "_LQ" when qualityLevel is 0 or below;
		// for example, k = 0 at low quality loads "Appondale_Dirt_Layer_1_LQ". Both side renderers
		// of a layer share the one material.
		for (int k = 0; k < 6; k++)
		{
			this.layers[k].mat = (Resources.Load(string.Concat(new string[]
			{
				worldName,
				"_Dirt_Layer_",
				"" + (k + 1),
				(int)MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel > 0 ? string.Empty : "_LQ"
			}), typeof(Material)) as Material);
			this.layers[k].tex = this.layers[k].mat.GetTexture("_MainTex");
			this.layers[k].leftRenderer.sharedMaterial = this.layers[k].mat;
			this.layers[k].rightRenderer.sharedMaterial = this.layers[k].mat;
		}
		MonoSingleton<DayCycleManager>.instance.isAlwaysNight = worldDefWithName.alwaysNight;
		// Popup references are resolved here by prefab name; SelectTouchable and the popup helpers
		// use them from then on.
		popup_Bunny_Actions = HUDManager.instance.GetPopupPrefabWithName("Bunny_Card");
		popup_Furniture_Actions = HUDManager.instance.GetPopupPrefabWithName("Object_Furniture");
		popup_WallFurniture_Actions = HUDManager.instance.GetPopupPrefabWithName("Object_Furniture_Wall");
		popup_DanceFloor_Actions = HUDManager.instance.GetPopupPrefabWithName("Object_Furniture_DanceFloor");
		popup_Furniture_Interact = HUDManager.instance.GetPopupPrefabWithName("Object_Furniture_Interact");
		popup_PlantPatch_Actions = HUDManager.instance.GetPopupPrefabWithName("Object_PlantPatch");
		popup_Breed_Start = HUDManager.instance.GetPopupPrefabWithName("Object_BreedStart");
		popup_Breeding = HUDManager.instance.GetPopupPrefabWithName("Object_Breeding");
		callBack();
	}
	
	/// <summary>
	/// Fills the grid with saved or debug content and spawns the den's objects; init must have
	/// built zoneGrid first. Each saved record is spawned inside its own try/catch, so one bad
	/// entry is reported and the rest still load.
	/// </summary>
	public void dataInit(Action callBack)
	{
        // Column 3 of rows 0 and 1 is set Rough before either branch runs.
        this.zoneGrid.grid[3, 0].digState = DigStateEnum.Rough;
        this.zoneGrid.grid[3, 1].digState = DigStateEnum.Rough;
		// With both debug flags set, saved data is ignored. An optional Room test layout is
		// carved, the configured bunny and furniture spawns are placed, and the method returns
		// early.
		if (MonoSingletonNoCreate<DebugManager>.instance.dontLoadFromDatabaseOrUseLocalStorage && MonoSingletonNoCreate<DebugManager>.instance.skipTutorial)
		{
			switch (this.gridTestLayout)
			{
				case GridTestLayout.Room:
					this.zoneGrid.grid[2, 4].setToRoughDugState();
					this.zoneGrid.grid[3, 4].setToRoughDugState();
					this.zoneGrid.grid[4, 4].setToRoughDugState();
					this.zoneGrid.grid[5, 4].setToRoughDugState();
					this.zoneGrid.grid[6, 4].setToRoughDugState();
					this.zoneGrid.grid[7, 4].setToRoughDugState();
					this.zoneGrid.grid[8, 4].setToRoughDugState();
					this.zoneGrid.grid[9, 4].setToRoughDugState();
					this.zoneGrid.grid[3, 3].setToRoughDugState();
					this.zoneGrid.grid[7, 4].setToRoughDugState();
					this.zoneGrid.grid[7, 5].setToRoughDugState();
					this.zoneGrid.grid[7, 6].setToRoughDugState();
					this.zoneGrid.grid[7, 7].setToRoughDugState();
					this.zoneGrid.grid[7, 8].setToRoughDugState();
					this.zoneGrid.grid[7, 9].setToRoughDugState();
					this.zoneGrid.grid[3, 0].setToRoughDugState();
					this.zoneGrid.grid[3, 1].setToRoughDugState();
					this.zoneGrid.grid[3, 2].setToRoughDugState();
					this.zoneGrid.grid[8, 3].setToRoughDugState();
					this.zoneGrid.grid[8, 4].setToRoughDugState();
					this.zoneGrid.grid[8, 5].setToRoughDugState();
					this.zoneGrid.grid[8, 6].setToRoughDugState();
					this.zoneGrid.grid[8, 7].setToRoughDugState();
					this.zoneGrid.grid[8, 8].setToRoughDugState();
					this.zoneGrid.grid[8, 9].setToRoughDugState();
					this.zoneGrid.grid[9, 3].setToRoughDugState();
					this.zoneGrid.grid[9, 4].setToRoughDugState();
					this.zoneGrid.grid[9, 5].setToRoughDugState();
					this.zoneGrid.grid[9, 6].setToRoughDugState();
					this.zoneGrid.grid[9, 7].setToRoughDugState();
					this.zoneGrid.grid[9, 8].setToRoughDugState();
					this.zoneGrid.grid[9, 9].setToRoughDugState();
					this.zoneGrid.grid[10, 9].setToRoughDugState();
					this.zoneGrid.grid[11, 9].setToRoughDugState();
					this.zoneGrid.grid[12, 9].setToRoughDugState();
					this.zoneGrid.grid[10, 8].setToRoughDugState();
					this.zoneGrid.grid[11, 8].setToRoughDugState();
					this.zoneGrid.grid[12, 8].setToRoughDugState();
					this.zoneGrid.grid[10, 7].setToRoughDugState();
					this.zoneGrid.grid[11, 7].setToRoughDugState();
					this.zoneGrid.grid[12, 7].setToRoughDugState();
					break;
				case GridTestLayout.Blank:
					break;
				default:
					break;
			}
			// zoneInitted builds every tile before anything is spawned, in both branches.
			this.zoneInitted();
			BunnySpawn[] array = this.bunnySpawns;
			for (int i = 0; i < array.Length; i++)
			{
				BunnySpawn bunnySpawn = array[i];
				InventoryItemDef itemDefWithDefID = MonoSingleton<ItemData>.instance.GetItemDefWithDefID(bunnySpawn.bunnyID);
				// Debug bunnies start with a fresh guid, experience 10000 and energy 10. Furniture
				// spawns whose def ID is unknown are skipped.
				FSMBunny component = MonoSingleton<BunnySpawner>.instance.SpawnBunny(new BunnySpawnProps
				{
					guid = MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("normal"),
					name = bunnySpawn.name,
					tilePos = new Vector2(bunnySpawn.tilePos.x, bunnySpawn.tilePos.y),
					bunnyDefID = itemDefWithDefID.defID,
					experience = 10000,
					energy = 10f
			});
			}
			FurnitureSpawn[] array2 = this.furnitureSpawns;
			for (int i = 0; i < array2.Length; i++)
			{
				FurnitureSpawn furnitureSpawn = array2[i];
				InventoryItemDef itemDefWithDefID2 = MonoSingleton<ItemData>.instance.GetItemDefWithDefID(furnitureSpawn.furnitureID);
				if (itemDefWithDefID2 != null)
				{
					MonoSingleton<FurnitureSpawner>.instance.SpawnFurniture(new FurnitureSpawnProps
					{
						guid = MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("normal"),
						tilePos = new Vector2(furnitureSpawn.tilePos.x, furnitureSpawn.tilePos.y),
						rotation = Quaternion.identity,
						furnitureDefID = itemDefWithDefID2.defID
					});
				}
			}
            MonoSingleton<GemDigSpawner>.instance.InitGems();
			callBack.Invoke();
			return;
		}
		this.zoneInitted();
		using (Dictionary<int, BunnyState>.Enumerator enumerator = BunnyDataControl.instance.dataManager.voItems.serializableItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, BunnyState> current = enumerator.Current;
				try
				{
					BunnyState value = current.Value;
					// Records with no guid or no def are skipped. A saved position outside the box
					// isOutOfBounds tests is moved to (5, 0). The saved y, stored as a negative
					// world value, is negated into a tile row.
					if (value.guid > 0 && !string.IsNullOrEmpty(value.bunnyDefID))
					{
						if (isOutOfBounds(value.position))
						{
							value.position.x = 5.0f;
							value.position.y = 0.0f;
						}

						FSMBunny component = MonoSingleton<BunnySpawner>.instance.SpawnBunny(new BunnySpawnProps
						{
							guid = value.guid,
							name = value.name,
							tilePos = new Vector2(value.position.x, value.position.y * -1f),
							bunnyDefID = value.bunnyDefID,
							experience = value.experience,
							energy = value.energy
						});
					}
				}
				catch (Exception ex)
				{
					MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(ex, this);
				}
			}
		}
		BunnyDataControl.instance.dataManager.parseChildren();
		// Dance floors spawned below are kept by guid, so their saved state and any saved eggs can
		// be attached after all furniture exists.
		Dictionary<int, DanceFloor> dictionary = new Dictionary<int, DanceFloor>();
		using (Dictionary<int, FurnitureState>.Enumerator enumerator2 = FurnitureDataControl.instance.dataManager.voItems.serializableItems.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				KeyValuePair<int, FurnitureState> current2 = enumerator2.Current;
				try
				{
					FurnitureState value2 = current2.Value;
					if (value2.guid > 0 && !string.IsNullOrEmpty(value2.furnitureDefID))
					{
						Furniture furniture = MonoSingleton<FurnitureSpawner>.instance.SpawnFurniture(new FurnitureSpawnProps
						{
							guid = value2.guid,
							tilePos = new Vector2(value2.tilePos.x, value2.tilePos.y * -1f),
							gameRotation = value2.gameRotation,
							rotation = new Quaternion(value2.rotation.x, value2.rotation.y, value2.rotation.z, value2.rotation.w),
							furnitureDefID = value2.furnitureDefID
						});
						// Saved gems are copied over only when positive; otherwise the spawned
						// furniture keeps its own value.
						if (value2.currentGems > 0.0)
						{
							furniture.currentGems = value2.currentGems;
						}
						if (furniture is DanceFloor)
						{
							dictionary.Add(furniture.guid, furniture as DanceFloor);
						}
					}
				}
				catch (Exception ex2)
				{
					MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(ex2, this);
				}
			}
		}
		FurnitureDataControl.instance.dataManager.parseChildren();
		// Interacting bunnies are copied into an array first and then spawned from that snapshot.
		BunnyState[] array3 = new BunnyState[BunnyInteractingDataControl.instance.dataManager.voItems.serializableItems.Count];
		int num = 0;
		using (Dictionary<int, BunnyState>.Enumerator enumerator3 = BunnyInteractingDataControl.instance.dataManager.voItems.serializableItems.GetEnumerator())
		{
			while (enumerator3.MoveNext())
			{
				KeyValuePair<int, BunnyState> current3 = enumerator3.Current;
				array3[num] = current3.Value;
				num++;
			}
		}
		bool flag = false;
		for (int i = 0; i < array3.Length; i++)
		{
			try
			{
				if (array3[i] != null)
				{
					BunnyState bunnyState = array3[i];
					if (bunnyState != null && !string.IsNullOrEmpty(bunnyState.bunnyDefID))
					{
						FSMBunny fsmbunny = MonoSingleton<BunnySpawner>.instance.SpawnBunny(new BunnySpawnProps
						{
							guid = bunnyState.guid,
							name = bunnyState.name,
							tilePos = new Vector2(bunnyState.position.x, bunnyState.position.y * -1f),
							bunnyDefID = bunnyState.bunnyDefID,
							experience = bunnyState.experience,
							energy = bunnyState.energy
						});
						// Each interacting bunny is linked to the furniture matching its saved
						// interactFurnitureGuid, at its saved node. A missing furniture, a missing
						// def or a null entry sets flag, and cleanupList then runs once after the
						// loop.
						bool flag2 = false;
						foreach (Transform transform in this.furnitureGroup)
						{
							Furniture component2 = transform.GetComponent<Furniture>() as Furniture;
							if (bunnyState.interactFurnitureGuid == component2.guid)
							{
								fsmbunny.SetInteractFurniture(component2, bunnyState.interactiveNodeIdx);
								flag2 = true;
								break;
							}
						}
						if (!flag2)
						{
							flag = true;
						}
					}
					else
					{
						flag = true;
					}
				}
				else
				{
					flag = true;
				}
			}
			catch (Exception ex3)
			{
				MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(ex3, this);
			}
		}
		if (flag)
		{
			(BunnyInteractingDataControl.instance.dataManager as BunnyInteractingDataManager).cleanupList();
		}
		using (Dictionary<int, DanceFloor>.Enumerator enumerator4 = dictionary.GetEnumerator())
		{
			while (enumerator4.MoveNext())
			{
				KeyValuePair<int, DanceFloor> current4 = enumerator4.Current;
				try
				{
					// A dance floor with no saved DanceFloorState throws KeyNotFoundException
					// here; the catch reports it and the loop moves on to the next floor.
					DanceFloorState danceFloorState = (FurnitureDataControl.instance.dataManager as FurnitureDataManager).danceFloorVoItems.serializableItems[current4.Key];
					current4.Value.initState(danceFloorState.state, danceFloorState.speciesId, danceFloorState.eggReservedGuid);
				}
				catch (Exception ex4)
				{
					MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(ex4, this);
				}
			}
		}
		using (Dictionary<int, BugState>.Enumerator enumerator5 = BugDataControl.instance.dataManager.voItems.serializableItems.GetEnumerator())
		{
			while (enumerator5.MoveNext())
			{
				KeyValuePair<int, BugState> current5 = enumerator5.Current;
				try
				{
					BugState value3 = current5.Value;
					BugSpawner.instance.spawnBug(new BugSpawnProps
					{
						guid = value3.guid,
						position = new Vector2(value3.position.x, value3.position.y),
						patternID = value3.patternID
					});
				}
				catch (Exception ex5)
				{
					MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(ex5, this);
				}
			}
		}
		BugDataControl.instance.dataManager.parseChildren();
		using (Dictionary<int, EggState>.Enumerator enumerator6 = EggDataControl.instance.dataManager.voItems.serializableItems.GetEnumerator())
		{
			while (enumerator6.MoveNext())
			{
				KeyValuePair<int, EggState> current6 = enumerator6.Current;
				try
				{
					EggState value4 = current6.Value;
					EggSpawnProps eggSpawnProps = new EggSpawnProps();
					eggSpawnProps.guid = value4.guid;
					// Eggs spawn at a fixed tile and are then attached to the dance floor saved in
					// danceFloorGuid. An egg whose floor is not in the dictionary throws, and the
					// catch reports it.
					eggSpawnProps.tilePos = new Vector2(9f, 7f);
					eggSpawnProps.setFromBitState(value4.state, value4.speciesId);
					Egg egg = MonoSingleton<EggSpawner>.instance.SpawnEgg(eggSpawnProps);
					dictionary[value4.danceFloorGuid].attachEggToDanceFloor(egg);
				}
				catch (Exception ex6)
				{
					MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(ex6, this);
				}
			}
		}
		EggDataControl.instance.dataManager.parseChildren();
		// All three applyDeltaTime calls share one try/catch, so a failure in an earlier call
		// skips the later ones.
		if (UserControl.IsMyDen)
		{
			try
			{
				BunnyDataControl.instance.dataManager.applyDeltaTime(-1.0);
				BunnyInteractingDataControl.instance.dataManager.applyDeltaTime(-1.0);
				PlantPatchDataControl.instance.dataManager.applyDeltaTime(-1.0);
			}
			catch (Exception ex7)
			{
				MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(ex7, this);
			}
		}
		// Count data is loaded before quests are refreshed from it, and callBack runs last.
		CountData.instance.SetCountDataList(CountDataControl.instance.dataManager.voItems.serializableItems);
		CountData.instance.updateAllQuestsWithCountData();
		callBack.Invoke();
	}
	
	/// <summary>
	/// Tests saved world-space coordinates, where y is negative underground: x must stay within -1
	/// to 23 and y within -45 to 1. Example: (10, -50) is out of bounds, while (10, -40) is not.
	/// </summary>
	public bool isOutOfBounds(BVVector3 position)
	{
		return position.x < -1.0f 
			|| position.x > 23.0f 
			|| position.y > 1.0f 
			|| position.y < -45.0f;
	}

	/// <summary>
	/// One-time setup guarded by the static initted flag. It registers TTUpdate every 0.1 seconds,
	/// builds every tile, initialises and refreshes the grid-select rows, then applies the dig
	/// limits for the player's level. Later calls do nothing until OnDestroy clears the flag.
	/// </summary>
	public void zoneInitted()
	{
		if (!Zone.initted)
		{
			Zone.initted = true;
			IntervalControl.registerTimeCallBack(new Action<float>(TTUpdate), 0.1f, true);
			AutoSetAllTiles();
			MonoSingleton<GridSelectManager>.instance.init();
			MonoSingleton<GridSelectManager>.instance.UpdateAllRows();
			PlayerData.instance.SetDigLimitsToLevel();
		}
	}
			                       
	/// <summary>
	/// Resets the search fields on the nodes the previous AStarSearch touched. Without this, a
	/// stale aStarParent could splice an old route into GetPath, and stale costs would make the
	/// open and closed comparisons skip better routes.
	/// </summary>
	public void ClearAllParents()
	{
		if (lastTouchedNodes.Count > 0)
		{
			foreach (ZoneGridElement node in lastTouchedNodes)
			{
				node.aStarParent = null;
				node.aStarEstimatedTotalCost = 0;
				node.aStarCostSoFar = 1;
			}
			lastTouchedNodes.Clear();
		}
	}
	
	/// <summary>
	/// Builds every cell, column by column. Each call also revisits neighbours within two steps,
	/// but those return early after their crack update when their chosen type is unchanged.
	/// </summary>
	public void AutoSetAllTiles()
	{
		for(int i = 0; i < gridSizeX; i++)
		{
			for(int j = 0; j < gridSizeY; j++)
			{
				AutoSetTile(i, j, 2);
			}
		}
	}
	
	/// <summary>
	/// Compares two nine-entry dig-state patterns and always ignores index 4, the centre. Without
	/// inNeedDiagonal it also ignores indices 0, 2, 6 and 8, leaving the four edge neighbours. Only
	/// inPattern1's length bounds the loop.
	/// </summary>
	public bool ComparePattern(DigStateEnum[] inPattern1, DigStateEnum[] inPattern2, bool inNeedDiagonal)
	{
		for(int i = 0; i < (int)inPattern1.Length; i++)
		{
			if(inNeedDiagonal || (!inNeedDiagonal && i != 0 && i != 2 && i != 6 && i != 8))
			{
				if(i != 4)
				{
					if(inPattern1[i] != inPattern2[i])
					{
						return false;
					}
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// Checks one TileType's pattern around (inX, inY): each entry's offset must point at a cell
	/// with the entry's dig state. Cells off the grid count as Filled, so edge tiles treat the
	/// outside as solid dirt.
	/// </summary>
	public bool ComparePattern(int inX, int inY, PatternEntry[] inEntries)
	{
		foreach(PatternEntry entry in inEntries)
		{
			int posX = inX + (int)entry.pos.x;
			int posY = inY + (int)entry.pos.y;
			DigStateEnum digState = DigStateEnum.Filled;
			if(posX >= 0 && posY >= 0 && posX < this.gridSizeX && posY < this.gridSizeY)
			{
				digState = this.zoneGrid.grid[posX, posY].digState;
			}
			
			if(digState != entry.digState)
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Cells off the grid read as Filled, the same convention ComparePattern uses.
	/// </summary>
	public DigStateEnum GetDigStateForTile(int inX, int inY)
	{
		if(inX >= 0 && inY >= 0 && inX < this.gridSizeX && inY < this.gridSizeY)
		{
			return this.zoneGrid.grid[inX, inY].digState;
		}
		return DigStateEnum.Filled;
	}
	
	/// <summary>
	/// Refreshes the tile and its neighbours at once through an unforced AutoSetTile; nothing is
	/// queued here.
	/// </summary>
	public void QueueDigTile(ZoneGridElement inTile)
	{
		AutoSetTile(inTile, 2);
	}
	
	private void TTUpdate(float deltaTime)
	{
	}
	
	/// <summary>
	/// Element overload: rebuilds the tile, then refreshes the grid-select rows just above, at and
	/// below it.
	/// </summary>
	public void AutoSetTile(ZoneGridElement inTile, int inNeighbors = 2, bool inForceUpdate = false)
	{
		AutoSetTile((int)inTile.position.x, (int)inTile.position.y, inNeighbors, inForceUpdate);
		
		MonoSingleton<GridSelectManager>.instance.UpdateRow((int)inTile.position.y - 1);
		MonoSingleton<GridSelectManager>.instance.UpdateRow((int)inTile.position.y);
		MonoSingleton<GridSelectManager>.instance.UpdateRow((int)inTile.position.y + 1);
    }
	
	/// <summary>
	/// Chooses a tile's TileType from the dig states around it, rebuilds its visuals and colliders,
	/// then recurses into the four neighbours with inNeighbors - 1. With the default 2 it reaches
	/// every cell within two steps, 13 cells through 21 calls, and only the first call can be
	/// forced.
	/// </summary>
	public void AutoSetTile(int inX, int inY, int inNeighbors = 2, bool inForceUpdate = false)
	{
		if(inX < 0 || inY < 0 || inX >= this.gridSizeX || inY >= this.gridSizeY)
		{
			return;
		}
		TileType tileType = null;
		// Row 0 always uses upperGroundTileType. Other rows take the first tileTypeDefs entry
		// whose pattern matches, so more specific patterns must come earlier in the array;
		// defaultTileType covers the case where nothing matches.
		if(inY != 0)
        {
			foreach(TileType potentialType in this.tileTypeDefs)
			{
				if(ComparePattern(inX, inY, potentialType.patternEntries))
				{
					tileType = potentialType;
					break;
				}
			}
		}
		else
		{
			tileType = this.upperGroundTileType;
		}
			
		if(tileType == null)
		{
			tileType = this.defaultTileType;
		}
		
		ZoneGridElement zoneGridElement = this.zoneGrid.grid[inX, inY];
		if(zoneGridElement == null)
		{
			Debug.LogWarning("null cElement, possible bug");
			return;
		}

        zoneGridElement.UpdateCrack(ZoneTileDirection.Up);

        // An unforced call whose type is unchanged stops here once the crack is refreshed; this
        // bounds the cost of the neighbour recursion.
        if(zoneGridElement.cTileType == tileType && !inForceUpdate)
		{
			return;
		}
		
		// The old plain and pretty objects are destroyed before anything new is instantiated, so
		// afterwards at most one of the two exists for the element.
		if(zoneGridElement.tileObject != null)
		{
			UnityEngine.Object.Destroy(zoneGridElement.tileObject);
			zoneGridElement.tileObject = null;
		}
		
		if(zoneGridElement.tileObjectPretty != null)
		{
			UnityEngine.Object.Destroy(zoneGridElement.tileObjectPretty);
			zoneGridElement.tileObjectPretty = null;
		}
		
		// A wall decoration that no longer fits, because the tile became a pipe or was filled, is
		// refunded. Its gem and star store costs go back to the player and are logged, and the
		// tile's pretty flag is cleared.
		if (zoneGridElement.isPrettyWall)
		{
			if (tileType.roomType == TileRoomType.Pipe || zoneGridElement.digState == DigStateEnum.Filled)
			{
				if (zoneGridElement.prettyWallDef != null)
				{
					if (zoneGridElement.prettyWallDef.storeCost > 0)
					{
						PlayerData.instance.AddGemsWithText(zoneGridElement.prettyWallDef.storeCost, new Vector3(zoneGridElement.position.x, zoneGridElement.position.y * -1f + 0.5f, zoneGridElement.position.z), true, 0f);
						LoggingControl.logCurrencyAction(LogCurrencyType.Gems, zoneGridElement.prettyWallDef.storeCost, PlayerData.instance.gems, LogCurrencySourceType.Store, LogCurrencySourceId.Decor, zoneGridElement.prettyWallDef.defID);
					}
					if (zoneGridElement.prettyWallDef.storeStarCost > 0)
					{
						PlayerData.instance.AddStars(zoneGridElement.prettyWallDef.storeStarCost, true, 0f);
						LoggingControl.logCurrencyAction(LogCurrencyType.Stars, zoneGridElement.prettyWallDef.storeStarCost, PlayerData.instance.stars, LogCurrencySourceType.Store, LogCurrencySourceId.Decor, zoneGridElement.prettyWallDef.defID);
					}
				}
				zoneGridElement.isPrettyWall = false;
			}
		}
		// A floor decoration is refunded the same way when the tile no longer has a floor or is
		// filled.
		if (zoneGridElement.isPrettyFloor)
		{
			if (tileType.roomType != TileRoomType.HasFloor || zoneGridElement.digState == DigStateEnum.Filled)
			{
				if (zoneGridElement.prettyFloorDef != null)
				{
					if (zoneGridElement.prettyFloorDef.storeCost > 0)
					{
						PlayerData.instance.AddGemsWithText(zoneGridElement.prettyFloorDef.storeCost, new Vector3(zoneGridElement.position.x, zoneGridElement.position.y * -1f + 0.5f, zoneGridElement.position.z), true, 0f);
						LoggingControl.logCurrencyAction(LogCurrencyType.Gems, zoneGridElement.prettyFloorDef.storeCost, PlayerData.instance.gems, LogCurrencySourceType.Store, LogCurrencySourceId.Decor, zoneGridElement.prettyFloorDef.defID);
					}
					if (zoneGridElement.prettyFloorDef.storeStarCost > 0)
					{
						PlayerData.instance.AddStars(zoneGridElement.prettyFloorDef.storeStarCost, true, 0f);
						LoggingControl.logCurrencyAction(LogCurrencyType.Stars, zoneGridElement.prettyFloorDef.storeStarCost, PlayerData.instance.stars, LogCurrencySourceType.Store, LogCurrencySourceId.Decor, zoneGridElement.prettyFloorDef.defID);
					}
				}
				zoneGridElement.isPrettyFloor = false;
			}
		}
		// A tunnel decoration is refunded when the tile stops being a pipe or is filled; this
		// check also runs when only prettyTunnelDef is set.
		if (zoneGridElement.isPrettyTunnel || zoneGridElement.prettyTunnelDef != null)
		{
			if (tileType.roomType != TileRoomType.Pipe || zoneGridElement.digState == DigStateEnum.Filled)
			{
				if (zoneGridElement.prettyTunnelDef != null)
				{
					if (zoneGridElement.prettyTunnelDef.storeCost > 0)
					{
						PlayerData.instance.AddGemsWithText(zoneGridElement.prettyTunnelDef.storeCost, new Vector3(zoneGridElement.position.x, zoneGridElement.position.y * -1f + 0.5f, zoneGridElement.position.z), true, 0f);
						LoggingControl.logCurrencyAction(LogCurrencyType.Gems, zoneGridElement.prettyTunnelDef.storeCost, PlayerData.instance.gems, LogCurrencySourceType.Store, LogCurrencySourceId.Decor, zoneGridElement.prettyTunnelDef.defID);
					}
					if (zoneGridElement.prettyTunnelDef.storeStarCost > 0)
					{
						PlayerData.instance.AddStars(zoneGridElement.prettyTunnelDef.storeStarCost, true, 0f);
						LoggingControl.logCurrencyAction(LogCurrencyType.Stars, zoneGridElement.prettyTunnelDef.storeStarCost, PlayerData.instance.stars, LogCurrencySourceType.Store, LogCurrencySourceId.Decor, zoneGridElement.prettyTunnelDef.defID);
					}
				}
				zoneGridElement.isPrettyTunnel = false;
			}
		}
		
        // The type, obstacle flag and collision type are copied from the new TileType;
        // GetNeighbors and the dig reachability checks read these element fields.
        zoneGridElement.UpdateCrack(ZoneTileDirection.Up);
        zoneGridElement.cTileType = tileType;
        zoneGridElement.aStarObstacle = tileType.aStarObstacle;
        zoneGridElement.collisionType = tileType.collisionType;
		
		// showHasMatAllow decides between the plain and the pretty prefab. A floored tile goes
		// pretty if either its wall or its floor is decorated, while other room types follow their
		// single decoration. Each branch also clears the decoration flags its room type cannot
		// hold.
		bool showHasMat = false;
		bool showHasMatAllow = false;
		if (zoneGridElement.cTileType.roomType == TileRoomType.None || zoneGridElement.cTileType.roomType == TileRoomType.BackWallOnly)
		{
			showHasMat = zoneGridElement.isPrettyWall;
			showHasMatAllow = zoneGridElement.isPrettyWall;
			zoneGridElement.isPrettyTunnel = false;
		}
		else if (zoneGridElement.cTileType.roomType == TileRoomType.HasFloor)
		{
			showHasMat = (zoneGridElement.isPrettyWall && zoneGridElement.isPrettyFloor);
			showHasMatAllow = (zoneGridElement.isPrettyWall || zoneGridElement.isPrettyFloor);
			zoneGridElement.isPrettyTunnel = false;
		}
		else if (zoneGridElement.cTileType.roomType == TileRoomType.Pipe)
		{
			showHasMat = zoneGridElement.isPrettyTunnel;
			showHasMatAllow = zoneGridElement.isPrettyTunnel;
			zoneGridElement.isPrettyWall = false;
			zoneGridElement.isPrettyFloor = false;
		}

		if (tileType.prefab != null)
		{
			if (!showHasMatAllow)
			{
				// The LQ prefab is used when qualityLevel is 0 or below and the type provides one;
				// the plain object is always rotated by zRot.
				if (tileType.prefabLQ != null && (int)MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= 0)
				{
					zoneGridElement.tileObject = (GameObject)Instantiate(tileType.prefabLQ, new Vector3((float)inX, (float)(-(float)inY), 0f), Quaternion.identity);
				}
				else
				{
					zoneGridElement.tileObject = (GameObject)Instantiate(tileType.prefab, new Vector3((float)inX, (float)(-(float)inY), 0f), Quaternion.identity);
				}
				zoneGridElement.tileObject.transform.eulerAngles = new Vector3(0f, 0f, tileType.zRot);
				zoneGridElement.tileObject.transform.parent = this.tilesGroup.transform;
				zoneGridElement.zoneTile = zoneGridElement.tileObject.GetComponent<ZoneTile>();
				zoneGridElement.zoneTilePretty = null;
			}
			else
			{
				// The low-quality pretty prefab is rotated only for the Tunnel collision type,
				// whereas the full pretty prefab is always rotated. Setting one ZoneTile reference
				// clears the other, matching the single object that was built.
				if (tileType.prettyPrefabLQ != null && (int)MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= 0)
				{
					zoneGridElement.tileObjectPretty = (GameObject)Instantiate(tileType.prettyPrefabLQ, new Vector3((float)inX, (float)(-(float)inY), 0f), Quaternion.identity);
					if (tileType.collisionType == TileCollisionType.Tunnel)
					{
						zoneGridElement.tileObjectPretty.transform.eulerAngles = new Vector3(0f, 0f, tileType.zRot);
					}
				}
				else
				{
					zoneGridElement.tileObjectPretty = (GameObject)Instantiate(tileType.prettyPrefab, new Vector3((float)inX, (float)(-(float)inY), 0f), Quaternion.identity);
					zoneGridElement.tileObjectPretty.transform.eulerAngles = new Vector3(0f, 0f, tileType.zRot);
				}
				zoneGridElement.tileObjectPretty.transform.parent = this.tilesGroup.transform;
				zoneGridElement.zoneTilePretty = zoneGridElement.tileObjectPretty.GetComponent<ZoneTile>();
				zoneGridElement.zoneTile = null;
			}
		}
		
		// Creates one collider object per listed direction, tagged Floors by default and placed on
		// layer 11, the layer TouchRelease's floor raycast targets. It is parented to whichever
		// tile object exists, or else placed at the tile's world position under tilesGroup.
		if (tileType.createsCollision)
		{
			List<ZoneTileDirection>.Enumerator enumerator = tileType.collisions.GetEnumerator();
			while (enumerator.MoveNext())
			{
				ZoneTileDirection current = enumerator.Current;
				GameObject gameObject = new GameObject("colliderObject");
				if (zoneGridElement.tileObject != null)
				{
					gameObject.transform.parent = zoneGridElement.tileObject.transform;
					gameObject.transform.rotation = Quaternion.identity;
					gameObject.transform.localPosition = Vector3.zero;
				}
				else if (zoneGridElement.tileObjectPretty != null)
				{
					gameObject.transform.parent = zoneGridElement.tileObjectPretty.transform;
					gameObject.transform.rotation = Quaternion.identity;
					gameObject.transform.localPosition = Vector3.zero;
				}
				else
				{
					gameObject.transform.parent = this.tilesGroup.transform;
					gameObject.transform.rotation = Quaternion.identity;
					gameObject.transform.position = new Vector3((float)inX, (float)inY * -1f, 0f);
				}
				gameObject.tag = "Floors";
				gameObject.layer = 11;
				BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
				boxCollider.sharedMaterial = this.tilePhysicsMat;
				// When a tile object exists, each collider is a thin slab at the bottom of the
				// cell, turned 180 degrees for a ceiling and 90 or -90 for the two walls. Without
				// one, a one-unit box centred one unit lower is used.
				if (zoneGridElement.tileObject != null || zoneGridElement.tileObjectPretty != null)
				{
					boxCollider.center = new Vector3(0f, -0.4436893f, 1.502459f);
					boxCollider.size = new Vector3(1.1f, 0.1126213f, 2.989554f);
					switch (current)
					{
						case ZoneTileDirection.Up:
							gameObject.tag = "Ceilings";
							gameObject.transform.rotation = Quaternion.Euler(0f, 0f, 180f);
							break;
						case ZoneTileDirection.Right:
							gameObject.tag = "Walls";
							gameObject.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
							break;
						case ZoneTileDirection.Down:
							gameObject.tag = "Floors";
							break;
						case ZoneTileDirection.Left:
							gameObject.tag = "Walls";
							gameObject.transform.rotation = Quaternion.Euler(0f, 0f, -90f);
							break;
						default:
							break;
					}
				}
				else
				{
					boxCollider.center = new Vector3(0f, -1f, 1.5f);
					boxCollider.size = new Vector3(1.1f, 1f, 3f);
				}
			}
		}
		// Maps the type's zRot to a UV direction for both tile components: 90 uses Left, -90
		// Right, 180 Down, and any other value Up.
		int num = (int)tileType.zRot;
		if (num != 90)
		{
			if (num != -90)
			{
				if (num != 180)
				{
					if (zoneGridElement.zoneTile != null)
					{
						zoneGridElement.zoneTile.RotateAllUVs(ZoneTileDirection.Up);
					}
					if (zoneGridElement.zoneTilePretty != null)
					{
						zoneGridElement.zoneTilePretty.RotateAllUVs(ZoneTileDirection.Up);
					}
				}
				else
				{
					if (zoneGridElement.zoneTile != null)
					{
						zoneGridElement.zoneTile.RotateAllUVs(ZoneTileDirection.Down);
					}
					if (zoneGridElement.zoneTilePretty != null)
					{
						zoneGridElement.zoneTilePretty.RotateAllUVs(ZoneTileDirection.Down);
					}
				}
			}
			else
			{
				if (zoneGridElement.zoneTile != null)
				{
					zoneGridElement.zoneTile.RotateAllUVs(ZoneTileDirection.Right);
				}
				if (zoneGridElement.zoneTilePretty != null)
				{
					zoneGridElement.zoneTilePretty.RotateAllUVs(ZoneTileDirection.Right);
				}
			}
		}
		else
		{
			if (zoneGridElement.zoneTile != null)
			{
				zoneGridElement.zoneTile.RotateAllUVs(ZoneTileDirection.Left);
			}
			if (zoneGridElement.zoneTilePretty != null)
			{
				zoneGridElement.zoneTilePretty.RotateAllUVs(ZoneTileDirection.Left);
			}
		}
		// Each built ZoneTile is linked back to its element and type before its vertices and
		// materials are set up.
		if (zoneGridElement.zoneTile != null)
		{
			zoneGridElement.zoneTile.myGridElement = zoneGridElement;
			zoneGridElement.zoneTile.myTileType = tileType;
			zoneGridElement.zoneTile.RepaintAllVerts(false);
			zoneGridElement.zoneTile.SetupAllMaterials();
		}
		if (zoneGridElement.zoneTilePretty != null)
		{
			zoneGridElement.zoneTilePretty.myGridElement = zoneGridElement;
			zoneGridElement.zoneTilePretty.myTileType = tileType;
			zoneGridElement.zoneTilePretty.RepaintAllVerts(false);
			zoneGridElement.zoneTilePretty.SetupAllMaterials();
		}
		// With only a wall decoration, the plain wall mesh and the pretty floor and dirty back are
		// hidden. With only a floor decoration, the plain room mesh and the pretty back and wall
		// are hidden.
		if (zoneGridElement.isPrettyWall && !zoneGridElement.isPrettyFloor)
		{
			if (zoneGridElement.zoneTile != null && zoneGridElement.zoneTile.wallMesh != null)
			{
				zoneGridElement.zoneTile.wallMesh.gameObject.active = false;
			}
			zoneGridElement.zoneTilePretty.HideFloor();
			zoneGridElement.zoneTilePretty.HideDirtyBack();
		}
		if (zoneGridElement.isPrettyFloor && !zoneGridElement.isPrettyWall)
		{
			if (zoneGridElement.zoneTile != null && zoneGridElement.zoneTile.roomMesh != null)
			{
				zoneGridElement.zoneTile.roomMesh.gameObject.active = false;
			}
			if (zoneGridElement.zoneTilePretty != null)
			{
				zoneGridElement.zoneTilePretty.HideBack();
				zoneGridElement.zoneTilePretty.HideWall();
			}
		}
		// Neighbours are revisited unforced, so they rebuild only if the change here gives them a
		// different type.
		if (inNeighbors > 0)
		{
			this.AutoSetTile(inX - 1, inY, inNeighbors - 1, false);
			this.AutoSetTile(inX + 1, inY, inNeighbors - 1, false);
			this.AutoSetTile(inX, inY - 1, inNeighbors - 1, false);
			this.AutoSetTile(inX, inY + 1, inNeighbors - 1, false);
		}
	}
	
	// BunnyControl searches on a worker thread while bunnies search on the main thread; the lists
	// and nodes are shared, so one search runs at a time.
	[MethodImpl(MethodImplOptions.Synchronized)]
	public List<ZoneGridElement> AStarSearch(int startX, int startY, int goalX, int goalY, float heuristicWeight = 0)
    {
        // Returns the path from start to goal with both ends included, or an empty list when the
        // start is off the grid or the goal is never reached. With the default heuristicWeight of
        // 0 every estimate is 0, so only the cost so far orders the nodes. Steps come from
        // GetNeighbors, and each costs its distance, which is 1.
        if (startX >= this.gridSizeX || startY >= this.gridSizeY || startX < 0 || startY < 0)
        {
            return new List<ZoneGridElement>();
        }

        // Stale parents and costs from the last search are cleared first, because ClearAllParents
        // sets the touched nodes' costs to 1 and the start's 0 must be written after that.
        this.ClearAllParents();
        ZoneGridElement start = this.zoneGrid.grid[startX, startY];
        ZoneGridElement goal = this.zoneGrid.grid[goalX, goalY];
        this.openList.Clear();
        this.closedList.Clear();
        this.openList.Push(start);
        start.aStarCostSoFar = 0f;
        start.aStarEstimatedTotalCost = Zone.HeuristicEstimate(start, goal, heuristicWeight);
        ZoneGridElement lastProcessed = null;

        while (this.openList.GetLength() != 0)
        {
            // Takes the open list's front entry. The loop stops when that entry is the goal;
            // otherwise lastProcessed ends as the last node expanded.
            lastProcessed = this.openList.Front();
            if (lastProcessed == goal)
            {
                // Goal found!
                break;
            }

            this.neighbors.Clear();
            GetNeighbors(lastProcessed, this.neighbors);
            for (int i = 0; i != this.neighbors.Count; i++)
            {
                ZoneGridElement child = this.neighbors[i];
                float cost = Zone.GetCost(lastProcessed, child);
                float startToChildCost = lastProcessed.aStarCostSoFar + cost;

                // A finished node is reopened when this route reaches it more cheaply. A node
                // still waiting in the open list keeps its values unless this route is cheaper.
                if (this.closedList.Contains(child))
                {
                    if (child.aStarCostSoFar <= startToChildCost)
                    {
                        continue;
                    }
                    else
                    {
                        this.closedList.Remove(child);
                    }
                }
                else if (this.openList.Contains(child))
                {
                    if (child.aStarCostSoFar <= startToChildCost)
                    {
                        continue;
                    }
                }

                // create / repopulate child
                float childEstimatedTotalTravelCost = Zone.HeuristicEstimate(child, goal, heuristicWeight);
                child.aStarCostSoFar = startToChildCost;
                child.aStarParent = lastProcessed;
                child.aStarEstimatedTotalCost = startToChildCost + childEstimatedTotalTravelCost;
                this.lastTouchedNodes.Add(child);
                if (!this.openList.Contains(child))
                {
                    // create child node only if it was not added by a previous iteration
                    this.openList.Push(child);
                }

            }
            // The expanded node moves from the open list to the closed list only after all its
            // neighbours are handled.
            this.closedList.Push(lastProcessed);
            this.openList.Remove(lastProcessed);
        }

        // Ending on any node other than the goal means the open list ran empty without reaching
        // it.
        if (!lastProcessed.Equals(goal))
        {
            return new List<ZoneGridElement>();
        }

        List<ZoneGridElement> outList = Zone.GetPath(lastProcessed);
        return outList;
    }
	
	/// <summary>
	/// Converts a world position to a tile by negating y into a row, adding 0.5 and truncating.
	/// Truncation goes toward zero, so world x from just above -1.5 up to 0.5 lands in column 0. A
	/// world y of 1.5 or more gives a negative row and therefore skyGridElement.
	/// </summary>
	public ZoneGridElement GetTileAtPosition(Vector3 inVector3)
	{
		inVector3.y *= -1f;
		inVector3.x += 0.5f;
		inVector3.y += 0.5f;
		return GetTile((int)inVector3.x, (int)inVector3.y);
	}
	
	/// <summary>
	/// A negative x, an x at or past gridSizeX, or a y at or past gridSizeY gives null. A negative
	/// y with x in range gives skyGridElement. Example: GetTile(4, -1) returns the sky element, and
	/// GetTile(4, 48) returns null with 48 rows.
	/// </summary>
	public ZoneGridElement GetTile(int inX, int inY)
	{
		if(inX >= 0 && inX < this.gridSizeX && inY < this.gridSizeY)
		{
			if(inY >= 0)
			{
				return this.zoneGrid.grid[inX, inY];
			}
			else
			{
				return this.skyGridElement;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Appends walkable neighbours in left, right, up, down order. Because &amp;&amp; binds tighter
	/// than ||, only the first type in each test must also be a non-obstacle: sideways, a Ground
	/// tile needs that while Tunnel, Fall and HopUp pass regardless. Upward and downward, a Tunnel
	/// tile needs it while the other listed types pass regardless. HopUp is not admitted when
	/// moving down.
	/// </summary>
	public void GetNeighbors(ZoneGridElement inStartNode, List<ZoneGridElement> neighbors)
    {
        int x = (int)inStartNode.position.x;
        int y = (int)inStartNode.position.y;
        ZoneGridElement item = null;

        item = this.GetTile(x - 1, y);
        if (item != null && (!item.aStarObstacle && item.collisionType == TileCollisionType.Ground || item.collisionType == TileCollisionType.Tunnel || item.collisionType == TileCollisionType.Fall || item.collisionType == TileCollisionType.HopUp))
        {
            neighbors.Add(item);
        }

        item = this.GetTile(x + 1, y);
        if (item != null && (!item.aStarObstacle && item.collisionType == TileCollisionType.Ground || item.collisionType == TileCollisionType.Tunnel || item.collisionType == TileCollisionType.Fall || item.collisionType == TileCollisionType.HopUp))
        {
            neighbors.Add(item);
        }

        item = this.GetTile(x, y - 1);
        if (item != null && (!item.aStarObstacle && item.collisionType == TileCollisionType.Tunnel || item.collisionType == TileCollisionType.HopUp || item.collisionType == TileCollisionType.Ground || item.collisionType == TileCollisionType.Fall))
        {
            neighbors.Add(item);
        }

        item = this.GetTile(x, y + 1);
        if (item != null && (!item.aStarObstacle && item.collisionType == TileCollisionType.Tunnel || item.collisionType == TileCollisionType.Ground || item.collisionType == TileCollisionType.Fall))
        {
            neighbors.Add(item);
        }
    }
	
	/// <summary>
	/// Straight-line distance to the goal, scaled by heuristicWeight. Weight 0 removes the goal
	/// from the ordering values entirely. At weight 1 the estimate never exceeds the remaining
	/// four-way step count, since straight-line distance is at most the Manhattan distance.
	/// </summary>
	private static float HeuristicEstimate(ZoneGridElement currNode, ZoneGridElement goal, float heuristicWeight)
    {
        return (currNode.position - goal.position).magnitude * heuristicWeight;
    }

    /// <summary>
    /// The step cost is the distance between the two positions, which is 1 for adjacent grid cells.
    /// </summary>
    private static float GetCost(ZoneGridElement node0, ZoneGridElement node1)
    {
        return (node0.position - node1.position).magnitude;
    }

    /// <summary>
    /// Follows aStarParent links from the goal back to a node with no parent, then reverses the
    /// list so index 0 is the start.
    /// </summary>
    private static List<ZoneGridElement> GetPath(ZoneGridElement node)
    {
        List<ZoneGridElement> nodes = new List<ZoneGridElement>();

        // iterate from end to begining
        for (; node != null; node = node.aStarParent)
            nodes.Add(node);

        // reverse so that path array are from start to end
        nodes.Reverse();

        return nodes;
    }
	
	/// <summary>
	/// Example: (0, 0) to (3, 4) gives 5.
	/// </summary>
	public static float EuclideanDistance(Vector2 point1, Vector2 point2)
    {
        return (point1 - point2).magnitude;
    }

    /// <summary>
    /// Example: (0, 0) to (3, 4) gives 7, since the grid distance sums the absolute differences on
    /// each axis.
    /// </summary>
    public static float ManhattanDistance(Vector2 point1, Vector2 point2)
    {
        return Mathf.Abs(point1.x - point2.x) + Mathf.Abs(point1.y - point2.y);
    }
}
