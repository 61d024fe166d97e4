using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Switching burrows: the settings' Main Menu goes back to the menu with the saves on this device listed;
	/// playing one loads its den again. Nobody is signed in.</summary>
	public class AccountTests : IClassFixture<JobGame>
	{
		public AccountTests(JobGame game) => game.AssertLoaded();

		[Fact]
		public void SettingsMainMenuListsTheSaveAndPlaysIt()
		{
			string log = JobGame.Capture(() =>
			{
				int stars = PlayerData.instance.stars;
				Assert.True(JobGame.Tap("settingsBtn"));
				JobGame.Press("Settings", "MainMenu");
				var list = (Popup_Switch_Accounts)JobGame.Popup("MM_Switch_User");
				Assert.True(HostRunner.RunUntil(() => list.shown && !SceneControl.gameFullyLoaded, 20f, false));
				Button_SwitchUserItem save = Assert.Single(list.scroller.buttonsGroup.GetComponentsInChildren<Button_SwitchUserItem>());
				Assert.StartsWith(JobGame.PlayerName + "_", save.name);
				JobGame.Press(save, "Play");
				Assert.True(HostRunner.RunUntil(() => SceneControl.gameFullyLoaded, 20f, false));
				Assert.Equal(JobGame.PlayerName, UserControl.saveAliasOfCurrentPlayer);
				Assert.Equal(stars, PlayerData.instance.stars);
			});
			Assert.DoesNotContain("Exception", log);
		}
	}

	/// <summary>One linked player's den on two devices (a data folder each) when a save never reached the server: the start
	/// asks which den to keep, the device's (State1) or the server's (State2).</summary>
	public class ConflictTests
	{
		static void Copy(string from, string to)
		{
			foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
				Directory.CreateDirectory(dir.Replace(from, to));
			foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
				File.Copy(file, file.Replace(from, to), true);
		}

		// Starts the den in that folder; the conflict popup comes up instead of the den, and its choice loads one.
		static void ChooseAtStart(string dataPath, GameServer server, string choice)
		{
			HostRunner.Start(dataPath, server);
			Assert.True(HostRunner.RunUntil(() => HUDManager.instance != null && JobGame.Shown("Conflicting_States"), 60f));
			JobGame.Press("Conflicting_States", choice);
			Assert.True(JobGame.RunUntilFullyLoaded());
		}

		[Fact]
		public void AnOfflineSaveOnAnotherDeviceAsksWhichDenToKeep()
		{
			using var server = new GameServer(0, 0);
			server.Start();
			server.Seed("Ann", "gc", "G:ann");
			string device = JobGame.NewDataPath(), other = JobGame.NewDataPath();
			try
			{
				string log = JobGame.Capture(() =>
				{
					Assert.True(JobGame.FirstLaunch(device, server, "Ann"));
					int saved = PlayerData.instance.gems;
					HostRunner.Stop();
					// Played again with the server gone: the save after the device's pause stays on it, with a dance floor bought.
					HostRunner.Start(device, server);
					Assert.True(JobGame.RunUntilFullyLoaded());
					server.Stop();
					EngineHost.ApplicationPause(true);
					HostRunner.Run(1f);
					EngineHost.ApplicationPause(false);
					HostRunner.Run(3f);
					Assert.Null(StoreTests.Buy("Furnishing", "DanceFloor"));
					HostRunner.Stop();
					// The same folder on another device, with the server back: the server's den is picked there.
					Copy(device, other);
					server.Start();
					ChooseAtStart(other, server, "Select:State2");
					Assert.Equal(saved, PlayerData.instance.gems);
					HostRunner.Stop();
					// The first device now: its own den is picked.
					ChooseAtStart(device, server, "Select:State1");
					Assert.Equal(saved - 10, PlayerData.instance.gems);
				});
				Assert.DoesNotContain("Exception", log);
			}
			finally
			{
				HostRunner.Stop();
				JobGame.DeleteFolder(device);
				JobGame.DeleteFolder(other);
			}
		}
	}
}
