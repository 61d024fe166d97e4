using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Breeding: two bunnies dragged onto a dance floor, breed, finish now, egg, hatch; cancel.</summary>
	[Collection("den")]
	public class BreedTests
	{
		public const string DanceFloorDef = FurnitureDefIds.DANCE_FLOOR_HEARTS;
		readonly DenGame _den;

		public BreedTests(DenGame den)
		{
			_den = den;
			den.AssertLoaded();
		}

		// A dance floor on the ground row, and two bunnies lifted and dropped on it, seen from the den camera.
		static DanceFloor FloorWithDancers(int x, out FSMBunny a, out FSMBunny b)
		{
			var floor = (DanceFloor)FurnitureSpawner.instance.SpawnFurniture(new FurnitureSpawnProps { furnitureDefID = DanceFloorDef, tilePos = new Vector2(x, 0), rotation = Quaternion.identity });
			floor.name = "DanceFloor" + x;
			HostRunner.Run(0.2f, false);
			// Level 4 (100 experience): younger bunnies don't dance; a meadow bunny dances with a desert one.
			a = DenGame.Spawn("Mum" + x, x - 1, 0, 100);
			b = DenGame.Spawn("Dad" + x, x + 1, 0, 100, 5f, DenGame.CactusDef);
			DenGame.Look(floor.transform.position, true);
			DenGame.DragOnto(a, floor);
			Assert.Equal(DanceFloorStateEnum.Empty, floor.state);
			DenGame.DragOnto(b, floor);
			Assert.Equal(DanceFloorStateEnum.BreedStart, floor.state);
			return floor;
		}

		// The floor tapped, and the popup's Breed Start: the gems before it.
		static int StartBreeding(DanceFloor floor)
		{
			GameStart.Tap(floor.name);
			Assert.True(Zone.instance.popup_Breed_Start.shown);
			int gems = PlayerData.instance.gems;
			DenGame.Press("Object_BreedStart", "BreedStart");
			Assert.True(DanceFloorStateEnum.Breeding == floor.state, JobGame.ShownPopups());
			return gems;
		}

		[Fact]
		public void TwoBunniesOnADanceFloorBreedAnEggThatHatches()
		{
			string log = GameStart.Capture(() =>
			{
				DanceFloor floor = FloorWithDancers(6, out FSMBunny a, out FSMBunny b);
				int gems = StartBreeding(floor);
				Assert.Equal(gems - BreedData.instance.breedingCost, PlayerData.instance.gems);
				Assert.Equal(BreedData.instance.GetSpeciesDefWithID(floor.speciesId).breedingTime, floor.breedTime);

				// Finish now: the breeding popup asks, Yes pays stars for the time left and lays the egg.
				HostRunner.Run(1f, false);
				GameStart.Tap(floor.name);
				Assert.True(Zone.instance.popup_Breeding.shown);
				int stars = PlayerData.instance.stars;
				DenGame.Press("Object_Breeding", "FinishNowConfirmation");
				DenGame.Press("YesNo_Dialog", "Yes");
				Assert.True(floor.hasEgg);
				Assert.Equal(DanceFloorStateEnum.Empty, floor.state);
				Assert.True(PlayerData.instance.stars < stars);
				Assert.Null(a.currentInteractFurniture);
				Assert.Equal(1, Zone.instance.numEggsInWorld);

				// Three taps hatch it into a new bunny.
				var egg = (Egg)UnityEngine.Object.FindObjectOfType(typeof(Egg));
				egg.name = "Egg6";
				int bunnies = Zone.instance.numBunniesInWorld;
				for (int i = 0; i < 3; i++)
					Assert.True(GameStart.Tap(egg.name));
				HostRunner.Run(0.5f, false);
				Assert.Equal(bunnies + 1, Zone.instance.numBunniesInWorld);
				Assert.False(floor.hasEgg);
				Assert.Equal(0, Zone.instance.numEggsInWorld);
				Assert.True(HUDManager.instance.GetPopupPrefabWithName("Bunny_Birth").shown);
			});
			Assert.DoesNotContain("Exception", log);
		}

		// Every BreedStart of a meadow and a desert bunny (a pair whose combo rolls its outcomes) starts a breeding;
		// cancelled, it keeps the gems and leaves the dancers ready.
		[Fact]
		public void EveryBreedStartBreedsAndCancelKeepsTheGemsAndTheDancersReady()
		{
			DanceFloor floor = FloorWithDancers(11, out _, out _);
			int fetuses = Zone.instance.numFetusesInWorld;
			for (int i = 0; i < 5; i++)
			{
				StartBreeding(floor);
				int gems = PlayerData.instance.gems;
				Assert.Equal(fetuses + 1, Zone.instance.numFetusesInWorld);
				GameStart.Tap(floor.name);
				DenGame.Press("Object_Breeding", "BreedStop");
				Assert.Equal(DanceFloorStateEnum.BreedStart, floor.state);
				Assert.Equal(gems, PlayerData.instance.gems);
				Assert.Equal(fetuses, Zone.instance.numFetusesInWorld);
				Assert.Equal("-1", floor.speciesId);
			}
		}

		// The empty floor's popup: its speed button asks, Yes pays a star and lights the first of three fills.
		[Fact]
		public void TheDanceFloorsSpeedIsUpgradedWithStars()
		{
			var floor = (DanceFloor)FurnitureSpawner.instance.SpawnFurniture(new FurnitureSpawnProps { furnitureDefID = DanceFloorDef, tilePos = new Vector2(8, 0), rotation = Quaternion.identity });
			floor.name = "DanceFloor8";
			DenGame.Look(floor.transform.position, true);
			int stars = PlayerData.instance.stars;
			GameStart.Tap(floor.name);
			var edit = (Popup_Furniture_Edit)JobGame.Popup("Object_Furniture_DanceFloor");
			Assert.True(edit.shown, JobGame.ShownPopups());
			JobGame.Tap(edit.upgradeSpeedButton.gameObject);
			DenGame.Press("YesNo_Dialog", "Yes");
			Assert.Equal(1, floor.upgradeSpeedLevel);
			Assert.Equal(stars - 1, PlayerData.instance.stars);
			Assert.Equal(new[] { true, false, false }, edit.upgradeSpeedFills.Select(f => f.activeSelf));

			// Raised to the top speed with the debug menu's riches, the floor's button is off; another floor's is on.
			Assert.True(GameStart.Tap("objectDebug"));
			DenGame.Press("Debug", "Cheat:GetRichQuick");
			DenGame.Press("Debug", "Hide");
			DenGame.Look(floor.transform.position, true);
			GameStart.Tap(floor.name);
			for (int level = 2; level <= 3; level++)
			{
				JobGame.Tap(edit.upgradeSpeedButton.gameObject);
				DenGame.Press("YesNo_Dialog", "Yes");
				Assert.Equal(level, floor.upgradeSpeedLevel);
			}
			Assert.True(edit.upgradeSpeedButton.disabled);
			var other = (DanceFloor)FurnitureSpawner.instance.SpawnFurniture(new FurnitureSpawnProps { furnitureDefID = DanceFloorDef, tilePos = new Vector2(14, 0), rotation = Quaternion.identity });
			other.name = "DanceFloor14";
			DenGame.Look(other.transform.position, true);
			GameStart.Tap(other.name);
			Assert.True(edit.shown && Zone.instance.selectedFurniture == other.transform, JobGame.ShownPopups());
			Assert.False(edit.upgradeSpeedButton.disabled);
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
