using System.Collections.Generic;

/// <summary>
/// Reads the Facebook Graph API replies the game asks for.
/// </summary>
public static class FBUtil
{
	/// <summary>
	/// From the "/me?fields=id,first_name,last_name" reply: "socialId" and "name".
	/// </summary>
	public static Dictionary<string, string> DeserializeJSONProfile(string inJson)
	{
		Dictionary<string, string> profile = new Dictionary<string, string>();
		Dictionary<string, object> reply = MiniJSON.Json.Deserialize(inJson) as Dictionary<string, object>;
		if (reply == null)
		{
			return profile;
		}
		profile["socialId"] = ValueOf(reply, "id");
		profile["name"] = (ValueOf(reply, "first_name") + " " + ValueOf(reply, "last_name")).Trim();
		return profile;
	}

	/// <summary>
	/// The entries of friends.data, each a Dictionary&lt;string, object&gt;.
	/// </summary>
	public static List<object> DeserializeJSONFriends(string inJson)
	{
		Dictionary<string, object> reply = MiniJSON.Json.Deserialize(inJson) as Dictionary<string, object>;
		if (reply != null && reply.ContainsKey("friends"))
		{
			Dictionary<string, object> friends = reply["friends"] as Dictionary<string, object>;
			if (friends != null && friends.ContainsKey("data"))
			{
				System.Collections.IList data = friends["data"] as System.Collections.IList;
				if (data != null)
				{
					return new List<object>(System.Linq.Enumerable.Cast<object>(data));
				}
			}
		}
		return new List<object>();
	}

	private static string ValueOf(Dictionary<string, object> inDict, string inKey)
	{
		object value;
		return inDict.TryGetValue(inKey, out value) && value != null ? value.ToString() : string.Empty;
	}
}
