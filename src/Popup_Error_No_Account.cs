/*
 * Shows the name of the current Facebook or Game Center profile and requests its profile picture.
 * spriteUserIcon is revealed only when a non-null texture arrives. Unlike the confirm popup, the
 * name comes straight from the social control's profile, not from socialAccountAlias.
 */
using UnityEngine;

public class Popup_Error_No_Account : SocialPopup_Base 
{	
	public exSprite spriteUserIcon;
	public exSpriteFont labelUserName;
	
	public override void Show() 
	{
		base.Show();
		UpdateUI();
	}
		
	public override void UpdateUI()
	{
		// Any other account type leaves the label unchanged and requests no image.
		if(socialAccountType == "fb") 
		{
			labelUserName.text = SocialControl.GetAdjustedSocialAlias(FacebookControl.instance.profile.name);
			string profileImageAccountId = getFaceBookSocialId();
			// No request is made for an empty id, so the icon stays in its prior state.
			if(!string.IsNullOrEmpty(profileImageAccountId))
			{
				FacebookControl.instance.GetSocialAccountProfileImage(GotFacebookProfileImage, profileImageAccountId);
			}
		}
		else if(socialAccountType == "gc")
		{
			labelUserName.text = SocialControl.GetAdjustedSocialAlias(GameCenterControl.instance.profile.name);
			string profileImageAccountId = getGameCenterSocialId();
			if(!string.IsNullOrEmpty(profileImageAccountId))
			{
				GameCenterControl.instance.GetSocialAccountProfileImage(GotGameCenterProfileImage, profileImageAccountId);
			}
		}
	}
	
	 void GotFacebookProfileImage(Texture2D texture = null)	
	{
		// A null texture is ignored, leaving the icon as it was.
		if(texture != null)
		{
			spriteUserIcon.gameObject.renderer.material.mainTexture = texture;
			spriteUserIcon.gameObject.SetActive(true);
		}
	}
	
	void GotGameCenterProfileImage(Texture2D texture = null)	
	{
		if(texture != null)
		{
			spriteUserIcon.gameObject.renderer.material.mainTexture = texture;
			spriteUserIcon.gameObject.SetActive(true);
		}
	}
	
	public override void Hide()	
	{
		base.Hide();
	}
	
	public override void ButtonRelease(string inAction)	
	{
		base.ButtonRelease(inAction);
	}
	
	public void listenForClose()	
	{		
	}
	
	public override void Exit_Popup()	
	{
		base.Exit_Popup();            
	}
}
