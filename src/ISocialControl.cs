/// <summary>
/// What every social network control offers: sign-in waits, account linking and friends.
/// </summary>
public interface ISocialControl
{
	void SubscribeWaitForLogin(delegateSocialWaitingForLogin delegateFunction);
	void SubscribeWaitForLoginFail(delegateSocialWaitingForLogin delegateFunction);
	void TriggerWaitForLogin();
	void TriggerWaitForLoginFail();
	void ClearWaitForLoginSubscribers();
	void LinkAccount();
	void UnLinkAccount();
	void LoadAlreadyExisting();
	void DoesAlreadyExistFail(object dataObj = null, string binary = "");
	bool IsLoggedIn();
	void RequestBuddyList(bool forceNoCache = false);
	void GetSocialAccountProfileImage(delegateTextureLoaded callBack, string socialId);
	void ParseBuddiesFromCache();
	void GetFriends();
}
