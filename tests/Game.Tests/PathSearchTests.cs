using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The dig assignment searches paths on a worker thread (BunnyControl) while bunnies search on
	/// the main thread, over the zone's shared search lists and nodes.</summary>
	[Collection("den")]
	public class PathSearchTests
	{
		public PathSearchTests(DenGame den) => den.AssertLoaded();

		[Fact]
		public void SearchesOnTwoThreadsAtOnceEachFindTheirOwnPath()
		{
			Zone zone = Zone.instance;
			List<ZoneGridElement> across = zone.AStarSearch(3, 0, 20, 0), back = zone.AStarSearch(18, 0, 2, 0);
			Assert.Equal(18, across.Count);
			Task worker = Task.Run(() =>
			{
				for (int i = 0; i < 500; i++)
					Assert.Equal(across, zone.AStarSearch(3, 0, 20, 0));
			});
			for (int i = 0; i < 500; i++)
				Assert.Equal(back, zone.AStarSearch(18, 0, 2, 0));
			worker.Wait();
		}
	}
}
