using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>One den shared by the dig, bunny and breed tests (each at its own tiles): JobGame's start, and the
	/// bunnies they place.</summary>
	public sealed class DenGame : JobGame
	{
		public const string PeckDef = "0x512bd78f001c002b", CarrotDef = "0x512bd78f001c0120";

		/// <summary>A bunny placed in the den as the save loader places one.</summary>
		public static FSMBunny Spawn(string name, int x, int y, int experience = 0, float energy = 5f)
		{
			FSMBunny bunny = BunnySpawner.instance.SpawnBunny(new BunnySpawnProps { name = name, tilePos = new Vector2(x, y), bunnyDefID = PeckDef, experience = experience, energy = energy });
			HostRunner.Run(0.5f, false);
			return bunny;
		}

		public static string State(Component c) => c.GetComponent<SimpleStateMachine>().GetCurrentState();
	}

	[CollectionDefinition("den")]
	public class DenCollection : ICollectionFixture<DenGame>
	{
	}

	/// <summary>Keeping bunnies: select, poke, feed; energy, experience and level.</summary>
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
				FSMBunny bunny = DenGame.Spawn("Bun", 4, 0, 25, 2f);
				Assert.Equal(1, bunny.level);
				Assert.Equal(10f, bunny.maxEnergy);
				InventoryItemDef carrot = ItemData.instance.GetItemDefWithDefID(DenGame.CarrotDef);
				var plant = PrefabManager.instance.GetPrefabWithID(carrot.inGamePrefabResource, Vector3.zero, Quaternion.identity).GetComponent<Plant>();
				plant.itemDef = carrot;
				plant.Init(-1);
				HostRunner.Frame(false);
				plant.transform.position = bunny.transform.position;
				plant.TouchDragRelease(Vector2.zero);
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
				Assert.Equal(bunny.transform, Zone.instance.selectedBunny);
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
			FSMBunny bunny = DenGame.Spawn("Rest", 5, 0, 0, 4f);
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
