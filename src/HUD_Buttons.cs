/*
 * Base popup for the HUD button groups. Subclasses fill _buttons in Init for setVisibleAll to use.
 * Showing or exiting the popup switches on or off the arrows of the bug log and quest log popups,
 * which are fetched by name from HUDManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUD_Buttons : Popup{	
	protected List<Button> _buttons = new List<Button>();
	
	override public void Init(){}
	
	override public void Show(){
		base.Show();
		//if clearing check if there are any new bugs... if there are flash if you are on the main screen.
		Popup_Bugs bugLog = (Popup_Bugs)HUDManager.instance.GetPopupPrefabWithName("Bug_Log");
		// Each arrow is switched only if it exists; the popups themselves are cast without a
		// check.
		if(bugLog.arrow != null)
			bugLog.arrow.gameObject.SetActiveRecursively(true);
		Popup_Quest_Items questLog = (Popup_Quest_Items)HUDManager.instance.GetPopupPrefabWithName("Quest_Log");
		if(questLog.arrow != null)
			questLog.arrow.gameObject.SetActiveRecursively(true);
	}
	
	override public void Exit_Popup(){
		Popup_Bugs bugLog = (Popup_Bugs)HUDManager.instance.GetPopupPrefabWithName("Bug_Log");
		if(bugLog.arrow != null)
			bugLog.arrow.gameObject.SetActiveRecursively(false);
		Popup_Quest_Items questLog = (Popup_Quest_Items)HUDManager.instance.GetPopupPrefabWithName("Quest_Log");
		if(questLog.arrow != null)
			questLog.arrow.gameObject.SetActiveRecursively(false);
	}
	
	public void setVisibleAll(bool visible){
		foreach(Button btn in _buttons){
			btn.setVisible(visible);
		}
	}
	
	public void setEnableAll(bool enable){
		// Drives both HUD button groups through HUDManager, not only this instance, and passes the
		// same flag for every button.
		HUDManager.instance.leftButtons.SetEnable(enable,enable,enable,enable);
		HUDManager.instance.rightButtons.SetEnable(enable,enable,enable,enable,enable);
	}
	
}
