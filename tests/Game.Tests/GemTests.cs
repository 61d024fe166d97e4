using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("garden")]
	public class GemTests
	{
		public GemTests(GardenGame game) => game.AssertLoaded();

		[Fact]
		public void TappingAGemCollectsIt()
		{
			string log = GameStart.Capture(() =>
			{
				// The Gem Dig pocket is buried in the first dig layer at the first start.
				Transform gemDig = Zone.instance.furnitureGroup.Find("Gem Dig");
				Assert.True(gemDig != null && gemDig.GetComponent<Furniture>().isAMine);

				int gems = PlayerData.instance.gems;
				MonoSingleton<GemSpawner>.instance.SpawnGem(new Vector2(12f, 3f), 1);
				Transform gem = MonoSingleton<GemSpawner>.instance.gemGroup.GetChild(0);
				GemStateDataControl.instance.autoSave(gem.GetComponent<Collectible>());
				GardenGame.Look(new Vector3(12f, -3f));
				Assert.True(GameStart.Tap(gem.name));
				Assert.Equal(gems + 5, PlayerData.instance.gems);
				Assert.Equal(0, MonoSingleton<GemSpawner>.instance.gemGroup.childCount);
			});
			Assert.DoesNotContain("Exception", log);
		}

		[Fact]
		public void ABunnyWorkingTheGemDigFillsItAndCollectPaysItsWholeGems()
		{
			string log = GameStart.Capture(() =>
			{
				// Dug out, the mine takes touches and bunnies.
				Furniture mine = Zone.instance.furnitureGroup.Find("Gem Dig").GetComponent<Furniture>();
				FurnitureTests.Dig((int)mine.transform.position.x + 1, (int)-mine.transform.position.y + 1);
				FSMBunny miner = DenGame.Spawn("Miner", (int)mine.transform.position.x + 3, (int)-mine.transform.position.y, 0, 10f);
				GardenGame.Look(mine.transform.position);
				DenGame.DragOnto(miner, mine);
				Assert.Equal("Interact Anim", DenGame.State(miner));

				// Half a minute's work at the chart's rates: 2 energy a minute spent, 6 gems a minute times the bunny's multiplier.
				float energy = miner.energy;
				HostRunner.Run(30f, false);
				Assert.Equal(energy - 1f, miner.energy, 1);
				Assert.Equal(3.0 * mine.calculateGemMultiplier(), mine.currentGems, 1);

				double inMine = mine.currentGems;
				int gems = PlayerData.instance.gems;
				Assert.True(GameStart.Tap("Gem Dig"));
				Assert.True(JobGame.Shown("Object_Furniture_Interact"), JobGame.ShownPopups());
				JobGame.Press("Object_Furniture_Interact", "Collect");
				// The part of a gem left stays in the mine (and grows while the taps take).
				Assert.Equal(gems + (int)inMine, PlayerData.instance.gems);
				Assert.InRange(mine.currentGems, inMine - (int)inMine, inMine - (int)inMine + 0.1);
			});
			JobGame.AssertNoException(log);
		}
	}
}
