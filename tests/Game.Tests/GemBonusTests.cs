using BVModels;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The gem bonus that a day's first login brings scatters gems in the den; a tap collects one,
	/// the gems lying there are saved and back after a restart.</summary>
	public class GemBonusTests : IClassFixture<JobGame>
	{
		readonly JobGame _game;

		public GemBonusTests(JobGame game)
		{
			_game = game;
			game.AssertLoaded();
		}

		static Transform Gems => GemSpawner.instance.gemGroup;

		// Quits (which saves) and starts again from the same data folder; on a new day the daily bonus comes and is closed.
		void Restart(bool newDay)
		{
			HostRunner.Stop();
			if (newDay)
				_game.server.PassADay();
			HostRunner.Start(_game.dataPath, _game.server);
			Assert.True(JobGame.RunUntilFullyLoaded());
			if (newDay)
			{
				Assert.True(HostRunner.RunUntil(() => JobGame.Shown("Daily_Bonus"), 10f));
				JobGame.Press("Daily_Bonus", "Hide");
			}
		}

		static List<Vector3> Lying()
		{
			var list = new List<Vector3>();
			foreach (Transform gem in Gems)
				list.Add(gem.position);
			list.Sort((a, b) => a.x != b.x ? a.x.CompareTo(b.x) : a.y.CompareTo(b.y));
			return list;
		}

		[Fact]
		public void NextDaysBonusGemsAreCollectedByATapAndTheOthersSurviveARestart()
		{
			string log = JobGame.Capture(() =>
			{
				// The first day's bonus came before the tutorial was done, which it waits for.
				int before = Gems.childCount;
				Restart(true);
				Assert.InRange(Gems.childCount - before, 2, 14);

				// One that no plant patch stands over (a patch's collider in front of a gem takes the touch).
				Collectible gem = Gems.Cast<Transform>().First(g => g.position.y < 0f || !Scenes.PlantPatchX.Contains(g.position.x)).GetComponent<Collectible>();
				int gems = PlayerData.instance.gems;
				JobGame.Look(gem.transform.position);
				JobGame.Tap(gem.gameObject);
				Assert.Equal(gems + gem.gemValue, PlayerData.instance.gems);
				Assert.True(gem == null);

				List<Vector3> left = Lying();
				Restart(false);
				Assert.Equal(left, Lying());
			});
			JobGame.AssertNoException(log);
		}

		[Fact]
		public void AGemDroppedAfterTheLoadIsInTheSave()
		{
			GemSpawner.instance.SpawnGem(new Vector2(15f, 0f), 1);
			Collectible gem = Gems.GetChild(Gems.childCount - 1).GetComponent<Collectible>();
			GemState saved = ((GlobalDataManager)GlobalDataControl.instance.dataManager).collectState().gameData.gemList.serializableItems[gem.guid];
			Assert.Equal(1, saved.gemId);
			Assert.Equal(new Vector2(15f, 0f), new Vector2(saved.position.x, saved.position.y));
		}
	}
}
