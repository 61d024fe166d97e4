/*
 * Popup with no content of its own that calls Show from Start, so it appears as soon as it starts;
 * every other override defers to the base class.
 */
using UnityEngine;

public class Popup_Feedback : Popup 
{
	public override void Start()
	{
		base.Start();
		
		Show();
	}
	
	public override void Show() 
	{
		base.Show();
		
		UpdateUI();
	}
	
	public override void ButtonRelease(string inAction)
	{
		base.ButtonRelease(inAction);
	}
	
	public override void UpdateUI()
	{
	}
	
	public override void Exit_Popup()
	{
		base.Exit_Popup();
	}
}
