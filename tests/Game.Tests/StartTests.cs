using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The host runs the game from its first scene, and a second start resumes from the save.</summary>
	[Collection("game")]
	public class StartTests
	{
		readonly GameStart _game;

		public StartTests(GameStart game) => _game = game;

		[Fact]
		public void FirstLaunchReachesFullyLoadedWithASave()
		{
			_game.AssertLoaded();
			Assert.NotEmpty(_game.SaveFiles());
			Assert.DoesNotContain("Exception", _game.log);
		}

		[Fact]
		public void SecondStartResumesFromTheSave()
		{
			_game.AssertLoaded();
			int stars = PlayerData.instance.stars + 123;
			PlayerData.instance.AddStars(123);
			// Quitting saves to disk; the next start is a fresh process for the game, with the same data folder.
			HostRunner.Stop();
			string log = GameStart.Capture(() =>
			{
				HostRunner.Start(_game.dataPath, _game.server);
				Assert.True(GameStart.RunUntilFullyLoaded(), "not fully loaded");
			});
			Assert.DoesNotContain("first time user", log);
			Assert.Contains("Using LOCAL game state", log);
			Assert.Equal(GameStart.PlayerName, UserControl.saveAliasOfCurrentPlayer);
			Assert.Equal(stars, PlayerData.instance.stars);
			Assert.DoesNotContain("Exception", log);
		}
	}
}
