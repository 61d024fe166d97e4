using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("garden")]
	public class FurnitureTests
	{
		internal const string BlueBed = "0x512bd78f001c0270", Lamp = "0x512bd78f001c0272";

		public FurnitureTests(GardenGame game) => game.AssertLoaded();

		internal static Furniture Placed(string inGameName)
		{
			foreach (Transform t in Zone.instance.furnitureGroup)
				if (t.name == inGameName)
					return t.GetComponent<Furniture>();
			return null;
		}

		// The den's tiles around (x, row) dug out, as a bunny's digging leaves them (hp -1: a save restores them dug).
		internal static void Dig(int x, int row)
		{
			for (int i = x - 2; i <= x + 2; i++)
				for (int j = row - 1; j <= row; j++)
				{
					Zone.instance.GetTile(i, j).setToRoughDugState();
					Zone.instance.GetTile(i, j).hp = -1f;
				}
			for (int i = x - 3; i <= x + 3; i++)
				for (int j = row - 2; j <= row + 1; j++)
					Zone.instance.AutoSetTile(i, j, 2, true);
			HostRunner.Run(0.1f, false);
		}

		// Puts the item in the inventory, opens the furniture bar from the decorate bar and drags the item's button to the tile.
		internal static void DragFromBar(string defID, int x, int row)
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

	/// <summary>A bed turned with its edit popup's slider keeps the turn when it is moved and when the game starts again.</summary>
	public class FurnitureRotationTests : IClassFixture<JobGame>
	{
		readonly JobGame _game;

		public FurnitureRotationTests(JobGame game)
		{
			_game = game;
			game.AssertLoaded();
		}

		[Fact]
		public void ABedTurnedWithTheSliderKeepsItsTurnThroughAMoveAndARestart()
		{
			string log = JobGame.Capture(() =>
			{
				FurnitureTests.Dig(15, 4);
				FurnitureTests.DragFromBar(FurnitureTests.BlueBed, 14, 4);
				Furniture bed = FurnitureTests.Placed("Blue Bed");
				GardenGame.Look(bed.transform.position);
				Assert.True(JobGame.Tap("Blue Bed"));
				Assert.True(JobGame.Shown("Object_Furniture"), JobGame.ShownPopups());

				// The slider's track runs from its origin to half its sprite's width; three quarters along is a quarter turn
				// of the bed's 180 degrees the other way.
				Slider_Rotation slider = ((Popup_Furniture_Edit)JobGame.Popup("Object_Furniture")).sliderRotation;
				float track = slider.GetComponent<exSprite>().width / 2f;
				Camera hud = MonoSingletonNoCreate<InputManager>.instance.hud_Camera;
				GardenGame.Drag(hud.WorldToScreenPoint(slider.transform.TransformPoint(new Vector3(track * 0.5f, 0f, 0f))),
					hud.WorldToScreenPoint(slider.transform.TransformPoint(new Vector3(track * 0.75f, 0f, 0f))));
				Assert.Equal(-45f, bed.gameRotation, 1);
				Assert.Equal(Quaternion.Euler(0f, -45f, 0f), bed.transform.rotation);

				JobGame.Press("Object_Furniture", "Hide");
				GardenGame.Look(new Vector3(15f, -4f, 0f));
				GardenGame.Drag(GardenGame.WorldScreen(bed.transform.position), GardenGame.WorldScreen(new Vector3(16f, -4f, 0f)));
				Assert.Equal(new Vector3(16f, -4f, 0f), bed.transform.position);
				Assert.Equal(-45f, bed.gameRotation, 1);

				HostRunner.Stop();
				HostRunner.Start(_game.dataPath, _game.server);
				Assert.True(JobGame.RunUntilFullyLoaded());
				bed = FurnitureTests.Placed("Blue Bed");
				Assert.Equal(-45f, bed.gameRotation, 1);
				Assert.Equal(Quaternion.Euler(0f, -45f, 0f), bed.transform.rotation);
			});
			JobGame.AssertNoException(log);
		}
	}
}
