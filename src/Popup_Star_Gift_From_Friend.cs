/*
 * Shows a friend's star-gift message in a word-wrapped label and resizes the popup to fit it. The
 * FriendList button closes it and opens the online or offline buddy list, depending on whether a
 * server call can be tried.
 */
using UnityEngine;
using GoogleAnalyticsV2;

public class Popup_Star_Gift_From_Friend : Popup {
	
	public exSprite iconUserImage;
	public exSpriteFont labelDialogText;
	
	public string dialogText = string.Empty;
	
	public override void Start() {
		Show();
		base.Start();
	}
	
	public override void Show() {
		base.Show();
		UpdateUI();
	}
	
	public override void ButtonRelease(string inAction) {
		switch(inAction) {
			case "FriendList":
				Hide();
				if(InternetConnectionControl.canAttemptVolatileServerCall()) {
					HUDManager.instance.ShowPopup("Buddy_List", false, false);
				}
				else {
					HUDManager.instance.ShowPopup("Buddy_List_Offline", false, false);
				}
				break;
		}
		
		base.ButtonRelease(inAction);
	}

	public override void UpdateUI () {
		// Wraps at 600 units, and the resize runs afterwards so the popup matches the final
		// wrapped text; dialogText must be set before Show.
		labelDialogText.text = WordWrap.WrapText(dialogText, labelDialogText, 600);
		gameObject.GetComponent<ResizeToLabel>().UpdateSize();
	}
}
