/*
 * Holds a profile as a string dictionary together with its account type, and reads the name and
 * socialId entries from it.
 */
using System.Collections.Generic;

public class SocialProfile {
	private Dictionary<string, string> _profile;
	private string _socialAccountType = string.Empty;

	public SocialProfile(string socialAccountType, Dictionary<string, string> profile) {
		_socialAccountType = socialAccountType;
		_profile = profile;
	}

	public string socialAccountType {
		get { return _socialAccountType; }
	}

	/// <summary>
	/// Write-only, so the dictionary can be swapped after construction while the account type
	/// cannot.
	/// </summary>
	public Dictionary<string, string> profile {
		set { _profile = value; }
	}

	public string name {
		get { 
			// Returns an empty string, not null, when the profile is null or lacks the key;
			// socialId below does the same.
			if (_profile != null && _profile.ContainsKey("name")) {
				return _profile["name"];
			} else {
				return string.Empty;
			}
		}
	}

	public string socialId {
		get { 
			if (_profile != null && _profile.ContainsKey("socialId")) {
				return _profile["socialId"];
			} else {
				return string.Empty;
			}
		}
	}
}
