/*
 * A notice telling the player to log out of a social account on the device; its message and icon
 * are chosen by socialAccountType.
 */
using UnityEngine;

public class Popup_Notice_LogOut : SocialPopup_Base
{
	public exSprite iconGC7;
	public exSprite iconGC6;
	public exSprite iconFB;

	public exSpriteFont labelMessage;
	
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
		switch (socialAccountType)
		{
			case "fb":
				labelMessage.text = "Log out of Facebook\n on your Device";
				iconGC7.gameObject.SetActive(false);
				iconGC6.gameObject.SetActive(false);
				iconFB.gameObject.SetActive(true);
				break;
			
			case "gc":
				labelMessage.text = "Log out of GameCenter\n on your Device";
				// For GameCenter exactly one of the two GameCenter icons is shown, chosen by
				// useGC7Icon. Any other account type leaves the label and icons unchanged.
				iconGC7.gameObject.SetActive(MonoSingletonNoCreate<GameCenterControl>.instance.useGC7Icon);
				iconGC6.gameObject.SetActive(!MonoSingletonNoCreate<GameCenterControl>.instance.useGC7Icon);
				iconFB.gameObject.SetActive(false);
				break;
		}
	}
}
