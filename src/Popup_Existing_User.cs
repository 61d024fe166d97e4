/*
 * Offers to load an existing account. The "GameCenter" button passes "gc" and the "Facebook"
 * button passes "fb" to SocialControl.LoadAlreadyExisting before the base handling runs. UpdateUI
 * shows exactly one of the two Game Center icons, chosen by useGC7Icon.
 */
using UnityEngine;

public class Popup_Existing_User : SocialPopup_Base 
{
	
	public bool debugFBLoggedIn = false;
	public bool debugGCLoggedIn = false;
	public bool debugFBIsValidAccount = false;
	public bool debugGCIsValidAccount = false;
	
	public GameObject iconGC;
	public GameObject iconGCOld;
		
	public override void Show() 
	{
		base.Show();
		UpdateUI();
	}
	
	public override void Hide()	
	{
		base.Hide();
	}
	
	public override void UpdateUI()
	{
		iconGC.SetActiveRecursively(GameCenterControl.instance.useGC7Icon);
		iconGCOld.SetActiveRecursively(!GameCenterControl.instance.useGC7Icon);
	}
	
	public override void ButtonRelease(string inAction)
	{
		switch(inAction)
		{
		case "GameCenter":
			SocialControl.LoadAlreadyExisting("gc");
			break;
		case "Facebook":
			SocialControl.LoadAlreadyExisting("fb");
			break;
		}
		
		base.ButtonRelease(inAction);
	}

	public override void Exit_Popup()	
	{
		base.Exit_Popup();     
	}
}
