/*
 * Handles the main menu buttons. SwitchUser shows the account switch popup and hides this menu.
 * Play loads the shown save file's user data, when there is one, and then starts the main scene.
 */
using UnityEngine;

public class HUD_MainMenu_Buttons : ButtonResponder
{
	public exSpriteFont labelUser;

	override public void ButtonRelease(string inAction)
	{				
		switch (inAction)
		{
			case "SwitchUser":				
				Popup_Switch_Accounts p = (Popup_Switch_Accounts)HUDManager.instance.GetPopupPrefabWithName("MM_Switch_User");
				HUDManager.instance.ShowPopup("MM_Switch_User", false, true);
				gameObject.SetActive(false);
				break;
				
			case "Play":
				MainMenuSceneControl scene = (MainMenuSceneControl)SceneControl.GetSceneControl(TTScene.MainMenu);

				// A missing save file is only logged; the main scene still loads with whatever
				// user data was current.
				if (scene.shownUserSaveFile == null)
				{
					Debug.LogError("*** null save file and user pressed play. This shouldn't be possible");
				}
				else
				{
					UserControl.SetCurrentUserDataFromSaveFile(scene.shownUserSaveFile);
				}				
				Debug.LogWarning("**** Playing with saveAlias=" + UserControl.saveAliasOfCurrentPlayer + " socialId=" + UserControl.socialIdOfCurrentPlayer + " bvId=" + UserControl.bvIdOfCurrentPlayer);
								
				scene.LoadMainScene();				
				break;
		}
	}
}
