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
				GardenGame.Look(bug.position);
				Assert.True(GameStart.Tap(bug.name));
				HostRunner.Run(0.1f, false);
				Assert.Equal(owned + 1, def.ownedNumber);
				Assert.True(bug == null);
				Assert.True(PlayerData.instance.HasPutCollectedABug());
			});
			Assert.DoesNotContain("Exception", log);
		}
	}
}
