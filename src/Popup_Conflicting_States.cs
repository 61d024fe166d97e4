/*
 * Lets the player pick one of two saved states. Any button first hides the popup. "Select:State1"
 * then calls chooseLocalCallback and "Select:State2" calls chooseServerCallback, and UpdateUI
 * leaves the state labels untouched.
 */
using UnityEngine;

public class Popup_Conflicting_States : Popup 
{
	public Button buttonState1;
	public Button buttonState2;
	public exSpriteFont labelState1Date;
	public exSpriteFont labelState1Level;
	public exSpriteFont labelState1BunnyCount;
	public exSpriteFont labelState2Date;
	public exSpriteFont labelState2Level;
	public exSpriteFont labelState2BunnyCount;
	
	public System.Action chooseLocalCallback;
	public System.Action chooseServerCallback;
		
	public override void Start()
	{
		base.Start();		
	}
	
	public override void Show() 
	{
		base.Show();		
		UpdateUI();
	}
	
	public override void ButtonRelease(string inAction)
	{
		Hide();

		switch(inAction)
		{
		case "Select:State1":
			// A null callback is skipped, so an unassigned choice just closes the popup.
			if(chooseLocalCallback != null) {
				chooseLocalCallback();
			}
			
			break;
		case "Select:State2":
			if(chooseServerCallback != null) {
				chooseServerCallback();
			}

			break;
		}

		// The base handler runs for every action, after any callback.
		base.ButtonRelease(inAction);
	}
	
	public override void UpdateUI()
	{
	}
}
