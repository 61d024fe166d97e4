using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("garden")]
	public class FurnitureTests
	{
		const string BlueBed = "0x512bd78f001c0270", Lamp = "0x512bd78f001c0272";

		public FurnitureTests(GardenGame game) => game.AssertLoaded();

		static Furniture Placed(string inGameName)
		{
			foreach (Transform t in Zone.instance.furnitureGroup)
				if (t.name == inGameName)
					return t.GetComponent<Furniture>();
			return null;
		}

		// The den's tiles around (x, row) dug out, as digging leaves them.
		internal static void Dig(int x, int row)
		{
			for (int i = x - 2; i <= x + 2; i++)
				for (int j = row - 1; j <= row; j++)
					Zone.instance.GetTile(i, j).setToRoughDugState();
			for (int i = x - 3; i <= x + 3; i++)
				for (int j = row - 2; j <= row + 1; j++)
					Zone.instance.AutoSetTile(i, j, 2, true);
			HostRunner.Run(0.1f, false);
		}

		// Puts the item in the inventory, opens the furniture bar from the decorate bar and drags the item's button to the tile.
		static void DragFromBar(string defID, int x, int row)
		{
			PlayerData.instance.AddInventoryItemWithDefID(defID, true);
			GardenGame.Look(new Vector3(x, -row));
			Assert.True(GameStart.Tap("decorateBtn"));
			Assert.True(GameStart.Tap("buttonShow_ModeBar_Furniture"));
			HostRunner.Run(0.5f, false);
			InventoryItemDef def = ItemData.instance.GetItemDefWithDefID(defID);
			GardenGame.Drag(GardenGame.HudScreen(GardenGame.BarButton(def.name).transform), GardenGame.WorldScreen(new Vector3(x, -row, 0f)));
		}

		[Fact]
		public void FurnitureDraggedIntoTheDenIsPlacedAndSaved()
		{
			string log = GameStart.Capture(() =>
			{
				Dig(15, 4);
			DragFromBar(BlueBed, 15, 4);
				Furniture bed = Placed("Blue Bed");
				Assert.NotNull(bed);
				Assert.Equal(new Vector3(15f, -4f, 0f), bed.transform.position);
				Assert.DoesNotContain(PlayerData.instance.inventoryItemList, i => i.itemDef.defID == BlueBed);
				Assert.True(FurnitureDataControl.instance.dataManager.voItems.serializableItems.ContainsKey(bed.guid));
			});
			Assert.DoesNotContain("Exception", log);
		}

		[Fact]
		public void FurnitureDroppedAboveTheDenFloorGoesBackToTheInventory()
		{
			// Rows 2 and up are refused to furniture that is not allowed on the top level.
			DragFromBar(Lamp, 12, 1);
			Assert.Null(Placed("Reading Lamp"));
			Assert.Contains(PlayerData.instance.inventoryItemList, i => i.itemDef.defID == Lamp);
		}

		// A piece as the den's load or a drop places it.
		static Furniture Spawn(string defID, int x, int row)
		{
			Furniture f = MonoSingleton<FurnitureSpawner>.instance.SpawnFurniture(new FurnitureSpawnProps
			{
				tilePos = new Vector2(x, row), rotation = Quaternion.identity, furnitureDefID = defID,
			});
			f.SetPlaceQuest();
			f.EnableTouch();
			HostRunner.Run(0.1f, false);
			return f;
		}

		[Fact]
		public void PlacedFurnitureIsMovedByDraggingIt()
		{
			Dig(21, 5);
			Dig(22, 6);
			Furniture lamp = Spawn(Lamp, 20, 5);
			GardenGame.Look(new Vector3(21f, -5f));
			GardenGame.Drag(GardenGame.WorldScreen(lamp.transform.position), GardenGame.WorldScreen(new Vector3(22f, -6f, 0f)));
			Assert.Equal(new Vector3(22f, -6f, 0f), lamp.transform.position);
		}

		[Fact]
		public void SellingFurniturePaysHalfItsCostAndDropsItFromTheSave()
		{
			Dig(25, 5);
			Furniture bed = Spawn("0x512bd78f001c0271", 25, 5);
			int gems = PlayerData.instance.gems;
			GardenGame.Look(new Vector3(25f, -5f));
			Assert.True(GameStart.Tap("Green Bed"));
			Assert.True(HUDManager.instance.GetPopupPrefabWithName("Object_Furniture").shown);
			Assert.True(GameStart.Tap("buttonSell"));
			Assert.True(HostRunner.RunUntil(() => GardenGame.CloseDialogs() && HUDManager.instance.GetPopupPrefabWithName("YesNo_Dialog").shown, 5f, false));
			Assert.True(GameStart.Tap("buttonYes"));
			HostRunner.Run(0.1f, false);
			Assert.Equal(gems + 20, PlayerData.instance.gems);
			Assert.Null(Placed("Green Bed"));
			Assert.False(FurnitureDataControl.instance.dataManager.voItems.serializableItems.ContainsKey(bed.guid));
		}
	}
}
