/*
 * Entry in the account-switch list for one saved user. UpdateUI shows the save alias, or a default
 * name, and either the Play or the Delete button depending on the parent popup's edit mode. Play
 * makes this save current and loads the main scene. Delete opens a yes/no dialog with this button
 * as responder and the option "DeleteAccount"; the "YesDeleteAccount" and "NoDeleteAccount" cases
 * handle the answers.
 */
using System;
using UnityEngine;

public class Button_SwitchUserItem : Button_RubberBandBase
{
	/// <summary>
	/// Not serialized, so only code sets it at runtime. UpdateUI and every action read
	/// saveData.globalState without null checks.
	/// </summary>
	[NonSerialized]
	public GlobalStateSaveData saveData;

	public GameObject buttonPlay;

	public GameObject buttonDelete;

	public exSpriteFont labelDescription;

	public Popup_Switch_Accounts parentPopupSwitchAccounts;

	public override void ButtonRelease(string inAction)
	{
		switch (inAction)
		{
		case "Play":
		{
			Popup_Switch_Accounts popup_Switch_Accounts = (Popup_Switch_Accounts)HUDManager.instance.GetPopupPrefabWithName("MM_Switch_User");
			// The switch popup is hidden at once, and the chosen save becomes the current user
			// data before the main scene loads.
			popup_Switch_Accounts.InstantHide();
			UserControl.SetCurrentUserDataFromSaveFile(saveData);
			Debug.LogWarning("**** Play with socialId=" + UserControl.socialIdOfCurrentPlayer + " saveAlias=" + UserControl.saveAliasOfCurrentPlayer);
			MainMenuSceneControl mainMenuSceneControl = (MainMenuSceneControl)SceneControl.GetSceneControl(TTScene.MainMenu);
			mainMenuSceneControl.LoadMainScene();
			break;
		}
		case "Delete":
		{
			string empty = string.Empty;
			// Saves linked to at least one social account get a message saying they are only
			// removed from this device. Saves with none get a warning that deletion is permanent.
			empty = ((saveData.globalState.socialAccounts == null || saveData.globalState.socialAccounts.Count <= 0) ? "This will permanently delete this burrow!\n\nAre you sure you want to remove it?" : "This will remove this burrow from this device.\n\nDon't worry! You can still sign in and play at any time!\n\nAre you sure you want to remove it?");
			Popup_YesNo_Dialog popup_YesNo_Dialog = (Popup_YesNo_Dialog)HUDManager.instance.GetPopupPrefabWithName("YesNo_Dialog");
			popup_YesNo_Dialog.dialogText = empty;
			popup_YesNo_Dialog.yesNoOption = "DeleteAccount";
			popup_YesNo_Dialog.yesNoResponder = this;
			popup_YesNo_Dialog.isSequential = false;
			HUDManager.instance.ShowPopup("YesNo_Dialog", false, true);
			break;
		}
		case "YesDeleteAccount":
		{
			Debug.Log("YesDeleteAccount");
			MonoSingletonNoCreate<SaveLoadManager>.instance.DeleteUserFiles(saveData.globalState.bvId);
			// When the deleted save belongs to the current player, the current user data is
			// cleared as well.
			if (UserControl.bvIdOfCurrentPlayer == saveData.globalState.bvId)
			{
				UserControl.ClearAllUserData();
			}
			Popup_Switch_Accounts popup_Switch_Accounts2 = (Popup_Switch_Accounts)HUDManager.instance.GetPopupPrefabWithName("MM_Switch_User");
			// The button list is rebuilt. When no accounts remain, edit mode is switched off
			// before the popup's UpdateUI, so it returns to normal mode.
			popup_Switch_Accounts2.ClearButtons();
			popup_Switch_Accounts2.RefreshAccountButtons();
			if (popup_Switch_Accounts2.GetAccountCount() <= 0)
			{
				popup_Switch_Accounts2.editMode = false;
			}
			popup_Switch_Accounts2.UpdateUI();
			break;
		}
		// "No" returns before the base release, unlike the other actions.
		case "NoDeleteAccount":
			Debug.Log("NoDeleteAccount");
			return;
		}
		base.ButtonRelease(inAction);
	}

	public override void UpdateUI()
	{
		// A null or empty alias falls back to a default name, and the result is passed with 18 to
		// the social alias adjuster for the label.
		string text = saveData.globalState.saveAlias;
		if (string.IsNullOrEmpty(text))
		{
			text = "Fluffy Bunnyz";
		}
		if (parentPopupSwitchAccounts.editMode)
		{
			buttonDelete.SetActiveRecursively(true);
			buttonPlay.SetActiveRecursively(false);
		}
		else
		{
			buttonPlay.SetActiveRecursively(true);
			buttonDelete.SetActiveRecursively(false);
		}
		labelDescription.text = SocialControl.GetAdjustedSocialAlias(text, 18);
	}
}
