/*
 * Loads quest, gift and player-quest definitions from CSV charts in the asset bundle and tracks
 * quest progress. init loads the charts and converts hex ids; initQuestDefs then gives each quest
 * a GUID and decides which quests are active. Increment and decrement calls adjust a quest's
 * progress and complete it, and its master quest, when the requirements are met. Both call
 * RefreshActiveQuests before and after, so active flags and the HUD badge stay current. Lookups by
 * id scan the arrays and cache hits only once the game is fully loaded.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestData : MonoSingleton<QuestData>
{
	public TextAsset csvQuestChart;
	public TextAsset csvGiftChart;
	public TextAsset csvPlayerQuestsChart;

	/// <summary>
	/// Filled by the CSV loaders, or left as serialized when DebugManager.dontReloadCSVs is set.
	/// </summary>
	public QuestDef[] questDefs = new QuestDef[0];
	/// <summary>
	/// Id-to-def cache, filled by GetQuestDefWithDefID only after the game is fully loaded.
	/// </summary>
	private Dictionary<string,QuestDef> questDefCache = new Dictionary<string,QuestDef>();

	public PlayerQuestDef[] playerQuestDefs = new PlayerQuestDef[0];
	private Dictionary<string, PlayerQuestDef> playerQuestDefCache = new Dictionary<string, PlayerQuestDef>();

	public GiftDef[] giftDefs = new GiftDef[0];
	private Dictionary<string,GiftDef> giftDefCache = new Dictionary<string,GiftDef>();

	private bool initted = false;

	public void Start()
	{

	}

	/// <summary>
	/// initted is set before loading, so a second call skips all the work, yet callBack is invoked
	/// either way.
	/// </summary>
	public void init(System.Action callBack)
	{
		if(!initted)
		{
			initted = true;
			if(!DebugManager.instance.dontReloadCSVs)
			{
				csvQuestChart = AssetBundleControl.instance.GetBundledTextAsset("CSVCharts", "Quests");
				csvGiftChart = AssetBundleControl.instance.GetBundledTextAsset("CSVCharts", "GiftChart");
                csvPlayerQuestsChart = AssetBundleControl.instance.GetBundledTextAsset("CSVCharts", "PlayerQuestChart");
				LoadCSVQuestChart();
				LoadCSVGiftChart();
                LoadCSVPlayerQuestChart();
			}

			// Drops any defs cached against an earlier questDefs array.
			questDefCache.Clear();

			foreach(QuestDef questDef in questDefs)
			{
				questDef.longDefID = DefIDUtil.GetDefIDFromHexString(questDef.defID);
			}

			foreach(GiftDef giftDef in giftDefs)
			{
				giftDef.longDefID = DefIDUtil.GetDefIDFromHexString(giftDef.defID);
			}
		}

		callBack();
	}

	/// <summary>
	/// Must follow init, since it works on the loaded questDefs; each quest requests its own GUID
	/// here.
	/// </summary>
	public void initQuestDefs(System.Action callBack)
	{
		foreach(QuestDef questDef in questDefs)
		{
			questDef.Init(-1);
		}

		RefreshActiveQuests();

		callBack();
	}

	public bool IsQuestComplete(string inID)
	{
		QuestDef inQuestDef = GetQuestDefWithDefID(inID);

		return inQuestDef.isCompleted;
	}

	/// <summary>
	/// Only top-level quests (isSubQuest "-1") are processed, and disabled ones are skipped with
	/// their flags unchanged. A quest is active when it is uncompleted, the player level is at
	/// least requiredLevel, and unlockedBy is "-1" or names a completed quest. The badge counts
	/// every active fanfare quest plus completed, uncollected fanfare quests; for example, two
	/// active fanfare quests and one uncollected finished one give a badge of 3.
	/// </summary>
	public void RefreshActiveQuests()
	{
		int newQuestCount = 0;

		Popup_Quest_Items questLog = (Popup_Quest_Items)HUDManager.instance.GetPopupPrefabWithName("Quest_Log");

		foreach(QuestDef questDef in questDefs)
		{
			if(questDef.isSubQuest == "-1")
			{
				if(questDef.isEnabled == false)
				{
					continue;
				}

				if(questDef.isCompleted == true)
				{
					questDef.isActiveQuest = false;

					if(questDef.isCollected == false && questDef.useFanfare)
					{
						newQuestCount++;
					}
				}
				else
				{
					if(PlayerData.instance.level >= questDef.requiredLevel)
					{
						if(questDef.unlockedBy == "-1")
						{
							if(questDef.isActiveQuest == false)
							{
								// The quest log throbs only when a fanfare quest switches from
								// inactive to active, not on every refresh.
								questDef.isActiveQuest = true;

								if(questDef.useFanfare)
								{
									questLog.EnableThrob();
								}
							}

							// If the quest uses fanfare, increment the new quest count
							if(questDef.useFanfare)
							{
								++newQuestCount;
							}

							// If the quest was completed before it was unlocked
							// then complete the quest
							if(questDef.completeWhenUnlocked)
							{
								// Cleared before CompleteQuest runs. Now that isActiveQuest is
								// true, CompleteQuest completes the quest instead of deferring
								// again.
								questDef.completeWhenUnlocked = false;
								questDef.CompleteQuest();
							}
						}
						else
						{
							QuestDef unlockedBy = GetQuestDefWithDefID(questDef.unlockedBy);
							if(unlockedBy != null)
							{
								if(unlockedBy.isCompleted)
								{
									if(questDef.isActiveQuest == false)
									{
										questDef.isActiveQuest = true;

										if(questDef.useFanfare)
										{
											questLog.EnableThrob();
										}
									}

									// If the quest uses fanfare, increment the new quest count
									if(questDef.useFanfare)
									{
										++newQuestCount;
									}

									// If the quest was completed before it was unlocked
									// then complete the quest
									if(questDef.completeWhenUnlocked)
									{
										questDef.completeWhenUnlocked = false;
										questDef.CompleteQuest();
									}
								}
								else
								{
									questDef.isActiveQuest = false;
								}
							}
							else
							{
								Debug.LogError(questDef.defName + " Unlock From Quest ID " + questDef.unlockedBy + " is NULL");
							}
						}
					}
					else
					{
						questDef.isActiveQuest = false;
					}
				}
			}
		}

		HUDManager.instance.SetQuestButtonBadge(newQuestCount);
	}

	/// <summary>
	/// Ids joined with "&amp;" are each decremented, so "A&amp;B" decrements A then B; "-1" or an
	/// empty string is ignored.
	/// </summary>
	public void DecrementQuestWithID(string inID, int inGUID=-1)
	{
		if(inID == "-1" || inID == string.Empty)
		{
			return;
		}

		// Split if string contains a delimiter
		string[] tmpQuestsRequired = inID.Split(char.Parse("&"));

		if(tmpQuestsRequired.Length > 0)
		{
			foreach(string tmpQuestID in tmpQuestsRequired)
			{
				DecrementSingleQuestWithID(tmpQuestID, inGUID);
			}
			return;
		}

		DecrementSingleQuestWithID(inID, inGUID);
	}

	/// <summary>
	/// Refreshes first so the active checks below use current flags. A sub quest is gated by its
	/// master quest's state rather than its own.
	/// </summary>
	public void DecrementSingleQuestWithID(string inID, int inGUID=-1)
	{
		RefreshActiveQuests();

		QuestDef inQuestDef = GetQuestDefWithDefID(inID);
		if(inQuestDef == null)
		{
			Debug.LogError("Error decrementing NULL quest: " + inID);
			return;
		}

		QuestDef masterQuestDef = null;
		if(inQuestDef.isSubQuest != "-1")
		{
			masterQuestDef = GetQuestDefWithDefID(inQuestDef.isSubQuest);
			if(masterQuestDef == null)
			{
				// The sub quest's master quest cannot be found
				Debug.LogError("Error decrementing quest: " + inID + " with NULL master quest: " + inQuestDef.isSubQuest);
				return;
			}
			else if(masterQuestDef.isActiveQuest == false && masterQuestDef.incrementWhenInactive == false)
			{
				// The master quest is not incrementable because it is not active and doesnt increment when inactive
				return;
			}
		}
		else if(inQuestDef.isActiveQuest == false && inQuestDef.incrementWhenInactive == false)
		{
			// The quest is not incrementable because it is not active and doesnt increment when inactive
			return;
		}

		// Single player
		if(inGUID == -1)
		{
			// Decrement Progress
			inQuestDef.progress--;
			// Single-player progress never goes below zero.
			if(inQuestDef.progress < 0)
			{
				inQuestDef.progress = 0;
			}
		}
		else		// Multiplayer - Removing a specific user
		{
			// This GUID already has stats for this quest, remove it
			if(inQuestDef.progressByGUID.Contains(inGUID))
			{
				// In multiplayer, progress is the set of distinct GUIDs, so a decrement removes
				// one contributor.
				inQuestDef.progressByGUID.Remove(inGUID);
			}
			else
			{
				Debug.LogError("Attempted to remove GUID " + inGUID + " from quest " + inQuestDef.defName + " when not in list");
			}
		}

		// Only isCompleted is reset; isCollected and any rewards already granted stay as they are.
		if(inQuestDef.isCompleted)
		{
			inQuestDef.isCompleted = false;
		}

		RefreshActiveQuests();
	}

	/// <summary>
	/// Returns one entry per "&amp;"-separated id, in order, and an id with no matching def adds a
	/// null entry. "-1" or an empty string gives an empty list.
	/// </summary>
	public List<QuestDef> SplitQuestDefsFromString(string inID)
	{
		List<QuestDef> defs = new List<QuestDef>();

		if(inID == "-1" || inID == string.Empty)
		{
			return defs;
		}

		// Split if string contains a delimiter
		string[] tmpQuestsRequired = inID.Split(char.Parse("&"));

		if(tmpQuestsRequired.Length > 1)
		{
			foreach(string tmpQuestID in tmpQuestsRequired)
			{
				defs.Add(GetQuestDefWithDefID(tmpQuestID));
			}
		}
		else
		{
			defs.Add(GetQuestDefWithDefID(inID));
		}

		return defs;
	}

	/// <summary>
	/// Uses the same "&amp;" splitting as DecrementQuestWithID; each id receives the full inCount.
	/// </summary>
	public void IncrementQuestWithID(string inID, int inCount=1, int inGUID=-1)
	{
		if(inID == "-1" || inID == string.Empty)
		{
			return;
		}
		
		// Split if string contains a delimiter
		string[] tmpQuestsRequired = inID.Split(char.Parse("&"));

		if(tmpQuestsRequired.Length > 1)
		{
			foreach(string tmpQuestID in tmpQuestsRequired)
			{
				IncrementSingleQuestWithID(tmpQuestID, inCount,inGUID);
			}
		}
		else
		{
			IncrementSingleQuestWithID(inID, inCount,inGUID);
		}
	}

	public void IncrementSingleQuestWithID(string inID, int inCount=1, int inGUID=-1)
	{
		RefreshActiveQuests();

		QuestDef inQuestDef = GetQuestDefWithDefID(inID);
		if(inQuestDef == null)
		{
			Debug.LogError("Error incrementing NULL quest: " + inID);
			return;
		}

		QuestDef masterQuestDef = null;
		if(inQuestDef.isSubQuest != "-1")
		{
			masterQuestDef = GetQuestDefWithDefID(inQuestDef.isSubQuest);
			if(masterQuestDef == null)
			{
				// The sub quest's master quest cannot be found
				Debug.LogError("Error incrementing quest: " + inID + " with NULL master quest: " + inQuestDef.isSubQuest);
				return;
			}
			else if(masterQuestDef.isActiveQuest == false && masterQuestDef.incrementWhenInactive == false)
			{
				// The master quest is not incrementable because it is not active and doesnt increment when inactive
				return;
			}
		}
		else if(inQuestDef.isActiveQuest == false && inQuestDef.incrementWhenInactive == false)
		{
			// The quest is not incrementable because it is not active and doesnt increment when inactive
			return;
		}

		// Completed quests ignore further increments.
		if(inQuestDef.isCompleted)
		{
			return;
		}

		if(inGUID == -1)	// Single Player
		{
			inQuestDef.progress += inCount;
		}
		else				// Multiplayer
		{
			// Each GUID counts once, so repeats from the same player do not advance a multiplayer
			// quest.
			if(inQuestDef.progressByGUID.Contains(inGUID) == false)
			{			
				inQuestDef.progressByGUID.Add(inGUID);
			}
		}

		// Either counter can complete the quest. With requiredQuantity 3, three single-player
		// increments or three distinct GUIDs both suffice.
		if(inQuestDef.progress >= inQuestDef.requiredQuantity || inQuestDef.progressByGUID.Count >= inQuestDef.requiredQuantity)
		{
			inQuestDef.CompleteQuest();

			// If all requirements of the master quest are met, complete it.
			if(masterQuestDef != null)
			{
				// The master quest completes only when every id in its requiredSubQuests is
				// completed.
				bool masterQuestCanComplete = true;

				foreach(string tmpRequiredQuestID in masterQuestDef.requiredSubQuests)
				{
					QuestDef requiredQuestDef = GetQuestDefWithDefID(tmpRequiredQuestID);
					if(requiredQuestDef.isCompleted == false)
					{
						masterQuestCanComplete = false;
						break;
					}
				}

				if(masterQuestCanComplete)
				{
					masterQuestDef.CompleteQuest();
				}
			}
		}

		RefreshActiveQuests();
	}

	/// <summary>
	/// Misses are logged and return null without caching, so each later miss rescans the array.
	/// Hits made before the game is fully loaded are not cached either.
	/// </summary>
	public QuestDef GetQuestDefWithDefID(string inID)
	{
		if(questDefCache.ContainsKey(inID))
		{
			return questDefCache[inID];
		}

		foreach(QuestDef tmpDef in questDefs)
		{
			if(tmpDef.defID == inID)
			{
				if(SceneControl.gameFullyLoaded)
				{
					questDefCache[inID] = tmpDef;
				}
				return tmpDef;
			}
		}

		Debug.Log("ERROR: Cannot find QuestDef with ID: " + inID);
		return null;
	}

    /// <summary>
    /// Uses the same lookup and caching rule as GetQuestDefWithDefID, over playerQuestDefs.
    /// </summary>
    public PlayerQuestDef GetPlayerQuestDefWithDefID(string inID)
    {
        if (playerQuestDefCache.ContainsKey(inID))
        {
            return playerQuestDefCache[inID];
        }

        foreach (PlayerQuestDef tmpDef in playerQuestDefs)
        {
            if (tmpDef.defID == inID)
            {
                if (SceneControl.gameFullyLoaded)
                {
                    playerQuestDefCache[inID] = tmpDef;
                }
                return tmpDef;
            }
        }

        Debug.Log("ERROR: Cannot find PlayerQuestDef with ID: " + inID);
        return null;
    }

	/// <summary>
	/// Uses the same lookup and caching rule, over giftDefs.
	/// </summary>
	public GiftDef GetGiftDefWithID(string inID)
	{
		if(giftDefCache.ContainsKey(inID))
		{
			return giftDefCache[inID];
		}

		foreach(GiftDef giftDef in giftDefs)
		{
			if(giftDef.defID == inID)
			{
				if(SceneControl.gameFullyLoaded)
				{
					giftDefCache[inID] = giftDef;
				}
				return giftDef;
			}
		}

		Debug.Log("ERROR: Cannot find GiftDef with ID: " + inID);
		return null;
	}

	public void LoadCSVQuestChart()
	{
		Debug.Log("Load Quest CSV");
		questDefs = CSVReader<QuestDef>.LoadCSV(csvQuestChart).ToArray();

		// Check that every sub quest has a master quest
		foreach(QuestDef tmpDef in questDefs)
		{
			if(tmpDef.isSubQuest != "-1")
			{
				QuestDef parentQuest = GetQuestDefWithDefID(tmpDef.isSubQuest);
				if(parentQuest == null)
				{
					// This is a serious error. without a parent, this subquest will never activate
					Debug.LogError("SubQuest " + tmpDef.questName + " has NULL master quest: " + tmpDef.isSubQuest);
					continue;
				}
			}
		}
	}

	public void LoadCSVGiftChart()
	{
		// Clearing the cache keeps lookups from returning defs from the previous array.
		if(giftDefCache != null)
		{
			giftDefCache.Clear();
		}

		giftDefs = CSVReader<GiftDef>.LoadCSV(csvGiftChart).ToArray();
	}

    public void LoadCSVPlayerQuestChart()
    {
        if(questDefCache != null)
        {
            questDefCache.Clear();
        }

        playerQuestDefs = CSVReader<PlayerQuestDef>.LoadCSV(csvPlayerQuestsChart).ToArray();
    }

    /// <summary>
    /// Gives one single-player increment to the quest named by each player quest flagged
    /// isFacebookLink.
    /// </summary>
    public void CompleteFacebookLinkQuest()
    {
        foreach (PlayerQuestDef q in QuestData.instance.playerQuestDefs)
        {
            if (q.isFacebookLink)
            {
                QuestData.instance.IncrementQuestWithID(q.questID, 1, -1);
            }
        }
    }
}
