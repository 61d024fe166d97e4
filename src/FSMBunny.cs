/*
 * Runs one bunny in the underground grid zone as a state machine: RegisterStates binds
 * enter-query, exit-query, per-frame, enter and exit callbacks for named states (idle wandering,
 * falling, sleeping, digging, path following, being lifted, being selected, playing furniture
 * animations), and FSMUpdate runs alongside them every frame. FSMUpdate calls Init lazily, swaps
 * shaders by camera distance and card visibility, blinks, eases depth and keeps each tile's
 * bunnyCount. Energy (AddEnergy/SubEnergy) and experience (AddExperience/UpdateLevel) set the
 * level, the energy cap and the body scale. Touch drag moves the bunny in Lift, and release either
 * attaches it to furniture through SetInteractFurniture, drops it on a tile or returns it to
 * inventory. Init must run before most members, because it fetches bunnyMachine, creates the HUD
 * followers and calls UpdateBreedVisuals, which fills visibleMeshItems.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using BVModels;
using BVSerializer;

[Serializable]
public class FSMBunny : SimpleState
{
	public List<int> reachableTileList = new List<int>();
	
	
	
	public void DebugGUI() {
	}
	
	public void PrintString(string inString) {
		Debug.Log (inString);
	}
	
	/// <summary>
	/// Species ID that SetSpecies stores and UpdateBreedVisuals looks up in BreedData to get
	/// breedSpeciesDef.
	/// </summary>
	public string breedSpeciesID = "-1";
	/// <summary>
	/// Index into breedSpeciesDef.colorSets. UpdateBreedVisuals resets it to 0 when it is past the
	/// end. The value 1 also selects the alternate head and back accessory resources.
	/// </summary>
	public int breedColorSetID = 0;
	/// <summary>
	/// Lift_EnterQuery returns this flag, so it lets the bunny start out held. TouchDragRelease
	/// clears it once a lift ends.
	/// </summary>
	public bool startInLiftState = false;

	/// <summary>
	/// Ultra is applied while the bunny card is shown (cheap at quality level 0), or up close at
	/// quality 3 and above. Fancy is applied up close below quality 3, or when zoomed out at
	/// quality 3 and above. Cheap covers the remaining cases.
	/// </summary>
	public Shader shaderUltra;
	public Shader shaderFancy;
	public Shader shaderCheap;

	/// <summary>
	/// Record which shader branch FSMUpdate last applied, so materials are only rewritten when the
	/// camera or the card changes the choice.
	/// </summary>
	private bool usingShaderUltra = false;
	private bool usingShaderFancy = false;
	
	[HideInInspector]
	public BreedSpeciesDef breedSpeciesDef;
	
	private BreedColorDef breedColorDef;
	private BreedPatternDef breedPatternDef;
	private BreedColorDef breedPatternColorDef;
	private BreedColorDef breedEyeColorDef;
		   
	/// <summary>
	/// Cumulative experience points. level is the highest index of BreedData.experiencePerLevel
	/// whose threshold experience has reached, and it is never set below 1 by AddExperience.
	/// </summary>
	public int	experience = 0;
	public int 	level = 0;
	
	public bool useStaticAnimsWhenPossible = true;
	
	/// <summary>
	/// Fall adds -gravityAccel to velocityY every frame, without scaling by frame time, and clamps
	/// it at -gravityMax. velocityX is written from the drag delta.
	/// </summary>
	float velocityX = 0.0f;
	float velocityY = 0.0f;
	private bool useShadow = true;
	private float gravityAccel = 0.25f;
	private float gravityMax = 9.8f;
	
	/// <summary>
	/// Only the most recently loaded clip name is remembered. LoadAnim short-circuits on that name,
	/// and ContainsAnim covers clips already added to the Animation component.
	/// </summary>
	AnimationClip loadedAnim = null;
	private string loadedAnimName = string.Empty;
	Popup bunnyCard;
	Popup_ModeBar_Inventory popupInventory;
		
	/// <summary>
	/// Set to -1 by updateBunnyEnergyFromFurnitureInteraction while the bunny sits on furniture
	/// that does not yield gems.
	/// </summary>
	[NonSerialized]
	public float interactGemsPerMinute = 0.0f;
	[NonSerialized]
	public float interactEnergyPerMinute = 0.0f;
	
	/// <summary>
	/// Remembers whether the furniture mode bar was visible when a drag began, so that
	/// TouchDragRelease can show it again.
	/// </summary>
	private bool modeBarOpen = false;
	
	/// <summary>
	/// Distance past the camera plane at which drag positions are projected when looking for
	/// furniture under the finger.
	/// </summary>
	public float furnitureDepth = 2.0f;
	public float liftDepth = 3.0f;
	
	/// <summary>
	/// Length of the shadow's downward raycast, and the divisor for its scale: a hit 1.5 units
	/// below gives scale 1 - 1.5/3 = 0.5.
	/// </summary>
	private float shadowHeight = 3.0f;
	
	private bool isDragging = false;
	
	/// <summary>
	/// Kept between 0 and maxEnergy. UpdateLevel sets maxEnergy to level * 10, so level 3 allows
	/// 30.
	/// </summary>
	public float energy = 10.0f;
	public float maxEnergy = 10.0f;
	
	private double timeSinceSpawned = 0.0;
	private double lastUpdateTime = 0.0;
	
	/// <summary>
	/// Seconds spent on furniture and the value at the previous frame. InteractAnim feeds their
	/// difference to the energy update, and InteractAnim_Enter resets both to 0.
	/// </summary>
	private double timeSinceInteract = 0.0;
	private double lastUpdateInteractTime = 0.0;

	/// <summary>
	/// HUD widgets that follow this transform. Init creates them hidden under zone.hudGroup, and
	/// OnDestroy destroys them.
	/// </summary>
	private ProgressBarFollow		energyProgressBarInst;
	private ProgressBarFollow		levelProgressBarInst;
	private ThoughtBubbleFollow		thoughtBubbleInst;
	private LevelUpFollow			levelUpInst;
	private EnergyIconFollow		energyIconInst;
	
	private DebugStateBubbleFollow	debugStateFollowInst;
	
	/// <summary>
	/// z depth and offsetBase local y used on ordinary tiles. FSMUpdate eases toward these unless a
	/// tunnel or attention case overrides them.
	/// </summary>
	public float tileDepth = 1.0f;
	public float tileOffset = -0.2f;
	
	/// <summary>
	/// Depth and offset used inside tunnels. The offset is applied only while facing left or right.
	/// </summary>
	public float tunnelDepth = 2.0f;
	public float tunnelOffset = 0.0f;
	
	/// <summary>
	/// attentionDepth is used while selected or falling, or when more than one bunny shares the
	/// tile. attentionUnselectedDepth is used while the bunny card is open.
	/// </summary>
	public float attentionDepth = -1.0f;
	public float attentionUnselectedDepth = 3.0f;
	
	/// <summary>
	/// Set at the start of Init so that Init runs only once. FSMUpdate calls Init while this is
	/// false.
	/// </summary>
	private bool inited = false;
	
	/// <summary>
	/// Makes ReturnToInventory run its body only once, even if several paths call it before the
	/// object is gone.
	/// </summary>
	private bool returningToInventory = false;

	public Transform fxEatFoodSprayLocator;
	
	/// <summary>
	/// Entry of visibleMeshItems whose object is currently active. Many methods dereference it
	/// without a check, so SetVisibleMeshState must have run first, as Init does.
	/// </summary>
	private BunnyVisibleMeshItem currentVisibleMeshItem = null;
	public Transform 		offsetBase;
	public GameObject 		animatedCharacterBase;
	
	
	public GameObject 		shadowObject;

	public IdleAnim[] 		idleAnims;
	
	public GameObject 		wateringCanPrefab;
	private GameObject 		wateringCanInstance;
	
	private AudioObject 	audioWateringCanInst;
	
	/// <summary>
	/// One entry per BunnyVisibleMeshState. UpdateBreedVisuals replaces each entry's instantiated
	/// body, mesh, eyes, attachment nodes and accessories.
	/// </summary>
	public List<BunnyVisibleMeshItem> 	visibleMeshItems = new List<BunnyVisibleMeshItem>();
	
	private GameObject 		accessoryEarLeftPrefab;
	private GameObject 		accessoryEarRightPrefab;
	private GameObject 		accessoryHeadPrefab;
	private GameObject 		accessoryBackPrefab;
	
	
	/// <summary>
	/// Tile under the bunny. FSMUpdate, CheckForReturn and the drag handlers recompute it from
	/// transform.position.
	/// </summary>
	private ZoneGridElement currentElement = null;
  	private RaycastHit floorCollideHit;
	
	/// <summary>
	/// Furniture the bunny is attached to, and its node index. The index is -1 when not attached,
	/// and Sell uses it to choose which data manager to remove the bunny from.
	/// </summary>
	public Furniture currentInteractFurniture = null;
	public int currentInteractiveNodeID = -1;
	/// <summary>
	/// Set by TouchDrag when a free interactive node lies under the finger. TouchDragRelease reads
	/// it to decide whether to try attaching to furniture.
	/// </summary>
	private bool foundFurniture = false;
	
	private AudioObject	interactAudioInst;
	private AudioObject audioDigInst;
	
	public DragToParentCollider touchCollider;
	
	// if interactFurnitureSelect
	// move the bunny towards the transform
	public GameObject fxInteractFurnitureSelect;
	private GameObject instFXInteractFurnitureSelect;
	
	[HideInInspector]
	public string fxEatFoodSpray = string.Empty;
	
	private AudioObject audioFallInst;
	
	/// <summary>
	/// Countdowns in seconds. Idle runs the wander and idle-animation timers, and FSMUpdate runs
	/// the blink timer.
	/// </summary>
	private float idleWanderTimer = 0.0f;
	private float idleMainTimer = 0.0f;
	private float blinkTimer = 0.0f;
	
	/// <summary>
	/// WaterPatch_EnterQuery requires this to be non-null. WaterPatch_ExitQuery dereferences it.
	/// </summary>
	[HideInInspector]
	public PlantPatch cWaterPatch;
	
	/// <summary>
	/// The SimpleStateMachine on the same GameObject, fetched and started in Init.
	/// </summary>
	SimpleStateMachine bunnyMachine = null;
	
	/// <summary>
	/// When a drag begins inside the camera's border zone, border scrolling is suppressed until the
	/// finger first leaves that zone.
	/// </summary>
	private bool startedInDragBorder = false;
	
	/// <summary>
	/// gainEnergyStartTime accumulates resting seconds, and lastGainEnergyStartTime holds its value
	/// from the previous frame. GainEnergyOverTime credits the difference, which is one frame's
	/// deltaTime.
	/// </summary>
	public float gainEnergyStartTime = 0.0f;
	public float lastGainEnergyStartTime = 0.0f;
	
	private GameObject 		fxSleepyZInst= null;

	/// <summary>
	/// Created in Init, both bound to this bunny.
	/// </summary>
	public DeltaRemoteSerializable<BunnyState>  serializer;
	public DeltaRemoteSerializable<BunnyState>  serializerInteracting;

	// local vars
	public bool ejectMe;
	
	/// <summary>
	/// Tile whose bunnyCount this bunny last incremented. FSMUpdate decrements it when the bunny
	/// moves to a new tile.
	/// </summary>
	private ZoneGridElement lastElement = null;
	
	/// <summary>
	/// Tile this bunny is digging. Every path that drops it also clears isBeingWorkedOn, so the
	/// tile can be handed to another worker.
	/// </summary>
	[NonSerialized]
	public ZoneGridElement cDigTile = null;
	
	/// <summary>
	/// Pose captured in Lift_Enter. A cancelled drop puts an already-placed bunny back here.
	/// </summary>
	private Vector3 	lastGoodDragPosition;
	
	private float 		zBeforeDrag;
	private Quaternion	rotBeforeDrag;
	
	private Vector2 lastTouchPos;
	private bool cancelMove;
	
	/// <summary>
	/// Countdown of the current furniture clip in seconds. GetAnimTime refills it from the clip
	/// length, or from 1 second for static poses.
	/// </summary>
	[NonSerialized]
	public float interactAnimTime = 0.0f;
	/// <summary>
	/// interactAnims is the clip list of the current node, active or waiting. interactAnimID
	/// indexes it, interactAnimTimes counts completed plays, and maxInteractAnimTimes is the random
	/// play limit.
	/// </summary>
	private FurnitureInteractNodeAnim[] interactAnims;
	private int interactAnimTimes = 0;
	private int maxInteractAnimTimes = 0;
	private string interactAnimName = string.Empty;
	private int interactAnimID = -1;
	
	/// <summary>
	/// Rotator clips spin interactAnimRotatorNode by interactAnimRotatorSpeed degrees per second. A
	/// clip ends once any axis has turned through 360 degrees.
	/// </summary>
	private bool interactAnimIsRotator = false;
	private Vector3 interactAnimRotatorSpeed = Vector3.zero;
	private Vector3 interactAnimRotatorDegrees = Vector3.zero;
	private Transform interactAnimRotatorNode = null;
	
	private Vector3 lastRigidVelocity = Vector3.zero;
	
	/// <summary>
	/// Chooses how Fall_Exit snaps height: to y 0 when the fall started above ground, otherwise to
	/// a whole row.
	/// </summary>
	private bool fallingAboveGroundLevel = false;
	
	/// <summary>
	/// Mirrors which eye object is active, so CloseEyes and OpenEyes only toggle on a change.
	/// </summary>
	private bool eyesClosed = false;
	
	/// <summary>
	/// Current and previous facing as set by FaceDirection. SetIdleAnimAndRotationToCurrentTile
	/// uses lastDirection to keep a sideways pose.
	/// </summary>
	private ZoneTileDirection cDirection = ZoneTileDirection.Toward;
	private ZoneTileDirection lastDirection = ZoneTileDirection.Toward;
	
	/// <summary>
	/// Target tile in grid coordinates, where grid y equals minus the world y.
	/// </summary>
	public int goalPointX = 0;
	public int goalPointY = 0;
	/// <summary>
	/// A* result. Setting it to null makes MoveToPoint_Enter search again.
	/// </summary>
	[NonSerialized]
	public List<ZoneGridElement> goalPath = null;
	public ZoneGridElement currentNodeOnPathToGoal = null;
	private int currentIndexOnPathToGoal = 0;
	
	/// <summary>
	/// Target rotation for animatedCharacterBase. FSMUpdate slerps toward it, so FaceDirection
	/// turns the bunny smoothly.
	/// </summary>
	private Quaternion rotateTowards = Quaternion.identity;
	
	
	/// <summary>
	/// Exit condition of MoveToPoint. CancelDig sets it to end a path early.
	/// </summary>
	private bool reachedGoal = false;
	
	/// <summary>
	/// The first Ouch after spawning skips the autosave. A bunny's first drop from inventory also
	/// clears this flag.
	/// </summary>
	private bool isFirstOuch = true;
	
	private float startFallSpeed = 2.0f;	
	private float maxFallSpeed = 10.0f;
	private float fallSpeedAdd = 40.0f;
	private float currentFallSpeed = 0.0f;
	
	/// <summary>
	/// The single looping movement sound and its name. CrossFadeAnim replaces the sound only when
	/// the name changes.
	/// </summary>
	private AudioObject audioMovementInst = null;
	
	private string cAudioMovementName = string.Empty;
	
	
	// PUBLIC METHODS	

	public void AddExperienceWithText(int inAmount, Vector3 inPosition) {
		// The position argument is not read here. This is AddExperience with fanfare on and no
		// progress bar.
		AddExperience(inAmount, true);
	}
	

	/// <summary>
	/// Scans thresholds from index 1 upward and stops at the first that experience hasn't reached.
	/// With thresholds [0,0,100,250] and 120 experience: i=1 gives 1, i=2 gives 2, and 250 stops
	/// the scan, so the result is 2. The result is never below 1, and the thresholds are assumed
	/// ascending.
	/// </summary>
	public static int GetLevelFromExperienceAmt(int experience) {
		int newLevel = 1;
		int checkLevel;
		for (int i = 1; i < BreedData.instance.experiencePerLevel.Length; i++) {
			checkLevel = BreedData.instance.experiencePerLevel[i];
			if (experience < checkLevel) {
				break;	
			}
			newLevel = i;
		}
		return newLevel;
	}
	
	public void AddExperience(int inAmount, bool inFanfare = true, bool inShowProgressBar = false) {
		float oldPercentComplete = experience;
		experience += inAmount;
		float nextLevelAmt = 0.0f;
		
		// At the top level there is no next threshold, so the progress bar is suppressed.
		if (level + 1 < BreedData.instance.experiencePerLevel.Length) {
			nextLevelAmt = BreedData.instance.experiencePerLevel[level + 1];
		} else {
			inShowProgressBar = false;
		}
		
		if (inShowProgressBar) {
			float levelMaxAmt = BreedData.instance.experiencePerLevel[Mathf.Min(this.level, BreedData.instance.experiencePerLevel.Length - 1)];
			float previousLevelAmt = BreedData.instance.experiencePerLevel[Mathf.Max(0, this.level - 1)];
		
			// The bar spans from the current level's threshold to the next one. With thresholds
			// 100 and 250 and experience going from 130 to 190, it animates from (130-100)/150 =
			// 0.2 to (190-100)/150 = 0.6, clamped to 0..1.
			levelMaxAmt = BreedData.instance.experiencePerLevel[Mathf.Min(this.level + 1, BreedData.instance.experiencePerLevel.Length - 1)];
			previousLevelAmt = BreedData.instance.experiencePerLevel[Mathf.Max(0, this.level)];
		
			levelProgressBarInst.progressBar.percentage = Mathf.Clamp((oldPercentComplete - previousLevelAmt) / (levelMaxAmt - previousLevelAmt), 0.0f, 1.0f);
			levelProgressBarInst.toPercent = Mathf.Clamp((experience - previousLevelAmt) / (levelMaxAmt - previousLevelAmt), 0.0f, 1.0f);
			levelProgressBarInst.gameObject.SetActiveRecursively(true);
			levelProgressBarInst.Show();
		}
		
		int oldLevel = this.level;
		
		int checkLevel = 0;
		// Same scan as GetLevelFromExperienceAmt, written into this.level. If even index 1 isn't
		// reached, the old level is kept, and the clamp below lifts it to 1.
		for (int i = 1; i < BreedData.instance.experiencePerLevel.Length; i++) {
			checkLevel = BreedData.instance.experiencePerLevel[i];
			if (experience < checkLevel) {
				break;	
			}
			this.level = i;
		}
		
		if (level < 1) {
			level = 1;	
		}
		
		// Level-up work happens only when the level actually changed and the new level is above 1.
		// For example, the first recalculation from 0 to 1 in Init fires nothing.
		if (oldLevel != 		this.level && level > 1) {			
			// Parses the species' levelUpQuest string into quest defs. Each def whose
			// requiredQuantity is at or below the new level is credited with that quantity.
			List<QuestDef> fakeQuestDefs = MonoSingleton<QuestData>.instance.SplitQuestDefsFromString(breedSpeciesDef.levelUpQuest);
			foreach (QuestDef fakeQuestDef in fakeQuestDefs) {
				if (level >= fakeQuestDef.requiredQuantity) {
					MonoSingleton<QuestData>.instance.IncrementSingleQuestWithID(fakeQuestDef.defID, fakeQuestDef.requiredQuantity);
				}
			}
			
			if (inFanfare) {			
				foreach( PlayerQuestDef pd in MonoSingleton<QuestData>.instance.playerQuestDefs) {
					// Credits every player quest whose bunny-level target lies between the old and
					// new level, inclusive.
					if (pd.isBunnyLevel >= 1 && pd.isBunnyLevel >= oldLevel && pd.isBunnyLevel <= this.level) {
						MonoSingleton<QuestData>.instance.IncrementQuestWithID(pd.questID, 1);
					}
				}
			
				LoggingControl.logLevelAction(LogLevelType.Bunny, guid, level);
		
				GameObject fxLevelUpInst = MonoSingleton<FXManager>.instance.CreateDroppedEffect("Bunny_Level_Up", 0f, 0f, 5.0f, transform.position + new Vector3(0f, -0.25f, 0f), Quaternion.Euler(270f, 0, 0));
				levelUpInst.labelLevelNum.text = level.ToString();
				levelUpInst.Show();
				AudioManager.PlaySound("bv_bunny_level_up", transform.position);
				// With fanfare, stats and scale change 2.4 s later through the coroutine. Without
				// fanfare, UpdateLevel runs at once.
				StartCoroutine(WaitToUpdateLevel());
			} else {
				UpdateLevel(inFanfare);	
			}
		}
		
	}
	
	public IEnumerator WaitToUpdateLevel() {
		yield return new WaitForSeconds(2.4f);
		
		UpdateLevel(true);
	}
	
	/// <summary>
	/// Derives stats from level. maxEnergy = level * 10. With fanfare, energy is topped up to the
	/// new cap, and energy is then clamped to that cap.
	/// </summary>
	public void UpdateLevel(bool inFanfare) {
		maxEnergy = (level) * 10;
		
		if (inFanfare && maxEnergy - energy > 0) {
			AddEnergy(maxEnergy - energy, false, inFanfare);	
		}
		if (energy > maxEnergy) {
			energy = maxEnergy;	
		}
		
		// Spreads growth over the levels. With 11 thresholds, level 1 gives 0 and level 10 gives
		// 1. Scale lerps from 0.6 to the species' maxScale, and the y offset lerps from -0.1 to
		// 0.06 over scale 0.6..1.0: scale 0.8 gives t 0.5 and y -0.02. Mathf.Lerp clamps t, so a
		// scale above 1 keeps 0.06.
		float percentComplete = ((level - 1)/(float)(BreedData.instance.experiencePerLevel.Length - 2));
		float scale = Mathf.Lerp(0.6f, breedSpeciesDef.maxScale, percentComplete); 
		float newYPos = Mathf.Lerp(-0.1f, 0.06f, (scale - 0.6f)/(1.0f - 0.6f));
		
		animatedCharacterBase.transform.localPosition = new Vector3(0, newYPos, 0);
		animatedCharacterBase.transform.localScale = new Vector3(scale, scale, scale);
	}		

	
	/// <summary>
	/// Each RegisterState call passes a name, then the enter-query, exit-query, per-frame, enter
	/// and exit callbacks in that order. A null slot leaves that hook out.
	/// </summary>
	public override void RegisterStates() {
		editorName = "FSMBunny";
		RegisterState("InteractAnim", InteractAnim_EnterQuery, null, (Simple_Delegate_Execute) InteractAnim, (Simple_Delegate_Enter) InteractAnim_Enter, null);
		RegisterState("Lift", Lift_EnterQuery, null, (Simple_Delegate_Execute) Lift, (Simple_Delegate_Enter) Lift_Enter, (Simple_Delegate_Exit) Lift_Exit);
		RegisterState("EatFoodFromDrag", 		null, null, null, (Simple_Delegate_Enter) EatFoodFromDrag_Enter, null);
		
		RegisterState("Attention", 	(Simple_Delegate_Query) Attention_EnterQuery, (Simple_Delegate_Query) Attention_ExitQuery, 	(Simple_Delegate_Execute) Attention, (Simple_Delegate_Enter) Attention_Enter, null);
		RegisterState("AttentionTranstion", null, null, null, (Simple_Delegate_Enter) AttentionTranstion_Enter, null);
		

		RegisterState("WaterPatch", WaterPatch_EnterQuery, WaterPatch_ExitQuery, null, WaterPatch_Enter, WaterPatch_Exit);
		RegisterState("DigTile", DigTile_EnterQuery, DigTile_ExitQuery, (Simple_Delegate_Execute) DigTile, (Simple_Delegate_Enter) DigTile_Enter, 
		              (Simple_Delegate_Exit) DigTile_Exit);
		RegisterState("Idle", Idle_EnterQuery, Idle_ExitQuery, (Simple_Delegate_Execute) Idle, (Simple_Delegate_Enter) Idle_Enter, 
		              (Simple_Delegate_Exit) Idle_Exit);

		RegisterState("Fall", Fall_EnterQuery, Fall_ExitQuery, (Simple_Delegate_Execute) Fall, (Simple_Delegate_Enter) Fall_Enter, 
		              (Simple_Delegate_Exit) Fall_Exit);
		RegisterState("Ouch", 	null, null, 	null, (Simple_Delegate_Enter) Ouch_Enter, (Simple_Delegate_Exit) Ouch_Exit);
		RegisterState("Sleep", 	Sleep_EnterQuery, Sleep_ExitQuery, (Simple_Delegate_Execute) Sleep, (Simple_Delegate_Enter) Sleep_Enter, 
		              (Simple_Delegate_Exit) Sleep_Exit);
		RegisterState("MoveToPoint", MoveToPoint_EnterQuery, MoveToPoint_ExitQuery, (Simple_Delegate_Execute) MoveToPoint, (Simple_Delegate_Enter) MoveToPoint_Enter, (Simple_Delegate_Exit) MoveToPoint_Exit);
	}
	
	/// <summary>
	/// Places a blob shadow where a downward ray from the bunny meets the floor, on layer mask
	/// 2048. No ray is cast while the bunny is on furniture, so the shadow hides there.
	/// </summary>
	public void UpdateShadow() {
		if (shadowObject == null) {
			return;	
		}
		
		if (!useShadow) {
			if (shadowObject != null) {
				if (shadowObject.active) {
					shadowObject.SetActiveRecursively(false);
				}
			}
			return;
		}
		
		bool didHit = false;
		
		if (currentInteractFurniture == null) {
			didHit = Physics.Raycast(transform.position, new Vector3(0, -1, 0), out floorCollideHit, shadowHeight, 2048);
		}
		
		if (didHit) {
			if (!shadowObject.active) {
				shadowObject.SetActiveRecursively(true);
			}
			// Subtracting a negative y lifts the shadow 0.035 above the hit point.
			shadowObject.transform.position = floorCollideHit.point - new Vector3(0, -0.035f, 0);
			float newScale = (1.0f - floorCollideHit.distance / shadowHeight);
			shadowObject.transform.localScale = new Vector3(newScale, newScale, newScale);
		} else {
			if (shadowObject.active) {
				shadowObject.SetActiveRecursively(false);
			}			
		}
	}
	 
	
	
	/// <summary>
	/// Runs every frame alongside the active state: lazy Init, shader and shadow choice, blinking,
	/// smooth turning, depth easing and tile occupancy bookkeeping, in that order.
	/// </summary>
	public override void FSMUpdate() {
		if (!inited) {
			Init();	
		}
		
		Camera cam = MonoSingletonNoCreate<Camera_Underground>.instance.cam;
		if (cam != null) {
			float camZ = cam.transform.position.z;
			// Three cases. While the card is open, the bunny is forced to ultra with its shadow.
			// Zoomed out past z -7 with the card closed, it drops the shadow and uses fancy or
			// cheap. Up close with neither flag set, it picks ultra or fancy by quality. The flags
			// stop each case from repeating every frame.
			if (bunnyCard.shown && !usingShaderUltra) {
				usingShaderUltra = true;
				usingShaderFancy = false;
				if (shadowObject != null) {
					useShadow = true;
					UpdateShadow();
				}
				
				foreach (BunnyVisibleMeshItem meshItem in visibleMeshItems) {
					if (meshItem.mesh != null) {
						if ((int) MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel > 0) {
							meshItem.mesh.renderer.material.shader = shaderUltra;	
						} else {
							meshItem.mesh.renderer.material.shader = shaderCheap;
						}
					}
				}	
			} else if (camZ < -7f && (usingShaderFancy || usingShaderUltra) && !bunnyCard.shown) {
				usingShaderUltra = false;
				usingShaderFancy = false;
				if (shadowObject != null) {
					useShadow = false;
					UpdateShadow();
				}
				foreach (BunnyVisibleMeshItem meshItem in visibleMeshItems) {
					if (meshItem.mesh != null) {
						if ((int) MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel >= 3) {
							meshItem.mesh.renderer.material.shader = shaderFancy;	
						} else {
							meshItem.mesh.renderer.material.shader = shaderCheap;
						}
					}
				}
			} else if (!usingShaderFancy && !usingShaderUltra && camZ >= -7 && !bunnyCard.shown) {
				if (shadowObject != null) {
					useShadow = true;
					UpdateShadow();
				}
				foreach (BunnyVisibleMeshItem meshItem in visibleMeshItems) {
					if (meshItem.mesh != null) {
						if ((int) MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel >= 3) {
							usingShaderUltra = true;
							meshItem.mesh.renderer.material.shader = shaderUltra;	
						} else {
							usingShaderFancy = true;
							meshItem.mesh.renderer.material.shader = shaderFancy;
						}
					}
				}	
			}
		}
		
		//update timer for blink
		blinkTimer -= Time.deltaTime;
		// The timer counts down. During its last 0.5 s the eyes close, and at 0 they reopen.
		// Random.Range with int arguments gives 5, 6 or 7 seconds until the next blink.
		if (blinkTimer <= 0.0f) {
			OpenEyes();
			blinkTimer = UnityEngine.Random.Range(5, 8);
		} else if (blinkTimer <= 0.5f) {
			CloseEyes();	
		}
		
		if (bunnyMachine.GetCurrentState() != "Interact Anim") {
			// Turns the body toward rotateTowards, closing deltaTime * 15 of the gap per frame,
			// about a quarter at 60 fps.
			if (animatedCharacterBase.transform.rotation != rotateTowards) {
				animatedCharacterBase.transform.rotation = Quaternion.Slerp(animatedCharacterBase.transform.rotation, rotateTowards, Time.deltaTime * 15f);
			}
			currentElement = zone.GetTileAtPosition(transform.position);
			// Depth priority: tunnel tiles use tunnelDepth, then the attention or fall state
			// names, then an open bunny card, then a tile shared with another bunny. Otherwise
			// tileDepth is used.
			float useDepth = tileDepth;
			float useOffset = tileOffset;
			if (currentElement != null) {
				if (currentElement.collisionType == TileCollisionType.Tunnel) {
					useDepth = tunnelDepth;
					if (cDirection == ZoneTileDirection.Left || cDirection == ZoneTileDirection.Right) {
						useOffset = tunnelOffset;	
					}
				} else if (bunnyMachine.GetCurrentState() == "Attention" || bunnyMachine.GetCurrentState() == "Attention Transition" || bunnyMachine.GetCurrentState() == "Fall") {
					useDepth = attentionDepth;	
				} else if (bunnyCard.shown) {
					useDepth = attentionUnselectedDepth;	
				} else if (currentElement.bunnyCount > 1) {
					useDepth = attentionDepth;
				}
			}
		
			if (transform.position.z != useDepth) {
				// Moves z a third of the way... more precisely, by 1/1.5 of the remaining gap per
				// frame. From z 1 toward 3, one frame gives 1 + 2/1.5 ≈ 2.33.
				transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + ((useDepth - (transform.position.z)) / 1.5f));
			}
			
			if (offsetBase.localPosition.y != useOffset) {
				// Halves the remaining gap of offsetBase's y each frame.
				offsetBase.localPosition = new Vector3(0.0f, offsetBase.localPosition.y + ((useOffset - (offsetBase.localPosition.y)) / 2.0f), 0.0f);
			}
			
			// Occupancy is not updated while the bunny is held, so a lifted bunny still counts on
			// the tile it was picked from until it lands elsewhere.
			if (bunnyMachine.GetCurrentState() != "Lift") {
				if (currentElement != lastElement) {
					if (currentElement != null) {
						// Pretty tunnel tiles refresh their materials when their count goes from 0
						// to 1, and again when it drops back to 0.
						currentElement.bunnyCount += 1;
						if (currentElement.collisionType == TileCollisionType.Tunnel) {
							if (currentElement.isPrettyTunnel) {
								if (currentElement.bunnyCount == 1) {										
									currentElement.zoneTilePretty.SetupAllMaterials();
								}
							}
						}
					}
					if (lastElement != null) {
						// The count is floored at 0, so a double decrement cannot make it
						// negative.
						lastElement.bunnyCount = Mathf.Max(0, lastElement.bunnyCount - 1);
						if (lastElement != null) {
							if (lastElement.collisionType == TileCollisionType.Tunnel) {
								if (lastElement.isPrettyTunnel) {
									if (lastElement.bunnyCount == 0) {
										lastElement.zoneTilePretty.SetupAllMaterials();
									}
								}
							}
						}
					}
					lastElement = currentElement;
				}
			}
		}
		// Shadow raycasts run only on frames where the bunny actually moved.
		if (transform.position != lastTransPosition) {
			UpdateShadow();
			lastTransPosition = transform.position;
		}
	}
	
	/// <summary>
	/// Last position seen by FSMUpdate or TouchDrag. TouchDrag derives velocityX from it.
	/// </summary>
	Vector3 lastTransPosition = Vector3.zero;

	public bool allowOnTopLevel = true;
	public bool allowWandering = true;
	private int idleIndex = -1;
	
	/// <summary>
	/// Chooses a facing and a static pose for the current tile. A previous sideways or upward
	/// facing is kept, while off-tunnel Down or Toward turns into a random left/right. In tunnels
	/// with no kept facing, horizontal tunnels pick left/right at random and vertical ones face
	/// down. Open rooms pick left/right at random.
	/// </summary>
	public void SetIdleAnimAndRotationToCurrentTile(bool inSmooth = true) {
		if (currentElement == null) {
			return;
		}
		
		if (lastDirection != ZoneTileDirection.Toward && lastDirection != ZoneTileDirection.Away) {
			// Off-tunnel, a previous Up, Left or Right is kept. Tunnels keep any previous facing.
			if (currentElement.collisionType == TileCollisionType.Tunnel || (!(currentElement.collisionType == TileCollisionType.Tunnel) && lastDirection != ZoneTileDirection.Toward && lastDirection != ZoneTileDirection.Down)) {
				FaceDirection(lastDirection);
			} else {
				// Random.Range(0, 2) returns 0 or 1, so each side has an even chance.
				if (UnityEngine.Random.Range(0, 2) >= 1) {
					FaceDirection(ZoneTileDirection.Left);
				} else {
					FaceDirection(ZoneTileDirection.Right);
				}
			}
		} else if (currentElement.collisionType == TileCollisionType.Tunnel) {
			if (  (currentElement.cTileType.direction == ZoneTileDirection.Left || currentElement.cTileType.direction == ZoneTileDirection.Right) )
			{
				if (UnityEngine.Random.Range(0, 2) >= 1) {
					FaceDirection(ZoneTileDirection.Left);
				} else {
					FaceDirection(ZoneTileDirection.Right);
				}
			} else {
				FaceDirection(ZoneTileDirection.Down);
			}
		} else {
			if (UnityEngine.Random.Range(0, 2) >= 1) {
				FaceDirection(ZoneTileDirection.Left);
			} else {
				FaceDirection(ZoneTileDirection.Right);
			}
		}
		
		// Switches to a non-animated mesh variant, so idle poses need no clip.
		if (currentElement.collisionType == TileCollisionType.Tunnel) {
			SetVisibleMeshState(BunnyVisibleMeshState.StaticTunnel);		
		} else {
			SetVisibleMeshState(BunnyVisibleMeshState.StaticIdle);
		}
	}
	
	/// <summary>
	/// Activates the mesh items whose state matches and deactivates the rest. It does nothing when
	/// the current item already has that state. If several items share a state, the last one
	/// becomes current.
	/// </summary>
	public void SetVisibleMeshState(BunnyVisibleMeshState inState) {
		
		if (currentVisibleMeshItem != null) {
			if (currentVisibleMeshItem.state == inState) {
				return;	
			}
		}
		
		foreach (BunnyVisibleMeshItem meshItem in visibleMeshItems) {
			
			if (meshItem.state == inState) {
				currentVisibleMeshItem = meshItem;
				if (meshItem.animatedCharacter != null) {
					meshItem.animatedCharacter.gameObject.SetActiveRecursively(true);
				}
				if (meshItem.character != null) {
					meshItem.character.SetActiveRecursively(true);
				}
			} else {
				if (meshItem.animatedCharacter != null) {
					meshItem.animatedCharacter.gameObject.SetActiveRecursively(false);
				}
				if (meshItem.character != null) {
					meshItem.character.SetActiveRecursively(false);
				}
			}
		}
		
		// The sleeping mesh is shown with closed eyes. OpenEyes declines to reopen them while this
		// state is shown.
		if (inState == BunnyVisibleMeshState.StaticSleeping) {
			CloseEyes();
		}
	}

	/// <summary>
	/// Negative amounts are rejected with an error log. capAtHalfMax limits resting gains to half
	/// of maxEnergy, while furniture and level-ups use the full cap.
	/// </summary>
	public void AddEnergy(float inEnergy, bool capAtHalfMax, bool inShowProgressBar = true) {
		if (inEnergy < 0) {
			Debug.LogError("AddEnergy passing in bad values : " + inEnergy);
			return;
		}
		float oldEnergy = energy;
		if (capAtHalfMax) {
			// While loading or resuming, the gain is clamped to half max, but only if the bunny
			// was below half. In play, a gain is applied only when the whole amount fits under
			// half. With max 20 and energy 9, a gain of 2 gives 10 on load but nothing in play.
			if (!SceneControl.gameFullyLoaded || DataStateControl.applicationResuming) {
				if (oldEnergy < (maxEnergy/2.0f)) {
					energy = Mathf.Clamp(energy + inEnergy, 0.0f, maxEnergy/2.0f);
				}
			} else {
				if (energy + inEnergy <= (maxEnergy/2.0f)) {
					energy += inEnergy;
				}
			}
			
		} else {
			// Uncapped path, only limited by maxEnergy.
			energy = Mathf.Min(maxEnergy, energy + inEnergy);
		}
		
		// The bar shows spent energy (1 - fraction), so it animates from the old deficit to the
		// new one.
		if (inShowProgressBar) {		
			energyProgressBarInst.progressBar.percentage = 1.0f - (oldEnergy / maxEnergy);
			energyProgressBarInst.toPercent = 1.0f - (energy / maxEnergy);
			energyProgressBarInst.gameObject.SetActiveRecursively(true);
			energyProgressBarInst.Show();
		}
		
		// Refreshes the open action popup only when the one-decimal text changes. Going from 5.01
		// to 5.04 shows "5.0" both times and is skipped.
		if (zone.popup_Bunny_Actions.shown) {
			if (energy != oldEnergy) {
				string oldEnergyString = oldEnergy.ToString("N1");
				string newEnergyString = energy.ToString("N1");
				if (oldEnergyString != newEnergyString) {
					zone.popup_Bunny_Actions.UpdateUI();
				}
			}
		}
	}
	
	/// <summary>
	/// Negative amounts are rejected with an error log, and the debug free-energy switch skips the
	/// drain. Energy is floored at 0, and the action popup's UI is refreshed on every real change.
	/// </summary>
	public void SubEnergy(float inEnergy, bool inShowProgressBar = true) {
		if (inEnergy < 0) {
			Debug.LogError("SubEnergy passing in bad values : " + inEnergy);
			return;
		}
		if (MonoSingletonNoCreate<DebugManager>.instance.freeEnergy) {
			return;	
		}
		
		float oldEnergy = energy;
		energy = Mathf.Max(0.0f, energy - inEnergy);
		if (energy != oldEnergy) {
			zone.popup_Bunny_Actions.UpdateUI();
			
			if (inShowProgressBar) {
				energyProgressBarInst.progressBar.percentage = 1.0f - (oldEnergy / maxEnergy);
				energyProgressBarInst.toPercent = 1.0f - (energy / maxEnergy);
				energyProgressBarInst.gameObject.SetActiveRecursively(true);
				energyProgressBarInst.Show();
			}
		}
	}
	
	/// <summary>
	/// Faces the camera, plays the large eating clip, and drops the spray effect named in
	/// fxEatFoodSpray at the locator.
	/// </summary>
	public void EatFoodFromDrag_Enter() {
		FaceDirection(ZoneTileDirection.Toward);
		
		CrossFadeAnim("eat_large");
		MonoSingleton<FXManager>.instance.CreateDroppedEffect(fxEatFoodSpray, 0, 2.0f, 5.0f, fxEatFoodSprayLocator.position, fxEatFoodSprayLocator.rotation);
	}
	
	/// <summary>
	/// The intro clip plays only off-tunnel, but the selection sound plays either way.
	/// </summary>
	public void AttentionTranstion_Enter() {
		if (currentElement != null) {
			if (currentElement.collisionType != TileCollisionType.Tunnel) {
				FaceDirection(ZoneTileDirection.Toward);
				PlayAnim("select_intro");
			}
		}
		
		AudioManager.PlaySound("bv_bunnySelect", transform.position);
	}
	
	/// <summary>
	/// True while the zone's selected bunny is this transform. Attention_ExitQuery is its negation.
	/// </summary>
	public bool Attention_EnterQuery() {
		if (zone.selectedBunny == this.transform) {
			return true;	
		}
		return false;
	}	
	
	/// <summary>
	/// Faces the camera and idles selected, off-tunnel only. The energy-gain clock restarts, so
	/// resting credit does not carry over from the previous state.
	/// </summary>
	public void Attention_Enter() {
		if (currentElement != null) {
			if (currentElement.collisionType != TileCollisionType.Tunnel) {
				FaceDirection(ZoneTileDirection.Toward);
				CrossFadeAnim("select_idle");
			}
		}
		
		ResetGainEnergyOverTime();
	}
	
	/// <summary>
	/// A selected bunny keeps regaining resting energy. select_idle is crossfaded back in unless a
	/// poke clip is playing.
	/// </summary>
	public void Attention() {
		GainEnergyOverTime();
		
		if (currentVisibleMeshItem.animatedCharacter != null) {	
			if (!currentVisibleMeshItem.animatedCharacter.IsPlaying("poke")) {
				CrossFadeAnim("select_idle");
			}
		}
	}
	
	public bool Attention_ExitQuery() {
		return zone.selectedBunny != this.transform;
	}
	
	
	/// <summary>
	/// The four *Static names switch to a static mesh variant with no clip. Any other name switches
	/// to the animated mesh, loads the clip if needed, and plays it from the start.
	/// </summary>
	public void PlayAnim(string inAnim) {
		// custom states for just one frame
		switch (inAnim) {
		case "gemStatic":
			SetVisibleMeshState(BunnyVisibleMeshState.StaticGem);
			break;
		case "sitStatic":
			SetVisibleMeshState(BunnyVisibleMeshState.StaticSitting);
			break;
		case "sleepStatic":
			SetVisibleMeshState(BunnyVisibleMeshState.StaticSleeping);
			break;
		case "readStatic":
			SetVisibleMeshState(BunnyVisibleMeshState.StaticReading);
			break;
		default:
			SetVisibleMeshState(BunnyVisibleMeshState.Animated);
		
			// If the clip is neither present nor loadable, nothing plays. LoadAnim has already
			// logged the error.
			if (!(ContainsAnim(inAnim)) && !LoadAnim(inAnim)) {
				return;	
			}
			
			// Stop and Rewind make a clip that is already playing restart from frame 0 instead of
			// continuing.
			currentVisibleMeshItem.animatedCharacter.Stop();
			currentVisibleMeshItem.animatedCharacter.Rewind(inAnim);
			currentVisibleMeshItem.animatedCharacter.Play(inAnim);
			break;
		}
	}
	
	/// <summary>
	/// Loads the resource named bodyTypeName + "_" + clip name and adds it to the animated body. It
	/// returns false and logs an error when the resource is missing.
	/// </summary>
	private bool LoadAnim(string inAnim) {
		if (inAnim == loadedAnimName) {
			return true;
		}
			
		loadedAnim = (AnimationClip)Resources.Load(breedSpeciesDef.bodyTypeName + "_" + inAnim);
		
		if (loadedAnim != null) {
			loadedAnimName = inAnim;
			currentVisibleMeshItem.animatedCharacter.AddClip(loadedAnim, inAnim);
			
			return true;
		} else {
			Debug.LogError("Missing Anim " + inAnim + " and couldn't load it", gameObject);
			return false;
		}
	}
	
	/// <summary>
	/// Crossfades to a clip, using the component's default fade when inFadeTime is -1, and keeps
	/// the looping movement sound in step with it.
	/// </summary>
	public void CrossFadeAnim(string inAnim, float inFadeTime = -1) {
		SetVisibleMeshState(BunnyVisibleMeshState.Animated);
		if (!(ContainsAnim(inAnim)) && !LoadAnim(inAnim)) {
			return;	
		}
		
		// "-1" marks that the clip was already playing, so the sound is left alone. An empty name
		// means a clip with no movement sound, which stops the current one.
		string newAudioName = "-1";
		
		if (!currentVisibleMeshItem.animatedCharacter.IsPlaying(inAnim)) {
			if (inFadeTime == -1) {
				currentVisibleMeshItem.animatedCharacter.CrossFade(inAnim);
			} else {
				currentVisibleMeshItem.animatedCharacter.CrossFade(inAnim, inFadeTime);
			}
			switch (inAnim) {
				case "crawl_walk":
					newAudioName = "bv_bunnyRun";
					break;
				case "hop":
					newAudioName = "bv_bunny_hop";
					break;
				case "hover_idle":
				case "hover_dig":
					newAudioName = "bv_bunnyCopter";
					break;
				default:
					newAudioName = string.Empty;
					break;
			}
		}
		
		// item changed, remove old, add new
		if (newAudioName != "-1") {
			// The old sound is stopped before a new one starts, so at most one movement sound is
			// held.
			if (cAudioMovementName != newAudioName) {
				cAudioMovementName = newAudioName;
				if (audioMovementInst != null) {
	        		audioMovementInst.Stop();
	        		audioMovementInst = null;
	       		}
				if (cAudioMovementName != string.Empty) {
					audioMovementInst = AudioManager.PlaySound(cAudioMovementName, transform);
				}
			}
		}

	}
	
	/// <summary>
	/// Enumerating an Animation component yields its AnimationStates, so this checks whether a clip
	/// with that name has been added.
	/// </summary>
	public bool ContainsAnim(string inAnim) {
		foreach (AnimationState state in currentVisibleMeshItem.animatedCharacter) {
			if (state.name == inAnim) {
				return true;	
			}
		}
		return false;
	}
	
	/// <summary>
	/// One-time setup. Its order matters: guid and serializers come first, then parenting and the
	/// HUD followers, then the state machine, then level stats, then species visuals, which fill
	/// visibleMeshItems before the animated mesh is selected.
	/// </summary>
	public override void Init(int inGuid = -1) {
		if (inited) {
			return;	
		}
		inited = true;
		
		// A positive inGuid wins. Otherwise an existing guid of 1 or more is kept, and only then
		// is a new one requested.
		if (inGuid >= 1) {
			guid = inGuid;
		} else if (guid < 1) {
			guid = MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("normal");
		}
		
		serializer = new DeltaRemoteSerializable<BunnyState>(this);
		serializerInteracting = new DeltaRemoteSerializable<BunnyState>(this);
		
		// Shadows exist only at quality level 2 or higher. Below that the shadow object is
		// destroyed and shadowObject is left null, which UpdateShadow treats as no shadow.
		useShadow = (int) MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel >= 2;
		
		zone = Zone.instance;
		bunnyCard = HUDManager.instance.GetPopupPrefabWithName("Bunny_Card");
		popupInventory = (Popup_ModeBar_Inventory) HUDManager.instance.GetPopupPrefabWithName("ModeBar_Seed");
		
		if (!useShadow) {
			if (shadowObject != null) {
				Destroy(shadowObject);
				shadowObject = null;
			}
			
		} else {
			shadowObject.transform.parent = zone.shadowGroup;
		}
		
		// Counts the bunny in the zone and refreshes the player UI. OnDestroy reverses this.
		zone.numBunniesInWorld += 1;
        PlayerData.instance.UpdatePlayerUI();
		timeSinceSpawned = 0;
		lastUpdateTime = 0;
		
		transform.parent = zone.bunniesGroup;
		
		// The furniture-select effect is created hidden. TouchDrag shows it over a free
		// interactive node.
		instFXInteractFurnitureSelect = (GameObject) GameObject.Instantiate(fxInteractFurnitureSelect);
		instFXInteractFurnitureSelect.active = false;
		instFXInteractFurnitureSelect.transform.parent = zone.selectFXGroup;
		
		
		// Each follower is instantiated from a HUD template, told to follow this transform,
		// hidden, and parented under the zone's HUD group.
		energyProgressBarInst = ((GameObject) GameObject.Instantiate(HUDManager.instance.GetTemplatePrefabWithName("EnergyProgressBar"))).GetComponent<ProgressBarFollow>();
		energyProgressBarInst.followTransform = transform;
		energyProgressBarInst.gameObject.SetActiveRecursively(false);
		energyProgressBarInst.transform.parent = zone.hudGroup;
		
		levelProgressBarInst = ((GameObject) GameObject.Instantiate(HUDManager.instance.GetTemplatePrefabWithName("LevelProgressBar"))).GetComponent<ProgressBarFollow>();
		levelProgressBarInst.followTransform = transform;
		levelProgressBarInst.gameObject.SetActiveRecursively(false);
		levelProgressBarInst.transform.parent = zone.hudGroup;

		thoughtBubbleInst = ((GameObject) GameObject.Instantiate(HUDManager.instance.GetTemplatePrefabWithName("ThoughtBubble"))).GetComponent<ThoughtBubbleFollow>();
		thoughtBubbleInst.followTransform = transform;
		thoughtBubbleInst.gameObject.SetActiveRecursively(false);
		thoughtBubbleInst.transform.parent = zone.hudGroup;
		
		levelUpInst = ((GameObject) GameObject.Instantiate(HUDManager.instance.GetTemplatePrefabWithName("LevelUpBunny"))).GetComponent<LevelUpFollow>();
		levelUpInst.followTransform = transform;
		levelUpInst.gameObject.SetActiveRecursively(false);
		levelUpInst.transform.parent = zone.hudGroup;
		
		energyIconInst = ((GameObject) GameObject.Instantiate(HUDManager.instance.GetTemplatePrefabWithName("EnergyIcon"))).GetComponent<EnergyIconFollow>();
		energyIconInst.followTransform = transform;
		energyIconInst.gameObject.SetActiveRecursively(false);
		energyIconInst.transform.parent = zone.hudGroup;
		
		// A state-name bubble is created only when the debug manager asks for bunny states.
		if (MonoSingletonNoCreate<DebugManager>.instance.showBunnyStates) {
			debugStateFollowInst = ((GameObject) GameObject.Instantiate(HUDManager.instance.GetTemplatePrefabWithName("DebugCurrentState"))).GetComponent<DebugStateBubbleFollow>();
			debugStateFollowInst.followTransform = transform;
			debugStateFollowInst.transform.parent = zone.hudGroup;
			
			debugStateFollowInst.Show();
		}
		
		// Starts the bunny at tile depth. FSMUpdate eases it from there.
		transform.position = new Vector3(transform.position.x, transform.position.y, tileDepth);
		
		
		touchableType = TouchableType.Bunny;
		
		// The machine is started here, so that states are available before the level and visual
		// setup below.
		bunnyMachine = GetComponent<SimpleStateMachine>();
		bunnyMachine.Start();
		
		// Zero experience without fanfare only recomputes level from stored experience.
		// UpdateLevel(false) then sets maxEnergy and clamps energy.
		AddExperience(0, false, false);
		UpdateLevel(false);
		
		SetSpeciesFromDef();
		SetVisibleMeshState(BunnyVisibleMeshState.Animated);
		
		// The bunny is added to the save data manager only once the game has fully loaded.
		if (SceneControl.gameFullyLoaded) {
			BunnyDataControl.instance.dataManager.addChild(this);
		}
	}
	
	/// <summary>
	/// Skips all cleanup while the scene is still loading or the app is closing. Otherwise it
	/// undoes Init's zone count, tile occupancy, HUD objects and dig claim.
	/// </summary>
	public override void OnDestroy() {
		
		base.OnDestroy();
		if (!SceneControl.gameFullyLoaded || DataStateControl.applicationClosing) {
			return;	
		}

		if (shadowObject != null) {
			Destroy(shadowObject);
		}
		
		if (zone != null) {
			zone.numBunniesInWorld -= 1;
            PlayerData.instance.UpdatePlayerUI();
		}
		
		if (currentElement != null) {
			// Mirrors FSMUpdate's occupancy rule: the count is floored at 0 and pretty tunnels
			// refresh when they empty.
			currentElement.bunnyCount = Mathf.Max(0, currentElement.bunnyCount - 1);
			if (currentElement != null) {
				if (currentElement.collisionType == TileCollisionType.Tunnel) {
					if (currentElement.isPrettyTunnel) {
						if (currentElement.bunnyCount == 0) {
							currentElement.zoneTilePretty.SetupAllMaterials();
						}
					}
				}
			}
		}
		
		if (energyProgressBarInst != null && energyProgressBarInst.gameObject != null) {
            Destroy(energyProgressBarInst.gameObject);
		}
		if (levelProgressBarInst != null && levelProgressBarInst.gameObject != null) {
            Destroy(levelProgressBarInst.gameObject);
		}
		if (thoughtBubbleInst != null && thoughtBubbleInst.gameObject != null) {
			Destroy(thoughtBubbleInst.gameObject);	
		}
		if (levelUpInst != null && levelUpInst.gameObject != null) {
			Destroy(levelUpInst.gameObject);	
		}
		if (energyIconInst != null && energyIconInst.gameObject != null) {
			Destroy(energyIconInst.gameObject);	
		}
		if (debugStateFollowInst != null && debugStateFollowInst.gameObject != null) {
			Destroy(debugStateFollowInst.gameObject);	
		}
		
		// Releases the dig tile so another bunny can take it.
		if (cDigTile != null) {
			cDigTile.isBeingWorkedOn = false;
			cDigTile = null;
		}
		
		transform.parent = null;
	}
	
	/// <summary>
	/// Copies the species and color IDs from itemDef, which builds all visuals.
	/// </summary>
	public void SetSpeciesFromDef() {
		SetSpecies(itemDef.bunnySpeciesID, itemDef.bunnyColorID);
	}
	
	public void SetSpecies(string inBreedSpeciesID, int inBreedColorSetID = 0) {
		breedSpeciesID = inBreedSpeciesID;
		breedColorSetID = inBreedColorSetID;
		
		UpdateBreedVisuals();
	}
	
	
	/// <summary>
	/// Rebuilds every body variant for the species. For each body prefab, the first mesh item with
	/// the same state has its old instances destroyed and a new one created. Colors, textures and
	/// accessories are then applied. Transforms are reset here, and UpdateLevel at the end
	/// reapplies level scale.
	/// </summary>
	public void UpdateBreedVisuals() {
		breedSpeciesDef = BreedData.instance.GetSpeciesDefWithID(breedSpeciesID);
		
		animatedCharacterBase.transform.localRotation = Quaternion.identity;
		animatedCharacterBase.transform.localPosition = Vector3.zero;
		animatedCharacterBase.transform.localScale = new Vector3(1, 1, 1);
		
		// An out-of-range color set falls back to set 0 rather than failing the list lookup.
		if (breedColorSetID > breedSpeciesDef.colorSets.Count - 1) {
			breedColorSetID = 0;
		}
		
		breedColorDef = breedSpeciesDef.colorSets[breedColorSetID].bodyColorDef;
		
		breedPatternDef = BreedData.instance.GetPatternDefWithID(breedSpeciesDef.patternID);
		breedPatternColorDef = breedSpeciesDef.colorSets[breedColorSetID].patternColorDef;
		
		breedEyeColorDef = breedSpeciesDef.colorSets[breedColorSetID].eyeColorDef;
		
		// OH GOD DESTROY AND RECREATE ALL CHILD VISUALS
		
		foreach (BreedBodyPrefab bodyPrefab in breedSpeciesDef.bodyType.prefabs ) {
			// Only the first mesh item of a matching state is rebuilt, because of the break at the
			// end.
			foreach (BunnyVisibleMeshItem meshItem in visibleMeshItems) {
				if (meshItem.state == bodyPrefab.state) {
					if (meshItem.animatedCharacter != null) {
						Destroy(meshItem.animatedCharacter.gameObject);
						meshItem.animatedCharacter = null;
					}
					
					if (meshItem.character != null) {
						Destroy(meshItem.character);
						meshItem.character = null;
					}
					
					GameObject bodyInstance = (GameObject) Instantiate((GameObject) (bodyPrefab.prefab), Vector3.zero, Quaternion.identity);
					bodyInstance.transform.parent = animatedCharacterBase.transform;
					bodyInstance.transform.localPosition = Vector3.zero;
					
					if (bodyPrefab.state == BunnyVisibleMeshState.Animated) {
						meshItem.animatedCharacter = bodyInstance.GetComponent<Animation>(); 
						// The animated rig keeps its mesh under a root object. The static variants
						// keep it directly under the body. Eyes and accessory attachment nodes are
						// found by constant child names.
						meshItem.mesh = meshItem.animatedCharacter.transform.Find(Constants.Bunny_RootTobject).Find(Constants.Bunny_objectName).gameObject;
						meshItem.eyesOpen = meshItem.animatedCharacter.transform.FindChildByName(Constants.Bunny_Animated_eyes).gameObject; 
						meshItem.eyesClosed = meshItem.animatedCharacter.transform.FindChildByName(Constants.Bunny_Animated_eyes_Closed).gameObject; 	
						
						meshItem.headNode = meshItem.animatedCharacter.transform.FindChildByName(Constants.Bunny_Animated_Head); 
						meshItem.backNode = meshItem.animatedCharacter.transform.FindChildByName(Constants.Bunny_Animated_Back); 
						
						meshItem.earLeftNode = meshItem.animatedCharacter.transform.FindChildByName(Constants.Bunny_Animated_EarLeft);
						meshItem.earRightNode = meshItem.animatedCharacter.transform.FindChildByName(Constants.Bunny_Animated_EarRight);
						
					} else {
						meshItem.character = bodyInstance;
						
						meshItem.mesh = meshItem.character.transform.Find(Constants.Bunny_objectName).gameObject;
						meshItem.eyesOpen = meshItem.character.transform.FindChildByName(Constants.Bunny_Static_eyes).gameObject; 
						meshItem.eyesClosed = meshItem.character.transform.FindChildByName(Constants.Bunny_Static_eyes_Closed).gameObject; 	
						
						meshItem.headNode = meshItem.character.transform.FindChildByName(Constants.Bunny_Static_Head); 
						meshItem.backNode = meshItem.character.transform.FindChildByName(Constants.Bunny_Static_Back); 
						
						meshItem.earLeftNode = meshItem.character.transform.FindChildByName(Constants.Bunny_Static_EarLeft);
						meshItem.earRightNode = meshItem.character.transform.FindChildByName(Constants.Bunny_Static_EarRight);
					}
				
					// Body, eye and pattern colors come from the chosen color set, applied by
					// shader property name to every child renderer.
					meshItem.mesh.transform.SetAllChildColors(Constants.Bunny_geoBodyColorName, breedColorDef.color);
					meshItem.eyesOpen.transform.SetAllChildColors("_Color", breedEyeColorDef.color);
		
					if (breedSpeciesDef.bodyTextureID != 0) {	
						meshItem.mesh.transform.SetAllChildTextures(Constants.Bunny_geoBodyTextureName, breedSpeciesDef.bodyTex);
					}
							
					// Builds a two-digit pattern texture ID: pattern 7 becomes prefix + "07" and
					// pattern 12 becomes prefix + "12".
					string useTextureID = Constants.Bunny_patternPrefix;
					if (breedPatternDef.patternID < 10) {
						useTextureID += "0";		
					}
					
					useTextureID += breedPatternDef.patternID;
					
					// A LoadedTexture component records which texture ID this mesh uses.
					LoadedTexture loadedTexture = meshItem.mesh.AddComponent<LoadedTexture>();
					loadedTexture.textureID = useTextureID;
					meshItem.mesh.transform.SetAllChildTextures(Constants.Bunny_geoPatternTextureName, MonoSingleton<TextureManager>.instance.GetTextureWithID(useTextureID));
					
					meshItem.mesh.transform.SetAllChildColors(Constants.Bunny_geoPatternColorName, breedPatternColorDef.color);
						
					
					// Head
					if (meshItem.accessoryHeadInstance != null) {
						Destroy(meshItem.accessoryHeadInstance);
						meshItem.accessoryHeadInstance = null;
					}
					
					// Color set 1 swaps in the alternate head and back accessories. A null result
					// from PrefabManager just leaves that slot empty.
					meshItem.accessoryHeadInstance = MonoSingleton<PrefabManager>.instance.GetPrefabWithID(breedColorSetID == 1 ? breedSpeciesDef.headAccessory2Resource : breedSpeciesDef.headAccessoryResource);
					
					if (meshItem.accessoryHeadInstance != null) {
						meshItem.accessoryHeadInstance.transform.parent = meshItem.headNode;
						meshItem.accessoryHeadInstance.transform.localPosition = Vector3.zero;
						meshItem.accessoryHeadInstance.transform.localRotation = Quaternion.identity;
						meshItem.accessoryHeadInstance.transform.SetAllChildColors(Constants.Bunny_geoAccessoryColorName, breedColorDef.color);
					}
					
					// Back
					if (meshItem.accessoryBackInstance != null) {
						Destroy(meshItem.accessoryBackInstance);
						meshItem.accessoryBackInstance = null;
					}
					
					meshItem.accessoryBackInstance = MonoSingleton<PrefabManager>.instance.GetPrefabWithID(breedColorSetID == 1 ? breedSpeciesDef.backAccessory2Resource : breedSpeciesDef.backAccessoryResource);
					
					if (meshItem.accessoryBackInstance != null) {
						meshItem.accessoryBackInstance.transform.parent = meshItem.backNode;
						meshItem.accessoryBackInstance.transform.localPosition = Vector3.zero;
						
						
						// On the animated rig the back attachment node needs -90 degrees of yaw.
						// Static variants use no rotation.
						if (bodyPrefab.state == BunnyVisibleMeshState.Animated) {
							meshItem.accessoryBackInstance.transform.localRotation = Quaternion.Euler(0, -90, 0);
						} else {
							meshItem.accessoryBackInstance.transform.localRotation = Quaternion.identity;
						}
						meshItem.accessoryBackInstance.transform.SetAllChildColors(Constants.Bunny_geoAccessoryColorName, breedColorDef.color);
					}
					
					// EarLeft
					if (meshItem.accessoryEarLeftInstance != null) {
						Destroy(meshItem.accessoryEarLeftInstance);
						meshItem.accessoryEarLeftInstance = null;
					}
					
					// Ear accessories do not depend on the color set and are not recolored.
					meshItem.accessoryEarLeftInstance = MonoSingleton<PrefabManager>.instance.GetPrefabWithID(breedSpeciesDef.earLeftAccessoryResource);
					
					if (meshItem.accessoryEarLeftInstance != null) {
						meshItem.accessoryEarLeftInstance.transform.parent = meshItem.earLeftNode;
						meshItem.accessoryEarLeftInstance.transform.localPosition = Vector3.zero;
						meshItem.accessoryEarLeftInstance.transform.localRotation = Quaternion.identity;
					}
					
					// EarRight
					if (meshItem.accessoryEarRightInstance != null) {
						Destroy(meshItem.accessoryEarRightInstance);
						meshItem.accessoryEarRightInstance = null;
					}
					
					meshItem.accessoryEarRightInstance = MonoSingleton<PrefabManager>.instance.GetPrefabWithID(breedSpeciesDef.earRightAccessoryResource);
					
					if (meshItem.accessoryEarRightInstance != null) {
						meshItem.accessoryEarRightInstance.transform.parent = meshItem.earRightNode;
						meshItem.accessoryEarRightInstance.transform.localPosition = Vector3.zero;
						meshItem.accessoryEarRightInstance.transform.localRotation = Quaternion.identity;
					}
					
					break;
				}
			}
		}
		
		// Shows the idle static pose first, then reapplies level scale over the transform reset at
		// the start.
		SetVisibleMeshState(BunnyVisibleMeshState.StaticIdle);
		
		UpdateLevel(false);
	}
	
	/// <summary>
	/// Idle can always be entered and never asks to leave on its own. Other states take over
	/// through their own queries or SetState.
	/// </summary>
	public bool Idle_EnterQuery() {
		return true;
	}
	
	public bool Idle_ExitQuery() {
		return false;
	}
	
	/// <summary>
	/// Releases any dig claim and stops movement sound. It also starts fresh wander and
	/// idle-animation timers, picks a pose and restarts the resting-energy clock.
	/// </summary>
	public void Idle_Enter() {
		if (cDigTile != null) {
			cDigTile.isBeingWorkedOn = false;
			cDigTile = null;
		}
		
		// The (int) cast truncates toward zero, so y -3.4 becomes -3, the row line.
		float yPos = transform.position.y;
		if (yPos != (int)yPos) {
			transform.position = new Vector3(transform.position.x, (int)yPos, transform.position.z);
		}
		
		if (audioMovementInst != null) {
        	audioMovementInst.Stop();
        	audioMovementInst = null;
       	}

		idleMainTimer = UnityEngine.Random.Range(10.0f, 25.0f);
		idleWanderTimer = UnityEngine.Random.Range(8.2f, 32.9f);
		
		SetIdleAnimAndRotationToCurrentTile();
		ResetGainEnergyOverTime();
	}
	
	public void ResetGainEnergyOverTime() {
		gainEnergyStartTime = 0.0f;
		lastGainEnergyStartTime = 0.0f;
	}
	
	/// <summary>
	/// Energy gained over a span of seconds: time * day-cycle multiplier * perMinute / 60. For 120
	/// s at multiplier 1 and 3 per minute, that is 6. It is 0 when energy is full or the tutorial
	/// blocks gains.
	/// </summary>
	public float calculateEnergyGained(double time) {
		if (MonoSingleton<TutorialManager>.instance.CanBunniesGainEnergy()) {
			if (this.energy < this.maxEnergy) {
				return (float)time * MonoSingleton<DayCycleManager>.instance.timeMultiplier * (this.breedSpeciesDef.energyGainPerMinute / 60.0f);
			}
		}
		return 0.0f;
	}
	
	/// <summary>
	/// Credits resting energy for the time since the last saved state when no span is given. A
	/// negative span is ignored, and the result is capped at half max like other resting gains.
	/// </summary>
	public void giveCreditForRestingWhileAppClosed(double deltaTimeIn = -1) {
		
		double deltaTime = 0.0f;
		if (deltaTimeIn < 0) {
			deltaTime = EpochUtils.getNowUTCSeconds() - GlobalDataControl.instance.lastStateTs;
		} else {
			deltaTime = deltaTimeIn;
		}
		float oldEnergy = energy;
		if (deltaTime < 0) {
			return;
		}
		
		AddEnergy(calculateEnergyGained(deltaTime), true, false);
	}
	
	/// <summary>
	/// Adds one frame's resting energy while the game is loaded and not resuming or closing.
	/// Because capAtHalfMax is true, idle, selected or sleeping bunnies only refill to half of
	/// maxEnergy.
	/// </summary>
	public void GainEnergyOverTime() {
		if (SceneControl.gameFullyLoaded && 
		    !DataStateControl.applicationResuming &&
		    !DataStateControl.applicationClosing) {
			gainEnergyStartTime += Time.deltaTime;
			if (energy < maxEnergy) {
				AddEnergy(calculateEnergyGained(gainEnergyStartTime - lastGainEnergyStartTime), true, false);
			}
			lastGainEnergyStartTime = gainEnergyStartTime;
		}
	}
	

	/// <summary>
	/// Sends a bunny to inventory when it has ended up below row 1 of the world (y &lt; -1) over a
	/// missing, blocked or bare tile and any of four nearby probe points is also unusable. A held
	/// bunny is never returned.
	/// </summary>
	private void CheckForReturn() {
		currentElement = zone.GetTileAtPosition(transform.position);
		if (!isDragging) {
			if (transform.position.y < -1.0f) {
				bool checkDownOnce = false;
				if (currentElement == null || currentElement.aStarObstacle || (currentElement.tileObject == null && currentElement.tileObjectPretty == null && transform.position.y < -1.0f)) {
					// World y maps to grid row by truncating then negating. At y -3.7, the probe
					// (y + 0.5) is -3.2, which truncates to -3 and gives row 3.
					ZoneGridElement downElement = Zone.instance.GetTile((int)transform.position.x, (int)(transform.position.y + 0.5f) * -1);
					if (downElement == null || downElement.aStarObstacle || (downElement.tileObject == null && downElement.tileObjectPretty == null)) {
						Debug.Log("1");
						checkDownOnce = true;
					}
					
					if (!checkDownOnce) {
						// The next probes test half a tile left, half a tile right, then half a
						// tile lower. The first unusable one triggers the return.
						ZoneGridElement downElement2 = Zone.instance.GetTile((int)(transform.position.x - 0.5f), (int)(transform.position.y) * -1);
						if (downElement2 == null || downElement2.aStarObstacle || (downElement2.tileObject == null && downElement2.tileObjectPretty == null)) {
							Debug.Log("2");
							checkDownOnce = true;
						}
					}
				
					if (!checkDownOnce) {
						ZoneGridElement downElement3 = Zone.instance.GetTile((int)(transform.position.x + 0.5f), (int)(transform.position.y) * -1);
						if (downElement3 == null || downElement3.aStarObstacle || (downElement3.tileObject == null && downElement3.tileObjectPretty == null)) {
							Debug.Log("3");
							checkDownOnce = true;
						}
					}
				
					if (!checkDownOnce) {
						ZoneGridElement downElement4 = Zone.instance.GetTile((int)transform.position.x, (int)(transform.position.y - 0.5f) * -1);
						if (downElement4 == null || downElement4.aStarObstacle || (downElement4.tileObject == null && downElement4.tileObjectPretty == null)) {
							Debug.Log("4");
							checkDownOnce = true;
						}
					}
				}
				if (checkDownOnce) {
					Debug.Log ("RETURNING LOST BUNNY " + gameObject.name + " TO INVENTORY  pos.y=" + transform.position.y  + " currentElement="+ currentElement);
					ReturnToInventory(true);
					
				}
			}
		}
	}
	
	/// <summary>
	/// Per-frame idle behaviour: regain resting energy, keep a valid pose, and occasionally wander
	/// or play an idle clip. The bunny is then checked for being stranded.
	/// </summary>
	public void Idle() {
		GainEnergyOverTime();
		
		// move in random direction for a specific amount of time
		// find all empty tiles in a given windown range
		// move there
		
		if (currentElement != null) {
			// Off-tunnel, any facing other than left or right is replaced by a fresh idle pose
			// each frame.
			if (currentElement.collisionType != TileCollisionType.Tunnel) {
				if (cDirection != ZoneTileDirection.Left && cDirection != ZoneTileDirection.Right) {
					SetIdleAnimAndRotationToCurrentTile();
				}
			}
		}
		
		if (idleWanderTimer <= 0.0f) {
			// Wandering happens only when allowed, with no tiles queued for digging and the
			// inventory closed. The timer is re-armed whether or not a move was found.
			if (allowWandering && zone.digTiles.Count == 0 && !popupInventory.shown) {
				List<ZoneGridElement> possibleMoves = new List<ZoneGridElement>();
				
				int queryRangeAmt = UnityEngine.Random.Range(5,20);
				// The cast to int makes the division integer before Mathf.Ceil. A roll of 9 gives
				// 4, so the search square is 9 by 9 tiles around the bunny.
				int ranges = (int) Mathf.Ceil(queryRangeAmt/2);
				
				for (int xx = (int)currentElement.position.x - ranges; xx <= (int)currentElement.position.x + ranges; xx++) {
					for (int yy = (int)currentElement.position.y - ranges; yy <= (int)currentElement.position.y + ranges; yy++) {
						// From row 1 down, only rows below 2 are considered. On row 0 only row 0
						// is considered, so wandering never leaves the surface or goes up into it.
						if ((int)currentElement.position.y >= 1 && yy > 2 || (int)currentElement.position.y == 0 && yy == 0) {		// dont consider ABOVE ground or Sky
							ZoneGridElement testElement = zone.GetTile(xx, yy);
							if (testElement != null) {
								if (testElement.digState != DigStateEnum.Filled) {
									// A candidate must be dug out, have a floor, and hold no
									// bunny.
									if (testElement.cTileType.roomType == TileRoomType.HasFloor && testElement.bunnyCount <= 0) {
										possibleMoves.Add(testElement);	
									}
								}
							}
						}
					}
				}
				
				ZoneGridElement chosenMove = null;
				
				if (possibleMoves.Count > 0) {
					chosenMove = possibleMoves[UnityEngine.Random.Range(0, possibleMoves.Count)];
				}
				
				if (chosenMove != null) {
					goalPointX = (int)chosenMove.position.x;
					goalPointY = (int)chosenMove.position.y;
					// Clearing goalPath makes MoveToPoint_Enter run A* from the current tile.
					goalPath = null;
				
					bunnyMachine.SetState("Move To Point");
				}
				
			}
			
			idleWanderTimer = UnityEngine.Random.Range(10.2f, 39.9f);
		} else {
			idleWanderTimer -= Time.deltaTime;
		}
		
		
		
		
		// idleIndex -1 means the resting pose. When the timer ends, a random idle clip plays for
		// its own time, and the pose returns after it.
		if (idleMainTimer <= 0.0f) {
			if (idleIndex != -1) {
				idleMainTimer = UnityEngine.Random.Range(10.0f, 25.0f);
				idleIndex = -1;
				SetIdleAnimAndRotationToCurrentTile();
			} else {
				idleIndex = UnityEngine.Random.Range(0, idleAnims.Length);
				idleMainTimer = idleAnims[idleIndex].time;
				CrossFadeAnim(idleAnims[idleIndex].idleName);
			}
		} else {
			idleMainTimer -= Time.deltaTime;	
		}
		
		// Runs after any move decision, so a stranded bunny is still returned this frame.
		CheckForReturn();
	}
	
	public void Idle_Exit() {
	}
	
	/// <summary>
	/// Watering starts when a patch is assigned and ends once the patch is no longer growing a
	/// plant.
	/// </summary>
	public bool WaterPatch_EnterQuery() {
		return cWaterPatch != null;	
	}
	
	public bool WaterPatch_ExitQuery() {
		return cWaterPatch.state != PlantPatchCurrentState.GrowingPlant;	
	}
	
	public void WaterPatch_Enter() {
	}
	
	public void WaterPatch_Exit() {
	}
	
	
	public void DigTile_Enter() {
		// Touch is turned off for the bunny while it digs. DigTile_Exit turns it back on.
		touchCollider.TouchUnregister();
		
		audioDigInst = AudioManager.PlaySound("bv_dig", transform.position);
		
		
		// dig_fwd is the default. Off-tunnel with nothing solid within 0.6 below, the hovering dig
		// is used. A tile to the side turns the bunny toward it, and a tile in the same column
		// picks dig_up or dig_dwn by comparing rows.
		string animToUse = "dig_fwd";
		
		if (currentElement != null) {
			if (currentElement.collisionType != TileCollisionType.Tunnel) {
				if (!Physics.Raycast(transform.position, new Vector3(0, -1, 0), 0.6f)) {
					animToUse = "hover_dig";
				}
			}
		}
		
		if (transform.position.x < cDigTile.position.x) {
			FaceDirection(ZoneTileDirection.Right);
		} else if (transform.position.x > cDigTile.position.x) {
			FaceDirection(ZoneTileDirection.Left);
		} else if (transform.position.y * -1 > cDigTile.position.y) {
			animToUse = "dig_up";
		} else if (transform.position.y * -1 < cDigTile.position.y) {
			animToUse = "dig_dwn";
		}
		
		cDigTile.SetFXDigging(true);
		CrossFadeAnim(animToUse);
		MonoSingleton<FXManager>.instance.CreateDroppedEffect("Dig_Down", 0f, 0.85f, 2.0f, transform.position, rotateTowards);
	}
	
	public void DigTile() {
		// If the tile has left both the dig and fill queues, the state is abandoned at once.
		if (!zone.digTiles.Contains(cDigTile) && !zone.fillTiles.Contains(cDigTile)) {
			bunnyMachine.ForceExitCurrentState();
			return;	
		}
		// Each frame removes deltaTime * maxHP from the tile and the same amount of energy from
		// the bunny. A full-HP tile takes about one second, and 0.02 s at maxHP 5 costs 0.1 of
		// each.
		float damage = Time.deltaTime * cDigTile.maxHP;
		SubEnergy(damage, true);
		cDigTile.hp -= damage;
		
		cDigTile.UpdateCrack(ZoneTileDirection.Up);
	}
	
	public bool DigTile_EnterQuery() {
		return cDigTile != null;
	}
	
	public void DigTile_Exit() {
		// Cleanup runs on every exit. The tile is finished only when its hp reached 0 and it is
		// still queued.
		touchCollider.TouchRegister("Bunny");
		
		if (audioDigInst != null) {
			audioDigInst.Stop();
			audioDigInst = null;
		}
		if (cDigTile == null) {
			return;	
		}
		if (cDigTile.hp <= 0.0f) {
			if (zone.digTiles.Contains(cDigTile) || zone.fillTiles.Contains(cDigTile)) {
				// A dig tag turns the tile Rough once and credits dig quests, analytics and the
				// dug-tile count before untagging it. A fill tag turns it Filled and untags it.
				if (cDigTile.tag_Dig && cDigTile.digState != DigStateEnum.Rough) {
					
					cDigTile.digState = DigStateEnum.Rough;
					
					foreach (PlayerQuestDef pd in MonoSingleton<QuestData>.instance.playerQuestDefs) {
						if (pd.isDigTile >= 1) {
							MonoSingleton<QuestData>.instance.IncrementQuestWithID(pd.questID, 1);
						}
					}
				
					AnalyticsControl.trackEvent("/dig#" + cDigTile.position.x  + "x" + cDigTile.position.y);
					CountData.instance.IncrementCount("digTile", CountType.TileDug, 1);
					
					zone.TagTileForDig(cDigTile, false);
				}
			
				if (cDigTile.tag_Fill) {
					if (cDigTile.digState != DigStateEnum.Filled) {
						cDigTile.digState = DigStateEnum.Filled;
						zone.TagTileForFill(cDigTile, false);
					}
				}
				
				// Queues the tile's rebuild, plays the burst effect, debris and sound, and removes
				// it from both work queues.
				zone.QueueDigTile(cDigTile);
				
				MonoSingleton<FXManager>.instance.CreateDroppedEffect("Tile_Explode", 0f, 1.0f, 1.0f, new Vector3(cDigTile.position.x, cDigTile.position.y * -1, 0.25f), Quaternion.identity);
				
				GameObject explodingTile = (GameObject) Instantiate(zone.fxExplodingTileGeometryPrefab,  new Vector3(cDigTile.position.x, cDigTile.position.y * -1, -1), Quaternion.identity);
				Destroy(explodingTile, 5.0f);
				
				AudioManager.PlaySound("bv_tileExplode", new Vector3(cDigTile.position.x, cDigTile.position.y * -1, 0.25f));
				
				zone.digTiles.Remove(cDigTile);
				zone.fillTiles.Remove(cDigTile);
				
				// Player experience depends on the 8-row layer: row 17 gives index 2.
				int layerIdx = (int) cDigTile.position.y / 8;
				PlayerData.instance.AddExperience(PlayerData.instance.digLayerDefs[layerIdx].giveExperience);
			}
			
			// hp -1 marks the tile done, and it is saved even when it had already left the queues.
			cDigTile.hp = -1.0f;
			ZoneGridDataControl.instance.dataManager.addChild(cDigTile);
		}
		
		if (cDigTile != null) {
			cDigTile.SetFXDigging(false);
			cDigTile.isBeingWorkedOn = false;
			cDigTile = null;
		}
	}
	
	
	/// <summary>
	/// Digging stops when energy runs out, the tile is gone, or its hp is used up.
	/// </summary>
	public bool DigTile_ExitQuery() {
		return energy <= 0.0f || cDigTile == null || cDigTile.hp <= 0.0f;
	}
	
	/// <summary>
	/// Dispatches a tap by the zone's interact mode. The return value is always true.
	/// </summary>
	public override bool TouchRelease() {
		switch (zone.interactMode) {
			case InteractMode.Normal:
				// In normal mode, certain states select the bunny. An attached bunny passes the
				// tap to its furniture once the main tutorial is done.
				if (bunnyMachine.GetCurrentState() == "Idle Anim" || bunnyMachine.GetCurrentState() == "Sleep" || bunnyMachine.GetCurrentState() == "Ouch") {
					zone.SelectTouchable(this);
				} else if (bunnyMachine.GetCurrentState() == "Interact Anim" && MonoSingleton<TutorialManager>.instance.IsMainTutorialCompleted()) {
					// remove from interactive
					
					currentInteractFurniture.TouchRelease();
				}
				
				break;
			// In dig mode a tap on the selected bunny changes its state, resets the mode to normal
			// and clears the selection.
			case InteractMode.Dig:
				if (zone.selectedBunny == this.transform) {
					bunnyMachine.SetState("DigInOrder");
					zone.SetInteractMode(InteractMode.Normal);
					zone.selectedBunny = null;
				}
				break;
		}
		
		return true;
	}
	
	/// <summary>
	/// Half the store value up to level 5, then a fifth of that half per extra level, using integer
	/// math. For value 100 at level 8: 3 * 10 + 50 = 80. For value 25 at level 8, 12 / 5 = 2,
	/// giving 3 * 2 + 12 = 18.
	/// </summary>
	public static int GetSellValueWithLevel(int inSellValue, int inLevel) {
		if (inLevel <= 5) {
			return inSellValue / 2;	
		} else {
			return (int) ((float) ((inLevel - 5) * (float) ((inSellValue/2)/5) + (inSellValue/2)));
		}
	}
	
	public void Sell() {
		// Grants gems by level, logs the currency and inventory actions, counts the sale under
		// both the item and the species, deselects the bunny and destroys it.
		int addGems = GetSellValueWithLevel(itemDef.storeSellValue, level);
		PlayerData.instance.AddGems(addGems);
		LoggingControl.logCurrencyAction(LogCurrencyType.Gems, addGems, PlayerData.instance.gems, LogCurrencySourceType.Store, LogCurrencySourceId.Bunny, itemDef.defID);
		LoggingControl.logInventoryAction(guid, LogInvItemType.Bunny, breedSpeciesDef.defID, LogInvAction.Sell, 0, -1);
			
		CountData.instance.IncrementCount(itemDef.defID, CountType.BunnySold, 1);
		if (breedSpeciesDef != null)
			CountData.instance.IncrementCount(breedSpeciesDef.defID, CountType.BunnySold, 1);
		
		zone.SelectTouchable(null);
		
		// Unity's Destroy takes effect after the current update, so the data-manager removal below
		// still sees this object.
		Destroy(this.gameObject);
		
		if (currentInteractiveNodeID >= 0) {
			BunnyInteractingDataControl.instance.dataManager.removeChild(this);	
		} else {
			BunnyDataControl.instance.dataManager.removeChild(this);			
		}
	}
	
	/// <summary>
	/// Moves the bunny into player inventory, shows a notice the first time or after a stranded
	/// return, then destroys it.
	/// </summary>
	public override void ReturnToInventory(bool inWasError = false) {
		if (returningToInventory) {
			return;	
		}
		
		returningToInventory = true;
		
		zone.SelectTouchable(null);
		LoggingControl.logInventoryAction(guid, LogInvItemType.Bunny, breedSpeciesDef.defID, LogInvAction.PlaceInInventoryOrHarvestOrRemove, 0, -1);
		PlayerData.instance.AddBunnyInventoryItem(this, true);
		
		// The notice appears the first time the player puts a bunny away or when the return was an
		// error. The flag then marks that first time as done.
		if (!PlayerData.instance.HasPutAwayABunny() || inWasError) {
			MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(new SequentialPopupItem() 
			{
				seqType=SequentialPopupType.NoMoney, 
				dialogText=this.name + " was put in your bunny inventory!",
				titleText="Put In Inventory"
			}, false);
			PlayerData.instance.SetPlayerFlag(PlayerFlag.PutBunnyAway);
		}
		
		Destroy(this.gameObject);
		
		// The bunny is removed from both data managers because this method does not check which
		// one holds it.
		BunnyInteractingDataControl.instance.dataManager.removeChild(this);
		BunnyDataControl.instance.dataManager.removeChild(this);
	}
	
	/// <summary>
	/// Starts a drag: hides the furniture bar while noting whether it was open, drops any dig
	/// claim, deselects, enters Lift, and notes whether the finger began in the camera's scroll
	/// border.
	/// </summary>
	public override void TouchDragStart() {
		Popup_ModeBar_Inventory modeBarFurniture = (Popup_ModeBar_Inventory) HUDManager.instance.GetPopupPrefabWithName("ModeBar_Furniture");
		modeBarOpen = modeBarFurniture.shown;
		if (modeBarOpen) {
			modeBarFurniture.DragHide();
		}
		isDragging = true;
		
		if (cDigTile != null) {
			cDigTile.isBeingWorkedOn = false;
			cDigTile = null;
		}
		zone.SelectTouchable(null);
		
		bunnyMachine.SetState("Lift");
		
		startedInDragBorder = false;
		Vector2 cPos = GetTouchPos(false);
		lastTouchPos = cPos;
		if (MonoSingletonNoCreate<Camera_Underground>.instance.IsInDragBorder(cPos)) {
			startedInDragBorder = true;
		}
	}
	
	/// <summary>
	/// Moves a held bunny with the finger each frame, outside Lift it does nothing. It previews a
	/// furniture drop over a free interactive node, otherwise follows into tunnels or flags the
	/// spot as invalid.
	/// </summary>
	public override void TouchDrag() {
		isDragging = true;
		if (bunnyMachine.GetCurrentState() != "Lift") {
			return;	
		}
		
		Vector2 cPos = GetTouchPos(false);
		
		HUDManager.instance.globalIconRejectDrag.active = false;
		
		// The border scrolls the camera only for drags that started outside it, or once the finger
		// has left it.
		if (!startedInDragBorder) {
			MonoSingletonNoCreate<Camera_Underground>.instance.ProcessBorderDrag(cPos);
		} else {
			if (!MonoSingletonNoCreate<Camera_Underground>.instance.IsInDragBorder(cPos)) {
				startedInDragBorder = false;
			}
		}
				
		Camera cam = MonoSingletonNoCreate<Camera_Underground>.instance.cam;
		// The camera sits at negative z, so -camZ + tileDepth is the distance from the camera to
		// the tile plane. The y flip here is undone again where the position is applied.
		Vector3 useScreenPos = cam.ScreenToWorldPoint(new Vector3(cPos.x, cPos.y, cam.transform.position.z * -1 + tileDepth));
		useScreenPos.y *= -1.0f;
		
		Vector3 useScreenPosSafe = cam.ScreenToWorldPoint(new Vector3(cPos.x, cPos.y, cam.transform.position.z * -1 + furnitureDepth));
		RaycastHit hit2;
		// Casts 2 units downward from half a unit below the finger, on layer mask 4096, to find
		// furniture at furniture depth.
		bool didHit = Physics.Raycast(useScreenPosSafe + new Vector3(0.0f, -0.5f, 0.0f), new Vector3(0,-1,0), out hit2, 2.0f, 4096);
		Transform useFakeTrans = null;
		foundFurniture = false;
		Furniture cFurn = null;
		
		if (didHit) {
			cFurn = hit2.transform.GetComponent<Furniture>();

			// Furniture counts only if it is interactive and has a free node near the bunny.
			// Otherwise the drag is treated as a normal move.
			if (!cFurn.interactive || cFurn.GetFreeNodeID(transform.position) == -1) {
				didHit = false;
			} else {
				useFakeTrans = cFurn.interactNodes[cFurn.GetFreeNodeID(transform.position)].interactNode;
				foundFurniture = true;	
			}
		}
		
		// test against interactive stuff
		// show feedback that we could interact here
		// switch state to interact here 
		
		if (!didHit) {
			instFXInteractFurnitureSelect.active = false;
			HUDManager.instance.bunnyFurnitureTextureLoader.gameObject.SetActive(false);
			transform.position = new Vector3(useScreenPos.x, useScreenPos.y * -1.0f, tileDepth);
		} else {
			// Furniture preview: the select effect sits on the node, and the furniture icon,
			// tinted when a color def exists, floats above the bunny. The bunny follows the finger
			// at the node's depth. The early return skips the tile checks and velocity.
			instFXInteractFurnitureSelect.active = true;
			instFXInteractFurnitureSelect.transform.position = useFakeTrans.position;
			
			if (cFurn.itemDef.furnitureColorDef != null) {
				FurnitureColorDef cFurnColorDef = cFurn.itemDef.furnitureColorDef;
				HUDManager.instance.bunnyFurnitureTextureLoader.useColor = cFurnColorDef.color;
			} else {
				HUDManager.instance.bunnyFurnitureTextureLoader.useColor = Color.white;
			}
			
			HUDManager.instance.bunnyFurnitureTextureLoader.gameObject.SetActive(true);
			HUDManager.instance.bunnyFurnitureTextureLoader.SetTextureAndReload(cFurn.itemDef.iconName, cFurn.itemDef.iconName + "_alpha");
			HUDManager.instance.bunnyFurnitureTextureLoader.transform.position = (Vector3) MonoSingletonNoCreate<PlatformManager>.instance.WorldToHUDPoint(transform.position, new Vector2(0, 100));
			transform.position = new Vector3(useScreenPosSafe.x, useScreenPosSafe.y, useFakeTrans.position.z);
			return;
		}
		
		// Tile checks use the tile under the bunny. A tunnel under the finger at tunnel depth
		// takes priority and puts the bunny at tunnel depth.
		currentElement = zone.GetTileAtPosition(transform.position);
		Vector3 useScreenTunnelPos = cam.ScreenToWorldPoint(new Vector3(cPos.x, cPos.y, cam.transform.position.z * -1 + tunnelDepth));
		ZoneGridElement elementForTunnel = zone.GetTileAtPosition(useScreenTunnelPos);
		
		ZoneGridElement elementOnLeft = zone.GetTileAtPosition(transform.position + new Vector3(-1.0f, 0.0f,0.0f));
		ZoneGridElement elementOnRight = zone.GetTileAtPosition(transform.position + new Vector3(1.0f, 0.0f,0.0f));
		ZoneGridElement elementOnUp = zone.GetTileAtPosition(transform.position + new Vector3(0.0f, 1.0f,0.0f));
		ZoneGridElement elementOnDown = zone.GetTileAtPosition(transform.position + new Vector3(0.0f, -1.0f,0.0f));
		
		cancelMove = false;
		
		if (elementForTunnel != null && elementForTunnel.collisionType == TileCollisionType.Tunnel) {
			useScreenPos = cam.ScreenToWorldPoint(new Vector3(cPos.x, cPos.y, cam.transform.position.z * -1 + tunnelDepth));
			useScreenPos.y *= -1.0f;
			
			transform.position = new Vector3(useScreenPos.x, useScreenPos.y * -1.0f, tunnelDepth);
			
			cancelMove = false;
		} else if (currentElement == null || currentElement.aStarObstacle || (!allowOnTopLevel && (currentElement.position.y <= 2 || currentElement == zone.skyGridElement))) {
			// A spot is invalid with no tile, an obstacle, or the top rows (row 2 or less, or the
			// sky element) when allowOnTopLevel is off.
			cancelMove = true;
		}
		
		if (cancelMove) {
			// An invalid spot pulls the bunny toward the camera by zoom: zoom 2 gives 1 unit, 5
			// gives 3, and 3.5 gives 2. A reject icon is shown above it.
			float camDistPercent = Mathf.Clamp((MonoSingletonNoCreate<Camera_Underground>.instance.zoomDistance - 2) / 3, 0.0f, 1.0f);
			useScreenPos = cam.ScreenToWorldPoint(new Vector3(cPos.x, cPos.y, 1.0f + (2.0f * camDistPercent)));
			transform.position = new Vector3(useScreenPos.x, useScreenPos.y, useScreenPos.z);
			cancelMove = true;
			
			HUDManager.instance.globalIconRejectDrag.active = true;
			HUDManager.instance.globalIconRejectDrag.transform.position = (Vector3) MonoSingletonNoCreate<PlatformManager>.instance.WorldToHUDPoint(transform.position, new Vector2(0, 100));
		}
		
		// Horizontal drag speed as the change in x since the last recorded position.
		velocityX = transform.position.x - lastTransPosition.x;
		lastTransPosition = transform.position;

		UpdateShadow();
	}
	
	/// <summary>
	/// Ends a drag held in Lift. It attaches to furniture if allowed and returns, otherwise it puts
	/// the bunny back, sends it to inventory or drops it on the tile, then leaves Lift.
	/// </summary>
	public override void TouchDragRelease(Vector2 inPos) {
		base.TouchDragRelease(inPos);

		Popup_ModeBar_Inventory modeBarFurniture = (Popup_ModeBar_Inventory) HUDManager.instance.GetPopupPrefabWithName("ModeBar_Furniture");

		isDragging = false;
		if (bunnyMachine.GetCurrentState() != "Lift") {
			return;	
		}
		
		// Clears the start-held flag so Lift_EnterQuery no longer lets the bunny in without a new
		// drag.
		startInLiftState = false;
		
		instFXInteractFurnitureSelect.active = false;
		HUDManager.instance.bunnyFurnitureTextureLoader.gameObject.SetActive(false);
		HUDManager.instance.globalIconRejectDrag.active = false;

		Vector2 cPos = GetTouchPos(false);
		Camera cam = MonoSingletonNoCreate<Camera_Underground>.instance.cam;
		Vector3 useScreenPos = cam.ScreenToWorldPoint(new Vector3(cPos.x, cPos.y, cam.transform.position.z * -1 + furnitureDepth));
		
		if (foundFurniture) {
			RaycastHit hit;
			// The furniture is found again by the same downward raycast as in TouchDrag.
			bool didHit = Physics.Raycast(useScreenPos + new Vector3(0.0f, -0.5f, 0.0f), new Vector3(0,-1,0), out hit, 2.0f, 4096);
			
			if (didHit) {
				Furniture cFurn = hit.transform.GetComponent<Furniture>();
				DanceFloor danceFloor = cFurn.GetComponent<DanceFloor>();
				
				// Checks run in order. A maxLevel below 100 is an upper age limit, non-dancing
				// species are refused at dance floors, and minLevel 0 means no lower limit.
				if (cFurn.maxLevel < 100 && level > cFurn.maxLevel) {
					Popup_Description popUp = (Popup_Description) HUDManager.instance.GetPopupPrefabWithName("Generic_Dialog");
					popUp.showHideButton = true;
					popUp.titleText = "Uh oh!";
					popUp.dialogText = this.name + " is too old to play on this!  Try a baby bunny.";
					popUp.gameObject.SetActiveRecursively(true);
					HUDManager.instance.ShowPopup("Generic_Dialog", false);
				} else if (danceFloor != null && breedSpeciesDef.cantDance) {
					Popup_Description popUp = (Popup_Description) HUDManager.instance.GetPopupPrefabWithName("Generic_Dialog");
					popUp.showHideButton = true;
					popUp.titleText = "Uh oh!";
					popUp.dialogText = this.name + " doesn't dance with anyone.";
					popUp.gameObject.SetActiveRecursively(true);
					HUDManager.instance.ShowPopup("Generic_Dialog", false);
				} else if (cFurn.minLevel > 0 && level < cFurn.minLevel) {
					Popup_Description popUp = (Popup_Description) HUDManager.instance.GetPopupPrefabWithName("Generic_Dialog");
					popUp.showHideButton = true;
					popUp.titleText = "Uh oh!";
					popUp.dialogText = this.name + " needs to be level " + cFurn.minLevel + " to play on this! Try eating more food to level up.";
					popUp.gameObject.SetActiveRecursively(true);
					HUDManager.instance.ShowPopup("Generic_Dialog", false);
				} else if (energy >= 1.0f || cFurn.itemDef.furnitureGemsGainedPerMinute < 0.0f && danceFloor == null) {
					// Reached with at least 1 energy, or on furniture with a negative gem rate
					// that is not a dance floor. Dance floors also need the tutorial permission,
					// level 4, and a compatible partner if one bunny is already dancing.
					if (danceFloor == null || MonoSingleton<TutorialManager>.instance.allowUseDancefloor) {
						
						if (danceFloor != null && level < 4) {
							Popup_Description popUp = (Popup_Description) HUDManager.instance.GetPopupPrefabWithName("Generic_Dialog");
							popUp.showHideButton = true;
							popUp.titleText = "Uh oh!";
							popUp.dialogText = this.name + " needs to be level 4 to dance! Try eating more food to level up.";
							popUp.gameObject.SetActiveRecursively(true);
							HUDManager.instance.ShowPopup("Generic_Dialog", false);
						} else if (danceFloor != null && danceFloor.InteractCount() == 1 && !danceFloor.CanCurrentBunnyDanceWithDef(breedSpeciesDef)) {
							Popup_Description popUp = (Popup_Description) HUDManager.instance.GetPopupPrefabWithName("Generic_Dialog");
							popUp.showHideButton = true;
							popUp.titleText = "Uh oh!";
							popUp.dialogText = this.name + " can't dance with the other bunny. Try a different species!";
							popUp.gameObject.SetActiveRecursively(true);
							HUDManager.instance.ShowPopup("Generic_Dialog", false);
						} else {
							if (modeBarOpen) {
								modeBarFurniture.DragShow();
							}
							// Success path: attaches the bunny and returns without the tile
							// placement below.
							SetInteractFurniture(cFurn);
							return;
						}
						
					}
				} else {
					// The energy message names breeding for dance floors and gem mining otherwise.
					Popup_Description popUp = (Popup_Description) HUDManager.instance.GetPopupPrefabWithName("Generic_Dialog");
					popUp.showHideButton = true;
					popUp.titleText = "Uh oh!";
					string usingAction = danceFloor != null ? "breed" : "mine Gems";
					popUp.dialogText = name + " needs energy to " + usingAction + "! Try eating food or resting to earn more energy.";
					HUDManager.instance.ShowPopup("Generic_Dialog", false);
				}
			} 
			// A refused furniture drop falls through to ordinary tile placement at the current
			// position.
			foundFurniture = false;
		}
		Vector3 useScreenTunnelPos = cam.ScreenToWorldPoint(new Vector3(inPos.x, inPos.y, cam.transform.position.z * -1 + tunnelDepth));
		ZoneGridElement elementForTunnel = zone.GetTileAtPosition(useScreenTunnelPos);
		ZoneGridElement elementOnLeft = zone.GetTileAtPosition(transform.position + new Vector3(-1.0f, 0.0f,0.0f));
		ZoneGridElement elementOnRight = zone.GetTileAtPosition(transform.position + new Vector3(1.0f, 0.0f,0.0f));
		ZoneGridElement elementOnUp = zone.GetTileAtPosition(transform.position + new Vector3(0.0f, 1.0f,0.0f));
		ZoneGridElement elementOnDown = zone.GetTileAtPosition(transform.position + new Vector3(0.0f, -1.0f,0.0f));
		
		// cancelMove still holds TouchDrag's last verdict.
		if (cancelMove) {
			// An already-placed bunny returns to its pickup pose and tile. One still coming from
			// inventory goes back there instead.
			if (wasReleasedFromInventory) {
				transform.rotation = rotBeforeDrag;
				transform.position = lastGoodDragPosition;
				currentElement = zone.GetTileAtPosition(transform.position);
				SetIdleAnimAndRotationToCurrentTile(false);
			} else {
				ReturnToInventory();
			}
		} else {
		
			// Tunnel drops snap to the tile's centre at tunnel depth.
			if (elementForTunnel != null && elementForTunnel.collisionType == TileCollisionType.Tunnel) {
				transform.position = new Vector3(elementForTunnel.position.x, elementForTunnel.position.y * -1, tunnelDepth);
				currentElement = elementForTunnel;
				SetIdleAnimAndRotationToCurrentTile(false);
			} else if (currentElement != null) {
				Vector3 posTrans = transform.position;
				
				// x is clamped back to the tile centre when the side it leans toward is blocked.
				// Only the left check runs if the left is blocked.
				if (elementOnLeft == null || (elementOnLeft != null && elementOnLeft.aStarObstacle)) {
					if (posTrans.x < currentElement.position.x) {
						posTrans.x = currentElement.position.x;	 
					}
				} else if (elementOnRight == null || (elementOnRight != null && elementOnRight.aStarObstacle)) {
					if (posTrans.x > currentElement.position.x) {
						posTrans.x = currentElement.position.x;	 
					}	
				}
				
				// A blocked tile above, or a blocked or missing tile below, snaps y to the row.
				// The floor case also saves and logs placement. Otherwise y is left free so a fall
				// can follow.
				if (elementOnUp == null || (elementOnUp != null && elementOnUp.aStarObstacle)) {
					posTrans.y = currentElement.position.y * -1;
				} else if (elementOnDown == null || (elementOnDown != null && elementOnDown.aStarObstacle)) {
					
					posTrans.y = currentElement.position.y * -1;
					transform.position = posTrans;
					BunnyDataControl.instance.autoSave(this); 
					
					LoggingControl.logInventoryAction(guid, LogInvItemType.Bunny, breedSpeciesDef.defID, LogInvAction.PlaceInWorldOrFeed, 0, -1);
				}
				
				transform.position = posTrans;
				
				
			}
			// The first successful drop from inventory is saved, skips the next Ouch's autosave,
			// and marks the bunny as placed.
			if (!wasReleasedFromInventory) {
				BunnyDataControl.instance.autoSave(this);
				
				isFirstOuch = false;
				
				wasReleasedFromInventory = true;
			}
		}
		
		// Leaves Lift so the machine can pick the next state.
		bunnyMachine.ForceExitCurrentState();
		
		UpdateShadow();
		
		if (modeBarOpen) {
			modeBarFurniture.DragShow();
		}
		cancelMove = false;
	}
	
	/// <summary>
	/// Attaches the bunny to a furniture node, claims the node, logs the placement, shows the
	/// energy icon, and moves its save record to the interacting data manager.
	/// </summary>
	public void SetInteractFurniture(Furniture inFurniture, int interactiveNodeIDIn = -1) {
		// A negative node ID asks the furniture for a free node near the bunny.
		if (interactiveNodeIDIn < 0) {
			currentInteractiveNodeID = inFurniture.GetFreeNodeID(transform.position);
		} else {
			currentInteractiveNodeID = interactiveNodeIDIn;
		}
		
		// An out-of-range node ID aborts before anything is claimed.
		if (inFurniture == null || inFurniture.interactNodes == null || currentInteractiveNodeID >= inFurniture.interactNodes.Length) {
			return;	
		}
		
		transform.parent = inFurniture.interactNodes[currentInteractiveNodeID].interactNode;
		
		// The node is marked used and points back at this bunny. StopFurnitureInteract clears
		// both.
		inFurniture.interactNodesBeingUsed[currentInteractiveNodeID] = true;
		inFurniture.interactNodes[currentInteractiveNodeID].currentInteractingBunny = this;
		inFurniture.AddedInteractBunny();
		
		// Log category: mines, then furniture that restores energy, then the rest.
		if (inFurniture.isAMine) {
			LoggingControl.logInventoryAction(guid, LogInvItemType.Bunny, breedSpeciesDef.defID, LogInvAction.PlaceOnGemDigOrHarvestBonus, 0, inFurniture.guid);
		} else if (inFurniture.itemDef.furnitureEnergyGainedPerMinute > 0.0f) {
			LoggingControl.logInventoryAction(guid, LogInvItemType.Bunny, breedSpeciesDef.defID, LogInvAction.PlaceOnFurnitureRestOrHarvestRotten, 0, inFurniture.guid);
		} else {
			LoggingControl.logInventoryAction(guid, LogInvItemType.Bunny, breedSpeciesDef.defID, LogInvAction.PlaceOnFurnitureInertOrSpeedUp, 0, inFurniture.guid);
		}
		
		// The gain icon is shown when the furniture restores energy, the loss icon when it only
		// uses energy, and no icon for inert furniture.
		if (inFurniture.itemDef.furnitureEnergyGainedPerMinute > 0.0f || inFurniture.itemDef.furnitureEnergyUsedPerMinute > 0.0f) {
			if (inFurniture.itemDef.furnitureEnergyGainedPerMinute > 0.0f) {
				energyIconInst.ShowEnergyGain();
			} else {
				energyIconInst.ShowEnergyLose();
			}
		} else {
			energyIconInst.Hide();	
		}
		
		// The bunny sits 0.34 above the node with no local rotation. InteractAnim keeps this
		// offset for non-rotator clips.
		transform.localPosition = new Vector3(0,0.34f,0);
		transform.localRotation = Quaternion.identity;
		
		animatedCharacterBase.transform.localRotation = Quaternion.identity;
		
		currentInteractFurniture = inFurniture;
		
		// currentInteractFurniture is set just before, so InteractAnim_EnterQuery can pass. One
		// machine update runs at once instead of waiting for the next frame.
		bunnyMachine.ForceExitCurrentState();
		
		bunnyMachine.Update();
		FurnitureInteractNode fNode = currentInteractFurniture.interactNodes[currentInteractiveNodeID];
		if (fNode.audioBunnyPlace != string.Empty) {
			AudioManager.PlaySound(fNode.audioBunnyPlace, fNode.interactNode.position);
		}
		
		BunnyDataControl.instance.dataManager.removeChild(this);
		BunnyInteractingDataControl.instance.dataManager.addChild(this);
		
		BunnyInteractingDataControl.instance.autoSave(this);
	}
	
	
	public bool InteractAnim_EnterQuery() {
		return currentInteractFurniture != null;
	}
	
	public void ResetInteractAnim() {
		SetFurnitureInteractAnim(true);
	}
	
	/// <summary>
	/// Per-frame furniture behaviour: handles ejection, energy transfer, the clip timer or rotator
	/// progress, then repeats the clip or picks the next one.
	/// </summary>
	public void InteractAnim() {
		
		
		// ejectMe is set by the energy update when a mine has drained the bunny. It is consumed
		// once here while the game is loaded.
		if (ejectMe && SceneControl.gameFullyLoaded) {
			
			currentInteractFurniture.EjectBunnyAtID(currentInteractiveNodeID); 
			ejectMe = false;
			return;
		}
		
		currentInteractFurniture.IsInteracting();
		// Energy is updated with this frame's share of the interaction clock, only while the game
		// runs normally.
		timeSinceInteract += Time.deltaTime;
		
		if (SceneControl.gameFullyLoaded && 
		    !DataStateControl.applicationResuming &&
		    !DataStateControl.applicationClosing) {
			updateBunnyEnergyFromFurnitureInteraction((float)(timeSinceInteract - lastUpdateInteractTime));
		}
		
		if (interactAnims == null || interactAnims.Length == 0) {
			Debug.LogError("No anims");
			return;	
		}
		
		if (interactAnims.Length >= 1) {
			interactAnimTime -= Time.deltaTime;
		}
			
		bool didRotationFinish = false;
		// Each axis accumulates degrees at its speed. Once any axis passes 360 in either
		// direction, the node resets to identity and the clip counts as done.
		if (interactAnimIsRotator) {
			interactAnimRotatorDegrees.x += interactAnimRotatorSpeed.x * Time.deltaTime;
			interactAnimRotatorDegrees.y += interactAnimRotatorSpeed.y * Time.deltaTime;
			interactAnimRotatorDegrees.z += interactAnimRotatorSpeed.z * Time.deltaTime;
			
			if (Mathf.Abs(interactAnimRotatorDegrees.x) >= 360.0f || Mathf.Abs(interactAnimRotatorDegrees.y) >= 360.0f || Mathf.Abs(interactAnimRotatorDegrees.z) >= 360.0f) {
				didRotationFinish = true;
				interactAnimRotatorDegrees = Vector3.zero;
				interactAnimRotatorNode.rotation = Quaternion.identity;
			} else {
				interactAnimRotatorNode.Rotate(interactAnimRotatorSpeed * Time.deltaTime);
			}
		} else {
			if (transform.localPosition.y != 0.34f) {
				transform.localPosition = new Vector3(0,0.34f,0);
			}
		}
		// A clip cycle ends when its timer expires, or for rotators when the spin completes.
		if (!interactAnimIsRotator && interactAnimTime <= 0.0f || interactAnimIsRotator && didRotationFinish) {
			FurnitureInteractNode fNode = currentInteractFurniture.interactNodes[currentInteractiveNodeID];
			FurnitureInteractNodeAnim fAnimNode = interactAnims[interactAnimID];

			// After the random number of plays, unless the clip loops forever, the furniture's
			// sequence advances, or this node picks its next clip. Otherwise the same clip is
			// timed and played again, replaying its sound when the clip drives the sound's loop.
			if (interactAnimTimes >= maxInteractAnimTimes && !fAnimNode.infinitePlayTimes) {
				if (currentInteractFurniture.interactSequence && fNode.isActive) {
					currentInteractFurniture.IncrementInteractSequenceID();
				} else {
					SetFurnitureInteractAnim(true);
				}
			} else {
				interactAnimTime = GetAnimTime(interactAnimName);
				if (fAnimNode.audioAnimUsesAnimForLoop && fAnimNode.audioAnim != string.Empty) {
					PlayAnim(interactAnimName);
					interactAudioInst = AudioManager.PlaySound(fAnimNode.audioAnim, fNode.interactNode.position);
				}
				SetFurnitureInteractAnim(false);
			}
			// Increments after each finished cycle, including right after a new clip resets the
			// count to 0.
			interactAnimTimes += 1;
		}
		
		lastUpdateInteractTime = timeSinceInteract;
	}
	
	/// <summary>
	/// Transfers energy for deltaTime seconds on furniture, when the tutorial allows it.
	/// </summary>
	public void updateBunnyEnergyFromFurnitureInteraction(float deltaTime, bool dontEjectThisFrame = false) {
		if (MonoSingleton<TutorialManager>.instance.CanBunniesGainEnergy()) {
			// Furniture with a gem rate of 0 or more drains energy, except a maxed-out mine, which
			// stops the drain. Reaching 0 flags ejection while the game is loaded.
			if (currentInteractFurniture.itemDef.furnitureGemsGainedPerMinute >= 0) {
				// if mine
				// remove energy
				if (currentInteractFurniture.IsAMaxedOutMine()) {
					return;	
				}
				float subEnergy = EnergyCalculations.calculateAmountOfEnergyTransferedFromSeconds(deltaTime, currentInteractFurniture.itemDef, 0f);

				SubEnergy(subEnergy, false);
				
				if (energy <= 0.0f && SceneControl.gameFullyLoaded) {
					ejectMe = true;
				}
			} else {
				// Furniture with a negative gem rate restores energy up to the full cap. The
				// displayed rate is the one-second transfer times 3600.
				interactGemsPerMinute = -1.0f;
				interactEnergyPerMinute = EnergyCalculations.calculateAmountOfEnergyTransferedFromSeconds(1, currentInteractFurniture.itemDef, breedSpeciesDef.energyGainPerMinute) * 60 * 60;
				AddEnergy(EnergyCalculations.calculateAmountOfEnergyTransferedFromSeconds(deltaTime, currentInteractFurniture.itemDef, breedSpeciesDef.energyGainPerMinute), false, false);
			}
		}
	}
	
	/// <summary>
	/// Resets the interaction clocks and the seat offset. interactAnimID -1 makes the first
	/// increment choose clip 0 in sequential order.
	/// </summary>
	public void InteractAnim_Enter() {
		lastUpdateInteractTime = 0;
		timeSinceInteract = 0;
		
		transform.localPosition = new Vector3(0,0.34f,0);
		transform.localRotation = Quaternion.identity;
		
		animatedCharacterBase.transform.localRotation = Quaternion.identity;
		interactAnimID = -1;
		SetFurnitureInteractAnim(true);
	}
	
	/// <summary>
	/// Loads the clip list for the node: anims when the node is active, otherwise waitAnims. A node
	/// without wait clips logs an error and leaves interactAnims null.
	/// </summary>
	public void SetFurnitureInteractAnim(bool inIncrement) {
		interactAnims = null;
		if (currentInteractFurniture.interactNodes[currentInteractiveNodeID].isActive) {
			interactAnims = currentInteractFurniture.interactNodes[currentInteractiveNodeID].anims;
		} else {
			interactAnims = currentInteractFurniture.interactNodes[currentInteractiveNodeID].waitAnims;
			if (interactAnims == null || interactAnims.Length == 0) {
				Debug.LogError(currentInteractFurniture.name + " node " + currentInteractiveNodeID + " requires Wait Anim to work!");
				return;
			}
		}
		
		int aLen = interactAnims.Length;
		
		// An increment resets the play count and picks a random clip or the next one. Wrapping
		// turns an index past the end into 0.
		if (inIncrement) {
			interactAnimTimes = 0;
			if (currentInteractFurniture.interactNodes[currentInteractiveNodeID].randomizeAnimationSequence) {
				interactAnimID = UnityEngine.Random.Range(0, interactAnims.Length);
			} else {
				interactAnimID += 1;
			}
		}
		
		if (interactAnimID > aLen - 1) {
			interactAnimID = 0;	
		}
		
		string useAnim = string.Empty;
		string useFurnitureAnim = string.Empty;
		
		if (aLen > 0) {
			FurnitureInteractNode fNode = currentInteractFurniture.interactNodes[currentInteractiveNodeID];
			FurnitureInteractNodeAnim fAnimNode = interactAnims[interactAnimID];
			// Static variants append "Static" to match PlayAnim's static cases and GetAnimTime's
			// fixed 1 s.
			if (fAnimNode.staticAnim != string.Empty && useStaticAnimsWhenPossible) {
				useAnim = fAnimNode.staticAnim + "Static";
			} else {
				useAnim = fAnimNode.anim;
			}
			
			if (inIncrement) {
				// The int overload of Random.Range excludes the maximum, so min 2 and max 4 give 2
				// or 3 plays.
				maxInteractAnimTimes = UnityEngine.Random.Range(fAnimNode.minPlayTimes, fAnimNode.maxPlayTimes);
			}
			
			interactAnimIsRotator = false;
			
			if (fAnimNode.audioAnim != string.Empty) {
				interactAudioInst = AudioManager.PlaySound(fAnimNode.audioAnim, fNode.interactNode.position);
			}
			
			// A clip with its own node reparents the bunny there, and a rotator also primes its
			// spin. A clip without one brings the bunny back to the node seat.
			if (fAnimNode.animNode != null) {
				if (fAnimNode.isRotator) {
					interactAnimIsRotator = true;
					interactAnimRotatorDegrees = Vector3.zero;
					interactAnimRotatorSpeed = fAnimNode.rotatorSpeed;
					interactAnimRotatorNode = fAnimNode.rotatorNode;
					fAnimNode.rotatorNode.rotation = Quaternion.identity;
				} else {
					interactAnimRotatorSpeed = Vector3.zero;
					interactAnimRotatorNode = null;
				}
				
				transform.parent = fAnimNode.animNode;
			} else if (transform.parent != fNode.interactNode) {
				transform.parent = fNode.interactNode;
				transform.localPosition = new Vector3(0,0.34f,0);
				transform.localRotation = Quaternion.identity;
			}
			
			if (fAnimNode.furnitureAnim != string.Empty) {
				useFurnitureAnim = fAnimNode.furnitureAnim;
			}
		}
		
		// The furniture's own clip restarts from the beginning with the bunny's.
		if (useFurnitureAnim != string.Empty) {
			currentInteractFurniture.mesh.animation.enabled = true;
			
			currentInteractFurniture.mesh.animation.Stop();
			currentInteractFurniture.mesh.animation.Rewind(useFurnitureAnim);
			currentInteractFurniture.mesh.animation.Play(useFurnitureAnim);
		}
		
		PlayAnim(useAnim);
		interactAnimTime = GetAnimTime(useAnim);
		interactAnimName = useAnim;
	}
	
	/// <summary>
	/// Static poses last 1 s. Other clips use their length on the animated body, so this switches
	/// to the animated mesh and expects the clip to be loaded.
	/// </summary>
	private float GetAnimTime(string inAnimName) {
		switch (inAnimName) {
			case "sitStatic":
			case "sleepStatic":
			case "gemStatic":
			case "readStatic":
				return 1.0f;
			default:
				SetVisibleMeshState(BunnyVisibleMeshState.Animated);
				return currentVisibleMeshItem.animatedCharacter[inAnimName].clip.length;
		}
	}
	
	/// <summary>
	/// Releases the furniture node: stops the interaction sound, hides the energy icon and plays
	/// the node's remove sound.
	/// </summary>
	public void StopFurnitureInteract() {
		if (interactAudioInst != null) {
			interactAudioInst.Stop();
			interactAudioInst = null;
		}
		
		if (energyIconInst != null) {
			energyIconInst.Hide();
		}
		
		FurnitureInteractNode fNode = currentInteractFurniture.interactNodes[currentInteractiveNodeID];
		
		if (fNode.audioBunnyRemove != string.Empty) {
			AudioManager.PlaySound(fNode.audioBunnyRemove, fNode.interactNode.position);
		}
		
		// Clears the claim set in SetInteractFurniture, resets the node index to -1, and reparents
		// the bunny to the Bunnies group.
		currentInteractFurniture.interactNodesBeingUsed[currentInteractiveNodeID] = false;
		currentInteractFurniture.interactNodes[currentInteractiveNodeID].currentInteractingBunny = null;
		currentInteractFurniture.RemovedInteractBunny();
		currentInteractFurniture = null;
		currentInteractiveNodeID = -1;
		
		transform.parent = MonoSingleton<PrefabManager>.instance.GetPrefabGroup("Bunnies").parentGroup;
	}
	
	public bool Lift_EnterQuery() {
		return startInLiftState;	
	}
	
	/// <summary>
	/// The lift ends when the touch phase reports Ended.
	/// </summary>
	public bool Lift_ExitQuery() {
		FingerGestures.FingerPhase touchPhase =  GetTouchPhase();
		
		return touchPhase == FingerGestures.FingerPhase.Ended;
	}
	
	public void Lift_Enter() {
		AudioManager.PlaySound("bv_pickupBunny", transform.position);
		// Wandering is re-enabled once the quest with this ID is complete.
		if (MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02d5")) {
			allowWandering = true;
		}
		// Records position, depth and rotation before the drag for a cancelled drop.
		lastGoodDragPosition = transform.position;
		
		zBeforeDrag = transform.position.z;
		rotBeforeDrag = transform.rotation;
		
		FaceDirection(ZoneTileDirection.Toward);
		CrossFadeAnim("pick_up");
		
		// Picking a bunny off furniture moves its save record back and frees the node.
		if (currentInteractFurniture != null) {
			BunnyInteractingDataControl.instance.dataManager.removeChild(this);
			BunnyDataControl.instance.dataManager.addChild(this);
			
			StopFurnitureInteract();
		}
		
		CancelDig();
	}
	
	public void Lift() {
		
	}
	
	public void Lift_Exit() {
	}

	/// <summary>
	/// Raises the shared cancel flag on BunnyControl, ends any path by setting reachedGoal, and
	/// releases the dig tile.
	/// </summary>
	public void CancelDig() {
		MonoSingleton<BunnyControl>.instance.cancelDigging = true;
		reachedGoal = true;
		if (cDigTile != null) {
			cDigTile.SetFXDigging(false);
			cDigTile.isBeingWorkedOn = false;
			cDigTile = null;
		}
	}
	
	
	/// <summary>
	/// Falling starts only outside tunnels and when the point half a unit below is an open,
	/// non-tunnel tile.
	/// </summary>
	public bool Fall_EnterQuery() {
		if (currentElement != null) {
			if (currentElement.collisionType == TileCollisionType.Tunnel) {
				return false;
			}
		}
		
		ZoneGridElement belowElement = zone.GetTileAtPosition(transform.position + new Vector3(0.0f, -0.5f, 0.0f));
			
		if (belowElement != null) {
			if (belowElement.collisionType != TileCollisionType.Tunnel) {
				if (!belowElement.aStarObstacle) {
					return true;	
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Falling stops when the point half a unit below is missing, a tunnel, or an obstacle.
	/// </summary>
	public bool Fall_ExitQuery() {
		ZoneGridElement belowElement = zone.GetTileAtPosition(transform.position + new Vector3(0.0f, -0.5f, 0.0f));
		
		if (belowElement != null) {
			if (belowElement.collisionType != TileCollisionType.Tunnel) {
				if (!belowElement.aStarObstacle) {
						return false;
				}
			}
		}
		return true;
	}
	
	public void Fall_Enter() {
		velocityY = 0.0f;
		// Remembers whether the fall started above y 0, so that Fall_Exit can pick the landing
		// height.
		if (transform.position.y > 0.0f) {
			fallingAboveGroundLevel = true;
		} else {
			fallingAboveGroundLevel = false;
		}
		
		
		audioFallInst = AudioManager.PlaySound("bv_fall", transform.position);
		
		CrossFadeAnim("fall");
		FaceDirection(ZoneTileDirection.Toward);
		currentFallSpeed = startFallSpeed;
	}
	
	public void Fall() {
		// Velocity drops 0.25 per frame, not per second, and is capped at -9.8.
		velocityY = Mathf.Max(velocityY + -1.0f * gravityAccel, -gravityMax);
		
		// cap during lag 
		float fallAmt = velocityY * Time.deltaTime;
		
		// The per-frame step is capped at 9.8/30 ≈ 0.327 units, so at 10 fps a step of -0.98
		// becomes -0.327 and the bunny cannot pass through a floor in one frame.
		if (fallAmt < -gravityMax * (1.0f/30.0f)) {
			fallAmt = -gravityMax * (1.0f/30.0f); 
		}
		
		transform.position = transform.position + new Vector3(0.0f, fallAmt, 0.0f);
		
		ZoneGridElement elementOnLeft = zone.GetTileAtPosition(transform.position + new Vector3(-1.0f, 0.0f,0.0f));
		ZoneGridElement elementOnRight = zone.GetTileAtPosition(transform.position + new Vector3(1.0f, 0.0f,0.0f));
		
		Vector3 posTrans = transform.position;
		
		// Same side clamp as the drop: x is pulled back to the tile centre toward a blocked side.
		if (elementOnLeft == null || (elementOnLeft != null && elementOnLeft.aStarObstacle)) {
			if (posTrans.x < currentElement.position.x) {
				posTrans.x = currentElement.position.x;	 
			}
		} else if (elementOnRight == null || (elementOnRight != null && elementOnRight.aStarObstacle)) {
			if (posTrans.x > currentElement.position.x) {
				posTrans.x = currentElement.position.x;	 
			}	
		}
		
		transform.position = posTrans;
		
		CheckForReturn();
	}
	
	public void Fall_Exit() {
		// Below ground, y -3.2 becomes (int)(-3.7) = -3, the row the bunny fell into. Falls that
		// started above ground land on y 0.
		if (!fallingAboveGroundLevel) {
			transform.position = new Vector3(transform.position.x, (int)(transform.position.y - 0.5f), transform.position.z);
		} else {
			transform.position = new Vector3(transform.position.x, 0.0f, transform.position.z);
		}
		
    	if (audioFallInst != null) {
        	audioFallInst.Stop();
        	audioFallInst = null;
       	}
       	
       	AudioManager.PlaySound("bv_bunnyDamaged", transform.position);
	}
	
	public void Ouch_Enter() {
		// The first Ouch skips the autosave. Later ones save the landing position.
		if (isFirstOuch) {
			isFirstOuch = false;
		} else {
			BunnyDataControl.instance.autoSave(this); 
		}
		
		CrossFadeAnim("ouch");
		
		MonoSingleton<FXManager>.instance.CreateDroppedEffect("Bunny_Dust_Cloud", 0f, 0.1f, 2.0f, transform.position, Quaternion.identity);
	}
	
	public void Ouch_Exit() {
	}
	
	/// <summary>
	/// Both eye toggles assume currentVisibleMeshItem has its eye objects.
	/// </summary>
	public void CloseEyes() {
		if (!eyesClosed) {
			currentVisibleMeshItem.eyesClosed.active = true;
			currentVisibleMeshItem.eyesOpen.active = false;
			eyesClosed = true;
		}
	}
	
	public void OpenEyes() {
		if (currentVisibleMeshItem == null) {
			return;
		}
		// sleeping is special case
		if (bunnyMachine.GetCurrentState() == "Sleep" || currentVisibleMeshItem.state == BunnyVisibleMeshState.StaticSleeping) {
			// Eyes stay closed while asleep, even when the blink timer fires.
			return;	
		}
		
		if (eyesClosed) {
			currentVisibleMeshItem.eyesClosed.active = false;
			currentVisibleMeshItem.eyesOpen.active = true;
			eyesClosed = false;
		}
	}
	
	// Energy
	public bool Sleep_EnterQuery() {
		// Sleep starts below 1 energy unless the bunny is falling, and ends at 1 or more. Resting
		// gains stop at half max, so a sleeping bunny wakes well before that.
		return energy < 1f && bunnyMachine.GetCurrentState() != "Fall";
	}
	
	public bool Sleep_ExitQuery() {
		return energy >= 1f;
	}
	
	public void Sleep_Enter() {
		if (audioMovementInst != null) {
        	audioMovementInst.Stop();
        	audioMovementInst = null;
       	}
       	
		CloseEyes();
		
		SetVisibleMeshState(BunnyVisibleMeshState.StaticSleeping);
		
		// Sleeping faces a random side.
		if (UnityEngine.Random.Range(0, 2) >= 1) {
			FaceDirection(ZoneTileDirection.Left);
		} else {
			FaceDirection(ZoneTileDirection.Right);
		}
		
		// Any old Z effect is stopped and destroyed over 2 s before a new one is made.
		if (fxSleepyZInst != null) {
			MonoSingleton<FXManager>.instance.StopEmitAndDestroyAfterTime(fxSleepyZInst, 2.0f);
			fxSleepyZInst = null;
		}
		
		fxSleepyZInst = MonoSingleton<FXManager>.instance.CreateDroppedEffect("SleepyZ", 0f, 0.0f, 0.0f, transform.position, Quaternion.identity);
		thoughtBubbleInst.Show();
		
		ResetGainEnergyOverTime();
	}
	
	public void Sleep() {
		GainEnergyOverTime();
	}
	
	public void Sleep_Exit() {
		OpenEyes();
		
		// Only the accumulated time is cleared here. Sleep_Enter and Idle_Enter reset both clock
		// values.
		gainEnergyStartTime = 0.0f;
		
		
		if (fxSleepyZInst != null) {
			MonoSingleton<FXManager>.instance.StopEmitAndDestroyAfterTime(fxSleepyZInst, 2.0f);
			fxSleepyZInst = null;
		}
		
		thoughtBubbleInst.Hide();
	}

	/// <summary>
	/// MoveToPoint can always be entered and ends only when reachedGoal is set.
	/// </summary>
	public bool MoveToPoint_EnterQuery() {
		return true;
	}
	
	public bool MoveToPoint_ExitQuery() {
		return reachedGoal;
	}
	
	public void MoveToPoint_Enter() {
		reachedGoal = false;
		// A* runs only when no path was supplied. An empty result counts as arrival.
		if (goalPath == null) {
			goalPath = new List<ZoneGridElement>();
			goalPath = zone.AStarSearch((int)currentElement.position.x, (int)currentElement.position.y, goalPointX, goalPointY, 0.0f);
		}
		
		if (goalPath.Count == 0) {
			reachedGoal = true;
			return;	
		}
		
		currentIndexOnPathToGoal = 0;
		currentNodeOnPathToGoal = goalPath[currentIndexOnPathToGoal];
	}
	
	/// <summary>
	/// Maps a facing to a body rotation. lastDirection takes the previous facing, so facing the
	/// same way twice makes the two equal.
	/// </summary>
	public void FaceDirection(ZoneTileDirection inDirection) {
		Quaternion newRotation = Quaternion.identity;
		switch (inDirection) {
			case ZoneTileDirection.Left:
				newRotation = Quaternion.Euler(0, -90, 0);
				break;
			case ZoneTileDirection.Right:
				newRotation = Quaternion.Euler(0, 90, 0);
				break;
			case ZoneTileDirection.Up:
				newRotation = Quaternion.Euler(-90, 0, 0);
				break;
			case ZoneTileDirection.Down:
				newRotation = Quaternion.Euler(90, 180, 0);
				break;
			case ZoneTileDirection.Toward:
				newRotation = Quaternion.Euler(0, 180, 0);
				break;			
			case ZoneTileDirection.Away:
				newRotation = Quaternion.Euler(0, 0, 0);
				break;			
		}
		lastDirection = cDirection;
		cDirection = inDirection;
		
		rotateTowards = newRotation;
	}
	
	
	/// <summary>
	/// Moves along goalPath one axis at a time at 3 units per second, x before y. The clip is
	/// picked by surroundings: crawl in tunnels, hover with nothing solid below over a non-tunnel
	/// tile, hop otherwise.
	/// </summary>
	public void MoveToPoint() {
		if (!reachedGoal && goalPath != null) {
			bool didFly = false;
			if (currentElement.collisionType == TileCollisionType.Tunnel) {
				CrossFadeAnim("crawl_walk");
			} else if (!Physics.Raycast(transform.position, new Vector3(0, -1, 0), 0.6f)) {
				ZoneGridElement teleElement = zone.GetTileAtPosition(new Vector3(transform.position.x, transform.position.y - 1.0f, transform.position.z));
				if (teleElement == null || teleElement.collisionType != TileCollisionType.Tunnel) {
					CrossFadeAnim("hover_idle", 0.1f);
				
					if (cDirection == ZoneTileDirection.Down) {
						FaceDirection(ZoneTileDirection.Right);
					}
					didFly = true;
				} else {
					CrossFadeAnim("hop");
				}
			} else {
				CrossFadeAnim("hop");
			}
			
			
			// A step that would overshoot the node is snapped onto it.
			float movementStep = 3.0f * Time.deltaTime;
			
			bool at_destination = false;
			if (transform.position.x < currentNodeOnPathToGoal.position.x) {
				
				FaceDirection(ZoneTileDirection.Right);
				transform.position = new Vector3(transform.position.x + movementStep, transform.position.y, transform.position.z);
				
				if (transform.position.x > currentNodeOnPathToGoal.position.x) {
					transform.position = new Vector3(currentNodeOnPathToGoal.position.x, transform.position.y, transform.position.z);
					at_destination = true;
				}
			} else if (transform.position.x > currentNodeOnPathToGoal.position.x) {
				
				FaceDirection(ZoneTileDirection.Left);
				transform.position = new Vector3(transform.position.x - movementStep, transform.position.y, transform.position.z);
				
				if (transform.position.x < currentNodeOnPathToGoal.position.x) {
					transform.position = new Vector3(currentNodeOnPathToGoal.position.x, transform.position.y, transform.position.z);
					at_destination = true;
				}	
			} else if (transform.position.y * -1f < currentNodeOnPathToGoal.position.y) {
				
				// Hovering keeps its sideways facing while descending.
				if (!didFly) {
					FaceDirection(ZoneTileDirection.Down);
				}
				transform.position = new Vector3(transform.position.x, transform.position.y - movementStep, transform.position.z);
				
				if (transform.position.y * -1f > currentNodeOnPathToGoal.position.y) {
					transform.position = new Vector3(transform.position.x, currentNodeOnPathToGoal.position.y * -1f, transform.position.z);
					at_destination = true;
				}
			} else if (transform.position.y * -1f > currentNodeOnPathToGoal.position.y) {
				// Climbing faces up in tunnels and right elsewhere.
				if (currentElement.collisionType == TileCollisionType.Tunnel) {
					FaceDirection(ZoneTileDirection.Up);
				} else {
					FaceDirection(ZoneTileDirection.Right);
				}
				transform.position = new Vector3(transform.position.x, transform.position.y + movementStep, transform.position.z);
				
				if (transform.position.y * -1f < currentNodeOnPathToGoal.position.y) {
					transform.position = new Vector3(transform.position.x, currentNodeOnPathToGoal.position.y * -1f, transform.position.z);
					at_destination = true;
				}
			}
		}
		// Grid positions use -y, so the distance is measured in grid space. Within 0.1, the next
		// node becomes the target.
		if (Vector3.Distance(new Vector2(transform.position.x, transform.position.y * -1), currentNodeOnPathToGoal.position) <= 0.1f) {
			if (currentIndexOnPathToGoal < goalPath.Count - 1) {
				
				currentIndexOnPathToGoal += 1;
				currentNodeOnPathToGoal = goalPath[currentIndexOnPathToGoal];
				
				// The path stops early at a Filled tile and releases any dig claim.
				if (currentNodeOnPathToGoal.digState == DigStateEnum.Filled) {
					if (cDigTile != null) {
						cDigTile.isBeingWorkedOn = false;
						cDigTile = null;
					}
					reachedGoal = true;
				}
			} else {
				// At the last node the bunny snaps exactly onto it.
				transform.position = new Vector3(currentNodeOnPathToGoal.position.x, currentNodeOnPathToGoal.position.y * -1, transform.position.z);
				reachedGoal = true;
			}
		}
	}
	
	/// <summary>
	/// Saves the new position and clears the path, so the next wander searches again.
	/// </summary>
	public void MoveToPoint_Exit() {
		BunnyDataControl.instance.autoSave(this);	
		
		reachedGoal = false;
		goalPath = null;
	}
}
