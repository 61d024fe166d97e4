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

		/// <summary>Settings → Main Menu: the switch-user list, once the den is left.</summary>
		internal static Popup_Switch_Accounts OpenList()
		{
			Assert.True(JobGame.Tap("settingsBtn"));
			JobGame.Press("Settings", "MainMenu");
			var list = (Popup_Switch_Accounts)JobGame.Popup("MM_Switch_User");
			Assert.True(HostRunner.RunUntil(() => list.shown && !SceneControl.gameFullyLoaded, 20f, false));
			return list;
		}

		internal static Button_SwitchUserItem[] Rows(Popup_Switch_Accounts list) => list.scroller.buttonsGroup.GetComponentsInChildren<Button_SwitchUserItem>();

		[Fact]
		public void SettingsMainMenuListsTheSaveAndPlaysIt()
		{
			string log = JobGame.Capture(() =>
			{
				int stars = PlayerData.instance.stars;
				Button_SwitchUserItem save = Assert.Single(Rows(OpenList()));
				Assert.StartsWith(JobGame.PlayerName + "_", save.name);
				JobGame.Press(save, "Play");
				Assert.True(HostRunner.RunUntil(() => SceneControl.gameFullyLoaded, 20f, false));
				Assert.Equal(JobGame.PlayerName, UserControl.saveAliasOfCurrentPlayer);
				Assert.Equal(stars, PlayerData.instance.stars);
			});
			Assert.DoesNotContain("Exception", log);
		}

		/// <summary>Settings → Account, link with nobody signed in: Game Center's login fails at once and tells
		/// nothing; Facebook's shows the log-out notice. The loading spinner shown for the login is gone either way.</summary>
		[Fact]
		public void LinkingWithNobodySignedInLeavesNoSpinnerUp()
		{
			string log = JobGame.Capture(() =>
			{
				Assert.True(JobGame.Tap("settingsBtn"));
				JobGame.Press("Settings", "Account");
				JobGame.Press("Settings_Account_Android", "GCLink");
				Assert.Equal("Settings_Account_Android", JobGame.ShownPopups());
				JobGame.Press("Settings_Account_Android", "FBLink");
				Assert.Equal("MM_Notice_LogOut, Settings_Account_Android", JobGame.ShownPopups());
				JobGame.Press("MM_Notice_LogOut", "Hide");
				JobGame.Press("Settings_Account_Android", "Hide");
			});
			Assert.DoesNotContain("Exception", log);
		}
	}

	/// <summary>A second player on the device, made from the switch-user list.</summary>
	public class NewPlayerTests : IClassFixture<JobGame>
	{
		public NewPlayerTests(JobGame game) => game.AssertLoaded();

		/// <summary>The list's New Player makes Carol; both players are played from the list; deleting both
		/// leaves the first-play popup, not the menu's front.</summary>
		[Fact]
		public void SecondPlayerFromTheListThenBothDeleted()
		{
			string log = JobGame.Capture(() =>
			{
				Popup_Switch_Accounts list = AccountTests.OpenList();
				JobGame.Press(list, "NewUser");
				Popup newPlayer = JobGame.Popup("MM_New_User_First_Start");
				Assert.Equal("Make New Player", newPlayer.titleLabel.text);
				Assert.True(JobGame.Tap("buttonName") && HostRunner.Type("Carol") && JobGame.Tap("buttonPlay"));
				Assert.True(JobGame.RunUntilFullyLoaded());
				foreach (string name in new[] { JobGame.PlayerName, "Carol" })
				{
					JobGame.Press(Assert.Single(AccountTests.Rows(AccountTests.OpenList()), r => r.name.StartsWith(name + "_")), "Play");
					Assert.True(JobGame.RunUntilFullyLoaded());
					Assert.Equal(name, UserControl.saveAliasOfCurrentPlayer);
				}

				list = AccountTests.OpenList();
				JobGame.Press(list, "Edit");
				for (int left = 2; left > 0; left--)
				{
					JobGame.Press(AccountTests.Rows(list)[0], "Delete");
					JobGame.Press("YesNo_Dialog", "Yes");
					Assert.Equal(left - 1, AccountTests.Rows(list).Length);
				}
				JobGame.Press(list, "Hide");
				Assert.Equal("MM_New_User_First_Start", JobGame.ShownPopups());
				Assert.Equal("Welcome to Tunnel Town!", newPlayer.titleLabel.text);
				Assert.Null(GameObject.Find("MainMenuButtons"));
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
