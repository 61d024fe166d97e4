/*
 * Buys one bunny in the shop with gems, checks it arrives in the inventory named from its species,
 * then drags its bunny-bar button into the den. The live bunny must keep the item's guid, name and
 * def, stand idle on the drop tile and be gone from the inventory. The JobGame fixture supplies
 * the started game.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>A bunny bought in the store goes to the inventory; dragged off the bunny bar into the den it becomes a
	/// live bunny there.</summary>
	public class InventoryBunnyTests : IClassFixture<JobGame>
	{
		const string Cactus = "0x512bd78f001c002d";

		public InventoryBunnyTests(JobGame game) => game.AssertLoaded();

		[Fact]
		public void BunnyBoughtInTheShopIsDraggedFromTheBarIntoTheDen()
		{
			string log = JobGame.Capture(() =>
			{
				int gems = PlayerData.instance.gems;
				JobGame.Tap("shopBtn");
				JobGame.Press("Shop", "Bunnies");
				var page = (Popup_Store_Category)JobGame.Popup("ShopCategory");
				// Each store button with this bunny's defID is tapped before Buy is pressed in the
				// Store_Buy_Item popup.
				foreach (Transform b in page.scroller.buttonsGroup)
					if (b.GetComponent<Button_Store>().itemDef.defID == Cactus)
						JobGame.Tap(b.gameObject);
				JobGame.Press("Store_Buy_Item", "Buy");
				Assert.Equal(gems - 80, PlayerData.instance.gems);
				InventoryItem bought = Assert.Single(PlayerData.instance.inventoryItemList, i => i.itemDef.defID == Cactus);
				// Named at random from its species' names, as a bunny spawned in the den is.
				Assert.Contains(bought.bunnyName, BreedData.instance.GetSpeciesDefWithID(bought.itemDef.bunnySpeciesID).names);
				JobGame.Press("Store_Buy_Item", "Hide");
				JobGame.Press(page, "Close");

				Assert.True(JobGame.Tap("bunnyBtn"));
				HostRunner.Run(0.5f, false);
				Button_Inventory button = GardenGame.BarButton(bought.itemDef.name);
				Assert.Equal(bought.bunnyName, button.labelName.text);
				JobGame.Look(new Vector3(3f, -1f, 0f));
				// The drop is aimed half a unit above (3, -1), where the bunny is expected
				// afterwards, so it lands on that tile.
				GardenGame.Drag(JobGame.HudScreen(button.transform), JobGame.WorldScreen(new Vector3(3f, -0.5f, 0f)));
				HostRunner.Run(1f, false);
				// Assert.Single fails if any other bunny is in the den, so the fixture's den must
				// hold none.
				FSMBunny bunny = Assert.Single(Zone.instance.bunniesGroup.GetComponentsInChildren<FSMBunny>());
				Assert.Equal(bought.guid, bunny.guid);
				Assert.Equal(bought.bunnyName, bunny.name);
				Assert.Equal(Cactus, bunny.itemDef.defID);
				Assert.Equal(new Vector2(3f, -1f), (Vector2)bunny.transform.position);
				Assert.Equal("Idle Anim", bunny.GetComponent<SimpleStateMachine>().GetCurrentState());
				Assert.DoesNotContain(PlayerData.instance.inventoryItemList, i => i.itemDef.defID == Cactus);
			});
			Assert.DoesNotContain("Exception", log);
		}
	}
}
