/*
 * Runs the scripted first-play tutorial as a chain of named states registered on a SimpleState
 * base. Each state gets an enter query, an exit query, an execute step and optional enter and exit
 * handlers. Almost every state is keyed to a quest ID. Its enter query holds while that quest is
 * incomplete, and its execute step advances a private integer stage counter across calls by
 * watching popups, the camera, tiles and bunnies. Most exit queries then wait until the quest is
 * complete and the sequential popup queue is idle. Enter handlers record currentStateName and call
 * enterState, which locks HUD buttons and TutorialManager permissions before the state unlocks
 * only what its step needs; Finish_Enter unlocks everything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Uses editorName, RegisterState, currentStateTime and the Init override from the SimpleState
/// base. Several execute steps set currentStateTime back to zero to restart a wait measured from
/// that point.
/// </summary>
public class FSMTutorial : SimpleState
{
	/// <summary>
	/// Guards Init so a second call does not instantiate another pair of arrows or fetch the popups
	/// again.
	/// </summary>
	private bool inited;
	/// <summary>
	/// Each enter handler writes this before calling enterState, because
	/// togglePlantPatchesTouchable reads it to decide whether garden patches may be touched in the
	/// new step.
	/// </summary>
	private string currentStateName;
	/// <summary>
	/// Each exit handler copies currentStateName here. It stays an empty string from Init until the
	/// first exit runs; PortalBunny and FollowBunny_Enter read it.
	/// </summary>
	private string prevStateName;
	/// <summary>
	/// SimpleStateMachine on the same GameObject, fetched at the end of Init.
	/// </summary>
	private SimpleStateMachine stateMachine;

	// undergroundCamLoc used to be its own const vector3 value
	// but then we found out some devices have a 9:16 aspect ratio
	// (9:16 vs 3:4), so we need a slightly different camLoc.  So...
	// we're just gonna make it a variable so we can set it differently
	// if need be =D

	private Vector3 undergroundCamLoc;

	/// <summary>
	/// Tablet framing of the underground view. Init assigns it and then immediately overwrites it
	/// with the Phone4Series value.
	/// </summary>
	private Vector3 undergroundCamLocTablet = new Vector3(5.0f, -2.0f, -8.0f);
	/// <summary>
	/// Alternate phone framing; it is not assigned to undergroundCamLoc anywhere in this class.
	/// </summary>
	private Vector3 undergroundCamLocPhone = new Vector3(4.8f, -2.55f, -8.0f);
	/// <summary>
	/// The value Init leaves in undergroundCamLoc. DigDenBegin and DigAnotherRoom compare
	/// undergroundCamLoc against it to choose how the dig arrow is set up.
	/// </summary>
	private Vector3 undergroundCamLocPhone4Series = new Vector3(3.0f, -2.55f, -8.0f);
	/// <summary>
	/// Second underground framing used by DigAnotherRoom and PlaceTramp for the new room, assigned
	/// directly rather than through undergroundCamLoc.
	/// </summary>
	private Vector3 undergroundCam2LocPhone4Series = new Vector3(9.0f, -4.0f, -8.0f);
	/// <summary>
	/// HowToShop moves the camera here and waits until the camera's x/y position is within 0.1 of
	/// it before pointing at the store model.
	/// </summary>
	private Vector3 marketCamLoc = new Vector3(1.0f, 2.208496f, -5.598587f);
	/// <summary>
	/// Spot for the portal effects. ShowPortal plays both the portal and its burst here, while
	/// PortalBunny plays the burst at portalBurstEffectLoc, which differs only in z.
	/// </summary>
	private Vector3 portalEffectLoc = new Vector3(14.0f, 3.376758f, 0.779f);
	private Vector3 portalBurstEffectLoc = new Vector3(14.0f, 3.376758f, 0.0f);
	/// <summary>
	/// Target used by PortalCamera when the camera is not already under game control.
	/// </summary>
	private Vector3 portalCamLoc = new Vector3(14.0f, 1.0f, -3.5f);

	// Properties...

	public TutorialArrow arrow;
	public TutorialArrow arrow2;
	public bool finishedPortal = false;
	/// <summary>
	/// Set by StartTutorial. StartTutorial_EnterQuery returns its negation, so the start state
	/// qualifies only while this is false.
	/// </summary>
	public bool tutorialStarted = false;
	public GameObject portalObject;
	public GameObject portalBurstObject;
	/// <summary>
	/// Once true, ShowPortal returns at once, so the first bunny is spawned only one time.
	/// PortalBunny also sets it when it spawns the second bunny.
	/// </summary>
	public bool spawnedBunny = false;

	public Popup_Bunny_Card popupBunnyActions;
	public Popup_Bunny_Name popupBunnyName;
	/// <summary>
	/// First child of Zone.instance.bunniesGroup, captured in NameBunny_Enter. OutOfEnergy_Enter
	/// and FeedCarrot_Exit fetch it again only when it is still null.
	/// </summary>
	Transform transBunny;
	/// <summary>
	/// FSMBunny on transBunny, read for pathing in NameBunny and for energy in OutOfEnergy and
	/// FeedCarrot_Exit.
	/// </summary>
	FSMBunny fsmBunny;
	/// <summary>
	/// Each state keeps a counter like this one and tests it in a chain of if blocks, so several
	/// stages can advance in a single call. No code here resets these counters, so a state entered
	/// a second time resumes at its last stage.
	/// </summary>
	int nameBunnyStage = 0;

	int digBeginStage = 0;
	public Popup_ModeBar_Digging popupDigging;
	/// <summary>
	/// Tile coordinates that make up the first den. DigDenBegin reads index 15 to place the arrow
	/// anchor, so that path needs at least sixteen entries.
	/// </summary>
	public List<Vector2> initialDenTiles;
	/// <summary>
	/// Empty GameObject used as a 3D anchor the arrow can follow over a tile. It is created lazily
	/// and shared by DigDenBegin and DigAnotherRoom.
	/// </summary>
	GameObject tempDigGO;

	int outOfEnergyStage = 0;

	/// <summary>
	/// The garden patch that PlantCarrot, PickCarrot and PlantCarrot2 point at and whose state they
	/// read.
	/// </summary>
	public PlantPatch firstPatch;
	public Popup_ModeBar_Inventory popupInventory;
	public Popup_PlantPatch_Edit popupPlantPatch;
	/// <summary>
	/// PickCarrot and FinishBreeding hide or skip the arrow while this confirm dialog is shown, so
	/// the arrow does not sit over it.
	/// </summary>
	public Popup_YesNo_Dialog popupConfirmFinishWithStars;

	int feedCarrotStage = 0;

	int digEndStage = 0;

	int gemDigStage = 0;
	int gemCollectStage = 0;

	int portalBunnyStage = 0;
	int followBunnyStage = 0;
    /// <summary>
    /// Captured in FollowBunny_Enter from prevStateName, which PortalBunny_Exit has just set. It
    /// makes FollowBunny wait 4 seconds instead of 1 before its first dialog.
    /// </summary>
    bool prevStateWasPortalBunny = false;

	public Popup_Quest_Items popupQuestLog;
	public Popup_Tutorial_Dialog_No_Ok peckPopup;
	int questLogStage = 0;

	int howToShopStage = 0;
	/// <summary>
	/// World object the HowToShop arrow follows once the camera reaches marketCamLoc.
	/// </summary>
	public GameObject storeModel;
	public GameObject storeModelButton;
	public Popup_ModeBar_Paint popupModeBarPaint;
	public Popup_Store_Categories popupStoreCategories;
	public Popup_Store_Category popupStoreCategory;
	public Popup_Store_Buy_Item popupStoreBuyItem;

	int howToFindFurnInvStage = 0;

	Popup_Breed_Start popupBreedStart;
	int startBreedingStage = 0;

	Popup_Breeding popupBreeding;
	int finishBreedingStage = 0;

	int babyBunnyStage = 0;
	Popup_Bunny_Birth popupBirth;

	int getGiftFromPeckStage = 0;

	int digAnotherRoomStage = 0;
    /// <summary>
    /// Tiles DigAnotherRoom requires to be marked and then dug before it increments its quest. If
    /// the list is empty, both checks pass at once.
    /// </summary>
    public List<Vector2> digRoomTiles;

	int placeTrampStage = 0;
	int interactTrampStage = 0;

	/// <summary>
	/// Registers 25 states. The delegates are passed in the order enter query, exit query, execute,
	/// enter handler, exit handler, and a null leaves that slot empty.
	/// </summary>
	public override void RegisterStates()
	{
		// Name shown for this component by editor tooling of the base class.
		editorName = "FSMTutorial";

		#region Register State...
		// The only state with neither enter nor exit handler; its execute step just flips
		// tutorialStarted.
		RegisterState("StartTutorial",
			new Simple_Delegate_Query(StartTutorial_EnterQuery),
			new Simple_Delegate_Query(StartTutorial_ExitQuery),
			new Simple_Delegate_Execute(StartTutorial),
			null,
			null);

		RegisterState("ShowPortal",
			new Simple_Delegate_Query(ShowPortal_EnterQuery),
			new Simple_Delegate_Query(ShowPortal_ExitQuery),
			new Simple_Delegate_Execute(ShowPortal),
			new Simple_Delegate_Enter(ShowPortal_Enter),
			new Simple_Delegate_Exit(ShowPortal_Exit));

		RegisterState("NameBunny",
			new Simple_Delegate_Query(NameBunny_EnterQuery),
			new Simple_Delegate_Query(NameBunny_ExitQuery),
			new Simple_Delegate_Execute(NameBunny),
			new Simple_Delegate_Enter(NameBunny_Enter),
			new Simple_Delegate_Exit(NameBunny_Exit));

		RegisterState("DigDenBegin",
			new Simple_Delegate_Query(DigDenBegin_EnterQuery),
			new Simple_Delegate_Query(DigDenBegin_ExitQuery),
			new Simple_Delegate_Execute(DigDenBegin),
			new Simple_Delegate_Enter(DigDenBegin_Enter),
			new Simple_Delegate_Exit(DigDenBegin_Exit));

		RegisterState("OutOfEnergy",
			new Simple_Delegate_Query(OutOfEnergy_EnterQuery),
			new Simple_Delegate_Query(OutOfEnergy_ExitQuery),
			new Simple_Delegate_Execute(OutOfEnergy),
			new Simple_Delegate_Enter(OutOfEnergy_Enter),
			new Simple_Delegate_Exit(OutOfEnergy_Exit));

		RegisterState("PlantCarrot",
			new Simple_Delegate_Query(PlantCarrot_EnterQuery),
			new Simple_Delegate_Query(PlantCarrot_ExitQuery),
			new Simple_Delegate_Execute(PlantCarrot),
			new Simple_Delegate_Enter(PlantCarrot_Enter),
			new Simple_Delegate_Exit(PlantCarrot_Exit));

		RegisterState("PickCarrot",
			new Simple_Delegate_Query(PickCarrot_EnterQuery),
			new Simple_Delegate_Query(PickCarrot_ExitQuery),
			new Simple_Delegate_Execute(PickCarrot),
			new Simple_Delegate_Enter(PickCarrot_Enter),
			new Simple_Delegate_Exit(PickCarrot_Exit));

		RegisterState("FeedCarrot",
			new Simple_Delegate_Query(FeedCarrot_EnterQuery),
			new Simple_Delegate_Query(FeedCarrot_ExitQuery),
			new Simple_Delegate_Execute(FeedCarrot),
			new Simple_Delegate_Enter(FeedCarrot_Enter),
			new Simple_Delegate_Exit(FeedCarrot_Exit));

		RegisterState("DigDenEnd",
			new Simple_Delegate_Query(DigDenEnd_EnterQuery),
			new Simple_Delegate_Query(DigDenEnd_ExitQuery),
			new Simple_Delegate_Execute(DigDenEnd),
			new Simple_Delegate_Enter(DigDenEnd_Enter),
			new Simple_Delegate_Exit(DigDenEnd_Exit));

		RegisterState("InteractGemDig",
			new Simple_Delegate_Query(InteractGemDig_EnterQuery),
			new Simple_Delegate_Query(InteractGemDig_ExitQuery),
			new Simple_Delegate_Execute(InteractGemDig),
			new Simple_Delegate_Enter(InteractGemDig_Enter),
			new Simple_Delegate_Exit(InteractGemDig_Exit));

		RegisterState("GemCollect",
			new Simple_Delegate_Query(GemCollect_EnterQuery),
			new Simple_Delegate_Query(GemCollect_ExitQuery),
			new Simple_Delegate_Execute(GemCollect),
			new Simple_Delegate_Enter(GemCollect_Enter),
			new Simple_Delegate_Exit(GemCollect_Exit));

		RegisterState("PortalBunny",
			new Simple_Delegate_Query(PortalBunny_EnterQuery),
			new Simple_Delegate_Query(PortalBunny_ExitQuery),
			new Simple_Delegate_Execute(PortalBunny),
			new Simple_Delegate_Enter(PortalBunny_Enter),
			new Simple_Delegate_Exit(PortalBunny_Exit));

		RegisterState("FollowBunny",
			new Simple_Delegate_Query(FollowBunny_EnterQuery),
			new Simple_Delegate_Query(FollowBunny_ExitQuery),
			new Simple_Delegate_Execute(FollowBunny),
			new Simple_Delegate_Enter(FollowBunny_Enter),
			new Simple_Delegate_Exit(FollowBunny_Exit));

		RegisterState("QuestLog",
			new Simple_Delegate_Query(QuestLog_EnterQuery),
			new Simple_Delegate_Query(QuestLog_ExitQuery),
			new Simple_Delegate_Execute(QuestLog),
			new Simple_Delegate_Enter(QuestLog_Enter),
			new Simple_Delegate_Exit(QuestLog_Exit));

		RegisterState("PlantCarrot2",
			new Simple_Delegate_Query(PlantCarrot2_EnterQuery),
			new Simple_Delegate_Query(PlantCarrot2_ExitQuery),
			new Simple_Delegate_Execute(PlantCarrot2),
			new Simple_Delegate_Enter(PlantCarrot2_Enter),
			new Simple_Delegate_Exit(PlantCarrot2_Exit));

		RegisterState("HowToShop",
			new Simple_Delegate_Query(HowToShop_EnterQuery),
			new Simple_Delegate_Query(HowToShop_ExitQuery),
			new Simple_Delegate_Execute(HowToShop),
			new Simple_Delegate_Enter(HowToShop_Enter),
			new Simple_Delegate_Exit(HowToShop_Exit));

		RegisterState("FindFurnitureInventory",
			new Simple_Delegate_Query(FindFurnitureInventory_EnterQuery),
			new Simple_Delegate_Query(FindFurnitureInventory_ExitQuery),
			new Simple_Delegate_Execute(FindFurnitureInventory),
			new Simple_Delegate_Enter(FindFurnitureInventory_Enter),
			new Simple_Delegate_Exit(FindFurnitureInventory_Exit));

		RegisterState("StartBreeding",
			new Simple_Delegate_Query(StartBreeding_EnterQuery),
			new Simple_Delegate_Query(StartBreeding_ExitQuery),
			new Simple_Delegate_Execute(StartBreeding),
			new Simple_Delegate_Enter(StartBreeding_Enter),
			new Simple_Delegate_Exit(StartBreeding_Exit));

		RegisterState("FinishBreeding",
			new Simple_Delegate_Query(FinishBreeding_EnterQuery),
			new Simple_Delegate_Query(FinishBreeding_ExitQuery),
			new Simple_Delegate_Execute(FinishBreeding),
			new Simple_Delegate_Enter(FinishBreeding_Enter),
			new Simple_Delegate_Exit(FinishBreeding_Exit));

		RegisterState("BabyBunny",
			new Simple_Delegate_Query(BabyBunny_EnterQuery),
			new Simple_Delegate_Query(BabyBunny_ExitQuery),
			new Simple_Delegate_Execute(BabyBunny),
			new Simple_Delegate_Enter(BabyBunny_Enter),
			new Simple_Delegate_Exit(BabyBunny_Exit));

		RegisterState("GetGiftFromPeck",
			new Simple_Delegate_Query(GetGiftFromPeck_EnterQuery),
			new Simple_Delegate_Query(GetGiftFromPeck_ExitQuery),
			new Simple_Delegate_Execute(GetGiftFromPeck),
			new Simple_Delegate_Enter(GetGiftFromPeck_Enter),
			new Simple_Delegate_Exit(GetGiftFromPeck_Exit));

		RegisterState("DigAnotherRoom",
			new Simple_Delegate_Query(DigAnotherRoom_EnterQuery),
			new Simple_Delegate_Query(DigAnotherRoom_ExitQuery),
			new Simple_Delegate_Execute(DigAnotherRoom),
			new Simple_Delegate_Enter(DigAnotherRoom_Enter),
			new Simple_Delegate_Exit(DigAnotherRoom_Exit));

		RegisterState("PlaceTramp",
			new Simple_Delegate_Query(PlaceTramp_EnterQuery),
			new Simple_Delegate_Query(PlaceTramp_ExitQuery),
			new Simple_Delegate_Execute(PlaceTramp),
			new Simple_Delegate_Enter(PlaceTramp_Enter),
			new Simple_Delegate_Exit(PlaceTramp_Exit));

		RegisterState("InteractTramp",
			new Simple_Delegate_Query(InteractTramp_EnterQuery),
			new Simple_Delegate_Query(InteractTramp_ExitQuery),
			new Simple_Delegate_Execute(InteractTramp),
			new Simple_Delegate_Enter(InteractTramp_Enter),
			new Simple_Delegate_Exit(InteractTramp_Exit));

		// Has no queries and no execute step, only an enter handler that unlocks the game.
		RegisterState("Finish",
			null,
			null,
			null,
			new Simple_Delegate_Enter(Finish_Enter),
			null);

		#endregion
	}

	/// <summary>
	/// Does its work only on the first call; inGuid is not read here.
	/// </summary>
	public override void Init(int inGuid = -1)
	{
		if (!inited)
		{
			Debug.Log("FSMtutorial.Init()");
			inited = true;

            // The state name starts as StartTutorial so togglePlantPatchesTouchable has a value
            // before any enter handler runs.
            currentStateName = "StartTutorial";
			prevStateName = string.Empty;

			#region Get needed instances of HUD prefabs that are known about and exist in the scene...

			// Of the two assignments, the second one wins, so undergroundCamLoc always holds the
			// Phone4Series position after Init.
			undergroundCamLoc = undergroundCamLocTablet;
			undergroundCamLoc = undergroundCamLocPhone4Series;
			// Instantiate clones the template, so the tutorial drives its own arrow copies instead
			// of the shared templates.
			GameObject arrowPrefab1 = HUDManager.instance.GetTemplatePrefabWithName("TutorialArrow1");
            arrow = (Instantiate(arrowPrefab1) as GameObject).GetComponent<TutorialArrow>();

			GameObject arrowPrefab2 = HUDManager.instance.GetTemplatePrefabWithName("TutorialArrow2");
            arrow2 = (Instantiate(arrowPrefab2) as GameObject).GetComponent<TutorialArrow>();

			// The explicit casts throw InvalidCastException if a popup registered under one of
			// these names has another type, so the names and types must stay paired.
			popupBunnyActions = (Popup_Bunny_Card)HUDManager.instance.GetPopupPrefabWithName("Bunny_Card");
			popupBunnyName = (Popup_Bunny_Name)HUDManager.instance.GetPopupPrefabWithName("Bunny_Name");
			popupDigging = (Popup_ModeBar_Digging)HUDManager.instance.GetPopupPrefabWithName("ModeBar_Digging");
			popupModeBarPaint = (Popup_ModeBar_Paint)HUDManager.instance.GetPopupPrefabWithName("ModeBar_Paint");
			popupInventory = (Popup_ModeBar_Inventory)HUDManager.instance.GetPopupPrefabWithName("ModeBar_Seed");
			popupPlantPatch = (Popup_PlantPatch_Edit)HUDManager.instance.GetPopupPrefabWithName("Object_PlantPatch");
			popupConfirmFinishWithStars = (Popup_YesNo_Dialog)HUDManager.instance.GetPopupPrefabWithName("YesNo_Dialog");
			popupQuestLog = (Popup_Quest_Items)HUDManager.instance.GetPopupPrefabWithName("Quest_Log");
			peckPopup = (Popup_Tutorial_Dialog_No_Ok)HUDManager.instance.GetPopupPrefabWithName("Tutorial_Dialog_No_Ok");

			popupStoreCategories = (Popup_Store_Categories)HUDManager.instance.GetPopupPrefabWithName("Shop");
			popupStoreCategory = (Popup_Store_Category)HUDManager.instance.GetPopupPrefabWithName("ShopCategory");
			popupStoreBuyItem = (Popup_Store_Buy_Item)HUDManager.instance.GetPopupPrefabWithName("Store_Buy_Item");

			popupBreedStart = (Popup_Breed_Start)HUDManager.instance.GetPopupPrefabWithName("Object_BreedStart");
			popupBreeding = (Popup_Breeding)HUDManager.instance.GetPopupPrefabWithName("Object_Breeding");

			popupBirth = (Popup_Bunny_Birth)HUDManager.instance.GetPopupPrefabWithName("Bunny_Birth");

			#endregion

			// Looked up after the popups are cached; this is the last step of Init.
			stateMachine = GetComponent<SimpleStateMachine>();
		}
	}

	/// <summary>
	/// Every enter handler calls this first, then re-enables only the buttons and permissions its
	/// step needs. Anything a state enables must therefore come after this call.
	/// </summary>
	private void enterState()
	{
		// Four flags for the left button set and five for the right. All false blocks every HUD
		// button.
		HUDManager.instance.leftButtons.SetEnable(false, false, false, false);
		HUDManager.instance.rightButtons.SetEnable(false, false, false, false, false);

		// Depends on currentStateName already holding the new state's name.
		togglePlantPatchesTouchable();

		// Clears all four tutorial permissions. States such as QuestLog, GemCollect and
		// StartBreeding set back only the ones they need.
		MonoSingleton<TutorialManager>.instance.allowOpenStore = false;
		MonoSingleton<TutorialManager>.instance.allowBunnyCard = false;
		MonoSingleton<TutorialManager>.instance.allowUseDancefloor = false;
		MonoSingleton<TutorialManager>.instance.allowTouchFurniture = false;
	}

	/// <summary>
	/// Makes the garden patches touchable only in the listed state names and untouchable otherwise.
	/// It applies the result to every child of the plant patch group.
	/// </summary>
	private void togglePlantPatchesTouchable()
	{
		bool show = false;

		// Some names in this list are not registered in RegisterStates; for those cases no enter
		// handler here sets the name.
		switch (currentStateName)
		{
			case "PlantCarrot":
			case "PlantCarrot2":
			case "PickCarrot":
			case "PeckDisappear":
			case "HowToShop":
			case "FindFurnitureInventory":
			case "GetGiftFromPeck":
			case "FindGiftFromPeck":
			case "Finish":
				show = true;
				break;

			default:
				show = false;
				break;
		}

		// Children without a PlantPatch component are skipped rather than treated as errors.
		foreach (Transform child in Zone.instance.plantPatchesGroup)
		{
			PlantPatch patch = child.GetComponent<PlantPatch>();
			if (patch != null)
			{
				patch.SetTouchable(show);
			}
		}
	}

	/// <summary>
	/// Returns the child with the lowest world x, which is the leftmost button in a scroller. Given
	/// children at x = 3, -1 and 2, it returns the one at -1; on a tie the earlier child is kept.
	/// With no children it returns null.
	/// </summary>
	private Transform getSmallestXTrans(Transform transform)
	{
		Transform smallestX = null;

		foreach (Transform child in transform)
		{
			if (smallestX == null || child.position.x < smallestX.position.x)
			{
				smallestX = child;
			}
		}

		return smallestX;
	}

	#region Query...


	/// <summary>
	/// True only until StartTutorial has run once.
	/// </summary>
	private bool StartTutorial_EnterQuery()
	{
		return !tutorialStarted;
	}

	/// <summary>
	/// Lets the start state end as soon as any other state qualifies.
	/// </summary>
	private bool StartTutorial_ExitQuery()
	{
		return true;
	}

	#endregion

	#region Execute...

	private void StartTutorial()
	{
		if (!tutorialStarted)
		{
			tutorialStarted = true;
			Debug.Log("TUT Start() !");
		}
	}

	/////////////////////////////////////////////////////////////////
	/// ShowDialogBoxWithText()
	/////////////////////////////////////////////////////////////////
	public void ShowDialogBoxWithText(string inText, string inAnalyticURI, float inDelay = 0)
	{
		// Exact comparison: only a delay of exactly zero queues immediately, and any other value
		// goes through the coroutine. Items are queued in call order, so back-to-back calls show
		// one after another.
		if (inDelay == 0f)
		{
			MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(
				new SequentialPopupItem()
				{   seqType = SequentialPopupType.TutorialDialog,
					dialogText = inText,
					analyticURI = inAnalyticURI
				}, false);
		}
		else
		{
			// The coroutine runs on this component, so by Unity rules it stops if the GameObject
			// is deactivated or destroyed before the delay ends.
			this.StartCoroutine(DelayedShowDialogBoxWithText(inText, inAnalyticURI, inDelay));
		}
	}

	/// <summary>
	/// Waits inDelay seconds, then queues the same TutorialDialog item the immediate path would.
	/// </summary>
	private IEnumerator DelayedShowDialogBoxWithText(string inText, string inAnalyticURI, float inDelay)
	{
		yield return new WaitForSeconds(inDelay);

		MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(
			new SequentialPopupItem()
			{   seqType = SequentialPopupType.TutorialDialog,
				dialogText = inText,
				analyticURI = inAnalyticURI
			}, false);
	}

	/// <summary>
	/// Queues a dialog of the TutorialDialogNoOk type with text only and no analytics URI.
	/// </summary>
	public void ShowDialogBoxNoOkWithText(string inText)
	{
		MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(
			new SequentialPopupItem()
			{   seqType = SequentialPopupType.TutorialDialogNoOk,
				dialogText = inText
			}, false);
	}

	/////////////////////////////////////////////////////////////////
	/// Some Bool Query Functions...
	/////////////////////////////////////////////////////////////////

	private bool SequentialQueueIsEmpty_Query()
	{
		// The states treat an inactive popup manager as "every queued dialog has been dismissed"
		// and poll this before moving on.
		return MonoSingleton<SequentialPopupManager>.instance.IsInactive();
	}
	/// <summary>
	/// Most exit queries use this, so a state does not end while the dialog it just queued is still
	/// on screen.
	/// </summary>
	private bool IsQuestCompleteAndSequentialQueueEmpty(string inQuestID)
	{
		return SequentialQueueIsEmpty_Query()
			&& MonoSingleton<QuestData>.instance.IsQuestComplete(inQuestID);
	}

	/// <summary>
	/// Plain negation of the quest check.
	/// </summary>
	private bool IsQuestIncomplete(string inQuestID)
	{
		return !MonoSingleton<QuestData>.instance.IsQuestComplete(inQuestID);
	}

	/// <summary>
	/// Performs the same test as IsQuestIncomplete; only quest completion decides the result. Most
	/// enter queries call it.
	/// </summary>
	private bool IsQuestIncompleteAndHasntRun(string inQuestID)
	{
		return !MonoSingleton<QuestData>.instance.IsQuestComplete(inQuestID);
	}


	/// <summary>
	/// Returns the first piece of furniture that has a DanceFloor component. If none exists it logs
	/// an error and returns null, and every caller checks for null.
	/// </summary>
	private DanceFloor GetDanceFloor()
	{
		DanceFloor floor = null;
		foreach (Transform child in Zone.instance.furnitureGroup)
		{
			floor = child.GetComponent<DanceFloor>();
			if (floor != null)
			{
				return floor;
			}
		}
		// Reached only when no furniture child has a DanceFloor.
		Debug.LogError("OH NO THERE'S NO DANCE FLOOR IN TUTORIAL");
		return null;
	}

	private Egg GetEgg()
	{
		Egg egg = null;
		foreach (Transform child in Zone.instance.furnitureGroup)
		{
			egg = child.GetComponent<Egg>();
			if (egg != null)
			{
				return egg;
			}
		}
		return null;
	}

	/// <summary>
	/// Picks furniture by item definition ID and returns the first match, or null when none
	/// matches.
	/// </summary>
	private Furniture GetMiniTramp()
	{
		Furniture tramp = null;
		foreach (Transform child in Zone.instance.furnitureGroup)
		{
			tramp = child.GetComponent<Furniture>();
			if (tramp.itemDef.defID == "0x512bd78f001c024f")
			{
				return tramp;
			}
		}
		return null;
	}

	/// <summary>
	/// Applies the flag to every bunny that has an FSMBunny component. Most enter handlers pass
	/// false so bunnies stay where the tutorial sent them.
	/// </summary>
	private void SetWandering(bool inWander) 
	{
		foreach (Transform child in Zone.instance.bunniesGroup)
		{
			FSMBunny bunny = child.GetComponent<FSMBunny>();
			if (bunny != null)
			{
				bunny.allowWandering = inWander;
			}
		}
	}

    /// <summary>
    /// Sets allowOnTopLevel the same way for every FSMBunny.
    /// </summary>
    private void SetAllowOnTopLevel(bool allowOnTop) 
	{
		foreach (Transform child in Zone.instance.bunniesGroup) 
		{
			FSMBunny bunny = child.GetComponent<FSMBunny>();
			if (bunny != null)
			{
				bunny.allowOnTopLevel = allowOnTop;
			}
		}
	}
     	
	/// <summary>
	/// Does nothing while the underground camera is already game controlled. Callers that need to
	/// override an earlier target, such as PlantCarrot_Enter and PortalBunny, call
	/// ReleaseGameControl first.
	/// </summary>
	private void PortalCamera(bool inInstantSnap = false)
	{
		if (MonoSingletonNoCreate<Camera_Underground>.instance.gameControlled)
		{
			return;
		}
		// inInstantSnap is passed as the second argument; only ShowPortal_Enter passes true.
		MonoSingletonNoCreate<Camera_Underground>.instance.SetGameControlledPosition(portalCamLoc, inInstantSnap, false, 1.0f, false);
	}

	/// <summary>
	/// Unlike PortalCamera, this overrides any current game control. It frames the camera 2.5 units
	/// above the floor: a floor at (6, -5) gives (6, -2.5, -7.5).
	/// </summary>
	private void DanceFloorCamera()
	{
		DanceFloor floor = GetDanceFloor();
		if (floor != null)
		{
			Vector3 newLoc = new Vector3(floor.transform.position.x, floor.transform.position.y + 2.5f, -7.5f);
			MonoSingletonNoCreate<Camera_Underground>.instance.SetGameControlledPosition(newLoc, false, false, 1.0f, false);
		}
	}

	/// <summary>
	/// Same framing as DanceFloorCamera but with z at -5.5 instead of -7.5. A tramp at (10, -4)
	/// gives (10, -1.5, -5.5). It does nothing when no tramp is found.
	/// </summary>
	private void MiniTrampCamera() 
	{
		Furniture tramp = GetMiniTramp();
		if (tramp != null) 
		{
			Vector3 newLoc = new Vector3(tramp.transform.position.x, tramp.transform.position.y + 2.5f, -5.5f);
			MonoSingletonNoCreate<Camera_Underground>.instance.SetGameControlledPosition(newLoc, false, false, 1.0f, false);
		}
	}

	/////////////////////////////////////////////////////////////////
	/// ShowPortal
	/////////////////////////////////////////////////////////////////
	public bool ShowPortal_EnterQuery()
	{
		// Each state's enter query names the quest it is waiting to complete.
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02b9");
	}

	public bool ShowPortal_ExitQuery()
	{
		// Ends after 8 seconds no matter what; the bunny has already been spawned at 3 seconds.
		return currentStateTime >= 8.0f;
	}

	public void ShowPortal_Enter()
	{
		// Marks the start of the tutorial for analytics; Finish_Enter tracks the matching end
		// event.
		AnalyticsControl.trackEvent("/tutorial#start");

		// Stars are set to 11, not added, replacing any earlier balance. The log call records 11
		// as the amount and the new balance.
		int starGift = 11;
		PlayerData.instance.stars = starGift;
		LoggingControl.logCurrencyAction(LogCurrencyType.Stars, starGift, PlayerData.instance.stars, LogCurrencySourceType.Tutorial, LogCurrencySourceId.None, "-1");

		currentStateName = "ShowPortal";
		enterState();

		AudioManager.PlaySound("Portal");

		// Snaps the camera at once instead of moving it, so the portal is in view when the effect
		// begins.
		PortalCamera(true);

		MonoSingleton<FXManager>.instance.CreateDroppedEffect("Portal", 0.0f, 5.0f, 4.0f, portalEffectLoc, Quaternion.identity);
	}

	public void ShowPortal()
	{
		// Keeps later calls from spawning another bunny during the 8 seconds the state lasts.
		if (spawnedBunny == true)
		{
			return;
		}

		// Three seconds after entry the burst plays and the first bunny appears at tile (14, -4)
		// with experience 1000 and energy 9.
		if (currentStateTime >= 3.0f)
		{
			spawnedBunny = true;

			MonoSingleton<FXManager>.instance.CreateDroppedEffect("Portal_Burst", 0.0f, 0.5f, 3.0f, portalEffectLoc, Quaternion.identity);

			MonoSingleton<BunnySpawner>.instance.SpawnBunny(new BunnySpawnProps()
			{
				guid = MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("normal"),
				tilePos = new Vector2(14.0f, -4.0f),
				bunnyDefID = "0x512bd78f001c002b", // Peck
				experience = 1000,
				energy = 9.0f
			});

			// Called after the spawn so the new bunny also has wandering turned off.
			SetWandering(false);

			// Incrementing this quest is what makes ShowPortal_EnterQuery false once the quest
			// reports complete.
			MonoSingleton<QuestData>.instance.IncrementSingleQuestWithID("0x512bd78f001c02b9", 1, -1);
		}
	}

	public void ShowPortal_Exit()
	{
		// Every exit handler copies the state name this way.
		prevStateName = currentStateName;
	}

	/////////////////////////////////////////////////////////////////
	/// NameBunny
	/////////////////////////////////////////////////////////////////
	public bool NameBunny_EnterQuery()
	{
		// Stays eligible until the naming quest completes.
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02ba");
	}

	public void NameBunny_Enter()
	{
		currentStateName = "NameBunny";
		enterState();

		SetWandering(false);
		PortalCamera();

		// Requires at least one bunny: GetChild(0) throws when bunniesGroup is empty.
		transBunny = Zone.instance.bunniesGroup.GetChild(0);
		fsmBunny = transBunny.GetComponent<FSMBunny>();
	}

	public void NameBunny()
	{
		if (nameBunnyStage == 0)
		{
			List<ZoneGridElement> goalPath = new List<ZoneGridElement>();
			// The y position is negated because world y runs downward while grid rows count up,
			// and the int casts truncate toward zero. A bunny at (14.3, -4.6) searches from (14,
			// 4) to (13, 0).
			goalPath = Zone.instance.AStarSearch((int)fsmBunny.transform.position.x, -1 * (int)fsmBunny.transform.position.y, 13, 0);

			// The path is set before the bunny's own machine is switched to "Move To Point", which
			// then follows it.
			fsmBunny.goalPath = goalPath;

            SimpleStateMachine fsm = fsmBunny.GetComponent<SimpleStateMachine>();
            fsm.SetState("Move To Point");

			// Restarts the timer so the 1 second wait in stage 1 counts from when the walk began.
			currentStateTime = 0.0f;
			nameBunnyStage++;
		}

		// Both dialogs are queued together and appear in order.
		if (nameBunnyStage == 1 && currentStateTime > 1.0f)
		{
			ShowDialogBoxWithText("WOW! I can't believe you guys fell for that! That's the oldest Phantom trick in the book! Ha ha! ...ok, I fell for it once too.", "/tutorial#Wow");
			ShowDialogBoxWithText("Anyway, I'm Peck, and I've been fighting those Phantoms for years!  What's your name?", "/tutorial#ImPeck");
 			nameBunnyStage = 2;
		}

		if (nameBunnyStage == 2)
		{
			// Set on every call in this stage because enterState cleared it when the state was
			// entered.
			MonoSingleton<TutorialManager>.instance.allowBunnyCard = true;

			if (SequentialQueueIsEmpty_Query())
			{
				// Reconfigures the arrow only when it is not already on the bunny, so it is not
				// reset every call. Once the queue is empty the stage advances either way.
				if (arrow.follow3DTransform != transBunny)
				{
					arrow.SetRedSkin();
					arrow.direction = ZoneTileDirection.Left;
					arrow.offset = new Vector3(0.435f, -0.7f);
					arrow.follow2DTransform = null;
					arrow.follow3DTransform = transBunny;
					arrow.SetText("Tap your rabbit to open its Bunny Card!");
					arrow.gameObject.SetActiveRecursively(true);
				}
    			nameBunnyStage++;
			}
		}

		// Waits for the bunny card to open, then moves the arrow to its rename button.
		if (nameBunnyStage == 3 && popupBunnyActions.shown == true)
		{
			// Show Arrow pointing to rename
			if (arrow.follow2DTransform != popupBunnyActions.buttonNameEdit.transform)
			{
                arrow.SetRedSkin();
                arrow.direction = ZoneTileDirection.Left;
				arrow.offset = new Vector3(72.0f, 0.0f);
				arrow.follow2DTransform = popupBunnyActions.buttonNameEdit.transform;
				arrow.follow3DTransform = null;
				arrow.SetText("Tap here to change this rabbit's name!");
				arrow.gameObject.SetActiveRecursively(true);
			}

			nameBunnyStage++;
		}

		// Both checks run in the same call. If the name popup is up while the card is closed, the
		// stage still drops back to 2 and the arrow returns to the bunny.
		if (nameBunnyStage == 4)
		{
			if (popupBunnyName.shown == true)
			{
				// Hide Arrow
				arrow.gameObject.SetActiveRecursively(false);

			    nameBunnyStage++;
			}

			// Closing the card without opening the name popup sends the flow back to pointing at
			// the bunny.
			if (popupBunnyActions.shown != true)
			{
				nameBunnyStage = 2;
			}
		}
	}

	public bool NameBunny_ExitQuery()
	{
		return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02ba");
	}

	public void NameBunny_Exit()
	{
		// This is the quest Finish_Enter increments. Once it is complete, the exit only hides both
		// arrows and skips the dialogs.
		if (MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02d5") == true)
		{
			arrow.gameObject.SetActiveRecursively(false);
			arrow2.gameObject.SetActiveRecursively(false);

			return;
		}

		// Clears the selection so the bunny card does not stay open over the next step.
		Zone.instance.SelectTouchable(null);
		
		ShowDialogBoxWithText("Nice name.  Well, welcome to... wherever this is.  I don't know where the Phantoms zapped you off to, but I'll help you as much as I can.", "/tutorial#NiceName");
		ShowDialogBoxWithText("You're a long way away from home, though.  You're going to have to learn some good old fashioned rabbiting skills!  First thing's first -- you need to get your paws dirty and learn how to dig.", "/tutorial#LongWayFromHome");

		// Set after the dialogs are queued; DigDenBegin waits for those dialogs to clear in stage
		// 0.
		Zone.instance.selectedBunny = null;

		prevStateName = currentStateName;
	}

	/////////////////////////////////////////////////////////////////
	/// DigDenBegin
	/////////////////////////////////////////////////////////////////
	public bool DigDenBegin_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02bb");
	}

	public void DigDenBegin_Enter()
	{
		// Kept false for the whole state and set back to true by DigDenBegin_Exit.
		MonoSingleton<TutorialManager>.instance.saveMarkedTiles = false;

		currentStateName = "DigDenBegin";
		enterState();

		SetWandering(false);
        SetAllowOnTopLevel(false);

		// Stays true only if every den tile is already tagged for digging or rough dug. In that
		// case the walkthrough is skipped by jumping to stage 8. An empty tile list also leaves it
		// true.
		bool showDigging = true;
		foreach (Vector2 point in initialDenTiles)
		{
			// A tile fails only when it is neither tagged for digging nor in the Rough dig state.
			if (Zone.instance.GetTile((int)point.x, (int)point.y).tag_Dig == false && 
			    Zone.instance.GetTile((int)point.x, (int)point.y).digState != DigStateEnum.Rough)
			{
				showDigging = false;
				break;
			}
		}

		if (showDigging)
		{
			MonoSingletonNoCreate<Camera_Underground>.instance.SetGameControlledPosition(undergroundCamLoc, false, false, 1.0f, false);
			// Stage 8 increments the quest on the next execute call, so an already-marked den
			// finishes this state at once.
			digBeginStage = 8;
		}
	}

	public void DigDenBegin()
	{

		// Waits for the dialogs queued by NameBunny_Exit to be dismissed.
		if (digBeginStage == 0)
		{
			if (SequentialQueueIsEmpty_Query())
			{
				digBeginStage = 1;
			}
		}

		if (digBeginStage == 1)
		{
			// Sent once. Stage 2 then polls the camera until it arrives.
			MonoSingletonNoCreate<Camera_Underground>.instance.SetGameControlledPosition(undergroundCamLoc, false, false, 1.0f, false);
			digBeginStage = 2;
		}

		// Vector2.Distance drops z through the implicit Vector3-to-Vector2 conversion, so only x
		// and y must be within 0.1.
		if (digBeginStage == 2 && Vector2.Distance(MonoSingletonNoCreate<Camera_Underground>.instance.parentTransform.position, undergroundCamLoc) < 0.1)
		{
			ShowDialogBoxWithText("You'll need a place to live, so let's start with a basic burrow.", "/tutorial#NeedPlaceToLive");
			digBeginStage = 3;
		}

		if (digBeginStage == 3)
		{
			if (SequentialQueueIsEmpty_Query())
			{
				digBeginStage = 4;
			}
		}

		// Until the dig mode bar opens, only the third right-side flag is true; the arrow also
		// points at digBtn.
		if (digBeginStage == 4)
		{
			if (popupDigging.shown == false)
			{
				HUDManager.instance.leftButtons.SetEnable(false, false, false, false);
				HUDManager.instance.rightButtons.SetEnable(false, false, true, false, false);

				// Skips setup when the arrow already targets the dig button, so the arrow is not
				// reset every call.
				if (arrow.follow2DTransform != HUDManager.instance.rightButtons.digBtn.transform)
				{
					arrow.SetRedSkin();
					arrow.direction = ZoneTileDirection.Right;
					arrow.offset = new Vector3(-92.0f, 0.0f);
					arrow.follow2DTransform = HUDManager.instance.rightButtons.digBtn.transform;
					arrow.follow3DTransform = null;
					arrow.SetText("Start by tapping this Shovel button.");
					arrow.gameObject.SetActiveRecursively(true);
				}
			}
			else
			{
				// The mode bar has opened, so the arrow is cleared before the instructions are
				// queued.
				arrow.follow2DTransform = null;
				arrow.gameObject.SetActiveRecursively(false);
				
				digBeginStage = 5;
			}
		}

		// Go and Cancel are disabled so the player can neither dig early nor leave the mode bar
		// while reading.
		if (digBeginStage == 5)
		{
			ShowDialogBoxWithText("Now you just tap the squares where you want to dig, then press DIG.  Nothing to it.  Here, I've marked out an area to get you started.", "/tutorial#TapSquares");
			
			popupDigging.buttonGo.Disable();
			popupDigging.buttonCancel.Disable();
			
			digBeginStage = 6;
		}

		// Waits for the dialog, restarts the 8 second arrow timer and disables every right-side
		// button.
		if (digBeginStage == 6)
		{
			if (SequentialQueueIsEmpty_Query())
			{
				digBeginStage = 7;
				currentStateTime = 0.0f;
				HUDManager.instance.rightButtons.SetEnable(false, false, false, false, false);
			}
		}

		// Closing the dig mode bar ends the walkthrough: the dig button is disabled, the active
		// popup is cleared and the stage moves to the quest increment.
		if (digBeginStage == 7)
		{
			if (popupDigging.shown == false)
			{
				currentStateTime = 0.0f;

				arrow.gameObject.SetActiveRecursively(false);
				
				// Disables the button only if it is not already disabled.
				if (HUDManager.instance.rightButtons.digBtn.disabled == false)
				{
					HUDManager.instance.rightButtons.digBtn.Disable();
				}

				HUDManager.instance.ClearActivePopup(true);

				digBeginStage = 8;
			}
			else
			{
				// check for enough tiled dug
				bool enough = true;
				// Uses the same marked-or-rough test as DigDenBegin_Enter, re-run on every call
				// while the mode bar is open.
				foreach (Vector2 point in initialDenTiles)
				{
					if (Zone.instance.GetTile((int)point.x, (int)point.y).tag_Dig == false && 
					    Zone.instance.GetTile((int)point.x, (int)point.y).digState != DigStateEnum.Rough)
					{
						enough = false;
						break;
					}
				}
				
				// Go is toggled only when its state disagrees with the tile check, so Enable,
				// ShowInTutorial and Disable are not repeated every call.
				if (enough && popupDigging.buttonGo.disabled)
				{
					popupDigging.buttonGo.Enable();
					popupDigging.ShowInTutorial();
				}
				else if (enough == false && popupDigging.buttonGo.disabled == false) 
				{
					popupDigging.buttonGo.Disable();
				}

				// show tutorial arrow pointing to selected tiles until time to start
				if (tempDigGO == null) {
					// The anchor sits on den tile 15, with y negated back to world space. It is
					// created once and then reused by DigAnotherRoom.
					ZoneGridElement Zge = Zone.instance.GetTile((int)initialDenTiles[15].x, (int)initialDenTiles[15].y);
					tempDigGO = new GameObject();
					tempDigGO.transform.position = new Vector3(Zge.position.x, Zge.position.y*-1, 0);
				}

				// After 8 seconds with the mode bar still open, the arrow is aimed at the anchor
				// unless it already follows it.
				if (currentStateTime >= 8f && arrow.follow3DTransform != tempDigGO.transform)
				{
					// With the Phone4Series framing that Init selects, only the follow target
					// changes; the arrow's skin, text and visibility stay as they were.
					if (undergroundCamLoc == undergroundCamLocPhone4Series)
					{
						arrow.follow3DTransform = tempDigGO.transform;
					} else {
						arrow.SetRedSkin();
						arrow.direction = ZoneTileDirection.Left;
						Vector3 arrowPositionOffset = new Vector3(1.4f, 0.0f);
						arrow.offset = arrowPositionOffset;
						arrow.follow2DTransform = null;
						arrow.follow3DTransform = tempDigGO.transform;
						arrow.SetText("Tap all the squares, then press the DIG button.");
						arrow.gameObject.SetActiveRecursively(true);
					}
				}
			}
		}

		// Runs once: the increment is followed by stage 9, which no block handles.
		if (digBeginStage == 8)
		{
			// The exit query also needs the popup queue to be idle before DigDenBegin ends.
			MonoSingleton<QuestData>.instance.IncrementSingleQuestWithID("0x512bd78f001c02bb", 1, -1);
			digBeginStage++;
		}
	}

	public bool DigDenBegin_ExitQuery()
	{
		return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02bb");
	}

	public void DigDenBegin_Exit()
	{
		// Restores the flag that DigDenBegin_Enter cleared.
		MonoSingleton<TutorialManager>.instance.saveMarkedTiles = true;

		prevStateName = currentStateName;
	}

	/////////////////////////////////////////////////////////////////
	/// Out of Energy
	/////////////////////////////////////////////////////////////////
	public bool OutOfEnergy_EnterQuery()
	{
		// The OutOfEnergy state is entered on its quest alone; the energy drop is checked later,
		// in the execute step.
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02bc");
	}

	public void OutOfEnergy_Enter()
	{
		currentStateName = "OutOfEnergy";
		enterState();

		SetWandering(false);
        SetAllowOnTopLevel(false);

		// Fetched again here in case this state is reached without NameBunny_Enter having run, for
		// example after resuming mid-tutorial.
		if (transBunny == null)
		{
			transBunny = Zone.instance.bunniesGroup.GetChild(0);
		}
		if (fsmBunny == null)
		{
			fsmBunny = transBunny.GetComponent<FSMBunny>();
		}
	}

	public void OutOfEnergy()
	{
		// Fires once the bunny's energy falls below 1 and moves to stage 1, which no block
		// handles, so it runs only once.
		if (outOfEnergyStage == 0 && fsmBunny.energy < 1)
		{
			// DigDenBegin disabled Cancel. It is re-enabled here so the player can leave the dig
			// mode bar to go and find food.
			popupDigging.buttonCancel.Enable();
			ShowDialogBoxWithText("Looks like you're all tuckered out!  Not used to manual labor, huh?  You just need some food to get your strength back.", "/tutorial#TuckeredOut");
			MonoSingleton<QuestData>.instance.IncrementSingleQuestWithID("0x512bd78f001c02bc", 1, -1);

			outOfEnergyStage = 1;
		}
	}

	public bool OutOfEnergy_ExitQuery()
	{
		// The state ends only after the tuckered-out dialog has been dismissed.
		return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02bc");
	}

	public void OutOfEnergy_Exit()
	{
		prevStateName = currentStateName;
	}

	/////////////////////////////////////////////////////////////////
	/// Plant Carrot
	/////////////////////////////////////////////////////////////////
	public bool PlantCarrot_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02bd");
	}

	public void PlantCarrot_Enter()
	{
		currentStateName = "PlantCarrot";
		enterState();

		SetWandering(false);
		SetAllowOnTopLevel(false);
		// Releases game control first, because PortalCamera does nothing while the camera is
		// already game controlled.
		MonoSingletonNoCreate<Camera_Underground>.instance.ReleaseGameControl();
		PortalCamera();

		// Queued on entry. The execute step holds all guidance until this dialog clears.
		ShowDialogBoxWithText("Out here you're going to have to grow your own food.  I'll start you out with some seeds.", "/tutorial#GrownOwnFood");
	}

	public void PlantCarrot()
	{
		// No arrow work at all happens while any dialog is queued or showing.
		if (SequentialQueueIsEmpty_Query())
		{
			// Guidance applies only while the patch is empty. Once seeds are planted, the arrow
			// keeps whatever target it last had.
			if (firstPatch.state == PlantPatchCurrentState.Clear)
			{
				// Show Seed Inventory
				if (popupInventory.shown == false)
				{
					// Also re-shows the arrow when it is inactive, not only when it targets
					// something else.
					if (arrow.follow3DTransform != firstPatch.transform || arrow.gameObject.activeSelf == false)
					{
						arrow.SetRedSkin();
						arrow.direction = ZoneTileDirection.Down;
						arrow.offset = new Vector3(0.0f, 1.5f);
						arrow.follow2DTransform = null;
						arrow.follow3DTransform = firstPatch.transform;
						arrow.SetText("Tap here to open the Seeds menu.");
						arrow.gameObject.SetActiveRecursively(true);
					}
				}
				else if (popupInventory.shown == true && popupInventory.managerOption == "SeedPacket")
				{
					// The leftmost seed button is taken to be the carrot seeds. If the inventory
					// is open in another mode, neither branch runs and the arrow is left
					// unchanged.
					Transform smallestX = getSmallestXTrans(popupInventory.scroller.buttonsGroup);
					if (arrow.follow2DTransform != smallestX)
					{
						arrow.SetRedSkin();
						arrow.direction = ZoneTileDirection.Left;
						arrow.offset = new Vector3(105.0f, 0.0f);
						arrow.follow2DTransform = smallestX;
						arrow.follow3DTransform = null;
						arrow.SetText("Drag the carrot seeds to the empty garden patch.");
						arrow.gameObject.SetActiveRecursively(true);
					}
				}
			}
		}
	}

	public bool PlantCarrot_ExitQuery()
	{
		return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02bd");
	}

	public void PlantCarrot_Exit()
	{
		// Hides the seed inventory and the arrow before queuing the next dialog. PickCarrot's
		// execute step waits for that dialog.
		popupInventory.Hide();

		arrow.gameObject.SetActiveRecursively(false);

		prevStateName = currentStateName;

		// Queued at exit, so it is still pending when PickCarrot enters.
		ShowDialogBoxWithText("These carrots will grow fast and give you plenty of energy!", "/tutorial#SpecialSeeds");
	}

	/////////////////////////////////////////////////////////////////
	/// Pick Carrot
	/////////////////////////////////////////////////////////////////
	public bool PickCarrot_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02be");
	}

	public void PickCarrot_Enter()
	{
		currentStateName = "PickCarrot";
		enterState();

		SetWandering(false);
		SetAllowOnTopLevel(false);
		PortalCamera();

		// Growth stays paused until the player selects the patch; the execute step then unpauses
		// it.
		firstPatch.paused = true;
		// Sets the patch's growth time to 60 on entry.
		firstPatch.growthTime = 60;
	}

	public void PickCarrot()
	{
		if (SequentialQueueIsEmpty_Query())
		{
			// With no patch selected, the arrow points at the patch, and its text depends on
			// whether the plant is still growing.
			if (Zone.instance.selectedPlantPatch == null)
			{
				// Re-shows the arrow when it has been hidden even if it already targets the patch.
				if (arrow.follow3DTransform != firstPatch.transform || arrow.active == false)
				{
					arrow.SetRedSkin();
					arrow.direction = ZoneTileDirection.Down;
					arrow.offset = new Vector3(0.0f, 2.0f);
					arrow.follow2DTransform = null;
					arrow.follow3DTransform = firstPatch.transform;
					
					// Any state other than GrowingPlant is treated as ready to harvest.
					if (firstPatch.state == PlantPatchCurrentState.GrowingPlant)
					{
						arrow.SetText("Tap here to check on your carrots!");
					}
					else
					{
						arrow.SetText("They're ready!  Tap here to harvest your carrots.");
					}
					
					arrow.gameObject.SetActiveRecursively(true);
				}
			}
			else
			{
				// Selecting the patch is what resumes growth.
				if (firstPatch.paused)
				{
					firstPatch.paused = false;
				}

				// The 11 stars granted in ShowPortal_Enter normally cover this branch. With no
				// stars, the arrow explains the timer instead of the Finish Now button.
				if (PlayerData.instance.stars >= 1)
				{
					// If in mid pop up
					if (popupConfirmFinishWithStars.shown == false && arrow.follow2DTransform != popupPlantPatch.buttonFinishNow.transform)
					{
						arrow.SetRedSkin();
						arrow.direction = ZoneTileDirection.Right;
						arrow.offset = new Vector3(-125.0f, 0.0f);
						arrow.follow2DTransform = popupPlantPatch.buttonFinishNow.transform;
						arrow.follow3DTransform = null;
						arrow.SetText("You can use Stars to grow food instantly.");
						arrow.gameObject.SetActiveRecursively(true);
					}
				}
				else
				{
					// Reached only when the player has no stars, pointing at the time-left label.
					if (arrow.follow2DTransform != popupPlantPatch.labelTimeLeft.transform)
					{
						arrow.SetRedSkin();
						arrow.direction = ZoneTileDirection.Right;
						arrow.offset = new Vector3(-100.0f, 0.0f);
						arrow.follow2DTransform = popupPlantPatch.labelTimeLeft.transform;
						arrow.follow3DTransform = null;
						arrow.SetText("Harvest your crop before time expires!");
						arrow.gameObject.SetActiveRecursively(true);
					}
				}
			}
		}
		// When a pop up shows up hide arrow
		else if (popupConfirmFinishWithStars.shown && arrow.follow2DTransform == popupPlantPatch.buttonFinishNow.transform)
		{
			// The confirm dialog keeps the popup queue busy, so this branch hides the arrow that
			// was aimed at the Finish Now button.
			arrow.follow2DTransform = null;
			arrow.gameObject.SetActiveRecursively(false);
		}
	}

	public bool PickCarrot_ExitQuery()
	{
		return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02be");
	}

	public void PickCarrot_Exit()
	{
		arrow.gameObject.SetActiveRecursively(false);

		prevStateName = currentStateName;
	}

	/////////////////////////////////////////////////////////////////
	/// Feed Carrot
	/////////////////////////////////////////////////////////////////
	public bool FeedCarrot_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02bf");
	}

	public void FeedCarrot_Enter()
	{
		currentStateName = "FeedCarrot";
		enterState();

		// After enterState cleared everything, only the first right-side button is enabled.
		HUDManager.instance.rightButtons.SetEnable(true, false, false, false, false);

		SetWandering(false);
		SetAllowOnTopLevel(false);
	}

	public void FeedCarrot()
	{
		if (feedCarrotStage == 0)
		{
			// Sent once; the camera move runs on its own while stage 1 guides the inventory.
			MonoSingletonNoCreate<Camera_Underground>.instance.SetGameControlledPosition(undergroundCamLoc, false, false, 1.0f, false);
			feedCarrotStage = 1;
		}

		if (feedCarrotStage == 1)
		{
			// Show pointer to inventory button, until it is up
			
			if (popupInventory.shown == false || (popupInventory.shown == true && popupInventory.managerOption != "Plant") )
			{
				// The arrow stays on the food button while the inventory is closed or open in a
				// mode other than "Plant".
				if (arrow.follow2DTransform != HUDManager.instance.rightButtons.foodBtn.transform)
				{
					arrow.SetRedSkin();
					arrow.direction = ZoneTileDirection.Right;
					arrow.offset = new Vector3(-92.0f, 0.0f);
					arrow.follow2DTransform = HUDManager.instance.rightButtons.foodBtn.transform;
					arrow.follow3DTransform = null;
					arrow.SetText("Here's where you'll find the carrots you just picked.");
					arrow.gameObject.SetActiveRecursively(true);
				}
			}
			// Show pointer to veggie inventory
			else if (popupInventory.shown == true && popupInventory.managerOption == "Plant")
			{
				// In the "Plant" view the leftmost item is taken to be the carrots; the offset is
				// 115 here against 105 for seeds.
				Transform smallestX = getSmallestXTrans(popupInventory.scroller.buttonsGroup);
				if (arrow.follow2DTransform != smallestX)
				{
					arrow.SetRedSkin();
					arrow.direction = ZoneTileDirection.Left;
					arrow.offset = new Vector3(115.0f, 0.0f);
					arrow.follow2DTransform = smallestX;
					arrow.follow3DTransform = null;
					arrow.SetText("Drag the carrots to your hungry bunny to feed it.");
					arrow.gameObject.SetActiveRecursively(true);
				}
			}
		}
	}

	public bool FeedCarrot_ExitQuery()
	{
		return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02bf");
	}

	public void FeedCarrot_Exit()
	{
		// Turns every HUD button off again before the next state.
		HUDManager.instance.leftButtons.setEnableAll(false);
		HUDManager.instance.rightButtons.setEnableAll(false);
		
		// Fetched again in case the tutorial resumed past the states that set it.
		if (transBunny == null)
		{
			transBunny = Zone.instance.bunniesGroup.GetChild(0);
		}
		if (fsmBunny == null)
		{
			fsmBunny = transBunny.GetComponent<FSMBunny>();
		}

		// Adds 7 energy to the first bunny on leaving the feeding step.
		fsmBunny.AddEnergy(7f, false, true);
		
		popupInventory.Hide();
		arrow.gameObject.SetActiveRecursively(false);

		prevStateName = currentStateName;
	}

	/////////////////////////////////////////////////////////////////
	/// Dig Den
	/////////////////////////////////////////////////////////////////
	public bool DigDenEnd_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02c0");
	}

	public void DigDenEnd_Enter()
	{
		currentStateName = "DigDenEnd";
		enterState();

		SetWandering(false);
        SetAllowOnTopLevel(false);
	}

	public void DigDenEnd()
	{
		if (digEndStage == 0)
		{
			// check for enough tiled dug
			bool enough = true;
			foreach (Vector2 point in initialDenTiles)
			{
				// Compares against the enum's zero value, which C# allows for any enum. Every den
				// tile must have left that state, which is stricter than the marked-or-rough test
				// in DigDenBegin.
				if (Zone.instance.GetTile((int)point.x, (int)point.y).digState == 0)
				{
					enough = false;
					break;
				}
			}

			// if dug, dialogBox show "Job well done, now to find gems!" and spawn Gem Dig
			// at location of one of the tiles dug
			if (enough)
			{
				// The experience bonus is granted only while the player is below level 2.
				if (PlayerData.instance.level < 2)
				{
					// Adds the experience amount that GetExperienceNeededForLevel returns for
					// level 2.
					PlayerData.instance.AddExperience(PlayerData.instance.GetExperienceNeededForLevel(2));
				}

				// Both dialogs are queued in one call and the stage advances, so they are not
				// queued again.
				ShowDialogBoxWithText("Not bad!  The more you eat and grow, the easier it gets.  Pretty soon you'll have your own underground city!", "/tutorial#MoreYouGrow");
				ShowDialogBoxWithText("Hey!  You found a Gem Dig!  Your day started out pretty weird, but things are definitely looking up!", "/tutorial#GemDigFound");
				
				arrow.gameObject.SetActiveRecursively(false);
				
				digEndStage++;
			}
		}

		if (digEndStage == 1)
		{
			// The quest is incremented only after both dialogs are dismissed, and the exit query
			// then passes with the queue already idle.
			if (SequentialQueueIsEmpty_Query())
			{
				digEndStage++;

				MonoSingleton<QuestData>.instance.IncrementSingleQuestWithID("0x512bd78f001c02c0", 1, -1);
			}
		}
	}

	public bool DigDenEnd_ExitQuery()
	{
		return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02c0");
	}

	public void DigDenEnd_Exit()
	{
		prevStateName = currentStateName;
	}

	/////////////////////////////////////////////////////////////////
	/// GemDig
	/////////////////////////////////////////////////////////////////
	private Transform getGemDigTransform()
	{
		// Finds the gem dig by exact position (4.5, -4.5), using exact float comparison. If none
		// matches it logs an error and returns null, and the arrow then follows nothing.
		foreach (Transform child in Zone.instance.furnitureGroup)
		{
			if (child.position.x == 4.5f && child.position.y == -4.5f)
			{
				return child;
			}
		}
		Debug.LogError("WHOEVER MOVED THE GEM DIG IS FIRED!");
		return null;
	}

	public bool InteractGemDig_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02c1");
	}

	public void InteractGemDig_Enter()
	{
		currentStateName = "InteractGemDig";
		enterState();

		SetWandering(false);
        SetAllowOnTopLevel(false);
	}

	public void InteractGemDig()
	{
		// Everybody gets full power while tutorial occurring
		foreach (Transform bunnyTrans in Zone.instance.bunniesGroup)
		{
			// On every call, every bunny's energy is refilled to its maximum, so digging cannot
			// stall this step.
			FSMBunny tuckered = bunnyTrans.GetComponent<FSMBunny>();
			if (tuckered != null)
			{
				tuckered.energy = tuckered.maxEnergy;
			}
		}

		// The arrow is configured once; the stage then moves to 1, which has no block.
		if (gemDigStage == 0)
		{
			// The lookup runs once, when the arrow is set up.
			Transform gemDigTransform = getGemDigTransform();

			arrow.SetRedSkin();
			arrow.direction = ZoneTileDirection.Down;
			arrow.offset = new Vector3(0.0f, 1.6f);
			arrow.follow2DTransform = null;
			arrow.follow3DTransform = gemDigTransform;
			arrow.SetText("Pick up your bunny and place it on the Gems to dig them out.");
			arrow.gameObject.SetActiveRecursively(true);
			
			gemDigStage++;
		}
	}

	public bool InteractGemDig_ExitQuery()
	{
		return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02c1");
	}

	public void InteractGemDig_Exit()
	{
		// Clears the follow target so the next state's checks against follow3DTransform start from
		// a known value.
		arrow.follow3DTransform = null;
		arrow.gameObject.SetActiveRecursively(false);

		prevStateName = currentStateName;
	}


	/////////////////////////////////////////////////////////////////
	/// GemCollect
	/////////////////////////////////////////////////////////////////
	public bool GemCollect_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02c2");
	}

	public void GemCollect_Enter()
	{
		currentStateName = "GemCollect";
		enterState();

		// The Gem Dig has to be touchable for its gems to be collected.
		MonoSingleton<TutorialManager>.instance.allowTouchFurniture = true;

		SetWandering(false);
        SetAllowOnTopLevel(false);

        // Moves the camera back to the den, where the gem dig is.
        MonoSingletonNoCreate<Camera_Underground>.instance.SetGameControlledPosition(undergroundCamLoc, false, false, 1.0f, false);
	}

	public void GemCollect()
	{
		// Waits for any leftover dialog before it watches for gems.
		if (gemCollectStage == 0)
		{
			if (SequentialQueueIsEmpty_Query())
			{
				gemCollectStage++;
			}
		}

		if (gemCollectStage == 1)
		{
			// Any furniture holding at least one gem triggers the dialog. The loop does not break,
			// so if several pieces qualify in the same call, the dialog is queued once for each.
			foreach (Transform child in Zone.instance.furnitureGroup)
			{
                Furniture furniture = child.GetComponent<Furniture>();
				if (furniture != null && furniture.currentGems >= 1)
				{
					ShowDialogBoxWithText("Woo hoo! Check it out! You're mining Gems!", "/tutorial#MiningGems");
					// Restarts the timer; stage 2 restarts it again once the dialog is dismissed.
					currentStateTime = 0.0f;
					gemCollectStage = 2;
				}
			}
		}

		// The 5 second wait for the arrow starts when the gems dialog is dismissed.
		if (gemCollectStage == 2)
		{
			if (SequentialQueueIsEmpty_Query())
			{
				currentStateTime = 0.0f;
				gemCollectStage++;
			}
		}

		// After 5 seconds the arrow moves to the gem dig and stays there until the quest
		// completes.
		if (gemCollectStage == 3 && currentStateTime >= 5.0f)
		{
			// The gem dig is searched for again on every call in this stage.
			Transform gemDigTransform = getGemDigTransform();

			if (arrow.follow3DTransform != gemDigTransform)
			{
				arrow.SetRedSkin();
				arrow.direction = ZoneTileDirection.Right;
				arrow.offset = new Vector3(-1.2f, 1.0f);
				arrow.follow2DTransform = null;
				arrow.follow3DTransform = gemDigTransform;
				arrow.SetText("Tap Gems to collect them.");
				arrow.gameObject.SetActiveRecursively(true);
			}
		}
	}

	public bool GemCollect_ExitQuery()
	{
		return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02c2");
	}

	public void GemCollect_Exit()
	{
		arrow.gameObject.SetActiveRecursively(false);

		prevStateName = currentStateName;
	}

	/////////////////////////////////////////////////////////////////
	/// PortalBunny
	/////////////////////////////////////////////////////////////////
	public bool PortalBunny_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02c3");
	}

	public bool PortalBunny_ExitQuery()
	{
		// Unlike most states, this one ends as soon as its quest completes and does not wait for
		// the popup queue.
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02c3") == false;
	}

	public void PortalBunny_Enter()
	{
		currentStateName = "PortalBunny";
		enterState();

		SetWandering(false);
        SetAllowOnTopLevel(false);
	}

	public void PortalBunny()
	{
		if (portalBunnyStage == 0)
		{
			// Starts once the state timer has moved past zero, or right away when no state has
			// exited yet this session, because prevStateName still holds Init's empty string.
			if (currentStateTime > 0.0f || prevStateName == string.Empty)
			{
				ShowDialogBoxWithText("Keep up the good work. I'll be right back... I think you might have a visitor.", "/tutorial#Visitor");
				
				portalBunnyStage++;
			}
		}
		
		if (portalBunnyStage == 1)
		{
			if (SequentialQueueIsEmpty_Query())
			{
				portalBunnyStage++;
			}
		}
		
		if (portalBunnyStage == 2)
		{
            // Releases the camera so PortalCamera is not blocked by an earlier game-controlled
            // target.
            MonoSingletonNoCreate<Camera_Underground>.instance.ReleaseGameControl();
            PortalCamera();
			AudioManager.PlaySound("Portal");
			MonoSingleton<FXManager>.instance.CreateDroppedEffect("Portal", 0.0f, 5.0f, 4.0f, portalEffectLoc, Quaternion.identity);

			// Restarts the timer so the burst and spawn come 3 seconds after the portal opens.
			currentStateTime = 0.0f;

			portalBunnyStage = 3;
		}

		// Mirrors ShowPortal: the second bunny appears at tile (14, -4) with experience 1000 and
		// energy 10.
		if (portalBunnyStage == 3 && currentStateTime >= 3.0f)
		{
			spawnedBunny = true;
			
			// The burst plays at portalBurstEffectLoc, which sits at z 0 instead of ShowPortal's z
			// 0.779.
			MonoSingleton<FXManager>.instance.CreateDroppedEffect("Portal_Burst", 0.0f, 0.5f, 3.0f, portalBurstEffectLoc, Quaternion.identity);

			FSMBunny cactusBunny = MonoSingleton<BunnySpawner>.instance.SpawnBunny(
				new BunnySpawnProps()
			{
				guid = MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("normal"),
				tilePos = new Vector2(14.0f, -4.0f),
				bunnyDefID = "0x512bd78f001c002d", // Cactus
				experience = 1000,
				energy = 10.0f
			});

			MonoSingleton<QuestData>.instance.IncrementSingleQuestWithID("0x512bd78f001c02c3", 1, -1);

			portalBunnyStage++;
		}
	}

	public void PortalBunny_Exit()
	{
		prevStateName = currentStateName;
	}

	/////////////////////////////////////////////////////////////////
	/// FollowBunny
	/////////////////////////////////////////////////////////////////
	public bool FollowBunny_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02c4");
	}

	public bool FollowBunny_ExitQuery()
	{
		// Ends on quest completion alone, without checking the popup queue.
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02c4") == false;
	}

	public void FollowBunny_Enter()
	{
		// Read before currentStateName changes. PortalBunny_Exit has just written this name when
		// the two states run back to back.
		prevStateWasPortalBunny = (prevStateName == "PortalBunny");

		currentStateName = "FollowBunny";
		enterState();

		SetWandering(false);
        SetAllowOnTopLevel(false);            
	}

	public void FollowBunny()
	{
		if (followBunnyStage == 0)
		{
			// Waits 4 seconds after coming straight from PortalBunny, which leaves time for the
			// spawn, and 1 second otherwise.
			if (currentStateTime >= (prevStateWasPortalBunny ? 4 : 1))
			{
				ShowDialogBoxWithText("Another one!  Well, I'm not explaining everything all over again!", "/tutorial#NotAnotherOne");

				followBunnyStage++;
			}
		}
		
		if (followBunnyStage == 1)
		{
			if (SequentialQueueIsEmpty_Query())
			{
				// Send new bunny to dance floor
				FSMBunny cactusBunny = null;

				// Finds the new bunny by its definition ID; if more than one matches, the last one
				// wins. The pathing below needs it to exist.
				foreach (Transform child in Zone.instance.bunniesGroup)
				{
					FSMBunny bunny = child.GetComponent<FSMBunny>();
					if (bunny.itemDef.defID == "0x512bd78f001c002d")
					{
						cactusBunny = bunny;
					}
				}
				
				List<ZoneGridElement> goalPath = new List<ZoneGridElement>();
				// Sends the bunny to grid tile (4, 5), flipping y into grid rows as NameBunny
				// does.
				goalPath = Zone.instance.AStarSearch((int)cactusBunny.transform.position.x, -1 * (int)cactusBunny.transform.position.y, 4, 5);
				
				cactusBunny.goalPath = goalPath;
				
				SimpleStateMachine cactusFSM = cactusBunny.GetComponent<SimpleStateMachine>();
				cactusFSM.SetState("Move To Point");

				followBunnyStage++;
				currentStateTime = 0.0f;
			}
		}

		if (followBunnyStage == 2)
		{
			// Waits 0.7 seconds after the bunny starts walking before moving the camera to the
			// den.
			if (currentStateTime > 0.7) {
                MonoSingletonNoCreate<Camera_Underground>.instance.SetGameControlledPosition(undergroundCamLoc, false, false, 1.0f, false);
				followBunnyStage++;
				currentStateTime = 0.0f;
			}
		}

		if (followBunnyStage == 3) 
		{
			// Six seconds after the camera move, three dialogs are queued in order.
			if (currentStateTime > 6.0f) 
			{
				ShowDialogBoxWithText("Isn't it romantic?  Two fearless adventurers in a strange new world, a fresh-dug burrow, a big pile of money...", "/tutorial#Romantic");
				ShowDialogBoxWithText("Still, something is missing.  Like more rooms.  Maybe some furniture.  And look at all this DIRT!  This place has potential, but it needs some work!", "/tutorial#PlaceHasPotential");
				ShowDialogBoxWithText("I'm going to give you some goals to get you started.", "/tutorial#GoalsToGetYouStarted");
				followBunnyStage++;
			}
		}

		if (followBunnyStage == 4)
		{
			// The quest is incremented only after all three dialogs are dismissed.
			if (SequentialQueueIsEmpty_Query())
			{
				MonoSingleton<QuestData>.instance.IncrementSingleQuestWithID("0x512bd78f001c02c4", 1, -1);
				
				followBunnyStage++;
			}
		}
	}

	public void FollowBunny_Exit()
	{
		prevStateName = currentStateName;
	}

	/////////////////////////////////////////////////////////////////
	/// Quest Log
	/////////////////////////////////////////////////////////////////
	public bool QuestLog_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02c5");
	}

	public void QuestLog_Enter()
	{
		currentStateName = "QuestLog";
		enterState();

		SetWandering(false);
        SetAllowOnTopLevel(false);

		// Only the first left-side button is re-enabled, after enterState cleared them all.
		HUDManager.instance.leftButtons.SetEnable(true, false, false, false);

        // Refreshes active quests so the log holds the current goals when the player opens it.
        MonoSingleton<QuestData>.instance.RefreshActiveQuests();
	}

	public void QuestLog()
	{
		// The arrow stays on the quest log button until the log opens. Stage 1 then runs in the
		// same call.
		if (questLogStage == 0)
		{
			// Point to QuestLog until it appears
			if (popupQuestLog.shown == false)
			{
				// Skips setup while the arrow already targets the quest log button.
				if (arrow.follow2DTransform != HUDManager.instance.leftButtons.questLogBtn.transform)
				{
					arrow.SetRedSkin();
					arrow.direction = ZoneTileDirection.Left;
					arrow.offset = new Vector3(88.0f, 0.0f);
					arrow.follow2DTransform = HUDManager.instance.leftButtons.questLogBtn.transform;
					arrow.follow3DTransform = null;
					arrow.SetText("Tap here for goals.");
					arrow.gameObject.SetActiveRecursively(true);
				}
			}
			else
			{
				currentStateTime = 0.0f;
				questLogStage++;
			}
		}
		
		// Hides the arrow and queues the first-goal dialog once.
		if (questLogStage == 1)
		{
			arrow.gameObject.SetActiveRecursively(false);

			ShowDialogBoxWithText("Your first Goal is to grow some more carrots. You look hungry!", "/tutorial#FirstGoal");

			questLogStage++;
		}
		
		if (questLogStage == 2)
		{
			// Completes only when the log is closed and the dialog has been dismissed.
			if (popupQuestLog.shown == false && SequentialQueueIsEmpty_Query())
			{
				MonoSingleton<QuestData>.instance.IncrementSingleQuestWithID("0x512bd78f001c02c5", 1, -1);

				questLogStage++;
			}
		}
	}

	public bool QuestLog_ExitQuery()
	{
		return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02c5");
	}

	public void QuestLog_Exit()
	{
		prevStateName = currentStateName;
	}

	/////////////////////////////////////////////////////////////////
	/// PlantCarrot
	/////////////////////////////////////////////////////////////////
	public bool PlantCarrot2_EnterQuery()
	{
		// A separate quest from PlantCarrot's, so this second planting round runs even though the
		// first is complete.
		return (IsQuestIncompleteAndHasntRun("0x512bd78f001c02d9"));
	}

	public void PlantCarrot2_Enter()
	{
		currentStateName = "PlantCarrot2";
		enterState();

		SetWandering(false);
        SetAllowOnTopLevel(false);
		// Releases the camera so the patch comes back into view through PortalCamera.
		MonoSingletonNoCreate<Camera_Underground>.instance.ReleaseGameControl();
		PortalCamera();
	}

	public void PlantCarrot2()
	{
		if (SequentialQueueIsEmpty_Query())
		{
			// Follows the same seed guidance as PlantCarrot while the patch is empty. This version
			// also re-shows a hidden arrow when it is on the seed button.
			if (firstPatch.state == PlantPatchCurrentState.Clear)
			{
				// Show Seed Inventory
				if (popupInventory.shown == false)
				{
					if (arrow.follow3DTransform != firstPatch.transform || arrow.gameObject.activeSelf == false)
					{
						arrow.SetRedSkin();
						arrow.direction = ZoneTileDirection.Down;
						arrow.offset = new Vector3(0.0f, 1.5f);
						arrow.follow2DTransform = null;
						arrow.follow3DTransform = firstPatch.transform;
						arrow.SetText("Tap here to open the Seeds menu.");
						arrow.gameObject.SetActiveRecursively(true);
					}
				}
				else if (popupInventory.shown == true && popupInventory.managerOption == "SeedPacket")
				{
					Transform smallestX = getSmallestXTrans(popupInventory.scroller.buttonsGroup);
					if (arrow.follow2DTransform != smallestX || arrow.gameObject.activeSelf == false)
					{
						arrow.SetRedSkin();
						arrow.direction = ZoneTileDirection.Left;
						arrow.offset = new Vector3(105.0f, 0.0f);
						arrow.follow2DTransform = smallestX;
						arrow.follow3DTransform = null;
						arrow.SetText("Drag the carrot seeds to the empty garden patch.");
						arrow.gameObject.SetActiveRecursively(true);
					}
				}
			}
			else if (firstPatch.state == PlantPatchCurrentState.GrowingPlant)
			{
				// While the plant grows and its popup is closed, the arrow is set up again on
				// every call, with no change check; when the popup is open, the arrow is hidden.
				if (popupPlantPatch.shown == false) 
				{
					arrow.SetRedSkin();
					arrow.direction = ZoneTileDirection.Down;
					arrow.offset = new Vector3(0.0f, 1.5f);
					arrow.follow2DTransform = null;
					arrow.follow3DTransform = firstPatch.transform;
					arrow.SetText("Tap to speed up, or just wait a few seconds!");
					arrow.gameObject.SetActiveRecursively(true);
				} 
				else 
				{
					arrow.gameObject.SetActiveRecursively(false);
				}
			}
			else
			{
				arrow.gameObject.SetActiveRecursively(false);
			}
		}
	}

	public bool PlantCarrot2_ExitQuery()
	{
		return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02d9");
	}

	public void PlantCarrot2_Exit()
	{
		// Hides the inventory and the arrow, then grants the level and gem bonuses.
		popupInventory.Hide();

		arrow.gameObject.SetActiveRecursively(false);

		prevStateName = currentStateName;

		// cheat level so that the next level quest shows
		if (PlayerData.instance.level < 3)
		{
			// Adds the experience amount that GetExperienceNeededForLevel returns for level 3, and
			// only below level 3.
			PlayerData.instance.AddExperience(PlayerData.instance.GetExperienceNeededForLevel(3));
		}

		// earn some gems to buy furniture
		PlayerData.instance.AddGems(700);
		// The gems are added without any condition. HowToShop_Enter tops up only when the balance
		// is under 700, so on this path it usually skips its own grant.
		LoggingControl.logCurrencyAction(LogCurrencyType.Gems, 700, PlayerData.instance.gems, LogCurrencySourceType.Tutorial, LogCurrencySourceId.None, "-1");
	}

	/////////////////////////////////////////////////////////////////
	/// HowToShop
	/////////////////////////////////////////////////////////////////
	public bool HowToShop_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02c7");
	}

	public void HowToShop_Enter()
	{
		currentStateName = "HowToShop";
		enterState();

		// cheat level so that the next level quest shows
		if (PlayerData.instance.level < 3)
		{
			PlayerData.instance.AddExperience(PlayerData.instance.GetExperienceNeededForLevel(3));
		}

		// Example: resuming with 300 gems grants 700 more, for 1000. Arriving from PlantCarrot2
		// with 700 or more skips this.
		if (PlayerData.instance.gems < 700)
		{
			// earn some gems to buy furniture
			PlayerData.instance.AddGems(700);
			LoggingControl.logCurrencyAction(LogCurrencyType.Gems, 700, PlayerData.instance.gems, LogCurrencySourceType.Tutorial, LogCurrencySourceId.None, "-1");
		}
	}

	public void HowToShop()
	{
		// Clears popups, selection, HUD buttons and wandering, then announces shopping.
		if (howToShopStage == 0)
		{
			HUDManager.instance.HideActivePopup();
			Zone.instance.SelectTouchable(null);
			HUDManager.instance.leftButtons.setEnableAll(false);
			HUDManager.instance.rightButtons.setEnableAll(false);
			SetWandering(false);

			ShowDialogBoxWithText("All right!  Let's go SHOPPING!!", "/tutorial#LetsShop");

			howToShopStage = 1;
		}

		// The camera move waits for the shopping dialog to be dismissed.
		if (howToShopStage == 1 && SequentialQueueIsEmpty_Query())
		{
			MonoSingletonNoCreate<Camera_Underground>.instance.SetGameControlledPosition(marketCamLoc, false, false, 1.0f, false);
			howToShopStage = 2;
		}

		// Waits until the camera is within 0.1 of marketCamLoc on x and y before pointing at the
		// store model.
		if (howToShopStage == 2 && Vector2.Distance(MonoSingletonNoCreate<Camera_Underground>.instance.parentTransform.position, marketCamLoc) < 0.1)
		{
			arrow.SetRedSkin();
			arrow.direction = ZoneTileDirection.Left;
			arrow.offset = new Vector3(1.5f, 2.0f);
			arrow.follow2DTransform = null;
			arrow.follow3DTransform = storeModel.transform;
			arrow.SetText("Tap here to shop at McFluffin's Market.");
			arrow.gameObject.SetActiveRecursively(true);

			howToShopStage++;
		}

		if (howToShopStage == 3)
		{
			// Set on every call in this stage, because enterState cleared it on entry.
			MonoSingleton<TutorialManager>.instance.allowOpenStore = true;

			// Wait for Shop to show
			if (popupStoreCategories.shown == true)
			{
				// Leaves only the furnishing category usable and hides the close button, so the
				// player cannot leave the shop.
				popupStoreCategories.bunniesButton.Disable();
				popupStoreCategories.foodButton.Disable();
				popupStoreCategories.starsButton.Disable();
				popupStoreCategories.closeButton.setVisible(false);

				arrow.SetRedSkin();
				arrow.direction = ZoneTileDirection.Left;
				arrow.offset = new Vector3(116.0f, 0.0f);
				arrow.follow2DTransform = popupStoreCategories.furnishingButton.transform;
				arrow.follow3DTransform = null;
				arrow.SetText("Now tap here to buy stuff for your burrow!");
				arrow.gameObject.SetActiveRecursively(true);

				howToShopStage++;
			}
		}

		if (howToShopStage == 4)
		{
			// Wait for furnishings to show
			if (popupStoreCategory.shown == true)
			{
				arrow.gameObject.SetActiveRecursively(false);
				// Hides back, close, buy and sell and turns off the buy/sell background, so only
				// the item list can be used.
				popupStoreCategory.buttonBack.setVisible(false);
				popupStoreCategory.buttonClose.setVisible(false);
				popupStoreCategory.buttonBuy.setVisible(false);
				popupStoreCategory.buttonSell.setVisible(false);
				popupStoreCategory.backgroundBuySell.active = false;
				// Stops scrolling so the leftmost button the arrow targets stays in place. Stage 7
				// turns scrolling back on.
				popupStoreCategory.scroller.draggable = false;

				ShowDialogBoxWithText("You can buy more bunnies at the Market, or you can make them the old fashioned way: on the dance floor!", "/tutorial#UseStarsOrGems");

				howToShopStage = 5;
			}
		}

		if (howToShopStage == 5)
		{
			if (SequentialQueueIsEmpty_Query())
			{
				// The leftmost item is taken to be the dance floor, and the arrow uses the purple
				// skin for this prompt.
				Transform smallestX = getSmallestXTrans(popupStoreCategory.scroller.buttonsGroup);

				arrow.SetPurpleSkin();
				arrow.direction = ZoneTileDirection.Left;
				arrow.offset = new Vector3(135.0f, 0.0f);
				arrow.follow2DTransform = smallestX;
				arrow.follow3DTransform = null;
				arrow.SetText("Buy that dance floor for your burrow, and I'll show you what I mean.");
				arrow.gameObject.SetActiveRecursively(true);

				howToShopStage = 6;
			}
		}

		if (howToShopStage == 6)
		{
			// Hides the buy popup's close button so the player completes the purchase.
			if (popupStoreBuyItem.active == true)
			{
				popupStoreBuyItem.buttonClose.setVisible(false);
				arrow.SetRedSkin();
				arrow.direction = ZoneTileDirection.Left;
				arrow.offset = new Vector3(132.0f, 0.0f);
				arrow.follow2DTransform = popupStoreBuyItem.buttonBuy.transform;
				arrow.follow3DTransform = null;
				arrow.SetText("Purchase by tapping here!");
				arrow.gameObject.SetActiveRecursively(true);

				howToShopStage = 7;
			}
		}

		if (howToShopStage == 7)
		{
			// Waits for a separate purchase quest, which nothing in this class increments.
			if (MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02c8"))
			{
				popupStoreCategory.scroller.draggable = true;
				arrow.gameObject.SetActiveRecursively(false);

                // Active quests are refreshed before each of the two increments.
                MonoSingleton<QuestData>.instance.RefreshActiveQuests();

				// Increments an extra quest ID as well as this state's own.
				MonoSingleton<QuestData>.instance.IncrementSingleQuestWithID("0x512bd78f001c02c6", 1, -1);

                MonoSingleton<QuestData>.instance.RefreshActiveQuests();

				MonoSingleton<QuestData>.instance.IncrementSingleQuestWithID("0x512bd78f001c02c7", 1, -1);

				howToShopStage++;
			}
		}
	}

	public bool HowToShop_ExitQuery()
	{
		return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02c7");
	}

	public void HowToShop_Exit()
	{
		// Re-enables the store buttons disabled during the walkthrough; the visibility changes
		// made in stages 3 to 5 are not undone here.
		popupStoreCategories.bunniesButton.Enable();
		popupStoreCategories.foodButton.Enable();
		popupStoreCategories.starsButton.Enable();
		popupStoreCategory.buttonSell.Enable();

		// Every HUD button is turned back on, though the next enter handler's enterState disables
		// them again.
		HUDManager.instance.leftButtons.setEnableAll(true);
		HUDManager.instance.rightButtons.setEnableAll(true);

        // Gives the camera back to the player and lets bunnies wander again.
        MonoSingletonNoCreate<Camera_Underground>.instance.ReleaseGameControl();
		SetWandering(true);

		prevStateName = currentStateName;
	}

	/////////////////////////////////////////////////////////////////
	/// FindFurnitureInventory
	/////////////////////////////////////////////////////////////////
	public bool FindFurnitureInventory_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02ca");
	}

	public void FindFurnitureInventory_Enter()
	{
		currentStateName = "FindFurnitureInventory";
		enterState();

		// Repeats enterState's button lockout after the state name is set.
		HUDManager.instance.leftButtons.setEnableAll(false);
		HUDManager.instance.rightButtons.setEnableAll(false);
	}

	public void FindFurnitureInventory()
	{
		if (howToFindFurnInvStage == 0)
		{
			// Closes the shop popups left from HowToShop before sending the camera back.
			popupStoreBuyItem.Hide();
			popupStoreCategory.Hide();
			Zone.instance.SelectTouchable(null);
			HUDManager.instance.leftButtons.setEnableAll(false);
			HUDManager.instance.rightButtons.setEnableAll(false);
			SetWandering(false);

			howToFindFurnInvStage++;
		}

		// Waits for any queued dialog, then moves the camera to the den.
		if (howToFindFurnInvStage == 1 && SequentialQueueIsEmpty_Query())
		{
			MonoSingletonNoCreate<Camera_Underground>.instance.SetGameControlledPosition(undergroundCamLoc, false, false, 1.0f, false);
			howToFindFurnInvStage++;
		}

		// Waits for the camera to arrive and the queue to be idle before enabling the decorate
		// button and pointing at it.
		if (howToFindFurnInvStage == 2 && Vector2.Distance(MonoSingletonNoCreate<Camera_Underground>.instance.parentTransform.position, undergroundCamLoc) < 0.1 && SequentialQueueIsEmpty_Query())
		{
			// Only the decorate button is enabled; everything else stays locked.
			HUDManager.instance.rightButtons.decorateBtn.Enable();
			arrow.SetRedSkin();
			arrow.direction = ZoneTileDirection.Right;
			arrow.offset = new Vector3(-92.0f, 0);
			arrow.follow2DTransform = HUDManager.instance.rightButtons.decorateBtn.transform;
			arrow.follow3DTransform = null;
			arrow.SetText("Tap here to put stuff in your burrow.");
			arrow.gameObject.SetActiveRecursively(true);

			howToFindFurnInvStage++;
		}

		if (howToFindFurnInvStage == 3)
		{
			// Once the paint mode bar opens, the arrow points up at its furniture button.
			if (popupModeBarPaint.shown == true)
			{
				arrow.SetRedSkin();
				arrow.direction = ZoneTileDirection.Up;
				arrow.offset = new Vector3(0.0f, -108.0f);
				arrow.follow2DTransform = popupModeBarPaint.furnitureButton.transform;
				arrow.follow3DTransform = null;
				arrow.SetText("Tap here to see your purchases.");
				arrow.gameObject.SetActiveRecursively(true);			

				howToFindFurnInvStage++;
			}
		}

		if (howToFindFurnInvStage == 4)
		{
			// Hides the arrow if the bar closes but does not step back, so the arrow is not
			// restored.
			if (popupModeBarPaint.shown == false)
			{
				arrow.gameObject.SetActiveRecursively(false);
			}

			// Waits for a separate quest that nothing in this class increments, then increments
			// its own.
			if (MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02cc"))
			{
				arrow.gameObject.SetActiveRecursively(false);

                MonoSingleton<QuestData>.instance.IncrementSingleQuestWithID("0x512bd78f001c02ca", 1, -1);

				howToFindFurnInvStage++;
			}
		}
	}

	public bool FindFurnitureInventory_ExitQuery()
	{
		return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02ca");
	}

	public void FindFurnitureInventory_Exit()
	{
		prevStateName = currentStateName;
	}

	/////////////////////////////////////////////////////////////////
	/// StartBreeding
	/////////////////////////////////////////////////////////////////
	public bool StartBreeding_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02d1");
	}

	public void StartBreeding_Enter()
	{
		currentStateName = "StartBreeding";
		enterState();

		// Frames the den before the breeding dialogs begin.
		MonoSingletonNoCreate<Camera_Underground>.instance.SetGameControlledPosition(undergroundCamLoc, false, false, 1.0f, false);

		// Allows touching furniture, so the dance floor can be used later in this state.
		MonoSingleton<TutorialManager>.instance.allowTouchFurniture = true;

		SetWandering(false);
        SetAllowOnTopLevel(false);            

		// Re-enables only the first left-side button, the one the arrow later targets as the quest
		// log.
		HUDManager.instance.leftButtons.SetEnable(true, false, false, false);

        // Refreshes active quests so the new breeding goal is in the log.
        MonoSingleton<QuestData>.instance.RefreshActiveQuests();
	}

	public void StartBreeding()
	{
		// Queues the intro dialog once, then waits for it in stage 1.
		if (startBreedingStage == 0)
		{
			ShowDialogBoxWithText("Now it's a PARTY! Well, almost. I have a new Goal for you that should get things moving...", "/tutorial#NewGoalBreeding");
			
			startBreedingStage++;
		}
		
		if (startBreedingStage == 1)
		{
			if (SequentialQueueIsEmpty_Query())
			{
				startBreedingStage++;
			}
		}
		
		if (startBreedingStage == 2)
		{
			// Point to QuestLog until it appears
			if (popupQuestLog.shown == false)
			{
				if (arrow.follow2DTransform != HUDManager.instance.leftButtons.questLogBtn.transform)
				{
					arrow.SetRedSkin();
					arrow.direction = ZoneTileDirection.Left;
					arrow.offset = new Vector3(88.0f, 0.0f);
					arrow.follow2DTransform = HUDManager.instance.leftButtons.questLogBtn.transform;
					arrow.follow3DTransform = null;
					arrow.SetText("Tap here for a new goal!");
					arrow.gameObject.SetActiveRecursively(true);
				}
			}
			else
			{
				currentStateTime = 0.0f;
				startBreedingStage++;
			}
		}
		
		if (startBreedingStage == 3)
		{
			arrow.gameObject.SetActiveRecursively(false);
			ShowDialogBoxWithText("It's time to hit the dance floor and start breeding more bunnies!", "/tutorial#TimeToHitDanceFloor");
			
			startBreedingStage++;
		}
		
		if (startBreedingStage == 4)
		{
			if (SequentialQueueIsEmpty_Query())
			{
				startBreedingStage++;
			}
		}
		
		// Once the log closes, the left buttons are locked again.
		if (startBreedingStage == 5)
		{
			if (popupQuestLog.shown == false)
			{
				HUDManager.instance.leftButtons.SetEnable(false, false, false, false);
				startBreedingStage++;
			}
		}
		
		if (startBreedingStage == 6)
		{
			// Ejects bunnies from every piece of furniture before the player starts placing them.
			foreach (Transform child in Zone.instance.furnitureGroup)
			{
                Furniture furniture = child.GetComponent<Furniture>();
				if (furniture != null)
				{
					furniture.EjectBunnies();
				}
			}

			// Moves the camera to the floor and queues the lifting instructions in the same call.
			DanceFloorCamera();
			ShowDialogBoxWithText("Hold your finger on your bunnies to lift them up, then set them on the dance floor.", "tutorial#LiftBunnies");

			startBreedingStage++;
		}
		
		if (startBreedingStage == 7)
		{
			// After the dialog clears, each bunny is refilled and walked to its own spot in row 5.
			if (SequentialQueueIsEmpty_Query())
			{
				int i = 0;
				foreach (Transform child in Zone.instance.bunniesGroup)
				{
					FSMBunny bunny = child.GetComponent<FSMBunny>();
					if (bunny != null)
					{
						bunny.energy = bunny.maxEnergy;

						List<ZoneGridElement> goalPath = new List<ZoneGridElement>();
						// The column grows with each bunny: three bunnies head to (4, 5), (5, 5)
						// and (6, 5).
						goalPath = Zone.instance.AStarSearch((int)bunny.transform.position.x, -1 * (int)bunny.transform.position.y, 4 + i, 5);
						
						bunny.goalPath = goalPath;
						
						SimpleStateMachine fsm = bunny.GetComponent<SimpleStateMachine>();
						fsm.SetState("Move To Point");

						i++;
					}
				}

				startBreedingStage++;
			}
		}

		if (startBreedingStage == 8)
		{
			foreach (Transform child in Zone.instance.bunniesGroup)
			{ 
				FSMBunny tuckered = child.GetComponent<FSMBunny>();
				if (tuckered != null)
				{
					tuckered.energy = tuckered.maxEnergy;
				}
			}
			
			// Re-enabled after enterState cleared it. The arrow is set up again on every call in
			// this stage.
			MonoSingleton<TutorialManager>.instance.allowUseDancefloor = true;

			// With no dance floor, GetDanceFloor logs an error and this stage can never advance.
			DanceFloor floor = GetDanceFloor();
			if (floor != null)
			{
				arrow.SetRedSkin();
				arrow.direction = ZoneTileDirection.Up;
				arrow.offset = new Vector3(0.0f, -0.1f);
				arrow.follow2DTransform = null;
				arrow.follow3DTransform = floor.transform;
				arrow.SetText("Put your bunnies on here!");
				arrow.gameObject.SetActiveRecursively(true);

				// Advances only when exactly two bunnies are on the floor.
				if (floor.InteractCount() == 2)
				{
					startBreedingStage++;
				}
			}
		}

		if (startBreedingStage == 9)
		{
			arrow.gameObject.SetActiveRecursively(false);
			ShowDialogBoxWithText("Now pick the music and start the party!", "tutorial#StartParty");
			
			startBreedingStage++;
		}
		
		// If the floor no longer holds exactly two bunnies, the flow returns to stage 8. Otherwise
		// the arrow shows only while the breed menu is closed and no dialog is pending.
		if (startBreedingStage == 10)
		{
			DanceFloor floor = GetDanceFloor();
			if (floor != null)
			{
				if (floor.InteractCount() != 2)
				{
					startBreedingStage = 8;
				}
				else if (popupBreedStart.shown == false && SequentialQueueIsEmpty_Query()) 
				{
					arrow.SetRedSkin();
					arrow.direction = ZoneTileDirection.Up;
					arrow.offset = new Vector3(0.0f, 0.0f);
					arrow.follow2DTransform = null;
					arrow.follow3DTransform = floor.transform;
					arrow.SetText("Tap here to bring up the breed menu!");
					arrow.gameObject.SetActiveRecursively(true);
				}
				else
				{
					arrow.gameObject.SetActiveRecursively(false);
				}
			}
		}
	}

	public bool StartBreeding_ExitQuery()
	{
		return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02d1");
	}

	public void StartBreeding_Exit()
	{
		// Releases the camera that the enter handler and DanceFloorCamera took control of.
		prevStateName = currentStateName;
        MonoSingletonNoCreate<Camera_Underground>.instance.ReleaseGameControl();
	}

	/////////////////////////////////////////////////////////////////
	/// FinishBreeding
	/////////////////////////////////////////////////////////////////
	public bool FinishBreeding_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x5244a49800800001");
	}

	public void FinishBreeding_Enter()
	{
		currentStateName = "FinishBreeding";
		enterState();

		// Both permissions are set again after enterState cleared them, so the floor can be
		// tapped.
		MonoSingleton<TutorialManager>.instance.allowUseDancefloor = true;
		MonoSingleton<TutorialManager>.instance.allowTouchFurniture = true;

		SetWandering(false);
        SetAllowOnTopLevel(false);

        HUDManager.instance.leftButtons.SetEnable(false, false, false, false);

		MonoSingleton<QuestData>.instance.RefreshActiveQuests();

		// Starts hidden; stage 0 shows it when it is not already on the floor.
		arrow.gameObject.SetActiveRecursively(false);
		DanceFloorCamera();
	}
	
	public void FinishBreeding()
	{
		// The floor is searched for on every call, and stage 0 is skipped while none exists.
		DanceFloor floor = GetDanceFloor();
		
		foreach (Transform child in Zone.instance.bunniesGroup) 
		{ 
			FSMBunny tuckered = child.GetComponent<FSMBunny>();
			if (tuckered != null)
			{
				tuckered.energy = tuckered.maxEnergy;
			}
		}
		
		// The arrow stays on the floor until the breeding popup opens.
		if (finishBreedingStage == 0 && floor != null)
		{
			if (popupBreeding.shown == false)
			{
				// Also re-shows the arrow when it is inactive, not only when it targets something
				// else.
				if (arrow.follow3DTransform != floor.transform || arrow.gameObject.activeSelf == false)
				{
					arrow.SetRedSkin();
					arrow.direction = ZoneTileDirection.Left;
					arrow.offset = new Vector3(0.7f, 0.5f);
					arrow.follow2DTransform = null;
					arrow.follow3DTransform = floor.transform;
					arrow.SetText("Tap here to check breeding progress.");
					arrow.gameObject.SetActiveRecursively(true);
				}
			}
			else
			{
				arrow.gameObject.SetActiveRecursively(false);
				finishBreedingStage++;
			}
		}
		
		// Whenever stage 3 sends the flow back to 0 and the popup opens again, this dialog is
		// queued again.
		if (finishBreedingStage == 1)
		{
			ShowDialogBoxWithText("This is groovy and all, but can't we speed things up a bit?", "tutorial#Groovy");
			
			finishBreedingStage++;
		}
		
		if (finishBreedingStage == 2)
		{
			if (SequentialQueueIsEmpty_Query())
			{
				finishBreedingStage++;
			}
		}
		
		// Closing the breeding popup returns the flow to stage 0, pointing at the floor again.
		if (finishBreedingStage == 3)
		{
			if (popupBreeding.shown == false)
			{
				finishBreedingStage = 0;
			}
			else
			{
				// While the popup is open, the arrow points at its Finish Now button, unless the
				// confirm dialog is up.
				if (popupConfirmFinishWithStars.shown == false)
				{
					arrow.SetRedSkin();
					arrow.direction = ZoneTileDirection.Left;
					arrow.offset = new Vector3(140.0f, 0.0f);
					arrow.follow2DTransform = popupBreeding.buttonFinishNow.transform;
					arrow.follow3DTransform = null;
					arrow.SetText("Tap here to speed up breeding with Stars.");
					arrow.gameObject.SetActiveRecursively(true);
				}
				else
				{
					arrow.gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
	
	public bool FinishBreeding_ExitQuery()
	{
		return IsQuestCompleteAndSequentialQueueEmpty("0x5244a49800800001");
	}
	
	public void FinishBreeding_Exit()
	{
		prevStateName = currentStateName;
        MonoSingletonNoCreate<Camera_Underground>.instance.ReleaseGameControl();
		arrow.gameObject.SetActiveRecursively(false);
	}

	/////////////////////////////////////////////////////////////////
	/// BabyBunny
	/////////////////////////////////////////////////////////////////
	public bool BabyBunny_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02d6");
	}

	public void BabyBunny_Enter()
	{
		currentStateName = "BabyBunny";
		enterState();

		SetWandering(false);
        SetAllowOnTopLevel(false);

		// Left buttons stay locked for the whole hatching step.
		HUDManager.instance.leftButtons.SetEnable(false, false, false, false);

		MonoSingleton<QuestData>.instance.RefreshActiveQuests();

		DanceFloorCamera();

		// Bunnies line up lawn mower style
		int i = 0;
		// Lines bunnies up along row 5 from column 4, one column each, as StartBreeding does.
		foreach (Transform child in Zone.instance.bunniesGroup)
		{
			FSMBunny bunny = child.GetComponent<FSMBunny>();
			if (bunny != null)
			{
				List<ZoneGridElement> goalPath = new List<ZoneGridElement>();
				goalPath = Zone.instance.AStarSearch((int)bunny.transform.position.x, -1 * (int)bunny.transform.position.y, 4 + i, 5);
				
				bunny.goalPath = goalPath;
				
				SimpleStateMachine fsm = bunny.GetComponent<SimpleStateMachine>();
				fsm.SetState("Move To Point");
				
				i++;
			}
		}

		// Queued after the walks start. Stage 0 waits for it.
		ShowDialogBoxWithText("Voila, an egg! Let's see what you got!", "tutorial#Voila");
	}
	
	public void BabyBunny()
	{
		// Looked up on every call; the arrow block is skipped when no floor exists.
		DanceFloor floor = GetDanceFloor();
		if (babyBunnyStage == 0)
		{
			if (SequentialQueueIsEmpty_Query())
			{
				babyBunnyStage++;
			}
		}
		
		if (babyBunnyStage == 1)
		{
			if (floor != null)
			{
				// The arrow shows only while the floor reports an egg and is hidden otherwise.
				if (floor.hasEgg == true)
				{
					arrow.SetRedSkin();
					arrow.direction = ZoneTileDirection.Left;
					arrow.offset = new Vector3(0.7f, 0.5f);
					arrow.follow2DTransform = null;
					arrow.follow3DTransform = floor.transform;
					arrow.SetText("Tap on the egg until it hatches.");
					arrow.gameObject.SetActiveRecursively(true);
				}
				else
				{
					arrow.gameObject.SetActiveRecursively(false);
				}
			}
			
			// On every call in this stage, bunnies are ejected from any furniture reporting an
			// interaction.
			foreach (Transform child in Zone.instance.furnitureGroup)
			{
                Furniture furniture = child.GetComponent<Furniture>();
				if (furniture != null && furniture.IsInteracting())
				{
					furniture.EjectBunnies();
				}
			}
			
			// The birth popup appearing is what completes this step: the dialog is queued and the
			// quest incremented once.
			if (popupBirth.shown == true)
			{
				ShowDialogBoxWithText("Aw, how cute! A baby Cactus Bunny! I'll understand if you want to name it after me.", "/tutorial#BabyBunny");

				MonoSingleton<QuestData>.instance.IncrementSingleQuestWithID("0x512bd78f001c02d6", 1, -1);
				babyBunnyStage++;
			}
		}
		
		// Stage 3 is reached only after the birth popup closes, which the exit query also
		// requires.
		if (babyBunnyStage == 2 && popupBirth.shown == false)
		{
			babyBunnyStage++;
		}
	}
	
	public bool BabyBunny_ExitQuery()
	{
		// The extra stage check keeps the state running while the birth popup is still open, even
		// though the quest is already complete.
		return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02d6") && babyBunnyStage == 3;
	}
	
	public void BabyBunny_Exit()
	{
		prevStateName = currentStateName;
        MonoSingletonNoCreate<Camera_Underground>.instance.ReleaseGameControl();
	}

	/////////////////////////////////////////////////////////////////
	/// GetGiftFromPeck
	/////////////////////////////////////////////////////////////////
	public bool GetGiftFromPeck_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02d7");
	}

	public void GetGiftFromPeck_Enter()
	{
		currentStateName = "GetGiftFromPeck";
		enterState();
	}

	public void GetGiftFromPeck()
	{
		if (getGiftFromPeckStage == 0)
		{
			// Checks again that BabyBunny's quest is complete and the queue is idle before
			// starting its timer.
			if (MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02d6") && SequentialQueueIsEmpty_Query())
			{
				currentStateTime = 0.0f;
				getGiftFromPeckStage++;
			}
		}

		// Waits a second and also waits for the bunny card to close, then clears selection and
		// locks the HUD.
		if (getGiftFromPeckStage == 1 && currentStateTime > 1.0f && popupBunnyActions.shown == false)
		{
			Zone.instance.SelectTouchable(null);

			HUDManager.instance.leftButtons.setEnableAll(false);
			HUDManager.instance.rightButtons.setEnableAll(false);
			SetWandering(false);

			ShowDialogBoxWithText("I'm giving you the perfect gift for a newborn - a trampoline!", "/tutorial#GiftFromPeck");

			// Queued after the dialog, so the gift appears once the dialog is dismissed.
			MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(
				new SequentialPopupItem()
				{   seqType = SequentialPopupType.Gift,
					giftDef = MonoSingleton<QuestData>.instance.GetGiftDefWithID("0x512bd78f001c0277")
				}, false);

			// Incremented in the same call, and the exit query still waits for both popups to
			// clear.
			MonoSingleton<QuestData>.instance.IncrementSingleQuestWithID("0x512bd78f001c02d7", 1, -1);

			getGiftFromPeckStage++;
		}
	}

	public bool GetGiftFromPeck_ExitQuery()
	{
		return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02d7");
	}

	public void GetGiftFromPeck_Exit()
	{
		prevStateName = currentStateName;
	}

	/////////////////////////////////////////////////////////////////
	/// DigAnotherRoom
	/////////////////////////////////////////////////////////////////
	public bool DigAnotherRoom_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x5244e09900800002");
	}

	public void DigAnotherRoom_Enter()
	{
		currentStateName = "DigAnotherRoom";
		enterState();

		// Queued on entry. Stage 0 waits for it to be dismissed.
		ShowDialogBoxWithText("Oops, I guess you don't have anywhere to put a trampoline, do you? Sounds like it's time for another Goal!", "/tutorial#NowWhereForTramp");
	}

	public void DigAnotherRoom()
	{
		if (digAnotherRoomStage == 0)
		{
			if (SequentialQueueIsEmpty_Query())
			{
				digAnotherRoomStage++;
			}
		}

		if (digAnotherRoomStage == 1)
		{
			// Goal highlighted
			if (popupQuestLog.shown == false)
			{
				// The quest log button is enabled here because enterState locked it.
				HUDManager.instance.leftButtons.SetEnable(true, false, false, false);

				if (arrow.follow2DTransform != HUDManager.instance.leftButtons.questLogBtn.transform)
				{
					arrow.SetRedSkin();
					arrow.direction = ZoneTileDirection.Left;
					arrow.offset = new Vector3(88.0f, 0.0f);
					arrow.follow2DTransform = HUDManager.instance.leftButtons.questLogBtn.transform;
					arrow.follow3DTransform = null;
					arrow.SetText("Tap here for a new goal!");
					arrow.gameObject.SetActiveRecursively(true);
				}
			}
			else
			{
				currentStateTime = 0.0f;
				digAnotherRoomStage++;
			}
		}

		if (digAnotherRoomStage == 2)
		{
			arrow.gameObject.SetActiveRecursively(false);
			ShowDialogBoxWithText("There's more to life than just dancing, you know. There's also jumping! Let's dig out a new room for your trampoline.", "/tutorial#MoreToLife");

			digAnotherRoomStage++;
		}

		if (digAnotherRoomStage == 3)
		{
			if (SequentialQueueIsEmpty_Query())
			{
				digAnotherRoomStage++;
			}
		}

		if (digAnotherRoomStage == 4)
		{
			if (popupQuestLog.shown == false)
			{
				digAnotherRoomStage++;
			}
		}

		// Go and Cancel are disabled on every call in this stage, and only the dig button is
		// enabled.
		if (digAnotherRoomStage == 5)
		{
			popupDigging.buttonGo.Disable();
			popupDigging.buttonCancel.Disable();

			// The arrow stays on the dig button until the dig mode bar opens. The dialog is then
			// queued and the stage advances.
			if (popupDigging.shown == false)
			{
                HUDManager.instance.leftButtons.SetEnable(false, false, false, false);
				HUDManager.instance.rightButtons.SetEnable(false, false, true, false, false);

				if (arrow.follow2DTransform != HUDManager.instance.rightButtons.digBtn.transform || arrow.gameObject.activeSelf == false)
				{
					arrow.SetRedSkin();
					arrow.direction = ZoneTileDirection.Right;
					arrow.offset = new Vector3(-92.0f, 0.0f);
					arrow.follow2DTransform = HUDManager.instance.rightButtons.digBtn.transform;
					arrow.follow3DTransform = null;
					arrow.SetText("Tap here to dig a new room for your burrow.");
					arrow.gameObject.SetActiveRecursively(true);
				}
			}
			else
			{
				arrow.gameObject.SetActiveRecursively(false);
				ShowDialogBoxWithText("Let's put the trampoline room here for now. If you want, you can fill this area in later, or change the shape of the room however you'd like.", "tutorial#HereForNow");

				digAnotherRoomStage++;
			}

			// Reset on every call in this stage, so stage 6's 8 second wait starts when the dig
			// mode bar opened.
			currentStateTime = 0.0f;
		}

		if (digAnotherRoomStage == 6)
		{
			// Cleared for the room dig and restored by DigAnotherRoom_Exit.
			MonoSingleton<TutorialManager>.instance.saveMarkedTiles = false;

			// Moves the camera to the second framing on every call in this stage.
			MonoSingletonNoCreate<Camera_Underground>.instance.SetGameControlledPosition(undergroundCam2LocPhone4Series, false, false, 1.0f, false);

			// Ejects bunnies from any furniture that reports an interaction.
			foreach (Transform child in Zone.instance.furnitureGroup)
			{
                Furniture furniture = child.GetComponent<Furniture>();
				if (furniture != null && furniture.IsInteracting())
				{
					furniture.EjectBunnies();
				}
			}

			// Everybody gets full power while tutorial occurring
			foreach (Transform child in Zone.instance.bunniesGroup)
			{
				FSMBunny tuckered = child.GetComponent<FSMBunny>();
				// Unlike the full refills elsewhere, only bunnies at 1 energy or less are refilled
				// here.
				if (tuckered != null && tuckered.energy <= 1)
				{
					tuckered.energy = tuckered.maxEnergy;
				}
			}

            HUDManager.instance.rightButtons.SetEnable(false, false, false, false, false);

			// Marked check: each room tile must be tagged for digging or rough dug, as in
			// DigDenBegin.
			bool showDigging = true;
			foreach (Vector2 point in digRoomTiles)
			{
				if (Zone.instance.GetTile((int)point.x, (int)point.y).tag_Dig == false && 
				    Zone.instance.GetTile((int)point.x, (int)point.y).digState != DigStateEnum.Rough)
				{
					showDigging = false;
					break;
				}
			}

			// check for enough tiled dug
			bool enough = true;
			// Dug check: no room tile may still be in the enum's zero state. This is what advances
			// the stage.
			foreach (Vector2 point in digRoomTiles)
			{
				if (Zone.instance.GetTile((int)point.x, (int)point.y).digState == 0)
				{
					enough = false;
					break;
				}
			}
			
			// Go is turned on only once every tile is marked, and off again if the marks stop
			// matching.
			if (showDigging && popupDigging.buttonGo.disabled)
			{
				popupDigging.buttonGo.Enable();
				popupDigging.ShowInTutorial();
			}
			else if (showDigging == false && popupDigging.buttonGo.disabled == false) 
			{
				popupDigging.buttonGo.Disable();
			}

			// show tutorial arrow pointing to selected tiles until time to start
			ZoneGridElement Zge = Zone.instance.GetTile((int)10, (int)4);
			// Reuses the anchor DigDenBegin created if it still exists. Its position is moved onto
			// the fixed tile (10, 4) on every call.
			if (tempDigGO == null) {
				tempDigGO = new GameObject();
			}
			tempDigGO.transform.position = new Vector3(Zge.position.x, Zge.position.y*-1, 0);
			
			// After 8 seconds the arrow targets the anchor, unless it already does.
			if (currentStateTime >= 8f && arrow.follow3DTransform != tempDigGO.transform)
			{
				Vector3 arrowPositionOffset;

				// With the Phone4Series framing, only the follow target is changed and visibility
				// is left alone.
				if (undergroundCamLoc == undergroundCamLocPhone4Series)
				{
					arrow.follow3DTransform = tempDigGO.transform;
				} else {
					if (showDigging == false)
					{
						arrow.SetRedSkin();
						arrow.direction = ZoneTileDirection.Left;
						arrowPositionOffset = new Vector3(1.4f, 0.0f);
						arrow.offset = arrowPositionOffset;
						arrow.follow2DTransform = null;
						arrow.follow3DTransform = tempDigGO.transform;
						arrow.SetText("Tap all the squares, then press the DIG button.");
						arrow.gameObject.SetActiveRecursively(true);
					}
					else
					{
						arrow.gameObject.SetActiveRecursively(false);
					}
				}
			}

			// hide it if done
			if (showDigging)
			{
				// Once every tile is marked, the arrow is hidden on every call.
				arrow.gameObject.SetActiveRecursively(false);
			}

			// Once every tile is dug, the stage advances to the single quest increment in stage 7.
			if (enough)
			{
				arrow.gameObject.SetActiveRecursively(false);
				digAnotherRoomStage++;
			}
		}

		if (digAnotherRoomStage == 7)
		{
				// Stage 8 has no block, so this runs once.
				MonoSingleton<QuestData>.instance.IncrementSingleQuestWithID("0x5244e09900800002", 1, -1);
				digAnotherRoomStage++;
		}
	}

	public bool DigAnotherRoom_ExitQuery()
	{
		return IsQuestCompleteAndSequentialQueueEmpty("0x5244e09900800002");
	}

	public void DigAnotherRoom_Exit()
	{
		// Restores the flag that stage 6 cleared.
		MonoSingleton<TutorialManager>.instance.saveMarkedTiles = true;


		// send bunny back to dance floor
		int i = 0;
		// Sends bunnies back toward the dance floor along row 5, now starting at column 6: two
		// bunnies go to (6, 5) and (7, 5).
		foreach (Transform child in Zone.instance.bunniesGroup)
		{
			FSMBunny bunny = child.GetComponent<FSMBunny>();
			if (bunny != null)
			{
				List<ZoneGridElement> goalPath = new List<ZoneGridElement>();
				goalPath = Zone.instance.AStarSearch((int)bunny.transform.position.x, -1 * (int)bunny.transform.position.y, 6 + i, 5);
				
				bunny.goalPath = goalPath;
				
				SimpleStateMachine fsm = bunny.GetComponent<SimpleStateMachine>();
				fsm.SetState("Move To Point");
				
				i++;
			}
		}

		prevStateName = currentStateName;
	}

	/////////////////////////////////////////////////////////////////
	/// PlaceTramp
	/////////////////////////////////////////////////////////////////
	public bool PlaceTramp_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02d3");
	}

	public void PlaceTramp_Enter()
	{
		currentStateName = "PlaceTramp";
		enterState();

		// Frames the new room, where the trampoline goes.
		MonoSingletonNoCreate<Camera_Underground>.instance.SetGameControlledPosition(undergroundCam2LocPhone4Series, false, false, 1.0f, false);

		ShowDialogBoxWithText("Perfect size! Let's drag the trampoline in there, and I'll show you something really cool!", "tutorial#DragTramp");
	}

	public void PlaceTramp()
	{
		// Stage 0 and stage 1 both wait for an idle queue, so the dialog is gone before the
		// decorate arrow shows.
		if (placeTrampStage == 0 && SequentialQueueIsEmpty_Query())
		{
			placeTrampStage++;
		}

		// Enables only the decorate button and points at it.
		if (placeTrampStage == 1 && SequentialQueueIsEmpty_Query())
		{
			HUDManager.instance.rightButtons.decorateBtn.Enable();
			arrow.SetRedSkin();
			arrow.direction = ZoneTileDirection.Right;
			arrow.offset = new Vector3(-92.0f, 0);
			arrow.follow2DTransform = HUDManager.instance.rightButtons.decorateBtn.transform;
			arrow.follow3DTransform = null;
			arrow.SetText("Tap here to put stuff in your burrow.");
			arrow.gameObject.SetActiveRecursively(true);

			placeTrampStage++;
		}

		if (placeTrampStage == 2)
		{
			if (popupModeBarPaint.shown == true)
			{
				arrow.SetRedSkin();
				arrow.direction = ZoneTileDirection.Up;
				arrow.offset = new Vector3(0.0f, -108.0f);
				arrow.follow2DTransform = popupModeBarPaint.furnitureButton.transform;
				arrow.follow3DTransform = null;
				arrow.SetText("Tap here to see your purchases.");
				arrow.gameObject.SetActiveRecursively(true);			

				placeTrampStage++;
			}
		}

		// Hides the arrow when the bar closes. Nothing in this class increments this state's
		// quest, so the exit waits for it to be completed elsewhere.
		if (placeTrampStage == 3)
		{
			if (popupModeBarPaint.shown == false)
			{
				arrow.gameObject.SetActiveRecursively(false);
			}
		}
	}

	public bool PlaceTramp_ExitQuery()
	{
		return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02d3");
	}

	public void PlaceTramp_Exit()
	{
		arrow.gameObject.SetActiveRecursively(false);

		prevStateName = currentStateName;
	}

	/////////////////////////////////////////////////////////////////
	/// InteractTramp
	/////////////////////////////////////////////////////////////////
	public bool InteractTramp_EnterQuery()
	{
		return IsQuestIncompleteAndHasntRun("0x512bd78f001c02d4");
	}

	public void InteractTramp_Enter()
	{
		currentStateName = "InteractTramp";
		enterState();

		// Gives camera control back so the player can find the trampoline.
		MonoSingletonNoCreate<Camera_Underground>.instance.ReleaseGameControl();

		ShowDialogBoxWithText("Now here's the cool part: pick up one of your bunnies and place it on the trampoline!", "tutorial#PickUpForTramp");
	}

	public void InteractTramp()
	{
		if (interactTrampStage == 0 && SequentialQueueIsEmpty_Query())
		{
			interactTrampStage++;
		}

		// Stays in this stage until a trampoline exists, then points at it once.
		if (interactTrampStage == 1)
		{
			Furniture tramp = GetMiniTramp();
			if (tramp != null)
			{
				arrow.SetRedSkin();
				arrow.direction = ZoneTileDirection.Left;
				arrow.offset = new Vector3(0.7f, 0.5f);
				arrow.follow2DTransform = null;
				arrow.follow3DTransform = tramp.transform;
				arrow.SetText("Put a bunny on here!");
				arrow.gameObject.SetActiveRecursively(true);

				interactTrampStage = 2;
			}
		}

		// Waits for the bounce quest, which nothing in this class increments. The tramp camera and
		// the praise dialog follow.
		if (interactTrampStage == 2 && MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02d4"))
		{
			// Hidden with SetActive, where most other steps use SetActiveRecursively.
			arrow.gameObject.SetActive(false);
			MiniTrampCamera();

			ShowDialogBoxWithText("Yay! You'll find lots of fun stuff for your bunnies to play with at McFluffin's Market.", "tutorial#Yay");
			
			interactTrampStage = 3;
		}

		if (interactTrampStage == 3)
		{
			if (SequentialQueueIsEmpty_Query())
			{
				interactTrampStage = 4;
			}
		}

		if (interactTrampStage == 4)
		{
			ShowDialogBoxWithText("Well, I think you have the hang of things. I'll leave you with a few more goals to help you turn this hole in the ground into a palace!", "tutorial#HangOfThings");
			
			interactTrampStage = 5;
		}

		if (interactTrampStage == 5)
		{
			if (SequentialQueueIsEmpty_Query())
			{
				interactTrampStage = 6;
			}
		}
	}

	public bool InteractTramp_ExitQuery()
	{
		// Until stage 6, both closing dialogs must be seen before the quest and queue checks are
		// even tried.
		if (interactTrampStage == 6)
		{
			return IsQuestCompleteAndSequentialQueueEmpty("0x512bd78f001c02d4");
		}
		return false;
	}

	public void InteractTramp_Exit()
	{
		// Hands the arrow to the quest log popup and leaves it on the quest log button after the
		// tutorial ends.
		popupQuestLog.arrow = arrow;
		arrow.SetRedSkin();
		arrow.direction = ZoneTileDirection.Left;
		arrow.offset = new Vector3(88.0f, 0.0f);
		arrow.follow2DTransform = HUDManager.instance.leftButtons.questLogBtn.transform;
		arrow.follow3DTransform = null;
		arrow.SetText("You have new goals!");
		arrow.gameObject.SetActiveRecursively(true);
		
		prevStateName = currentStateName;

		// The bunny card is allowed again from here on.
		MonoSingleton<TutorialManager>.instance.allowBunnyCard = true;

		MonoSingletonNoCreate<Camera_Underground>.instance.ReleaseGameControl();		
	}

	/////////////////////////////////////////////////////////////////
	/// Finish
	/////////////////////////////////////////////////////////////////
	public void Finish_Enter()
	{
        // Runs whenever the machine enters Finish; it has no queries or execute step.
        Debug.Log("Tut Finish_Enter NEW");
		
		// The name "Finish" is in togglePlantPatchesTouchable's list, so the enterState call below
		// makes the patches touchable.
		currentStateName = "Finish";

		// enterState locks everything first, and the lines after it unlock all of it. Swapping the
		// order would leave the game locked.
		enterState();
		SetWandering(true);

		// Increments the completion quest that NameBunny_Exit checks to skip its dialogs.
		MonoSingleton<QuestData>.instance.IncrementSingleQuestWithID("0x512bd78f001c02d5", 1, -1);

		MonoSingletonNoCreate<Camera_Underground>.instance.ReleaseGameControl();
		HUDManager.instance.leftButtons.setEnableAll(true);
		HUDManager.instance.rightButtons.setEnableAll(true);
		// Re-enables the dig mode bar's Go and Cancel that earlier steps disabled.
		popupDigging.buttonGo.Enable(true);
		popupDigging.buttonCancel.Enable(true);

        // Restores all the TutorialManager flags that enterState and the dig steps cleared.
        MonoSingleton<TutorialManager>.instance.allowBunnyCard = true;
        MonoSingleton<TutorialManager>.instance.saveMarkedTiles = true;
        MonoSingleton<TutorialManager>.instance.allowOpenStore = true;
        MonoSingleton<TutorialManager>.instance.allowUseDancefloor = true;
        MonoSingleton<TutorialManager>.instance.allowTouchFurniture = true;

        // Turns modal and card analytics on, logs the tutorial end event and flushes the modal and
        // card data.
        AnalyticsControl.recordModalAndCardAnalytics = true;
        AnalyticsControl.trackEvent("/tutorial#end");
        AnalyticsControl.flushModal();
        AnalyticsControl.flushCard();
	}

	#endregion
}
