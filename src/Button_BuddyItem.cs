/*
 * A buddy list row. UpdateUI fills the account icon, gift button state, level and name from
 * userDef, and release actions send a star gift or visit the buddy. The profile picture is
 * requested through userDef and arrives later in ReceiveProfileTexture, which applies it only
 * while the row is enabled and still shows the same account. Disabling the row resets the request
 * flags and restores the default image.
 */
using UnityEngine;
using BVModels;

public class Button_BuddyItem : Button_RubberBandBase
{
	public Popup_Buddy_Items popupBuddyItems;
	
	public BVBuddy userDef;

	
	public GameObject buttonGift;
	public GameObject buttonVisit;
	
	public exSprite spriteUserIcon;
	public exSprite levelIcon;
	
	
	public GameObject iconFacebook;
	public GameObject iconGameCenter;


	public exSpriteFont labelUserName;
	public exSpriteFont labelUserLevel;
	
	
	public override void ButtonRelease( string inAction )
	{
		switch ( inAction )
		{
			case "Gift":
				// The gift is sent only when a star gift is left and GiftingControl allows this
				// buddy. The buddy is added to the blacklist before sending.
				if(PlayerData.instance.starGifts > 0 && MonoSingletonNoCreate<GiftingControl>.instance.canGiftToPlayer(userDef.socialAccountType, userDef.socialId))
				{
					MonoSingletonNoCreate<GiftingControl>.instance.addToPermissionsBlackList(userDef.socialAccountType, userDef.socialId);
					MonoSingletonNoCreate<GiftingControl>.instance.sendGift(userDef.socialAccountType, userDef.socialId, GiftTypes.Star, 1);	
					AnalyticsControl.trackEvent("/buddyList/gift");
				}
				
			
				break;
				
			// Every quest with isFriends of 1 or more is advanced by one before leaving for the
			// buddy's scene.
			case "Visit":
			
				// loop through all players quests
				foreach (PlayerQuestDef playerQuest in QuestData.instance.playerQuestDefs) 
				{
					// if there's a quest to visit a friend
					if(playerQuest.isFriends >= 1)
					{
						// increment the quest
						QuestData.instance.IncrementQuestWithID(playerQuest.questID, 1, -1);
					}
				}
			
				SceneControl.VisitBuddy(userDef.socialAccount);
				break;
				
		}
		
		// Reached for every action, including unhandled ones.
		base.ButtonRelease( inAction );
		
	}
	
	public override void UpdateUI ()
	{
		if (userDef == null) 
			return;
		
		
		if(userDef.socialAccountType == "fb")
		{
			iconFacebook.SetActiveRecursively(true);
			iconGameCenter.SetActiveRecursively(false);
		}
		else if (userDef.socialAccountType == "gc")
		{
			iconGameCenter.SetActiveRecursively(true);
			iconFacebook.SetActiveRecursively(false);
		}
		else
		{
			iconGameCenter.SetActiveRecursively(false);
			iconFacebook.SetActiveRecursively(false);
		}
		
		// disable the gift button if we don't have a gift left, or the client as told us that we can't give a gift to this buddy
		if( PlayerData.instance.starGifts < 1 || MonoSingletonNoCreate<GiftingControl>.instance.canGiftToPlayer(userDef.socialAccountType, userDef.socialId) == false )
			buttonGift.GetComponent<Button>().Disable(true);
		else
			buttonGift.GetComponent<Button>().Enable(true);
		
		
		// A negative level leaves the label as it was. One specific account type and alias pair
		// always shows 100.
		if(userDef.level >= 0)
		{
			if(userDef.socialAccountType == "d" && userDef.alias == "Peck")
				labelUserLevel.text = "100";
			else
				labelUserLevel.text = ""+userDef.level;
		}
		
		if(userDef.displayName != null)
			labelUserName.text = SocialControl.GetAdjustedSocialAlias( userDef.displayName, 18 );
		else
			labelUserName.text = string.Empty;
		
		// After the first enable, OnEnable requests the picture, so this call covers only rows
		// that have never been enabled.
		if (!_hasEverEnabled)
			UpdateProfilePic();
	}	
	
	#region profile pic
	
	private bool _hasCustomProfilePic = false;
	private bool _hasDefaultProfilePic = false;
	
	private bool _waitingForProfilePic = false;
	private bool _textureActive = false;
	
	private bool _hasEverEnabled = false;
	
	
	public void UpdateProfilePic()
	{
		// Setting the waiting flag before the request stops repeat calls from sending duplicates
		// until the texture arrives or DisableProfilePic clears the flag.
		if( BuddyControl.SOCIAL_PROFILE_IMAGES_DISABLED < 1 && !_hasCustomProfilePic && userDef != null && !_waitingForProfilePic )
		{
			_waitingForProfilePic = true;
			userDef.RequestProfilePic(new SocialAccount(userDef.socialAccountType, userDef.socialId, userDef.alias));
		}
	}
	
	public void DisableProfilePic()
	{
		// Clearing both flags lets the next enable request the picture again. The texture swap is
		// skipped while the application is closing or pausing.
		_waitingForProfilePic = _hasCustomProfilePic = false;
		
		if( !DataStateControl.applicationClosing && !DataStateControl.applicationPausing && MonoSingleton<BuddyControl>.instance.defImage != null && spriteUserIcon != null )
			spriteUserIcon.gameObject.renderer.material.mainTexture = MonoSingleton<BuddyControl>.instance.defImage;
	}
	
	public void ReceiveProfileTexture( SocialAccount socialAccount, Texture2D texture )
	{
		try
		{
		// The account type and id check drops a late texture for any account other than the
		// current userDef. Any exception is logged, not rethrown.
		if( BuddyControl.SOCIAL_PROFILE_IMAGES_DISABLED < 1 && _textureActive && spriteUserIcon != null && userDef != null && socialAccount.accountType == userDef.socialAccountType && socialAccount.socialId == userDef.socialId )
		{
			_hasCustomProfilePic = true;
			_waitingForProfilePic = false;
			
			spriteUserIcon.gameObject.renderer.material.mainTexture = texture;
		}
		}
		catch(System.Exception e)
        {
            Debug.LogError( "ReceiveProfileTexture ERROR:" + e.Message );
        }
	}
	
	public override void OnEnable()
	{
		// Setting _hasEverEnabled also stops UpdateUI from requesting the picture itself from now
		// on.
		_textureActive = _hasEverEnabled = true;
		base.OnEnable();
		UpdateProfilePic();
	}
	
	public override void OnDisable()
	{
		_textureActive = false;
		base.OnDisable();
		DisableProfilePic();
	}
	
	#endregion
}
