/*
 * Chooses, applies and saves the player's global game state, and reacts to the app's lifecycle
 * events. At startup, init sets up the disk and network batch controls and initControllers starts
 * each data control. initMostUpToDateData then picks the cached save, the local batch file or the
 * server string globalStateFromServer, sometimes by asking through a conflict popup, and
 * ApplyGlobalState installs the result and fires the stored callback. sendDataCallback handles
 * server replies to saves: multi-device warnings, a social-to-local migration or a conflict on
 * resume. Pause, resume and quit flush saves, metrics and analytics, and static flags expose the
 * current lifecycle phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using skCollisionDetectors;
using UnityEngine;
using BVModels;

/// <summary>
/// Reached through MonoSingleton&lt;DataStateControl&gt;.instance, which is how its own migration
/// code calls back into it.
/// </summary>
public class DataStateControl : MonoSingleton<DataStateControl>
{

	/// <summary>
	/// Set by the first init call so the batch controls are built only once; OnApplicationPause
	/// also ignores events until it is set.
	/// </summary>
	private bool _initted = false;
    
	/// <summary>
	/// Stored by initMostUpToDateData and invoked by ApplyGlobalState, or directly when the debug
	/// storage switch is on; on the conflict path it waits until the player picks a state.
	/// </summary>
	private Action initRecentDataCallBack;
	private Action doesSocialAccountExistCallBack;
    
	/// <summary>
	/// Both are filled by setupConflictingStatesPopup and read only to fill the popup's labels.
	/// </summary>
	private GlobalState localDataObj;
	private GlobalState serverDataObj;
    
	/// <summary>
	/// Reset to 0 on pause; no other code here changes it.
	/// </summary>
	public int consecOnlineSaves = 0;
    
	/// <summary>
	/// Serialized server state; an empty value makes initMostUpToDateData keep local data, and
	/// chooseServerGameState deserializes it as is.
	/// </summary>
	public string globalStateFromServer;
    
	public bool isFirstLogin = false;

	private bool _isAutoTie = false;

	/// <summary>
	/// One-shot override: useLocalGameState switches to the server state and then clears it.
	/// </summary>
	public bool forceChooseServerState = false;

	/// <summary>
	/// _applicationResuming is set in onResume and cleared at the end of sendDataCallback, on the
	/// local-only resume path, or before a reload.
	/// </summary>
	private static bool _applicationClosing = false;
	private static bool _applicationPausing = false;
	private static bool _applicationResuming = false;
	private static bool _waitingForMultiDeviceWarningToClose = false;
	/// <summary>
	/// Captured at pause time and read on resume to decide between reloading from the server and
	/// offering a conflict choice.
	/// </summary>
	private static bool _resumingWasLastSaveOnline = false;

	public static bool 	applicationClosing				{ get { return _applicationClosing; } }
	public static bool 	applicationPausing				{ get { return _applicationPausing; } }
	public static bool	applicationResuming				{ get { return _applicationResuming; } }
	public static bool	waitingForMultiDeviceWarningToClose		{ get { return _waitingForMultiDeviceWarningToClose; } }


	/// <summary>
	/// Filled from "gSts" in a resume reply and shown as the server date in the conflict popup;
	/// otherwise it keeps its last value, 0 at first.
	/// </summary>
	public double conflictingServerTS = (double)0;
	
	/// <summary>
	/// Set by forceMigrateFromScoailToLocal; while true, initMostUpToDateData keeps the local batch
	/// state instead of comparing it with the server's.
	/// </summary>
	bool 					_forceMigrateFromSocialToLocalSaveState = false;
	string					_forceMigrateNewBvId = string.Empty;
	public bool				forceMigrateFromSocialToLocalSaveState	{ get { return 	_forceMigrateFromSocialToLocalSaveState; } }
	
	/// <summary>
	/// Only records the target id; runMigrateFromSocialToLocal does the switch, either right away
	/// from sendDataCallback or after the game has fully loaded.
	/// </summary>
	public void forceMigrateFromScoailToLocal( string newBvId )
	{
		_forceMigrateFromSocialToLocalSaveState = true;
		_forceMigrateNewBvId = newBvId;
	}

	public void runMigrateFromSocialToLocal()
	{
		// An empty id or one equal to the current player's id does nothing, so a repeated call
		// does not delete a directory a second time.
		if(!string.IsNullOrEmpty(_forceMigrateNewBvId) )
		{
			if( _forceMigrateNewBvId != UserControl.bvIdOfCurrentPlayer )
			{
				// Read before the switch so the directory deleted below is basePath plus the
				// previous account's id.
				string oldBvId = UserControl.bvIdOfCurrentPlayer;
				UserControl.SwitchFromSocialToLocalOnlyAccount( _forceMigrateNewBvId );
				
				//switch to our new bvid
				MonoSingletonNoCreate< BatchManagerControl >.instance.switchBvId( _forceMigrateNewBvId );
				
				//then delete our old directory
				MonoSingletonNoCreate< SaveLoadManager >.instance.deleteDirectory( MonoSingletonNoCreate< SaveLoadManager >.instance.basePath + oldBvId, true );
				
				// Written after the batch manager has moved to the new id, so the flush lands in
				// the new account's files.
				MonoSingleton<DataStateControl>.instance.flushSaveStatesToDisk();
				
				SocialControl.RefreshAccountSettingsPopupUI();

				// The success message appears only if the OK_Dialog prefab is found.
				Popup_OK_Dialog dialog = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("OK_Dialog");
				if ( dialog != null )
				{
					dialog.UpdateTitle( "Unlink Success" );
					dialog.dialogText = "Your account is no longer social.";
					HUDManager.instance.ShowPopup( "OK_Dialog", false, false );
				}
			}
		}
	}
    
    /// <summary>
    /// Does the setup only on the first call and only for the player's own den with storage
    /// enabled, but always invokes callBack. Files live under persistentDataPath + dirSlash + bvId;
    /// with dirSlash "/" and id "abcd1234" the global state file is
    /// persistentDataPath/abcd1234/GS.txt.
    /// </summary>
    public void init( Action callBack )
    {
		if( !_initted )
		{
			_initted = true;
			
			if( !MonoSingletonNoCreate<DebugManager>.instance.dontLoadFromDatabaseOrUseLocalStorage )
			{
				if( UserControl.IsMyDen )
				{
					string curBvId = UserControl.bvIdOfCurrentPlayer;
					
					// A short id is only logged; setup goes on with it.
					if( curBvId.Length < 8 )
					{
						Debug.LogError( "Why is playerBVIdentifier=" + curBvId + " < 8? Tell Jordan how you did this!" );
					}
					
					string denOwner = UserControl.SocialIdOfDenBeingViewed;
					
					// Called with the same arguments before the batch controls are built, both
					// here and in ApplyGlobalState.
					MonoSingletonNoCreate<SaveLoadManager>.instance.setMainMaterialRenderer( curBvId, LocalState.GetAABB(), false );
					string dirSlash = MonoSingletonNoCreate<SaveLoadManager>.instance.dirSlash;
					string dirPath = Application.persistentDataPath + dirSlash + curBvId;
					// The global state batch sends through NetworkControl.sendData every
					// ConfControl.networkIteration; toggleNetworkIntervalRate can change that rate
					// later.
					MonoSingletonNoCreate<BatchManagerControl>.instance.initGlobalStateBatchControl("GlobalState", "sd", "GlobalState", MonoSingletonNoCreate<NetworkControl>.instance.sendData, ConfControl.networkIteration, dirPath, dirSlash+"GS.txt", false);
					MonoSingletonNoCreate<BatchManagerControl>.instance.initSettingsBatchControl("Settings", dirPath, dirSlash+"Settings.txt");
				}
			}
		}
		callBack();
    }

	/// <summary>
	/// Calls initDataControl on sixteen data controls in a fixed order, then invokes callBack.
	/// </summary>
	public void initControllers( Action callBack )
	{
		BugCollectionDataControl.instance.initDataControl();
		BugDataControl.instance.initDataControl();
		BunnyDataControl.instance.initDataControl();
		CountDataControl.instance.initDataControl();
		BunnyInteractingDataControl.instance.initDataControl();
		EggDataControl.instance.initDataControl();
		FurnitureDataControl.instance.initDataControl();
		GlobalDataControl.instance.initDataControl();
		GameStateDataControl.instance.initDataControl();
		PlayerDataControl.instance.initDataControl();
		GemStateDataControl.instance.initDataControl();
		PlantPatchDataControl.instance.initDataControl();
		QuestStateDataControl.instance.initDataControl();
		SeqPopUpStateDataControl.instance.initDataControl();
		ZoneGridDataControl.instance.initDataControl();
		ZoneGridTaggedDataControl.instance.initDataControl();

		callBack();
	}

	public void purgeLocalDataObjs()
	{
		MonoSingletonNoCreate<BatchManagerControl>.instance.purgeLocalBatches();
	}

	/// <summary>
	/// Checks in order: a den that is not mine, or no valid local file, takes the server state;
	/// offline with a cached save uses the cache; a previous conflict choice of server takes the
	/// server state; a pending migration keeps local. No server data, the same device, or a
	/// local-only player keeps local. Otherwise a local save flagged as online takes the server
	/// state, and one that is not flagged asks the player.
	/// </summary>
	public void initMostUpToDateData( Action callBack )
	{
		// Stored first because every branch ends in ApplyGlobalState, which invokes it, or in a
		// popup whose choice handlers lead there.
		initRecentDataCallBack = callBack;
		
		//check global state
		Debug.Log("InitMostUpToDateData()  myDen=" + UserControl.IsMyDen );

		if( !MonoSingletonNoCreate<DebugManager>.instance.dontLoadFromDatabaseOrUseLocalStorage )
		{
			if(!UserControl.IsMyDen)
			{
				chooseServerGameState();
				return;
			}
			
			// The cached save skips the batch file entirely and brings its own stateId and
			// timestamp.
			if(!InternetConnectionControl.canAttemptServerCall() && UserControl.cachedSaveFileOfCurrPlayer != null)
			{
				Debug.LogWarning("*** no internet, local save file exists, using it!");
				
				var cachedData = UserControl.cachedSaveFileOfCurrPlayer;
				GlobalDataControl.instance.dataManager.stateId = cachedData.stateId;
				GlobalDataControl.instance.lastStateTs = cachedData.lastStateTs;
				
                //set analytics/metrics from the last time there was internet
                setRecordAnalyticsAndMetricsFromLastSession(cachedData.globalState);
                
				ApplyGlobalState(cachedData.globalState);
				
				return;
			}
			
			// The Hashtable holds "data", "stateId" and "timestamp", which later steps parse.
			Hashtable localGlobalStateDataObj = MonoSingletonNoCreate<BatchManagerControl>.instance.globalStateBatchControl.getDataObject();
			
			//no local files?
			if(!GlobalStateSaveData.isValidSaveFile(localGlobalStateDataObj))
			{
				Debug.Log("** no valid save files so choose server's game state");
				chooseServerGameState();
                return;
			}
			
			// if we came back from the conflict popup because they chose to play with the server state, the choose that..
			if(SceneControl.hadConflictAndChoseServerState)
			{
				Debug.Log("** Chose server from a conflicting state popup!");
				
				// Cleared before choosing so that the next load does not repeat the choice;
				// saveDataChooseServer sets it.
				SceneControl.hadConflictAndChoseServerState = false;
				chooseServerGameState();
				return;
			}
			
			if(_forceMigrateFromSocialToLocalSaveState)
			{
				Debug.LogWarning("FORCE use local, because we are migrating to a local one from a social one and stuff :) ");
				useLocalGameState(localGlobalStateDataObj, false);
				return;
			}
			
			//IF the globalStateFromServer is "" then we couldn't get data
			//because of no internet..if the lastKnownUDID == this device then we should
			//always choose local
			if(
					string.IsNullOrEmpty(globalStateFromServer) == true
					|| string.IsNullOrEmpty(GlobalDataControl.instance.lastKnownServerDeviceId) == true
					|| GlobalDataControl.instance.lastKnownServerDeviceId == UserControl.getSecTokenSDId()
					|| UserControl.isCurrentPlayerLocalOnly
			)
			{
				// Any one of the four conditions above lands here, and only the log message
				// differs between the local-only case and the others.
				if(UserControl.isCurrentPlayerLocalOnly)
				{
					Debug.Log("*** choosing local because we are using localUser");
				}
				else
				{	
					Debug.Log("** lastKnownServerUDID == this device! Use local data.  UDID=" + GlobalDataControl.instance.lastKnownServerDeviceId + " localUDID=" + UserControl.getSecTokenSDId() );
				}
                
				useLocalGameState(localGlobalStateDataObj, false);
				return;
			}
			else
			{
				// Reached only when server data exists and the server last saw another device.
				GlobalState localGlobalStateData = SerializerUtil.deserializeGlobalState(localGlobalStateDataObj["data"].ToString());
				
				Debug.Log("**** device is not mine!  wasLastSaveOnline=" + localGlobalStateData.wasLastSaveOnline );
				
				if(localGlobalStateData.wasLastSaveOnline)
				{
					Debug.Log("** lastSaveWasOnline so use server's state!");
					chooseServerGameState();
				}
				else 
				{
					Debug.Log("** ASK CLIENT WHICH STATE TO USE!");
					// Choosing local pushes the local state to the server through
					// chooseLocalGameStateOnStartupConflict; choosing server applies
					// globalStateFromServer.
					setupConflictingStatesPopup(localGlobalStateDataObj, globalStateFromServer, chooseLocalGameStateOnStartupConflict, chooseServerGameState);
				}
			}
		}
		else
		{
			initRecentDataCallBack();
		}
	}

	
	/// <summary>
	/// dataObj must be a Dictionary&lt;string,object&gt;. The checks run in order and the first
	/// match wins: a "sdQ" reply is ignored and a migration reply starts the switch. Both return
	/// before the resuming flag at the end is cleared. Otherwise the reply may show the device
	/// warning or resolve a resume conflict.
	/// </summary>
	public void sendDataCallback( object dataObj = null  , string binary = "" )
	{
		Debug.LogWarning("*** SEND DATA CALLBACK!");
		
		Dictionary<string,object> obj = (Dictionary<string,object>)dataObj;
		
		if( obj.ContainsKey("sdQ") && (bool)obj["sdQ" ] == true )
		{
			Debug.Log("*** ignoring sendDataCallback because this was for a pause or quit");
			return;
		}
		
		// All four keys must be present. The id comes from "pId" in the "sAtnLoc" dictionary,
		// URL-unescaped and passed through ServerData.DeProcess.
		if( obj.ContainsKey( "sALogFUnlP" ) && (bool)obj[ "sALogFUnlP" ] == true && obj.ContainsKey( "sAtTloc" ) && obj.ContainsKey( "sAtnLoc" ) )
		{
			Dictionary<string,object>  social = obj [ "sAtnLoc" ] as Dictionary<string, object>;
			string viewerFacebookId = skCollisionDetectors.ServerData.DeProcess( WWW.UnEscapeURL( social["pId"].ToString() ));
			
			MonoSingleton<DataStateControl>.instance.forceMigrateFromScoailToLocal(viewerFacebookId);
			
            // If the game is still loading, only the flag is set, and initMostUpToDateData keeps
            // local state on that account.
            if(SceneControl.gameFullyLoaded)
            {
                MonoSingleton<DataStateControl>.instance.runMigrateFromSocialToLocal();
            }
			
			return;
		}
		
		
		bool	serverSuccessful	= false;
		// -1 stands for "no warning"; any parsed value of 0 or more shows the popup.
		int		multiDeviceFlag 	= -1;
		string	serverDeviceId 		= string.Empty;
        
		//check if they can play here, if so don't do anything!
		if( obj.ContainsKey("mDw" ) )
		{
			multiDeviceFlag = int.Parse(obj["mDw"].ToString());
		}
		
		if( obj.ContainsKey("stSD") )
		{
			serverDeviceId = WWW.UnEscapeURL( obj["stSD"].ToString() );
			Debug.Log("*** setting lastKnownServerDeviceId=" + serverDeviceId );
		}
		
		Debug.Log("*** sDiD=" + serverDeviceId + "  lDiD=" + UserControl.getSecTokenSDId());

		// A reply that lacks "s" or has it false counts as a failed save.
		if( obj.ContainsKey("s") && (bool)obj[ "s" ] == true )
		{
			serverSuccessful = true;
		}
		
		//didn't attempt the write
		if(!serverSuccessful)
		{
			Debug.Log("*** server failed.... who cares keep playing");
		}
        else if(multiDeviceFlag >= 0)
			{
                // A warning outranks the device-id comparison, so it shows even when the ids
                // match.
                Debug.Log("X^^^^^^^^^^^^^^^^^^^^^^^^ multiple device warning: user can keep playing after they press ok   warningIndex=" + multiDeviceFlag);
				showMultipleDeviceWarningPopup( multiDeviceFlag );
				_waitingForMultiDeviceWarningToClose = true;
			}
        else if(serverDeviceId == UserControl.getSecTokenSDId())
			{
				Debug.Log("*** save state on server matches my device! Let me keep playing, dawg@!");
			}
			else if(_applicationResuming)
			{
				Debug.Log("** last server device was NOT mine AND I'm resuming!");
				
				// If the save taken at pause was online, the server copy is used by reloading the
				// main menu with reloadingToLoadStateFromServer set.
				if(_resumingWasLastSaveOnline)
				{
					Debug.Log("*** last save was online so just use the server's state by reloading");
					_applicationResuming = false;
					SceneControl.reloadingToLoadStateFromServer = true;
					SceneControl.LoadScene(TTScene.MainMenu, false, false);
				}
				
				else
				{
					Debug.Log("*** last save was NOT online...");
					
					// The server state string is URL-unescaped and, unless the
					// dontProcessLocalData debug switch is on, passed through LocalState.DeProcess
					// keyed by the current bvId.
					if(binary != string.Empty)
					{
						if (MonoSingletonNoCreate<DebugManager>.instance.dontProcessLocalData)
						{
							binary = WWW.UnEscapeURL( binary );
						}
						else
						{
							Debug.Log("*** Deprocess  key=" + UserControl.bvIdOfCurrentPlayer );
							binary = LocalState.DeProcess( WWW.UnEscapeURL( binary ), UserControl.bvIdOfCurrentPlayer );	
						}
					}
					
					if(obj.ContainsKey("gSts"))
					{
						// Stored so that the conflict popup can show the server save's date.
						conflictingServerTS = double.Parse(obj["gSts"].ToString());
					}
					
					// CONFLICT! SHOW POPUP!
                    Debug.Log("CONFLICT CONFLICT CONFLICT");
					
					// The local side comes from the batch file and the server side from the
					// decoded string, with the resume handlers as callbacks.
					setupConflictingStatesPopup(MonoSingletonNoCreate<BatchManagerControl>.instance.globalStateBatchControl.getDataObject(), binary,
                                                saveDataChooseLocalOnResume, saveDataChooseServer);
				}
			}
		// Cleared for every reply that gets this far, so only the first such reply after a resume
		// can start the resume handling.
		_applicationResuming = false;
	}

	/// <summary>
	/// Nothing happens if the Warning prefab is missing. The OK callback clears the waiting flag,
	/// and the popup's last argument passes whether the splash screen is up.
	/// </summary>
	void showMultipleDeviceWarningPopup( int warningIndex )
	{
		Popup_OK_Dialog popup = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("Warning");
		if(popup != null)
		{	
			string warningString = string.Empty;
			switch( warningIndex )
			{
			case 0:
				warningString = "WARNING!  This burrow is currently open on another device.  This can create conflicts in saving your game, which means you could lose stuff!  Please minimize Tunnel Town on your other devices, and only play on one device at a time.";
				break;
			case 1:
				warningString = "WARNING!  This burrow is currently open on another device.  This can create conflicts in saving your game, which means you could lose stuff!  Please minimize Tunnel Town on your other devices, and only play on one device at a time.";
				break;
			default:
				warningString = "WARNING!  This burrow is currently open on another device.  This can create conflicts in saving your game, which means you could lose stuff!  Please minimize Tunnel Town on your other devices, and only play on one device at a time.";
				break;
			}
			
			popup.dialogText = warningString;
			popup.okReleasedCallBack = multipleDeviceWarningOkCallback;
			
            HUDManager.instance.ShowPopup(
				"Warning",
				false,
                MonoSingletonNoCreate<SplashScreen>.instance.IsShown()
			);
		}
	}

	void multipleDeviceWarningOkCallback()
	{
		Debug.Log("*** warning closed!");
		_waitingForMultiDeviceWarningToClose = false;
	}

	/// <summary>
	/// Hides the splash and saves to disk and server with conflictChooseLocalStomp set, handing the
	/// batch control the order to overwrite with local data.
	/// </summary>
	void saveDataChooseLocalOnResume()
	{
        SceneControl.onConflictScreen = false;
		Debug.Log("*** client chose local! Let them play! AND THEN if internet send it to the server");
        MonoSingletonNoCreate<SplashScreen>.instance.Hide(true);
		flushLatestSaveStates(true, false, true, false);
	}

	/// <summary>
	/// Rereads the batch file and applies it with forceStateToServer set, so ApplyGlobalState
	/// pushes it when online.
	/// </summary>
	void chooseLocalGameStateOnStartupConflict()
	{
        SceneControl.onConflictScreen = false;
		Debug.LogError("client had conflicting states and chose local! Force to server!");
		
		Hashtable globalStateData = MonoSingletonNoCreate<BatchManagerControl>.instance.globalStateBatchControl.getDataObject();
		
		useLocalGameState( globalStateData, true );
	}

    /// <summary>
    /// Only sets hadConflictAndChoseServerState; on the next run through initMostUpToDateData that
    /// flag selects the server state.
    /// </summary>
    void saveDataChooseServer()
	{
        SceneControl.onConflictScreen = false;
		Debug.Log("*** client chose server! Restart game");
		Hashtable globalStateData = MonoSingletonNoCreate<BatchManagerControl>.instance.globalStateBatchControl.getDataObject();
		GlobalState globalDataObj = SerializerUtil.deserializeGlobalState(globalStateData["data"].ToString());

        SceneControl.hadConflictAndChoseServerState = true;
	}


    /// <summary>
    /// Restores the recording switches saved with the state; callers use it only when no server
    /// call can be made.
    /// </summary>
    void setRecordAnalyticsAndMetricsFromLastSession(GlobalState gs)
	{
       Debug.Log("*** using last known metrics/analytics states...  metrics=" + gs.recordMetrics + " analytics=" + gs.recordAnalytics );
       LoggingControl.recordMetrics = gs.recordMetrics;
       AnalyticsControl.recordAnalytics = gs.recordAnalytics;
	}

	/// <summary>
	/// A debug switch or forceChooseServerState redirects to the server state. Otherwise "stateId"
	/// and "timestamp" are parsed with int.Parse and double.Parse, which throw if a key is missing
	/// or malformed.
	/// </summary>
	void useLocalGameState(Hashtable globalStateData, bool forceStateToServer = false)
	{
		if(MonoSingletonNoCreate<DebugManager>.instance.forceChoseServerState || forceChooseServerState)
		{
			chooseServerGameState();
			forceChooseServerState = false;
			return;
		}
		
		
		Debug.Log("Using LOCAL game state : forceStateToServer=" + forceStateToServer);
		GlobalDataControl.instance.dataManager.stateId = int.Parse(globalStateData["stateId"].ToString());
		GlobalDataControl.instance.lastStateTs =  (double)double.Parse(globalStateData["timestamp"].ToString());
		GlobalState globalDataObj = SerializerUtil.deserializeGlobalState(globalStateData["data"].ToString());
		
        
        //set analytics/metrics from the last time there was internet
        if(!InternetConnectionControl.canAttemptServerCall())
        {
            // Offline, the switches come from the save; online they are left as they are.
            setRecordAnalyticsAndMetricsFromLastSession(globalDataObj);
        }
		
		//LET LOCALUSERS ALWAYS USE LOCAL STATE!
		if(UserControl.isCurrentPlayerLocalOnly)
		{
			Debug.Log("*** is local player");
			bool isValid = true;
			string error = "Invalid save file";
			
			if(!isValid)
			{
				HUDManager.instance.ShowOkPopup("Game State Error", error, "OK", reloadStateFoundInvalidLocalStateFile);
				return;
			}
		}
		
		ApplyGlobalState(globalDataObj, forceStateToServer);
	}

	void reloadStateFoundInvalidLocalStateFile()
	{
		SceneControl.LoadScene(TTScene.MainMenu, false, false);
	}


	/// <summary>
	/// Uses GlobalDataControl.lastStateId as the state id and deserializes globalStateFromServer as
	/// it stands.
	/// </summary>
	public void chooseServerGameState()
	{
		Debug.Log("chooseServerGameState()");
		GlobalDataControl.instance.dataManager.stateId = GlobalDataControl.instance.lastStateId;
		ApplyGlobalState(SerializerUtil.deserializeGlobalState(globalStateFromServer));
	}


	/// <summary>
	/// Installs the state and user data, and sends to the server only for the player's own den, not
	/// local-only, when asked and online. It then builds the metrics and analytics batch controls
	/// if their recording is on, registers the periodic disk flush, and always finishes by invoking
	/// initRecentDataCallBack.
	/// </summary>
	void ApplyGlobalState(GlobalState globalDataObj, bool sendGlobalDataToServer = false)
	{
		Debug.Log("*** ApplyGlobalState   isLocalPlayer=" + UserControl.isCurrentPlayerLocalOnly + "  sendGlobalDataToServer=" + sendGlobalDataToServer + " canAttemptServerCall=" + InternetConnectionControl.canAttemptServerCall());
		GlobalDataControl.instance.dataManager.setData(globalDataObj);
		
		UserControl.SetCurrentUserDataFromGlobalState(globalDataObj, 0, 0);
		
        if(UserControl.IsMyDen && !UserControl.isCurrentPlayerLocalOnly && sendGlobalDataToServer && InternetConnectionControl.canAttemptServerCall())
        {
            Debug.Log("flush to server because the local state was newer");
			MonoSingletonNoCreate<BatchManagerControl>.instance.globalStateBatchControl.forceSendData( sendGlobalDataToServer );
        }
		
		if(!MonoSingletonNoCreate<DebugManager>.instance.dontLoadFromDatabaseOrUseLocalStorage)
		{
			if( UserControl.IsMyDen)
			{
				string curBvId = UserControl.bvIdOfCurrentPlayer;
				
				if(curBvId.Length < 8)
				{
					Debug.LogError("Why is playerBVIdentifier=" + curBvId + " < 8? Tell Jordan how you did this!");
				}
				
				MonoSingletonNoCreate<SaveLoadManager>.instance.setMainMaterialRenderer(curBvId, LocalState.GetAABB(), false);
				string dirSlash = MonoSingletonNoCreate<SaveLoadManager>.instance.dirSlash;
				string dirPath = Application.persistentDataPath + dirSlash + curBvId;
				
				
				if( LoggingControl.recordMetrics )
				{
					// The periodic save callback is registered only if the batch control was
					// created.
					LogEntryBatchControl metricsBatchControl = MonoSingletonNoCreate<BatchManagerControl>.instance.initMetricsBatchControl("Metrics", null, -1, dirPath, dirSlash + "MA.txt", dirSlash + "MB.txt");
					if( metricsBatchControl != null )
					{
						IntervalControl.registerTimeCallBack( LoggingControl.saveData, ConfControl.metricsAnalyticsIteration );
					}
				}
				

				if( AnalyticsControl.recordAnalytics )
				{
					LogEntryBatchControl analyticsBatchControl = MonoSingletonNoCreate<BatchManagerControl>.instance.initAnalyticsBatchControl("Analytics", null, -1, dirPath, dirSlash + "AA.txt", dirSlash + "AB.txt");
					if( analyticsBatchControl != null )
					{
						IntervalControl.registerTimeCallBack( AnalyticsControl.saveData, ConfControl.metricsAnalyticsIteration );
					}
				}

				// Flushes to disk every ConfControl.diskIteration; toggleDiskIntervalRate swaps
				// this registration out.
				IntervalControl.registerTimeCallBack( flushSaveStatesToDisk, ConfControl.diskIteration );
			}
		}
		
		initRecentDataCallBack();
	}

	/// <summary>
	/// Ignores rates of 0 or less (the default -1) and the current rate. With diskIteration 30, a
	/// call with 60 stores 60 and re-registers the flush; a second call with 60 does nothing.
	/// Before the game is fully loaded only the setting changes, and ApplyGlobalState later
	/// registers with it.
	/// </summary>
	public void toggleDiskIntervalRate( int newRate = -1 )
	{
		if(newRate > 0 && newRate != ConfControl.diskIteration)
		{
			ConfControl.diskIteration = newRate;
			
			if(SceneControl.gameFullyLoaded)
			{
				IntervalControl.removeTimeCallBack(flushSaveStatesToDisk);
				IntervalControl.registerTimeCallBack( flushSaveStatesToDisk, ConfControl.diskIteration );
			}
		}
	}

	/// <summary>
	/// Same guard as the disk rate; once loaded, the global state batch control receives the new
	/// rate directly.
	/// </summary>
	public void toggleNetworkIntervalRate( int newRate = -1 )
	{
		if(newRate > 0 && newRate != ConfControl.networkIteration)
		{
			ConfControl.networkIteration = newRate;
			
			if(SceneControl.gameFullyLoaded)
			{
				MonoSingletonNoCreate<BatchManagerControl>.instance.globalStateBatchControl.changeMyIntervalRate( ConfControl.networkIteration );
			}
		}
	}

	/// <summary>
	/// Both log save callbacks are removed and registered again together at the new rate.
	/// </summary>
	public void toggleMetricAnalyticIntervalRate( int newRate = -1 )
	{
		if(newRate > 0 && newRate != ConfControl.metricsAnalyticsIteration)
		{
			ConfControl.metricsAnalyticsIteration = newRate;

			if(SceneControl.gameFullyLoaded)
			{
				IntervalControl.removeTimeCallBack(LoggingControl.saveData);
				IntervalControl.removeTimeCallBack(AnalyticsControl.saveData);
				IntervalControl.registerTimeCallBack( LoggingControl.saveData, ConfControl.metricsAnalyticsIteration );	
				IntervalControl.registerTimeCallBack( AnalyticsControl.saveData, ConfControl.metricsAnalyticsIteration );	
			}
		}
	}

    
	/// <summary>
	/// Sets onConflictScreen, which each choice handler clears, and shows the splash behind the
	/// popup. A missing, empty or single-space local timestamp shows "Unknown". The server date
	/// always comes from conflictingServerTS.
	/// </summary>
	private void setupConflictingStatesPopup(Hashtable localStateData, string serverStateStr, Action chooseLocalCallback, Action chooseServerCallback)
	{
		Debug.Log("*** setting up Conflicting states popup...");
        
        SceneControl.onConflictScreen = true;
        
		localDataObj = SerializerUtil.deserializeGlobalState(localStateData["data"].ToString());
		serverDataObj = SerializerUtil.deserializeGlobalState(serverStateStr);
		
		Popup_Conflicting_States popup = (Popup_Conflicting_States)HUDManager.instance.GetPopupPrefabWithName("Conflicting_States");
		
		if(localStateData.ContainsKey("timestamp") && (string)localStateData["timestamp"] != string.Empty && (string)localStateData["timestamp"] != " ")
		{
			popup.labelState1Date.text = EpochUtils.secondsToDateString(double.Parse(localStateData["timestamp"].ToString()));
		}
		else
		{
			popup.labelState1Date.text = "Unknown";
		}
		
		popup.labelState1Level.text = "Level: " + PlayerData.instance.GetLevelFromExperienceAmt(localDataObj.playerData.experience);
		popup.labelState1BunnyCount.text = getBunnyCount(localDataObj).ToString();

		popup.labelState2Date.text = EpochUtils.secondsToDateString(conflictingServerTS);
		popup.labelState2Level.text = "Level: " + PlayerData.instance.GetLevelFromExperienceAmt(serverDataObj.playerData.experience);
		popup.labelState2BunnyCount.text = getBunnyCount(serverDataObj).ToString();
		
		popup.chooseLocalCallback = chooseLocalCallback;
		popup.chooseServerCallback = chooseServerCallback;

        
        MonoSingletonNoCreate<SplashScreen>.instance.Show(false);
        
		HUDManager.instance.ShowPopup("Conflicting_States",false,true);
    }
    
    
    /// <summary>
    /// Adds placed bunnies, interacting bunnies and inventory items whose definition is of type
    /// Bunny, skipping unknown definitions. With 3 placed, 1 interacting and an inventory of a
    /// bunny, a chair and an unknown id, it returns 5.
    /// </summary>
    private int getBunnyCount(GlobalState globalState)
    {
        int totalBunnies = globalState.gameData.bunnyList.serializableItems.Count;
        totalBunnies += globalState.gameData.bunnyInteractingList.serializableItems.Count;
        List<InventoryItemObj> bunnies = globalState.playerData.inventory.serializableItems;
        
        
        foreach (var bunny in bunnies)
        {
            InventoryItemDef item = MonoSingleton <ItemData>.instance.GetItemDefWithDefID(bunny.defID);
            if (item == null)
            {
                continue;
            }
            
            if (item.itemType == InventoryType.Bunny)
            {
                totalBunnies++;
            }
        }
        
        return totalBunnies;
    }
    
    /// <summary>
    /// Does nothing before init, or when the debug switch blocks auto-save, the game isn't loaded,
    /// the den isn't mine, a purchase is running or a new client is available. Pausing stamps the
    /// time, records whether a server call is possible, saves to disk and server as quitting, and
    /// writes logs to disk. Resuming waits for an async ping before onResume.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if(!_initted)
        {
            return;
        }
		
        if(!MonoSingletonNoCreate<DebugManager>.instance.dontAutoSaveOnExit && SceneControl.gameFullyLoaded && UserControl.IsMyDen && !UnibillControl.isAttemptingPurchase && !ServerMessagesControl.newClientAvailable)
		{
				if(pause)
				{
					_applicationPausing = true;
					((GlobalDataManager)GlobalDataControl.instance.dataManager).voItems.lastSystemTime = EpochUtils.getNowUTCSeconds();
					
					//recorded for later when we resume
					_resumingWasLastSaveOnline = InternetConnectionControl.canAttemptServerCall();
					Debug.Log("^^^^^^^^^^^^^^^^^^^^^^^^  setting resumingWasLastSaveOnline=" + _resumingWasLastSaveOnline);
					flushLatestSaveStates(true, true);
					flushMetricsAndAnalytics(false);
					consecOnlineSaves = 0;
				}
				else
				{
					Debug.Log("X^^^^^^^^^^^^^^^^^^^^^^^^ RESUME");
					Debug.Log("*******( COMING BACK )******************");
					
					InternetConnectionControl.asyncInternetCheckWithPingCheck(onResume);
				}
			}
		}
	
	/// <summary>
	/// Marks the resume, hides the buddy list if volatile server calls are not possible, and
	/// handles an open conflict screen first. It then refreshes the timestamp, runs the time check,
	/// sends the state or pings, and restarts subscribers and buddy control.
	/// </summary>
	private void onResume()
	{
		bool internetSuccess = InternetConnectionControl.reevaluateConnection(true);
		
		Debug.LogWarning("**** ON ASYNC PING CALLBACK!  Internet=" + internetSuccess);
		
		_applicationResuming = true;
		PlayerData.instance.numTTOpenOrResume++;
		if(!InternetConnectionControl.canAttemptVolatileServerCall())
		{
			Popup popup = HUDManager.instance.GetPopupPrefabWithName("Buddy_List");
			if (popup != null)
			{
				popup.Hide();
			}
		}
		
		if(SceneControl.onConflictScreen)
		{
			Debug.Log("onConflict screen....");
			
			// Online, the conflict popup stays and the method returns before the rest of the
			// resume work.
			if(InternetConnectionControl.canAttemptServerCall())
			{
				Debug.Log("Has internet... just go back to popup view");
                MonoSingletonNoCreate<SplashScreen>.instance.Show(false);
				return;
			}
			else
			{
				Debug.Log("NO INTERNET, hide popup!");
				
				Popup popup = HUDManager.instance.GetPopupPrefabWithName("Conflicting_States");
				
				Debug.Log("cPopup:" + popup.name + " : " + popup.name);
				popup.Hide();
                MonoSingletonNoCreate<SplashScreen>.instance.Show(false);
            }
		}
		
		_applicationPausing = false;
		Debug.Log("OnApplicationPause()..COMING BACK ");	
        if(!MonoSingletonNoCreate<DebugManager>.instance.dontLoadFromDatabaseOrUseLocalStorage)
        {
			Hashtable globalStateData = MonoSingletonNoCreate<BatchManagerControl>.instance.globalStateBatchControl.getDataObject();
			// The time check runs only when the batch file has data; passing it applies elapsed
			// time in resumeTimeInfractionsPassed.
			if(globalStateData != null)
			{
				GlobalDataControl.instance.lastStateTs = double.Parse(globalStateData["timestamp"].ToString());
				TimeKeeperControl.checkTimeInfractions(resumeTimeInfractionsPassed, MonoSingleton<InitControl>.instance.timeCheckFail);
			}
			GlobalState globalData = ((GlobalDataManager)GlobalDataControl.instance.dataManager).voItems;
			if(globalData != null)
			{
				// Local-only players just ping anonymously and clear the resuming flag here;
				// others force a send carrying the online flag from before the pause.
				if( UserControl.isCurrentPlayerLocalOnly )
				{
					MonoSingletonNoCreate<NetworkControl>.instance.anonymousPing( null, null );
					_applicationResuming = false;
				}
				else
				{
					MonoSingletonNoCreate<BatchManagerControl>.instance.globalStateBatchControl.forceSendData( false, false, globalData.wasLastSaveOnline, true );
				}
				
				// Updated after the send, so the send above still carries the value saved at
				// pause.
				globalData.wasLastSaveOnline = InternetConnectionControl.canAttemptServerCall();
			}
			
			InternetConnectionControl.updateSubscribers();
			MonoSingleton<BuddyControl>.instance.ResetBuddyControl();
			MonoSingleton<BuddyControl>.instance.GameResuming();
		}
	}
	
	/// <summary>
	/// Advances bunnies, interacting bunnies, plant patches and the dance floor by elapsed time,
	/// only for the player's own den.
	/// </summary>
	private void resumeTimeInfractionsPassed()
	{
		Debug.Log("resumeTimeInfractionsPassed, did not cheat!");
		//This way elapsed time is current
		if(UserControl.IsMyDen)
		{
			BunnyDataControl.instance.dataManager.applyDeltaTime();
			BunnyInteractingDataControl.instance.dataManager.applyDeltaTime();
			PlantPatchDataControl.instance.dataManager.applyDeltaTime();
			((FurnitureDataManager)FurnitureDataControl.instance.dataManager).applyDanceFloorDeltaTime();
		}
	}
    
	
    /// <summary>
    /// Sets the closing flag first. For a loaded own den it saves to disk and server as quitting,
    /// unless the debug switch blocks it, and always writes cached logs to disk.
    /// </summary>
    public void OnApplicationQuit()
    {				
		Debug.Log("OnApplicationQuit gameInitted=" + SceneControl.gameFullyLoaded + " myDen=" + UserControl.IsMyDen);
		
		_applicationClosing = true;
		
		if(SceneControl.gameFullyLoaded && UserControl.IsMyDen)
		{
			if(!MonoSingletonNoCreate<DebugManager>.instance.dontAutoSaveOnExit)
			{
				flushLatestSaveStates(true, true);
			}
			
			flushMetricsAndAnalytics(false);
		}
    }

	/// <summary>
	/// Returns wasLastSaveOnline as it was before any update. If it was false and a server call is
	/// now possible, a call with true returns false and stores true. The state is then written
	/// through saveData(true).
	/// </summary>
	public bool flushGlobalStateToDisk( bool updateWasLastSaveOnline = false )
	{
		((GlobalDataManager)GlobalDataControl.instance.dataManager).updatePlayerInfo();
		
		GlobalState data = ((GlobalDataManager)GlobalDataControl.instance.dataManager).voItems;
		data.lastSystemTime = EpochUtils.getNowUTCSeconds();
		
		//save our analytics/metrics state
        data.recordMetrics = LoggingControl.recordMetrics;
        data.recordAnalytics = AnalyticsControl.recordAnalytics;
		
		bool outBool = data.wasLastSaveOnline;
		if( updateWasLastSaveOnline )
		{
			data.wasLastSaveOnline = InternetConnectionControl.canAttemptServerCall();
		}
		
		GlobalDataControl.instance.saveData(true);
		
		return outBool;
	}

	/// <summary>
	/// The deltaTime argument is unused; the signature lets the method act as an interval callback.
	/// </summary>
	public void flushSaveStatesToDisk(float deltaTime = 0)
	{
		flushLatestSaveStates( false, false );
	}

	/// <summary>
	/// Skipped while visiting a buddy, or before full load unless InitControl allows it. Otherwise
	/// it always writes to disk, and it sends to the server only when toServer is set, storage is
	/// enabled and the batch control exists, passing the previous online flag along.
	/// </summary>
	public void flushLatestSaveStates( bool toServer, bool quitting = false, bool conflictChooseLocalStomp = false , bool flagServerMessages = false )
	{
		if( UserControl.IsVisitingBuddy )
		{
			return;
		}

		if(!SceneControl.gameFullyLoaded && !InitControl.allowSavingBeforeGameFullyLoaded)
		{
			return;
		}
		
		bool previousWasLastSaveOnline = flushGlobalStateToDisk( toServer );

		if(!MonoSingletonNoCreate<DebugManager>.instance.dontLoadFromDatabaseOrUseLocalStorage)
		{
			if( toServer )
			{
				GlobalStateBatchControl globalStateBatchControl = MonoSingletonNoCreate<BatchManagerControl>.instance.globalStateBatchControl;
				if( globalStateBatchControl != null )
				{
					globalStateBatchControl.forceSendData( conflictChooseLocalStomp, quitting, previousWasLastSaveOnline, false, flagServerMessages );
				}
			}
		}
	}

	/// <summary>
	/// Writes cached metric and analytics entries to disk when recording, triggers their server
	/// saves when toServer is set, and outside "prod" also writes the output log.
	/// </summary>
	public void flushMetricsAndAnalytics(bool toServer)
	{
		if( LoggingControl.recordMetrics )
		{
			LogEntryBatchControl metricsBatchControl = MonoSingletonNoCreate<BatchManagerControl>.instance.metricsBatchControl;
			if( metricsBatchControl != null )
			{
				metricsBatchControl.writeCachedLogEntriesToDisk();
			}
		}
		
		if( AnalyticsControl.recordAnalytics )
		{
			LogEntryBatchControl analyticsBatchControl = MonoSingletonNoCreate<BatchManagerControl>.instance.analyticsBatchControl;
			if( analyticsBatchControl != null )
			{
				analyticsBatchControl.writeCachedLogEntriesToDisk();
			}
		}
		
		if(toServer)
		{
			if( AnalyticsControl.recordAnalytics )
			{
				AnalyticsControl.saveData();
			}
			
			if( LoggingControl.recordMetrics )
			{
				LoggingControl.saveData();
			}
		}
		
		if( ConfControl.environment != "prod" )
		{
			LogEntryBatchControl outputBatchControl = MonoSingletonNoCreate<BatchManagerControl>.instance.outputBatchControl;
			if( outputBatchControl != null )
			{
				outputBatchControl.writeCachedLogEntriesToDisk();
			}
		}
	}
	
	#region non-save time related functions	/************ Other functions ************/
	
	/// <summary>
	/// Returns the UTC time stored under key by the previous call, or the current time if none
	/// exists, and always stores the current time as a ToBinary string. The first call therefore
	/// returns now, and a later call returns when the earlier one ran.
	/// </summary>
	public DateTime UpdateTimeElapsedPlayerPref(string key)
	{
		DateTime elapsedTime = DateTime.UtcNow;
		
		if (PlayerPrefs.HasKey(key))
		{
			elapsedTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(key)));
		}
		PlayerPrefs.SetString(key, DateTime.UtcNow.ToBinary().ToString());
		return elapsedTime;
	}
	

	#endregion
	
}
