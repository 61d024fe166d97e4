namespace BVModels
{
	/// <summary>
	/// A social network account: type ("fb", "gc", "d", ...), id and user name.
	/// </summary>
	public class SocialAccount
	{
		public string accountType = string.Empty;
		public string socialId = string.Empty;
		public string userName = string.Empty;

		public SocialAccount()
		{
		}

		public SocialAccount(string inAccountType, string inSocialId, string inUserName)
		{
			accountType = inAccountType;
			socialId = inSocialId;
			userName = inUserName;
		}
	}
}
