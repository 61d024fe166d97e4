using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Chooses the first screen after launch: straight into the game for a single save, a buddy visit
/// or a return home, otherwise the menu or the new-user popup.
/// </summary>
public class MainMenuSceneControl : BaseSceneControl
{
	public bool debugAtLeastOneSaveFileExists = false;

	private GameObject groupMainMenuButtons;
	private HUD_MainMenu_Buttons mainMenuButtons;

	public GlobalStateSaveData shownUserSaveFile;
	
	public string newUserCachedUserAlias = string.Empty;
	
	protected override void Start ()
	{
		base.Start ();
	
		InitScene ();
	}

	
	public override void InitScene ()
	{
		base.InitScene ();
		
		// this probably isn't needed since main menu is still worthy of being 60fps
		// but seemed like a nice enough place to reset it since Core scene will only
		// ever be loaded once per app launch, and it probably doesn't matter to worry
		// about failing to reset it to 60fps if the user killed the app by exiting during
		// replay mode
		Application.targetFrameRate = 60;
		
		GlobalStateSaveData currentLoadedData = MonoSingletonNoCreate<SaveLoadManager>.instance.getSaveDataOfLastPlayedUser ();
		
		// No save on disk is checked first, so every later branch may assume a loaded save exists.
		if (currentLoadedData == null)
		{
			Debug.LogWarning("*** no save files on disk: First launch of app or user deleted all save files");
			SetupMainMenu (currentLoadedData);
			SceneControl.SetSceneState(_scene, TTSceneState.InitFinished);
		}
		else if (UserControl.IsVisitingBuddy == true)
		{
			Debug.LogWarning("*** going to VISIT BUDDY alias=" + UserControl.socialAccountOfPlayerBeingVisited.userName);
			// user set for visiting buddy scene is already setup when going to a buddy, so no need to change it
			SceneControl.SetSceneState(_scene, TTSceneState.InitFinished);
			LoadMainScene();
		}
		else if (SceneControl.isGoingToMainMenuToSwitchUsers == true)
		{
			Debug.LogWarning("*** going to main menu to switch users");
			// reset the switch users flag
			SceneControl.isGoingToMainMenuToSwitchUsers = false;
			
			// show the switch users popup so the user can see all their save files
			Popup_Switch_Accounts prefab = (Popup_Switch_Accounts)HUDManager.instance.GetPopupPrefabWithName("MM_Switch_User");
			HUDManager.instance.ShowPopup("MM_Switch_User");

			SceneControl.SetSceneState(_scene, TTSceneState.InitFinished);
		}
		else if ( string.IsNullOrEmpty(UserControl.bvIdOfUserWhoIsVisitingBuddy) == false)
		{
			// shouldn't even read this here..  but just to be safe we do.
			// don't want to clear this data until after we check
			GlobalStateSaveData saveLoaded = MonoSingletonNoCreate<SaveLoadManager>.instance.getSavedDataFileIfExistsAndIsValid(UserControl.bvIdOfUserWhoIsVisitingBuddy);

			// Cleared right after the read and before either branch, so a missing save cannot send
			// later launches down this branch again.
			UserControl.bvIdOfUserWhoIsVisitingBuddy = string.Empty;
			if (saveLoaded != null)
			{
				UserControl.SetCurrentUserDataFromSaveFile(saveLoaded);
				Debug.LogWarning("*** Was visiting buddy but now going home to alias=" + UserControl.saveAliasOfCurrentPlayer);

				SceneControl.SetSceneState(_scene, TTSceneState.InitFinished);
				LoadMainScene();
			}
			else
			{
				Debug.LogWarning("*** was visiting buddy and going back to own den but my save file is invalid or missing... should never happen");
				// currentLoadedData is non-null here, so the menu shows that save rather than the
				// first-play popup.
				SetupMainMenu (currentLoadedData);
				SceneControl.SetSceneState(_scene, TTSceneState.InitFinished);
			}
		}
		else if (MonoSingletonNoCreate<SaveLoadManager> .instance.getNumberOfSaveFiles() == 1)
		{
			Debug.LogWarning("*** only one save file on disk, fresh launched app, so go into the save file");
			// set the data as if the user just chose it by tapping it
			UserControl.SetCurrentUserDataFromSaveFile (currentLoadedData);
			SceneControl.SetSceneState(_scene, TTSceneState.InitFinished);
			LoadMainScene ();
		}
		else
		{
			Debug.LogWarning("*** save files on disk: fresh launched app, go to menu");
			SetupMainMenu (currentLoadedData);
			SceneControl.SetSceneState(_scene, TTSceneState.InitFinished);
		}
		
		// Cleared on every path, including the ones that already started loading the main scene.
		if (SceneControl.reloadingToLoadStateFromServer == true)
		{
			// must be first thing set to false before user gets back into app
			SceneControl.reloadingToLoadStateFromServer = false;
		}
	}

	public void SetupMainMenu(GlobalStateSaveData saveFile)
	{
		groupMainMenuButtons = HUDManager.instance.GetSceneItemPrefabWithName ("MainMenuButtons");
		mainMenuButtons = groupMainMenuButtons.GetComponent<HUD_MainMenu_Buttons> ();
		
		MonoSingletonNoCreate<SplashScreen> .instance.Show(false);
		
		SetShownUserDetails(saveFile);
	}

	/// <summary>
	/// A null save opens the first-play popup; otherwise the menu shows the save's alias, cut to 18
	/// characters.
	/// </summary>
	public void SetShownUserDetails(GlobalStateSaveData saveFile)
	{
		if (saveFile == null)
		{
			Debug.Log("*** first time user");
			shownUserSaveFile = null;
			Popup_New_User prefab = (Popup_New_User)HUDManager.instance.GetPopupPrefabWithName("MM_New_User_First_Start");
			prefab.isFirstPlay = true;
			HUDManager.instance.ShowPopup("MM_New_User_First_Start");
		}
		else
		{
			shownUserSaveFile = saveFile;
			Debug.Log("*** SETTING MAIN MENU RECENT ACCOUNT ALIAS=" + saveFile.globalState.saveAlias);
			
			mainMenuButtons.labelUser.text = SocialControl.GetAdjustedSocialAlias(saveFile .globalState .saveAlias, 18);
			
			// enable it here... because it's basically supposed to be the splash image
			// but it's actually the front of the main menu...
			// so enable it
			groupMainMenuButtons.SetActive(true);
		}
	}
	
	public void LoadMainSceneFromAlreadyExistingAccount()
	{
		Popup_Switch_Accounts prefab = (Popup_Switch_Accounts)HUDManager.instance.GetPopupPrefabWithName("MM_Switch_User");
		prefab.InstantHide();
		
		Popup_Existing_User anotherPrefab = (Popup_Existing_User)HUDManager.instance.GetPopupPrefabWithName("MM_Existing_User");
		anotherPrefab.InstantHide();
		
		LoadMainScene();
	}
	
	/// <summary>
	/// Hides any shown popup whose name starts with "MM_" and waits 0.3 s for it to go before
	/// loading; with none shown the delay stays 0.
	/// </summary>
	public void LoadMainScene()
	{
		float aDelay = 0.0f;
		// groupMainMenuButtons is only set by SetupMainMenu, so on direct-entry paths there are no
		// menu popups to hide.
		if (groupMainMenuButtons != null)
		{
			foreach (HUDPopupItem popupItem in HUDManager.instance.popupList)
			{
				if (popupItem.name.StartsWith("MM_"))
				{
					Popup castedPopup = (Popup)popupItem.popupPrefab;
					if (castedPopup.shown)
					{
						castedPopup.InstantHide();
						aDelay = 0.3f;
					}
				}
			}
			
			groupMainMenuButtons.SetActive(false);
		}
		
		MonoSingletonNoCreate<SplashScreen> .instance.Show(true);

		StartCoroutine(LoadMainSceneWithDelay(aDelay));
	}
	
	/// <summary>
	/// Counts the delay down by frame time, so 0.3 s at 60 fps is about 18 frames; a delay of 0
	/// loads on the first call.
	/// </summary>
	private IEnumerator LoadMainSceneWithDelay(float inDelay)
	{
		while (inDelay > 0.0f)
		{
			inDelay -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		// Loaded async so SceneLoadingControl can drive the splash progress bar.
		SceneControl.LoadScene(TTScene.Main, false, true);
	}
	
	public void ShowNeedInternetToPlayFirstSessionPopup()
	{
		Popup_OK_Dialog prefab = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("OK_Dialog");
		prefab.titleLabel.text = "Internet Required";
		prefab.dialogText = "You need Internet to create a new player.  Please connect your device to the Internet and try again.";
		prefab.SetButtonText("OK");
		prefab.isSequential = false;
		prefab.closeOnOkReleased = true;
		prefab.okReleasedCallBack = OnNeedInternetFirstLaunchOkTapped;
		HUDManager.instance.ShowPopup("OK_Dialog");
	}
	
	private void OnNeedInternetFirstLaunchOkTapped()
	{
		InternetConnectionControl.reevaluateConnection(true);
	}
	
	private void OnNeedInternetFirstLaunchRetryTapped()
	{
		StartCoroutine(stuckOnNoInternetFirstLaunch());
	}
	
	/// <summary>
	/// Waits 2 s behind a loading popup, then retries with the cached alias or shows the internet
	/// popup again, repeating until a connection appears.
	/// </summary>
	private IEnumerator stuckOnNoInternetFirstLaunch()
	{
		if (ConfControl.environment != "prod")
		{
			MonoSingletonNoCreate<SplashScreen> .instance.SetText("stuckOnNoInternetFirstLaunch() !");
		}
		SocialControl.ShowLoadingPopup();
		
		// wait to give time for the SplashScreen to show, even though i moved the
		// initial check for user confirmation to before it calls RetryTapped
		yield return new WaitForSeconds(2.0f);
		
		SocialControl.HideLoadingPopup();
		
		if (InternetConnectionControl.reevaluateConnection(true))
		{
			Debug.Log("has internet so try to play first time...");
			SetUserDataAndLoadMainScene(newUserCachedUserAlias);
			// Cleared only after a successful start, so a failed retry keeps the alias for the
			// next try.
			newUserCachedUserAlias = string.Empty;
		}
		else
		{
			Debug.Log("still no internet so tell user to try again");
			ShowNeedInternetToPlayFirstSessionPopup();
		}
	}

	/// <summary>
	/// Starts a new player from scratch: all user data is wiped before the alias is set.
	/// </summary>
	public void SetUserDataAndLoadMainScene(string saveAlias)
	{
		UserControl.ClearAllUserData();
		UserControl.saveAliasOfCurrentPlayer = saveAlias;
		
		// the social id should be empty on first play of what becomes a social account
		UserControl.socialIdOfCurrentPlayer = string.Empty;
		
		UserControl.socialAccountTypeOfCurrentPlayer = "lu";
		LoadMainScene();
	}
}
