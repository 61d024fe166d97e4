using BVModels;
using UnityEngine;

/// <summary>
/// A friend in the buddy list: the social player, what the game server knows of them (whether
/// they play, their level) and their profile picture, passed on to the list button showing them.
/// </summary>
public class BVBuddy
{
	public string socialAccountType = string.Empty;
	public string socialId = string.Empty;
	public string alias = string.Empty;
	public string displayName = string.Empty;
	public string sortStr = string.Empty;
	public int level = -1;
	public bool hasBVille;
	public SocialAccount socialAccount;
	public SocialPlayerObj socialPlayer;
	public Texture2D profilePic;
	public Button_BuddyItem buddyButton;

	public BVBuddy()
	{
	}

	public void init(SocialPlayerObj inPlayer)
	{
		socialPlayer = inPlayer;
		socialAccountType = inPlayer.socialAccountType;
		socialId = inPlayer.socialId;
		alias = inPlayer.alias ?? string.Empty;
		displayName = string.IsNullOrEmpty(inPlayer.displayName) ? alias : inPlayer.displayName;
		socialAccount = new SocialAccount(socialAccountType, socialId, alias);
		UpdateSortStr();
	}

	/// <summary>
	/// System buddies come first, then players of the game by level, highest first, then the
	/// others.
	/// </summary>
	public void UpdateSortStr()
	{
		if (socialAccountType == SocialAccountType.System)
		{
			sortStr = "0";
		}
		else if (hasBVille)
		{
			sortStr = "1" + (999 - Mathf.Clamp(level, 0, 999)).ToString("D3");
		}
		else
		{
			sortStr = "2";
		}
	}

	public void updateProfilePic(Texture2D inTexture)
	{
		profilePic = inTexture;
		if (buddyButton != null && buddyButton.userDef == this)
		{
			buddyButton.ReceiveProfileTexture(socialAccount, inTexture);
		}
	}

	/// <summary>
	/// A picture already loaded is handed over at once; otherwise the social control loads it and
	/// calls updateProfilePic.
	/// </summary>
	public void RequestProfilePic(SocialAccount inAccount)
	{
		if (profilePic != null)
		{
			if (buddyButton != null)
			{
				buddyButton.ReceiveProfileTexture(inAccount, profilePic);
			}
			return;
		}
		if (socialAccountType == SocialAccountType.Facebook && MonoSingletonNoCreate<FacebookControl>.instance != null)
		{
			MonoSingletonNoCreate<FacebookControl>.instance.LoadBuddyImage(socialId);
		}
		else if (socialAccountType == SocialAccountType.GameCenter && MonoSingletonNoCreate<GameCenterControl>.instance != null)
		{
			MonoSingletonNoCreate<GameCenterControl>.instance.SetBuddyProfileImageIfExists(this);
		}
	}
}
