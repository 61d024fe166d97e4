/*
 * Manages one garden plot as it moves through Overgrown, Clear, FallingSeeds, GrowingPlant,
 * FullGrownPlant and PaidPlant. Init gives the plot a guid and registers it for touches. PlantSeed
 * then places a sign and one plant mesh per spot. Update advances timeSincePlanted by the
 * day-cycle multiplier, lets SetStateFromTime promote the plot to FullGrownPlant, and eases the
 * meshes from start to end scale and offset. SetState alone manages the seed button, the
 * ready-to-pick effect, the offscreen tag and the open actions popup. Touching a grown plot calls
 * Pick, which adds the food to inventory under reservedFoodGuid and lets ClearOut reset the plot
 * to Clear.
 */
using UnityEngine;
using BVModels;
using BVSerializer;
[System.Serializable]
public class PlantPatchSpot{
	public Transform[] plantSpots;	
}

public class PlantPatch : Touchable {
	/// <summary>
	/// While true, Update stops advancing growth.
	/// </summary>
	public bool paused;	
	public bool isBeingWorkedOn;
	
	Animation meshAnim;
	
	float liftZOffset=3;
	
	public float zDepth;
	
	/* Seed Button */
	public GameObject seedButton;
	/// <summary>
	/// Created the first time the plot enters Clear and reused after that; it is hidden in every
	/// other state.
	/// </summary>
	GameObject seedButtonInst;
	public Transform seedButtonLocator;
	
	Zone zone;
	
	
	/* Highlighting */
	public GameObject highlightPrefab;
	GameObject instHighlight;
	
	
	/* Plant state */
	public PlantPatchCurrentState state=PlantPatchCurrentState.Overgrown;
	
	public InventoryItemDef plantDef;
	/// <summary>
	/// Compared with timeSincePlanted, which grows by Time.deltaTime times the day-cycle
	/// multiplier, so both use the same units.
	/// </summary>
	public int growthTime;
	public int pickTime;
	public int bonusTime;
	
	/// <summary>
	/// Advanced by Update and by giveCreditForPlantsGrowingWhileAppClosed, and reset to 0 by
	/// ClearOut.
	/// </summary>
	public double timeSincePlanted;
	
	/// <summary>
	/// While false, plant meshes and the ready effect are hidden and growth scaling is skipped.
	/// </summary>
	bool onCamera = true;
	
	bool touchable=true;
	
	public PlantPatchSpot[] plantSpotArray;
	/// <summary>
	/// One transform per spot of the chosen layout, in spot order; null when nothing is planted.
	/// </summary>
	Transform[] instPlants;
	/// <summary>
	/// Throttles UpdateScaleAndOffset to changes of at least 0.001; SetState resets it to 0.
	/// </summary>
	float lastUpdatedGrowthPercent;
	
	public GameObject overGrownPrefab;
	GameObject instOvergrownObj;
	
	public GameObject signPrefab;
	public GameObject signPos;
	GameObject instSign;
	
	public GameObject FXReadyToPickPrefab;
	public GameObject FXReadyToPickPos;
	GameObject instFXReadyToPick;
	
	public int worldID=-1;
	public int guid=-1;
	
	public Vector2 weedGrowthTimeRange;
	/// <summary>
	/// Drawn from weedGrowthTimeRange by SetRandomWeedGrowthTime, which Init calls.
	/// </summary>
	float weedGrowthTime=3;
	
	/// <summary>
	/// -1 means no id yet. The id is requested when needed, kept while the plant grows, and becomes
	/// the inventory item's guid when the plant is picked.
	/// </summary>
	public int reservedFoodGuid=-1;
	
	public GameObject[] weedTypes;
	GameObject instWeed;
	
	public DeltaRemoteSerializable<PlantPatchState> serializer;
	
	/// <summary>
	/// A guid is requested only when none of 1 or more is set. Zone is assigned here, so SetState's
	/// popup refresh does nothing until Init has run.
	/// </summary>
	public void Init(){
		if(guid<1){
			guid=MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("plantPatch");
		}
		
		serializer = new DeltaRemoteSerializable<PlantPatchState>(this);
		
		touchUsingHUDCamera=false;
		gameObject.layer=14;
		
		zone=Zone.instance;
		
		TouchRegister("WorldUI");
		
		touchableType = TouchableType.PlantPatch;
		
		SetRandomWeedGrowthTime();
	}
	
	/// <summary>
	/// Does nothing if overgrowth already exists; otherwise it creates it and forces the Overgrown
	/// state.
	/// </summary>
	public void CreateOvergrowth(){
		if(instOvergrownObj==null){
			instOvergrownObj=(GameObject)Instantiate(overGrownPrefab);
			instOvergrownObj.transform.parent=transform;
			instOvergrownObj.transform.localPosition=Vector3.zero;
			SetState(PlantPatchCurrentState.Overgrown);
		}
	}
	
	public void RemoveOvergrowth(bool inFanfare=true){
		// Only an Overgrown plot is cleared; in any other state this call does nothing.
		if(state==PlantPatchCurrentState.Overgrown){
			
			if(instOvergrownObj!=null){
				Destroy(instOvergrownObj);
				instOvergrownObj=null;
			}
			
			SetState(PlantPatchCurrentState.Clear);	
		}
		
	}
	
	public void SetRandomWeedGrowthTime(){
		// Uses the float overload, so the result can be any value from x to y.
		weedGrowthTime=Random.Range(weedGrowthTimeRange.x,weedGrowthTimeRange.y);
	}
	
	public void FinishGrowingNow(int inStarCost){
		// Charges only when the stars suffice: with 10 stars and a cost of 10 it goes ahead and
		// leaves 0, and with 9 stars nothing happens.
		if((PlayerData.instance.stars-inStarCost)>=0){
			PlayerData.instance.SubtractStars(inStarCost);
			LoggingControl.logCurrencyAction(LogCurrencyType.Stars,-inStarCost,PlayerData.instance.stars,LogCurrencySourceType.SpeedUp,LogCurrencySourceId.Seed,plantDef.defID);
			
			//make sure it has a reserve id
			if(reservedFoodGuid<1){
				reservedFoodGuid=MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("normal");	
			}
			LoggingControl.logInventoryAction(reservedFoodGuid,LogInvItemType.Food,plantDef.defID,LogInvAction.PlaceOnFurnitureInertOrSpeedUp,inStarCost);
			
			// Setting time to growthTime makes the growth percent 1, so SetStateFromTime keeps
			// FullGrownPlant on the next Update.
			timeSincePlanted=growthTime;
			SetState(PlantPatchCurrentState.FullGrownPlant);
			if(zone.selectedPlantPatch == transform){
				zone.popup_PlantPatch_Actions.UpdateUI();
			}
		}
	}
	
	public void SetState(PlantPatchCurrentState inState){
		state=inState;
		// Resetting this makes the next UpdateScaleAndOffset treat any growth of 0.001 or more as
		// a change.
		lastUpdatedGrowthPercent=0;
		
		switch(state){
		case PlantPatchCurrentState.Clear:
			///////
			// CLEAR STATE - has not been planted
			///////
			if(seedButtonInst==null){
				seedButtonInst=(GameObject)Instantiate(seedButton);
				seedButtonInst.transform.parent=seedButtonLocator;
				seedButtonInst.transform.localPosition=Vector3.zero;
			}
			seedButtonInst.SetActiveRecursively(true);
			// The intro clip plays at once, and the idle clip is queued to start after other
			// playing clips finish.
			seedButtonInst.animation.PlayQueued("seedButton_In",QueueMode.PlayNow);
			seedButtonInst.animation.PlayQueued("seedButton_Idle",QueueMode.CompleteOthers);
			
			break;
			
		default:
			if(seedButtonInst!=null){
				if(seedButtonInst.active){
					seedButtonInst.SetActiveRecursively(false);
				}
			}
			break;
		}
		
		// The ready-to-pick effect exists only in FullGrownPlant and is destroyed on any other
		// state.
		if(inState!=PlantPatchCurrentState.FullGrownPlant){
			if(instFXReadyToPick!=null){
				Destroy(instFXReadyToPick);
				instFXReadyToPick=null;	
			}
		}
		
		if(inState!=PlantPatchCurrentState.FullGrownPlant){
			gameObject.GetComponent<OffscreenTag>().enabled=false;
		}else{
			// The offscreen tag is on only for a fully grown plot in the player's own den.
			if(UserControl.IsMyDen==true){
				gameObject.GetComponent<OffscreenTag>().enabled=true;
			}else{
				gameObject.GetComponent<OffscreenTag>().enabled=false;
			}
		}
		
		switch(inState){
		case PlantPatchCurrentState.FullGrownPlant:
			// The effect and the "Plants Ready" sound are recreated each time FullGrownPlant is
			// set; the effect starts hidden if the plot is off camera.
			if(instFXReadyToPick!=null){
				Destroy(instFXReadyToPick);	
			}
			instFXReadyToPick=(GameObject)Instantiate(FXReadyToPickPrefab);
			instFXReadyToPick.transform.parent=FXReadyToPickPos.transform;
			instFXReadyToPick.transform.localPosition=Vector3.zero;
			AudioManager.PlaySound("Plants Ready",transform.position);
			
			if(onCamera==false){
				instFXReadyToPick.SetActive(false);
			}

			break;
		}
		
		if(zone!=null){
			if(zone.selectedPlantPatch==transform){
				zone.popup_PlantPatch_Actions.UpdateUI();
			}
		}
		
	}
	
	
	public void SetStateFromTime(){
		// Only time-driven states continue. PaidPlant is not excluded, so it is replaced by
		// FullGrownPlant or GrowingPlant according to time.
		if(state==PlantPatchCurrentState.Clear){
			return;
		}else if(state==PlantPatchCurrentState.FallingSeeds){
			return;
		}else if(state==PlantPatchCurrentState.Overgrown){
			return;
		}
		
		PlantPatchCurrentState newState=state;
		if(timeSincePlanted>=growthTime){
			newState=PlantPatchCurrentState.FullGrownPlant;
		}else if(timeSincePlanted<growthTime){
			newState=PlantPatchCurrentState.GrowingPlant;
		}
		
		if(state!=newState){
			SetState(newState);
		}
	}
	
	public void UpdateScaleAndOffset(bool inForce=false){
		if(instPlants!=null){
			// growthPercent = min(1, timeSincePlanted / growthTime); with growthTime 100 and 25
			// elapsed it is 0.25. Scale eases out quadratically between the def's start and end
			// scale, and the offset moves linearly.
			float growthPercent=(float)Mathf.Min(1,(float)(timeSincePlanted/growthTime));
			
			if(inForce || growthPercent-lastUpdatedGrowthPercent>=0.001f){
				if(onCamera==true || inForce==true){
					foreach(Transform t in instPlants){
						float newScale=Quadratic.EaseOut(growthPercent,plantDef.plantStartTransformState.scale,plantDef.plantEndTransformState.scale,1);
						t.localScale=new Vector3(newScale,newScale,newScale);
						Vector3 offset=Vector3.zero;
						offset.x=Linear.EaseNone(growthPercent,plantDef.plantStartTransformState.offSet.x,plantDef.plantEndTransformState.offSet.x,1);
						offset.y=Linear.EaseNone(growthPercent,plantDef.plantStartTransformState.offSet.y,plantDef.plantEndTransformState.offSet.y,1);
						offset.z=Linear.EaseNone(growthPercent,plantDef.plantStartTransformState.offSet.z,plantDef.plantEndTransformState.offSet.z,1);
						t.localPosition=offset;
					}
				}
				
				// This advances even when off camera, so SetOnCamera(true) forces an update to
				// catch the meshes up.
				lastUpdatedGrowthPercent=growthPercent;
			}
		}
		
	}
	
	/// <summary>
	/// A negative deltaTimeIn means use the time since GlobalDataControl's lastStateTs. For
	/// example, 3600 seconds away adds 3600 to timeSincePlanted, with no day-cycle multiplier. A
	/// negative gap adds nothing, and the state changes on the next Update.
	/// </summary>
	public void giveCreditForPlantsGrowingWhileAppClosed(double deltaTimeIn=-1){
		if(state==PlantPatchCurrentState.Clear){
			return;
		}else if(state==PlantPatchCurrentState.FallingSeeds){
			return;
		}else if(state==PlantPatchCurrentState.Overgrown){
			return;
		}
		
		
		double deltaTime=0;
		if(deltaTimeIn<0){
			deltaTime=EpochUtils.getNowUTCSeconds()-GlobalDataControl.instance.lastStateTs;
		}else{
			deltaTime=deltaTimeIn;
		}
		
		if(deltaTime<0){
			return;	
		}
		
		timeSincePlanted+=deltaTime;
		
	}
	
	#region onCam
	public void SetOnCamera(bool inSet){
		onCamera=inSet;
		if(inSet==true){
			if(instPlants!=null){
				foreach(Transform t in instPlants){
					t.gameObject.SetActive(true);
				}
			}
			if(instFXReadyToPick!=null){
				instFXReadyToPick.SetActive(true);
			}
			// Forced because scaling was skipped while the plot was hidden.
			UpdateScaleAndOffset(true);
		}else{
			if(instPlants!=null){
				foreach(Transform t in instPlants){
					t.gameObject.SetActive(false);
				}
			}
			if(instFXReadyToPick!=null){
				instFXReadyToPick.SetActive(false);
			}
		}
	}
	#endregion
	
	// Update is called once per frame
	public void Update () {
		// Order matters: time is advanced before the state is set from it and the meshes are
		// rescaled.
		if(SceneControl.gameFullyLoaded==false){
			return;
		}
		
		if(paused==true){
			return;
		}
		
		if(state==PlantPatchCurrentState.Clear){
			return;
		}else if(state==PlantPatchCurrentState.Overgrown){
			return;
		}
		
		timeSincePlanted+=Time.deltaTime*MonoSingleton<DayCycleManager>.instance.timeMultiplier;
		
		SetStateFromTime();
		
		UpdateScaleAndOffset();
	}
	
	public void Pick(){
		
		
		//figure out quests and count stuff
		switch(state){
		case PlantPatchCurrentState.FullGrownPlant:
		case PlantPatchCurrentState.PaidPlant:
			//also add to counter
			CountData.instance.IncrementCount(plantDef.defID,CountType.PlantPicked,1);
			
			//figure out quest stuff
			foreach(PlayerQuestDef pqd in MonoSingleton<QuestData>.instance.playerQuestDefs){
				if(pqd.isPickVeggies>=1){
					MonoSingleton<QuestData>.instance.IncrementQuestWithID(pqd.questID,1);
				}
			}
			if(plantDef.plantPickQuest!=string.Empty && plantDef.plantPickQuest!="-1"){
				//add quest
				MonoSingleton<QuestData>.instance.IncrementQuestWithID(plantDef.plantPickQuest,1);
			}
			
			break;
		}
		
		//make sure it has a reserve id
		if(reservedFoodGuid<1){
			reservedFoodGuid=MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("normal");	
		}
		

			
		switch(state){
		case PlantPatchCurrentState.FullGrownPlant:
		case PlantPatchCurrentState.PaidPlant:
			// A paid plant gives no pick experience but still goes into inventory.
			if(state!=PlantPatchCurrentState.PaidPlant){
				PlayerData.instance.AddExperienceWithText(plantDef.plantPickExperience,transform.position);
			}
			LoggingControl.logInventoryAction(reservedFoodGuid,LogInvItemType.Food,plantDef.defID,LogInvAction.PlaceInInventoryOrHarvestOrRemove);
			// The item takes reservedFoodGuid, and the id is then cleared so the next planting
			// gets a new one.
			PlayerData.instance.AddInventoryItemWithDefID(plantDef.defID,true,reservedFoodGuid);
			reservedFoodGuid=-1;
			ClearOut();
			zone.SelectTouchable(null);
			break;
		case PlantPatchCurrentState.GrowingPlant:
			zone.SelectTouchable(null);
			break;
		}
		
	}
	
	/// <summary>
	/// SetState(Clear) runs first, which shows the seed button and drops the ready effect. Then the
	/// plant data, meshes, weed, sign and timer are cleared. instPlants is nulled only when it has
	/// entries.
	/// </summary>
	public void ClearOut(){
		//remove from data
		PlantPatchDataControl.instance.dataManager.removeChild(this);
		//reset stuffs
		SetState(PlantPatchCurrentState.Clear);
		meshAnim=null;
		plantDef=null;
		collider.enabled=true;
		if(instPlants!=null){
			if(instPlants.Length>0){
				foreach(Transform t in instPlants){
					Destroy(t.gameObject);
				}
				instPlants=null;
			}
		}
		if(instWeed!=null){
			Destroy(instWeed);	
		}
		if(instSign!=null){
			Destroy(instSign);
		}
		if(instFXReadyToPick!=null){
			Destroy(instFXReadyToPick);
		}
		instWeed=null;
		instSign=null;
		instFXReadyToPick=null;
		timeSincePlanted=0;
	}
	
	public void PrepareForSeeds(){
		if(state==PlantPatchCurrentState.Clear){
			// Flattens the collider to height 0.2, centred at 0.1, while seeds fall; PlantSeed
			// raises it to height 2, centred at 1.
			BoxCollider bc=(BoxCollider)collider;
			bc.size=new Vector3(bc.size.x,0.2f,bc.size.z);
			bc.center=new Vector3(bc.center.x,0.1f,bc.center.z);
			
			SetState(PlantPatchCurrentState.FallingSeeds);
		}
	}
	
	public GameObject GetChild(GameObject inParent,string name){
		// Searches this patch's own hierarchy, inactive objects included, and returns the first
		// object with that name or null.
		Component[] childTransforms=GetComponentsInChildren(typeof(Transform),true);
		foreach(Transform t in childTransforms){
			if(t.gameObject.name==name){
				return t.gameObject;
			}
		}
		return null;
	}
	
	public void SetSignIcon(){
		if(instSign==null){
			return;
		}
		instSign.GetComponent<Sign>().iconLoader.SetTextureAndReload(plantDef.iconName,string.Empty);
	}
	
	/// <summary>
	/// Arguments below 0 mean "take from plantDef": growthTimeIn 300 overrides the def's growth
	/// time, and -1 keeps it. A restored plot passes its saved guid and elapsed time.
	/// </summary>
	public void PlantSeed(string inPlantDefID,int reservedGuidIn=-1,double timeSincePlantedIn=-1,int growthTimeIn=-1,int pickTimeIn=-1,int bonusTimeIn=-1){
		
		// Overgrowth is removed first so that seeding an overgrown plot goes ahead in the Clear
		// state.
		if(state==PlantPatchCurrentState.Overgrown){
			RemoveOvergrowth(false);	
		}
		
		if(state==PlantPatchCurrentState.Clear || state==PlantPatchCurrentState.FallingSeeds){
			
			//make sure it has a reserve id
			if(reservedGuidIn<1){
				reservedFoodGuid=MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("normal");	
			}else{
				reservedFoodGuid=reservedGuidIn;
			}
			
			//get info
			plantDef=MonoSingleton<ItemData>.instance.GetItemDefWithDefID(inPlantDefID);
			
			// Currency is logged only after the game has fully loaded; a gem cost takes precedence
			// over a star cost.
			if(SceneControl.gameFullyLoaded==true && plantDef!=null){
				if(plantDef.storeCost>0){
					LoggingControl.logCurrencyAction(LogCurrencyType.Gems,-plantDef.storeCost,PlayerData.instance.gems,LogCurrencySourceType.Store,LogCurrencySourceId.Seed,plantDef.defID);
				}else if(plantDef.storeStarCost>0){
					LoggingControl.logCurrencyAction(LogCurrencyType.Stars,-plantDef.storeStarCost,PlayerData.instance.stars,LogCurrencySourceType.Store,LogCurrencySourceId.Seed,plantDef.defID);
				}
			}
			
			if(growthTimeIn<0){
				if(plantDef!=null) growthTime=plantDef.plantGrowthTime;
			}else{
				growthTime=growthTimeIn;	
			}
			
			if(pickTimeIn<0){
				if(plantDef!=null) pickTime=plantDef.plantPickTime;
			}else{
				pickTime=pickTimeIn;	
			}
			
			if(bonusTimeIn<0){
				if(plantDef!=null) bonusTime=plantDef.plantBonusTime;
			}else{
				bonusTime=bonusTimeIn;	
			}
			
			//change colider size
			BoxCollider bc=(BoxCollider)collider;
			bc.size=new Vector3(bc.size.x,2,bc.size.z);
			bc.center=new Vector3(bc.center.x,1,bc.center.z);
			
			//add growth
			if(plantDef!=null){
				
				//add sign
				instSign=(GameObject)Instantiate(signPrefab);
				instSign.transform.parent=signPos.transform;
				instSign.transform.localPosition=Vector3.zero;
				AudioManager.PlaySound("bv_plantSignEnter",transform.position);
				
				SetSignIcon();
				
				/* Plant logic */
				if(timeSincePlantedIn>=0){
					timeSincePlanted=timeSincePlantedIn;
				}else{
					timeSincePlanted=0;
				}
				
				// Zero or negative copy counts are raised to 1 on the shared def, so the spot
				// index below is never negative.
				if(plantDef.plantGrowingAmount<=0){
					plantDef.plantGrowingAmount=1;
				}
				
				instPlants=new Transform[plantDef.plantGrowingAmount];
				
				SetState(PlantPatchCurrentState.GrowingPlant);
				
				//name
				gameObject.name=plantDef.plantPatchName;
				
				if(zone.selectedPlantPatch == transform){
					zone.popup_PlantPatch_Actions.UpdateTitle(plantDef.plantPatchName);
					zone.popup_PlantPatch_Actions.UpdateUI();
				}

				int i=0;
				
				// The instPlants array is sized by plantGrowingAmount, so the chosen layout must
				// not have more spots than that count.
				foreach(Transform t in plantSpotArray[plantDef.plantGrowingAmount-1].plantSpots){	
					GameObject plantPrefab=MonoSingleton<PrefabManager>.instance.GetPrefabWithID(plantDef.plantGrowingResource,Vector3.zero,default(Quaternion));
					/* plant */
					
					Plant p=plantPrefab.GetComponent<Plant>();
					GameObject plant=(GameObject)Instantiate(p.plantMesh);
					// The prefab instance is used only to read plantMesh. It is destroyed without
					// its resource being freed at zero references, so the mesh source stays
					// loaded.
					LoadedResource plantPrefabLoadedResource = p.gameObject.GetComponent<LoadedResource>();
					plantPrefabLoadedResource.triggersFreeResourceAtZeroRefCount=false;
					Destroy(p.gameObject);
					
					plant.transform.parent=t;
					plant.transform.localPosition=Vector3.zero;
					Transform alive=plant.transform.Find("Alive");
					if(alive!=null){
						alive.gameObject.SetActiveRecursively(true);
					}
					
					Transform dead=plant.transform.Find("Dead");
					if(dead!=null){
						dead.gameObject.SetActiveRecursively(false);
					}
					
					instPlants[i]=plant.transform;
					i++;
				}

				UpdateScaleAndOffset(true);
				
			}else{
				// With no def found, the plot stays in its state, but the reserve id and collider
				// changes above still apply.
				Debug.Log("plantDef is null: "+inPlantDefID);	
			}
			
		}
	
		
	}
	
	public void Highlight(){
		// At most one highlight exists at a time, and UnHighlight removes it.
		if(instHighlight==null){
			instHighlight=(GameObject)Instantiate(highlightPrefab);
			instHighlight.transform.parent=transform;
			instHighlight.transform.localPosition=Vector3.zero;
		}
	}
	
	public void UnHighlight(){
		if(instHighlight!=null){
			Destroy(instHighlight);
			instHighlight=null;
		}
	}
	
	public override bool TouchRelease(){
		
		if(touchable==true){
			if(state==PlantPatchCurrentState.FullGrownPlant || state==PlantPatchCurrentState.PaidPlant){
				AudioManager.PlaySound("Plants Picked");	
				Pick();
			}else if(state!=PlantPatchCurrentState.Overgrown && state!=PlantPatchCurrentState.Clear && state!=PlantPatchCurrentState.FallingSeeds){
				zone.SelectTouchable(this);
			}else{
				zone.SelectTouchable(null);
				if(state==PlantPatchCurrentState.Clear){
					AudioManager.PlaySound("bv_select");
					HUDManager.instance.ShowPopup("ModeBar_Seed",false,false);
				}
			}
		}
		return true;
	}
	
	public void SetTouchable(bool isTouchable){
		touchable=isTouchable;
		
		// With no seed button yet, only the flag changes; when shown, the button appears only in
		// the Clear state.
		if(seedButtonInst==null){
			return;
		}

		if(isTouchable){
			//show
			if(state==PlantPatchCurrentState.Clear){
				seedButtonInst.SetActiveRecursively(true);
				seedButtonInst.animation.PlayQueued("seedButton_In",QueueMode.PlayNow);
				seedButtonInst.animation.PlayQueued("seedButton_Idle",QueueMode.CompleteOthers);
			}
		}else{
			//hide
			if(seedButtonInst.active){
				seedButtonInst.SetActiveRecursively(false);
			}
			
		}
		
	}
	
}
