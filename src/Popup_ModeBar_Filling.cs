/*
 * Puts the zone into fill interaction mode while this popup is shown and returns it to normal mode
 * when the popup exits; its Close button plays a slide sound and hides it.
 */
using UnityEngine;

public class Popup_ModeBar_Filling : Popup
{
	public override void UpdateUI()
	{
		
	}
	
	public override void Show()
	{
		isDrilldown = true;
		
		base.Show();
		
		Zone.instance.SetInteractMode(InteractMode.Fill);
		
		UpdateUI();
	}
	
	public override void ButtonRelease(string inAction)
	{
		
		switch (inAction)
		{
			case "Close":
				AudioManager.PlaySound("Button Slide 2");
				Hide();
				break;
		}

		base.ButtonRelease(inAction);
	}
	
	public override void Exit_Popup()
	{
		base.Exit_Popup();
		Zone.instance.SetInteractMode(InteractMode.Normal);
	}
}
