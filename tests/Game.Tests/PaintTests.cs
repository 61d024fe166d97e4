using BVModels;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Remodeling: the decorate bar opens the wallpaper and pipe bars (with the chart's plain decoration
	/// picked); a decoration picked there is bought as it is painted on a tile, and the tile's decoration is saved.</summary>
	public class PaintTests : IClassFixture<JobGame>
	{
		const string DirtWall = "0x512bd78f001c008b", Stripes = "0x512bd78f001c008c", DirtPipe = "0x512bd78f001c00b4", BrickPipe = "0x512bd78f001c00b5",
			DirtFloor = "0x512bd78f001c00ac", Planks = "0x512bd78f001c00ad";

		public PaintTests(JobGame game) => game.AssertLoaded();

		// A room along row 5 (x 18..24) and a shaft down x 26 (rows 5..8), dug as digging leaves them.
		static void Dig()
		{
			for (int x = 18; x <= 24; x++)
				Zone.instance.GetTile(x, 5).setToRoughDugState();
			for (int row = 5; row <= 8; row++)
				Zone.instance.GetTile(26, row).setToRoughDugState();
			for (int x = 17; x <= 27; x++)
				for (int row = 4; row <= 9; row++)
					Zone.instance.AutoSetTile(x, row, 2, true);
		}

		// Decorate bar → the bar of that kind → the decoration's button.
		static InventoryItemDef Pick(string bar, string defID)
		{
			Assert.True(JobGame.Tap("decorateBtn"));
			Assert.True(JobGame.Tap("buttonShow_ModeBar_" + bar));
			HostRunner.Run(0.5f, false);
			InventoryItemDef picked = Zone.instance.paintItemDef;
			JobGame.Tap(GardenGame.BarButton(ItemData.instance.GetItemDefWithDefID(defID).name).gameObject);
			return picked;
		}

		// The player's experience set to that of the level, as the game counts it (no level-up fanfare).
		static void Level(int level)
		{
			PlayerData.instance.AddExperience(PlayerData.instance.GetExperienceNeededForLevel(level) - PlayerData.instance.experience, false);
			Assert.Equal(level, PlayerData.instance.level);
		}

		// A tap on the tile (x, row) at the depth the mode reads it, seen from below so that the bar is not in the way.
		static void TapTile(float x, float row, float z = 0f)
		{
			JobGame.Look(new Vector3(x, -row - 2f, 0f));
			Vector2 p = JobGame.WorldScreen(new Vector3(x, -row, z));
			EngineHost.TouchDown(p);
			HostRunner.Run(0.1f, false);
			EngineHost.TouchUp(p);
			HostRunner.Run(0.2f, false);
		}

		// Back to the den: the dialogs the paint queued, then the bars.
		static void Close()
		{
			HostRunner.RunUntil(() => JobGame.CloseDialogs() && !JobGame.Popup("Quest_Complete").shown && !JobGame.Popup("OK_Dialog").shown, 5f, false);
			if (Popup_ModeBar_Inventory.instance.shown)
				JobGame.Press(Popup_ModeBar_Inventory.instance, "Close");
			if (JobGame.Popup("ModeBar_Paint").shown)
				JobGame.Press("ModeBar_Paint", "Close");
		}

		[Fact]
		public void WallpaperPaintedOnARoomIsBoughtAndSaved()
		{
			string log = JobGame.Capture(() =>
			{
				Dig();
				Level(2);
				int gems = PlayerData.instance.gems;
				Assert.Equal(DirtWall, Pick("Wallpaper", Stripes).defID);
				Assert.Equal(InteractMode.Wallpaper, Zone.instance.interactMode);
				Assert.Equal(Stripes, Zone.instance.paintItemDef.defID);
				ZoneGridElement tile = Zone.instance.GetTile(20, 5);
				TapTile(20, 5, 3f);
				Assert.Equal(gems - 5, PlayerData.instance.gems);
				Assert.True(tile.isPrettyWall);
				Assert.Equal(Stripes, tile.prettyWallDef.defID);
				Assert.True(MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02e3"));
				ZoneGridState saved = ZoneGridDataControl.instance.dataManager.voItems.serializableItems[tile.guid];
				Assert.Equal(Stripes, saved.wallPaperId);
				Close();
			});
			Assert.DoesNotContain("Exception", log);
		}

		[Fact]
		public void FloorPaintedOnARoomIsBoughtAndSaved()
		{
			Dig();
			Level(2);
			int gems = PlayerData.instance.gems;
			Assert.Equal(DirtFloor, Pick("Floors", Planks).defID);
			Assert.Equal(InteractMode.Floor, Zone.instance.interactMode);
			ZoneGridElement tile = Zone.instance.GetTile(22, 5);
			// The floor mode rays for the collider at the bottom of the tile.
			TapTile(22, 5.45f, 1.5f);
			Assert.Equal(gems - 5, PlayerData.instance.gems);
			Assert.True(tile.isPrettyFloor);
			Assert.Equal(Planks, tile.prettyFloorDef.defID);
			Assert.Equal(Planks, ZoneGridDataControl.instance.dataManager.voItems.serializableItems[tile.guid].floorId);
			Close();
		}

		[Fact]
		public void RepaintingAPipeRefundsTheDecorationItReplaces()
		{
			Dig();
			Level(2);
			int gems = PlayerData.instance.gems;
			ZoneGridElement pipe = Zone.instance.GetTile(26, 6);
			Assert.Equal(DirtPipe, Pick("Pipes", BrickPipe).defID);
			TapTile(26, 6);
			Assert.True(pipe.isPrettyTunnel);
			Assert.Equal(gems - 5, PlayerData.instance.gems);
			// The same decoration again costs nothing; the free plain one pays the brick back.
			TapTile(26, 6);
			Assert.Equal(gems - 5, PlayerData.instance.gems);
			JobGame.Tap(GardenGame.BarButton(ItemData.instance.GetItemDefWithDefID(DirtPipe).name).gameObject);
			TapTile(26, 6);
			Assert.Equal(gems, PlayerData.instance.gems);
			Assert.Equal(DirtPipe, pipe.prettyTunnelDef.defID);
			Close();
		}

		[Fact]
		public void DecorationAboveThePlayersLevelIsNotPicked()
		{
			Level(1);
			Assert.Equal(DirtWall, Pick("Wallpaper", Stripes).defID);
			Assert.Equal(DirtWall, Zone.instance.paintItemDef.defID);
			Assert.True(HostRunner.RunUntil(() => JobGame.Popup("OK_Dialog").shown, 2f, false));
			Assert.Equal("You need to be at least level 2 to use this!", ((Popup_OK_Dialog)JobGame.Popup("OK_Dialog")).dialogText);
			Close();
		}
	}
}
