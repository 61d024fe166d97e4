using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using skCollisionDetectors;

// singleton for initializing all required controllers

public class InitControl : MonoSingleton<InitControl>
{
	private bool verbose = false;

	/// <summary>
	/// This is cleared nowhere in this class. Once timeCheckFail sets it, it stays true.
	/// </summary>
	private static bool _allowSavingBeforeGameFullyLoaded = false;
	public static bool allowSavingBeforeGameFullyLoaded
	{
		get
		{
			return _allowSavingBeforeGameFullyLoaded;
		}
		
		set
		{
			_allowSavingBeforeGameFullyLoaded = value;
		}
	}
	
	// Awake is always called before any Start functions
	void Awake()
	{
	}
	
	void Start()
	{
		AudioListener.volume = 0f;
	}
	
	void OnDestroy()
	{
		SceneControl.gameFullyLoaded = false;
	}
	
	private System.Action _mainSceneLoadedCallback = null;
	public void Initialize(System.Action mainSceneLoadedCallback)
	{
		_mainSceneLoadedCallback = mainSceneLoadedCallback;

		MonoSingletonNoCreate<InputManager>.instance.SetActiveTouchLayerSetWithName("SplashScreen");

		// internet connectivity check ASAP
		InternetConnectionControl.reevaluateConnection(true);
		
		initNextSingleton();
	}
	
	// This is the only dictionary inside that isn't a direct reference to a key in the singleton, this allows us to access multiple singletons to get true state
	private Dictionary<string, bool> inittedStates = new Dictionary<string, bool>();
	/// <summary>
	/// Returns false only the first time a key is asked for, and records the key in that same call.
	/// So asking for a key also claims the step, and removing the key is the only way to run a step
	/// again.
	/// </summary>
	private bool hasInitted(string key)
	{
		bool res = false;
		if (inittedStates.ContainsKey(key))
		{
			res = true;
		}
		else
		{
			if (verbose)
			{
				Debug.Log(key);
			}
			// Outside "prod" the splash shows each step name as it starts, so a stalled startup
			// shows the step it stopped on.
			if (ConfControl.environment != "prod")
			{
				SplashScreen.instance.SetText(key);
			}
			inittedStates[key] = true;
		}

		return res;
	}

	/// <summary>
	/// Runs exactly one startup step per call: each branch marks its key done through hasInitted
	/// and then calls initReturn, which re-enters here for the next step. The branch order is the
	/// load order, so a step that reads another's data must stay below it.
	/// </summary>
	private void initNextSingleton()
	{		
		if (!hasInitted ("intervalControl")) {
			// first time starting and resuming

			SceneControl.GenerateSessionId();

			IntervalControl.instance.Reset ();
			initReturn (null);
		} else if (!hasInitted ("isFirstLaunchOfTT")) {
			// if an original request (asset bundles, in this case), specified that this is the first time a player has launched TT
			Debug.Log("isFirstLaunchOfTt=" + SceneControl.isFirstLaunchOfTT);

			initReturn(null);
		} else if (!hasInitted("dataControllers")) {
			DataStateControl.instance.initControllers(delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("internetCheck")) {
			// pesky web latency and JavaScript errors seem to be reporting online services unavailble when they really are.
			// So lets check for online service a bit more formally.
			InternetConnectionControl.asyncInternetCheckWithPingCheck(delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("login")) {

			// Connectivity is checked again here rather than reusing the earlier check, since the
			// earlier steps may have taken long enough for the connection to change.
			if (!InternetConnectionControl.reevaluateConnection(true)) {
				Debug.LogWarning ("no internet");

				if (UserControl.IsMyDen) {
					Debug.Log("no internet, my den");

					if (UserControl.cachedSaveFileOfCurrPlayer != null) {
						Debug.Log("no internet, my den, yes cached save file: offline mode AVAILABLE");
						// set defaults so it uses local save data only
						PlayerDataControl.instance.lastStateId = -1;
						GameStateDataControl.instance.lastStateId = -1;
						GlobalDataControl.instance.lastStateId = -1;
						initReturn(null);
					} else {
						Debug.Log("no internet, my den, no cached save file: offline mode UNAVAILABLE!");
						// With no connection and no cached save, the player can't enter their own
						// den, so this goes to the retry prompt.
						internetIsRequiredForTheCurrentSituation();
					}
				} else {
					Debug.Log("no internet, not my den");

					OnIssueVisitingBuddy();
				}
			} else {
				// These two delegates are reused by both login calls below. The create-account and
				// anonymous paths build their own delegates to the same two methods.
				delegateNetworkData callback = new delegateNetworkData(loginReturn);
				delegateNetworkData fail = new delegateNetworkData(loginFail);

				if (UserControl.IsMyDen) {

					Debug.Log("yes internet, yes my den");

					Debug.Log("*** socialIdOfCurrentPlayer=" + UserControl.socialIdOfCurrentPlayer + " socialAccountTypeOfCurrentPlayer=" + UserControl.socialAccountTypeOfCurrentPlayer);
					// Social players use the normal login. A local-only player with no cached save
					// gets a new account, and a local-only player with a save gets an anonymous
					// session.
					if (!UserControl.isCurrentPlayerLocalOnly) {
						Debug.Log("CALL li) yes internet, yes my den, social player, do normal login call");
						NetworkControl.instance.login (callback, fail);
					} else {
						if (UserControl.cachedSaveFileOfCurrPlayer == null) {
							Debug.Log ("CALL ca) yes internet, yes my den, local player, first time playing: do create account!");
							NetworkControl.instance.createAccount (new delegateNetworkData (loginReturn), new delegateNetworkData (loginFail));
						} else {
							// create anonymous session
							Debug.Log ("CALL al) yes internet, yes my den, local player, not first time playing: do anonymous login! ");

							NetworkControl.instance.anonymousLogin (new delegateNetworkData (loginReturn), new delegateNetworkData (loginFail));
						}
					}
				} else {
					Debug.Log("yes internet, not my den, do normal login call");
					NetworkControl.instance.login (callback, fail);
				}
			}
		} else if (!hasInitted("assetBundles")) {
			// The asset bundle failure handler doesn't call initReturn, so startup stops here
			// until the player taps Retry.
			AssetBundleControl.instance.init (delegate() {
				initReturn(null);
			}, assetBundleFailure);
		} else if (!hasInitted("itemData")) {
			ItemData.instance.init (delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("playerData")) {
			PlayerData.instance.Init (delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("worldData")) {
			WorldData.instance.init (delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("dataStateControl")) {
			DataStateControl.instance.init (delegate() {
				initReturn(null);
			});
			
			// for iDevice, this will have no effect (for now)
			exDebugHelper.init ();
		} else if (!hasInitted("bugData")) {
			BugData.instance.init (delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("breedData")) {
			BreedData.instance.init (delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("questData")) {
			QuestData.instance.init (delegate() {
				initReturn(null);
			});							
		} else if (!hasInitted("countData")) {
			CountData.instance.init (delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("zone")) {
			Zone.instance.init (delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("bugs")) {
			BugSpawner.instance.init (delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("mostUpToDateData")) {
			DataStateControl.instance.initMostUpToDateData (delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("logging")) {
			LoggingControl.init (delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("analyticsControl")) {
			AnalyticsControl.init (UserControl.bvIdOfCurrentPlayer,  delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("timeInfratction")) {
			// check if time has been wound back, first thing after all data is init. Timestamps are required.
			
			TimeKeeperControl.checkTimeInfractions (delegate() {
				initReturn(null);
			}, timeCheckFail);
		} else if (!hasInitted("globalDataStateInit")) {
			// set up global data, timestamp and state Id of save files on disk, for keeping track of when/what to save to the server		
			
			(GlobalDataControl.instance.dataManager as GlobalDataManager).globalDataStateInit(delegate() {
					
				initReturn(null);
			});
		} else if (!hasInitted("zoneData")) {
			Zone.instance.dataInit(delegate() {
				
				initReturn(null);
			});
		} else if (!hasInitted("dayCycle")) {
			DayCycleManager.instance.init(delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("questDefs")) {
			QuestData.instance.initQuestDefs (delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("playerDataInitGameState")) {
			PlayerData.instance.gameStateInit(delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("applyDigZones")) {
			// The cast gives null if dataManager isn't a ZoneGridTaggedDataManager, and then the
			// next line throws.
			var manager = ZoneGridTaggedDataControl.instance.dataManager as ZoneGridTaggedDataManager;
			manager.applyDigZones(delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("gameCamera")) {
			Camera_Underground.instance.init(delegate() {
				initReturn(null);
			});
		} else if (!hasInitted("serverToClientMessages")) {
			ServerMessagesControl.instance.RequestParseMessages(delegate() {
				initReturn(null);
			}, false);
		} else if (!hasInitted("gems")) {
			// After the server messages, which may give the gem bonus.
			GemSpawner.instance.init (delegate() {
				initReturn(null);
			});
		} else if (!hasInitted ("sequentialPopups")) {

			SequentialPopupManager.instance.restorePopUps (delegate() {
				initReturn (null);
			});
		} else if (!hasInitted ("UnibillControl")) {
			MonoSingleton<UnibillControl>.instance.Init ();
			MonoSingleton<UnibillControl>.instance.Initialize (delegate() {
				initReturn (null);
			});
		} else {
			// any controllers that did not need to be restored from file are init'd after the initControllers() call (so they have the latest data, if available)
			
			// init top right main menu buttons (gems, nutty buxs)
			HUDManager.instance.SetMainButtonsVisible(UserControl.IsMyDen);

			if (UserControl.IsMyDen)
			{
				QuestData.instance.RefreshActiveQuests();
			}

			// init all gems as collected in game state
			if (Zone.instance.furnitureCount <= 0)
			{
				GemDigSpawner.instance.InitGems();
			}
			

			// randomize bugs
			BunnyControl.instance.init();
			
			// Every step key has now been claimed. Any later initReturn falls through to this else
			// branch again and restarts gameInittedState.
			StartCoroutine(gameInittedState());
		}
	}
	
	// network related callbacks
	public void loginReturn(object dataObj= null, string binary = "") {
		
		if (ConfControl.environment != "prod") {
			SplashScreen.instance.SetText("Login Return !");
		}

		Dictionary<string, object> dict = (Dictionary<string, object>)dataObj;

		// A missing or false "s" flag counts as a failure and is handled by loginFail with the
		// same dictionary. dataObj must be a Dictionary<string, object>, or the cast above throws.
		if (!(dict.ContainsKey ("s") && (bool) dict ["s"])) {
			loginFail (dict);
		} else {
			// when initially coming out of create account, we need to force use of 'd' in socialAccounts array
			UserControl.forceSecondarySocialAccount = false;

			// if it's you (forcibly) --
			if (dict.ContainsKey ("pId")) {
				// "pId" and "vRbU" are exclusive: when both are present only "pId" is used, and
				// the visited account is left alone.
				UserControl.bvIdOfCurrentPlayer = ServerData.DeProcess(WWW.UnEscapeURL(dict["pId"].ToString()));
			} else if (dict.ContainsKey ("vRbU")) { 	// if they're visiting buddy --
				UserControl.socialAccountOfPlayerBeingVisited = new BVModels.SocialAccount(
						"d", 
						"randomburrow",
						ServerData.DeProcess(WWW.UnEscapeURL(dict["vRbU"].ToString())));
			}

			// these vars are used before savestates are init'd (basically pushes data in to control timestamp comparison, so a save state can be ignored if it is the same as the server state)
			if (dict.ContainsKey ("gSts")) {
				// This is only set when "gSts" is present. Otherwise conflictingServerTS below
				// copies whatever lastStateTs already held.
				GlobalDataControl.instance.lastStateTs = double.Parse(dict["gSts"].ToString());
			}
			
			if (dict.ContainsKey ("isFl")) {
				DataStateControl.instance.isFirstLogin = (bool)dict["isFl"];
			}

			DataStateControl.instance.conflictingServerTS = GlobalDataControl.instance.lastStateTs;

			// att login devices ID to memory for later comparison
			if (!DataStateControl.instance.isFirstLogin && dict.ContainsKey("stSD")) {
				GlobalDataControl.instance.lastKnownServerDeviceId = WWW.UnEscapeURL(dict["stSD"].ToString());
			} else {
				// possibly first login...
				if (dict.ContainsKey("stSD")) {
					GlobalDataControl.instance.lastKnownServerDeviceId = WWW.UnEscapeURL(dict["stSD"].ToString());
				}
				Debug.Log("*** isFirstLogin=" + DataStateControl.instance.isFirstLogin + " serverDeviceId=" + GlobalDataControl.instance.lastKnownServerDeviceId);
			}

			//Process if there's an secondary account linked to the list we just approved on server side.
			if (dict.ContainsKey ("sALogFUnlP") && (bool)dict ["sALogFUnlP"] //Secondary Account Linked On Facebook && Unity Parameter Exists
				&& dict.ContainsKey ("sAtTloc") && dict.ContainsKey ("sAtnLoc")) //Secondary Account Target Location && new social Account Location Exists
			{
				Dictionary<string, object> serverInfoOfTargetAccount = dict ["sAtnLoc"] as Dictionary<string, object>;
				string targetBVIDStringUnEscape = ServerData.DeProcess(WWW.UnEscapeURL(serverInfoOfTargetAccount["pId"].ToString()));

				DataStateControl.instance.forceMigrateFromScoailToLocal(targetBVIDStringUnEscape);
			} else if (binary != string.Empty) {

				if (DebugManager.instance.dontProcessLocalData) {

					DataStateControl.instance.globalStateFromServer = WWW.UnEscapeURL(binary);

				} else {

					// On a first login the key stays "default". Otherwise the lookup order is
					// "pk", then the id inside the "stST" token, then the current player's id.
					string lookupBVIDKey = "default";

					// adjusting this to only update if an identity field (pk, stST) has an id to update with.
					if (!DataStateControl.instance.isFirstLogin) {

						//Let's check first if pk exists
						if (dict.ContainsKey("pk") && dict["pk"].ToString() != lookupBVIDKey) {
							lookupBVIDKey = dict["pk"].ToString();
						} else
							//if not, we need to decode stST and see what's the object inside
						if (dict.ContainsKey("stST")) {
							string socialAccountTokenCipher = (string)dict ["stST"];
							Dictionary<string, string> socialTokenDictionary 
								= SocialTTIdentity.DeProcess (WWW.UnEscapeURL (socialAccountTokenCipher));

							if (socialTokenDictionary != null 
							    && socialTokenDictionary.ContainsKey (ConstantDef.BV_ID)) {

								lookupBVIDKey = ServerData.DeProcess (WWW.UnEscapeURL (socialTokenDictionary[ConstantDef.BV_ID]));
							} else {
								Debug.LogError("** response does NOT have BVID");
							}
						} else {
							lookupBVIDKey = UserControl.bvIdOfCurrentPlayer;
						}
					}
					// The server state is decoded with the key picked above, so a wrong key
					// affects every later save comparison.
					DataStateControl.instance.globalStateFromServer = LocalState.DeProcess(WWW.UnEscapeURL(binary), lookupBVIDKey);
				}
			}
			
			if (dict.ContainsKey("aV")) {
				Dictionary<string, string> assetBundleVersions = new Dictionary<string, string>();
				
				foreach (KeyValuePair<string,object> keyValuePair in (dict["aV"] as Dictionary<string,object>))
				{
					string assetName = AssetBundleControl.instance.translateAssetName( keyValuePair.Key );
					string versionNumber = keyValuePair.Value.ToString();
					
					// Each entry is stored as the translated name, the delimiter, then the
					// version. For a key that translates to "a" with version 7, the value is "a" +
					// AB_VERSION_DELIM + "7".
					assetBundleVersions[assetName] = assetName + AssetBundleControl.AB_VERSION_DELIM + versionNumber;
				}
				
				AssetBundleControl.instance.reloadVersions(assetBundleVersions, true);
			}
			
			// dataObj goes to initReturn, which ignores it and runs the next step.
			initReturn(dataObj);
		}
	}

	public void loginFail(object dataObj = null, string binary = "") 
	{
		Debug.LogWarning ("*** loginFail");

		// A null dataObj means there was no server response at all, which is handled at the bottom
		// of this method.
		if (dataObj != null) {
			Dictionary<string, object> dict = (Dictionary<string, object>)dataObj;
			if (dict.ContainsKey ("fR")) {
				string reason = (string)dict ["fR"];

				Debug.LogWarning ("login fail: reason=" + reason);

				if (reason == "ncA") {
					Debug.LogWarning("NEW CLIENT");

					// Show Update Available splash to flag the player that
					// they need to visit a URL to update their app.
					Debug.Log("#Dana LoginFailObj, new client available, does it contain APP_URL? " + dict.ContainsKey("aU"));
					if (dict.ContainsKey("aU"))
					{
						ConfControl.AppUpdateURL = (string)dict["aU"];
						Debug.Log("setting app update url from server=" + ConfControl.AppUpdateURL);
					}

					ServerMessagesControl.newClientAvailable = true;

					HUDManager.instance.ShowOkPopup("Update Available",
					                                "A new version of Tunnel Town is required to play.  Tap OK to update through the Google Play Store.",
					                                "OK",
					                                OnNewClientVersionTapped);

					Popup_OK_Dialog popup = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("OK_Dialog");
					if (popup != null)
					{
						// The OK popup stays open after OK is pressed, so the player can't get
						// past the update prompt.
						popup.closeOnOkReleased = false;
					}
				} else if (reason == "vbEr") {
					Debug.LogWarning ("VISIT BUDDY ERROR");

					OnIssueVisitingBuddy();
				} else if (reason == "sEr") {
					Debug.LogWarning ("SECURITY ERROR");

					if (DebugManager.instance.forceEditorAutoCreate) {
						if (string.IsNullOrEmpty(DebugManager.instance.forceAccountAlias)) {
							//Some Default um... test one!
							DebugManager.instance.forceAccountAlias = "ThumpyThumper";
						}
						
						UserControl.saveAliasOfCurrentPlayer = DebugManager.instance.forceAccountAlias;
						
						// If a save on disk has the forced alias, the player is switched to it and
						// an anonymous login is sent. Otherwise a new account is created under
						// that alias.
						foreach (KeyValuePair<string, GlobalStateSaveData> saveFilePair in SaveLoadManager.instance.getAllSaveFilesOnDisk()) {
							
							if (saveFilePair.Value.globalState.saveAlias.ToString () == DebugManager.instance.forceAccountAlias.ToString ()) {
								
								UserControl.SetCurrentUserDataFromSaveFile (saveFilePair.Value);
								
								NetworkControl.instance.anonymousLogin (new delegateNetworkData (loginReturn), new delegateNetworkData (loginFail));
								return;
							}
						}
						
						//If we get here, it means we didnt get the proper alias we are looking for, so create it.
						delegateNetworkData callback = new delegateNetworkData (loginReturn);
						delegateNetworkData fail = new delegateNetworkData (loginFail);
						
						NetworkControl.instance.createAccount (callback, fail);
					} else if (!UserControl.isCurrentPlayerLocalOnly && !UserControl.forceSecondarySocialAccount && UserControl.socialAccountsOfCurrentPlayer != null && UserControl.socialAccountsOfCurrentPlayer.Count > 1) {
						UserControl.forceSecondarySocialAccount = true;
						inittedStates.Remove("login");
						initNextSingleton();
					} else {
						HUDManager.instance.ShowOkPopup("Server Maintenance",
						                                "Tunnel Town servers are undergoing maintenance and some network features may not be available.  Tap OK to play offline.",
						                                "OK",
						                                OnMaintenanceOkTapped);
					}
				} else if (reason == "cAnA") {
					Debug.LogWarning ("CREATE ACCOUNT IS NOT AVAILABLE RIGHT NOW");

					Popup_OK_Dialog popup = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("Warning");
					if (popup != null)
					{
						popup.dialogText = "Sorry you cannot Create a New Account at this time.";
						HUDManager.instance.ShowPopup("Warning", false, false);
					}
				} else if (reason == "sALogFAnFvb") {
					//Let's show first a popup letting the player know that it's going to be redirected to his own Burrow
					Popup_OK_Dialog popup = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("Warning");
			
					if (popup != null)
					{
						popup.dialogText = "Could not load Burrow, tap ok to go back home!";
						// Tapping OK sends the player home, not on to the next startup step.
						popup.okReleasedCallBack = SceneControl.GoHome;
						
						HUDManager.instance.ShowPopup("Warning", false, true);
					}
				} else if (reason == "sALogFAnF") {
					//The Server couldn't find the Alias of the secondary facebook Account.  Let's Login with another one.
					if (DebugManager.instance.forceEditorAutoCreate) {
						if (string.IsNullOrEmpty(DebugManager.instance.forceAccountAlias)) {
							//Some Default um... test one!
							DebugManager.instance.forceAccountAlias = "ThumpyThumper";
						}
						
						UserControl.saveAliasOfCurrentPlayer = DebugManager.instance.forceAccountAlias;
						
						foreach (KeyValuePair<string, GlobalStateSaveData> saveFilePair in SaveLoadManager.instance.getAllSaveFilesOnDisk()) {
							
							if (saveFilePair.Value.globalState.saveAlias.ToString () == DebugManager.instance.forceAccountAlias.ToString ()) {
								
								UserControl.SetCurrentUserDataFromSaveFile (saveFilePair.Value);
								
								NetworkControl.instance.anonymousLogin (new delegateNetworkData (loginReturn), new delegateNetworkData (loginFail));
								return;
							}
						}
						
						// Create Account Normally
						
						//If we get here, it means we didnt get the proper alias we are looking for, so create it.
						delegateNetworkData callback = new delegateNetworkData (loginReturn);
						delegateNetworkData fail = new delegateNetworkData (loginFail);
						
						NetworkControl.instance.createAccount (callback, fail);
					} else {
						Debug.LogWarning ("THE SERVER COULD NOT FIND YOUR SOCIAL ACCOUNT... LOGIN FAILURE");
						Popup_OK_Dialog popup = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("Warning");
						
						if (popup != null)
						{
							popup.dialogText = "Sorry you cannot Create a New Account at this time.";
							HUDManager.instance.ShowPopup("Warning", false, false);
						}
					}
				} else {
					Debug.LogWarning ("UNKNOWN ERROR");
					HUDManager.instance.ShowOkPopup("Server Maintenance",
					                                "Tunnel Town servers are undergoing maintenance and some network features may not be available.  Tap OK to play offline.",
					                                "OK",
					                                OnMaintenanceOkTapped);
				}
			} else {
				Debug.LogWarning ("LOGIN FAILURE WITH NO FAIL REASON?!");
			}
		} else {
			Debug.Log ("Login failure - no server response so server might not be responding at all...");
			internetIsRequiredForTheCurrentSituation();
		}
	}
	
	private void assetBundleFailure() {
		Debug.Log("***** asset bundle failure");
		
		if (ConfControl.environment != "prod") {
			SplashScreen.instance.SetText("assetBundleFailure() !");
		}
		
		ShowAssetBundleErrorPopup();
	}
	
	private void ShowAssetBundleErrorPopup()
	{
		string message = string.Empty;
		
		// The message tells a server outage apart from a lost device connection. Either way, Retry
		// goes to the same coroutine.
		if (InternetConnectionControl.canAttemptVolatileServerCall ())
		{
			message = "We're sorry, but Tunnel Town servers are temporarily offline.  Tap Retry to reconnect, or try again later.";
		}
		else
		{
			message = "Tunnel Town needs to connect to the Internet.  Please connect your device to the Internet and tap Retry.";
		}
		
		HUDManager.instance.ShowOkPopup("Internet Required", message, "Retry", stuckOnNoAssetBundlesTryAgainWrapper);
	}
	
	// invoked by button tap
	private void stuckOnNoAssetBundlesTryAgainWrapper()
	{
		StartCoroutine(stuckOnNoAssetBundlesTryAgain());
	}
	
	private IEnumerator stuckOnNoAssetBundlesTryAgain() {
		
		if (ConfControl.environment != "prod") {
			SplashScreen.instance.SetText("stuckOnNoAssetBundlesTryAgain() !");
		}
		
		// show loading to indicate something is happening...
		SocialControl.ShowLoadingPopup();
		
		// The 2 second wait keeps the loading popup on screen long enough to be seen before the
		// reconnect attempt.
		yield return new WaitForSeconds(2);
		
		SocialControl.HideLoadingPopup();
		
		// reset asset bundle stuff
		inittedStates.Remove("assetBundles");
		AssetBundleControl.instance.deInit ();
		
		// reset internet connectivity stuff
		if (InternetConnectionControl.reevaluateConnection(true))
		{
			Debug.Log("has internet so try to download asset bundles again");
			// The retry asks the server for version numbers again instead of using the earlier
			// ones.
			AssetBundleControl.instance.reloadVersionNumbersFromServer = true;

			initReturn(null);
		}
		else
		{
			Debug.Log("still no internet so tell user to try again");
			ShowAssetBundleErrorPopup();
		}
	}
	
	// instead of showing popup error and doing while loop, stop in this state here :)
	// this function may call asset bundles or splashScreen, otherwise it will be ending with a popup, not stucking in a loop.
	private void internetIsRequiredForTheCurrentSituation()
	{
		Debug.Log("the current situation requires internet so figure out what to do");
		
		if (ConfControl.environment != "prod") {
			SplashScreen.instance.SetText("internetIsRequiredForTheCurrentSituation() !");
		}
		
		// A visiting player with their own cached save is offered the way home. Without one, there
		// is nothing local to load, so only the retry prompt is left.
		if (UserControl.IsVisitingBuddy) {
			Debug.Log ("visiting buddy");

			if (UserControl.cachedSaveFileOfCurrPlayer != null) {
				Debug.Log("not my den, yes cached save file for me");
				ShowPopupForNeedInternetWhenVisitingBuddyAndThenGoHome();
			} else {
				Debug.Log("not my den, no cached save file");
				stuckOfflinePromptUserToRetryInternetConnection();
			}
		} else {
			Debug.Log("not visiting buddy");
			
			if (UserControl.cachedSaveFileOfCurrPlayer != null) {
				Debug.Log("save file found, load into den");
				// set defaults so it uses local save data only
				PlayerDataControl.instance.lastStateId = -1;
				GameStateDataControl.instance.lastStateId = -1;
				GlobalDataControl.instance.lastStateId = -1;
				initReturn(null);
			} else {
				Debug.Log("my den, no cached save file");
				stuckOfflinePromptUserToRetryInternetConnection();
			}
		}
	}
	
	private void stuckOfflinePromptUserToRetryInternetConnection() {
		Debug.Log("stuckOfflinePromptUserToRetryInternetConnection");
		
		if (ConfControl.environment != "prod") {
			SplashScreen.instance.SetText("stuckOfflinePromptUserToRetryInternetConnection() !");
		}
		
		string message = string.Empty;
		
		if (InternetConnectionControl.canAttemptServerCall ())
		{
			message = "We're sorry, but Tunnel Town servers are temporarily offline.  Tap Retry to reconnect, or try again later.";
		}
		else
		{
			message = "Tunnel Town needs to connect to the Internet.  Please connect your device to the Internet and tap Retry.";
		}
		
		HUDManager.instance.ShowOkPopup("Offline Mode Unavailable", message, "Retry", stuckOnNoInternetSplashTryToConnectAgainWrapper);
	}
	
	// invoked by button tap
	private void stuckOnNoInternetSplashTryToConnectAgainWrapper()
	{
		StartCoroutine(stuckOnNoInternetSplashTryToConnectAgain());
	}
	
	private IEnumerator stuckOnNoInternetSplashTryToConnectAgain() {
		
		// show loading to indicate something is happening...
		SocialControl.ShowLoadingPopup();
		
		yield return new WaitForSeconds(2);
		
		SocialControl.HideLoadingPopup();
		
		// reset internet connectivity stuff
		if (InternetConnectionControl.reevaluateConnection(true))
		{
			Debug.Log("user got internet so let's try to play again");
			// Clearing "login" makes the login step run again, now that a connection was found.
			inittedStates.Remove("login");
			
			initReturn(null);
		}
		else
		{
			Debug.Log("still stuck with no internet...");
			stuckOfflinePromptUserToRetryInternetConnection();
		}
	}
	
	public void timeCheckFail(double infractionAmount) {
		// force save if not finished loading (cannot save in same frame as connecction reachability flag is set and time check called)
		if (!SceneControl.gameFullyLoaded) {
			
			_allowSavingBeforeGameFullyLoaded = true;
			
			DataStateControl.instance.flushLatestSaveStates (true, false, false, false);
		}
		
		Debug.Log("timeCheckFail() " + infractionAmount + " / " + 21600d + "  total of : " + (GlobalDataControl.instance.dataManager as GlobalDataManager).voItems.timeInfractionCount);
		
		// Lock-out happens at 3 or more infractions, or with more than one infraction and a total
		// of at least 21600. For example, a count of 2 with a total of 25000 locks out, while a
		// count of 2 with 10000 gives the second warning.
		if ((GlobalDataControl.instance.dataManager as GlobalDataManager).voItems.timeInfractionCount >= 3 || 
		    ((GlobalDataControl.instance.dataManager as GlobalDataManager).voItems.timeInfractionCount > 1 &&
		 (GlobalDataControl.instance.dataManager as GlobalDataManager).voItems.timeInfractionAmount >= 21600d))
		{
			(GlobalDataControl.instance.dataManager as GlobalDataManager).voItems.timeInfractionCount = 3;
			LoggingControl.logCheatingAction(CheatingType.ClientSide, 
			                                 CheatingPunishmentType.LockOut, 
			                                 (GlobalDataControl.instance.dataManager as GlobalDataManager).voItems.timeInfractionCount,
			                                 infractionAmount,
			                                 (GlobalDataControl.instance.dataManager as GlobalDataManager).voItems.timeInfractionAmount);
			
			ShowCheaterPopup("WARNING: Tampering with your device's Date & Time settings is un-rabbitly.  You could lose your saved game if it happens again!  Tap OK to play Tunnel Town.");
		}
		else
		{
			string popupMessage = string.Empty;

			Debug.Log ("warning cheat count : " + (GlobalDataControl.instance.dataManager as GlobalDataManager).voItems.timeInfractionCount);
			// Below the lock-out line, a count of 1 gets the first warning and any other count
			// gets the second warning.
			switch((GlobalDataControl.instance.dataManager as GlobalDataManager).voItems.timeInfractionCount)
			{
			case 1:
				popupMessage = "WARNING: Tunnel Town detected an error in your device's Date & Time settings.  Ensure your settings are correct and refrain from tampering with your clock to avoid suspension.  Tap OK to play Tunnel Town.";
				LoggingControl.logCheatingAction(CheatingType.ClientSide, 
				                                 CheatingPunishmentType.FirstWarning, 
				                                 (GlobalDataControl.instance.dataManager as GlobalDataManager).voItems.timeInfractionCount,
				                                 infractionAmount,
				                                 (GlobalDataControl.instance.dataManager as GlobalDataManager).voItems.timeInfractionAmount);
				
				break;
			default:
				popupMessage = "SECOND WARNING: Tampering with your device's Date & Time settings is un-rabbitly.  You could lose your saved game if it happens again!  Tap OK to play Tunnel Town.";
				LoggingControl.logCheatingAction(CheatingType.ClientSide, 
				                                 CheatingPunishmentType.SecondaryWarning, 
				                                 (GlobalDataControl.instance.dataManager as GlobalDataManager).voItems.timeInfractionCount,
				                                 infractionAmount,
				                                 (GlobalDataControl.instance.dataManager as GlobalDataManager).voItems.timeInfractionAmount);
				
				break;
			}
			
			ShowCheaterPopup(popupMessage);
			
		}
	}
	
	/// <summary>
	/// With cheater popups turned off, the OK handler runs straight away, so startup goes on
	/// without showing anything.
	/// </summary>
	public void ShowCheaterPopup(string message)
	{
		if (DebugManager.instance.showCheaterPopups) {
			HUDManager.instance.ShowOkPopup("System Time Error",
			                                message,
			                                "OK",
			                                OkCheaterWarning);
		}
		else 
		{
			OkCheaterWarning();
		}
	}
	
	private void OkCheaterWarning()
	{
		Debug.Log("**** OkCheaterWarning");
		// lastStateTs is set one second before now and lastSystemTime to now, so the clock the
		// player accepted becomes the new baseline.
		GlobalDataControl.instance.lastStateTs = EpochUtils.getNowUTCSeconds() - 1;
		(GlobalDataControl.instance.dataManager as GlobalDataManager).voItems.lastSystemTime = EpochUtils.getNowUTCSeconds();
		
		// Startup goes on after the time check, whatever the warning level.
		initReturn(null);
	}
	
	private void OnMaintenanceOkTapped()
	{
		Debug.Log("**** OnMaintenanceOkTapped");

		// The player's cached save is tried first, then the last-played user's save file.
		bool cachedSaveFileExists = false;
		if (UserControl.cachedSaveFileOfCurrPlayer != null) {
			Debug.Log("no cached save file in UserControl. Searching for ANY valid save file");

			UserControl.SetCurrentUserDataFromGlobalState(UserControl.cachedSaveFileOfCurrPlayer.globalState,
			                                              UserControl.cachedSaveFileOfCurrPlayer.stateId,
			                                              UserControl.cachedSaveFileOfCurrPlayer.lastStateTs);
			cachedSaveFileExists = true;
		}
		
		if (!cachedSaveFileExists) {
			var preloadedSaveFile = SaveLoadManager.instance.getSaveDataOfLastPlayedUser();
			if (preloadedSaveFile != null) {
				UserControl.SetCurrentUserDataFromSaveFile(preloadedSaveFile);
				cachedSaveFileExists = true;
			}
		}
		
		if (cachedSaveFileExists) {
			Debug.Log("cached save file exists");

			// cached asset bundle version numbers are required to load into den from local save data!
			if (!AssetBundleControl.instance.loadLastUsedVersions ())
			{
				Debug.LogError ("Cannot use save file because default asset bundle don't exist!");
				stuckOfflinePromptUserToRetryInternetConnection ();
				return;
			}
			
			Debug.Log("using cached save file to let player play offline");
			// set defaults so it uses local save data only
			PlayerDataControl.instance.lastStateId = -1;
			GameStateDataControl.instance.lastStateId = -1;
			GlobalDataControl.instance.lastStateId = -1;
			initReturn(null);
		} else {
			Debug.Log("no valid save files found!");
			
			// This popup has no button, so startup ends here until the player relaunches the game.
			HUDManager.instance.ShowSplashNoButtonPopup("Offline Mode Unavailable",
			                                "Tunnel Town is missing data and needs to connect to the Internet.  Please re-launch Tunnel Town with an active Internet connection.");
		}
	}
	
	private void OnNewClientVersionTapped()
	{
		Debug.Log("*** go to website! url=" + ConfControl.AppUpdateURL);
		Application.OpenURL(ConfControl.AppUpdateURL);
	}
	
	private void OnIssueVisitingBuddy()
	{
		if (UserControl.cachedSaveFileOfCurrPlayer != null) {
			Debug.Log("not my den, yes cached save file for me");
			ShowPopupForNeedInternetWhenVisitingBuddyAndThenGoHome();
		} else {
			Debug.Log("not my den, no cached save file");
			internetIsRequiredForTheCurrentSituation();
		}
	}
	
	private void ShowPopupForNeedInternetWhenVisitingBuddyAndThenGoHome()
	{
		HUDManager.instance.ShowOkPopup("Internet Required",
		                                "Tunnel Town needs Internet to visit your buddies. Tap OK to go back to your burrow.",
		                                "OK",
		                                OnNeedInternetToVisitBuddyOkPressed);
	}
	
	private void OnNeedInternetToVisitBuddyOkPressed()
	{
		// The visited account is cleared to empty values before going to the main menu, so the
		// next load is the home burrow.
		UserControl.socialAccountOfPlayerBeingVisited = new BVModels.SocialAccount(string.Empty, string.Empty, string.Empty);
		
		SceneControl.LoadScene(TTScene.MainMenu, false, false);
	}

	
	private IEnumerator gameInittedState() {
		
		if (ConfControl.environment != "prod") {
			SplashScreen.instance.SetText("gameInittedState()...wait!");
		}

		// give some time for game to be rendered (new scene, new map, etc)
		yield return new WaitForSeconds(0.05f);
		
		// notify the main menu that it's time to present UI
		if (_mainSceneLoadedCallback != null)
		{
			_mainSceneLoadedCallback();
			// The callback is cleared after its call, so a second run of this coroutine won't call
			// it again.
			_mainSceneLoadedCallback = null;
		}

		// gameFullyLoaded is set here and cleared in OnDestroy. timeCheckFail reads it to decide
		// whether to force a save.
		SceneControl.gameFullyLoaded = true;
		SceneControl.isGoingToMainMenuToSwitchUsers = false;
		
		if (ConfControl.environment != "prod") {
			SplashScreen.instance.SetText("gameInittedState() !");
		}

		SocialControl.HideLoadingPopup ();
		
		Debug.Log ("##### Init Sequence complete #######################");
		
		// Assets freed during loading are released before the splash hides.
		Resources.UnloadUnusedAssets ();
		
		// hide splashScreen
		SplashScreen.instance.Hide(true);
		
		if (UserControl.IsMyDen)
		{
			// The touch layer is switched away from "SplashScreen" only now, so input stays
			// limited to the splash for the whole startup.
			MonoSingletonNoCreate<InputManager>.instance.SetActiveTouchLayerSetWithName("Normal");
		}
		else
		{
			MonoSingletonNoCreate<InputManager>.instance.SetActiveTouchLayerSetWithName("NotMyDen");
		}
		
		// wait for buddy / gift lists to be updated
		MonoSingleton<BuddyControl>.instance.GetBuddyLists(delegate() {
			buddyListInitReturn();
		}, false);
		
		if (UserControl.IsMyDen) {			
			// log device info (required for retention emails, device manufacturer info)
			// if local burrow...
			if (UserControl.IsMyDen)
			{
				LoggingControl.logDeviceInfo ();
			}
			
			// init tutorial controller (opens doors needed when resetting disabled zones)
			MonoSingleton<TutorialManager>.instance.init ();
		}
		
		// restore volume now game is loaded
		if (!MonoSingletonNoCreate<DebugManager>.instance.noSound) {
			// Start muted the audio. It only comes back if the debug noSound setting is off.
			AudioListener.volume = 1.0f;
		}
		
		AnalyticsControl.trackModal ("/startModal", false);
		AnalyticsControl.trackCard ("/startCard", false);
		
		AnalyticsControl.trackModal ("/playModal", false);
		AnalyticsControl.trackCard ("/playCard", false);
		
		
		// start polling network every so often
		InternetConnectionControl.updateSubscribers ();
		
		// increment numTTOpenOrResume
		PlayerData.instance.numTTOpenOrResume ++;
		
		// show newspaper if it's the first time stepping inside the den of this different login account
		HTMLManager.showNewspaperIfNew();
		
		// send non-critical logs
		LoggingControl.emptyBucket ();
		
		PlayerData.instance.UpdatePlayerUI ();

		if (ConfControl.environment != "prod") {
			SplashScreen.instance.SetText("gameInittedState() COMPLETE");
		}

		StartCoroutine (BurrowInitedDelayedActions ());
		
		if (!MonoSingletonNoCreate<DebugManager>.instance.dontLoadFromDatabaseOrUseLocalStorage) {

			// flush async server flushes
			DataStateControl.instance.flushSaveStatesToDisk (0);
		}
	}

	IEnumerator BurrowInitedDelayedActions()
	{
		// DS-1088 fix, doing this with a delay so we don't wipe out the default 
		// state's data

		yield return new WaitForSeconds(0.5f);

		// If it's a fresh login for this player on this device, and the player has Asocial SaveFiles left on Device from previous versions of the client,
		//  check if we can clean them now.
		if(DataStateControl.instance.forceMigrateFromSocialToLocalSaveState)
		{
			DataStateControl.instance.runMigrateFromSocialToLocal();
		}
		
		// The daily bonus comes about 3 seconds after the burrow is ready.
		yield return new WaitForSeconds(2.5f);
		
		DailyBonusControl.GameInitted();
	}

	// network related callbacks
	public void buddyListInitReturn(object dataObj= null) {
		
		if (ConfControl.environment != "prod") {
			SplashScreen.instance.SetText("buddyListInitReturn()");
		}

		// also process gifts, but delay it a touch. allow buddy bar to 'pop in' before processing gifts.
		StartCoroutine(ProcessGiftsDelayed());
	}

	IEnumerator ProcessGiftsDelayed()
	{
		// Gifts are handled 5.5 seconds after the buddy lists return, so the buddy bar can show
		// first.
		yield return new WaitForSeconds(5.5f);
		
		GiftingControl.instance.processGifts ();
	}

	/// <summary>
	/// Every async step, retry and popup handler comes back through here. The argument is ignored.
	/// </summary>
	public void initReturn(object dataObj= null) {
		initNextSingleton();
	}
}
