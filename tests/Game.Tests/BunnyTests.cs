using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>One den shared by the dig, bunny and breed tests (each at its own tiles): JobGame's start, and the
	/// bunnies they place.</summary>
	public sealed class DenGame : JobGame
	{
		public const string PeckDef = BunnyDefIds.DUST_0, CactusDef = BunnyDefIds.SUN_0, CarrotDef = "0x512bd78f001c0120";

		/// <summary>Two levels up by the debug menu's cheat: room in the den (LevelChart's BunnyCount) for the tests' bunnies.</summary>
		public DenGame()
		{
			if (!fullyLoaded)
				return;
			Tap("objectDebug");
			Press("Debug", "Level:Plus");
			Press("Debug", "Level:Plus");
			Press("Debug", "Hide");
		}

		/// <summary>A bunny placed in the den as the save loader places one.</summary>
		public static FSMBunny Spawn(string name, int x, int y, int experience = 0, float energy = 5f, string defID = PeckDef)
		{
			FSMBunny bunny = BunnySpawner.instance.SpawnBunny(new BunnySpawnProps { name = name, tilePos = new Vector2(x, y), bunnyDefID = defID, experience = experience, energy = energy });
			HostRunner.Run(0.5f, false);
			return bunny;
		}

		public static string State(Component c) => c.GetComponent<SimpleStateMachine>().GetCurrentState();

		/// <summary>The bunny held until it lifts, and dropped just over the furniture, where its seat is looked for
		/// (FSMBunny.furnitureDepth, z 2).</summary>
		public static void DragOnto(FSMBunny bunny, Furniture furniture) =>
			GardenGame.Drag(HostRunner.ScreenPoint(bunny.touchCollider.gameObject),
				WorldScreen(new Vector3(furniture.transform.position.x, furniture.collider.bounds.max.y + 0.7f, 2f)));
	}

	[CollectionDefinition("den")]
	public class DenCollection : ICollectionFixture<DenGame>
	{
	}

	/// <summary>Keeping bunnies: feed from the food bar, select, poke; energy, experience and level.</summary>
	[Collection("den")]
	public class BunnyTests
	{
		readonly DenGame _den;

		public BunnyTests(DenGame den)
		{
			_den = den;
			den.AssertLoaded();
		}

		[Fact]
		public void FeedLevelsUpThenTapAndPoke()
		{
			string log = GameStart.Capture(() =>
			{
				FSMBunny bunny = DenGame.Spawn("Bun", 1, 0, 25, 2f);
				Assert.Equal(1, bunny.level);
				Assert.Equal(10f, bunny.maxEnergy);
				// A carrot from the food bar dragged onto the bunny.
				PlayerData.instance.AddInventoryItemWithDefID(DenGame.CarrotDef, true);
				DenGame.Look(bunny.transform.position, true);
				Assert.True(GameStart.Tap("foodBtn"));
				HostRunner.Run(0.5f, false);
				GardenGame.Drag(GameStart.HudScreen(GardenGame.BarButton("Carrot").transform), () => GameStart.WorldScreen(bunny.transform.position));
				Assert.Equal("Eat Food From Drag", DenGame.State(bunny));
				Assert.Equal(10f, bunny.energy);
				Assert.Equal(30, bunny.experience);
				Assert.Equal(2, bunny.level);
				// The fanfare runs, then the new level's energy is filled.
				HostRunner.Run(3f, false);
				Assert.Equal(20f, bunny.maxEnergy);
				Assert.Equal(20f, bunny.energy);
				DenGame.Look(bunny.transform.position, true);
				GameStart.Tap("Bun");
				Assert.True(bunny.transform == Zone.instance.selectedBunny, DenGame.State(bunny) + " " + JobGame.ShownPopups());
				HostRunner.Run(2f, false);
				Assert.Equal("Attention", DenGame.State(bunny));
				// The bunny card shows; its poke button plays the poke clip.
				Assert.True(HUDManager.instance.GetPopupPrefabWithName("Bunny_Card").shown);
				DenGame.Press("Bunny_Card", "BunnyTap");
				Assert.True(bunny.GetComponentInChildren<Animation>().IsPlaying("poke"));
			});
			Assert.DoesNotContain("Exception", log);
		}
	
		[Fact]
		public void RestingPastHalfEnergyIsDroppedWhole()
		{
			FSMBunny bunny = DenGame.Spawn("Rest", 2, 0, 0, 4f);
			bunny.energy = 4f;
			bunny.AddEnergy(0.5f, true, false);
			Assert.Equal(4.5f, bunny.energy);
			bunny.AddEnergy(1f, true, false);
			Assert.Equal(4.5f, bunny.energy);
			bunny.SubEnergy(10f, false);
			Assert.Equal(0f, bunny.energy);
		}
	}
}
