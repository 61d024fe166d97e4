/*
 * Left HUD button group: quest log, shop, bug log and buddy list. Init adds the four buttons to
 * the shared list and subscribes to internet state changes. SetEnable switches each button on or
 * off.
 */
using UnityEngine;

public class HUD_LeftButtons : HUD_Buttons{	
	public Button questLogBtn;
	public Button shopBtn;
	public Button bugLogBtn;
	public Button buddyListBtn;
		
	override public void Init(){
		_buttons.Add(questLogBtn);
		_buttons.Add(shopBtn);
		_buttons.Add(bugLogBtn);
		_buttons.Add(buddyListBtn);
		
		delagateInternetStateChange DInternetStateChange = new delagateInternetStateChange(this.internetStateChange);		
		InternetConnectionControl.subscribeToVolatileInternetStateChanges(this, DInternetStateChange);// reqister for internet volatile state changes
	}
		
	private void internetStateChange(bool internetConnectionActive)
	{
	}
	
	/// <summary>
	/// Ignored until the main tutorial is complete.
	/// </summary>
	public void toggleBuddyListBtn(bool active){
		if(MonoSingleton<TutorialManager>.instance.IsMainTutorialCompleted()){
			if (active){
				buddyListBtn.Enable(false);
			}else{
				buddyListBtn.Disable(false);
			}	
		}
	}
	
	/// <summary>
	/// Every parameter defaults to false, so any button left out is disabled. Enabling the quest
	/// button starts the quest log throb only when the button was disabled before. Disabling it
	/// always stops the throb.
	/// </summary>
	public void SetEnable(bool questBtnEnable = false, bool shopBtnEnable = false, bool bugBtnEnable = false, bool buddyBtnEnable = false){
		if (questBtnEnable){
			Popup_Quest_Items questLog = (Popup_Quest_Items)HUDManager.instance.GetPopupPrefabWithName("Quest_Log");
			if(questLogBtn.disabled)
				questLog.EnableThrob();
			questLogBtn.Enable(false);
		}else{	
			Popup_Quest_Items questLog = (Popup_Quest_Items)HUDManager.instance.GetPopupPrefabWithName("Quest_Log");
			questLog.DisableThrob();
			questLogBtn.Disable(false);
		}		
		
		if (shopBtnEnable){
			shopBtn.Enable(false);
		}else{
			shopBtn.Disable(false);
		}
		
		if (bugBtnEnable){
			bugLogBtn.Enable(false);
		}else{
			bugLogBtn.Disable(false);
		}
		
		if (buddyBtnEnable){
			buddyListBtn.Enable(false);
		}else{
			buddyListBtn.Disable(false);
		}
	}
}
