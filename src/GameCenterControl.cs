/*
 * Runs the Game Center account flows: sign-in, linking and unlinking the burrow on the server,
 * loading an existing server account, the buddy list, and profile images. Sign-in is resolved only
 * from the DebugManager fake player values. Public entry points push a callback onto a waiting
 * stack and then call Login, which at once fires either the success or the failure subscribers.
 * Server replies come back as dictionaries to the Return and Fail handlers, which show popups and
 * update UserControl and the save data. _profile and socialId are filled at sign-in, and
 * _buddyListImagePaths and the single pending profile-image callback carry image state between
 * loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using skCollisionDetectors;
using BVModels;

public class GameCenterControl : MonoSingletonNoCreate<GameCenterControl>, ISocialControl
{
	/// <summary>
	/// Null until IsLoggedIn, Login or LoadAlreadyExisting builds it from DebugManager's fake alias
	/// and id. A non-null value is what IsLoggedIn and Login treat as signed in, and it is never
	/// set back to null here.
	/// </summary>
	private SocialProfile _profile;
	/// <summary>
	/// Set together with _profile to the same fake id, and used by the VerifySocialAccount checks
	/// and by ConfirmExistingAccountYes.
	/// </summary>
	public string socialId = string.Empty;
	/// <summary>
	/// Carries the id decoded from the server's existence reply from DoesAlreadyExistReturn to
	/// ConfirmExistingAccountYes, which uses it and then empties it.
	/// </summary>
	private string potentialBvIdOnResumeExisting = string.Empty;
	/// <summary>
	/// Source for ParseBuddiesFromCache. PurgeBuddyCache swaps it for an empty list.
	/// </summary>
	public List<CachedSocialBuddy> cachedBuddyList;
	/// <summary>
	/// Set once in Start from the operating system string.
	/// </summary>
	public bool useGC7Icon;
	
	/// <summary>
	/// Both session flags go back to false when the app resumes, in OnApplicationPause.
	/// </summary>
	private bool _hasGCFailedToSignInThisSession;
	private bool _hasGCSucceededToSignInThisSession;
	/// <summary>
	/// Gates the warning popup in OnPlayerAuthenticateFailure and is cleared after that popup is
	/// shown.
	/// </summary>
	private bool _didPlayerInitiateGCAuthenticate;
	/// <summary>
	/// Last in, first out. Duplicate delegates are rejected on subscribe, and both stacks are
	/// emptied together by ClearWaitForLoginSubscribers, so firing either outcome also drops the
	/// other outcome's subscribers.
	/// </summary>
	private Stack<delegateSocialWaitingForLogin> _callWaitingForLogin;
	private Stack<delegateSocialWaitingForLogin> _callWaitingForLoginFail;
	
	/// <summary>
	/// Only one profile-image request can be pending at a time. loadImage calls this once and then
	/// sets it back to null.
	/// </summary>
	private delegateTextureLoaded _getSocialAccountProfileCallBack;
	/// <summary>
	/// Id of the pending profile-image request, also matched by isCurrentAccountProfileImage.
	/// </summary>
	private string _largeProfileSocialId;
	private bool _hasRetriedGameCenterBuddies;
	/// <summary>
	/// Counts players with an empty id across all calls to OnLoadBuddyListSuccess, and is never
	/// reset here.
	/// </summary>
	private int _gameCenterBuddyBugCount;
	/// <summary>
	/// Keys are ids normalized by CleanImageSocialId, and values are local file paths. Only the
	/// first path seen for an id is stored.
	/// </summary>
	private Dictionary<string, string> _buddyListImagePaths;
	
	public SocialProfile profile
	{
		get { return _profile; }
	}

	private void Start()
	{
		// Keeps this object alive across scene loads, so the stacks, cache and image paths
		// persist.
		DontDestroyOnLoad(this);

		AddEventListeners();
		
		bool gameCenterAvailable = false;
		if (!gameCenterAvailable)
		{
			Debug.Log("** GameCenterControl: Skipping GameCenter auth since device doesn't support GC!");
		}

		// Example: an OS string containing "OS 8.1" sets this to true, while one containing "OS
		// 10.2" contains none of the three substrings and gives false.
		useGC7Icon = SystemInfo.operatingSystem.Contains("OS 7") || SystemInfo.operatingSystem.Contains("OS 8") || SystemInfo.operatingSystem.Contains("OS 9");
	}
	
	private void OnDestroy()
	{
		RemoveEventListeners();
	}

	/// <summary>
	/// Only a resume (pause false) clears the two session flags. Pausing leaves them as they are,
	/// so the next resume starts a fresh sign-in session.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		if (!pause && _hasGCFailedToSignInThisSession)
		{
			_hasGCFailedToSignInThisSession = false;
		}

		if (!pause && _hasGCSucceededToSignInThisSession)
		{
			_hasGCSucceededToSignInThisSession = false;
		}
	}
	
	/// <summary>
	/// Creates the stack on first use. Delegates compare equal when they have the same target and
	/// method, so calling RequestBuddyList twice before sign-in resolves registers
	/// RequestBuddyListSuccess only once.
	/// </summary>
	public void SubscribeWaitForLogin(delegateSocialWaitingForLogin delegateFunction)
	{
		if (_callWaitingForLogin == null)
		{
			_callWaitingForLogin = new Stack<delegateSocialWaitingForLogin>();
		}

		if (!_callWaitingForLogin.Contains(delegateFunction))
		{
			_callWaitingForLogin.Push(delegateFunction);
		}
	}	
	
	public void SubscribeWaitForLoginFail(delegateSocialWaitingForLogin delegateFunction)
	{
		if (_callWaitingForLoginFail == null)
		{
			_callWaitingForLoginFail = new Stack<delegateSocialWaitingForLogin>();
		}

		if (!_callWaitingForLoginFail.Contains(delegateFunction))
		{
			_callWaitingForLoginFail.Push(delegateFunction);
		}
	}
	
	/// <summary>
	/// Does nothing when there are no subscribers.
	/// </summary>
	public void TriggerWaitForLogin()
	{
		if (_callWaitingForLogin != null && _callWaitingForLogin.Count > 0)
		{
			if (_callWaitingForLogin.Count < 2)
			{
				// The lone subscriber is popped and both stacks are cleared before it runs. This
				// lets it subscribe again, as RequestBuddyListSuccess does through GetFriends,
				// whose RequestFriendsThroughAPI then fires from a nested Login.
				delegateSocialWaitingForLogin delegateFunction = _callWaitingForLogin.Pop();
				ClearWaitForLoginSubscribers();
				delegateFunction();
			}
			else
			{
				// With two or more subscribers, each runs in stack order, newest first, from a copy
				// taken before the stacks are cleared. Anything a callback subscribes during this
				// loop is kept.
				delegateSocialWaitingForLogin[] delegateFunctions = _callWaitingForLogin.ToArray();
				ClearWaitForLoginSubscribers();
				foreach (delegateSocialWaitingForLogin delegateFunction in delegateFunctions)
				{
					delegateFunction();
				}
			}
		}
	}
	
	/// <summary>
	/// Does nothing when there are no failure subscribers. The single-subscriber path matches
	/// TriggerWaitForLogin.
	/// </summary>
	public void TriggerWaitForLoginFail()
	{
		if (_callWaitingForLoginFail != null && _callWaitingForLoginFail.Count > 0)
		{
			if (_callWaitingForLoginFail.Count < 2)
			{
				delegateSocialWaitingForLogin delegateFunction = _callWaitingForLoginFail.Pop();
				ClearWaitForLoginSubscribers();
				delegateFunction();
			}
			else
			{
				// Here the callbacks run while still on the stack, newest first, and both stacks
				// are cleared only after all of them return. Anything they subscribe during this
				// pass is therefore removed as well.
				foreach (delegateSocialWaitingForLogin delegateFunction in _callWaitingForLoginFail)
				{
					delegateFunction();
				}
				ClearWaitForLoginSubscribers();
			}
		}
	}
	
	public void ClearWaitForLoginSubscribers()
	{
		if (_callWaitingForLogin != null) { _callWaitingForLogin.Clear(); }
		if (_callWaitingForLoginFail != null) { _callWaitingForLoginFail.Clear(); }
	}
	
	/// <summary>
	/// If sign-in fails, Login hides the loading popup and fires the failure stack. That clears
	/// AskForLinkConfirmation without running it.
	/// </summary>
	public void LinkAccount()
	{
		Debug.Log(string.Empty);
		Debug.Log("*|-* GC.CONTROL - LinkAccount() ");
		
		SocialControl.ShowLoadingPopup();
		
		SubscribeWaitForLogin(new delegateSocialWaitingForLogin(AskForLinkConfirmation));
		Login();
	}
	
	/// <summary>
	/// Runs only from the success path of Login, so _profile is set by the time its name and id are
	/// read.
	/// </summary>
	private void AskForLinkConfirmation()
	{
		SocialControl.HideLoadingPopup();
		
		Popup_Confirm_Account thePopup = (Popup_Confirm_Account)HUDManager.instance.GetPopupPrefabWithName("MM_Confirm_Account");
		thePopup.SetupPopup("gc", SocialControl.GetAdjustedSocialAlias(_profile.name), _profile.socialId, null, ConfirmAccountPopupType.LinkAccount);
		
		thePopup.socialAccountType = "gc";

		thePopup.subscribeToButtonRelease(this, "No", ConfirmLinkNo);
		thePopup.subscribeToButtonRelease(this, "Yes", ConfirmLinkYes);

		HUDManager.instance.ShowPopup("MM_Confirm_Account", false);
	}

	/// <summary>
	/// Save states are flushed before the link request. The id and alias sent are DebugManager's
	/// fake values, the same ones Login placed in _profile.
	/// </summary>
	private void ConfirmLinkYes()
	{
		SocialControl.ShowLoadingPopup();
		DataStateControl.instance.flushSaveStatesToDisk();

		NetworkControl.instance.linkAccountToSocial("gc",
		                                            DebugManager.instance.fakePlayerSocialId,
		                                            DebugManager.instance.fakePlayerAlias,
		                                            LinkAccountReturn,
		                                            LinkAccountFail);
	}

	/// <summary>
	/// Declining the link shows the log-out notice instead of contacting the server.
	/// </summary>
	private void ConfirmLinkNo()
	{
		Popup_Notice_LogOut thePopup = (Popup_Notice_LogOut)HUDManager.instance.GetPopupPrefabWithName("MM_Notice_LogOut");
		thePopup.socialAccountType = "gc";
		HUDManager.instance.ShowPopup("MM_Notice_LogOut", false);
	}
	
	/// <summary>
	/// Assumes dataObj is a Dictionary&lt;string, object&gt;. A missing or false "s" sends the same
	/// reply to LinkAccountFail.
	/// </summary>
	private void LinkAccountReturn(System.Object dataObj = null, string binary = "")
	{
		Debug.LogWarning("GC LinkAccountReturn()");
		
		SocialControl.HideLoadingPopup();
		
		Dictionary<string, object> data = (Dictionary<string, object>)dataObj;
		
		if (!data.ContainsKey("s") ||
		    !((bool)data["s"])) 
		{
			LinkAccountFail(dataObj);
			return;
		}

		// The success popup needs three things: the key "lpTa", a "gc" record matching socialId in
		// UserControl, and an "OK_Dialog" prefab. If the prefab lookup returns null, control falls
		// through to the generic failure warning at the end.
		if (data.ContainsKey("lpTa"))
		{
			if (UserControl.VerifySocialAccount("gc", socialId)) 
			{
				GlobalDataManager dm = GlobalDataControl.instance.dataManager as GlobalDataManager;
				dm.updatePlayerInfo();

				// Flush to disk
				DataStateControl.instance.flushSaveStatesToDisk();
				
				Popup_OK_Dialog theWarningPopup = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("OK_Dialog");
				
				if (theWarningPopup != null)
				{
					string messageStr = "Success! Your burrow is now connected to Game Center.";
					
					theWarningPopup.UpdateTitle("Social Success");
					theWarningPopup.dialogText = messageStr;
					theWarningPopup.okReleasedCallBack = OnLinkSuccessOkTapped;
					
					HUDManager.instance.ShowPopup("OK_Dialog", false);

					SocialControl.RefreshAccountSettingsPopupUI();

					// A second save step runs after the popup is queued, this time through
					// flushLatestSaveStates rather than flushSaveStatesToDisk.
					DataStateControl.instance.flushLatestSaveStates(true, false, false, true);

					// Tell Fiksu this user has connected to Game Center before
					Fiksu.UploadRegistrationEvent();
					return;
				}
			}
			else
			{
				Debug.LogError("This should never happen but after a successful link the users social accounts is missing the game center record :(");
				SocialControl.ShowWarningPopup("Tunnel Town encountered an error connecting to Game Center. Please try again later.", OnLinkFailureOkTapped);
				return;
			}
		}

		Debug.Log("** link failure 2");
		SocialControl.ShowWarningPopup("Tunnel Town encountered an error connecting to Game Center. Please try again later.", OnLinkFailureOkTapped);
	}
	
	/// <summary>
	/// Reached both from network failure and from LinkAccountReturn, with the same reply
	/// dictionary.
	/// </summary>
	private void LinkAccountFail(System.Object dataObj = null, string binary = "") 
	{
		SocialControl.HideLoadingPopup();
		
		Dictionary<string, object> data = (Dictionary<string, object>)dataObj;
		
		// When "fR" holds this particular result code, the message names the profile alias twice.
		// Any other reply gets the generic message.
		if (data.ContainsKey("fR") && data["fR"].ToString() == "sALifAe")
		{
			Debug.Log("** link failure: social account already being used!");
			SocialControl.ShowWarningPopup("The Game Center account for " + SocialControl.GetAdjustedSocialAlias(_profile.name) + " is already linked to a " + 
			                                "Tunnel Town burrow. " +
			                                "If you wish to link this burrow to the " + SocialControl.GetAdjustedSocialAlias(_profile.name) + " profile," + 
			                                " you must first load the other burrow and " + 
			                                "unlink it from Game Center.", OnLinkFailureOkTapped);
		}
		else
		{
			Debug.LogWarning("LinkAccountFail()");
			SocialControl.ShowWarningPopup("Tunnel Town could not link your account at this time.  Please try again later.", OnLinkFailureOkTapped);
		}
	}
	
	/// <summary>
	/// After the player dismisses the success dialog, the friend list is refreshed directly without
	/// going through Login.
	/// </summary>
	private void OnLinkSuccessOkTapped()
	{
		Debug.Log("OnLinkSuccessOkTapped, Your Game Center account is now tied, OnLinkSuccessOkTapped()");
		RequestFriendsThroughAPI();
	}

	private void OnLinkFailureOkTapped()
	{
		Debug.LogError("OnLinkFailureOkTapped, THERE WAS AN ERROR TYIING YOUR ACCOUNT TO GAME CENTER !!!!!");
	}

	
	// -------------------- UNLINK ---
	public void UnLinkAccount()
	{
		Debug.Log("*** GCControl.UnLinkAccount");
		
		SocialAccount unlinkTarget = UserControl.GetSocialAccountByType("gc");

		if (unlinkTarget != null && !string.IsNullOrEmpty(unlinkTarget.socialId))
		{
			AskForUnLinkConfirmation();
		}
		else
		{
			Debug.LogError("USERCONTROL.socialAccounts in bad state... trying to unlink gamecenter but there is no gamecenter account");
			Debug.LogError("USERCONTROL.socialAccounts in bad state... trying to unlink gamecenter but there is no gamecenter account");
			Debug.LogError("USERCONTROL.socialAccounts in bad state... trying to unlink gamecenter but there is no gamecenter account");
		}
	}
	
	private void AskForUnLinkConfirmation()
	{
		Debug.Log("** AskForUnLinkConfirmation for gc");
		
		Popup_Confirm_Account thePopup = (Popup_Confirm_Account)HUDManager.instance.GetPopupPrefabWithName("MM_Confirm_Account");
		thePopup.SetupPopup("gc", UserControl.GetSocialAccountAliasByType("gc"), string.Empty, null, ConfirmAccountPopupType.UnLinkAccount);

		thePopup.subscribeToButtonRelease(this, "No", ConfirmUnLinkNo);
		thePopup.subscribeToButtonRelease(this, "Yes", ConfirmUnLinkYes);
		
		HUDManager.instance.ShowPopup("MM_Confirm_Account", false);
	}
	
	/// <summary>
	/// The "gc" account is looked up again here because the popup may have stayed open for a while.
	/// The id sent is the one stored in UserControl.
	/// </summary>
	private void ConfirmUnLinkYes()
	{
		Debug.Log("*|-* GC.CONTROL - ConfirmUnLinkYes");
		
		SocialControl.ShowLoadingPopup();

		SocialAccount unlinkTarget = UserControl.GetSocialAccountByType("gc");

		if (unlinkTarget != null && !string.IsNullOrEmpty(unlinkTarget.socialId)) 
		{
			NetworkControl.instance.unlinkSocialAccount("gc", 
			                                            unlinkTarget.socialId, 
			                                            UnLinkAccountReturn, 
			                                            UnLinkAccountFail);
		}
		else
		{
			Debug.LogError("USERCONTROL.socialAccounts in bad state... trying to unlink gamecenter but there is no gamecenter account");
			Debug.LogError("USERCONTROL.socialAccounts in bad state... trying to unlink gamecenter but there is no gamecenter account");
			Debug.LogError("USERCONTROL.socialAccounts in bad state... trying to unlink gamecenter but there is no gamecenter account");
		}
	}
	
	/// <summary>
	/// Declining the unlink only logs.
	/// </summary>
	private void ConfirmUnLinkNo()
	{
		Debug.Log("*|-* GC.CONTROL - ConfirmUnLinkNo");
	}
	
	/// <summary>
	/// Any reply with a true "s" purges the Game Center buddy cache before the reply shape is
	/// checked.
	/// </summary>
	private void UnLinkAccountReturn(System.Object dataObj = null, string binary = "")
	{
		Debug.LogWarning("GC UnLinkAccountReturn()");
		
		SocialControl.HideLoadingPopup();
		
		Dictionary<string, object> data = (Dictionary<string, object>)dataObj;
		
		if (!data.ContainsKey("s") || !((bool)data["s"])) 
		{
			UnLinkAccountFail(dataObj);
			return;
		}
		
		PurgeBuddyCache();

		// First reply shape: both keys are present, and the payload's "pId" is URL-unescaped and
		// decoded with ServerData.DeProcess into a new id for a local-only account.
		if (data.ContainsKey("sAtTloc") && data.ContainsKey("sAtnLoc"))
		{
			Dictionary<string, object> payload = data["sAtnLoc"] as Dictionary<string, object>;
			// Read before the switch below, so the save directory that gets deleted belongs to the
			// previous id. Example: basePath "/saves/" and oldBvId "abc" remove "/saves/abc".
			string oldBvId = UserControl.bvIdOfCurrentPlayer;
			string newBvId = ServerData.DeProcess(WWW.UnEscapeURL(payload["pId"].ToString()));
			
			Debug.Log("tieLocalAccountToSocialReturn  =  oldBvId:" + oldBvId + "  |  newBvId:" + newBvId);
			
			// A decoded id that is blank after trimming skips the switch and shows the "Warning"
			// popup instead.
			if (newBvId.Trim() != string.Empty)
			{
				// The account is switched to local-only, the batch id is changed, the old save
				// directory is deleted, and the saves are flushed, in that order.
				UserControl.SwitchFromSocialToLocalOnlyAccount(newBvId);
				BatchManagerControl.instance.switchBvId(newBvId);
				SaveLoadManager.instance.deleteDirectory(SaveLoadManager.instance.basePath + oldBvId);
				DataStateControl.instance.flushSaveStatesToDisk();
				
				Popup_OK_Dialog theWarningPopup = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("OK_Dialog");
				if (theWarningPopup != null)
				{
					theWarningPopup.UpdateTitle("Unlink Success");
					theWarningPopup.dialogText = "Your progress is no longer being saved online. Connect to Game Center to resume online saving.";
					theWarningPopup.buttonText = "OK";
					HUDManager.instance.ShowPopup("OK_Dialog", false);
				}

				SocialControl.RefreshAccountSettingsPopupUI();
			}
			else
			{
				Popup_OK_Dialog theWarningPopup = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("Warning");
				if (theWarningPopup != null)
				{
					theWarningPopup.dialogText = "Tunnel Town has encountered an error.  Please try again later.";
					theWarningPopup.buttonText = "OK";
					HUDManager.instance.ShowPopup("Warning", false);
				}
			}
		}
		else if (data.ContainsKey("sAtUn") && data["sAtUn"].ToString() == "gc")
		{
			if (!UserControl.VerifySocialAccount("gc")) 
			{
				Debug.LogWarning("UNLINKED UNLINKED UNLINKED UNLINKED");
				
				Popup_OK_Dialog theWarningPopup = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("OK_Dialog");
				
				if (theWarningPopup != null)
				{
					theWarningPopup.UpdateTitle("Unlink Success");
					theWarningPopup.dialogText = "Your burrow is no longer linked to a Game Center account, and some game features may be unavailable.";
					theWarningPopup.buttonText = "OK";
					HUDManager.instance.ShowPopup("OK_Dialog", false);
				}

				DataStateControl.instance.flushSaveStatesToDisk();

				SocialControl.RefreshAccountSettingsPopupUI();
			}
			else
			{
				Debug.LogError("ERROR ERROR THE users social accounts still has GAMECENTER even tho we unlinked it :( ");
				
				Popup_OK_Dialog theWarningPopup = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("Warning");
				if (theWarningPopup != null)
				{
					theWarningPopup.dialogText = "Tunnel Town has encountered an error.  Please try again later.";
					theWarningPopup.buttonText = "OK";
					HUDManager.instance.ShowPopup("Warning", false);
				}
			}
		}
		else
		{
			Popup_OK_Dialog theWarningPopup = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("Warning");
			if (theWarningPopup != null)
			{
				string messageStr = "Tunnel Town could not confirm your unlink request at this time. Please try again later.";
				theWarningPopup.dialogText = messageStr;
				theWarningPopup.okReleasedCallBack = UnlinkFail;
				theWarningPopup.buttonText = "OK";
				HUDManager.instance.ShowPopup("Warning", false);
			}
		}
	}
	
	/// <summary>
	/// Network failure only hides the loading popup and shows a generic warning, leaving the
	/// account state unchanged.
	/// </summary>
	private void UnLinkAccountFail(System.Object dataObj = null, string binary = "") 
	{
		Debug.LogWarning("GC UnLinkAccountFail()");
		
		SocialControl.HideLoadingPopup();
		
		SocialControl.ShowWarningPopup("Tunnel Town has encountered an error.  Please try again later.", null);
	}
	
	private void UnlinkFail()
	{
		Debug.LogError("THERE WAS AN ERROR Unlinking YOUR ACCOUNT FROM GAMECENTER !!!!!");
	}
	
	// ------------- LOAD EXISTING ---
	public void LoadAlreadyExisting()
	{
		Debug.Log(string.Empty);
		Debug.Log("*|-* GC.CONTROL - loadAlreadyExisting() ");
		
		SocialControl.ShowLoadingPopup();
		
		if (!string.IsNullOrEmpty(DebugManager.instance.fakePlayerSocialAccountType) && DebugManager.instance.fakePlayerSocialAccountType == "gc" &&
		    !string.IsNullOrEmpty(DebugManager.instance.fakePlayerSocialId) &&
		    !string.IsNullOrEmpty(DebugManager.instance.fakePlayerAlias))
		{
			Debug.LogWarning(" GC FAKE DOES SOCIAL ACCOUNT EXIST : " + 
			                 DebugManager.instance.fakePlayerSocialId + " ");
			
			// _profile and socialId are set before the query, so the reply handlers can show the
			// alias and id.
			_profile = new SocialProfile("gc", new Dictionary<string, string>() {
				{"name", DebugManager.instance.fakePlayerAlias},
				{"socialId", DebugManager.instance.fakePlayerSocialId}
			});
			socialId = DebugManager.instance.fakePlayerSocialId;

			NetworkControl.instance.doesSocialAccountExist("gc", 
			                                               DebugManager.instance.fakePlayerSocialId,
			                                               DoesAlreadyExistReturn, 
			                                               DoesAlreadyExistFail);
		}
		else
		{
			SocialControl.HideLoadingPopup();
			Debug.LogWarning(" In order to test Game Center in the Editor, you need values for DebugManager.instance.fakePlayerSocialId AND DebugManager.instance.fakePlayerSocialAccountType");
		}
	}
	
	/// <summary>
	/// Like the other reply handlers, this one assumes a dictionary reply and sends a missing or
	/// false "s" to the failure path.
	/// </summary>
	private void DoesAlreadyExistReturn(System.Object dataObj = null, string binary = "")
	{
		Debug.Log(string.Empty);
		Debug.LogWarning("GC doesAlreadyExistReturn() ********** ");
		
		SocialControl.HideLoadingPopup();
		
		Dictionary<string, object> data = (Dictionary<string, object>)dataObj;
		
		if (!data.ContainsKey("s") ||
		    !((bool)data["s"])) 
		{
			DoesAlreadyExistFail(dataObj);
			return;
		}
		
		// "r" is compared with two result codes. The first shows the no-account popup for
		// _profile's id.
		if (data["r"].ToString() == "sAnE")
		{
			Debug.Log("*** could not find the social account on TT servers");
			
			Popup_Error_No_Account thePopup = (Popup_Error_No_Account)HUDManager.instance.GetPopupPrefabWithName("MM_Error_No_Account");
			thePopup.socialAccountType = "gc";
			thePopup.socialAccountId = _profile.socialId;
			thePopup.subscribeToPopupClose(this, CloseErrorNoAccount);
			HUDManager.instance.ShowPopup("MM_Error_No_Account", false, true);
		}
		else if (data["r"].ToString() == "sAaE")
		{
			string stST = (string)data["stST"];
			Dictionary<string, string> ttParams = SocialTTIdentity.DeProcess(WWW.UnEscapeURL(stST));
			
			if (ttParams != null && ttParams.ContainsKey(ConstantDef.BV_ID))
			{
				potentialBvIdOnResumeExisting = ttParams[ConstantDef.BV_ID];
				
				if (!string.IsNullOrEmpty(potentialBvIdOnResumeExisting))
				{
					Debug.Log("*** found social account on TT servers");
					
					Popup_Confirm_Account thePopup = (Popup_Confirm_Account)HUDManager.instance.GetPopupPrefabWithName("MM_Confirm_Account");
					thePopup.SetupPopup("gc", SocialControl.GetAdjustedSocialAlias(_profile.name), _profile.socialId, null, ConfirmAccountPopupType.LoadExisting);
					
					thePopup.subscribeToButtonRelease(this, "No", ConfirmExistingAccountNo);
					thePopup.subscribeToButtonRelease(this, "Yes", ConfirmExistingAccountYes);
	
					HUDManager.instance.ShowPopup("MM_Confirm_Account", false, true);
				}
				else
				{
					DoesAlreadyExistFail(dataObj);
				}
			}
			else
			{
				DoesAlreadyExistFail(dataObj);
			}
		}
		else
		{
			DoesAlreadyExistFail(dataObj);
		}
	}
	
	/// <summary>
	/// Declining the existing account shows the log-out notice.
	/// </summary>
	private void ConfirmExistingAccountNo()
	{
		Popup_Notice_LogOut thePopup = (Popup_Notice_LogOut)HUDManager.instance.GetPopupPrefabWithName("MM_Notice_LogOut");
		thePopup.socialAccountType = "gc";
		HUDManager.instance.ShowPopup("MM_Notice_LogOut", false, true);
	}
	
	/// <summary>
	/// The current player's id, account type and social id are set before the main scene is loaded
	/// from the existing account. The pending id is emptied so a later confirmation cannot reuse
	/// it.
	/// </summary>
	private void ConfirmExistingAccountYes()
	{
		UserControl.bvIdOfCurrentPlayer = potentialBvIdOnResumeExisting;
		potentialBvIdOnResumeExisting = string.Empty;
		
		UserControl.socialAccountTypeOfCurrentPlayer = "gc";
		UserControl.socialIdOfCurrentPlayer = socialId;
		
		MainMenuSceneControl theSceneControl = (MainMenuSceneControl)SceneControl.GetSceneControl(TTScene.MainMenu);
		theSceneControl.LoadMainSceneFromAlreadyExistingAccount();

		// Set only after LoadMainSceneFromAlreadyExistingAccount has been called.
		UserControl.isLoadingExistingSocialAccountFromServer = true;
	}
	
	/// <summary>
	/// Public, and the shared end point for network failures and for malformed or unrecognized
	/// existence replies.
	/// </summary>
	public void DoesAlreadyExistFail(System.Object dataObj = null, string binary = "")
	{
		Debug.LogError("doesAlreadyExistFAIL() ********** ");
		
		SocialControl.HideLoadingPopup();
		SocialControl.ShowWarningPopup("There was an error.  Please try again later.", null);
	}
	
	private void CloseConfirmAccount()
	{	
		Debug.LogWarning(" ** closeConfirmAccount() ** ");
	}
	
	private void CloseErrorNoAccount()
	{	
		Debug.LogWarning(" ** closeErrorNoAccount() ** ");
	}
	
	/// <summary>
	/// Has a side effect: when no profile exists but the fake "gc" values are complete, it builds
	/// _profile and socialId and returns true. Example: a fake type of "fb" returns false.
	/// </summary>
	public bool IsLoggedIn()
	{
		if (_profile != null)
		{
			return true;
		}

		if (!string.IsNullOrEmpty(DebugManager.instance.fakePlayerSocialAccountType) && DebugManager.instance.fakePlayerSocialAccountType == "gc" &&
		    !string.IsNullOrEmpty(DebugManager.instance.fakePlayerSocialId) &&
		    !string.IsNullOrEmpty(DebugManager.instance.fakePlayerAlias))
		{
			_profile = new SocialProfile("gc", new Dictionary<string, string>() {
				{"name", DebugManager.instance.fakePlayerAlias},
				{"socialId", DebugManager.instance.fakePlayerSocialId}
			});
			socialId = DebugManager.instance.fakePlayerSocialId;

			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Resolves synchronously within this call, so callers subscribe before calling Login. An
	/// existing profile, or complete fake "gc" values, fire the success stack. Anything else hides
	/// the loading popup and fires the failure stack.
	/// </summary>
	private void Login()
	{
		if (_profile != null)
		{
			TriggerWaitForLogin();
		}
		else if (!string.IsNullOrEmpty(DebugManager.instance.fakePlayerSocialAccountType) && DebugManager.instance.fakePlayerSocialAccountType == "gc" &&
		         !string.IsNullOrEmpty(DebugManager.instance.fakePlayerSocialId) &&
		         !string.IsNullOrEmpty(DebugManager.instance.fakePlayerAlias))
		{
			_profile = new SocialProfile("gc", new Dictionary<string, string>() {
				{"name", DebugManager.instance.fakePlayerAlias},
				{"socialId", DebugManager.instance.fakePlayerSocialId}
			});
			socialId = DebugManager.instance.fakePlayerSocialId;

			TriggerWaitForLogin();
		}
		else
		{
			SocialControl.HideLoadingPopup();
			TriggerWaitForLoginFail();
			Debug.LogWarning(" In order to test GameCenter in the Editor, you need values for DebugManager.instance.fakePlayerSocialId, DebugManager.instance.fakePlayerSocialAccountType AND DebugManager.instance.fakePlayerAlias");
		}
	}

	/// <summary>
	/// With no verified "gc" account, BuddyControl gets an empty list and no sign-in is attempted.
	/// </summary>
	public void RequestBuddyList(bool forceNoCache = false)
	{
		if (UserControl.VerifySocialAccount("gc"))
		{
			DateTime timeSinceAccess = DataStateControl.instance.UpdateTimeElapsedPlayerPref("GameCenterBuddyListExpire");
			
			// This is the number of seconds between now and the DateTime returned for the expiry
			// preference.
			double timeRemaining = EpochUtils.getNowUTCSeconds() - EpochUtils.getSeconds(timeSinceAccess);
			
			Debug.Log("GameCenterControl.RequestBuddyList()... " + forceNoCache + " : ");
			
			// The list is fetched fresh when forced, when that difference is at most 1, or when it
			// reaches FULL_LIST_EXPIRE_TIME. Any value in between reads from the cache.
			if (forceNoCache || timeRemaining <= 1 || timeRemaining >= BuddyControl.FULL_LIST_EXPIRE_TIME)
			{
				// A failed sign-in also falls back to the cache, through RequestBuddyListFailure.
				SubscribeWaitForLogin(new delegateSocialWaitingForLogin(RequestBuddyListSuccess));
				SubscribeWaitForLoginFail(new delegateSocialWaitingForLogin(RequestBuddyListFailure));
				
				Login();
			}
			else
			{
				ParseBuddiesFromCache();
			}
		}
		else
		{
			Debug.Log("GameCenterControl... not verified.  Buddies null");
			BuddyControl.instance.gameCenterBuddies = new List<GameCenterPlayerObj>();
		}
	}
	
	/// <summary>
	/// Signed-in status and the verified id are checked again before fetching. GetFriends resolves
	/// at once because _profile is already set.
	/// </summary>
	private void RequestBuddyListSuccess()
	{
		if (IsLoggedIn() && UserControl.VerifySocialAccount("gc", socialId))
		{
			GetFriends();
		}
		else
		{
			ParseBuddiesFromCache();
		}
	}
	
	private void RequestBuddyListFailure()
	{
		ParseBuddiesFromCache();
	}

	/// <summary>
	/// A second request while one is pending is answered straight away with null. The stored
	/// callback is answered later by loadImage once an image for this id, or for the linked
	/// account, finishes loading.
	/// </summary>
	public void GetSocialAccountProfileImage(delegateTextureLoaded callBack, string socialId)
	{
		if (_getSocialAccountProfileCallBack == null)
		{
			_getSocialAccountProfileCallBack = callBack;
			_largeProfileSocialId = socialId;
		}
		else
		{
			callBack(null);
		}
	}

	/// <summary>
	/// Clears the local cache list and asks BuddyControl to purge its own Game Center cache.
	/// </summary>
	private void PurgeBuddyCache()
	{
		Debug.Log("GameCenter purge buddy cache");
		
		cachedBuddyList = new List<CachedSocialBuddy>();
		BuddyControl.instance.PurgeGameCenterCacheList();
	}
	
	/// <summary>
	/// Always assigns a new list to BuddyControl, which is empty when the cache is empty. Each
	/// cached entry becomes a player object built from its id and alias.
	/// </summary>
	public void ParseBuddiesFromCache()
	{
		if (cachedBuddyList == null)
		{
			cachedBuddyList = new List<CachedSocialBuddy>();
		}
		
		List<GameCenterPlayerObj> fbBuddies = new List<GameCenterPlayerObj>();
		
		foreach(CachedSocialBuddy cachedBuddy in cachedBuddyList)
		{
			fbBuddies.Add(new GameCenterPlayerObj(cachedBuddy.socialId, cachedBuddy.alias));
		}
		
		Debug.Log("GameCenterControl.ParseBuddiesFromCache() " + fbBuddies.Count);
		
		BuddyControl.instance.gameCenterBuddies = fbBuddies;
	}
	
	/// <summary>
	/// Subscribes before Login because Login fires its callbacks synchronously.
	/// </summary>
	public void GetFriends()
	{
		SubscribeWaitForLogin(new delegateSocialWaitingForLogin(RequestFriendsThroughAPI));
		
		Login();
	}

	/// <summary>
	/// Builds a fixed list of eight players and hands it to OnLoadBuddyListSuccess as the loaded
	/// friend list.
	/// </summary>
	private void RequestFriendsThroughAPI()
	{
		List<GameCenterPlayer> dummies = new List<GameCenterPlayer>();
		dummies.Add(new GameCenterPlayer(new Dictionary<string, object>(){{"playerId", "g:tester"}, {"alias", "tester"}, {"displayName", "tester"}}));
		dummies.Add(new GameCenterPlayer(new Dictionary<string, object>(){{"playerId", "g:tester2"}, {"alias", "tester2"}, {"displayName", "tester2"}}));
		dummies.Add(new GameCenterPlayer(new Dictionary<string, object>(){{"playerId", "g:tester3"}, {"alias", "tester3"}, {"displayName", "tester3"}}));
		dummies.Add(new GameCenterPlayer(new Dictionary<string, object>(){{"playerId", "G:1000000001"}, {"alias", "qa.tester3"}, {"displayName", "qa.tester3"}}));
		dummies.Add(new GameCenterPlayer(new Dictionary<string, object>(){{"playerId", "G:1000000002"}, {"alias", "qa.tester4"}, {"displayName", "qa.tester4"}}));
		dummies.Add(new GameCenterPlayer(new Dictionary<string, object>(){{"playerId", "g:qadevice"}, {"alias", "qadevice"}, {"displayName", "qadevice"}}));
		dummies.Add(new GameCenterPlayer(new Dictionary<string, object>(){{"playerId", "g:qadevice2"}, {"alias", "qadevice2"}, {"displayName", "qadevice2"}}));
		dummies.Add(new GameCenterPlayer(new Dictionary<string, object>(){{"playerId", "g:qadevice3"}, {"alias", "qadevice3"}, {"displayName", "qadevice3"}}));

		OnLoadBuddyListSuccess(dummies);
	}
	
	private void OnPlayerAuthenticateSuccess()
	{
		if (!_hasGCSucceededToSignInThisSession)
		{
			_hasGCSucceededToSignInThisSession = true;
		}
	}
	
	/// <summary>
	/// The warning is shown only when the player started the sign-in and the error text contains
	/// neither "cancelled" nor "disabled". Example: "network timeout" shows it, while "user
	/// cancelled" does not. In every case the session is marked as failed and the failure stack is
	/// fired.
	/// </summary>
	private void OnPlayerAuthenticateFailure(string error)
	{
		SocialControl.HideLoadingPopup();
		
		Debug.Log("***GC LoginCallback OnPlayerAuthenticateFailure() error=" + error);
		
		bool cancelled = error.Contains("cancelled");
		bool disabled = error.Contains("disabled");
		bool isProblemConnectingToGameCenter = cancelled || disabled;
		if (_didPlayerInitiateGCAuthenticate && !isProblemConnectingToGameCenter)
		{
			SocialControl.ShowWarningPopup("Could not connect to Game Center.  Please try again later.", null);

			_didPlayerInitiateGCAuthenticate = false;
		}
		
		_hasGCFailedToSignInThisSession = true;
		_hasGCSucceededToSignInThisSession = false;
		
		TriggerWaitForLoginFail();
	}
	
	private void OnPlayerLoggedOut()
	{
		_hasGCSucceededToSignInThisSession = false;
	}
	
	/// <summary>
	/// Players with an empty id are not added. The other players are wrapped into
	/// GameCenterPlayerObj and replace BuddyControl's list.
	/// </summary>
	private void OnLoadBuddyListSuccess(List<GameCenterPlayer> players)
	{
		List<GameCenterPlayerObj> gameCenterBuddies = new List<GameCenterPlayerObj>();
		
		Debug.Log("GameCenter BUDDIES from internet! : " + players.Count);
		
		foreach (GameCenterPlayer player in players)
		{
			if (string.IsNullOrEmpty(player.playerId))
			{
				_gameCenterBuddyBugCount += 1;
				// Because the counter persists across calls, a list of three players whose first
				// two ids are empty counts 1 and then 2. At 2 the loop stops, the third player is
				// dropped, and the retry coroutine starts if it has not run before.
				if (players.Count > 1 && _gameCenterBuddyBugCount > 1)
				{
					if (!_hasRetriedGameCenterBuddies)
					{
						StartCoroutine(RetryBuddyList());
					}
					break;
				}
			}
			else
			{
				GameCenterPlayerObj tempBuddy = new GameCenterPlayerObj(player);
				gameCenterBuddies.Add(tempBuddy);
			}
		}
		
		BuddyControl.instance.gameCenterBuddies = gameCenterBuddies;
	}
	
	/// <summary>
	/// Marks the retry as used before waiting one second.
	/// </summary>
	IEnumerator RetryBuddyList()
	{
		_hasRetriedGameCenterBuddies = true;
		yield return new WaitForSeconds(1.0f);
	}
	
	private void OnLoadBuddyListFailed(string error)
	{
		ParseBuddiesFromCache();
	}
	
	private void OnLoadProfilePhotoSuccess(string path)
	{
		// The id is taken from the file name, and the value stored is the path itself.
		SetBuddyImagePath(parseGCId(path), path);
	}
	
	private void OnLoadProfilePhotoFailure(string error)
	{
	}
	
	/// <summary>
	/// The id is taken from the file name that SaveLoadManager returns for the path.
	/// CleanImageSocialId later cuts it at the first dot.
	/// </summary>
	private string parseGCId(string path)
	{
		return SaveLoadManager.instance.getFileName(path);
	}
	
	/// <summary>
	/// True when the id matches the linked "gc" account or the id of the pending profile-image
	/// request.
	/// </summary>
	private bool isCurrentAccountProfileImage(string socialId)
	{
		SocialAccount currentAccount = UserControl.GetSocialAccountByType("gc");
		
		if ((currentAccount != null && currentAccount.socialId == socialId) || _largeProfileSocialId == socialId)
		{
			return true;
		}
		
		return false;
	}

	public void SetBuddyProfileImageIfExists(BVBuddy bud)
	{
		if (_buddyListImagePaths == null)
		{
			_buddyListImagePaths = new Dictionary<string, string>();
		}
		
		if (_buddyListImagePaths != null && _buddyListImagePaths.ContainsKey(bud.socialId))
		{
			// this image exists.  load it from disk...
			bud.profilePic = new Texture2D(512, 512);
			WWW www = new WWW("file://" + _buddyListImagePaths[bud.socialId]);
			StartCoroutine(loadImage(www, bud));
		}
	}

	/// <summary>
	/// Expects a non-empty id, because an empty one makes Substring(0, 1) throw. Example:
	/// "G123.jpg" is cut to "G123" and becomes "G:123". A leading lowercase "g" or an existing
	/// colon is left as it is.
	/// </summary>
	private string CleanImageSocialId(string imageSocialId)
	{
		string cleanSocialId = imageSocialId;
		if (cleanSocialId.Contains("."))
		{
			cleanSocialId = imageSocialId.Substring(0, imageSocialId.IndexOf("."));
		}

		if (!cleanSocialId.Contains(":") && cleanSocialId.Substring(0, 1) == "G")
		{
			cleanSocialId = cleanSocialId.Substring(0, 1) + ":" + cleanSocialId.Substring(1);
		}

		return cleanSocialId;
	}
	
	private void SetBuddyImagePath(string buddyGCId, string imagePath)
	{
		// The id is normalized first, so it matches the ids stored on buddies and accounts.
		buddyGCId = CleanImageSocialId(buddyGCId);

		if (_buddyListImagePaths == null)
		{
			_buddyListImagePaths = new Dictionary<string, string>();
		}
		
		if (!_buddyListImagePaths.ContainsKey(buddyGCId))
		{
			_buddyListImagePaths.Add(buddyGCId, imagePath);
		}
		
		// For a pending profile-image request, a BVBuddy built only from the id is loaded. Its
		// loadImage run is what answers the pending callback.
		if (_getSocialAccountProfileCallBack != null && isCurrentAccountProfileImage(buddyGCId))
		{
			BVBuddy dummyBuddy = new BVBuddy();

			Dictionary<string, object> payload = new Dictionary<string, object>();
			payload["playerId"] = buddyGCId;
			payload["isFriend"] = true;
			GameCenterPlayerObj socialPlayerObj = new GameCenterPlayerObj(new GameCenterPlayer(payload));

			dummyBuddy.init(socialPlayerObj);
			
			SetBuddyProfileImageIfExists(dummyBuddy);
		}
		
		// Only the first "gc" buddy with a matching id and hasBVille set receives the image.
		if (BuddyControl.instance.buddyList != null)
		{
			foreach (BVBuddy bud in BuddyControl.instance.buddyList)
			{
				if (bud.socialAccountType == "gc" && bud.socialPlayer.socialId == buddyGCId && bud.hasBVille)
				{
					SetBuddyProfileImageIfExists(bud);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// On success the image is decoded into a new texture. The pending profile callback fires once
	/// and is cleared along with its id, so a new request can be accepted. On error only a log is
	/// written, and the callback stays pending.
	/// </summary>
	private IEnumerator loadImage(WWW www, BVBuddy bud)
	{
		yield return www;

		if (www.error == null)
		{
			Texture2D texture = new Texture2D(512, 512);
			www.LoadImageIntoTexture(texture);
			
			if (_getSocialAccountProfileCallBack != null && isCurrentAccountProfileImage(bud.socialId))
			{
				_getSocialAccountProfileCallBack(texture);
				_getSocialAccountProfileCallBack = null;
				_largeProfileSocialId = string.Empty;
			}

			www.LoadImageIntoTexture(texture);
			bud.updateProfilePic(texture);
		}
		else
		{
			Debug.Log("GC LoadImage www.error");
		}
	}
	
	private void AddEventListeners()
	{
	}
	
	private void RemoveEventListeners()
	{
	}
}
