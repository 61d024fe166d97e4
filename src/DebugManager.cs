/*
 * Holds the debug flags set in the inspector and routes client errors to the log, the player and
 * LoggingControl. InitFromSingleton runs first. In release mode it forces most flags back to
 * shipping values. Otherwise it turns on the debug button, the FPS and screen-log helper and
 * muting, as the flags ask. handleClientException and handleErrorPrevention both build a text
 * caller trace through getStackFrame and pass it to LoggingControl.logErrorAction, but only
 * handleClientException can show a popup. The private showingError flag keeps a second production
 * error popup from opening until reloadState clears it and loads the main menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

[System.Serializable]
public class DebugManager : MonoSingletonNoCreate<DebugManager> {
    /// <summary>
    /// When true, InitFromSingleton overrides most of the flags below, so the inspector values of
    /// those flags have no effect.
    /// </summary>
    public bool releaseMode = false;
    public bool forceEditorFakeSocialUser = false;
    public bool forceEditorAutoCreate = false;
    public string forceAccountAlias;
    public string fakePlayerAlias;
    public string fakePlayerSocialAccountType;
    public string fakePlayerSocialId;
    public bool noSound;
	public bool noMusic;
	public bool giveEverything;
	public bool skipTutorial;
	public bool freeEnergy;
	public float timeMultiplier = 1f;
	public bool showDebugButton;
	public bool showDebugFPS;
	public bool showDebugLog;
	public bool ezDig;
	public bool dontReloadCSVs = true;
	public bool dontUseAssetBundles = true;
	public bool useLocalAssetBundles = true;
	public bool dontLoadFromDatabaseOrUseLocalStorage = false;
	public bool dontProcessLocalData = false;
	public bool dontLogMetrics = false;
	public bool dontAutoSaveOnExit = false;
	public bool dontSaveOnInterval = false;
	public bool createDefaultUser = false;
	public bool showBunnyStates = false;
	public bool showCheaterPopups = true;
	public bool showClientErrorPopups = true;
	public bool showServerErrorPopups = true;
	public bool forceChoseServerState = false;
	public bool useLocalUser = false;
	public bool fakeNoInternet = false;
	public bool fakeTimeCheat = false;
	public bool runBreedSpeciesComboPercentageCheck = false;
    
	
	/// <summary>
	/// Both lists are created empty only when not in release mode, and nothing in this class adds
	/// to them.
	/// </summary>
	public List<string> logs;
	public List<string> logsWithStackTraces;
	
    public GameObject objectDebug;
    public exDebugHelper debugHelper;
	
    public DebugManager() {
    }
    public override void InitFromSingleton() {
        // Flags not reset here keep their inspector values even in release mode, such as
        // dontSaveOnInterval, showCheaterPopups, fakeNoInternet and fakeTimeCheat.
        if (releaseMode) {
			this.noSound = false;
			this.noMusic = false;
			this.giveEverything = false;
			this.skipTutorial = false;
			this.freeEnergy = false;
			this.timeMultiplier = 1f;
			this.showDebugButton = false;
			this.showDebugFPS = false;
			this.showDebugLog = false;
			this.ezDig = false;
			this.dontReloadCSVs = false;
			this.dontUseAssetBundles = false;
			this.useLocalAssetBundles = false;
			this.dontLoadFromDatabaseOrUseLocalStorage = false;
			this.dontProcessLocalData = false;
			this.dontLogMetrics = false;
			this.dontAutoSaveOnExit = false;
			this.createDefaultUser = false;
			this.showBunnyStates = false;
			this.showClientErrorPopups = true;
			this.showServerErrorPopups = true;
			this.forceChoseServerState = false;
			this.useLocalUser = false;
			this.forceEditorFakeSocialUser = false;
			this.forceEditorAutoCreate = false;
		}
		
        // This path only activates objects, so when a flag is false its object keeps whatever
        // active state the scene gave it.
        if (!releaseMode) {
            if (showDebugButton) {
                objectDebug.SetActiveRecursively(true);
            }
    
            if (showDebugFPS || showDebugLog) {
                debugHelper.showFps = showDebugFPS;
				debugHelper.showScreenLog = showDebugLog;
                debugHelper.gameObject.SetActiveRecursively(true);
            }
			
			logs = new List<string>();
			logsWithStackTraces = new List<string>();
			
			if (noSound) {
				// AudioListener.volume is global, so this mutes all audio, music included, not
				// just effects.
				AudioListener.volume = 0;
			}
		}
    }
	/// <summary>
	/// Keeps this manager's flags and the helper's matching fields in step. SetActiveRecursively is
	/// only called when the helper's active state actually has to change.
	/// </summary>
	public void enableDebugOptions(bool enable) {
		debugHelper.showScreenLog = showDebugLog = enable;
		debugHelper.showFps = showDebugFPS = enable;
		
		if (debugHelper.gameObject.active != enable) {
			debugHelper.gameObject.SetActiveRecursively(enable);
		}		
    }
	
	/// <summary>
	/// This silent variant logs and reports the error as ClientSilentException but never shows a
	/// popup.
	/// </summary>
	public void handleClientSilentlyException(System.Exception e, object errorObj) {
   		handleClientException(e, errorObj, ":", ":", true);
	}
	
	public void handleClientException(System.Exception e, object errorObj, string classStr = ":", string methodStr = ":", bool silentToUser = false) {
		Debug.Log("*** handleException");

        string errorMessage = "ERROR=";
		
		// The trace from getStackFrame describes who called this handler, which differs from the
		// exception's own stack trace appended below.
		errorMessage += "STACK TRACE:" + getStackFrame();

        if (e != null && e.Message != null) {
			errorMessage += ",\r\n\r\n Error : " + e.Message  +  " ,\r\n StackTrace: " + e.ToString();
		}
       
		if (e != null && e.Source != null) {
			errorMessage += " ,\r\n Source : " + e.Source.ToString();
        }

		Debug.Log("*** handleException: errorMessage=" + errorMessage);
	
        
		if (!silentToUser) {
			// In production the player sees only a generic message with a reload action. Elsewhere
			// the full error text is shown, but only if showClientErrorPopups is set.
			if (ConfControl.environment == "prod") {
				// showingError stays set until reloadState runs from the OK button, so errors that
				// arrive while the popup is up don't stack more popups.
				if(!showingError)
	            {
	                showingError = true;
	                
	                string msg = "We're sorry, but Tunnel Town has encountered an error.  Tap OK to Reload your last saved game.";
	                // While the splash screen is visible, the Warning prefab is filled in and
	                // shown directly; otherwise the generic OK popup is used. Both send OK to
	                // reloadState.
	                if (SplashScreen.instance.IsShown()) {
						
						Debug.Log("*** handleException A)");
	                    Popup_OK_Dialog d = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("Warning");
	                    if (d != null)  {
	                       
							d.dialogText = msg;
	                        d.okReleasedCallBack = new System.Action(reloadState);
	                        HUDManager.instance.ShowPopup("Warning", false, true);
	                    }
	                }
	                else {
					
						Debug.Log("*** handleException B)");
	                    HUDManager.instance.ShowOkPopup("Error", msg, "OK", new System.Action(reloadState));
	                }
	            }
			}
			else {
				if (MonoSingletonNoCreate<DebugManager>.instance.showClientErrorPopups) {
					Popup_Error_Dialog popup = (Popup_Error_Dialog)HUDManager.instance.GetPopupPrefabWithName("Error_Dialog");
				    popup.dialogText = errorMessage.Replace("\\", " \\");
	
					HUDManager.instance.ShowPopup("Error_Dialog", false, true);
				}
			}
		}
       
        Debug.LogError("Exception : " + errorMessage);
		
		// The error type tells the logging side whether the player was shown anything. The
		// exception's own stack trace goes as the last argument, or an empty string when there is
		// none.
		LoggingControl.logErrorAction(silentToUser == false ? ErrorType.ClientError : ErrorType.ClientSilentException, errorObj, errorMessage, (e != null && e.StackTrace != null) ? e.StackTrace.ToString() : string.Empty);
    }
	
	/// <summary>
	/// Records a condition the code caught and recovered from. It logs the condition with a prefix
	/// and reports it as ClientErrorPrevention with the caller trace, without showing anything to
	/// the player.
	/// </summary>
	public void handleErrorPrevention(string errorStr, object errorObj) {
		errorStr = "[Error Prevented] " + errorStr; 
		Debug.LogError(errorStr);
		LoggingControl.logErrorAction(ErrorType.ClientErrorPrevention, errorObj, errorStr, getStackFrame());
    }
	
	private string getStackFrame() {
		int frameCount = 10;
		
		// Frames 10 down to 1 whose method and declaring type resolve are stored in that order
		// under keys 0, 1, 2 and so on; frames that don't resolve are skipped.
		Dictionary<int, string> stackFrameDict = new Dictionary<int, string>();
		
        for (int i = frameCount; i > 0; --i) {
            StackFrame st = new StackFrame(i);
			if (st != null && st.GetMethod() != null && st.GetMethod().DeclaringType != null) {
            	stackFrameDict[stackFrameDict.Count] = ("Frame" + i + ":" + st.GetMethod().DeclaringType.ToString() + ":" + st.GetMethod().ToString());
			}
        }
		
		string stackTrace = string.Empty;
		// Reading keys from Count - 2 down to 0 skips the last stored frame, which is frame 1, the
		// handler that called this method, and lists callers nearest first. With all ten frames
		// present, keys 0 to 9 hold Frame10 to Frame1, and the output runs Frame2 to Frame10,
		// joined by a comma and a line break.
		for (int i  = stackFrameDict.Count - 2; i >= 0; i--) {
			if (i < stackFrameDict.Count - 2) {
				stackTrace += ",\r\n";
			}
			stackTrace += " :: " + stackFrameDict[i];
		}
		
		return stackTrace;
	}
	
	private bool showingError;
	/// <summary>
	/// Callback for OK on the production error popup: it clears showingError and returns to the
	/// main menu, leaving the current scene.
	/// </summary>
	private void reloadState() {
        showingError = false;
        SceneControl.LoadScene(TTScene.MainMenu);
    }

}
