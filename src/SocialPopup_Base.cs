using UnityEngine;

/// <summary>
/// Base of the account popups: the social account they are about and its profile picture.
/// </summary>
public class SocialPopup_Base : Popup
{
	public string socialAccountType = string.Empty;
	public string socialAccountId = string.Empty;
	public string socialAccountAlias = string.Empty;
	public Texture2D socialAccountProfilePic;

	/// <summary>
	/// The Facebook account whose picture to show: this popup's account, or the linked one.
	/// </summary>
	public string getFaceBookSocialId()
	{
		return GetSocialId("fb");
	}

	public string getGameCenterSocialId()
	{
		return GetSocialId("gc");
	}

	private string GetSocialId(string inAccountType)
	{
		if (!string.IsNullOrEmpty(socialAccountId))
		{
			return socialAccountId;
		}
		BVModels.SocialAccount linked = UserControl.GetSocialAccountByType(inAccountType);
		return linked != null ? linked.socialId : string.Empty;
	}

	public override void Exit_Popup()
	{
		socialAccountProfilePic = null;
		base.Exit_Popup();
	}
}
