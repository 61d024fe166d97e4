/*
 * Prompts the player to share stars. Its FriendList button opens the buddy list when a server call
 * can be tried, first instantly hiding the quest log and bug log if either is up. With no
 * connection it opens the offline buddy list instead.
 */
using UnityEngine;
using GoogleAnalyticsV2;

public class Popup_Star_Gift_To_Share : Popup {
	
	public exSpriteFont labelDescription;

	//***

	public override void Start() {
		base.Start();
	}
	
	public override void Show() {
		base.Show();
		UpdateUI();
	}

	//***

	public override void ButtonRelease(string inAction) {
		switch(inAction) {
			case "FriendList":
				if(InternetConnectionControl.canAttemptVolatileServerCall()) {
					if(HUDManager.instance.GetPopupPrefabWithName("Quest_Log").shown) {
						HUDManager.instance.GetPopupPrefabWithName("Quest_Log").InstantHide();
					}
					if(HUDManager.instance.GetPopupPrefabWithName("Bug_Log").shown) {
						HUDManager.instance.GetPopupPrefabWithName("Bug_Log").InstantHide();
					}

					// Skipped when the buddy list is already shown, so it is not opened a second
					// time.
					if(!HUDManager.instance.GetPopupPrefabWithName("Buddy_List").shown) {
						HUDManager.instance.ShowPopup("Buddy_List", false, false);
					}
				}
				else {
					HUDManager.instance.ShowPopup("Buddy_List_Offline", false, false);
				}
				break;
		}
		
		base.ButtonRelease(inAction);
	}
	
	public override void UpdateUI () {

	}
}
