// Stand-in of the game's server: the gateway commands (NetworkControl.sendData) answered from an
// in-memory store. A reply is "key=value" pairs joined by "&": qId, j (JSON), b, cM, idSAccs.
// Ids, tokens, saves and gift ids are encoded with the game's own classes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using BVRoles;
using skCollisionDetectors;
using UnityEngine;

internal sealed class Gateway
{
	private const int DailyBonusDays = 5;
	private const string RandomBurrow = "randomburrow";

	private static readonly Dictionary<string, string> BundleCodes = new Dictionary<string, string>
	{
		{ "abCC", "CSVCharts" }, { "abAsd", "AtlasesSD" }, { "abAhd", "AtlasesHD" }, { "abA", "Audio" }, { "abALq", "Audio_LQ" }
	};

	public string assetVersion = "1";

	private readonly object _lock = new object();
	private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>();
	// Seeded by a test: social accounts (network, id) and star gifts to hand to the player with that alias.
	private readonly Dictionary<string, string[]> _pendingLinks = new Dictionary<string, string[]>();
	private readonly Dictionary<string, int> _pendingStarGifts = new Dictionary<string, int>();
	// The player who last logged in on each device (stSD): a visit's token holds a new local id, not the visitor's.
	private readonly Dictionary<string, Account> _lastLogins = new Dictionary<string, Account>();
	// The log entries of the "me" batches, one line each.
	private readonly List<string> _metricsLines = new List<string>();
	private int _nextId = 1;

	private sealed class Reply
	{
		public object j = new Dictionary<string, object>();
		public string b;
		public List<object> cM;
		public List<object> idSAccs;

		public Dictionary<string, object> J
		{
			get { return (Dictionary<string, object>)j; }
		}
	}

	public string Answer(Dictionary<string, string> form)
	{
		string qId;
		string command;
		string json;
		form.TryGetValue("qId", out qId);
		form.TryGetValue("c", out command);
		form.TryGetValue("j", out json);
		Dictionary<string, object> request = MiniJSON.Json.Deserialize(json ?? "{}") as Dictionary<string, object> ?? new Dictionary<string, object>();
		Reply reply = new Reply();
		lock (_lock)
		{
			Account player = command == CTrans.PING ? null : FindPlayer(form, request, command);
			bool linked = (command == CTrans.LOGIN || command == CTrans.CREATE_ACCOUNT || command == CTrans.ANONYMOUS_LOGIN) && ApplySeeds(player);
			Handle(command ?? "", form, request, player, reply);
			if (linked)
			{
				reply.idSAccs = Identities(player);
			}
			if (player != null && player.messages.Count > 0)
			{
				reply.cM = reply.cM ?? new List<object>();
				reply.cM.AddRange(player.messages);
				player.messages.Clear();
			}
		}
		StringBuilder text = new StringBuilder("qId=").Append(qId ?? "0");
		text.Append("&j=").Append(ToJson(reply.j));
		if (reply.b != null)
		{
			text.Append("&b=").Append(reply.b);
		}
		if (reply.cM != null)
		{
			text.Append("&cM=").Append(ToJson(reply.cM));
		}
		if (reply.idSAccs != null)
		{
			text.Append("&idSAccs=").Append(ToJson(reply.idSAccs));
		}
		return text.ToString();
	}

	private void Handle(string command, Dictionary<string, string> form, Dictionary<string, object> request, Account player, Reply reply)
	{
		reply.J["s"] = true;
		switch (command)
		{
			case CTrans.LOGIN:
			case CTrans.CREATE_ACCOUNT:
			case CTrans.ANONYMOUS_LOGIN:
				_lastLogins[Field(form, "stSD")] = player;
				Login(form, player, reply);
				break;
			case CTrans.VISIT_BUDDY:
				Account viewer;
				_lastLogins.TryGetValue(Field(form, "stSD"), out viewer);
				Visit(request, viewer, reply);
				break;
			case CTrans.SAVE_BINARY_DATA:
				player.save = Field(form, "b");
				player.saveTs = ToDouble(Value(request, "ts"));
				player.saveDeviceId = Field(form, "stSD");
				reply.J["stSD"] = WWW.EscapeURL(player.saveDeviceId);
				reply.J["gSts"] = player.saveTs;
				reply.J["mDw"] = -1;
				object quitting;
				reply.J["sdQ"] = request.TryGetValue("sdQ", out quitting) && quitting is bool && (bool)quitting;
				break;
			case CTrans.LINK_SOCIAL_ACCOUNT:
				LinkSocial(form, request, player, reply);
				break;
			case CTrans.DOES_SOCIAL_ACCOUNT_EXIST:
				Account owner = FindBySocial(Value(request, "dSiNet"), SocialIdOf(request));
				reply.J["r"] = owner == null ? "sAnE" : "sAaE";
				if (owner != null)
				{
					reply.J["stST"] = WWW.EscapeURL(SocialTTIdentity.Process(new Dictionary<string, string> { { ConstantDef.BV_ID, owner.bvId } }));
				}
				break;
			case CTrans.UNLINK_SOCIAL_ACCOUNT:
				string network = Value(request, "dSiNet");
				player.socialIds.Remove(network);
				player.socialAliases.Remove(network);
				reply.J["sAtUn"] = network;
				reply.idSAccs = Identities(player);
				break;
			case CTrans.CONFIRM_APPSTORE_RECEIPT:
			case CTrans.ANONYMOUS_CONFIRM_APPSTORE_RECEIPT:
				// No purchase is ever confirmed.
				reply.J["s"] = false;
				reply.J["r"] = "iapNe";
				reply.J["iapPd"] = Value(request, "iapPd");
				break;
			case CTrans.BUDDY_INFO_REQUEST:
				reply.J["bud"] = BuddyInfo(player);
				break;
			case CTrans.SEND_GIFT:
				SendGift(request, player);
				break;
			case CTrans.RELOAD_ASSET_BUNDLES:
				reply.J["aV"] = AssetVersions();
				break;
			case CTrans.VERIFY_GIFT:
				reply.j = new List<object> { new Dictionary<string, object> { { "gVr", VerifyGifts(request, player) } } };
				break;
			case CTrans.METRICS:
				foreach (object line in (List<object>)request["batch"])
				{
					_metricsLines.Add((string)line);
				}
				break;
			case CTrans.GET_SCREEN_SHOT_AWARD_STATUS:
				bool available = player.lastScreenshotAwardDay < DateTime.UtcNow.Date;
				reply.J["sABi"] = available ? 1 : 0;
				reply.J["sAsUnA"] = available ? 0 : (int)(DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).TotalSeconds;
				break;
			case CTrans.GET_SCREEN_SHOT_AWARD:
				if (player.lastScreenshotAwardDay < DateTime.UtcNow.Date)
				{
					player.lastScreenshotAwardDay = DateTime.UtcNow.Date;
					Queue(player, ClientMessageTypeEnum.MESSAGE_TYPE_SHARE_SCREEN_SHOT_BONUS, new Dictionary<string, object> { { "cMBl", 1 } });
				}
				break;
			case CTrans.ANONYMOUS_PING:
			case CTrans.RESET_PLAYER:
			case CTrans.DEBUG_EMAIL:
			case CTrans.PING:
				break;
			default:
				reply.J["s"] = false;
				break;
		}
		if (player != null && Value(request, "pdO") != null)
		{
			player.level = (int)ToDouble(Value((Dictionary<string, object>)request["pdO"], "pdL"));
		}
	}

	/// <summary>
	/// The player the request is from: by the bvId in token stS, else by the social account, else a
	/// new account (with the client's bvId when it has one).
	/// </summary>
	private Account FindPlayer(Dictionary<string, string> form, Dictionary<string, object> request, string command)
	{
		string bvId = ServerData.DeProcess(Field(form, "stS")) ?? "";
		Account account;
		if (bvId.Length > 0 && _accounts.TryGetValue(bvId, out account))
		{
			return account;
		}
		string network = Value(request, "sNet");
		string socialId = Value(request, "sId");
		account = command == CTrans.VISIT_BUDDY ? null : FindBySocial(network, socialId);
		if (account != null)
		{
			return account;
		}
		account = new Account();
		account.bvId = bvId.Length > 0 ? bvId : "bv" + (_nextId++).ToString("D10");
		account.alias = Value(request, "pN") ?? "";
		if (!string.IsNullOrEmpty(socialId) && network != UserControl.LOCAL_USER && network != "vb")
		{
			account.socialIds[network] = socialId;
			account.socialAliases[network] = account.alias;
		}
		_accounts[account.bvId] = account;
		return account;
	}

	public List<string> MetricsLines
	{
		get
		{
			lock (_lock)
			{
				return new List<string>(_metricsLines);
			}
		}
	}

	public void Seed(string alias, string network, string socialId, int starGifts)
	{
		lock (_lock)
		{
			if (network != null)
			{
				_pendingLinks[alias] = new[] { network, socialId };
			}
			if (starGifts > 0)
			{
				_pendingStarGifts[alias] = starGifts;
			}
		}
	}

	public void PassADay()
	{
		lock (_lock)
		{
			foreach (Account account in _accounts.Values)
			{
				if (account.lastBonusDay != DateTime.MinValue)
				{
					account.lastBonusDay = account.lastBonusDay.AddDays(-1);
				}
			}
		}
	}

	// True when a social account was linked now: the reply then carries the player's identities.
	private bool ApplySeeds(Account player)
	{
		int stars;
		if (_pendingStarGifts.TryGetValue(player.alias, out stars))
		{
			_pendingStarGifts.Remove(player.alias);
			Queue(player, ClientMessageTypeEnum.MESSAGE_TYPE_STARS_TO_GIVE, new Dictionary<string, object> { { "cMnS", stars } });
		}
		string[] link;
		if (!_pendingLinks.TryGetValue(player.alias, out link))
		{
			return false;
		}
		_pendingLinks.Remove(player.alias);
		player.socialIds[link[0]] = link[1];
		player.socialAliases[link[0]] = player.alias;
		return true;
	}

	private Account FindBySocial(string network, string socialId)
	{
		if (string.IsNullOrEmpty(network) || string.IsNullOrEmpty(socialId))
		{
			return null;
		}
		foreach (Account account in _accounts.Values)
		{
			string id;
			if (account.socialIds.TryGetValue(network, out id) && id == socialId)
			{
				return account;
			}
		}
		return null;
	}

	private void Login(Dictionary<string, string> form, Account player, Reply reply)
	{
		reply.J["pId"] = WWW.EscapeURL(ServerData.Process(player.bvId));
		reply.J["isFl"] = player.save == null;
		reply.J["aV"] = AssetVersions();
		if (player.save != null)
		{
			reply.b = player.save;
			reply.J["gSts"] = player.saveTs;
			reply.J["stSD"] = WWW.EscapeURL(player.saveDeviceId);
		}
		reply.idSAccs = Identities(player);
		Queue(player, ClientMessageTypeEnum.MESSAGE_TYPE_SYSTEM_PROPERTIES, new Dictionary<string, object> { { "afA", true }, { "mfA", true } });
		if (player.lastBonusDay < DateTime.UtcNow.Date)
		{
			player.bonusDay = player.lastBonusDay == DateTime.UtcNow.Date.AddDays(-1) ? player.bonusDay % DailyBonusDays + 1 : 1;
			player.lastBonusDay = DateTime.UtcNow.Date;
			Queue(player, ClientMessageTypeEnum.MESSAGE_TYPE_DAILY_BONUS, new Dictionary<string, object> { { "cMBl", player.bonusDay } });
			Queue(player, ClientMessageTypeEnum.MESSAGE_TYPE_GEM_BONUS, new Dictionary<string, object>());
		}
	}

	/// <summary>
	/// A buddy's den, or for "randomburrow" any den with a save but the visitor's. The save is keyed
	/// by the den owner's bvId, which goes in the stST token.
	/// </summary>
	private void Visit(Dictionary<string, object> request, Account viewer, Reply reply)
	{
		string network = Value(request, "dSiNet");
		string socialId = Value(request, "dSiD");
		Account den = null;
		if (socialId == RandomBurrow)
		{
			foreach (Account account in _accounts.Values)
			{
				if (account.save != null && account != viewer)
				{
					den = account;
				}
			}
		}
		else
		{
			den = FindBySocial(network, socialId);
		}
		if (den == null || den.save == null)
		{
			reply.J["s"] = false;
			reply.J["fR"] = "vbEr";
			return;
		}
		if (socialId == RandomBurrow)
		{
			reply.J["vRbU"] = WWW.EscapeURL(ServerData.Process(den.alias));
		}
		reply.J["isFl"] = false;
		reply.J["stST"] = WWW.EscapeURL(SocialTTIdentity.Process(new Dictionary<string, string> { { ConstantDef.BV_ID, den.bvId } }));
		reply.J["gSts"] = den.saveTs;
		reply.J["aV"] = AssetVersions();
		reply.b = den.save;
	}

	private void LinkSocial(Dictionary<string, string> form, Dictionary<string, object> request, Account player, Reply reply)
	{
		string network = Value(request, "dSiNet");
		string socialId = SocialIdOf(request);
		Account owner = FindBySocial(network, socialId);
		if (owner != null && owner != player)
		{
			reply.J["s"] = false;
			reply.J["fR"] = "sALifAe";
			return;
		}
		player.socialIds[network] = socialId;
		player.socialAliases[network] = Value(request, "dSA") ?? "";
		// lSocAcc carries the plain state; it is kept as "sd" would have sent it.
		string state = WWW.UnEscapeURL(Field(form, "b"));
		if (state.Length > 0)
		{
			player.save = WWW.EscapeURL(LocalState.Process(state, player.bvId));
			player.saveTs = ToDouble(Value(request, "ts"));
			player.saveDeviceId = Field(form, "stSD");
		}
		reply.J["lpTa"] = true;
		reply.idSAccs = Identities(player);
	}

	/// <summary>
	/// With no friends lists to go by (nobody is signed in), every other player with a linked
	/// social account is a buddy, under the first of them.
	/// </summary>
	private List<object> BuddyInfo(Account player)
	{
		List<object> known = new List<object>();
		foreach (Account account in _accounts.Values)
		{
			foreach (KeyValuePair<string, string> social in account.socialIds)
			{
				if (account != player)
				{
					known.Add(new Dictionary<string, object> { { "dSiNet", social.Key }, { "dSiD", social.Value }, { "dSA", account.alias }, { "pdL", account.level } });
				}
				break;
			}
		}
		return known;
	}

	private void SendGift(Dictionary<string, object> request, Account sender)
	{
		Account recipient = FindBySocial(Value(request, "gToNet"), Value(request, "gToSid"));
		if (recipient == null)
		{
			return;
		}
		string giftId = "gift" + (_nextId++).ToString("D10");
		recipient.giftsToVerify.Add(giftId);
		string senderNetwork = Value(request, "sNet");
		string senderId;
		sender.socialIds.TryGetValue(senderNetwork ?? "", out senderId);
		Queue(recipient, ClientMessageTypeEnum.MESSAGE_TYPE_GIFT, new Dictionary<string, object>
		{
			{ "_id", giftId }, { "gFrSat", senderNetwork }, { "gFrSid", senderId ?? Value(request, "sId") },
			{ "gT", (int)ToDouble(Value(request, "gT")) }, { "gV", (int)ToDouble(Value(request, "gV")) }
		});
	}

	/// <summary>
	/// Each "_id" is StarUp-processed; it is verified when it is a gift sent to this player and not
	/// verified before, and echoed URL-escaped.
	/// </summary>
	private List<object> VerifyGifts(Dictionary<string, object> request, Account player)
	{
		List<object> results = new List<object>();
		List<object> gifts = request.ContainsKey("g") ? request["g"] as List<object> : null;
		foreach (object entry in gifts ?? new List<object>())
		{
			string processed = Value(entry as Dictionary<string, object>, "_id");
			if (processed == null)
			{
				continue;
			}
			bool valid;
			try
			{
				valid = player.giftsToVerify.Remove(StarDown.DeProcess(processed));
			}
			catch (FormatException)
			{
				valid = false;
			}
			results.Add(new Dictionary<string, object> { { "gVd", valid }, { "_id", WWW.EscapeURL(processed) } });
		}
		return results;
	}

	private Dictionary<string, object> AssetVersions()
	{
		Dictionary<string, object> versions = new Dictionary<string, object>();
		foreach (string code in BundleCodes.Keys)
		{
			versions[code] = assetVersion;
		}
		return versions;
	}

	private static List<object> Identities(Account player)
	{
		List<object> list = new List<object>();
		foreach (KeyValuePair<string, string> social in player.socialIds)
		{
			list.Add(new Dictionary<string, object>
			{
				{ "dSiNet", social.Key }, { "dSiD", WWW.EscapeURL(ServerData.Process(social.Value)) }, { "dSA", player.socialAliases[social.Key] }
			});
		}
		return list;
	}

	private static void Queue(Account player, ClientMessageTypeEnum type, object payload)
	{
		player.messages.Add(new Dictionary<string, object> { { "cMt", (int)type }, { "cMm", payload } });
	}

	private static string SocialIdOf(Dictionary<string, object> request)
	{
		return ServerData.DeProcess(WWW.UnEscapeURL(Value(request, "dSiD") ?? ""));
	}

	private static string Field(Dictionary<string, string> form, string key)
	{
		string value;
		return form.TryGetValue(key, out value) ? value : "";
	}

	private static string Value(Dictionary<string, object> dict, string key)
	{
		object value;
		return dict != null && dict.TryGetValue(key, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
	}

	private static double ToDouble(string value)
	{
		double result;
		return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
	}

	// The reply splits on "&" and "=", so JSON text carries them as \u escapes.
	private static string ToJson(object value)
	{
		return MiniJSON.Json.Serialize(value).Replace("&", "\\u0026").Replace("=", "\\u003d");
	}
}
