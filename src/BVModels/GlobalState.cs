/*
 * Top of the record tree: version, identity strings, lastSystemTime with the time infraction
 * fields, flags and the used gift ids. Its collections, playerData and gameData start as new
 * instances. guidControl is the exception and starts null.
 */
using System.Collections.Generic;

namespace BVModels
{
	public class GlobalState
	{
		public int version;
		public string bvId = string.Empty;
		public string saveAlias = string.Empty;
		public Dictionary<string, SocialAccount> socialAccounts = new Dictionary<string, SocialAccount>();
		public double lastSystemTime;
		public int timeInfractionCount;
		public double timeInfractionAmount;
		public bool wasLastSaveOnline;
		public bool recordMetrics;
		public bool recordAnalytics;
		public GuidControl guidControl;
		public List<string> usedGiftIds = new List<string>();
		public PlayerDataState playerData = new PlayerDataState();
		public GameDataState gameData = new GameDataState();
	}
}
