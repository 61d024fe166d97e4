using System.Linq;
using Xunit;

namespace Game.Tests
{
	/// <summary>Every chart, served by the server stand-in in the CSVCharts bundle, read by the game's own
	/// loaders in the order the start joins them (ItemData, PlayerData, WorldData, BugData, BreedData, QuestData, CountData).</summary>
	[Collection("game")]
	public class ChartTests
	{
		readonly GameStart _game;

		public ChartTests(GameStart game) => _game = game;

		[Fact]
		public void EveryChartLoadsThroughItsLoader()
		{
			Assert.True(_game.fullyLoaded);
			Assert.Contains("CSVCharts from URL=" + _game.server.AssetURL, _game.log);
			string[] complaints = _game.log.Split('\n')
				.Where(l => l.StartsWith("Error:") || l.StartsWith("ERROR") || l.Contains("CSV:") || l.Contains("Exception"))
				.ToArray();
			Assert.True(complaints.Length == 0, string.Join("\n", complaints));
			foreach (KeyValuePair<string, int> defs in _game.defCounts)
				Assert.True(defs.Value > 0, defs.Key + " is empty");
		}
	}
}
