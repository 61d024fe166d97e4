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
}
