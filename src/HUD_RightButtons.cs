/*
 * Right HUD button group: food, bunny, dig and decorate. Init adds all four to the shared list,
 * and SetEnable enables or disables each one.
 */
using UnityEngine;

public class HUD_RightButtons : HUD_Buttons{			
	public Button foodBtn;
	public Button bunnyBtn;
	public Button digBtn;
	public Button decorateBtn;	

	override public void Init(){
		base._buttons.Add(foodBtn);
		base._buttons.Add(bunnyBtn);
		base._buttons.Add(digBtn);
		_buttons.Add(decorateBtn);	
	}
	
	/// <summary>
	/// All flags default to false, so any button left out ends up disabled.
	/// </summary>
	public void SetEnable(bool foodBtnEnable = false, bool bunnyBtnEnable = false, bool digBtnEnable = false, bool furnitureBtnEnable = false, bool decorateBtnEnable = false){
		if (foodBtnEnable){
			foodBtn.Enable(false);
		}else{
			foodBtn.Disable(false);
		}
		
		if (bunnyBtnEnable){
			bunnyBtn.Enable(false);
		}else{
			bunnyBtn.Disable(false);
		}
		
		if (digBtnEnable){
			digBtn.Enable(false);
		}else{
			digBtn.Disable(false);
		}
		
		if (decorateBtnEnable){
			decorateBtn.Enable(false);
		}else{
			decorateBtn.Disable(false);
		}
	}
}
