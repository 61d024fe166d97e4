using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The store: the shop's categories list their items; the buy popup pays with gems or stars through
	/// PlayerData, refuses what the player may not buy, and a real-money pack goes to the billing stand-in.</summary>
	public class StoreTests : IClassFixture<JobGame>
	{
		readonly JobGame _game;

		public StoreTests(JobGame game)
		{
			_game = game;
			game.AssertLoaded();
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
		internal static string Buy(string category, string defName, int level = 3)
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

		/// <summary>The log job: the server turned metrics on at login; a purchase is a currency entry, sent in the
		/// timed "me" batch.</summary>
		[Fact]
		public void PurchaseReachesTheServersLog()
		{
			Assert.Null(Buy("Furnishing", "DanceFloor"));
			string player = "currency|" + UserControl.bvIdOfCurrentPlayer + "|", spend = "|Gems|-10|" + PlayerData.instance.gems + "|Store|Furniture|" + BreedTests.DanceFloorDef;
			Assert.True(HostRunner.RunUntil(() => _game.server.MetricsLines.Any(l => l.StartsWith(player) && l.EndsWith(spend)), 250f, false),
				string.Join("\n", _game.server.MetricsLines));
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

		[Fact]
		public void AGemPackShowsItsGemsInTheListAndTheBuyPopup()
		{
			GameStart.Tap("shopBtn");
			JobGame.Press("Shop", "Stars");
			var page = (Popup_Store_Category)JobGame.Popup("ShopCategory");
			Button_Store pack = page.scroller.buttonsGroup.GetComponentsInChildren<Button_Store>().First(b => b.itemDef.defName == "Gems_100");
			Assert.Equal("100 Gems", pack.labelName.text);
			JobGame.Tap(pack.gameObject);
			Assert.Equal("100 Gems", ((Popup_Store_Buy_Item)JobGame.Popup("Store_Buy_Item")).labelName.text);
			JobGame.Press("Store_Buy_Item", "Hide");
			JobGame.Press(page, "Close");
		}
	}
}
