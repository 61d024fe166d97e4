using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Two players on one server stand-in, each linked to a Game Center account the server knows
	/// (nobody signs in; the server hands the link out at login): Alice played once and quit, so her den is
	/// saved on the server; Bob is playing. One of them runs at a time, each in its own data folder.</summary>
	public sealed class SocialWorld : IDisposable
	{
		public readonly GameServer server = new GameServer(0, 0);
		readonly Dictionary<string, string> _paths = new Dictionary<string, string>();
		/// <summary>Who is playing now.</summary>
		public string current;

		public SocialWorld()
		{
			server.Start();
			server.Seed("Alice", "gc", "G:alice");
			server.Seed("Bob", "gc", "G:bob");
			Assert.True(Play("Alice"), "Alice not loaded");
			Assert.True(Play("Bob"), "Bob not loaded");
			// Bob's daily bonus comes first; closed, it leaves Bob in his den with nothing open.
			Assert.True(CloseWhenShown("Popup_Daily_Bonus"), "no daily bonus");
		}

		/// <summary>Unless that player is running (and no fresh start is asked for), quits whoever runs and
		/// starts that player: a new one through the name popup with the tutorial skipped, a known one from
		/// the save in their folder.</summary>
		public bool Play(string name, bool fresh = false)
		{
			if (current == name && !fresh && SceneControl.gameFullyLoaded)
				return true;
			HostRunner.Stop();
			current = name;
			if (!_paths.ContainsKey(name))
			{
				_paths[name] = JobGame.NewDataPath();
				return JobGame.FirstLaunch(_paths[name], server, name);
			}
			HostRunner.Start(_paths[name], server);
			return JobGame.RunUntilFullyLoaded();
		}

		/// <summary>Waits for the popup, then taps its own button of that name.</summary>
		public static bool TapInPopup(string popup, string button, float timeout = 15f)
		{
			GameObject go = null;
			if (!HostRunner.RunUntil(() => (go = GameObject.Find(popup)) != null && go.transform.Find(button) != null, timeout, false))
				return false;
			JobGame.Tap(go.transform.Find(button).gameObject);
			HostRunner.Run(0.5f);
			return true;
		}

		public static bool CloseWhenShown(string popup) => TapInPopup(popup, "buttonHide") && GameObject.Find(popup) == null;

		/// <summary>The buddy list's row for that buddy, once the list is open.</summary>
		public static Button_BuddyItem Row(string alias) => UnityEngine.Object.FindObjectsOfType(typeof(Button_BuddyItem)).Cast<Button_BuddyItem>()
			.FirstOrDefault(b => b.gameObject.activeInHierarchy && b.userDef != null && b.userDef.alias == alias);

		public void Dispose()
		{
			HostRunner.Stop();
			server.Dispose();
			foreach (string path in _paths.Values)
				JobGame.DeleteFolder(path);
		}
	}

	[CollectionDefinition("social")]
	public class SocialCollection : ICollectionFixture<SocialWorld>
	{
	}

	[Collection("social")]
	public class FriendTests
	{
		readonly SocialWorld _world;

		public FriendTests(SocialWorld world) => _world = world;

		[Fact]
		public void BuddyListShowsTheOtherPlayerWhoseDenCanBeVisitedThenHome()
		{
			string me = _world.current, buddy = me == "Bob" ? "Alice" : "Bob";
			int myStars = PlayerData.instance.stars;
			Assert.True(GameStart.Tap("buddyListBtn"));
			Button_BuddyItem row = SocialWorld.Row(buddy);
			Assert.NotNull(row);
			Assert.Equal(buddy, row.labelUserName.text);
			Assert.True(row.userDef.hasBVille);

			JobGame.Tap(row.buttonVisit);
			Assert.True(HostRunner.RunUntil(() => !SceneControl.gameFullyLoaded, 5f) && GameStart.RunUntilFullyLoaded());
			Assert.True(UserControl.IsVisitingBuddy);
			Assert.Equal(buddy, MonoSingleton<HUD_TopBar>.instance.labelName.text);
			Assert.NotEqual(myStars, PlayerData.instance.stars);

			Assert.True(GameStart.Tap("buttonGoHome"));
			Assert.True(HostRunner.RunUntil(() => !SceneControl.gameFullyLoaded, 5f) && GameStart.RunUntilFullyLoaded());
			Assert.True(UserControl.IsMyDen);
			Assert.Equal(me, UserControl.saveAliasOfCurrentPlayer);
			// Nothing of the buddy's den was saved as the player's.
			Assert.Equal(myStars, PlayerData.instance.stars);
		}

		/// <summary>The buddy list's random visit goes to a den with a save other than the player's own.</summary>
		[Fact]
		public void RandomVisitShowsAnotherPlayersDen()
		{
			string me = _world.current;
			Assert.True(GameStart.Tap("buddyListBtn"));
			JobGame.Press("Buddy_List", "Visit_Random");
			Assert.True(HostRunner.RunUntil(() => !SceneControl.gameFullyLoaded, 5f) && GameStart.RunUntilFullyLoaded());
			Assert.True(UserControl.IsVisitingBuddy);
			Assert.Equal(me == "Bob" ? "Alice" : "Bob", MonoSingleton<HUD_TopBar>.instance.labelName.text);
			Assert.True(GameStart.Tap("buttonGoHome"));
			Assert.True(HostRunner.RunUntil(() => !SceneControl.gameFullyLoaded, 5f) && GameStart.RunUntilFullyLoaded());
		}

		/// <summary>The analytics job: the server turned recording on at login; opening the buddy list is a
		/// record, sent by the timed AnalyticsControl.saveData as seven lines to the server's socket.</summary>
		[Fact]
		public void OpeningTheBuddyListReachesTheAnalyticsSocket()
		{
			Assert.True(GameStart.Tap("buddyListBtn"));
			Assert.True(SocialWorld.CloseWhenShown("Popup_Buddy_List"));
			AnalyticsControl.saveData();
			Assert.True(HostRunner.RunUntil(() => _world.server.AnalyticsLines.Contains("/buddyList"), 5f));
			List<string> lines = _world.server.AnalyticsLines.ToList();
			int at = lines.IndexOf("/buddyList");
			Assert.Equal(UserControl.bvIdOfCurrentPlayer, lines[at - 4]);
		}
	}
}
