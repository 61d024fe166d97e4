using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>A first launch with the tutorial skipped, run until fully loaded, the daily bonus closed by its own
	/// button. Shared by the tests of one class; each test leaves no popup open.</summary>
	public sealed class JobGame : IDisposable
	{
		readonly string _dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		readonly GameServer _server = new GameServer(0, 0);
		public readonly bool fullyLoaded;
		public readonly string log;
		/// <summary>Stars before and after the daily bonus was closed.</summary>
		public readonly int starsBeforeBonus, starsAfterBonus;

		public JobGame()
		{
			_server.Start();
			bool loaded = false;
			int before = 0, after = 0;
			log = GameStart.Capture(() =>
			{
				HostRunner.Start(_dataPath, _server);
				loaded = HostRunner.RunUntil(() => GameObject.Find("buttonName") != null, 20f)
					&& GameStart.Tap("buttonName") && HostRunner.Type(GameStart.PlayerName) && GameStart.Tap("buttonPlay")
					&& HostRunner.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(TutorialManager)) != null, 20f);
				if (!loaded)
					return;
				((TutorialManager)UnityEngine.Object.FindObjectOfType(typeof(TutorialManager))).skipTutorial = true;
				loaded = GameStart.RunUntilFullyLoaded() && HostRunner.RunUntil(() => Shown("Daily_Bonus"), 10f);
				before = PlayerData.instance.stars;
				Press(Popup("Daily_Bonus"), "Hide");
				after = PlayerData.instance.stars;
			});
			fullyLoaded = loaded;
			starsBeforeBonus = before;
			starsAfterBonus = after;
		}

		public static Popup Popup(string name) => HUDManager.instance.GetPopupPrefabWithName(name);

		public static bool Shown(string name) => Popup(name).shown && Popup(name).gameObject.activeInHierarchy;

		/// <summary>Taps the active button under the popup that sends this action.</summary>
		public static void Press(Component popup, string action) =>
			Tap(Array.Find(popup.GetComponentsInChildren<Button>(), b => b.releaseAction == action && b.gameObject.activeInHierarchy).gameObject);

		/// <summary>A touch at the screen point of this HUD object, as HostRunner.Tap does for a name.</summary>
		public static void Tap(GameObject go)
		{
			Vector3 p = MonoSingletonNoCreate<InputManager>.instance.hud_Camera.WorldToScreenPoint(go.GetComponent<Collider>().bounds.center);
			EngineHost.Touch(new Vector2(p.x, p.y));
			HostRunner.Run(0.2f, false);
		}

		public void Dispose()
		{
			HostRunner.Stop();
			_server.Dispose();
			try
			{
				Directory.Delete(_dataPath, true);
			}
			catch (IOException)
			{
			}
		}
	}

	/// <summary>The store: the shop's categories list their items; the buy popup pays with gems or stars through
	/// PlayerData, refuses what the player may not buy, and a real-money pack goes to the billing stand-in.</summary>
	public class StoreTests : IClassFixture<JobGame>
	{
		readonly JobGame _game;

		public StoreTests(JobGame game)
		{
			_game = game;
			Assert.True(game.fullyLoaded, game.log.Length > 3000 ? game.log.Substring(game.log.Length - 3000) : game.log);
		}

		static int Owned(string defName)
		{
			int owned = 0;
			foreach (InventoryItem item in PlayerData.instance.inventoryItemList)
				if (item.itemDef != null && item.itemDef.defName == defName)
					owned += item.ownedNumber;
			return owned;
		}

		// Shop → category → the item's button → Buy; returns the dialog text the buy left open, if any.
		static string Buy(string category, string defName, int level = 3)
		{
			string dialog = null;
			string log = GameStart.Capture(() =>
			{
				PlayerData.instance.level = level;
				GameStart.Tap("shopBtn");
				JobGame.Press(JobGame.Popup("Shop"), category);
				var page = (Popup_Store_Category)JobGame.Popup("ShopCategory");
				Assert.True(page.shown);
				Transform item = null;
				foreach (Transform b in page.scroller.buttonsGroup)
					if (b.GetComponent<Button_Store>().itemDef.defName == defName)
						item = b;
				JobGame.Tap(item.gameObject);
				var buy = (Popup_Store_Buy_Item)JobGame.Popup("Store_Buy_Item");
				Assert.True(JobGame.Shown("Store_Buy_Item"));
				Assert.Equal(defName, buy.itemDef.defName);
				JobGame.Press(buy, "Buy");
				HostRunner.Run(0.5f, false);
				foreach (string name in new[] { "OK_Dialog", "Warning", "Generic_Dialog" })
					if (JobGame.Shown(name))
					{
						Popup p = JobGame.Popup(name);
						dialog = p is Popup_OK_Dialog ok ? ok.dialogText : ((Popup_Description)p).dialogText;
						JobGame.Press(JobGame.Popup(name), "Hide");
					}
				JobGame.Press(buy, "Hide");
				JobGame.Press(page, "Close");
				Assert.False(page.shown);
			});
			Assert.DoesNotContain("Exception", log);
			return dialog;
		}

		[Fact]
		public void BuysFurnitureWithGemsInTheShop()
		{
			int gems = PlayerData.instance.gems, owned = Owned("DanceFloor");
			Assert.Null(Buy("Furnishing", "DanceFloor"));
			Assert.Equal(gems - 10, PlayerData.instance.gems);
			Assert.Equal(owned + 1, Owned("DanceFloor"));
		}

		[Fact]
		public void StarItemIsPaidInStarsAndSoldOnlyOnce()
		{
			int stars = PlayerData.instance.stars, gems = PlayerData.instance.gems;
			Assert.Null(Buy("Furnishing", "Lamp"));
			Assert.Equal(stars - 5, PlayerData.instance.stars);
			Assert.Equal(gems, PlayerData.instance.gems);
			Assert.Equal(1, Owned("Lamp"));

			Assert.Equal("You can only buy one of these!", Buy("Furnishing", "Lamp"));
			Assert.Equal(stars - 5, PlayerData.instance.stars);
			Assert.Equal(1, Owned("Lamp"));
		}

		[Fact]
		public void ItemAboveThePlayersLevelIsRefused()
		{
			int gems = PlayerData.instance.gems;
			Assert.Equal("You need to level up before you can buy this!", Buy("Furnishing", "Mine_Red"));
			Assert.Equal(gems, PlayerData.instance.gems);
			Assert.Equal(0, Owned("Mine_Red"));
		}

		[Fact]
		public void ItemThePlayerCannotAffordIsRefused()
		{
			int gems = PlayerData.instance.gems, owned = Owned("DanceFloor");
			PlayerData.instance.gems = 9;
			try
			{
				Assert.Equal("You need more Gems!", Buy("Furnishing", "DanceFloor"));
				Assert.Equal(9, PlayerData.instance.gems);
				Assert.Equal(owned, Owned("DanceFloor"));
			}
			finally
			{
				PlayerData.instance.gems = gems;
			}
		}

		[Fact]
		public void RealMoneyPackAnswersUnpaid()
		{
			int stars = PlayerData.instance.stars, gems = PlayerData.instance.gems;
			Assert.StartsWith("Purchase failed!", Buy("Stars", "Stars_10"));
			Assert.Equal(stars, PlayerData.instance.stars);
			Assert.Equal(gems, PlayerData.instance.gems);
		}
	}
}
