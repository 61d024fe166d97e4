using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Facebook friend. The profile photo is fetched by FacebookControl, not kept here.
/// </summary>
public class FacebookPlayerObj : SocialPlayerObj
{
	public FacebookPlayerObj(string inSocialId, string inAlias)
	{
		socialId = inSocialId;
		alias = inAlias;
		displayName = inAlias;
		isFriend = true;
	}

	/// <summary>
	/// From one entry of the Graph API friends list: keys id, first_name, last_name.
	/// </summary>
	public FacebookPlayerObj(Dictionary<string, object> inFriend)
	{
		socialId = ValueOf(inFriend, "id");
		string firstName = ValueOf(inFriend, "first_name");
		string lastName = ValueOf(inFriend, "last_name");
		alias = firstName;
		displayName = (firstName + " " + lastName).Trim();
		isFriend = true;
	}

	public override string socialAccountType
	{
		get { return SocialAccountType.Facebook; }
	}

	public override string getProfilePhotoPath()
	{
		return _profilePhotoPath;
	}

	public override bool hasProfilePhoto()
	{
		return false;
	}

	public override Texture2D getProfilePhoto()
	{
		return null;
	}

	private static string ValueOf(Dictionary<string, object> inDict, string inKey)
	{
		object value;
		if (inDict != null && inDict.TryGetValue(inKey, out value) && value != null)
		{
			return value.ToString();
		}
		return string.Empty;
	}
}
