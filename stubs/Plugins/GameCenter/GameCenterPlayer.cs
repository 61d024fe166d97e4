// Stand-in of the Prime31 GameCenter plug-in: GameCenterPlayer, a player's data as the plug-in reports it.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GameCenterPlayer
{
	public string playerId;
	public string alias;
	public string displayName;
	public bool isFriend;

	public GameCenterPlayer(Dictionary<string, object> dict)
	{
		playerId = Get(dict, "playerId") as string;
		alias = Get(dict, "alias") as string;
		displayName = Get(dict, "displayName") as string;
		object friend = Get(dict, "isFriend");
		isFriend = friend is bool && (bool)friend;
	}

	// Photos are never downloaded (nobody is signed in); one is only found if a file is already there.
	public string profilePhotoPath
	{
		get { return Path.Combine(Application.persistentDataPath, (playerId ?? string.Empty).Replace(":", string.Empty) + ".png"); }
	}

	public bool hasProfilePhoto
	{
		get { return File.Exists(profilePhotoPath); }
	}

	public Texture2D profilePhoto
	{
		get
		{
			if (!hasProfilePhoto)
				return null;
			Texture2D texture = new Texture2D(2, 2);
			texture.LoadImage(File.ReadAllBytes(profilePhotoPath));
			return texture;
		}
	}

	static object Get(Dictionary<string, object> dict, string key)
	{
		object value;
		return dict != null && dict.TryGetValue(key, out value) ? value : null;
	}
}
