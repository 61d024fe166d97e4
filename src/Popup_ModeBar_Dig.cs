/*
 * Dig mode bar. Until the dig-another-room tutorial is complete, Show opens ModeBar_Digging
 * instead of itself. Close plays a sound, hides the bar and pops one analytics modal. Exit_Popup
 * hides the unreachable dig tiles and returns the zone to Normal interaction.
 */
using UnityEngine;

public class Popup_ModeBar_Dig : Popup {
	
	public Button buttonDig;
	public Button buttonFill;
	
	public override void UpdateUI()
	{	
	}
	
	public override void Show()
	{
		if(!TutorialManager.instance.IsDigAnotherRoomTutorialComplete())
		{
			HUDManager.instance.ShowPopup("ModeBar_Digging", false, false);
		}
		else
		{
			base.Show();
			UpdateUI();
		}
	}	

	
	public override void ButtonRelease( string inAction )
	{
		switch( inAction )
		{
		case ("Close"):
			AudioManager.PlaySound("Button Slide 2");
			Hide();
			AnalyticsControl.popModal();
			break;
		}
		
		base.ButtonRelease( inAction );
	}
	
	public override void Exit_Popup()
	{
		base.Exit_Popup();
		
		Zone.instance.ShowNonReachableDigTiles(false);
		Zone.instance.SetInteractMode(InteractMode.Normal);
	}
}
