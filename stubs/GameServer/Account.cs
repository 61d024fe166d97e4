// Stand-in of the game's server: one player account as the in-memory store keeps it.
using System;
using System.Collections.Generic;

internal sealed class Account
{
	public string bvId;
	public string alias = "";
	public int level;
	// Linked social accounts: network type ("fb", "gc") to social id, and to alias.
	public readonly Dictionary<string, string> socialIds = new Dictionary<string, string>();
	public readonly Dictionary<string, string> socialAliases = new Dictionary<string, string>();
	// The save exactly as the client posted it in form field "b" (URL-escaped, LocalState-processed with bvId).
	public string save;
	public double saveTs;
	public string saveDeviceId = "";
	// Server messages ({cMt, cMm}) waiting for the next reply to this player.
	public readonly List<Dictionary<string, object>> messages = new List<Dictionary<string, object>>();
	// Gift ids sent to this player and not yet verified ("vg").
	public readonly HashSet<string> giftsToVerify = new HashSet<string>();
	public DateTime lastBonusDay = DateTime.MinValue;
	public int bonusDay;
	public DateTime lastScreenshotAwardDay = DateTime.MinValue;
}
