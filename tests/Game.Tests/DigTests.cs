using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Digging: tag tiles in dig mode, Go, a bunny digs them out.</summary>
	[Collection("den")]
	public class DigTests
	{
		readonly DenGame _den;

		public DigTests(DenGame den)
		{
			_den = den;
			den.AssertLoaded();
		}

		// A touch on the tile (x, y) of the den grid, as the player taps the world.
		static void TapTile(int x, int y)
		{
			Camera cam = Camera_Underground.instance.cam;
			Vector3 p = cam.WorldToScreenPoint(new Vector3(x, -y, 0f));
			EngineHost.TouchDown(new Vector2(p.x, p.y));
			HostRunner.Run(0.1f, false);
			EngineHost.TouchUp(new Vector2(p.x, p.y));
			HostRunner.Run(0.1f, false);
		}

		// The dig bar's Dig: the shovel on the HUD, unless Cancel left the dig bar open, then Dig on the bar (once the last
		// bar has gone and a quest or level popup is closed).
		static void OpenDigging()
		{
			HostRunner.Run(0.5f, false);
			JobGame.CloseDialogs();
			if (!JobGame.Shown("ModeBar_Dig"))
				Assert.True(GameStart.Tap("digBtn"));
			DenGame.Press("ModeBar_Dig", "Show:ModeBar_Digging");
			HostRunner.Run(0.5f, false);
			Assert.True(Zone.instance.interactMode == InteractMode.Dig, JobGame.ShownPopups());
		}

		[Fact]
		public void TaggedTilesAreDugByABunnyAfterGo()
		{
			string log = GameStart.Capture(() =>
			{
				FSMBunny bunny = DenGame.Spawn("Digger", 3, 1, 0, 10f);
				DenGame.Look(bunny.transform.position, true);
				OpenDigging();
				// Left of x = 6 the camera's limits would pull it back before the tap lands.
				DenGame.Look(new Vector3(6f, -2f, 0f), true);
				TapTile(3, 2);
				// A tap on an open tile tags nothing, nor on rows 0 and 1.
				TapTile(3, 1);
				TapTile(4, 1);
				ZoneGridElement tile = Zone.instance.GetTile(3, 2);
				Assert.Same(tile, Assert.Single(Zone.instance.digTiles));
				int experience = PlayerData.instance.experience;
				DenGame.Press("ModeBar_Digging", "Go");
				Assert.True(HostRunner.RunUntil(() => tile.digState == DigStateEnum.Rough, 5f, false));
				Assert.Empty(Zone.instance.digTiles);
				Assert.Equal(InteractMode.Normal, Zone.instance.interactMode);
				Assert.True(bunny.energy < 10f);
				Assert.True(PlayerData.instance.experience > experience);
			});
			Assert.DoesNotContain("Exception", log);
		}
	
		[Fact]
		public void CancelUntagsOnlyTheTilesOfThisSession()
		{
			DenGame.Look(new Vector3(20.5f, -5f, 0f), true);
			ZoneGridElement before = Zone.instance.GetTile(20, 5), now = Zone.instance.GetTile(21, 5);
			OpenDigging();
			TapTile(20, 5);
			DenGame.Press("ModeBar_Digging", "Go");
			OpenDigging();
			TapTile(21, 5);
			DenGame.Press("ModeBar_Digging", "Cancel");
			Assert.True(before.tag_Dig);
			Assert.False(now.tag_Dig);
			Assert.Same(before, Assert.Single(Zone.instance.digTiles));
			OpenDigging();
			TapTile(20, 5);
			DenGame.Press("ModeBar_Digging", "Go");
			Assert.Empty(Zone.instance.digTiles);
		}
	}
}
