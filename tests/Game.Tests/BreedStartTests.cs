using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Issue 14: a Peck and a Cactus (a pair whose combo rolls its outcomes) dragged on a dance floor breed
	/// at every BreedStart; the egg's baby stays in the den.</summary>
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

		[Fact]
		public void TheHatchedBabyStaysOnTheFloorsTile()
		{
			string log = JobGame.Capture(() =>
			{
				// A room dug at row 2 from the den's entrance (column 3).
				FSMBunny digger = BunnySpawner.instance.SpawnBunny(new BunnySpawnProps { name = "Digger", tilePos = new Vector2(3, 1), bunnyDefID = DenGame.PeckDef, experience = 100, energy = 20f });
				var room = new List<ZoneGridElement>();
				for (int x = 3; x <= 7; x++)
				{
					room.Add(Zone.instance.GetTile(x, 2));
					Zone.instance.TagTileForDig(room[room.Count - 1], true);
				}
				Assert.True(HostRunner.RunUntil(() => room.TrueForAll(t => t.digState != DigStateEnum.Filled), 60f, false));
				// The floor and its egg as the save loader puts them back, at the end of the room the digger is not at.
				var tile = new Vector2(digger.transform.position.x > 5f ? 4 : 6, 2);
				var floor = (DanceFloor)FurnitureSpawner.instance.SpawnFurniture(new FurnitureSpawnProps { furnitureDefID = BreedTests.DanceFloorDef, tilePos = tile, rotation = Quaternion.identity });
				Egg egg = EggSpawner.instance.SpawnEgg(new EggSpawnProps { tilePos = tile, breedSpeciesID = "0x512bd78f001c0031" });
				floor.attachEggToDanceFloor(egg);
				egg.name = "RoomEgg";
				HostRunner.Run(0.5f, false);
				int items = PlayerData.instance.inventoryItemList.Count;
				var before = new HashSet<FSMBunny>(Zone.instance.bunniesGroup.GetComponentsInChildren<FSMBunny>());
				JobGame.Look(egg.transform.position);
				for (int i = 0; i < 3; i++)
					Assert.True(JobGame.Tap(egg.name));
				HostRunner.Run(5f, false);
				FSMBunny baby = Assert.Single(Zone.instance.bunniesGroup.GetComponentsInChildren<FSMBunny>(), b => !before.Contains(b));
				Assert.Equal((Vector2)floor.transform.position, (Vector2)baby.transform.position);
				Assert.Equal(items, PlayerData.instance.inventoryItemList.Count);
			});
			Assert.DoesNotContain("Exception", log);
		}
	}
}
