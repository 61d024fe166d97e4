/*
 * Checks quests and level-ups on one running game shared by a JobGame class fixture, so the tests
 * read the player's gems, stars, experience or level first and assert on the change rather than on
 * fixed values. The tests call the game's objects directly or tap and press its popups, step
 * frames with HostRunner, and mostly capture the log to check that no exception was written.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The daily bonus, the quest log, a goal quest completed through its count, and level up.</summary>
	public class QuestTests : IClassFixture<JobGame>
	{
		const string Dig10 = "0x512bd78f001c02e0";
		readonly JobGame _game;

		public QuestTests(JobGame game)
		{
			_game = game;
			game.AssertLoaded();
		}

		static QuestData Quests => MonoSingleton<QuestData>.instance;

		// The quest names the log lists, read from its buttons.
		static List<string> QuestLog()
		{
			var names = new List<string>();
			string log = GameStart.Capture(() =>
			{
				GameStart.Tap("questLogBtn");
				var popup = (Popup_Quest_Items)JobGame.Popup("Quest_Log");
				Assert.True(JobGame.Shown("Quest_Log"));
				// Only buttons active in the group are read, so the list holds just what the log
				// shows.
				foreach (Transform b in popup.scroller.buttonsGroup)
					if (b.gameObject.activeSelf)
						names.Add(b.GetComponent<Button_QuestItem>().labelName.text);
				JobGame.Press(popup, "Hide");
			});
			Assert.DoesNotContain("Exception", log);
			return names;
		}

		[Fact]
		public void DailyBonusPaysTheFirstDaysStars()
		{
			// The fixture takes the two star counts around the daily bonus, and the first day pays
			// 25.
			Assert.Equal(_game.starsBeforeBonus + 25, _game.starsAfterBonus);
			Assert.False(JobGame.Shown("Daily_Bonus"));
		}

		[Fact]
		public void QuestLogListsTheGoalsNotYetDone()
		{
			// The expected goals are the quest defs named "Goal_…" that are not yet completed.
			var expected = new List<string>();
			foreach (QuestDef q in Quests.questDefs)
				if (q.defName.StartsWith("Goal_") && !q.isCompleted)
					expected.Add(q.questName);
			// Without this, an empty log and an empty expectation would pass together.
			Assert.NotEmpty(expected);
			List<string> listed = QuestLog();
			// Both lists are sorted so the log's button order does not matter, though the counts
			// of any repeated names still must match.
			expected.Sort();
			listed.Sort();
			Assert.Equal(expected, listed);
		}

		[Fact]
		public void GoalCompletedThroughItsCountPaysItsRewardOnce()
		{
			QuestDef dig = Quests.GetQuestDefWithDefID(Dig10);
			int gems = PlayerData.instance.gems, exp = PlayerData.instance.experience;
			string log = GameStart.Capture(() =>
			{
				// Nine increments leave the goal one short; the tenth makes ten and completes it.
				for (int i = 0; i < 9; i++)
					Quests.IncrementQuestWithID(Dig10);
				HostRunner.Run(0.5f, false);
				Assert.False(dig.isCompleted);
				Assert.False(JobGame.Shown("Quest_Complete"));

				Quests.IncrementQuestWithID(Dig10);
				Assert.True(HostRunner.RunUntil(() => JobGame.Shown("Quest_Complete"), 2f, false));
				Assert.True(dig.isCompleted);
				Assert.Equal("Dig ten tiles", JobGame.Popup("Quest_Complete").titleLabel.text);
				// Completing alone pays nothing yet: the gems are still the starting value.
				Assert.Equal(gems, PlayerData.instance.gems);
				// Closing the popup collects: gems and experience of the quest.
				JobGame.Press(JobGame.Popup("Quest_Complete"), "Hide");
				Assert.Equal(gems + 10, PlayerData.instance.gems);
				Assert.Equal(exp + 10, PlayerData.instance.experience);
				// The 10 experience may cross a level, and its popup is closed so it does not stay
				// shown.
				if (JobGame.Shown("Level_Up"))
					JobGame.Press(JobGame.Popup("Level_Up"), "Hide");

				// An eleventh increment leaves the progress at 10 and shows no second popup.
				Quests.IncrementQuestWithID(Dig10);
				HostRunner.Run(0.5f, false);
				Assert.Equal(10, dig.progress);
				Assert.False(JobGame.Shown("Quest_Complete"));
			});
			Assert.DoesNotContain("Exception", log);
			// Checked again outside the capture: the extra increment paid no second 10 gems.
			Assert.Equal(gems + 10, PlayerData.instance.gems);
			Assert.DoesNotContain("Dig ten tiles", QuestLog());
		}

		// Just the experience to gain this many levels.
		static void GainLevels(int levels)
		{
			PlayerData p = PlayerData.instance;
			// For example, with 250 experience and 300 needed for the next level, GainLevels(1)
			// adds 50.
			p.AddExperience(p.GetExperienceNeededForLevel(p.level + levels) - p.experience);
		}

		[Fact]
		public void GainingALevelShowsItsPopupAndPaysItsStars()
		{
			int level = PlayerData.instance.level, stars = PlayerData.instance.stars;
			var popup = (Popup_Level_Up)JobGame.Popup("Level_Up");
			var items = new List<string>();
			string log = GameStart.Capture(() =>
			{
				GainLevels(1);
				Assert.True(HostRunner.RunUntil(() => JobGame.Shown("Level_Up"), 2f, false));
				Assert.Equal(level + 1, popup.levelNum);
				// The new level's stars are paid by the time the popup shows, before its reward
				// list fills.
				Assert.Equal(stars + PlayerData.instance.levelDefs[level + 1].giveStars, PlayerData.instance.stars);
				// The rewards drop into the list one by one.
				HostRunner.Run(6f, false);
				// Rows are either items, read by their description, or stars, turned into "N
				// stars" so both match as strings.
				foreach (Transform b in popup.scroller.buttonsGroup)
					items.Add(b.GetComponent<Button_LevelUpItem>() is Button_LevelUpItem item ? item.labelDescription.text
						: b.GetComponent<Button_LevelUpItemStar>().labelStarNum.text + " stars");
				JobGame.Press(popup, "Hide");
			});
			Assert.DoesNotContain("Exception", log);
			Assert.Equal(level + 1, PlayerData.instance.level);
			Assert.Contains("1 More Active Bunny", items);
			Assert.Contains(PlayerData.instance.levelDefs[level + 1].giveStars + " stars", items);
			Assert.False(JobGame.Shown("Level_Up"));
		}

		[Fact]
		public void TwoLevelsGainedAtOnceShowTwoPopupsInTurn()
		{
			int level = PlayerData.instance.level;
			var popup = (Popup_Level_Up)JobGame.Popup("Level_Up");
			var shown = new List<int>();
			string log = GameStart.Capture(() =>
			{
				GainLevels(2);
				for (int i = 0; i < 2; i++)
				{
					Assert.True(HostRunner.RunUntil(() => JobGame.Shown("Level_Up"), 2f, false));
					shown.Add(popup.levelNum);
					JobGame.Press(popup, "Hide");
				}
				HostRunner.Run(0.5f, false);
				Assert.False(JobGame.Shown("Level_Up"));
			});
			Assert.DoesNotContain("Exception", log);
			// The popups must come in rising level order, each read before it is hidden.
			Assert.Equal(new List<int> { level + 1, level + 2 }, shown);
			Assert.Equal(level + 2, PlayerData.instance.level);
		}
	}
}
