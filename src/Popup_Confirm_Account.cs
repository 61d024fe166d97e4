/*
 * Shows a confirmation popup for a Facebook ("fb") or Game Center ("gc") account, with the
 * matching icon, the user name, a profile picture and a prompt chosen by popupType. SetupPopup
 * stores the account type, alias, id, picture and popup type. Show then calls UpdateUI, which
 * reads those values. For loading or linking, UpdateUI takes the id and name from the social
 * control's current profile. For unlinking, it takes them from the account already linked to the
 * user. It then requests that account's profile image. The image comes back through
 * GotFacebookProfileImage or GotGameCenterProfileImage, which swap the default icon for the
 * texture.
 */
using UnityEngine;

public class Popup_Confirm_Account : SocialPopup_Base  
{	
	public exSprite spriteUserIcon;
	public exSprite defaultUserIcon;
	public exSprite iconGC7;
	public exSprite iconGC6;
	public exSprite iconFB;
	public exSpriteFont labelUserName;
	public exSpriteFont labelDialogText;
	public exSpriteFont labelIsLoggedIn;	
	/// <summary>
	/// Defaults to LoadCloudBurrow until SetupPopup overwrites it.
	/// </summary>
	public ConfirmAccountPopupType popupType = ConfirmAccountPopupType.LoadCloudBurrow;
		
	public override void Show() 
	{
		base.Show();
		UpdateUI();
	}
	
	public override void UpdateUI()
	{
		// Starts from an empty string rather than a null alias, so the name label always receives
		// a string even when no branch below supplies a name.
		string accountAlias = string.Empty;
		if(!string.IsNullOrEmpty(socialAccountAlias))
		{	
			accountAlias = socialAccountAlias;
		}
		
		if(socialAccountType == "fb")
		{
			iconFB.gameObject.SetActive(true);
			iconGC6.gameObject.SetActive(false);
			iconGC7.gameObject.SetActive(false);
			
			// This is only the starting id; the popupType branches below may replace it.
			string accountIdToSearch = getFaceBookSocialId();

			// Profile values override the id and alias only when they are non-empty, so a blank
			// profile field keeps the earlier value.
			if(popupType == ConfirmAccountPopupType.LoadCloudBurrow || popupType == ConfirmAccountPopupType.LinkAccount)
			{
				//Get the right values for the profile we're loading data about (profile could be different for each different account loaded)
				if(!string.IsNullOrEmpty(FacebookControl.instance.profile.socialId)) 
				{
					accountIdToSearch = FacebookControl.instance.profile.socialId;
				}			
					
				if(!string.IsNullOrEmpty(FacebookControl.instance.profile.name)) 
				{
					accountAlias = FacebookControl.instance.profile.name;						
				}					
			}
			else if(popupType == ConfirmAccountPopupType.UnLinkAccount) //Popup is to unlink an account from civ cloud, so change the FB stuff what's expected
			{				
				// When no Facebook account is linked, the id and alias keep their earlier values.
				BVModels.SocialAccount account = UserControl.GetSocialAccountByType("fb"); //Get the FB account linked to the civ cloud account
				if(account != null)
				{					
					accountIdToSearch = account.socialId;
					accountAlias = account.userName;
				}			
			}
			
			// No image is requested for an empty id, so the default or preset icon stays.
			if(!string.IsNullOrEmpty(accountIdToSearch))
			{
				FacebookControl.instance.GetSocialAccountProfileImage(GotFacebookProfileImage, accountIdToSearch);				
			}
		}
		else if(socialAccountType == "gc")
		{
			// Exactly one of the two Game Center icons is active, chosen by useGC7Icon.
			iconGC7.gameObject.SetActive(GameCenterControl.instance.useGC7Icon);
			iconGC6.gameObject.SetActive(!GameCenterControl.instance.useGC7Icon);
			iconFB.gameObject.SetActive(false);
			
			string accountIdToSearch = getGameCenterSocialId();
			
			if(popupType == ConfirmAccountPopupType.LoadCloudBurrow || popupType == ConfirmAccountPopupType.LinkAccount)
			{			
				//Get the right values for the profile we're loading data about (profile could be different for each different account loaded)
				if(!string.IsNullOrEmpty(GameCenterControl.instance.profile.socialId)) 
				{
					accountIdToSearch = GameCenterControl.instance.profile.socialId;
				}			
				
				if(!string.IsNullOrEmpty(GameCenterControl.instance.profile.name)) 
				{
					accountAlias = GameCenterControl.instance.profile.name;	
				}
			}
			else if(popupType == ConfirmAccountPopupType.UnLinkAccount) //Popup is to unlink an account from civ cloud, so change the GC stuff what's expected
			{				
				// When no Game Center account is linked, the id and alias keep their earlier
				// values.
				BVModels.SocialAccount account = UserControl.GetSocialAccountByType("gc"); //Get the GC account linked to the civ cloud account
				if(account != null)
				{					
					accountIdToSearch = account.socialId;
					accountAlias = account.userName;
				}			
			}
			
			if(!string.IsNullOrEmpty(accountIdToSearch))
			{
				GameCenterControl.instance.GetSocialAccountProfileImage(GotGameCenterProfileImage, accountIdToSearch);				
			}
		}
		
		// Set after both branches, so the alias chosen for either account type is shown; any other
		// account type shows the alias given to SetupPopup.
		labelUserName.text = SocialControl.GetAdjustedSocialAlias(accountAlias, 18);
		
		// The picture passed to SetupPopup is shown at once; a profile image callback may replace
		// it afterwards.
		if(socialAccountProfilePic != null)	
		{
			spriteUserIcon.gameObject.SetActive(true);
			defaultUserIcon.gameObject.SetActive(false);
			spriteUserIcon.gameObject.renderer.material.mainTexture = socialAccountProfilePic;
		}
		else
		{
			defaultUserIcon.gameObject.SetActive(true);
			spriteUserIcon.gameObject.SetActive(false);
		}
		
		// Any other popupType leaves both labels as they were.
		if(popupType == ConfirmAccountPopupType.LoadCloudBurrow)
		{
			labelIsLoggedIn.text = "is logged in";
			labelDialogText.text = "Load this burrow?";
		}
		else if(popupType == ConfirmAccountPopupType.LinkAccount)
		{
			labelIsLoggedIn.text = "is logged in";			
			labelDialogText.text = "Link with this " + SocialAccountType.GetFullName(socialAccountType) + " account?";
		}
		else if(popupType == ConfirmAccountPopupType.UnLinkAccount) //Unlinking an account
		{
			labelIsLoggedIn.text = "is currently linked";
			labelDialogText.text = "Unlink from " + SocialAccountType.GetFullName(socialAccountType) + "?";
		}
	}
	
	 /// <summary>
	 /// Image callback: a null texture is ignored, so the icon shown before the request stays.
	 /// </summary>
	 void GotFacebookProfileImage(Texture2D texture = null)	
	{
		if(texture != null && spriteUserIcon != null)
		{
			defaultUserIcon.gameObject.SetActive(false);
			spriteUserIcon.gameObject.SetActive(true);
			spriteUserIcon.gameObject.renderer.material.mainTexture = texture;
		}
	}
	
	void GotGameCenterProfileImage(Texture2D texture = null)	
	{
		if(texture != null && spriteUserIcon != null)
		{
			defaultUserIcon.gameObject.SetActive(false);
			spriteUserIcon.gameObject.SetActive(true);
			spriteUserIcon.gameObject.renderer.material.mainTexture = texture;
		}
	}
	
	/// <summary>
	/// Only stores values and does not refresh the display; Show must run afterwards for them to
	/// appear.
	/// </summary>
	public void SetupPopup(string inSocialAccountType, string inSocialAccountAlias, string inSocialAccountId, Texture2D inSocialAccountProfilePic, ConfirmAccountPopupType inPopupType)
	{		
		socialAccountType = inSocialAccountType;
		socialAccountAlias = inSocialAccountAlias;
		socialAccountId = inSocialAccountId;
		socialAccountProfilePic = inSocialAccountProfilePic;
		popupType = inPopupType;
	}
}
