using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("garden")]
	public class BugTests
	{
		public BugTests(GardenGame game) => game.AssertLoaded();

		[Fact]
		public void BugSpawnedInTheRockIsCollectedByTappingIt()
		{
			string log = GameStart.Capture(() =>
			{
				// With the tutorial done the spawner's timer brings a bug into an undug tile.
				Assert.True(HostRunner.RunUntil(() => Zone.instance.bugGroup.childCount > 0, 40f, false));
				Transform bug = Zone.instance.bugGroup.GetChild(0);
				int pattern = bug.GetComponent<FSMBug>().patternID;
				BugPatternDef def = BugData.instance.GetPatternDefWithID(pattern);
				int owned = def.ownedNumber;
				// Tapped after its first step, between two steps.
				Vector3 spawned = bug.position;
				Assert.True(HostRunner.RunUntil(() => bug.position != spawned && bug.position.x == Mathf.Round(bug.position.x) && bug.position.y == Mathf.Round(bug.position.y), 20f, false));
				GardenGame.Look(bug.position);
				Assert.True(GameStart.Tap(bug.name));
				HostRunner.Run(0.1f, false);
				Assert.Equal(owned + 1, def.ownedNumber);
				Assert.True(bug == null);
				Assert.True(PlayerData.instance.HasPutCollectedABug());
				// The tiles it held are free: each bug left holds its tile, and the next one while it steps.
				int held = 0, bugs = Zone.instance.bugGroup.childCount;
				for (int x = 0; x < Zone.instance.gridSizeX; x++)
					for (int y = 0; y < Zone.instance.gridSizeY; y++)
					{
						Assert.True(Zone.instance.GetTile(x, y).bugCount >= 0, "tile " + x + "," + y);
						held += Zone.instance.GetTile(x, y).bugCount;
					}
				Assert.InRange(held, bugs, 2 * bugs);
			});
			Assert.DoesNotContain("Exception", log);
		}
	}
}
