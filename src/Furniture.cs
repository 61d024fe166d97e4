/*
 * Drives a placeable object in a tile-based underground zone. Init wires up its mesh, shadow and
 * collider, and for mines also four corner tiles, sparkle chunks and gem markers, then registers
 * the object with the furniture controller. A drag runs TouchDragStart, then TouchDrag each frame,
 * which snaps the object to whole tiles and tests the spot, then TouchDragRelease, which places
 * it, snaps it back or returns it to inventory. Bunnies occupy interact nodes tracked in
 * interactNodesBeingUsed, and their multipliers drive live and offline gem gain for mines, while
 * other furniture restores energy offline. Sell and ReturnToInventory undo the same tile, quest,
 * collision and bunny bookkeeping before the object leaves.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MathHelper;

public class Furniture : DragObject {
	/// <summary>
	/// Suffix of a prefab id looked up as "Furniture:" plus this value, used only when
	/// furnitureMesh is unset; only a mesh loaded this way is destroyed by UnloadMesh.
	/// </summary>
	public string furnitureMeshResource = string.Empty;
	public GameObject furnitureMesh;

	/// <summary>
	/// Set once ReturnToInventory passes its early exits, so repeat calls return at once and the
	/// tile, quest and count bookkeeping is undone a single time.
	/// </summary>
	private bool returningToInventory;
	[NonSerialized]
	public AudioManager.FadeMusicItem fadeItemInst;
	[NonSerialized]
	public bool useShadow;
	/// <summary>
	/// Mines cannot be dragged, read four corner tiles in Init, accrue gems and, like eggs, are
	/// kept in place by ReturnToInventory.
	/// </summary>
	public bool isAMine;
	public bool isAnEgg;
	public int minLevel;
	public int maxLevel = 100;
	public GameObject mineSparkly;
	/// <summary>
	/// Corner sparkle chunks found by name under mineSparklyInst; each is shown while its matching
	/// corner tile is not Rough.
	/// </summary>
	private GameObject mineSparklyInst;
	private GameObject leftTopSparkly;
	private GameObject leftBottomSparkly;
	private GameObject rightTopSparkly;
	private GameObject rightBottomSparkly;
	/// <summary>
	/// Tiles around a mine's position, read once in Init; all four must be Rough for the mine to
	/// count as dug out.
	/// </summary>
	private ZoneGridElement leftTop;
	private ZoneGridElement leftBottom;
	private ZoneGridElement rightTop;
	private ZoneGridElement rightBottom;
	private int idlePlayNum;
	public GameObject mineGemSpawns;
	/// <summary>
	/// Holds the gem markers that UpdateMineAlways shows in proportion to currentGems; it needs at
	/// least eight of them.
	/// </summary>
	private MineGemSpawns mineGemSpawnsInst;
	private GameObject mineGemSpawnsInstObj;
	public Transform mineGemSpawnsLocator;
	public bool lastWasInteracting;
	/// <summary>
	/// Edge detector for the gem cap, so UpdateMineOnCamera swaps node animations only on the frame
	/// the capped state changes.
	/// </summary>
	private bool lastWasMaxedOut;
	/// <summary>
	/// True once SetPlaceQuest credited a place quest; Sell and ReturnToInventory decrement that
	/// quest only when it is set.
	/// </summary>
	public bool didSetPlaceQuest;
	public bool didSetInteractQuest;
	public bool ignorePlacementLimit;
	public bool allowPlacementInFront;
	/// <summary>
	/// True while a drag that began inside the camera drag border has not yet left it; border
	/// scrolling stays off until then.
	/// </summary>
	private bool startedInDragBorder;
	[HideInInspector]
	public GameObject mesh;
	private Renderer meshRenderer;
	private bool isDragging;
	private bool modeBarOpen;
	/// <summary>
	/// World z the object takes whenever its drag spot is valid; it is also added to the camera
	/// distance when unprojecting the touch.
	/// </summary>
	public float zDepth;
	public bool allowOnTopLevel;
	public bool boxColliderIsTrigger;
	public double lastUpdateTime;
	/// <summary>
	/// Fractional gems stored in a mine, clamped to itemDef.furnitureGemsMax; lastIntGems keeps its
	/// last whole value so gem markers refresh only when the integer part changes.
	/// </summary>
	public double currentGems;
	private int lastIntGems;
	/// <summary>
	/// Tiles whose furnitureCount this object raised in UpdateTiles; every path that moves or
	/// removes the object lowers and clears them so the counts stay balanced.
	/// </summary>
	private List<ZoneGridElement> affectedElements = new List<ZoneGridElement>();
	/// <summary>
	/// Position at drag start; an invalid release of an already placed object snaps back here.
	/// </summary>
	private Vector3 lastGoodDragPosition;
	private bool validDragPosition;
	/// <summary>
	/// Distance toward the camera an object is lifted while its drag spot is invalid.
	/// </summary>
	private float liftZOffset = 1f;
	[HideInInspector]
	public bool[] interactNodesBeingUsed;
	public bool ejectBunniesOnCollide = true;
	public bool editSpin = true;
	/// <summary>
	/// When true the object joins zone.furnitureGroup, counts in Zone.furnitureCount and is tracked
	/// and autosaved by FurnitureDataControl; clearing it skips all three.
	/// </summary>
	protected bool parentsToFurnitureGroup = true;
	/// <summary>
	/// Y rotation applied at both drag start and drag release.
	/// </summary>
	public float gameRotation;
	public float gameRotationMax = 180f;
	[HideInInspector]
	public float gameHue;
	public GameObject shadowObject;
	/// <summary>
	/// Length of the downward shadow ray; shadow scale falls from 1 at the object to 0 at this
	/// distance.
	/// </summary>
	private float shadowHeight = 3f;
	private RaycastHit floorCollideHit;
	public bool mover;
	public float moverSpeedMax;
	public float moverAccel;
	public float moverWheelSpeedMax;
	private float moverWheelSpeed;
	public WheelCollider[] moverWheels;
	private Transform[] moverWheelMeshes;
	public string[] moverWheelMeshNames;
	private bool moverFinishedRotate;
	/// <summary>
	/// Target yaw for a mover, flipped between -90 and 90 on a wall hit or a stall, which reverses
	/// the direction it drives.
	/// </summary>
	private float moverRotateTo = -90f;
	/// <summary>
	/// Pushes applied since the last turn or loss of wheel contact; a stall only counts after 10.
	/// </summary>
	private int moverDidAddForce;
	private AnimationEventSound animSoundComponent;
	public bool interactive;
	public bool interactSequence;
	public FurnitureInteractNode[] interactNodes;
	public bool rotator;
	public FurnitureInteractRotator[] rotatorNodes;
	public GameObject objectActivateOnInteract;
	public string objectActivateOnInteractName = string.Empty;
	public string animOnIdle = string.Empty;
	public string animOnInteract = string.Empty;
	public string audioInteractStart;
	public string audioInteractStop;
	public string audioInteract;
	public bool audioInteractUsesAnimForLoop;
	private AudioObject audioInteractInst;
	/// <summary>
	/// Index of the one node left active when interactSequence is set; reset to 0 whenever all
	/// nodes are deactivated.
	/// </summary>
	private int interactSequenceID;
	public string audioIdle;
	public bool audioIdleUsesAnimForLoop;
	private AudioObject audioIdleInst;
	public bool isInteracting;
	public Transform trans;
	private Camera_Underground mainCamComp;
	public BoxCollider boxCollider;
	/// <summary>
	/// World bounds cached in Init; UpdateTiles and MineUpdateAllowDigging read this snapshot
	/// rather than the live collider.
	/// </summary>
	public Bounds colliderBounds;
	public Vector3 lastPos;
	public Vector3 lastPosOptimized;
	private Vector3 lastCamPos;
	public bool isOnCamera = true;
	/// <summary>
	/// Rigidbody settings captured in Init so PausePhysics can restore them after a pause.
	/// </summary>
	private bool isKinematic;
	private bool useGravity;
	public DeltaRemoteSerializable<BVModels.FurnitureState> serializer;
	protected bool initted;
	private List<FSMBunny> bunniesEjected;
	private double bunnyEjected = -1d;
	private Vector3 oldColliderSize;
	/// <summary>
	/// Objects now touching this one; while it is empty a new hit counts as a landing that plays
	/// drop effects and credits placement.
	/// </summary>
	private List<GameObject> currentCollideObjects = new List<GameObject>();

	/// <summary>
	/// Pays out storeSellValue and logs it, then undoes placement: quest credit, other furniture's
	/// contact entries, tile counts and occupying bunnies, before the shadow and the object are
	/// destroyed.
	/// </summary>
	public void Sell() {
		PlayerData.instance.AddGems(itemDef.storeSellValue, true, 0f);
		LoggingControl.logCurrencyAction(LogCurrencyType.Gems, itemDef.storeSellValue, PlayerData.instance.gems, LogCurrencySourceType.Store, LogCurrencySourceId.Furniture, itemDef.defID);
		LoggingControl.logInventoryAction(guid, LogInvItemType.Furniture, "-1", LogInvAction.Sell, 0, -1);
		CountData.instance.IncrementCount(itemDef.defID, CountType.FurnitureSold, 1);
		zone.SelectTouchable(null);
		
		if(didSetPlaceQuest && itemDef.furniturePlaceQuest != "-1") {
			MonoSingleton<QuestData>.instance.DecrementQuestWithID(itemDef.furniturePlaceQuest, guid);
		}
		
		// Other furniture listing this object as touching must drop it, or its
		// currentCollideObjects stays non-empty and its next landing plays no effects.
		foreach(GameObject obj in currentCollideObjects) {
			if(obj != null) {
				Furniture f = obj.GetComponent<Furniture>();
				if(f != null) {
					f.OnCollisionExit(this.gameObject);
				}
			}
		}
		
		// Releases this object's hold on each tile; a row is refreshed only when its last piece of
		// furniture leaves.
		foreach(ZoneGridElement elm in affectedElements) {
			elm.furnitureCount--;
			if(elm.furnitureCount == 0) {
				MonoSingleton<GridSelectManager>.instance.UpdateRow((int)elm.position.y);
			}
		}
		affectedElements.Clear();
		EjectBunnies();
		
		UnityEngine.Object.Destroy(shadowObject);
		
		if(zone != null) {
			if(parentsToFurnitureGroup) {
				Zone.instance.furnitureCount--;
			}
			PlayerData.instance.UpdatePlayerUI();
		}
		
		if(parentsToFurnitureGroup) {
			FurnitureDataControl.instance.dataManager.removeChild(this);
		}
		
		UnityEngine.Object.Destroy(this.gameObject);
	}
	
	/// <summary>
	/// False until all four corner tiles were found and every one is Rough.
	/// </summary>
	public bool IsMineDugOut() {
		if(leftTop == null || leftBottom == null || rightTop == null || rightBottom == null) {
			return false;
		}
		
		if(leftTop.digState != DigStateEnum.Rough || leftBottom.digState != DigStateEnum.Rough || 
			rightTop.digState != DigStateEnum.Rough || rightBottom.digState != DigStateEnum.Rough) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// True once any corner is Rough; three Rough corners and one not gives true here but false
	/// from IsMineDugOut.
	/// </summary>
	public bool IsMineShowing() {
		if(leftTop == null || leftBottom == null || rightTop == null || rightBottom == null) {
			return false;
		}
		
		if(leftTop.digState == DigStateEnum.Rough || leftBottom.digState == DigStateEnum.Rough || 
			rightTop.digState == DigStateEnum.Rough || rightBottom.digState == DigStateEnum.Rough) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Keeps each chunk visible exactly while its tile is not Rough, calling SetActiveRecursively
	/// only when the current state differs.
	/// </summary>
	private void UpdateMineSparkly() {
		if(leftTop == null || leftBottom == null || rightTop == null || rightBottom == null) {
			return;
		}
		
		if(leftTop.digState == DigStateEnum.Rough && leftTopSparkly.activeInHierarchy) {
			leftTopSparkly.SetActiveRecursively(false);
		}
		else if(leftTop.digState != DigStateEnum.Rough && !leftTopSparkly.activeInHierarchy) {
			leftTopSparkly.SetActiveRecursively(true);
		}
		
		if(leftBottom.digState == DigStateEnum.Rough && leftBottomSparkly.activeInHierarchy) {
			leftBottomSparkly.SetActiveRecursively(false);
		}
		else if(leftBottom.digState != DigStateEnum.Rough && !leftBottomSparkly.activeInHierarchy) {
			leftBottomSparkly.SetActiveRecursively(true);
		}
		
		if(rightTop.digState == DigStateEnum.Rough && rightTopSparkly.activeInHierarchy) {
			rightTopSparkly.SetActiveRecursively(false);
		}
		else if(rightTop.digState != DigStateEnum.Rough && !rightTopSparkly.activeInHierarchy) {
			rightTopSparkly.SetActiveRecursively(true);
		}
		
		if(rightBottom.digState == DigStateEnum.Rough && rightBottomSparkly.activeInHierarchy) {
			rightBottomSparkly.SetActiveRecursively(false);
		}
		else if(rightBottom.digState != DigStateEnum.Rough && !rightBottomSparkly.activeInHierarchy) {
			rightBottomSparkly.SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// An assigned furnitureMesh prefab takes precedence over furnitureMeshResource; with neither
	/// set, mesh stays null.
	/// </summary>
	private void LoadMesh() {
		if(furnitureMesh != null) {
			mesh = (GameObject)UnityEngine.Object.Instantiate(furnitureMesh);
		}
		else if(furnitureMeshResource != string.Empty) {
			mesh = MonoSingleton<PrefabManager>.instance.GetPrefabWithID("Furniture:" + furnitureMeshResource, default(Vector3), default(Quaternion));
		}
		
		if(mesh != null) {
			mesh.transform.parent = this.transform;
			mesh.transform.localPosition = Vector3.zero;
			mesh.transform.localRotation = Quaternion.identity;
			// After the reset the model is turned half a turn about Y relative to this object.
			mesh.transform.Rotate(new Vector3(0, 180, 0));
			mesh.name = itemDef.inGameName;
			meshRenderer = mesh.renderer;
		}
	}
	
	/// <summary>
	/// Only a mesh taken from the prefab manager is destroyed; a clone of furnitureMesh is left in
	/// place.
	/// </summary>
	private void UnloadMesh() {
		if(furnitureMesh == null && furnitureMeshResource != string.Empty) {
			UnityEngine.Object.Destroy(mesh);
			mesh = null;
			meshRenderer = null;
		}
	}
	
	public override void OnDestroy() {
		// Unregistering is skipped while the application closes or once the controller is absent
		// or not initialised.
		if(!DataStateControl.applicationClosing && !MonoSingletonNoCreate<FurnitureControl>.NullOrNotInitted()) {
			MonoSingletonNoCreate<FurnitureControl>.instance.UnregisterFurnitureObj(this);
		}
		
		base.OnDestroy();
	}
	
	/// <summary>
	/// Runs once per object, as the initted guard makes later calls return. A positive inGuid wins,
	/// otherwise an existing positive guid is kept, otherwise a new one is requested; many later
	/// steps read mesh, so LoadMesh must run before them.
	/// </summary>
	public override void Init(int inGuid=-1) {
		if(initted) {
			return;
		}
		
		base.Init(-1);
		initted = true;
		MonoSingletonNoCreate<FurnitureControl>.instance.RegisterFurnitureObj(this);
		
		// Init(42) sets guid 42; Init() on an object with guid 0 asks the network guid control for
		// a new one.
		if(inGuid >= 1) {
			guid = inGuid;
		}
		else if(guid < 1) {
			guid = MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("normal");
		}
		
		serializer = new DeltaRemoteSerializable<BVModels.FurnitureState>(this);
		
		useShadow = (int)MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel >= 2;
		if(!useShadow) {
			if(shadowObject != null) {
				UnityEngine.Object.Destroy(shadowObject);
				shadowObject = null;
			}
		}
		else if(shadowObject != null) {
			// A kept shadow is moved under the zone's shadow group, so it does not follow this
			// transform and UpdateShadow places it each time.
			shadowObject.transform.parent = zone.shadowGroup;
		}
		
		bunniesEjected = new List<FSMBunny>();
		trans = this.transform;
		// The collider is cast to BoxCollider and its world bounds are cached once here.
		boxCollider = (BoxCollider)collider;
		colliderBounds = boxCollider.bounds;
		mainCamComp = MonoSingletonNoCreate<Camera_Underground>.instance;
		
		if(rigidbody != null) {
			isKinematic = rigidbody.isKinematic;
			useGravity = rigidbody.useGravity;
		}
		
		LoadMesh();
		
		if(mover) {
			moverWheelMeshes = new Transform[moverWheelMeshNames.Length];
			for(int i = 0; i < moverWheelMeshNames.Length; i++) {
				moverWheelMeshes[i] = TransExtensions.FindChildByName(mesh.transform, moverWheelMeshNames[i]);
			}
		}
		
		// Tile rows are the negated world y after truncation; a mine at (3.5, -4.5) reads columns
		// 3 and 4 and rows 4 and 5.
		if(isAMine) {
			leftTop = Zone.instance.GetTile((int)(transform.position.x - 0.5), (int)(transform.position.y + 0.5) * -1);
			leftBottom = Zone.instance.GetTile((int)(transform.position.x - 0.5), (int)(transform.position.y - 0.5) * -1);
			rightTop = Zone.instance.GetTile((int)(transform.position.x + 0.5), (int)(transform.position.y + 0.5) * -1);
			rightBottom = Zone.instance.GetTile((int)(transform.position.x + 0.5), (int)(transform.position.y - 0.5) * -1);
			
			// Mines start no drag and pass the drag through to the world instead.
			timeBeforeDrag = 0f;
			draggable = false;
			passThroughToWorldOnDrag = true;
			
			mineSparklyInst = (GameObject)UnityEngine.Object.Instantiate(mineSparkly);
			mineSparklyInst.transform.position = new Vector3(transform.position.x, transform.position.y, 0);
			mineSparklyInst.SetActiveRecursively(false);
			mineSparklyInst.transform.parent = Zone.instance.hudGroup;
			
			GameObject gemSpawnsObj = (GameObject)UnityEngine.Object.Instantiate(mineGemSpawns);
			mineGemSpawnsInst = gemSpawnsObj.GetComponent<MineGemSpawns>();
			mineGemSpawnsInst.transform.parent = this.transform;
			// Gem markers sit 0.37 below the mine centre at z 3 and start hidden.
			mineGemSpawnsInst.transform.position = new Vector3(transform.position.x, transform.position.y - 0.37f, 3);
			mineGemSpawnsInstObj = mineGemSpawnsInst.gameObject;
			mineGemSpawnsInstObj.SetActive(false);
			mineGemSpawnsInst.parentFurniture = this;
			
			// The chunk names map to corners as written here, with Chunk4 at right top and Chunk3
			// at right bottom.
			leftTopSparkly = TransExtensions.FindChildByName(mineSparklyInst.transform, "Chunk1").gameObject;
			leftBottomSparkly = TransExtensions.FindChildByName(mineSparklyInst.transform, "Chunk2").gameObject;
			rightTopSparkly = TransExtensions.FindChildByName(mineSparklyInst.transform, "Chunk4").gameObject;
			rightBottomSparkly = TransExtensions.FindChildByName(mineSparklyInst.transform, "Chunk3").gameObject;
		}
		else if(mover) {
			// Movers start dragging at once; other furniture after a 0.1 second hold.
			timeBeforeDrag = 0f;
		}
		else {
			timeBeforeDrag = 0.1f;
		}
		
		if(parentsToFurnitureGroup) {
			this.transform.parent = zone.furnitureGroup;
			Zone.instance.furnitureCount++;
		}
		
		PlayerData.instance.UpdatePlayerUI();
		
		// Finding the interact object by name needs mesh to be loaded.
		if(objectActivateOnInteractName != string.Empty) {
			objectActivateOnInteract = TransExtensions.FindChildByName(mesh.transform, objectActivateOnInteractName).gameObject;
		}
		
		if(objectActivateOnInteract != null) {
			objectActivateOnInteract.SetActiveRecursively(false);
		}
		
		// Each node animation resolves its animated and rotating transforms by name inside the
		// mesh; with no mesh they stay unset.
		foreach(FurnitureInteractNode node in interactNodes) {
			foreach(FurnitureInteractNodeAnim anim in node.anims) {
				if(mesh != null) {
					if(anim.animNodeName != string.Empty) {
						anim.animNode = TransExtensions.FindChildByName(mesh.transform, anim.animNodeName);
					}
					
					if(anim.rotatorNodeName != string.Empty) {
						anim.rotatorNode = TransExtensions.FindChildByName(mesh.transform, anim.rotatorNodeName);
					}
				}
			}
		}
		
		if(mesh != null) {
			foreach(FurnitureInteractRotator fir in rotatorNodes) {
				if(fir.objName != string.Empty) {
					fir.trans = TransExtensions.FindChildByName(mesh.transform, fir.objName);
				}
			}
		}
		
		if(mesh != null && itemDef.furnitureColorDef != null) {
			SetAllChildColors(mesh.transform, itemDef.furnitureColorDef.color);
		}
		
		this.gameObject.tag = "Furniture";
		touchableType = TouchableType.Furniture;
		
		interactNodesBeingUsed = new bool[interactNodes.Length];
		
		// Idle audio either plays as a sound attached to this transform, or is triggered by an
		// event on the idle clip when audioIdleUsesAnimForLoop is set.
		if(!audioIdleUsesAnimForLoop) {
			if(!string.IsNullOrEmpty(audioIdle)) {
				audioIdleInst = AudioManager.PlaySound(audioIdle, this.transform);
			}
		}
		else if(audioIdle != string.Empty) {
			if(animSoundComponent == null) {
				animSoundComponent = mesh.AddComponent<AnimationEventSound>();
			}
			
			// The looped idle sound is driven by an event at time 0 of the idle clip, added once.
			AnimationEvent aniEvent = new AnimationEvent();
			aniEvent.functionName = "PlayStartSound";
			aniEvent.time = 0f;
			animSoundComponent.soundName = audioIdle;
			
			if(mesh.animation != null && mesh.animation[animOnIdle] != null && !ClipHasStartSoundEvent(mesh.animation[animOnIdle].clip)) {
				mesh.animation[animOnIdle].clip.AddEvent(aniEvent);
			}
		}
		
		// Restarts the idle clip from its start only when it is not already playing.
		if(animOnIdle != string.Empty && mesh.animation != null && !mesh.animation.IsPlaying(animOnIdle)) {
			mesh.animation.Stop();
			mesh.animation.Rewind(animOnIdle);
			mesh.animation.Play(animOnIdle);
		}
	}
	
	/// <summary>
	/// Depth-first walk that sets "_Color1" on every renderer below inTrans; reading
	/// renderer.material gives each renderer its own material instance, so the shared asset is left
	/// alone.
	/// </summary>
	private void SetAllChildColors(Transform inTrans, Color inColor) {
		if(inTrans.renderer != null) {
			inTrans.renderer.material.SetColor("_Color1", inColor);
		}
		
		foreach(Transform child in inTrans) {
			SetAllChildColors(child, inColor);
		}
	}
	
	/// <summary>
	/// Matches events by function name only, so any event named PlayStartSound counts whatever its
	/// time.
	/// </summary>
	private static bool ClipHasStartSoundEvent(AnimationClip inClip) {
		foreach(AnimationEvent ev in inClip.events) {
			if(ev.functionName == "PlayStartSound") {
				return true;
			}
		}
		return false;
	}
	
	public override void Start() {
		base.Start();
	}
	
	/// <summary>
	/// Returns the free node nearest inPosition by horizontal distance only, or -1 when every node
	/// is taken or the object is tilted more than 10 degrees about z. With free nodes at x 2 and 5
	/// and a bunny at x 4, node at 5 wins (1 against 2); on a tie the earlier node is kept.
	/// </summary>
	public int GetFreeNodeID(Vector3 inPosition) {
		int bestID = -1;
		float bestDistance = -1f;
		float angleZ = Mathf.Abs(transform.localEulerAngles.z);
		
		if((angleZ >= 0 && angleZ <= 10) || (angleZ >= 350 && angleZ <= 360)) {
			for(int i = 0; i < interactNodesBeingUsed.Length; i++) {
				if(!interactNodesBeingUsed[i]) {
					float distance = Mathf.Abs(inPosition.x - interactNodes[i].interactNode.position.x);
					if(bestDistance == -1f || distance < bestDistance) {
						bestID = i;
						bestDistance = distance;
					}
				}
			}
		}
		
		return bestID;
	}
	
	/// <summary>
	/// Counts occupied nodes; zero when no node is in use.
	/// </summary>
	public int InteractCount() {
		int count = 0;
		for(int i = 0; i < interactNodesBeingUsed.Length; i++) {
			if(interactNodesBeingUsed[i]) {
				count++;
			}
		}
		return count;
	}
	
	/// <summary>
	/// Scans nodes in order: an occupied node sets the result true, but a free node marked
	/// requiredForInteract returns false at once and deactivates every node, so nodes [used, free
	/// and required] give false. Otherwise all nodes are activated for plain furniture, while
	/// sequenced furniture activates only when some node is occupied. Calling it always changes
	/// node activation.
	/// </summary>
	public bool IsInteracting() {
		bool interacting = false;
		for(int i = 0; i < interactNodes.Length; i++) {
			if(interactNodesBeingUsed[i]) {
				interacting = true;
			}
			else if(!interactNodesBeingUsed[i] && interactNodes[i].requiredForInteract) {
				interacting = false;
				SetAllInteractNodesActive(false);
				return interacting;
			}
		}
		
		if(!interactSequence) {
			SetAllInteractNodesActive(true);
		}
		else {
			SetAllInteractNodesActive(interacting);
		}
		
		return interacting;
	}
	
	/// <summary>
	/// Advances the sequence index, wrapping to 0, until it lands on an occupied node or comes back
	/// to where it began. With 3 nodes, start 1 and only node 0 used, it tries 2, wraps to 0 and
	/// returns there; IsInteracting runs only when the search came back to the start.
	/// </summary>
	public void IncrementInteractSequenceID() {
		int startID = interactSequenceID;
		interactSequenceID++;
		
		while(interactSequenceID != startID) {
			if(interactSequenceID >= interactNodes.Length) {
				interactSequenceID = 0;
			}
			
			if(interactSequenceID == startID) {
				break;
			}
			
			if(interactNodesBeingUsed[interactSequenceID]) {
				return;
			}
			
			interactSequenceID++;
		}
		
		IsInteracting();
	}
	
	/// <summary>
	/// Deactivating also resets the sequence to node 0. In sequence mode with inActive true only
	/// the node at interactSequenceID ends active; otherwise every node takes inActive. Only nodes
	/// whose state changes tell their bunny to refresh its animation.
	/// </summary>
	private void SetAllInteractNodesActive(bool inActive=true) {
		if(!inActive) {
			interactSequenceID = 0;
		}
		
		if(interactSequence && inActive) {
			for(int i = 0; i < interactNodes.Length; i++) {
				if(i == interactSequenceID && !interactNodes[i].isActive) {
					interactNodes[i].isActive = true;
					if(interactNodesBeingUsed[i]) {
						interactNodes[i].currentInteractingBunny.SetFurnitureInteractAnim(true);
					}
				}
				else if(i != interactSequenceID && interactNodes[i].isActive) {
					interactNodes[i].isActive = false;
					if(interactNodesBeingUsed[i]) {
						interactNodes[i].currentInteractingBunny.SetFurnitureInteractAnim(true);
					}
				}
			}
		}
		else {
			for(int i = 0; i < interactNodes.Length; i++) {
				if(interactNodes[i].isActive != inActive) {
					interactNodes[i].isActive = inActive;
					if(interactNodesBeingUsed[i]) {
						interactNodes[i].currentInteractingBunny.SetFurnitureInteractAnim(true);
					}
				}
			}
		}
	}
	
	public bool IsAMaxedOutMine() {
		return isAMine && currentGems >= itemDef.furnitureGemsMax;
	}
	
	/// <summary>
	/// Moves the object to layer 13, which EnableTouch reverses by setting layer 12.
	/// </summary>
	public override void DisableTouch() {
		TouchUnregister();
		this.gameObject.layer = 13;
	}
	
	/// <summary>
	/// Frees node inID and sends its bunny back: its current state is force-exited, its interaction
	/// stopped, wandering turned off, and it moves from the interacting data set to the normal
	/// bunny data set. A node already free still triggers RemovedInteractBunny.
	/// </summary>
	public void EjectBunnyAtID(int inID) {
		if(interactNodesBeingUsed[inID]) {
			interactNodesBeingUsed[inID] = false;
			FSMBunny bun = interactNodes[inID].currentInteractingBunny;
			if(bun != null) {
				interactNodes[inID].currentInteractingBunny = null;
				SimpleStateMachine stateMachine = bun.GetComponent<SimpleStateMachine>();
				stateMachine.ForceExitCurrentState();
				bun.StopFurnitureInteract();
				bun.allowWandering = false;
				BunnyInteractingDataControl.instance.dataManager.removeChild(bun);
				BunnyDataControl.instance.dataManager.addChild(bun);
			}
		}
		
		RemovedInteractBunny();
	}
	
	/// <summary>
	/// Each occupied node goes through EjectBunnyAtID, then the hook runs once more, so two
	/// occupied nodes give three RemovedInteractBunny calls.
	/// </summary>
	public void EjectBunnies() {
		for(int i = 0; i < interactNodesBeingUsed.Length; i++) {
			if(interactNodesBeingUsed[i]) {
				EjectBunnyAtID(i);
			}
		}
		
		RemovedInteractBunny();
	}
	
	/// <summary>
	/// Mover handling comes first: a wall at or above the mover's centre hit at relative speed 1 or
	/// more flips its target yaw and restarts the turn in UpdateMover.
	/// </summary>
	public virtual void OnCollisionEnter(Collision collision) {
		int tiltAngle = 60;
		
		if(mover && collision.transform.tag == "Walls" && collision.transform.position.y >= transform.position.y) {
			foreach(ContactPoint contact in collision.contacts) {
				Debug.DrawRay(contact.point, contact.normal, Color.white);
			}
			
			if(collision.relativeVelocity.magnitude >= 1f) {
				moverFinishedRotate = false;
				moverRotateTo *= -1;
			}
		}
		else if(mover && collision.transform.tag == "Floors") {
			// A mover landing on a floor while tilted between 60 and 300 degrees about z at speed
			// 1 or more raises a dust cloud and restarts the turn, whose target rotation has no
			// tilt.
			if(Mathf.Abs(transform.eulerAngles.z) >= tiltAngle && Mathf.Abs(transform.eulerAngles.z) <= 360 - tiltAngle) {
				if(collision.relativeVelocity.magnitude >= 1f) {
					MonoSingleton<FXManager>.instance.CreateDroppedEffect("Bunny_Dust_Cloud", 0f, 1f, 2f, transform.position, Quaternion.identity);
					moverFinishedRotate = false;
				}
			}
		}
		
		// A landing is a hit at speed 3 or more on a floor, or on anything whose centre is below
		// this one, while nothing else is touching; only floors add the dust cloud, and a
		// furnitureAudioDrop other than the three sizes stays silent.
		if(collision.transform.tag == "Floors" || collision.transform.position.y < transform.position.y) {
			if(collision.relativeVelocity.magnitude >= 3f && currentCollideObjects.Count == 0) {
				if(collision.transform.tag == "Floors") {
					MonoSingleton<FXManager>.instance.CreateDroppedEffect("Furniture_Dust_Cloud", 0f, 0.85f, 2f, transform.position, Quaternion.identity);
				}
				
				switch(itemDef.furnitureAudioDrop) {
				case "small":
					AudioManager.PlaySound("bv_furniFallSmall", transform.position);
					break;
				case "medium":
					AudioManager.PlaySound("bv_furniFallMed", transform.position);
					break;
				case "large":
					AudioManager.PlaySound("bv_furniFallLarge", transform.position);
					break;
				}
			}
		}
		
		// Only the first contact after the game has fully loaded credits placement; SetPlaceQuest
		// also logs and autosaves.
		if(SceneControl.gameFullyLoaded && currentCollideObjects.Count == 0) {
			SetPlaceQuest();
		}
		
		// The hit object is added even if already listed, and each Remove in OnCollisionExit takes
		// out one matching entry.
		currentCollideObjects.Add(collision.transform.gameObject);
	}
	
	public void OnCollisionExit(Collision collision) {
		currentCollideObjects.Remove(collision.transform.gameObject);
	}
	
	/// <summary>
	/// Lets another object detach itself when it leaves through Sell or ReturnToInventory.
	/// </summary>
	public void OnCollisionExit(GameObject inObject) {
		currentCollideObjects.Remove(inObject);
	}

	/// <summary>
	/// With inWasError a notice popup is queued even for eggs and mines, which then stay in place;
	/// everything else runs the same teardown as Sell once before the base class handles the
	/// return.
	/// </summary>
	public override void ReturnToInventory(bool inWasError=false) {
		if(returningToInventory) {
			return;
		}
		
		if(inWasError) {
			MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(new SequentialPopupItem() {seqType = SequentialPopupType.NoMoney,
				dialogText = this.name + " was put in your furniture inventory!", titleText = "Put In Inventory"}, false);
		}
		
		if(isAnEgg || isAMine) {
			return;
		}
		
		Debug.Log ("Returning To Inventory: " + this.gameObject.name);
		returningToInventory = true;
		LoggingControl.logInventoryAction(guid, LogInvItemType.Furniture, itemDef.defID, LogInvAction.PlaceInInventoryOrHarvestOrRemove, 0, -1);
		
		if(didSetPlaceQuest && itemDef.furniturePlaceQuest != "-1") {
			MonoSingleton<QuestData>.instance.DecrementQuestWithID(itemDef.furniturePlaceQuest, guid);
		}
		
		foreach(GameObject obj in currentCollideObjects) {
			if(obj != null) {
				Furniture f = obj.GetComponent<Furniture>();
				if(f != null) {
					f.OnCollisionExit(this.gameObject);
				}
			}
		}
		
		foreach(ZoneGridElement elm in affectedElements) {
			elm.furnitureCount--;
			if(elm.furnitureCount == 0) {
				MonoSingleton<GridSelectManager>.instance.UpdateRow((int)elm.position.y);
			}
		}
		affectedElements.Clear();
		EjectBunnies();
		
		UnityEngine.Object.Destroy(shadowObject);
		
		if(zone != null) {
			if(parentsToFurnitureGroup) {
				Zone.instance.furnitureCount--;
			}
			PlayerData.instance.UpdatePlayerUI();
		}
		
		if(parentsToFurnitureGroup) {
			FurnitureDataControl.instance.dataManager.removeChild(this);
		}

		base.ReturnToInventory(false);
	}
	
	/// <summary>
	/// Logs placement on every call, but increments the place quest only when the def names one
	/// other than "-1" or empty, then sets didSetPlaceQuest; it runs from both first contact and a
	/// valid drag release, each call counting again.
	/// </summary>
	public void SetPlaceQuest() {
		LoggingControl.logInventoryAction(guid, LogInvItemType.Furniture, itemDef.defID, LogInvAction.PlaceInWorldOrFeed, 0, -1);
			
		if(itemDef.furniturePlaceQuest != "-1" && itemDef.furniturePlaceQuest != string.Empty) {
			MonoSingleton<QuestData>.instance.IncrementQuestWithID(itemDef.furniturePlaceQuest, 1, guid);
			didSetPlaceQuest = true;
		}
		
		if(parentsToFurnitureGroup) {
			FurnitureDataControl.instance.autoSave(this);
		}
	}
	
	public override void EnableTouch()
	{
		base.EnableTouch();
		this.gameObject.layer = 12;
	}
	
	/// <summary>
	/// Pausing freezes only a body moving at 0.1 or slower, so falling furniture keeps falling;
	/// unpausing restores the Init values even for a body that was never frozen.
	/// </summary>
	public void PausePhysics(bool inPause) {
		if(rigidbody != null) {
			if(inPause) {
				if(rigidbody.velocity.magnitude <= 0.1f) {
					rigidbody.isKinematic = true;
					rigidbody.useGravity = false;
				}
			}
			else {
				rigidbody.isKinematic = isKinematic;
				rigidbody.useGravity = useGravity;
			}
		}
	}
	
	/// <summary>
	/// Hides an open furniture mode bar for the drag, releases the tiles this object held,
	/// remembers the start position, and makes the body kinematic with a trigger collider so
	/// physics does not move it while it follows the touch.
	/// </summary>
	public override void TouchDragStart() {
		base.TouchDragStart();
		isDragging = true;

		Popup_ModeBar_Inventory bar = (Popup_ModeBar_Inventory)HUDManager.instance.GetPopupPrefabWithName("ModeBar_Furniture");
		modeBarOpen = bar.shown;
		
		if(modeBarOpen) {
			bar.DragHide();
		}

		foreach(ZoneGridElement elm in affectedElements) {
			elm.furnitureCount--;
			if(elm.furnitureCount == 0) {
				MonoSingleton<GridSelectManager>.instance.UpdateRow((int)elm.position.y);
			}
		}
		affectedElements.Clear();
		
		lastGoodDragPosition = this.transform.position;
		
		if(rigidbody != null) {
			rigidbody.isKinematic = true;
			collider.isTrigger = true;
		}
		
		this.transform.rotation = Quaternion.Euler(0, gameRotation, 0);
		
		// A drag that starts in the camera border must leave it before TouchDrag lets the border
		// scroll the view.
		startedInDragBorder = false;
		Vector2 touchPos = GetTouchPos(false);
		if(Camera_Underground.instance.IsInDragBorder(touchPos)) {
			startedInDragBorder = true;
		}
	}
	
	/// <summary>
	/// Each drag frame unprojects the touch, turns y into a tile row and rounds to whole tiles,
	/// then tests the centre tile, the tiles under the collider's left and right edges, the
	/// top-level rules, and overlap with nearby furniture and tile colliders.
	/// </summary>
	public override void TouchDrag() {
		zone = Zone.instance;
		
		if(boxCollider == null) {
			boxCollider = (BoxCollider)collider;
		}
		
		Camera cam = Camera_Underground.instance.cam;
		
		Vector2 touchPos = GetTouchPos(false);
		
		if(!startedInDragBorder) {
			Camera_Underground.instance.ProcessBorderDrag(touchPos);
		}
		else {
			if(!Camera_Underground.instance.IsInDragBorder(touchPos)) {
				startedInDragBorder = false;
			}
		}
		
		// The depth given is the camera's distance to z 0 plus zDepth, so the point lands on the
		// plane the furniture sits on.
		Vector3 dragPos = cam.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, cam.transform.position.z*-1 + zDepth));
		dragPos.y *= -1;
		
		Vector3 leftTop;
		Vector3 rightBottom;
		
		leftTop = cam.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, cam.transform.position.z*-1 + zDepth));
		leftTop.y *= -1;
		
		// Edge points lie half the collider width plus 0.05 to either side; only their x picks the
		// edge tiles, and all three tiles use the centre row.
		leftTop = new Vector3(leftTop.x - (boxCollider.size.x/2 + 0.05f), leftTop.y - (boxCollider.size.y/2 + 0.05f), leftTop.z);
		
		rightBottom = cam.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, cam.transform.position.z*-1 + zDepth));
		rightBottom.y *= -1;
		
		rightBottom = new Vector3(rightBottom.x + (boxCollider.size.x/2 + 0.05f), rightBottom.y + (boxCollider.size.y/2 + 0.05f), rightBottom.z);
		
		// Adding 0.5 then casting rounds positive values to the nearest tile, 3.6 to 4 and 3.4 to
		// 3, while -0.7 gives 0 because the cast truncates toward zero.
		dragPos.x = (int)(dragPos.x + 0.5f);
		dragPos.y = (int)(dragPos.y + 0.5f);
		leftTop.x = (int)(leftTop.x + 0.5f);
		leftTop.y = (int)(leftTop.y + 0.5f);
		rightBottom.x = (int)(rightBottom.x + 0.5f);
		rightBottom.y = (int)(rightBottom.y + 0.5f);
		
		ZoneGridElement tileCentre = zone.GetTile((int)dragPos.x, (int)dragPos.y);
		ZoneGridElement tileLeftTop = zone.GetTile((int)leftTop.x, (int)dragPos.y);
		ZoneGridElement tileRightBottom = zone.GetTile((int)rightBottom.x, (int)dragPos.y);
		
		validDragPosition = true;
		// The object is moved to the candidate spot before the bounding box is built from
		// collider.bounds.
		this.transform.position = new Vector3(dragPos.x, dragPos.y * -1, zDepth);
				
		BoundingBox boundingBox = new BoundingBox(collider.bounds.min, collider.bounds.max);
		
		if(tileCentre != null) {
			// Invalid when the centre is an obstacle or tunnel, when either edge tile is missing,
			// an obstacle or a tunnel, or when the left edge tile has neither kind of tile object.
			if(tileCentre.aStarObstacle || tileCentre.collisionType == TileCollisionType.Tunnel || tileLeftTop == null || tileRightBottom == null ||
				(tileLeftTop != null && (tileLeftTop.aStarObstacle || tileLeftTop.collisionType == TileCollisionType.Tunnel || 
					(tileLeftTop.tileObject == null && tileLeftTop.tileObjectPretty == null)) ||
				tileRightBottom != null && tileRightBottom.aStarObstacle 
				|| tileRightBottom.collisionType == TileCollisionType.Tunnel)) {
				validDragPosition = false;
			}

			// Unless allowOnTopLevel is set, rows 2 and above them (row number 2 or less) and the
			// sky tile are refused.
			if(allowOnTopLevel == false) {
				if(tileCentre.position.y <= 2) {
					validDragPosition = false;
				}
				
				if(tileCentre == zone.skyGridElement) {
					validDragPosition = false;
				}
			}
		}
		else {
			validDragPosition = false;
		}
		
		if(validDragPosition) {
			// Other furniture within 10 units is overlap-tested, except when that piece allows
			// placement in front and this one ignores the placement limit.
			foreach(Transform t in zone.furnitureGroup) {				
				if(t != this.transform && Vector3.Distance(t.position, this.transform.position) <= 10) {
					Furniture f = t.GetComponent<Furniture>();
					if(!f.allowPlacementInFront || !ignorePlacementLimit) {
						BoundingBox itemToTestBoundingBox = new BoundingBox(t.collider.bounds.min, t.collider.bounds.max);
						
						if(CollisionHelper.BoxIntersectsBox( ref boundingBox, ref itemToTestBoundingBox)) {
							validDragPosition = false;
							break;
						}
					}
				}
			}
		}
		
		if(validDragPosition) {
			// Only children named "colliderObject" of tiles within 10 units are tested against the
			// box.
			foreach(Transform t in zone.tilesGroup) {
				if(Vector3.Distance(t.position, this.transform.position) <= 10) {

					foreach(Transform tChild in t) {
						
						if(tChild.name == "colliderObject") {
							
							BoundingBox itemToTestBoundingBox = new BoundingBox(tChild.collider.bounds.min, tChild.collider.bounds.max);
							
							if(CollisionHelper.BoxIntersectsBox( ref boundingBox, ref itemToTestBoundingBox)) {
								validDragPosition = false;
								break;
							}
						}
					}
				}
			}
		}
		
		// A valid spot sits on the grid at zDepth with the normal furniture shader restored and
		// the reject icon hidden.
		if(validDragPosition == true) {
			HUDManager.instance.globalIconRejectDrag.active =false;
			transform.position = new Vector3(dragPos.x, dragPos.y * -1, zDepth);

			transform.ReplaceAllChildShaders("FENSANOR Mobile/Furniture Rejected", "FENSANOR Mobile/Furniture");
		}
		else {
			// An invalid spot follows the touch unsnapped, lifted liftZOffset toward the camera,
			// with the reject icon placed 100 HUD units off its screen point.
			dragPos = cam.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, cam.transform.position.z*-1 - this.liftZOffset));
			transform.position = new Vector3(dragPos.x, dragPos.y, -this.liftZOffset);

			HUDManager.instance.globalIconRejectDrag.active =true;

			HUDManager.instance.globalIconRejectDrag.transform.position = 
				(Vector3)PlatformManager.instance.WorldToHUDPoint(transform.position, new Vector2(0, 100));
		}
		
		if(shadowObject != null) {
			UpdateShadow();
		}
	}
	
	/// <summary>
	/// Hook for subclasses, empty here.
	/// </summary>
	public virtual void AddedInteractBunny() {
		
	}
	
	/// <summary>
	/// Hook for subclasses, empty here; EjectBunnyAtID and EjectBunnies call it after each ejection
	/// pass.
	/// </summary>
	public virtual void RemovedInteractBunny() {
		
	}

	/// <summary>
	/// Offline catch-up, run only after the main tutorial. A negative argument means the gap from
	/// the last saved state to now, so now 1000 and lastStateTs 400 give 600 seconds; a negative
	/// gap does nothing, and furniture without nodes only resets lastUpdateTime.
	/// </summary>
	public void giveCreditForBunniesOnFurnitureWhileAppClosed(double deltaTimeIn=-1) {
		if(!MonoSingleton<TutorialManager>.instance.IsMainTutorialCompleted()) {
			return;
		}
		
		double deltaTime = 0;
		if(deltaTimeIn < 0) {
			deltaTime = EpochUtils.getNowUTCSeconds() - GlobalDataControl.instance.lastStateTs;
		}
		else {
			deltaTime = deltaTimeIn;
		}
		
		if(deltaTime < 0) {
			return;
		}
		
		if(this.interactNodes != null && this.interactNodes.Length >= 1) {
			
			if(isAMine) {
				doAppClosedLogicForMine((float)deltaTime);
			}
			else {
				doAppClosedLogicForNormalFurniture((float)deltaTime);
			}
		}
		else {
			lastUpdateTime = 0;		
		}
	}
	
	private void doAppClosedLogicForMine(float deltaTimeIn) {
		if(!isAMine) {
			return;
		}
		
		//get the bunnies using this furniture and sort them by how long they can keep mining
		Dictionary<FSMBunny, float> timeLeftForBunnies = new Dictionary<FSMBunny, float>();
		List<FSMBunny> bunniesInOrder = new List<FSMBunny>();
		
		for(int i = 0; i < interactNodesBeingUsed.Length; i++) {
			if(interactNodesBeingUsed[i]) {
				FSMBunny bun = interactNodes[i].currentInteractingBunny;
				if(bun == null) {
					continue;
				}
				
				//also noting how much time this thing will last for
				timeLeftForBunnies[bun] = (bun.energy / itemDef.furnitureEnergyUsedPerMinute) * 60f;
				bool insertBun = false;
				
				//sort bunnies by how much time left they have for mining
				for(int k = 0; k < bunniesInOrder.Count; k++) {
					if(timeLeftForBunnies[bun] < timeLeftForBunnies[bunniesInOrder[k]]) {
						bunniesInOrder.Insert(k, bun);
						insertBun = true;
						break;
					}
				}
				
				if(insertBun == false) {
					bunniesInOrder.Add(bun);
				}
			}
		}
		
		//So now we have our bunnies in order - each one used up the mine for some amount of
		//time. Start at the first bunny (lowest energy left) and calculate until that
		//bunny's energy is used (in mining), then continue with the next one.
		float deltaTimeLeft = deltaTimeIn;
		float lastBunOffset = 0; //temp holder for how long the last bun was in the mine/ too tired from that loop
		
		// Each pass covers the current bunny's original time, capped at the whole gap, minus what
		// earlier passes covered; calculateGemMultiplier reads node occupancy, so every bunny
		// still on a node adds to the rate.
		for(int i = 0; i < bunniesInOrder.Count; i++) {
			//calculate out how long he's been mining
			float timeInMineLeft = timeLeftForBunnies[bunniesInOrder[i]];
			
			float timeUsedInMine = 0f;
			
			//if it's beyond the time left, then set the energy to the amount used
			if(timeInMineLeft > deltaTimeLeft) {
				timeUsedInMine = deltaTimeLeft;
			}
			else { //otherwise we set to the time _left_, so how long they _were_ in the mine
				timeUsedInMine = timeInMineLeft;
			}
			
			//this makes sure there's some overlap, to account for rounding errors and such
			timeUsedInMine -= lastBunOffset - 0.01f;
			
			//so at this point, timeUsedInMine is how much they mined this bun for in seconds
			//we can compute gems earned from this now:
			double gems = calculateGemsEarned(timeUsedInMine);
			
			double oldCurrentGems = currentGems;
			
			currentGems += gems;
			if(currentGems > itemDef.furnitureGemsMax) {
				currentGems = itemDef.furnitureGemsMax;
			}
			
			//if the mine hit is max, then we need to stop!
			if(IsAMaxedOutMine()) {
				
				//figure out how much energy was actually used
				float amountDelta = (float)(currentGems - oldCurrentGems);
				// When the cap is reached, the seconds needed to fill the last capacity come from
				// the per-second rate: 20 gems at 2 per minute with multiplier 1.5, 0.05 per
				// second, take 400 seconds, and each listed bunny loses energy for that span.
				float amountGemsPerSecond = itemDef.furnitureGemsGainedPerMinute / 60f * calculateGemMultiplier();
				float timeInSeconds = amountDelta / amountGemsPerSecond;
				
				//fix mine time used (brings it down to how long the bun was in the mine)
				foreach(FSMBunny bun in bunniesInOrder) {
					bun.SubEnergy(EnergyCalculations.calculateAmountOfEnergyTransferedFromSeconds(timeInSeconds, 
						this, 0), false);
				}
				return;
			}
			
			//first, sort out resting needed per bunny to achieve this:
			bool doesRest = false;
			
			foreach(FSMBunny bun in bunniesInOrder) {
				// Every listed bunny, not only the current one, loses energy for this pass's span.
				bun.updateBunnyEnergyFromFurnitureInteraction(timeUsedInMine, true);
				
				//if the bunny is out of energy, he rests for the remaining time
				if(bun.energy <= 0) {
					doesRest = true;
					// Rest covers what is left of the whole gap after this span; gap 1000, offset
					// 0 and span 300.01 give 699.99 seconds.
					float restTime = deltaTimeIn - (lastBunOffset + timeUsedInMine);
					bun.giveCreditForRestingWhileAppClosed(restTime);
				}
			}
			
			//then we have to split out so the next bun mines on this offset
			//so removing him from the list of mining people/ adjusting the loop
			if(doesRest) {
				// The bunny removed is the first in order, the one with least time; stepping i
				// back makes the next pass read the same index, which now holds the next bunny.
				FSMBunny rollingBun = bunniesInOrder[0];
				
				timeLeftForBunnies.Remove(rollingBun);
				bunniesInOrder.Remove(rollingBun);
				
				i--;
			}
			
			//this is how much we've been resting/ mining in total
			lastBunOffset += timeUsedInMine;
			
			// Stops once the covered time reaches the gap.
			if(lastBunOffset >= deltaTimeIn) {
				break;
			}
		}
	}

	private void doAppClosedLogicForNormalFurniture(float deltaTimeIn) {
		if(isAMine) {
			return;
		}

		//furniture simply gives energy, so go over all the furniture bunnies and give them their rest
		
		if(itemDef.furnitureEnergyGainedPerMinute <= 0) {
			return;
		}
		
		for(int i = 0; i < interactNodesBeingUsed.Length; i++) {
			if(!interactNodesBeingUsed[i]) {
				continue;
			}
			
			FSMBunny bun = interactNodes[i].currentInteractingBunny;
			if(bun == null) {
				continue;
			}
			
			float amountOfEnergyGiven = EnergyCalculations.calculateAmountOfEnergyTransferedFromSeconds(deltaTimeIn, 
				this, bun.breedSpeciesDef.energyGainPerMinute);

			bun.AddEnergy(amountOfEnergyGiven, false, false);
		}
	}

	/// <summary>
	/// Sums a multiplier over occupied nodes, skipping bunnies flagged ejectMe: species
	/// gemMultiplier, times 1.25 for a matching interaction type, times 1 plus level over 10 above
	/// level 1. Multiplier 2, matching type and level 5 give 2 x 1.25 x 1.5 = 3.75. It also writes
	/// each bunny's gem rate and sets its energy rate to -1; with no bunnies the result is 0.
	/// </summary>
	public float calculateGemMultiplier() {
		
		float totalMultiplierForMine = 0;
		
		for(int i = 0; i < interactNodesBeingUsed.Length; i++) {
			if(interactNodesBeingUsed[i]) {
				//the bun
				FSMBunny b = interactNodes[i].currentInteractingBunny;
				
				if(b != null) {
					if(b.ejectMe) {
						continue;
					}
					
					float multiplier = b.breedSpeciesDef.gemMultiplier;
					
					//if they're a good fit, give em 25% more
					if(b.breedSpeciesDef.bestInteractionType == itemDef.furnitureInteractionType) {
						multiplier *= 1.25f;
					}
					
					// Level 1 or lower gives factor 1, level 2 gives 1.2.
					float level = b.level / 10f;
					
					if(b.level <= 1) {
						level = 0;
					}
					
					level += 1;
					
					multiplier *= level;
					
					b.interactEnergyPerMinute = -1;
					b.interactGemsPerMinute = itemDef.furnitureGemsGainedPerMinute * multiplier;

					totalMultiplierForMine += multiplier;
				}
			}
		}
		
		return totalMultiplierForMine;
	}
	
	/// <summary>
	/// time is in seconds; 10 gems per minute, multiplier 3.75 and 120 seconds give 120 x 10/60 x
	/// 3.75 = 75 gems.
	/// </summary>
	public double calculateGemsEarned(double time) {
		return (time * (itemDef.furnitureGemsGainedPerMinute / 60d) * calculateGemMultiplier());
	}
	
	/// <summary>
	/// A mine responds only once dug out; a mover with bunnies on it ejects them instead of the
	/// normal release. The touch is always reported handled, and IsInteracting here also updates
	/// node activation.
	/// </summary>
	public override bool TouchRelease()	{
		if(!isAMine || (isAMine && IsMineDugOut())) {
			if(mover && IsInteracting()) { //let bunnies out
				EjectBunnies();
			}
			else {
				base.TouchRelease();
			}
		}
		
		return true;
	}
	
	public void UpdateMineOnCamera() {
		// On each change of the capped state, node animations switch between "read" and "gem" and
		// every bunny refreshes its animation; the interact object is hidden at the cap. Each node
		// must have at least one animation.
		if(IsAMaxedOutMine() && !lastWasMaxedOut) {
			foreach(FurnitureInteractNode fin in interactNodes) {
				fin.anims[0].staticAnim = "read";
				if(fin.currentInteractingBunny != null) {
					fin.currentInteractingBunny.SetFurnitureInteractAnim(false);
				}
			}
			
			if(objectActivateOnInteract != null) {
				objectActivateOnInteract.SetActiveRecursively(false);
			}
			
			lastWasMaxedOut = true;
		}
		else if(!IsAMaxedOutMine() && lastWasMaxedOut) {
			foreach(FurnitureInteractNode fin in interactNodes) {
				fin.anims[0].staticAnim = "gem";
				if(fin.currentInteractingBunny != null) {
					fin.currentInteractingBunny.SetFurnitureInteractAnim(false);
				}
			}
			
			if(objectActivateOnInteract != null) {
				objectActivateOnInteract.SetActiveRecursively(true);
			}
			
			lastWasMaxedOut = false;
		}
		
		bool digStatus = IsMineDugOut(); 
		// The collider and interactive flag follow IsMineDugOut, so a buried mine cannot be
		// touched.
		if((interactive == false || boxCollider.enabled == false) && digStatus == true) {
			interactive = true;
			boxCollider.enabled = true;
		}
		else if((interactive == true || boxCollider.enabled == true) && digStatus == false) {
			interactive = false;
			boxCollider.enabled = false;
		}
		
		// The sparkle overlay shows until the mine is dug out, and its chunks update only while it
		// shows.
		if(digStatus && mineSparklyInst.active) {
			mineSparklyInst.SetActive(false);
		}
		else if(!digStatus && !mineSparklyInst.active) {
			mineSparklyInst.SetActive(true);
		}
		
		if(mineSparklyInst.active) {
			UpdateMineSparkly();
		}
		
		// The dig sound fades in while a bunny digs below the cap and is removed when digging
		// stops or the cap is hit.
		if(fadeItemInst == null && isInteracting && !IsAMaxedOutMine()) {
			fadeItemInst = AudioManager.instance.AddFadeItem("Gem Dig", transform, 3.0f, 1.5f, false);
		}
		else if(fadeItemInst != null) {
			if(!isInteracting || IsAMaxedOutMine()) {
				AudioManager.instance.RemoveFadeItem(fadeItemInst);
				fadeItemInst = null;
			}
		}
	}
	
	public void UpdateMineAlways() { //should be called all the time
		if(isInteracting) {
			// Gain is scaled by the day cycle's time multiplier and clamped to the max.
			currentGems += calculateGemsEarned(Time.deltaTime * MonoSingleton<DayCycleManager>.instance.timeMultiplier);
			
			if(currentGems > itemDef.furnitureGemsMax) {
				currentGems = itemDef.furnitureGemsMax;
			}
			
			// Until the gem dig tutorial is done the store stops at 10 gems.
			if(!MonoSingleton<TutorialManager>.instance.IsGemDigTutorialComplete() && currentGems >= 10) {
				currentGems = 10;
			}
		}
		
		// Markers appear at 1 gem during the collect tutorial and at an eighth of the max after
		// it, 8 of a 64 gem max, and are hidden while this mine is the selected furniture.
		float gemSpawnsMinRequired = 1;
		if(MonoSingleton<TutorialManager>.instance.IsGemCollectTutorialComplete()) {
			gemSpawnsMinRequired = itemDef.furnitureGemsMax / 8f;
		}
		
		if(currentGems >= gemSpawnsMinRequired && !mineGemSpawnsInstObj.activeInHierarchy && 
			Zone.instance.selectedFurniture != transform) {
			mineGemSpawnsInstObj.SetActive(true);
		}
		else if(mineGemSpawnsInstObj.activeInHierarchy) { //check if we need to turn the gems back off
			if(currentGems < gemSpawnsMinRequired || Zone.instance.selectedFurniture == transform) {
				mineGemSpawnsInstObj.SetActive(false);
			}
		}
		
		// Runs only when the integer gem count changes. The marker count is gems over max times 8,
		// truncated, so 40 of 64 gives 5; during the collect tutorial only the first shows, and
		// newly shown markers play a sound and their animation.
		if(mineGemSpawnsInstObj.activeInHierarchy && (int)currentGems != lastIntGems) {
			lastIntGems = (int)currentGems;
			int idToTurnOn = 0;
			if(!MonoSingleton<TutorialManager>.instance.IsGemCollectTutorialComplete()) {
				idToTurnOn = 1;
			}
			else {
				idToTurnOn = (int)(((float)currentGems / itemDef.furnitureGemsMax) * 8);
			}

			for(int i = 0; i < 8; i++) {
				if(i < idToTurnOn) {
					if(!mineGemSpawnsInst.gemSpawns[i].gameObject.active) {
						mineGemSpawnsInst.gemSpawns[i].gameObject.SetActive(true);
						AudioManager.PlaySound("Gem 1", mineGemSpawnsInst.gemSpawns[i].transform.position);
						mineGemSpawnsInst.gemSpawns[i].Play();
					}
				}
				else {
					mineGemSpawnsInst.gemSpawns[i].gameObject.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Spins wheel meshes in step with speed, so half of moverSpeedMax turns them by half of
	/// moverWheelSpeedMax per call. While interacting it either turns toward the target yaw with
	/// velocity zeroed, or, with a wheel grounded, drives along its back direction at capped speed;
	/// it needs a rigidbody.
	/// </summary>
	public void UpdateMover() {
		bool gotWheel = false;
		for(int i = 0; i < moverWheels.Length; i++) {
			if(moverWheels[i].isGrounded) {
				gotWheel = true;
				break;
			}
		}

		moverWheelSpeed = (rigidbody.velocity.magnitude / moverSpeedMax) * moverWheelSpeedMax;
		for(int i = 0; i < moverWheelMeshes.Length; i++) {
			moverWheelMeshes[i].Rotate(moverWheelSpeed, 0, 0);
		}

		if(isInteracting) {
			if(!moverFinishedRotate) {
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
				Quaternion checkRot = Quaternion.Euler(new Vector3(0, moverRotateTo, 0)); 
				transform.rotation = Quaternion.Slerp(transform.rotation, checkRot, Time.deltaTime * 15);

				// Within 10 degrees the turn snaps to the exact yaw and driving can begin.
				if(Quaternion.Angle(transform.rotation, checkRot) <= 10) {
					transform.eulerAngles = new Vector3(0, moverRotateTo, 0);
					moverFinishedRotate = true;
				}
				
				moverDidAddForce = 0;
			}
			else if(gotWheel) { 
				if(rigidbody.velocity.magnitude > moverSpeedMax) {
					rigidbody.velocity = rigidbody.velocity.normalized * moverSpeedMax;
				}
				
				// Speed under 0.1 after at least 10 pushes counts as stuck and reverses direction.
				if(rigidbody.velocity.magnitude < 0.1f && moverDidAddForce >= 10) {
					moverRotateTo *= -1;
					moverFinishedRotate = false;
				}
	
				rigidbody.AddForce(transform.forward * moverAccel * -1);
				moverDidAddForce++;
			}
			else {
				moverDidAddForce = 0;
			}
		}
	}
	
	/// <summary>
	/// Mines first update digging permission for their tiles; the interact quest counts every
	/// start.
	/// </summary>
	public void InteractStart() {
		if(isAMine) {
			MineUpdateAllowDigging();
		}
		
		MonoSingleton<QuestData>.instance.IncrementQuestWithID(this.itemDef.furnitureInteractQuest, 1, -1);
		if(this.audioInteractStart != string.Empty) {
			AudioManager.PlaySound(this.audioInteractStart, this.transform);
		}
	
		// Clearing soundName stops the idle clip's start event from playing the idle sound during
		// interaction.
		if(animSoundComponent != null) {
			animSoundComponent.soundName = string.Empty;
		}
		if(!audioInteractUsesAnimForLoop && audioInteract != string.Empty) {
			audioInteractInst = AudioManager.PlaySound(this.audioInteract, this.transform);
		}
		
		if(audioIdleInst != null) {
			audioIdleInst.Pause();
		}
		
		if(objectActivateOnInteract != null) {
			ParticleSystem parts = objectActivateOnInteract.GetComponent<ParticleSystem>();
			if(parts != null) {
				parts.Clear();
				parts.Play();
			}
			
			objectActivateOnInteract.SetActiveRecursively(true);
		}
		
		if(animOnInteract != string.Empty) {
			mesh.animation.CrossFade(animOnInteract);
			// Looped interact audio rides on an event at the start of the interact clip, added
			// only if the clip has none.
			if(audioInteract != string.Empty && audioInteractUsesAnimForLoop) {
				if(animSoundComponent == null) {
					animSoundComponent = mesh.AddComponent<AnimationEventSound>();
				}
				
				AnimationEvent aniEvent = new AnimationEvent();
				aniEvent.functionName = "PlayStartSound";
				aniEvent.time = 0f;
				animSoundComponent.soundName = audioInteract;
				
				if(mesh.animation[animOnInteract] != null && !ClipHasStartSoundEvent(mesh.animation[animOnInteract].clip)) {
					mesh.animation[animOnInteract].clip.AddEvent(aniEvent);
				}
			}
		}
		
		lastWasInteracting = true;
	}

	/// <summary>
	/// Reverses InteractStart: stops interact audio, resumes idle audio either directly or through
	/// the idle clip's event, stops and hides the interact object, and restarts the idle clip if it
	/// is not playing.
	/// </summary>
	public void InteractEnd() {
		if(isAMine) {
			MineUpdateAllowDigging();
		}
		
		if(this.audioInteractStop != string.Empty) {
			AudioManager.PlaySound(this.audioInteractStop, this.transform);
		}
		
		if(audioInteractInst != null) {
			audioInteractInst.Stop();
			audioInteractInst = null;
		}
		
		if(animSoundComponent != null) {
			animSoundComponent.soundName = string.Empty;
		}
		
		if(!audioIdleUsesAnimForLoop) { 
			if(audioIdleInst != null) {
				audioIdleInst.Play(0f);
			}
		}
		else if(audioIdle != string.Empty) {
			if(animSoundComponent == null) {
				animSoundComponent = mesh.AddComponent<AnimationEventSound>();
			}
			
			AnimationEvent aniEvent = new AnimationEvent();
			aniEvent.functionName = "PlayStartSound";
			aniEvent.time = 0f;
			animSoundComponent.soundName = audioIdle;
			
			if(mesh.animation[animOnIdle] != null && !ClipHasStartSoundEvent(mesh.animation[animOnIdle].clip)) {
				mesh.animation[animOnIdle].clip.AddEvent(aniEvent);
			}
		}
		
		if(objectActivateOnInteract != null) {
			ParticleSystem parts = objectActivateOnInteract.GetComponent<ParticleSystem>();
			
			if(parts != null) {
				parts.Stop();
			}
			
			objectActivateOnInteract.SetActiveRecursively(false);
		}
		
		if(animOnIdle != string.Empty) {
			if(mesh.animation != null) {
				if(!mesh.animation.IsPlaying(animOnIdle)) {
					mesh.animation.Stop();
					mesh.animation.Rewind(animOnIdle);
					mesh.animation.Play(animOnIdle);
				}
			}
		}
		
		lastWasInteracting = false;
	}
	
	/// <summary>
	/// Speed is scaled by frame time, so it is a rotation per second; nodes flagged
	/// rotateOnlyWhenInteract turn only while isInteracting.
	/// </summary>
	public void UpdateRotator() {
		if(rotatorNodes != null && rotatorNodes.Length > 0) {
			foreach(FurnitureInteractRotator fir in rotatorNodes) {
				if((fir.rotateOnlyWhenInteract && isInteracting) || !fir.rotateOnlyWhenInteract) {
					fir.trans.Rotate(fir.speed * Time.deltaTime);
				}
			}
		}
	}
	
	/// <summary>
	/// Covered tiles span columns (int)(min.x + 0.5) to (int)(max.x + 0.5) and rows from the
	/// negated top to the negated bottom plus 0.2; bounds x 2 to 4 and y -6 to -4 give columns 2 to
	/// 4 and rows 4 to 6. Their allowFilling is false while IsInteracting reports use.
	/// </summary>
	public void MineUpdateAllowDigging() {
		int xWidth = (int)Mathf.Floor(colliderBounds.min.x - 0.5f);
		int xWith2 = (int)Mathf.Ceil(colliderBounds.max.x + 0.5f);
		
		int yTop = (int)Mathf.Floor(Mathf.Abs(colliderBounds.max.y));
		int yWith2 = (int)Mathf.Ceil(Mathf.Abs(colliderBounds.min.y));
		
		int width = xWith2 - xWidth;
		int height = yWith2 - yTop;
		
		Vector2 minPos = new Vector2(colliderBounds.min.x + 0.5f, colliderBounds.max.y * -1 + 0.5f);
		Vector2 maxPos = new Vector2(colliderBounds.max.x + 0.5f, (colliderBounds.min.y + 0.2f) * -1 + 0.5f);
		
		bool allowFilling = !IsInteracting();
		
		for(int x = (int)minPos.x; x <= (int)maxPos.x; x++) {
			for(int y = (int)minPos.y; y <= (int)maxPos.y; y++) {
				ZoneGridElement elm = zone.GetTile(x,y);
				if(elm != null) {
					elm.allowFilling = allowFilling;
					MonoSingleton<GridSelectManager>.instance.UpdateRow((int)elm.position.y);
				}
			}
		}		
	}
	
	/// <summary>
	/// Uses the same tile range as MineUpdateAllowDigging from colliderBounds as stored, so bounds
	/// must be current first; releases every held tile, then raises each covered one, refreshing a
	/// row when a tile goes from 0 to 1.
	/// </summary>
	public void UpdateTiles() {
		int xWidth = (int)Mathf.Floor(colliderBounds.min.x - 0.5f);
		int xWith2 = (int)Mathf.Ceil(colliderBounds.max.x + 0.5f);
		
		int yTop = (int)Mathf.Floor(Mathf.Abs(colliderBounds.max.y));
		int yWith2 = (int)Mathf.Ceil(Mathf.Abs(colliderBounds.min.y));
		
		int width = xWith2 - xWidth;
		int height = yWith2 - yTop;
		
		Vector2 minPos = new Vector2(colliderBounds.min.x + 0.5f, colliderBounds.max.y * -1 + 0.5f);
		Vector2 maxPos = new Vector2(colliderBounds.max.x + 0.5f, (colliderBounds.min.y + 0.2f) * -1 + 0.5f);
		
		foreach(ZoneGridElement elm in affectedElements) {
			elm.furnitureCount--;
			if(elm.furnitureCount == 0) {
				MonoSingleton<GridSelectManager>.instance.UpdateRow((int)elm.position.y);
			}
		}
		affectedElements.Clear();
		
		for(int x = (int)minPos.x; x <= (int)maxPos.x; x++) {
			for(int y = (int)minPos.y; y <= (int)maxPos.y; y++) {
				ZoneGridElement elm = zone.GetTile(x,y);
				if(elm != null) {
					affectedElements.Add(elm);
					elm.furnitureCount++;
					if(elm.furnitureCount == 1) {
						MonoSingleton<GridSelectManager>.instance.UpdateRow((int)elm.position.y);
					}
				}
			}	
		}
	}
	
	/// <summary>
	/// Casts straight down up to shadowHeight against layer mask bit 11; on a hit the shadow sits
	/// 0.07 above the point and scales by 1 minus distance over shadowHeight, so 0.75 of 3 gives
	/// 0.75. With useShadow set, shadowObject must exist.
	/// </summary>
	public void UpdateShadow() {
		
		if(!useShadow) {
			if(shadowObject != null && shadowObject.active) {
				shadowObject.SetActiveRecursively(false);
			}
			return;
		}
		
		bool isHit = Physics.Raycast(transform.position, new Vector3(0, -1, 0), out floorCollideHit, shadowHeight, 
			1 << 11);
						
		if(isHit) {
			if(shadowObject.active == false) {
				shadowObject.SetActiveRecursively(true);
			}
			
			shadowObject.transform.position = floorCollideHit.point - new Vector3(0, -0.07f, 0);
			
			float num = 1 - (floorCollideHit.distance / shadowHeight);
			
			shadowObject.transform.localScale = new Vector3(num, num, num);
			shadowObject.transform.rotation = Quaternion.identity;
		}
		else if(shadowObject.active == true) {
			shadowObject.SetActiveRecursively(false);
		}
	}
	
	public override void TouchDragRelease(Vector2 inPos)
	{
		base.TouchDragRelease(inPos);
		
		isDragging = false;
		
		transform.ReplaceAllChildShaders("FENSANOR Mobile/Furniture Rejected", "FENSANOR Mobile/Furniture");
				
		HUDManager.instance.globalIconRejectDrag.active = false;
		
		// An invalid release sends an already placed piece back to its last good spot; one never
		// placed goes to inventory.
		if(!validDragPosition) {
			if(wasReleasedFromInventory) {
				transform.position = lastGoodDragPosition;
			}
			else {
				ReturnToInventory();
			}
		}
		else {
			// wasReleasedFromInventory, set on every valid release, later decides between snapping
			// back and returning to inventory.
			wasReleasedFromInventory = true;
			
			SetPlaceQuest();
			
			// A valid release completes one tutorial quest and, while a second is open, queues two
			// tutorial dialogs and completes it.
			if(!MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02cb")) {
				MonoSingleton<QuestData>.instance.GetQuestDefWithDefID("0x512bd78f001c02cb").CompleteQuest();
			}
			
			if(!MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02cc")) {
				MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(new SequentialPopupItem() {seqType = SequentialPopupType.TutorialDialog,
					dialogText = "If you're going to build an underground empire, you'll need a lot more bunnies."}, false);
				MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(new SequentialPopupItem() {seqType = SequentialPopupType.TutorialDialog,
					dialogText = "Of course, it takes two to tango.  Pick the bunnies you want to breed and put them both on the dance floor to get started."}, false);
				MonoSingleton<QuestData>.instance.GetQuestDefWithDefID("0x512bd78f001c02cc").CompleteQuest();
			}
		}
		
		transform.rotation = Quaternion.Euler(0, gameRotation, 0);
		
		if(mover) {
			moverFinishedRotate = false;
		}
		
		// Physics resumes only here, and the collider takes its configured trigger setting back.
		if(rigidbody != null) {
			rigidbody.isKinematic = false;
			collider.isTrigger = boxColliderIsTrigger;
		}
		
		// The mode bar hidden at drag start is shown again if open.
		Popup_ModeBar_Inventory bar = (Popup_ModeBar_Inventory)HUDManager.instance.GetPopupPrefabWithName("ModeBar_Furniture");
		modeBarOpen = bar.shown;
		
		if(modeBarOpen) {
			bar.DragShow();
		}
	}
}
