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
		public void CollectingAMinePaysOnlyItsWholeGems()
		{
			// Dug out, the mine takes touches.
			Furniture mine = Zone.instance.furnitureGroup.Find("Gem Dig").GetComponent<Furniture>();
			FurnitureTests.Dig((int)mine.transform.position.x + 1, (int)-mine.transform.position.y + 1);
			mine.currentGems = 3.7;
			int gems = PlayerData.instance.gems;
			GardenGame.Look(mine.transform.position);
			Assert.True(GameStart.Tap("Gem Dig"));
			Assert.True(HUDManager.instance.GetPopupPrefabWithName("Object_Furniture_Interact").shown);
			Assert.True(GameStart.Tap("buttonCollect"));
			Assert.Equal(gems + 3, PlayerData.instance.gems);
			Assert.Equal(0.7, mine.currentGems, 3);
		}
	}
}
