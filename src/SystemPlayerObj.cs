/*
 * Player record for the System account type, built from a dictionary. It keeps its values in the
 * base auto-properties and loads its photo from a PNG file named after socialId.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SystemPlayerObj : SocialPlayerObj {

	#region Constructor
	
	public SystemPlayerObj(Dictionary<string, object> dict): base() {
		// Each key is optional; a value that is not a string becomes null.
		if (dict.ContainsKey("socialId")) {
			socialId = dict["socialId"] as string;
		}
		
		if (dict.ContainsKey("alias")) {
			alias = dict["alias"] as string;
		}

		if (dict.ContainsKey("displayName")) {
			displayName = dict["displayName"] as string;
		}

		if (dict.ContainsKey("isFriend")) {
			// Cast directly, so a present isFriend value must be a bool.
			isFriend = (bool)dict["isFriend"];
		}
	}
	#endregion
	
	public override string socialAccountType {
		get {
			return SocialAccountType.System;
		}
	}

	public override bool hasProfilePhoto() {
		return File.Exists(getProfilePhotoPath());
	}

	public override Texture2D getProfilePhoto() {
		if (!hasProfilePhoto()) {
			return null;
		}
		
		byte[] bytes = File.ReadAllBytes(getProfilePhotoPath());
		
		// LoadImage resizes the texture to the image, so the 0 by 0 size is only a start; a failed
		// load returns null.
		Texture2D texture = new Texture2D(0, 0);
		if (!texture.LoadImage(bytes)) {
			return null;
		}

		return texture;
	}

	public override string getProfilePhotoPath() {
		if (_profilePhotoPath == null) {
			// Built once and cached, so a later socialId change does not move it. Example:
			// socialId "d:42" gives "d42.png" under persistentDataPath.
			_profilePhotoPath = Path.Combine(Application.persistentDataPath, string.Format("{0}.png", socialId).Replace(":", string.Empty));
		}
		
		return _profilePhotoPath;
	}
}
