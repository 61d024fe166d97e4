using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The start the garden and furniture tests share (JobGame's), and the drags off the item bars they make.</summary>
	public sealed class GardenGame : JobGame
	{
		/// <summary>The bar's button for that item (its name ends with the def name).</summary>
		public static Button_Inventory BarButton(string defName)
		{
			foreach (Transform b in Popup_ModeBar_Inventory.instance.scroller.buttonsGroup)
				if (b.name.EndsWith(defName))
					return b.GetComponent<Button_Inventory>();
			return null;
		}

		/// <summary>A finger put down at from and held there (a bunny lifts after a hold), pulled straight up off the bar
		/// (the drag starts past 50 px, the next move picks a pull over a scroll) then on to to, and lifted there.</summary>
		public static void Drag(Vector2 from, Vector2 to) => Drag(from, () => to);

		/// <summary>As Drag(from, to), the finger following a target that may move, such as a bunny walking.</summary>
		public static void Drag(Vector2 from, Func<Vector2> to)
		{
			EngineHost.TouchDown(from);
			HostRunner.Run(0.5f, false);
			EngineHost.TouchMove(from + new Vector2(0f, 60f));
			HostRunner.Frame(false);
			for (int i = 1; i <= 10; i++)
			{
				EngineHost.TouchMove(Vector2.Lerp(from + new Vector2(0f, 90f), to(), (i - 1) / 9f));
				HostRunner.Frame(false);
			}
			EngineHost.TouchUp(to());
			HostRunner.Run(0.3f, false);
		}
	}

	[CollectionDefinition("garden")]
	public class GardenCollection : ICollectionFixture<GardenGame>
	{
	}

	[Collection("garden")]
	public class PlantTests
	{
		const string CarrotSeeds = "CarrotSeeds", Carrot = "0x512bd78f001c0120";

		readonly GardenGame _game;

		public PlantTests(GardenGame game)
		{
			_game = game;
			game.AssertLoaded();
		}

		static PlantPatch Patch(int i) => Zone.instance.plantPatchesGroup.GetChild(i).GetComponent<PlantPatch>();

		// Taps the clear patch (opens the seed bar) and drags the carrot packet from the bar to the world point `to`.
		static void DragSeedsFromBarTo(PlantPatch patch, Vector3 to)
		{
			GardenGame.Look(new Vector3(patch.transform.position.x, -1f));
			Assert.True(GameStart.Tap(patch.name));
			HostRunner.Run(0.5f, false);
			Assert.True(HUDManager.instance.GetPopupPrefabWithName("ModeBar_Seed").shown);
			GardenGame.Drag(GardenGame.HudScreen(GardenGame.BarButton(CarrotSeeds).transform), GardenGame.WorldScreen(to));
		}

		[Fact]
		public void SeedPacketOnAPatchGrowsAndThePickedVeggieGoesToTheInventory()
		{
			string log = GameStart.Capture(() =>
			{
				PlantPatch patch = Patch(0);
				int gems = PlayerData.instance.gems;
				DragSeedsFromBarTo(patch, patch.transform.position);
				Assert.Equal(PlantPatchCurrentState.GrowingPlant, patch.state);
				Assert.Equal(Carrot, patch.plantDef.defID);
				Assert.Equal(gems - 2, PlayerData.instance.gems);
				Assert.All(patch.plantSpotArray[2].plantSpots, spot => Assert.Equal(1, spot.childCount));

				Assert.True(HostRunner.RunUntil(() => patch.state == PlantPatchCurrentState.FullGrownPlant, 40f, false));
				Assert.True(GameStart.Tap("Carrot Patch"));
				Assert.Equal(PlantPatchCurrentState.Clear, patch.state);
				Assert.Contains(PlayerData.instance.inventoryItemList, i => i.itemDef.defID == Carrot);
			});
			Assert.DoesNotContain("Exception", log);
		}

		[Fact]
		public void SeedPacketDroppedAwayFromAPatchIsNotCharged()
		{
			PlantPatch patch = Patch(1);
			int gems = PlayerData.instance.gems;
			DragSeedsFromBarTo(patch, patch.transform.position + new Vector3(0f, -3f, 0f));
			Assert.Equal(PlantPatchCurrentState.Clear, patch.state);
			Assert.Equal(gems, PlayerData.instance.gems);
			Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(SeedPacketDragObject)));
		}

		[Fact]
		public void PlantingAnOvergrownPatchClearsTheOvergrowth()
		{
			// The last patch starts overgrown; a saved plant for it is set with PlantSeed when the den loads.
			PlantPatch patch = Patch(3);
			patch.CreateOvergrowth();
			Assert.Equal(PlantPatchCurrentState.Overgrown, patch.state);
			patch.PlantSeed(Carrot);
			HostRunner.Run(0.1f, false);
			Assert.Equal(PlantPatchCurrentState.GrowingPlant, patch.state);
			Assert.DoesNotContain(patch.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("PlantPatch_Overgrowth"));
		}

		[Fact]
		public void FinishingNowNeedsStarsCoveringTheCost()
		{
			PlantPatch patch = Patch(2);
			patch.PlantSeed(Carrot);
			int stars = PlayerData.instance.stars;
			patch.FinishGrowingNow(stars + 1);
			Assert.Equal(PlantPatchCurrentState.GrowingPlant, patch.state);
			Assert.Equal(stars, PlayerData.instance.stars);
			patch.FinishGrowingNow(stars);
			Assert.Equal(PlantPatchCurrentState.FullGrownPlant, patch.state);
			Assert.Equal(0, PlayerData.instance.stars);
		}
	}
}
