/*
 * Wraps the Facebook SDK for a Unity game. It logs the player in and, through the game server,
 * links or unlinks the current burrow to a Facebook account and resumes an existing linked
 * account. It also fetches friends and profile pictures, and posts invites, photos and
 * screenshots. Most public actions check login first; when not logged in they push a follow-up
 * delegate onto _callWaitingForLogin and call Login, and the profile-request callback then runs
 * either the success stack or the fail stack. Profile pictures load one at a time, guarded by
 * _loadingTextureSocialId, from a disk cache first and then from the web. Pending post data is
 * held in fields across the login wait and cleared when the post ends or is refused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook;
using BVModels;
using skCollisionDetectors;

/// <summary>
/// FB.CONTROL
/// flow: Login() -> Login callback, preform operations using socialId && auth_token that are needed for the specific use case
/// </summary>
public class FacebookControl : MonoSingletonNoCreate<FacebookControl>, ISocialControl {

    #region variables ------------------------------------------------ 

    /// <summary>
    /// Filled from FB.AccessToken by SetUserInfoAndRequestUserName each time a login is confirmed
    /// or the SDK starts already logged in.
    /// </summary>
    public string auth_token = string.Empty;
    /// <summary>
    /// Logged-in user's id, copied from FB.UserId on login and again in ConfirmLinkYes and
    /// LoadAlreadyExisting; RequestBuddyListSuccess and ConfirmExistingAccountYes read it as the
    /// active id.
    /// </summary>
    public string socialId = string.Empty;
    /// <summary>
    /// Built only in SetUserInfoAndRequestUserNameCallBack from the /me reply and reset to null by
    /// Logout, so a non-null value means a profile was fetched since the last logout.
    /// </summary>
    private SocialProfile _profile;
    /// <summary>
    /// Source for ParseBuddiesFromCache, which maps each entry to a FacebookPlayerObj;
    /// PurgeBuddyCache replaces it with an empty list when an unlink reply succeeds.
    /// </summary>
    public List<CachedSocialBuddy> cachedBuddyList;
    /// <summary>
    /// Kept from PostBirthAnnoucement across any login wait so the resumed
    /// PostBirthAnnouncementInternal can still use it and the item def; both are nulled after the
    /// post callback, a refusal or an account mismatch.
    /// </summary>
    private BreedSpeciesDef _birthAnnoucementBreedSpeciesDef;
    private InventoryItemDef _birthAnnoucementItemDef;
    /// <summary>
    /// Same life cycle as the birth announcement defs: set by PostDenScreenshot, read when posting,
    /// and nulled when the post ends or is refused.
    /// </summary>
    private Texture2D _denScreenshot;
    
    /// <summary>
    /// These record delegate callbacks waiting until successful login is confirmed
    /// </summary>
    private Stack<delegateSocialWaitingForLogin> _callWaitingForLogin;
    
    /// <summary>
    /// These record delegate callbacks waiting until login is confirmed with a failure
    /// </summary>
    private Stack<delegateSocialWaitingForLogin> _callWaitingForLoginFail;
    /// <summary>
    /// At most one pending large-image request; while set, GetSocialAccountProfileImage answers
    /// other callers with null straight away, and BuddyImageLoaded clears it after calling it.
    /// </summary>
    private delegateTextureLoaded _getSocialAccountProfileCallBack;
    /// <summary>
    /// Id whose picture is wanted in the large size while the callback above is pending;
    /// isCurrentAccountProfileImage treats it like the linked account's own id.
    /// </summary>
    private string _largeProfileSocialId;
    /// <summary>
    /// Ids asked for while another picture is loading; being a stack, the latest request is served
    /// first.
    /// </summary>
    private Stack<string> _texutresToLoadBySocialId;
    /// <summary>
    /// Holds the save id decoded from the server reply in DoesAlreadyExistReturn until
    /// ConfirmExistingAccountYes makes it the current player's id.
    /// </summary>
    private string potentialBvIdOnResumeExisting = string.Empty; //reset on load with confirm yes or no!
    /// <summary>
    /// Id of the picture now loading; empty means no load is in progress, and LoadBuddyImage uses
    /// that as its lock.
    /// </summary>
    private string _loadingTextureSocialId = string.Empty;

    #endregion
#region PUBLIC GETTERS/SETTERS -
    /// <summary>
    /// Null until a /me request succeeds and again after Logout, so callers must check it before
    /// use.
    /// </summary>
    public SocialProfile profile {
        get {
            return _profile;
        }
    }
    #endregion



    #region SETUP / INIT -------------------------------------- 

    // The  facebook object should persist between the scenes
    void Start() {
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Initializes variables for Facebook and gets facebook SDK ready
    /// </summary>
    public override void InitFromSingleton() {
        // The component stays disabled until the SDK reports back through OnInited, which
        // re-enables it; OnHideUnity receives the SDK's notices when the game is hidden or shown
        // again.
        enabled = false;
        FB.Init(OnInited, OnHideUnity);
    }
    #endregion



    #region FUNCTION METHODS -------------------------------------------------
    public void SubscribeWaitForLogin(delegateSocialWaitingForLogin delegateFunction) {
        // Created lazily, so both this and the fail stack may be null until the first
        // subscription; every reader checks for null.
        if (_callWaitingForLogin == null) {
            _callWaitingForLogin = new Stack<delegateSocialWaitingForLogin>();
        }

        // Contains uses delegate equality, so subscribing the same method on the same instance
        // twice, such as LoadAlreadyExisting calling itself back, still leaves one entry and the
        // method runs once per login.
        if (!_callWaitingForLogin.Contains(delegateFunction)) {
            _callWaitingForLogin.Push(delegateFunction);
        }
    }

    public void SubscribeWaitForLoginFail(delegateSocialWaitingForLogin delegateFunction) {
        if (_callWaitingForLoginFail == null) {
            _callWaitingForLoginFail = new Stack<delegateSocialWaitingForLogin>();
        }

        if (!_callWaitingForLoginFail.Contains(delegateFunction)) {
            _callWaitingForLoginFail.Push(delegateFunction);
        }
    }
    /// <summary>
    /// Runs and removes the success subscribers once a profile has been fetched after login; called
    /// by SetUserInfoAndRequestUserNameCallBack.
    /// </summary>
    public void TriggerWaitForLogin() {
        if (_callWaitingForLogin != null && _callWaitingForLogin.Count > 0) {
            // With exactly one subscriber it is popped and both stacks are cleared before the
            // call, so the callback starts with empty stacks.
            if (_callWaitingForLogin.Count < 2) {
                delegateSocialWaitingForLogin callMethod = _callWaitingForLogin.Pop();
                ClearWaitForLoginSubscribers();

                callMethod();
            } else {
                // With two or more subscribers, every one runs from a copy taken before the clear,
                // so a subscription made from inside a callback is kept.
                delegateSocialWaitingForLogin[] callsWaitingForLogin = _callWaitingForLogin.ToArray();
                ClearWaitForLoginSubscribers();
                // Stack.ToArray lists items in pop order, so the latest subscriber runs first:
                // subscribing A and then B runs B and then A.
                foreach (delegateSocialWaitingForLogin delCallWaitingForLogin in callsWaitingForLogin) {
                    delCallWaitingForLogin();
                }
            }

        }
    }

    /// <summary>
    /// Runs the failure subscribers; called from LoginCallback when the SDK login does not complete
    /// and from the profile callback when the /me request errors.
    /// </summary>
    public void TriggerWaitForLoginFail() {
        if (_callWaitingForLoginFail != null && _callWaitingForLoginFail.Count > 0) {
            if (_callWaitingForLoginFail.Count < 2) {
                delegateSocialWaitingForLogin callMethod = _callWaitingForLoginFail.Pop();
                // Clears both stacks, so the success subscribers registered for this login are
                // dropped along with the fail ones.
                ClearWaitForLoginSubscribers();
                callMethod();

            } else {
                // Enumerating a Stack also goes from newest to oldest; the clear comes only after
                // every callback has run.
                foreach (delegateSocialWaitingForLogin delCallWaitingForLogin in _callWaitingForLoginFail) {
                    delCallWaitingForLogin();
                }
                ClearWaitForLoginSubscribers();
            }
        }
    }

    /// <summary>
    /// Empties both stacks without running anything; used by both trigger methods and after every
    /// profile reply.
    /// </summary>
    public void ClearWaitForLoginSubscribers() {
        if (_callWaitingForLogin != null) {
            _callWaitingForLogin.Clear();
        }

        if (_callWaitingForLoginFail != null) {
            _callWaitingForLoginFail.Clear();
        }
    }
    #endregion



    #region Account methods

    /// <summary>
    /// Flow for connecting to Facebook, user has onlinebaloon
    /// 1. Check to see if user is logged in
    /// 2. Make sure it is okay to overwrite any existing data with Facebook Data
    /// 3. Ask if the user if they would like to  save
    /// 4. Tie Facebook saves to the user account
    /// </summary>
    public void LinkAccount() {
        
        // Linking needs both the SDK session and a fetched profile, because AskForLinkConfirmation
        // reads _profile.name and _profile.socialId; otherwise the confirmation is deferred until
        // login completes.
        if (FB.IsLoggedIn && _profile != null) {
            AskForLinkConfirmation();
        } else {
            // The loading popup shown here is hidden by AskForLinkConfirmation, or by
            // LoginCallback when the login does not complete.
            SocialControl.ShowLoadingPopup();
            SubscribeWaitForLogin(AskForLinkConfirmation);
            Login();
        }
        Debug.Log("*|-* FB.CONTROL ----------------------- ");
    }

    /// <summary>
    /// 1. Ask if the user really wants to replace their current burrow with the facebook data
    /// </summary>
    private void AskForLinkConfirmation() {
        SocialControl.HideLoadingPopup();
        Popup_Confirm_Account confirmAccountPopup = ((Popup_Confirm_Account)HUDManager.instance.GetPopupPrefabWithName("MM_Confirm_Account"));
        // The popup shows the adjusted alias and id of the Facebook profile about to be tied to
        // the current burrow; No and Yes route to the two handlers below.
        confirmAccountPopup.SetupPopup("fb", SocialControl.GetAdjustedSocialAlias(_profile.name), _profile.socialId, null, ConfirmAccountPopupType.LinkAccount);
        confirmAccountPopup.subscribeToButtonRelease(this, "No", ConfirmLinkNo);
        confirmAccountPopup.subscribeToButtonRelease(this, "Yes", ConfirmLinkYes);
        HUDManager.instance.ShowPopup("MM_Confirm_Account");
    }

    /// <summary>
    /// 2. login to their Facebook account
    /// 3. if it is okay to replace, we link it
    /// </summary>
    private void ConfirmLinkYes() {
        SocialControl.ShowLoadingPopup();
        // Login is checked again because the session may have ended while the popup was open; if
        // so this method subscribes itself and runs again once logged in.
        if (FB.IsLoggedIn) {
            socialId = FB.UserId;
            Debug.Log("*|-* FB.CONTROL -  Tie Facebook to socialId : " + socialId);
            // Save states are written to disk before the server is asked to link, so the local
            // saves are current when the link takes effect.
            MonoSingleton<DataStateControl>.instance.flushSaveStatesToDisk();
            // LinkAccountReturn handles a reply; LinkAccountFail handles a failed request and is
            // also reached from LinkAccountReturn when the reply's success flag is not true.
            MonoSingletonNoCreate<NetworkControl>.instance.linkAccountToSocial("fb", socialId, _profile.name, LinkAccountReturn, LinkAccountFail);
        } else {
            Debug.Log("*|-* FB.CONTROL -  NOT logged in");
            SubscribeWaitForLogin(ConfirmLinkYes);
            Login();
        }
        Debug.Log("*|-* FB.CONTROL ----------------------- ");
    }

    /// <summary>
    /// If Not, log out of Facebook again
    /// </summary>
    private void ConfirmLinkNo() {
        Debug.Log("THEY DONT WANT TO LINK,  good try tho!");
        Popup_Notice_LogOut popUp = ((Popup_Notice_LogOut)HUDManager.instance.GetPopupPrefabWithName("MM_Notice_LogOut"));
        popUp.socialAccountType = "fb";
        HUDManager.instance.ShowPopup("MM_Notice_LogOut");
        // Declining logs out of the SDK and clears _profile, so the next LinkAccount starts with a
        // fresh login.
        Logout();
    }

    /// <summary>
    /// 7. Display complete message when complete (Ok or not Ok)
    /// note: Keep the user logged in through the entire application as to not send any wrong messages
    /// </summary>
    /// <param name="dataObj">contains the servers response of the account link attempt</param>
    private void LinkAccountReturn(object dataObj = null, string binary = "") {
        Debug.LogWarning("FB LinkAccountReturn()");
        SocialControl.HideLoadingPopup();
        // The reply is expected to be a Dictionary keyed by short server codes; the cast throws if
        // dataObj is any other type.
        Dictionary<string, object> dataReceived = (Dictionary<string, object>)dataObj;

        // A missing or false "s" flag is handed to LinkAccountFail, which can show a more specific
        // message than the generic one below.
        if (!dataReceived.ContainsKey("s") || (bool)dataReceived["s"] == false) {
            LinkAccountFail(dataObj);
            return;
        }

        // Success needs the lpTa key plus UserControl confirming that the burrow now carries this
        // social id; any other reply ends in the generic warning at the bottom.
        if (dataReceived.ContainsKey("lpTa")) {
            Debug.LogError("tieLocalAccountToSocialReturn  =  socialId:" + socialId);
            if (UserControl.VerifySocialAccount("fb", socialId)) {
                (GlobalDataControl.instance.dataManager as GlobalDataManager).updatePlayerInfo();
                // Player info is refreshed and saves are flushed before the success popup, then
                // the account settings and buddy list UIs refresh to show the link.
                MonoSingleton<DataStateControl>.instance.flushSaveStatesToDisk();
                Popup_OK_Dialog popUp = ((Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("OK_Dialog"));
                if (popUp != null) {
                    string msg = "Success! Your burrow is now connected to Facebook.";
                    popUp.UpdateTitle("Social Success");
                    popUp.dialogText = msg;
                    popUp.okReleasedCallBack = OnLinkSuccessOkTapped;
                    HUDManager.instance.ShowPopup("OK_Dialog");
                    SocialControl.RefreshAccountSettingsPopupUI();
                    SocialControl.RefreshBuddyListPopupUI();
                    MonoSingleton<DataStateControl>.instance.flushLatestSaveStates(true, false, false, true);
                    // Registration events are sent only when ConfControl.environment is "prod", so
                    // other environments never report them.
                    if (ConfControl.environment == "prod") {
                        Fiksu.UploadRegistrationEvent();
                        FB.AppEvents.LogEvent("Register");
                    }
                    return;
                }
            } else {
                Debug.Log("** link failure 1");
                SocialControl.ShowWarningPopup("Tunnel Town has encountered an error.  Please try again later.", OnLinkFailureOkTapped);
                return;
            }
        }
        Debug.Log("** link failure 2");
        SocialControl.ShowWarningPopup("Tunnel Town has encountered an error.  Please try again later.", OnLinkFailureOkTapped);
    }

    private void LinkAccountFail(object dataObj = null, string binary = "") {
        Debug.LogWarning("FB LinkAccountFail()");
        SocialControl.HideLoadingPopup();
        Dictionary<string, object> dataReceived = (Dictionary<string, object>)dataObj;

        // The fR reason is compared as text; a match takes the branch the code logs as an account
        // already in use and tells the player to unlink it from the other burrow first.
        if (dataReceived.ContainsKey("fR") && dataReceived["fR"].ToString() == "sALifAe") {
            Debug.Log("** link failure: social account already being used!");
            SocialControl.ShowWarningPopup("The Facebook account for " + SocialControl.GetAdjustedSocialAlias(_profile.name) + " is already linked to a Tunnel Town burrow. If you wish to link this burrow to the " + SocialControl.GetAdjustedSocialAlias(_profile.name) + " profile, you must first load the other burrow and unlink it from Facebook.", OnLinkFailureOkTapped);
        } else {
            SocialControl.ShowWarningPopup("Tunnel Town has encountered an error.  Please try again later.", OnLinkFailureOkTapped);
        }
    }

    private void OnLinkSuccessOkTapped() {
        Debug.Log("OnLinkSuccessOkTapped, Your Facebook account is now tied, OnLinkSuccessOkTapped()");
        // After a successful link, friends are fetched straight away and the link quest is
        // completed once the player taps OK.
        RequestFriendsThroughAPI();  
        MonoSingleton<QuestData>.instance.CompleteFacebookLinkQuest();
    }

    private void OnLinkFailureOkTapped() {
        Debug.LogError("OnLinkFailureOkTapped, THERE WAS AN ERROR TYIING YOUR ACCOUNT TO FACEBOOK !!!!!");
    }

    /// <summary>
    /// flow for Unlink from Facebook, Remove the Tie
    /// 1. Ask if the user is sure they want to unlink the data -
    ///     -> If so, remove the online tie and convert the account to a local one
    /// </summary>
    public void UnLinkAccount() {
        // Unlinking goes by the stored social account, not the SDK session, so it can be started
        // while logged out.
        SocialAccount socialAccount = UserControl.GetSocialAccountByType("fb");

        if (socialAccount != null && !string.IsNullOrEmpty(socialAccount.socialId)) {
            AskForUnLinkConfirmation();
        } else {
            Debug.LogError("USERCONTROL.socialAccounts in bad state... trying to unlink facebook but there is no facebook account");
            Debug.LogError("USERCONTROL.socialAccounts in bad state... trying to unlink facebook but there is no facebook account");
            Debug.LogError("USERCONTROL.socialAccounts in bad state... trying to unlink facebook but there is no facebook account");
        }
    }

    /// <summary>
    /// 2. if CURRENT account, preform the un-tie, there are no current button based ways that we can un-tie from a non-current account
    ///     -> Display a notice of success of failure
    /// </summary>
    private void AskForUnLinkConfirmation() {
        Debug.Log("** AskForUnLinkConfirmation");
        Popup_Confirm_Account confirmAccountPopup = ((Popup_Confirm_Account)HUDManager.instance.GetPopupPrefabWithName("MM_Confirm_Account"));
        // _profile may be null here when not logged in, so an empty id is passed and the alias
        // comes from the stored account instead.
        confirmAccountPopup.SetupPopup("fb", UserControl.GetSocialAccountAliasByType("fb"), _profile == null ? string.Empty : _profile.socialId, null, ConfirmAccountPopupType.UnLinkAccount);
        confirmAccountPopup.subscribeToButtonRelease(this, "No", ConfirmUnLinkNo);
        confirmAccountPopup.subscribeToButtonRelease(this, "Yes", ConfirmUnLinkYes);
        HUDManager.instance.ShowPopup("MM_Confirm_Account");
    }


    /// <summary>
    /// When they confirmed that they want to unlink
    /// 2. if CURRENT account, preform the un-tie, there are no current button based ways that we can un-tie from a non-current account
    ///     -> Display a notice of success of failure
    /// </summary>
    private void ConfirmUnLinkYes() {
        Debug.Log("*|-* FB.CONTROL - ConfirmUnLinkYes");
        SocialControl.ShowLoadingPopup();
        // The account is looked up again because it may have changed while the confirmation popup
        // was open.
        SocialAccount socialAccount = UserControl.GetSocialAccountByType("fb");

        if (socialAccount != null && !string.IsNullOrEmpty(socialAccount.socialId)) {
            // UnLinkAccountReturn checks the reply; UnLinkAccountFail only hides the loader and
            // shows a warning.
            MonoSingletonNoCreate<NetworkControl>.instance.unlinkSocialAccount("fb", socialAccount.socialId, UnLinkAccountReturn, UnLinkAccountFail);
        } else {
            Debug.LogError("USERCONTROL.socialAccounts in bad state... trying to unlink facebook but there is no facebook account");
        }
    }


    /// <summary>
    /// When they cancel unlinking, don't do anything
    /// </summary>
    private void ConfirmUnLinkNo() {
        Debug.Log("*|-* FB.CONTROL - ConfirmUnLinkNo");
    }
    #endregion Account methods

    #region Unlink From Account methods
    private void UnLinkAccountReturn(object dataObj = null, string binary = "") {
        Debug.LogWarning("FB UnLinkAccountReturn()");
        SocialControl.HideLoadingPopup();
        Dictionary<string, object> dataReceived = (Dictionary<string, object>)dataObj;

        if (!dataReceived.ContainsKey("s") || (bool)dataReceived["s"] == false) {
            UnLinkAccountFail(dataObj);
            return;
        }

        // Any reply with a true "s" flag purges the cached Facebook buddies, before the shape of
        // the reply is examined.
        PurgeBuddyCache();
        if (dataReceived.ContainsKey("sAtTloc") && dataReceived.ContainsKey("sAtnLoc")) {  //THIS IS THE IMPORTANT PIECE!
            Debug.LogError("unlink unlink unlink - convert to local");
            // This reply shape carries a new local account; its pId is URL-unescaped and passed
            // through ServerData.DeProcess to get the new save id. The old id is read first so
            // that its save directory can still be found after the switch.
            Dictionary<string, object> newLocalAccount = dataReceived["sAtnLoc"] as Dictionary<string, object>;
            string oldBvId = UserControl.bvIdOfCurrentPlayer;
            string newBvId = ServerData.DeProcess(WWW.UnEscapeURL(newLocalAccount["pId"].ToString()));
            Debug.Log("tieLocalAccountToSocialReturn  =  oldBvId:" + oldBvId + "  |  newBvId:" + newBvId);
            // Steps run in this order: UserControl and BatchManagerControl switch to the new id,
            // the old id's save directory under basePath is deleted, and the saves are flushed to
            // disk.
            if (newBvId.Trim() != string.Empty) {
                UserControl.SwitchFromSocialToLocalOnlyAccount(newBvId);
                MonoSingletonNoCreate<BatchManagerControl>.instance.switchBvId(newBvId);
                MonoSingletonNoCreate<SaveLoadManager>.instance.deleteDirectory(MonoSingletonNoCreate<SaveLoadManager>.instance.basePath + oldBvId, true);
                MonoSingleton<DataStateControl>.instance.flushSaveStatesToDisk();
                Popup_OK_Dialog popUp = ((Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("OK_Dialog"));
                if (popUp != null) {
                    popUp.UpdateTitle("Unlink Success");
                    popUp.dialogText = "Your progress is no longer being saved online. Connect to Facebook to resume online saving.";
                    popUp.buttonText = "OK";
                    HUDManager.instance.ShowPopup("OK_Dialog");
                }
                SocialControl.RefreshAccountSettingsPopupUI();
                return;
            } else {
                // A blank decoded id shows the error warning instead of switching accounts.
                SocialControl.ShowWarningPopup("Tunnel Town has encountered an error.  Please try again later.", UnlinkFail);
            }
        } else if (dataReceived.ContainsKey("sAtUn") && dataReceived["sAtUn"].ToString() == "fb") {

            // In this shape the server only removed the link; success is confirmed only once
            // UserControl no longer verifies a Facebook account.
            if (!UserControl.VerifySocialAccount("fb")) {
                Popup_OK_Dialog popUp = ((Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("OK_Dialog"));
                if (popUp != null) {
                    popUp.UpdateTitle("Unlink Success");
                    popUp.dialogText = "Your burrow is no longer linked to a Facebook account, and some game features may be unavailable.";
                    popUp.buttonText = "OK";
                    HUDManager.instance.ShowPopup("OK_Dialog");
                }
                MonoSingleton<DataStateControl>.instance.flushSaveStatesToDisk();
                SocialControl.RefreshAccountSettingsPopupUI();
            } else {
                Debug.LogError("ERROR ERROR THE users social accounts still has FACEBOOK even tho we unlinked it :( ");
                SocialControl.ShowWarningPopup("Tunnel Town has encountered an error.  Please try again later.");
            }
            return;
        }
        // Any reply matching neither shape reaches this warning.
        SocialControl.ShowWarningPopup("Tunnel Town could not confirm your unlink request at this time. Please try again later.", UnlinkFail);
    }

    private void UnLinkAccountFail(object dataObj = null, string binary = "") {
        Debug.LogWarning("FB UnLinkAccountFail()");
        SocialControl.HideLoadingPopup();
        SocialControl.ShowWarningPopup("Tunnel Town could not confirm your unlink request at this time. Please try again later.");
    }

    private void UnlinkFail() {
        Debug.LogError("THERE WAS AN ERROR Unlinking YOUR ACCOUNT FROM FACEBOOK !!!!!");
    }
    #endregion

    #region ALREADY EXISTING

    /// <summary>
    /// This is for Iphone use
    /// Checks to see if the user is logged in and goes from there
    /// When resuming we should call this right after we call login
    /// </summary>
    public void LoadAlreadyExisting() {
        Debug.Log(string.Empty);
        Debug.Log("*|-* FB.CONTROL - loadAlreadyExisting() ");
        SocialControl.ShowLoadingPopup();
        // Needs both the session and a profile, since DoesAlreadyExistReturn reads _profile;
        // otherwise this method waits for login and runs again, taking this branch the second
        // time.
        if (FB.IsLoggedIn && _profile != null) {
            socialId = FB.UserId;
            Debug.Log("*|-* FB.CONTROL -  alredy logged in : " + socialId);
            MonoSingletonNoCreate<NetworkControl>.instance.doesSocialAccountExist("fb", socialId, DoesAlreadyExistReturn, DoesAlreadyExistFail);
        } else {
            Debug.Log("*|-* FB.CONTROL -  NOT logged in");
            SubscribeWaitForLogin(LoadAlreadyExisting);
            Login();
        }
        Debug.Log("*|-* FB.CONTROL ----------------------- ");
    }

    private void DoesAlreadyExistReturn(object dataObj = null, string binary = "") {
        Debug.Log(string.Empty);
        Debug.LogWarning(" doesAlreadyExistReturn() ********** ");
        SocialControl.HideLoadingPopup();
        Dictionary<string, object> dataReceived = (Dictionary<string, object>)dataObj;
        if (!dataReceived.ContainsKey("s") || (bool)dataReceived["s"] == false) {
            DoesAlreadyExistFail(dataObj);
            return;
        }

        // The "r" code picks the outcome: sAnE shows the no-account error and logs out; sAaE with
        // an stST token decodes to identity data whose BV_ID becomes the pending resume id. Any
        // other value, or a token without a usable id, ends in DoesAlreadyExistFail.
        if (dataReceived["r"].ToString() == "sAnE") {
            Popup_Error_No_Account errorPopup = ((Popup_Error_No_Account)HUDManager.instance.GetPopupPrefabWithName("MM_Error_No_Account"));
            errorPopup.socialAccountType = "fb";
            errorPopup.socialAccountId = _profile.socialId;
            delegatePopupClose close = CloseErrorNoAccount;
            errorPopup.subscribeToPopupClose(this, close);
            HUDManager.instance.ShowPopup("MM_Error_No_Account", false, true);
            Logout();
            return;
        } else if (dataReceived["r"].ToString() == "sAaE" && dataReceived.ContainsKey("stST")) {
            string encodedSAtSR = (string)dataReceived["stST"];
            // The token is URL-unescaped before SocialTTIdentity.DeProcess turns it into key/value
            // pairs.
            Dictionary<string, string> identityData = SocialTTIdentity.DeProcess(WWW.UnEscapeURL(encodedSAtSR));
            if (identityData != null && identityData.ContainsKey(ConstantDef.BV_ID)) {
                potentialBvIdOnResumeExisting = identityData[ConstantDef.BV_ID];
                if (!string.IsNullOrEmpty(potentialBvIdOnResumeExisting)) {
                    Popup_Confirm_Account confirmAccountPopup = ((Popup_Confirm_Account)HUDManager.instance.GetPopupPrefabWithName("MM_Confirm_Account"));
                    confirmAccountPopup.SetupPopup("fb", SocialControl.GetAdjustedSocialAlias(_profile.name), _profile.socialId, null, ConfirmAccountPopupType.LoadExisting);
                    confirmAccountPopup.subscribeToButtonRelease(this, "No", ConfirmExistingAccountNo);
                    confirmAccountPopup.subscribeToButtonRelease(this, "Yes", ConfirmExistingAccountYes);
                    HUDManager.instance.ShowPopup("MM_Confirm_Account", false, true);
                    return;
                }
            }
        }

        DoesAlreadyExistFail(dataObj);
    }

    private void ConfirmExistingAccountNo() {
        // Choosing No shows the logged-out notice and logs out, leaving the pending id unused.
        Popup_Notice_LogOut popUp = ((Popup_Notice_LogOut)HUDManager.instance.GetPopupPrefabWithName("MM_Notice_LogOut"));
        popUp.socialAccountType = "fb";
        HUDManager.instance.ShowPopup("MM_Notice_LogOut", false, true);
        Logout();
    }

    private void ConfirmExistingAccountYes() {
        // The pending id is moved into UserControl and cleared, then the account type and social
        // id are set before the main scene load starts.
        UserControl.bvIdOfCurrentPlayer = potentialBvIdOnResumeExisting;
        potentialBvIdOnResumeExisting = string.Empty;
        UserControl.socialAccountTypeOfCurrentPlayer = "fb";
        UserControl.socialIdOfCurrentPlayer = socialId;

        MainMenuSceneControl menuControl = ((MainMenuSceneControl)SceneControl.GetSceneControl(TTScene.MainMenu));
        menuControl.LoadMainSceneFromAlreadyExistingAccount();
        // The flag is set only after LoadMainSceneFromAlreadyExistingAccount returns.
        UserControl.isLoadingExistingSocialAccountFromServer = true;
    }

    /// <summary>
    /// Also called from DoesAlreadyExistReturn for failed or unrecognised replies; dataObj is never
    /// read here.
    /// </summary>
    public void DoesAlreadyExistFail(object dataObj = null, string binary = "") {
        Debug.LogError("doesAlreadyExistFAIL() ********** ");
        SocialControl.HideLoadingPopup();
        SocialControl.ShowWarningPopup("There was an error.  Please try again later.");
    }

    private void CloseConfirmAccount() {
        Debug.LogWarning(" ** closeConfirmAccount() ** ");
    }

    private void CloseErrorNoAccount() {
        Debug.LogWarning(" ** closeErrorNoAccount() ** ");
    }

    #endregion ALREADY EXISTING

    #region FACEBOOK FUNCTIONS 
    public bool IsLoggedIn() {
        return FB.IsLoggedIn;
    }

    /// <summary>
    /// Clearing _profile matters because LinkAccount and LoadAlreadyExisting treat a null profile
    /// as not ready and log in again.
    /// </summary>
    private void Logout() {
        FB.Logout();
        _profile = null;
    }

    /// <summary>
    /// This logs the user into Facebook
    /// </summary>
    private void Login() {
        // When already logged in, the callback is invoked directly with a null result, so
        // subscribers still run through the same path; LoginCallback never reads its argument.
        if (!FB.IsLoggedIn) {
            FB.Login("publish_actions", LoginCallback);
        } else {
            LoginCallback(null);
        }
    }

    private void LoginCallback(FBResult result) {
        // The session state decides success, not the result object.
        if (FB.IsLoggedIn) {
            Debug.Log("**** Logged in with userId=" + FB.UserId + " **** ");
            SetUserInfoAndRequestUserName();
        } else {
            // On a cancelled or failed login the loading popup is hidden, the logged-out notice
            // shown, the session cleared, the existing-user popup hidden and the fail subscribers
            // run.
            SocialControl.HideLoadingPopup();
            Popup_Notice_LogOut popUp = ((Popup_Notice_LogOut)HUDManager.instance.GetPopupPrefabWithName("MM_Notice_LogOut"));
            popUp.socialAccountType = "fb";
            HUDManager.instance.ShowPopup("MM_Notice_LogOut", false, SplashScreen.instance.IsShown());
            Logout();
            Debug.Log("**** User cancelled login ****");
            Popup_Existing_User mmExistingUser = ((Popup_Existing_User)HUDManager.instance.GetPopupPrefabWithName("MM_Existing_User"));
            mmExistingUser.Hide();
            TriggerWaitForLoginFail();
        }
    }
    #endregion FACEBOOK FUNCTIONS

    #region Buddy List
    /// <summary>
    /// Called by buddy control
    /// </summary>
    public void RequestBuddyList(bool forceNoCache = false) {
        if(UserControl.VerifySocialAccount("fb")){
            // The stored request time is turned into epoch seconds and subtracted from now to get
            // the elapsed seconds.
            DateTime lastFBFriendsRequestDateTime = MonoSingleton<DataStateControl>.instance.UpdateTimeElapsedPlayerPref("FacebookBuddyListExpire");
            double timeElapsedSinceLastFBFriendsRequest = (EpochUtils.getNowUTCSeconds() - EpochUtils.getSeconds(lastFBFriendsRequestDateTime));
            // A fresh fetch happens when forced, when at most one second has passed, or once
            // FULL_LIST_EXPIRE_TIME is reached; for example 40 seconds against a larger expire
            // time uses the cache instead.
            if(forceNoCache || timeElapsedSinceLastFBFriendsRequest <= 1 || timeElapsedSinceLastFBFriendsRequest >= BuddyControl.FULL_LIST_EXPIRE_TIME){
                Debug.LogWarning("Get the normal way");
                // Both login outcomes are covered: success fetches from the API, failure falls
                // back to the cache.
                SubscribeWaitForLogin(RequestBuddyListSuccess);
                SubscribeWaitForLoginFail(RequestBuddyListFailure);
                Login();
            }else{
                Debug.LogWarning("Get from cache");

                ParseBuddiesFromCache();
            }
        }else{
            // Without a linked Facebook account the buddy list is set to empty rather than left as
            // it was.
            MonoSingleton<BuddyControl>.instance.facebookBuddies = new List<FacebookPlayerObj>();
        }

    }
    /// <summary>
    /// DELEGATE: Function invoked when login to Facebook is confirmed.
    /// </summary>
    private void RequestBuddyListSuccess() {
        Debug.Log("FB.RequestBuddyListSuccess() :) " + socialId);

        // Friends are fetched only when the logged-in user is the one linked to this burrow;
        // otherwise the cache is used.
        if (IsLoggedIn() && UserControl.VerifySocialAccount("fb", socialId)) {
            Debug.Log("pass get friends");
            GetFriends();
        } else {
            Debug.Log("fail use cache");
            ParseBuddiesFromCache();
        }
    }

    /// <summary>
    /// DELEGATE: Function invoked when login to Facebook fails
    /// </summary>
    private void RequestBuddyListFailure() {
        Debug.Log("FB.RequestBuddyListFailure() :( ");
        //load Buddy Cache
        ParseBuddiesFromCache();
    }
    #endregion Buddy list

    #region CONTACT
    /// <summary>
    /// Only one large-image request may be pending, and a second caller gets null at once. The id
    /// is recorded so that the picture is loaded and cached in the large size.
    /// </summary>
    public void GetSocialAccountProfileImage(delegateTextureLoaded callBack, string socialId) {
        if (_getSocialAccountProfileCallBack == null) {
            _getSocialAccountProfileCallBack = callBack;
            _largeProfileSocialId = socialId;
            LoadBuddyImage(socialId);
        } else {
            callBack(null);
        }
    }

    private void PurgeBuddyCache() {
        Debug.Log("Facebook purge buddy cache");
        // Replaces the list rather than clearing it, and asks BuddyControl to drop its own
        // Facebook cache too.
        cachedBuddyList = new List<CachedSocialBuddy>();
        MonoSingleton<BuddyControl>.instance.PurgeFacebookCacheList();
    }

    public void ParseBuddiesFromCache() {
        // A null cache gives BuddyControl an empty list instead of failing.
        if (cachedBuddyList == null) {
            cachedBuddyList = new List<CachedSocialBuddy>();
        }

        List<FacebookPlayerObj> allBuddies = new List<FacebookPlayerObj>();
        foreach (CachedSocialBuddy csb in cachedBuddyList) {
            allBuddies.Add(new FacebookPlayerObj(csb.socialId, csb.alias));
        }
        Debug.Log("FacebookControl.ParseBuddiesFromCache() " + allBuddies.Count);
        // The list is assigned whole, replacing whatever BuddyControl held.
        MonoSingleton<BuddyControl>.instance.facebookBuddies = allBuddies;
    }
    #endregion CONTACT

    #region FB UTILITY CALLBACKS

    private void OnPosted(String data) {
        Debug.LogError("**** POSTED ****");
    }

    private void OnInited() {
        // Re-enables the component that InitFromSingleton disabled, now that the SDK is ready.
        enabled = true;

        if (ConfControl.environment == "prod") {
            FB.PublishInstall(null);
        }

        // A session that already exists at startup fetches the profile now, which also runs any
        // waiting login subscribers.
        if (FB.IsLoggedIn) {
            SetUserInfoAndRequestUserName();
        }
    }

    private void OnHideUnity(bool isGameShown) {
        // A timeScale of 0 freezes time-based updates while the SDK hides the game; 1 restores
        // normal speed.
        if (!isGameShown) {
            // pause the game - we will need to hide
            Time.timeScale = 0;
        } else {
            // start the game back up - we're getting focus again
            Time.timeScale = 1;
        }
    }

    #endregion FB UTILITY CALLBACKS

    #region Account auth methods

    /// <summary>
    /// Sets information from server needed to make calls to facebook api
    /// </summary>
    private void SetUserInfoAndRequestUserName() {
        // The token and id come from the SDK before the /me request, so they are set even if that
        // request fails.
        auth_token = FB.AccessToken;
        socialId = FB.UserId;
        FB.API("/me?fields=id,first_name,last_name", HttpMethod.GET, SetUserInfoAndRequestUserNameCallBack);
    }


    private void SetUserInfoAndRequestUserNameCallBack(FBResult response) {
        // An error runs the fail subscribers and leaves _profile as it was.
        if (response.Error != null) {
            TriggerWaitForLoginFail();
        } else {
            // The profile name is pushed to UserControl as the alias for this id before the
            // success subscribers run, so they see the new alias.
            _profile = new SocialProfile("fb", FBUtil.DeserializeJSONProfile(response.Text));
            UserControl.UpdateAliasOfSocialAccount("fb", _profile.name, _profile.socialId);
            TriggerWaitForLogin();
        }
        // Both stacks end empty once this login result has been handled.
        ClearWaitForLoginSubscribers();
    }
    #endregion Account auth methods

    #region FRIENDS - API calls
    /// <summary>
    /// This function handles all FaceBook friends calls.
    /// Facebook friends are requested on native as needed
    /// </summary>
    public void GetFriends() {
        // Requires only an SDK session; whether the user matches the linked burrow is checked in
        // RequestBuddyListSuccess, not here.
        if (FB.IsLoggedIn) {
            Debug.Log("*|-* FB.CONTROL - LOGGED IN");
            RequestFriendsThroughAPI();
        } else {
            Debug.Log("*|-* FB.CONTROL -  NOT logged in");
            SubscribeWaitForLogin(RequestFriendsThroughAPI);
            Login();
        }
        Debug.Log("*|-* FB.CONTROL ----------------------- ");
    }

    /// <summary>
    /// Requests information from FB API
    /// </summary>
    private void RequestFriendsThroughAPI() {
        // Friends are requested as a field of /me, with first name, last name and id for each.
        FB.API("/me?fields=friends.fields(first_name,last_name,id)", HttpMethod.GET, GetFriendsCallBack);
    }

    /// <summary>
    /// Callback of API request for Facebook friends
    /// </summary>
    /// <param name="response"></param>
    private void GetFriendsCallBack(FBResult response) {
        // API errors fall back to the cached buddies, so BuddyControl receives a list either way.
        if (response.Error != null) {
            ParseBuddiesFromCache();
        } else {
            ParseFacebookFriends(FBUtil.DeserializeJSONFriends(response.Text));
        }
    }


    /// <summary>
    /// PARSES the JSON for unique data
    /// </summary>
    /// <param name="friendList"></param>
    private void ParseFacebookFriends(List<object> friendList) {

        // Each entry is expected to be a dictionary for the FacebookPlayerObj constructor; the
        // resulting list replaces BuddyControl's Facebook buddies.
        Debug.LogWarning("FACEBOOK - parse api buddies : " + friendList.Count);
        List<FacebookPlayerObj> allFBPlayers = new List<FacebookPlayerObj>();

        foreach (object fpo in friendList) {
            FacebookPlayerObj newFBBuddy = new FacebookPlayerObj(fpo as Dictionary<string, object>);
            allFBPlayers.Add(newFBBuddy);
        }
        MonoSingleton<BuddyControl>.instance.facebookBuddies = allFBPlayers;
    }


    private bool isCurrentAccountProfileImage(string socialId) {
        SocialAccount socialAccount = UserControl.GetSocialAccountByType("fb");
        // True for the linked account's own id and for the id requested through
        // GetSocialAccountProfileImage; those ids get the large picture.
        if ((socialAccount != null && socialAccount.socialId == socialId) || _largeProfileSocialId == socialId) {
            return true;
        } else {
            return false;
        }
    }

    private string CreateProfileImageCachePath(string socialId) {
        // The size is part of the file name, so large and small pictures of one id are cached
        // separately.
        string size = (isCurrentAccountProfileImage(socialId)) ? "large" : "small";
        string bundlePath = Application.persistentDataPath + MonoSingletonNoCreate<SaveLoadManager>.instance._dirSlash + "profilePhotos" + MonoSingletonNoCreate<SaveLoadManager>.instance._dirSlash;
        // Collapses a directory name that appears twice in a row into a single occurrence of it.
        bundlePath = bundlePath.Replace(MonoSingletonNoCreate<SaveLoadManager>.instance._dirSlash + "Tunnel Town" + MonoSingletonNoCreate<SaveLoadManager>.instance._dirSlash + "Tunnel Town", MonoSingletonNoCreate<SaveLoadManager>.instance._dirSlash + "Tunnel Town");
        // For example, a friend with id 42 maps to persistentDataPath, the profilePhotos folder, a
        // separator and 42_small.png; the linked account's id ends in _large.png.
        string bundlePathSocialFilePng = bundlePath + MonoSingletonNoCreate<SaveLoadManager>.instance._dirSlash + socialId + "_" + size + ".png";
        return bundlePathSocialFilePng;
    }

    /// <summary>
    /// Loads the profile image of a buddy from the cache or Facebook itself
    /// </summary>
    /// <param name="buddySocialId"></param>
    public void LoadBuddyImage(string buddySocialId) {
        // While one id loads, later ids are stacked: requesting A, B and C in turn loads A, then
        // C, then B.
        if (string.IsNullOrEmpty(_loadingTextureSocialId)) { //prevents race condiitons and works as a lock
            _loadingTextureSocialId = buddySocialId;
            MonoSingletonNoCreate<SaveLoadManager>.instance.GetCachedTexture(ResponseFromCache, CreateProfileImageCachePath(buddySocialId));
        } else {
            if (_texutresToLoadBySocialId == null) {
                _texutresToLoadBySocialId = new Stack<string>();
            }
            _texutresToLoadBySocialId.Push(buddySocialId);
        }
    }

    /// <summary>
    /// A null texture means a cache miss, so the picture is fetched from the web for the id still
    /// held as loading.
    /// </summary>
    private void ResponseFromCache(Texture2D texture = null) {
        if (texture != null) {
            BuddyImageLoaded(texture);
        } else {
            StartCoroutine(GetTextureFromFaceook(_loadingTextureSocialId));
        }
    }

    /// <summary>
    /// IENUMERATOR - Flow should not be wrong here, this is a loading function may be called multiple times
    /// </summary>
    /// <returns></returns>
    IEnumerator GetTextureFromFaceook(string buddySocialId) {
        if (InternetConnectionControl.canAttemptVolatileServerCall()) {
            // Pictures are requested at 128x128 for friends and 256x256 for the linked account or
            // the large request, matching the small and large cache names.
            WWW www = new WWW("https://graph.facebook.com/" + buddySocialId + "/picture" + (!isCurrentAccountProfileImage(buddySocialId) ? "?width=128&height=128" : "?width=256&height=256"));
            yield return www;
            // A reply counts only with no error, more than one byte and a texture; the raw bytes
            // are cached under the same path the cache lookup used.
            if (www != null && www.error == null && www.bytes != null && www.bytes.Length > 1 && www.texture != null) {
                MonoSingletonNoCreate<SaveLoadManager>.instance.CacheTexture(CreateProfileImageCachePath(buddySocialId), www.bytes);
                BuddyImageLoaded(www.texture);
            } else {
                // Failed or skipped loads move straight on to the next queued id.
                loadNextProfileImage();
            }
        } else {
            loadNextProfileImage();
        }
    }

    /// <summary>
    /// gets called whether we got it from the Disk Cache or the WWW, and loads the next one, (if any)
    /// </summary>
    private void BuddyImageLoaded(Texture2D profileImage) {
        // The pending large-image callback fires only for the matching id, then it and the large
        // id are cleared so that the next request is accepted.
        if (_getSocialAccountProfileCallBack != null && isCurrentAccountProfileImage(_loadingTextureSocialId)) {
            _getSocialAccountProfileCallBack(profileImage);
            _getSocialAccountProfileCallBack = null;
            _largeProfileSocialId = string.Empty;
        }

        // A null image still releases the lock and moves on, without touching any buddy.
        if (profileImage == null) {
            loadNextProfileImage();
            return;
        }
        updateBvBuddyProfilePicWithTexture(_loadingTextureSocialId, profileImage);
        loadNextProfileImage();
    }

    private void loadNextProfileImage() {
        // Clearing first matters: with the lock still set, LoadBuddyImage would push the popped id
        // back onto the stack instead of loading it.
        _loadingTextureSocialId = string.Empty;

        if (_texutresToLoadBySocialId != null && _texutresToLoadBySocialId.Count > 0) {
            string pId = _texutresToLoadBySocialId.Pop();
            // Empty ids are dropped rather than loaded.
            if (!string.IsNullOrEmpty(pId)) {
                LoadBuddyImage(pId);
            }
        }
    }

    /// <summary>
    /// update the bv buddy objects as the images get loaded, 
    /// </summary>
    private void updateBvBuddyProfilePicWithTexture(string socialId, Texture2D profileTexture) {
        try {
            // Skipped until the game is fully loaded and a buddy list exists; only the first
            // matching Facebook buddy with hasBVille is updated. The match uses
            // _loadingTextureSocialId, which equals the argument for every call made in this
            // class.
            if (SceneControl.gameFullyLoaded && MonoSingleton<BuddyControl>.instance.buddyList != null) {
                foreach (BVBuddy buddy in MonoSingleton<BuddyControl>.instance.buddyList) {
                    if (buddy.socialAccountType == "fb" && buddy.socialPlayer.socialId == _loadingTextureSocialId && buddy.hasBVille) {
                        buddy.updateProfilePic(profileTexture);
                        break;
                    }
                }
            }
        } catch (Exception e) {
            // Any exception is passed to DebugManager rather than thrown, so loadNextProfileImage
            // still runs afterwards.
            MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(e, this);
        }
    }
    #endregion FRIENDS

    #region INVITES
    /// <summary>
    /// Flow: validate the connection to FB before allowing attempts to Invite
    /// 1. Allow to Invite friends
    /// 2. Jump to Facebook and allows user to select the friends to Invite
    /// 3. Display results of the Invite attempt
    /// </summary>
    public void SendInvites() {
        Debug.Log("*|-* FB.CONTROL SendInvites");
        // Four cases: linked and logged in as the linked user sends the invites; logged in as
        // someone else shows the logged-out notice and logs out; not logged in waits for login and
        // runs this again; not linked offers to link.
        SocialControl.ShowLoadingPopup();
        SocialAccount fbAccount = UserControl.GetSocialAccountByType("fb");
        if (fbAccount != null) {
            Debug.Log("** linked...");
            if (FB.IsLoggedIn) {
                Debug.Log("** logged in");
                if (UserControl.VerifySocialAccount("fb", FB.UserId)) {
                    Debug.Log("** logged in with correct user that this burrow is tied to so send invites!");
                    SendInvitesThroughAPI();
                } else {
                    Debug.Log("** Not signed in with the FB user this burrow is tied to, so can't send invites");
                    SocialControl.HideLoadingPopup();
                    Popup_Notice_LogOut popUp = ((Popup_Notice_LogOut)HUDManager.instance.GetPopupPrefabWithName("MM_Notice_LogOut"));
                    popUp.socialAccountType = "fb";
                    HUDManager.instance.ShowPopup("MM_Notice_LogOut");
                    Logout();
                }
            } else {
                Debug.Log("** not logged in");
                SubscribeWaitForLogin(SendInvites);
                Login();
            }
        } else {
            Debug.Log("** account not linked");
            SocialControl.HideLoadingPopup();
            Popup_YesNo_Dialog popUp = ((Popup_YesNo_Dialog)HUDManager.instance.GetPopupPrefabWithName("YesNo_Dialog"));
            popUp.dialogText = "To invite friends, you must link your burrow to Facebook.\n\nLink to Facebook?";
            popUp.subscribeToButtonRelease(this, "No", ConfirmDesireToLinkForInviteNo);
            popUp.subscribeToButtonRelease(this, "Yes", ConfirmDesireToLinkForInviteYes);
            popUp.isSequential = false;
            HUDManager.instance.ShowPopup("YesNo_Dialog");
        }
    }

    private void ConfirmDesireToLinkForInviteYes() {
        Debug.Log("ConfirmDesireToLinkForInviteYes: Want to link");
        // Only starts linking; this path does not send the invite afterwards.
        LinkAccount();
    }

    private void ConfirmDesireToLinkForInviteNo() {
        Debug.Log("ConfirmDesireToLinkForInviteNo: Don't want to link");
    }

    /// <summary>
    /// Sends the invites using Facebook API
    /// </summary>
    private void SendInvitesThroughAPI() {
        Debug.Log("SendInvitesThroughAPI");
        FB.AppRequest("Come join me in Tunnel Town!", null, string.Empty, null, 100, string.Empty, "Invite Friends", InviteUsersCallback);
    }

    /// <summary>
    /// CALLBACK for the invite method
    /// </summary>
    /// <param name="result"></param>
    private void InviteUsersCallback(FBResult result) {
        Debug.Log("InviteUsersCallback result: " + result.Text);
        SocialControl.HideLoadingPopup();
        // Text that is empty or not a JSON object is read as an empty dictionary, so the result
        // is decided by result.Error alone.
        Dictionary<string, object> resultDict = MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
        if (resultDict == null) {
            resultDict = new Dictionary<string, object>();
        }

        // Each key of the reply is logged as received.
        foreach (KeyValuePair<string, object> entries in resultDict) {
            Debug.Log("* key=" + entries.Key + " value=" + entries.Value);
        }
        bool cancelled = false;
        // Cancellation is read from a true "cancelled" flag or an error string containing 4201. A
        // cancel without result.Error shows no popup at all.
        if ((resultDict.ContainsKey("cancelled") && (bool)resultDict["cancelled"])
            || (resultDict.ContainsKey("error") && ((string)resultDict["error"]).Contains("4201"))) {
            //they cancelled, do nothing
            cancelled = true;
        }
        // No result.Error and no cancel shows the success popup; any result.Error shows the
        // warning.
        if (string.IsNullOrEmpty(result.Error) && !cancelled) {
            Popup_OK_Dialog okPopUp = ((Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("OK_Dialog"));
            okPopUp.UpdateTitle("Friends Invited");
            okPopUp.dialogText = "Success! Your friends have been invited.";
            okPopUp.okReleasedCallBack = null;
            HUDManager.instance.ShowPopup("OK_Dialog");
        } else if (!string.IsNullOrEmpty(result.Error)) {
            SocialControl.ShowWarningPopup("Tunnel Town was unable to invite your friends right now.  Please try again later.");
        }
    }
    #endregion

    #region BIRTH ANNOUCEMENT
    /// <summary>
    /// The defs are stored in fields because posting may wait for a login, after which
    /// PostBirthAnnouncementInternal runs again with no arguments.
    /// </summary>
    public void PostBirthAnnoucement(BreedSpeciesDef speciesDef, InventoryItemDef itemDef) {
        Debug.Log("*|-* FB.CONTROL PostBirthAnnoucement");
        SocialControl.ShowLoadingPopup();
        _birthAnnoucementBreedSpeciesDef = speciesDef;
        _birthAnnoucementItemDef = itemDef;
        PostBirthAnnouncementInternal();
    }

    private void PostBirthAnnouncementInternal() {
        SocialAccount fbAccount = UserControl.GetSocialAccountByType("fb");
        // Same four cases as SendInvites; the mismatch path clears the stored defs, and the
        // refusal handler clears them too.
        if (fbAccount != null) {
            Debug.Log("** linked...");
            if (FB.IsLoggedIn) {
                Debug.Log("** logged in");
                if (UserControl.VerifySocialAccount("fb", FB.UserId)) {
                    Debug.Log("** logged in with correct user that this burrow is tied to so post birth announcement!");
                    PostBirthAnnoucementThroughAPI();
                } else {
                    Debug.Log("** Not signed in with the FB user this burrow is tied to, so can't post birth announcement");
                    SocialControl.HideLoadingPopup();
                    Popup_Notice_LogOut popUp = ((Popup_Notice_LogOut)HUDManager.instance.GetPopupPrefabWithName("MM_Notice_LogOut"));
                    popUp.socialAccountType = "fb";
                    HUDManager.instance.ShowPopup("MM_Notice_LogOut");
                    Logout();
                    _birthAnnoucementBreedSpeciesDef = null;
                    _birthAnnoucementItemDef = null;
                }
            } else {
                Debug.Log("** not logged in");
                SubscribeWaitForLogin(PostBirthAnnouncementInternal);
                Login();
            }
        } else {
            Debug.Log("** account not linked");
            SocialControl.HideLoadingPopup();
            Popup_YesNo_Dialog popUp = ((Popup_YesNo_Dialog)HUDManager.instance.GetPopupPrefabWithName("YesNo_Dialog"));
            popUp.dialogText = "To use this feature, you must link your burrow to Facebook.\nLink to Facebook?";
            popUp.subscribeToButtonRelease(this, "No", ConfirmDesireToLinkForBirthNo);
            popUp.subscribeToButtonRelease(this, "Yes", ConfirmDesireToLinkForBirthYes);
            popUp.isSequential = false;
            HUDManager.instance.ShowPopup("YesNo_Dialog");
        }
    }

    private void ConfirmDesireToLinkForBirthYes() {
        Debug.Log("ConfirmDesireToLinkForBirthYes: Want to link");
        LinkAccount();
    }

    private void ConfirmDesireToLinkForBirthNo() {
        Debug.Log("ConfirmDesireToLinkForBirthNo: Don't want to link");
        _birthAnnoucementBreedSpeciesDef = null;
        _birthAnnoucementItemDef = null;
    }

    /// <summary>
    /// Posts the birth announcement image using Facebook API
    /// </summary>
    private void PostBirthAnnoucementThroughAPI() {
        String userId = FB.UserId;
        // The user is checked again just before posting; a mismatch shows the logged-out notice
        // and logs out.
        if (UserControl.VerifySocialAccount("fb", userId)) {
            // Both defs are needed to build the image URL; without them nothing is posted.
            if (_birthAnnoucementItemDef == null || _birthAnnoucementBreedSpeciesDef == null) {
                Debug.LogError("**** ONE OF THE ANNOUNCEMENT DEFS IS NULL SO QUITTING!");
                return;
            }

            WWWForm parms = new WWWForm();
            // The image is given to me/photos as a url field rather than uploaded as bytes.
            parms.AddField("url", GetBirthAnnouncementURL(_birthAnnoucementBreedSpeciesDef, _birthAnnoucementItemDef));
            FB.API("me/photos", HttpMethod.POST, PostBirthAnoucementFeedCallback, parms);
        } else {
            SocialControl.HideLoadingPopup();
            Debug.LogError("** Not signed in with the FB user this burrow is tied to so can't post birth announcement...");
            Popup_Notice_LogOut popUp = ((Popup_Notice_LogOut)HUDManager.instance.GetPopupPrefabWithName("MM_Notice_LogOut"));
            popUp.socialAccountType = "fb";
            HUDManager.instance.ShowPopup("MM_Notice_LogOut");
            Logout();
        }
    }

    /// <summary>
    /// CALLBACK for the post birth announcement method
    /// </summary>
    /// <param name="result"></param>
    private void PostBirthAnoucementFeedCallback(FBResult result) {
        Debug.Log("*** birth announcement: " + result.Text);
        SocialControl.HideLoadingPopup();

        // Missing reply text counts as a failure, just as an error does.
        if (!string.IsNullOrEmpty(result.Error) || string.IsNullOrEmpty(result.Text)) {
            SocialControl.ShowWarningPopup("Your post could not be confirmed. Please try again later.");
        } else {
            Dictionary<string, object> resultDict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(result.Text);
            if (resultDict.ContainsKey("cancelled") && (bool)resultDict["cancelled"]) {
                //return because they cancelled
                Debug.Log("** do nothing because they cancelled");
            } else {
                Popup_OK_Dialog okPopUp = ((Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("OK_Dialog"));
                okPopUp.UpdateTitle("Bundle of Joy");
                okPopUp.dialogText = "Success! You shared your birth announcement!";
                okPopUp.okReleasedCallBack = null;
                HUDManager.instance.ShowPopup("OK_Dialog");

                Popup_Bunny_Birth birthPop = ((Popup_Bunny_Birth)HUDManager.instance.GetPopupPrefabWithName("Bunny_Birth"));
                // Must run before the fields are nulled below, since it receives the stored
                // species def.
                birthPop.OnSuccessfulPost(_birthAnnoucementBreedSpeciesDef);
            }
        }

        // Cleared on every outcome, so a later post starts with no leftover defs.
        _birthAnnoucementBreedSpeciesDef = null;
        _birthAnnoucementItemDef = null;
    }

    private string GetBirthAnnouncementURL(BreedSpeciesDef speciesDef, InventoryItemDef itemDef) {
        string speciesName = speciesDef.storeName;
        // Only the first word of the store name is used: "Holland Lop" with bunnyColorID 3 gives
        // birthAnnouncements/Holland_03.jpg?5 under ConfControl.assetURL. The "_0" is fixed text,
        // so colour 12 gives Holland_012.jpg.
        if (speciesName.Contains(" ")) {
            speciesName = speciesName.Substring(0, speciesName.IndexOf(" "));
        }
        string imageURL = ConfControl.assetURL + "birthAnnouncements/" + speciesName + "_0" + itemDef.bunnyColorID + ".jpg?5";
        return imageURL;
    }
    #endregion BIRTH ANNOUCEMENT

    #region SCREENSHOT

    /// <summary>
    /// flow:
    /// 1. check to see if user is logged in
    /// 2. check to see if burrow is linked
    /// 3. ask if the user would like to link the account
    /// 4. share the screenshot with FB
    /// </summary>
    public void PostDenScreenshot(Texture2D screenshot) {
        Debug.Log("*|-* FB.CONTROL PostDenScreenshot");
        SocialControl.ShowLoadingPopup();
        if (screenshot == null) {
            Debug.LogError("*** screenshot is null. Huh what/?!");
            return;
        }
        // Stored so that a login wait can resume PostDenScreenshotInternal, which takes no
        // arguments.
        _denScreenshot = screenshot;
        PostDenScreenshotInternal();
    }

    private void PostDenScreenshotInternal() {
        // Guards the resumed call: if the screenshot was cleared meanwhile, the loader is hidden
        // and nothing is posted.
        if (_denScreenshot == null) {
            Debug.LogWarning("SCREEN SHOT URL NULL OR EMPTY");
            SocialControl.HideLoadingPopup();
            return;
        }

        SocialAccount fbAccount = UserControl.GetSocialAccountByType("fb");
        if (fbAccount != null) {
            Debug.Log("** linked...");
            if (FB.IsLoggedIn) {
                Debug.Log("** logged in");
                if (UserControl.VerifySocialAccount("fb", FB.UserId)) {
                    Debug.Log("** logged in with correct user that this burrow is tied to so post den screenshot!");
                    PostDenScreenshotThroughAPI();
                } else {
                    Debug.Log("** Not signed in with the FB user this burrow is tied to, so can't post den screenshot");
                    SocialControl.HideLoadingPopup();
                    Popup_Notice_LogOut popUp = ((Popup_Notice_LogOut)HUDManager.instance.GetPopupPrefabWithName("MM_Notice_LogOut"));
                    popUp.socialAccountType = "fb";
                    HUDManager.instance.ShowPopup("MM_Notice_LogOut");
                    Logout();
                    _denScreenshot = null;
                }
            } else {
                Debug.Log("** not logged in");
                SubscribeWaitForLogin(PostDenScreenshotInternal);
                Login();
            }
        } else {
            Debug.Log("** account not linked");
            SocialControl.HideLoadingPopup();
            Popup_YesNo_Dialog popUp = ((Popup_YesNo_Dialog)HUDManager.instance.GetPopupPrefabWithName("YesNo_Dialog"));
            popUp.dialogText = "To use this feature, you must link your burrow to Facebook.\nLink to Facebook?";
            popUp.subscribeToButtonRelease(this, "No", ConfirmDesireToLinkForDenScreenshotNo);
            popUp.subscribeToButtonRelease(this, "Yes", ConfirmDesireToLinkForDenScreenshotYes);
            popUp.isSequential = false;
            HUDManager.instance.ShowPopup("YesNo_Dialog");
        }
    }

    private void ConfirmDesireToLinkForDenScreenshotYes() {
        Debug.Log("ConfirmDesireToLinkForDenScreenshotYes: Want to link");
        LinkAccount();
    }

    private void ConfirmDesireToLinkForDenScreenshotNo() {
        Debug.Log("ConfirmDesireToLinkForDenScreenshotNo: Don't want to link");
        // Refusing to link also drops the stored screenshot.
        DidNotPostScreenshot();
        _denScreenshot = null;
    }

    /// <summary>
    /// Posts the den screenshot using Facebook API
    /// </summary>
    private void PostDenScreenshotThroughAPI() {
        String userId = FB.UserId;
        if (UserControl.VerifySocialAccount("fb", userId)) {
            if (_denScreenshot == null) {
                Debug.LogError("**** SCREENSHOT IS NULL SO QUITTING!");
                return;
            }

            WWWForm parms = new WWWForm();
            Debug.Log("encoding image");
            // The texture is encoded to PNG only now, after the user and screenshot checks have
            // passed.
            byte[] imageFile = _denScreenshot.EncodeToPNG();
            Debug.Log("done encoding image");
            // The name includes Time.time, the seconds since startup; for example, 12.5 gives a
            // name ending _12.5.png.
            string imageFileName = "MyTunnelTownBurrow_" + Time.time + ".png";
            parms.AddBinaryData("image", imageFile, imageFileName);

            FB.API("me/photos", HttpMethod.POST, PostScreenshotCallback, parms);
        } else {
            SocialControl.HideLoadingPopup();
            Debug.LogError("** Not signed in with the FB user this burrow is tied to so can't post den screenshot...");
            Popup_Notice_LogOut popUp = ((Popup_Notice_LogOut)HUDManager.instance.GetPopupPrefabWithName("MM_Notice_LogOut"));
            popUp.socialAccountType = "fb";
            HUDManager.instance.ShowPopup("MM_Notice_LogOut");
            Logout();
            DidNotPostScreenshot();
            _denScreenshot = null;
        }
    }

    /// <summary>
    /// CALLBACK for the post den screenshot method
    /// </summary>
    /// <param name="result"></param>
    private void PostScreenshotCallback(FBResult result) {
        Debug.Log("*** den screenshot callback: " + result.Text);
        SocialControl.HideLoadingPopup();

        if (!string.IsNullOrEmpty(result.Error) || string.IsNullOrEmpty(result.Text)) {
            // An error or empty reply text shows the warning, with DidNotPostScreenshot run when
            // it is dismissed.
            SocialControl.ShowWarningPopup("Your post could not be confirmed. Please try again later.", DidNotPostScreenshot);
        } else {
            Dictionary<string, object> resultDict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(result.Text);
            // A true "cancelled" flag takes the no-post path without any popup.
            if (resultDict.ContainsKey("cancelled") && (bool)resultDict["cancelled"]) {
                //return because they cancelled
                Debug.Log("** do nothing because they cancelled");
                DidNotPostScreenshot();
            } else {
                PostScreenshotSuccess();
            }
        }
        // Cleared on every outcome, so the next post must supply a new screenshot.
        _denScreenshot = null;
    }

    private void PostScreenshotSuccess() {
        Popup_OK_Dialog okPopUp = ((Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("OK_Dialog"));
        okPopUp.UpdateTitle("Burrow of Joy");
        okPopUp.dialogText = "Success! You shared your burrow!";
        // Tapping OK tells the screenshot popup that the post succeeded.
        okPopUp.okReleasedCallBack = PostScreenshotSuccessOkTapped;
        HUDManager.instance.ShowPopup("OK_Dialog");
    }

    private void PostScreenshotSuccessOkTapped() {
        Popup_Screenshot screenshotPopUp = ((Popup_Screenshot)HUDManager.instance.GetPopupPrefabWithName("Screenshot"));
        screenshotPopUp.OnSuccessfulPost();
    }

    private void DidNotPostScreenshot() {
        
    }
    #endregion SCREENSHOT
}
