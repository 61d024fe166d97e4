/*
 * Handles a plant being dragged as food for bunnies. Start builds a quarter-scale, half-turned
 * copy of plantMesh under this object and shows only its "Alive" branch. TouchDragStart hides the
 * furniture mode bar and notes whether the touch began inside the camera's drag border. Each
 * TouchDrag frame finds the bunny nearest on screen within 100 pixels, sets that bunny's attention
 * states and places the plant. TouchDragRelease feeds that bunny or returns the item to inventory,
 * then refreshes and reshows the mode bar if it is shown.
 */
using UnityEngine;

public class Plant : DragObject {
	public GameObject plantMesh;
	[HideInInspector]
	public GameObject mesh;
	public float zDepth;
	/// <summary>
	/// When a bunny is in range, TouchDrag places the plant at world z = -liftZOffset + 1, which is
	/// -2 with the default of 3.
	/// </summary>
	float liftZOffset=3;
	Vector3 lastGoodDragPosition;
	
	/// <summary>
	/// Set from the ModeBar_Furniture popup's shown flag at drag start and read again from the
	/// popup on release.
	/// </summary>
	bool modeBarOpen;
	
	/// <summary>
	/// While true, camera border scrolling is held back until the touch first leaves the border, so
	/// a drag that starts there does not scroll at once.
	/// </summary>
	bool startedInDragBorder;
	
	// Use this for initialization
	public void Awake(){
		// Set in Awake so zone is ready before TouchDrag and TouchDragRelease read
		// zone.bunniesGroup.
		zone=Zone.instance;
	}
	
	public override void Start () {
		base.Start();
		mesh=(GameObject)Instantiate(plantMesh);
		mesh.transform.parent=transform;
		mesh.transform.localPosition=Vector3.zero;
		mesh.transform.localRotation=Quaternion.identity;
		mesh.transform.localScale=new Vector3(0.25f,0.25f,0.25f);
		mesh.transform.Rotate(new Vector3(0,180,0));
		
		//name it to the current plant
		mesh.name = itemDef.inGameName;
		
		//set alive and dead state of plant
		Transform alive=mesh.transform.Find("Alive");
		if(alive!=null){
			alive.gameObject.SetActiveRecursively(true);
			
			//loop through everything
			foreach(Transform g in alive){
				// Iterating a Transform visits only its direct children, so only renderers one
				// level under "Alive" get _DayCycle set to 0.
				if(g.renderer!=null){
					//set the day cycle state
					g.renderer.material.SetFloat("_DayCycle",0);
				}
			}
		}
		
		Transform dead=mesh.transform.Find("Dead");
		if(dead!=null){
			dead.gameObject.SetActiveRecursively(false);
		}
		
		touchableType = TouchableType.Furniture;
	}
	
	/// <summary>
	/// An explicit inGuid of 1 or more always wins; otherwise an existing guid of 1 or more is
	/// kept; only when neither holds is a new "normal" guid requested. Init(42) sets 42, and Init()
	/// with guid 0 requests one.
	/// </summary>
	public override void Init(int inGuid=-1){
		//set and register guid
		if(inGuid>=1){
			guid=inGuid;	
		}else if(guid<1){
			guid=NetworkControl.instance.guidControl.requestGUID("normal");
		}	
	}

	public override void TouchDragStart(){
		base.TouchDragStart();
		
		// The mode bar is hidden for the whole drag; TouchDragRelease shows it again with
		// DragShow.
		Popup_ModeBar_Inventory popup_ModeBar_Inventory = (Popup_ModeBar_Inventory) HUDManager.instance.GetPopupPrefabWithName("ModeBar_Furniture");
		modeBarOpen=popup_ModeBar_Inventory.shown;
		if(modeBarOpen){
			popup_ModeBar_Inventory.DragHide();
		}
		
		lastGoodDragPosition=transform.position;
		
		startedInDragBorder=false;
		Vector2 touchPos=GetTouchPos();
		if(Camera_Underground.instance.IsInDragBorder(touchPos)){
			startedInDragBorder=true;
		}
		
	}
	public override void TouchDrag(){
		Vector2 touchPos=GetTouchPos();
		
		if(!startedInDragBorder){
			Camera_Underground.instance.ProcessBorderDrag(touchPos);
		}else{
			if(!Camera_Underground.instance.IsInDragBorder(touchPos)){
				startedInDragBorder=false;
			}
		}
			
		
		
		Camera cam=Camera_Underground.instance.cam;
		Vector3 dragPointerFar=cam.ScreenToWorldPoint(new Vector3(touchPos.x,touchPos.y,cam.transform.position.z*-1+zDepth));
		dragPointerFar.y*=-1;
		Vector3 dragPointerClose=cam.ScreenToWorldPoint(new Vector3(touchPos.x,touchPos.y,cam.transform.position.z*-1));
		dragPointerClose.y*=-1;
		
		float minDistFromBunny=0;
		SimpleStateMachine closestBunnyStateMachine=null;
		
		// Nearest-bunny search in screen space. The null check lets the first bunny within 100
		// pixels be taken even though minDistFromBunny starts at 0. For bunnies at 150, 80 and 40
		// pixels, 150 is skipped, 80 is taken, then 40 replaces it.
		Vector2 plantScreenPos2d = (Vector2)cam.WorldToScreenPoint(transform.position);
		foreach(Transform t in Zone.instance.bunniesGroup){
			Vector2 bunnyScreenPos2d = (Vector2)cam.WorldToScreenPoint(t.position);
			float dist=Vector2.Distance(plantScreenPos2d,bunnyScreenPos2d);
			if(dist<minDistFromBunny || closestBunnyStateMachine==null){
				if(dist<=100){
					minDistFromBunny=dist;
					closestBunnyStateMachine=t.GetComponent<SimpleStateMachine>();
				}
			}
		}

		if(closestBunnyStateMachine!=null){
			// Only a bunny that is idling or asleep is moved into the attention transition; a
			// bunny in any other state is left alone.
			if(closestBunnyStateMachine.GetCurrentState()=="Idle Anim" || closestBunnyStateMachine.GetCurrentState()=="Sleep"){
				closestBunnyStateMachine.SetState("Food Attention Transition");
			}
		}
		
		// Every other bunny still in "Food Attention" is forced out, so at most the nearest bunny
		// stays attentive while the plant moves.
		foreach(Transform t in zone.bunniesGroup){
			SimpleStateMachine ssm=t.GetComponent<SimpleStateMachine>();
			if(closestBunnyStateMachine!=ssm){
				if(ssm.GetCurrentState()=="Food Attention"){
					ssm.ForceExitCurrentState();
				}
			}	
		}
		
		
		if(closestBunnyStateMachine==null){
			// With no bunny near, the plant sits at a screen depth that grows with zoom. zDifMod
			// clamps (zoomDistance - 2) / 3 to 0..1, and zDif = 1 + 2 * zDifMod, so zoom 2 gives
			// 1, 3.5 gives 2, and 5 or more gives 3.
			float zDifMod = Mathf.Clamp((Camera_Underground.instance.zoomDistance-2)/3f,0,1);
			float zDif=1+2*zDifMod;
			
			Vector3 touchPosWorld=cam.ScreenToWorldPoint(new Vector3(touchPos.x,touchPos.y,zDif));
			transform.position=new Vector3(touchPosWorld.x,touchPosWorld.y,touchPosWorld.z);
			HUDManager.instance.globalIconRejectDrag.active=true;
			// The reject icon follows the plant on the HUD, offset by (0, 100).
			HUDManager.instance.globalIconRejectDrag.transform.position=(Vector3)PlatformManager.instance.WorldToHUDPoint(transform.position,new Vector2(0,100));
		}else{
			HUDManager.instance.globalIconRejectDrag.active=false;
			// x and y come from projecting the touch at the depth of the z = -2 plane, and z is
			// then set to -2 directly.
			Vector3 touchPosWorld=cam.ScreenToWorldPoint(new Vector3(touchPos.x,touchPos.y,cam.transform.position.z*-1-liftZOffset+1));
			transform.position=new Vector3(touchPosWorld.x,touchPosWorld.y,-liftZOffset+1);
		}
	}
	
	public override void TouchDragRelease(Vector2 inPos){
		
		//get closest bunny
		float minDistFromBunny=0;
		SimpleStateMachine closestBunnyStateMachine=null;

		Camera cam=Camera_Underground.instance.cam;
		Vector2 plantScreenPos2d = (Vector2)cam.WorldToScreenPoint(transform.position);
		foreach(Transform t in zone.bunniesGroup){
			Vector2 bunnyScreenPos2d = (Vector2)cam.WorldToScreenPoint(t.position);
			float dist=Vector2.Distance(plantScreenPos2d,bunnyScreenPos2d);
			if(dist<minDistFromBunny || closestBunnyStateMachine==null){
				if(dist<=100){
					minDistFromBunny=dist;
					closestBunnyStateMachine=t.GetComponent<SimpleStateMachine>();
				}
			}
		}
		
		if(closestBunnyStateMachine!=null){
			// "Eat Food From Drag" is accepted as well, so a bunny that is already eating can be
			// fed another plant.
			if(closestBunnyStateMachine.GetCurrentState()=="Idle Anim" ||
				closestBunnyStateMachine.GetCurrentState()=="Food Attention Transition" ||
				closestBunnyStateMachine.GetCurrentState()=="Food Attention" ||
				closestBunnyStateMachine.GetCurrentState()=="Sleep" ||
				closestBunnyStateMachine.GetCurrentState()=="Eat Food From Drag"){
				FSMBunny fsm=closestBunnyStateMachine.GetComponent<FSMBunny>();
				fsm.fxEatFoodSpray=itemDef.plantChewFXPrefab.name;
				closestBunnyStateMachine.SetState("Eat Food From Drag");	
				SimpleStateMachine ssm=closestBunnyStateMachine.GetComponent<SimpleStateMachine>();
				// Read back after SetState, so this sets the delayTimer of the state just entered.
				ssm.currentState.delayTimer=ssm.currentState.delayTime;
				
				fsm.AddEnergy(itemDef.plantGiveEnergy, false);
				
				LoggingControl.logInventoryAction(guid, LogInvItemType.Food, itemDef.defID, LogInvAction.PlaceInWorldOrFeed, 0, fsm.guid);
				CountData.instance.IncrementCount(itemDef.defID, CountType.PlantFed, 1);
				fsm.AddExperience((int)itemDef.plantGiveExperience);

				AudioManager.PlaySound("bv_eat",fsm.transform.position);

				MonoSingleton<QuestData>.instance.IncrementQuestWithID(itemDef.plantFeedQuest, 1);
				
				// The plant slides to 0.2 below the bunny over 1 second and tips to -90 on x over
				// 0.5 seconds. After a 1-second delay it starts shrinking toward zero over 5
				// seconds, and the object is destroyed 5 seconds after release.
				iTween.MoveTo(gameObject,
					iTween.Hash(
						"position",closestBunnyStateMachine.transform.position+new Vector3(0,-0.2f,0),
						"time",1,
						"isLocal",false,
						"easeType","easeOutQuad"
					)
				);
				
				iTween.RotateTo(gameObject,
					iTween.Hash(
						"x",-90,
						"time",0.5,
						"easeType","easeOutQuad"
					)
				);
				
				iTween.ScaleTo(gameObject,
					iTween.Hash(
						"scale",new Vector3(0,0,0),
						"time",5.0f,
						"delay",1
					)
				);
				
				//destroy
				Destroy(gameObject,5);
				
			}else{
				// A bunny in range but in a state not listed above does not eat; the item goes
				// back to inventory.
				HUDManager.instance.globalIconRejectDrag.active=false;
				ReturnToInventory(false);
			
			}
		}else{
			HUDManager.instance.globalIconRejectDrag.active=false;
			ReturnToInventory(false);
		}
		
		// Cleared on every path, so the reject icon never stays on screen after a drag.
		HUDManager.instance.globalIconRejectDrag.active=false;
		
		Popup_ModeBar_Inventory popup_ModeBar_Inventory = (Popup_ModeBar_Inventory) HUDManager.instance.GetPopupPrefabWithName("ModeBar_Furniture");
		// Reads shown from the popup again instead of the value saved at drag start.
		modeBarOpen=popup_ModeBar_Inventory.shown;
		if(modeBarOpen){
			popup_ModeBar_Inventory.RefreshButtons(true);
			popup_ModeBar_Inventory.DragShow();
		}
	}
	
}
