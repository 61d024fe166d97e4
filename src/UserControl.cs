/*
 * Static record of who is playing and which den is shown: the player's bv id, save alias, social
 * id and type, and linked accounts keyed by type. Identity comes from a loaded GlobalState or from
 * the server's account list. When the current type is not among the linked accounts, the first
 * account in the dictionary's enumeration order becomes primary. forceSecondarySocialAccount
 * redirects the social id and type getters to the second account. ClearAllUserData and
 * SwitchFromSocialToLocalOnlyAccount return to a local-only player. The token methods build
 * strings from these values through ServerData and SocialTTIdentity.
 */
using System.Collections.Generic;
using BVModels;
using skCollisionDetectors;
using UnityEngine;

/// <summary>
/// Who is playing and whose den is shown. A player whose account type is "lu" (or none) is
/// local-only: the state stays on the device.
/// </summary>
public static class UserControl
{
	public const string LOCAL_USER = "lu";

	private static string _bvIdOfCurrentPlayer = string.Empty;
	private static string _saveAliasOfCurrentPlayer = string.Empty;
	private static string _socialIdOfCurrentPlayer = string.Empty;
	private static string _socialAccountTypeOfCurrentPlayer = LOCAL_USER;
	private static string _bvIdOfUserWhoIsVisitingBuddy = string.Empty;
	private static SocialAccount _socialAccountOfPlayerBeingVisited = new SocialAccount();
	// Keyed by account type, as GlobalState.socialAccounts.
	private static Dictionary<string, SocialAccount> _socialAccounts = new Dictionary<string, SocialAccount>();
	private static CachedGlobalStateSaveData _cachedSaveFileOfCurrPlayer;

	public static bool forceSecondarySocialAccount { get; set; }
	public static bool isLoadingExistingSocialAccountFromServer { get; set; }

	#region den being viewed

	public static bool IsMyDen
	{
		// A visit is marked only by a non-empty socialId; setting null, or an account without an
		// id, returns to the player's own den.
		get { return _socialAccountOfPlayerBeingVisited == null || string.IsNullOrEmpty(_socialAccountOfPlayerBeingVisited.socialId); }
	}

	public static bool IsVisitingBuddy
	{
		get { return !IsMyDen; }
	}

	public static SocialAccount socialAccountOfPlayerBeingVisited
	{
		get { return _socialAccountOfPlayerBeingVisited; }
		set { _socialAccountOfPlayerBeingVisited = value; }
	}

	public static string bvIdOfUserWhoIsVisitingBuddy
	{
		get { return _bvIdOfUserWhoIsVisitingBuddy; }
		set { _bvIdOfUserWhoIsVisitingBuddy = value; }
	}

	public static string SaveAliasOfDenBeingViewed
	{
		// During a visit, the visited account's userName stands in for a save alias.
		get { return IsMyDen ? saveAliasOfCurrentPlayer : _socialAccountOfPlayerBeingVisited.userName; }
	}

	public static string SocialIdOfDenBeingViewed
	{
		get { return IsMyDen ? socialIdOfCurrentPlayer : _socialAccountOfPlayerBeingVisited.socialId; }
	}

	#endregion

	#region current player

	public static string bvIdOfCurrentPlayer
	{
		get { return _bvIdOfCurrentPlayer; }
		// The setter turns null into an empty string, so comparisons with string.Empty keep
		// working.
		set { _bvIdOfCurrentPlayer = value ?? string.Empty; }
	}

	public static string saveAliasOfCurrentPlayer
	{
		get { return _saveAliasOfCurrentPlayer; }
		set { _saveAliasOfCurrentPlayer = value ?? string.Empty; }
	}

	/// <summary>
	/// With forceSecondarySocialAccount set, the second linked account answers instead.
	/// </summary>
	public static string socialIdOfCurrentPlayer
	{
		get
		{
			SocialAccount secondary = secondarySocialAccount();
			// Without a usable secondary account, the stored primary id is returned.
			return secondary != null ? secondary.socialId : _socialIdOfCurrentPlayer;
		}
		set { _socialIdOfCurrentPlayer = value ?? string.Empty; }
	}

	public static string socialAccountTypeOfCurrentPlayer
	{
		get
		{
			SocialAccount secondary = secondarySocialAccount();
			return secondary != null ? secondary.accountType : _socialAccountTypeOfCurrentPlayer;
		}
		set { _socialAccountTypeOfCurrentPlayer = value ?? string.Empty; }
	}

	public static bool isCurrentPlayerLocalOnly
	{
		// Reads the stored type rather than the getter, so forcing the secondary account never
		// changes this answer.
		get { return string.IsNullOrEmpty(_socialAccountTypeOfCurrentPlayer) || _socialAccountTypeOfCurrentPlayer == LOCAL_USER; }
	}

	public static Dictionary<string, SocialAccount> socialAccounts
	{
		get { return _socialAccounts; }
	}

	public static List<SocialAccount> socialAccountsOfCurrentPlayer
	{
		// A new list is built on each call; changing it leaves the dictionary untouched.
		get { return new List<SocialAccount>(_socialAccounts.Values); }
	}

	/// <summary>
	/// Network type to alias of every linked account.
	/// </summary>
	public static Dictionary<string, string> SocialAccountsAlias
	{
		get
		{
			Dictionary<string, string> aliases = new Dictionary<string, string>();
			foreach (KeyValuePair<string, SocialAccount> pair in _socialAccounts)
			{
				aliases[pair.Key] = pair.Value.userName;
			}
			return aliases;
		}
	}

	/// <summary>
	/// Reads zero until PlayerData exists.
	/// </summary>
	public static int numTTOpenOrResume
	{
		get { return PlayerData.instance != null ? PlayerData.instance.numTTOpenOrResume : 0; }
	}

	public static CachedGlobalStateSaveData cachedSaveFileOfCurrPlayer
	{
		get { return _cachedSaveFileOfCurrPlayer; }
	}

	private static SocialAccount secondarySocialAccount()
	{
		// The flag alone is not enough: with fewer than two linked accounts, the primary answers.
		if (!forceSecondarySocialAccount || _socialAccounts.Count < 2)
		{
			return null;
		}
		// Index 1 follows the dictionary's enumeration order, the same order that makes index 0
		// the primary.
		return socialAccountsOfCurrentPlayer[1];
	}

	#endregion

	#region security tokens

	public static string getSecTokenSId()
	{
		return ServerData.Process(_bvIdOfCurrentPlayer);
	}

	public static string getSecTokenSDId()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public static string getSecTokenSTTId()
	{
		Dictionary<string, string> identity = new Dictionary<string, string>();
		identity[ConstantDef.BV_ID] = _bvIdOfCurrentPlayer;
		// Uses the getters, so a forced secondary account changes the identity sent.
		identity["sNet"] = socialAccountTypeOfCurrentPlayer;
		identity["sId"] = socialIdOfCurrentPlayer;
		return SocialTTIdentity.Process(identity);
	}

	/// <summary>
	/// The device id is passed through ServerData here, while getSecTokenSDId returns it as it is.
	/// </summary>
	public static string getSecTokenSTTDId()
	{
		return ServerData.Process(SystemInfo.deviceUniqueIdentifier);
	}

	#endregion

	#region setting the player

	public static void SetCurrentUserDataFromSaveFile(GlobalStateSaveData saveData)
	{
		SetCurrentUserDataFromGlobalState(saveData.globalState, saveData.stateId, saveData.timestamp);
	}

	/// <summary>
	/// Takes the player's identity from the state and keeps the state as the player's cached save.
	/// Empty ids and aliases in the state (a new player) leave the current ones; a visited den's
	/// state is not the player's and is ignored.
	/// </summary>
	public static void SetCurrentUserDataFromGlobalState(GlobalState globalState, int stateId, double lastStateTs)
	{
		// A null state is ignored, and so is any state loaded while visiting, which belongs to the
		// host.
		if (globalState == null || IsVisitingBuddy)
		{
			return;
		}
		if (!string.IsNullOrEmpty(globalState.bvId))
		{
			bvIdOfCurrentPlayer = globalState.bvId;
		}
		if (!string.IsNullOrEmpty(globalState.saveAlias))
		{
			saveAliasOfCurrentPlayer = globalState.saveAlias;
		}
		if (globalState.socialAccounts != null && globalState.socialAccounts.Count > 0)
		{
			// Copied, so later edits to the state's dictionary do not reach the player's accounts.
			_socialAccounts = new Dictionary<string, SocialAccount>(globalState.socialAccounts);
			// The first account in enumeration order becomes primary, even if a different type was
			// current before.
			SocialAccount primary = socialAccountsOfCurrentPlayer[0];
			_socialAccountTypeOfCurrentPlayer = primary.accountType;
			_socialIdOfCurrentPlayer = primary.socialId;
		}
		// The state is cached even when none of the identity fields changed.
		_cachedSaveFileOfCurrPlayer = new CachedGlobalStateSaveData(globalState, stateId, lastStateTs);
	}

	/// <summary>
	/// Forgets the current player and starts a new local-only one. The den being visited and the
	/// visitor's id are kept: a visit passes through this on leaving the main scene.
	/// </summary>
	public static void ClearAllUserData()
	{
		// The new id is the device id, an underscore and the whole UTC seconds; for example,
		// 1234.7 seconds gives the suffix _1234.
		_bvIdOfCurrentPlayer = newLocalBvId();
		_saveAliasOfCurrentPlayer = string.Empty;
		_socialIdOfCurrentPlayer = string.Empty;
		_socialAccountTypeOfCurrentPlayer = LOCAL_USER;
		_socialAccounts = new Dictionary<string, SocialAccount>();
		_cachedSaveFileOfCurrPlayer = null;
		// Both flags are reset, so a new player never inherits a forced secondary account.
		forceSecondarySocialAccount = false;
		isLoadingExistingSocialAccountFromServer = false;
	}

	public static void SwitchFromSocialToLocalOnlyAccount(string newBvId)
	{
		// A null id becomes empty through the setter; the save alias and the cached save are kept.
		bvIdOfCurrentPlayer = newBvId;
		_socialIdOfCurrentPlayer = string.Empty;
		_socialAccountTypeOfCurrentPlayer = LOCAL_USER;
		_socialAccounts = new Dictionary<string, SocialAccount>();
		forceSecondarySocialAccount = false;
	}

	// Local-only ids carry the device id (SaveLoadManager.isSaveFileLocalOnly).
	private static string newLocalBvId()
	{
		return SystemInfo.deviceUniqueIdentifier + "_" + ((long)EpochUtils.getNowUTCSeconds()).ToString();
	}

	#endregion

	#region social accounts

	/// <summary>
	/// The server's list of linked accounts replaces the known ones. Each entry holds "dSiNet"
	/// (type), "dSiD" (URL-escaped, ServerData-processed id) and optionally "dSA" (alias).
	/// </summary>
	public static void ProcessServerSocialIdentities(List<object> identities)
	{
		// Built apart and swapped in at the end, so the old accounts stay readable while the new
		// ones are made.
		Dictionary<string, SocialAccount> accounts = new Dictionary<string, SocialAccount>();
		foreach (object entry in identities)
		{
			Dictionary<string, object> identity = entry as Dictionary<string, object>;
			// Entries that are not dictionaries, or that lack a type or an id, are skipped without
			// error.
			if (identity == null || !identity.ContainsKey("dSiNet") || !identity.ContainsKey("dSiD"))
			{
				continue;
			}
			string type = identity["dSiNet"].ToString();
			// The id is unescaped first and then passed to ServerData.DeProcess.
			string socialId = ServerData.DeProcess(WWW.UnEscapeURL(identity["dSiD"].ToString()));
			// Without an alias, the one known for that type before this call is kept; this works
			// because _socialAccounts is not yet replaced.
			string alias = identity.ContainsKey("dSA") && identity["dSA"] != null ? identity["dSA"].ToString() : GetSocialAccountAliasByType(type);
			// Two entries of one type leave only the later one.
			accounts[type] = new SocialAccount(type, socialId, alias);
		}
		_socialAccounts = accounts;
		if (accounts.Count > 0)
		{
			// A current type that is still linked is kept, along with its stored id, even if the
			// server's id for it differs.
			if (!accounts.ContainsKey(_socialAccountTypeOfCurrentPlayer))
			{
				SocialAccount primary = socialAccountsOfCurrentPlayer[0];
				_socialAccountTypeOfCurrentPlayer = primary.accountType;
				_socialIdOfCurrentPlayer = primary.socialId;
			}
		}
		else if (!isCurrentPlayerLocalOnly)
		{
			// An empty list turns a social player back into a local-only one; a local-only player
			// is left alone.
			_socialAccountTypeOfCurrentPlayer = LOCAL_USER;
			_socialIdOfCurrentPlayer = string.Empty;
		}
	}

	public static bool VerifySocialAccount(string type, string socialId = null)
	{
		SocialAccount account = GetSocialAccountByType(type);
		// A null socialId accepts any linked account of that type.
		return account != null && (socialId == null || account.socialId == socialId);
	}

	public static SocialAccount GetSocialAccountByType(string type)
	{
		SocialAccount account;
		// A null type is caught first, because Dictionary.TryGetValue throws on a null key.
		return type != null && _socialAccounts.TryGetValue(type, out account) ? account : null;
	}

	public static string GetSocialAccountAliasByType(string type)
	{
		SocialAccount account = GetSocialAccountByType(type);
		// An unlinked type gives an empty alias.
		return account != null ? account.userName : string.Empty;
	}

	public static bool isSocialAccountTypeLinked(string type)
	{
		return GetSocialAccountByType(type) != null;
	}

	public static void UpdateAliasOfSocialAccount(string type, string alias, string socialId)
	{
		SocialAccount account = GetSocialAccountByType(type);
		// The alias changes only when the stored id matches; the account object in the dictionary
		// is edited in place.
		if (account != null && account.socialId == socialId)
		{
			account.userName = alias;
		}
	}

	#endregion
}
