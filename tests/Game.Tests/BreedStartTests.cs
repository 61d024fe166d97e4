using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Issue 14: a Peck and a Cactus (a pair whose combo rolls its outcomes) dragged on a dance floor breed
	/// at every BreedStart.</summary>
	public class BreedStartTests : IClassFixture<JobGame>
	{
		const string CactusDef = "0x512bd78f001c002d";

		public BreedStartTests(JobGame game) => game.AssertLoaded();

		// A level 4 bunny placed on the ground row as the save loader places one.
		static FSMBunny Spawn(string name, string def, int x)
		{
			FSMBunny bunny = BunnySpawner.instance.SpawnBunny(new BunnySpawnProps { name = name, tilePos = new Vector2(x, 0), bunnyDefID = def, experience = 100, energy = 10f });
			HostRunner.Run(0.5f, false);
			return bunny;
		}

		[Fact]
		public void EveryBreedStartOfTwoLevelFourBunniesStartsABreeding()
		{
			string log = JobGame.Capture(() =>
			{
				var floor = (DanceFloor)FurnitureSpawner.instance.SpawnFurniture(new FurnitureSpawnProps { furnitureDefID = BreedTests.DanceFloorDef, tilePos = new Vector2(14, 0), rotation = Quaternion.identity });
				floor.name = "BreedFloor";
				FSMBunny peck = Spawn("Peck4", DenGame.PeckDef, 12), cactus = Spawn("Cactus4", CactusDef, 16);
				Camera_Underground cam = Camera_Underground.instance;
				JobGame.Look(floor.transform.position);
				Assert.True(HostRunner.RunUntil(() => Vector3.Distance(cam.parentTransform.position, cam.gameControlledPos) < 0.05f, 5f, false));
				// Pressed where a tap on the bunny lands (HostRunner.Tap), dropped above the floor.
				foreach (FSMBunny bunny in new[] { peck, cactus })
					GardenGame.Drag(JobGame.HudScreen(bunny.transform), JobGame.WorldScreen(floor.transform.position + Vector3.up));
				Assert.Equal(DanceFloorStateEnum.BreedStart, floor.state);
				// Cancelling keeps the dancers on the floor; the gems of the 1000 a new player has pay ten starts.
				for (int i = 0; i < 10; i++)
				{
					JobGame.Tap(floor.name);
					JobGame.Press("Object_BreedStart", "BreedStart");
					Assert.Equal(DanceFloorStateEnum.Breeding, floor.state);
					JobGame.Press("Object_Breeding", "BreedStop");
				}
			});
			Assert.DoesNotContain("Exception", log);
		}

		[Fact]
		public void EachCombosOutcomesAddUpAndEveryPairBreedsASpecies()
		{
			foreach (BreedSpeciesDef first in BreedData.instance.speciesDefs)
			{
				foreach (BreedSpeciesCombo combo in first.combos)
					Assert.Equal(100f, combo.primarySpeciesPercentage + combo.secondarySpeciesPercentage + combo.tertiarySpeciesPercentage + combo.quaternarySpeciesPercentage);
				foreach (BreedSpeciesDef second in BreedData.instance.speciesDefs)
					for (int i = 0; i < 20; i++)
						Assert.NotNull(BreedData.instance.CombineSpecies(first, second));
			}
		}
	}
}
