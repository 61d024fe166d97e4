/// <summary>
/// A friend remembered from the last friends list, used when the network is not asked again.
/// </summary>
[System.Serializable]
public class CachedSocialBuddy
{
	public string socialId;
	public string alias;
}
