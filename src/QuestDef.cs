/*
 * A quest definition read from one CSV row, plus its runtime state: progress, completion and
 * collection flags, GUID and serializer. QuestData drives it. CompleteQuest either defers
 * completion until the quest is unlocked, or marks the quest complete and pays or queues its
 * reward, while CollectReward hands rewards to a popup.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[System.Serializable]
public class QuestDef : CSVReaderItemBase
{
	public string defName	= "-1";
	public long longDefID = -1;
	public string defID	= "-1";
	public int guid = -1;
	public int priority = 1000;
	/// <summary>
	/// Holds the master quest's id, or "-1" for a top-level quest.
	/// </summary>
	public string isSubQuest	= String.Empty;
	public string questName	= String.Empty;
	public string questDescription	= String.Empty;
	public string[] requiredSubQuests	= new string[0];
	public int requiredQuantity	= 1;
	public bool useFanfare	= true;
	public int giveGems	= 0;
	public int giveStars	= 0;
	public int giveExp	= 0;
	public string giveGift	= "-1";
	public string iconName	= String.Empty;
	public float iconScale = .75f;
	public string iconFurnitureColorID	= "-1";
	public exAtlas iconAtlas;
	public string atlasName	= String.Empty;
	public int requiredLevel	= 0;
	/// <summary>
	/// "-1" means the quest has no prerequisite quest.
	/// </summary>
	public string unlockedBy	= "-1";
	public bool incrementWhenInactive	= false;
	public bool isActiveQuest	= false;
	public bool isEnabled	= false;


	/// <summary>
	/// Multiplayer progress, with each GUID listed once; the list's count is compared to
	/// requiredQuantity.
	/// </summary>
	public List<int> progressByGUID = new List<int>();
	public int progress = 0;

	public Dictionary<String, System.Type> backLinks = new Dictionary<string, System.Type>();

	public bool initted = false;
	public DeltaRemoteSerializable<BVModels.QuestState> serializer;
	public bool isCompleted	= false;
	public bool isCollected	= false;
	public bool completeWhenUnlocked = false;
	public CountType countType = CountType.NORMAL;

	public QuestDef() { }

	public override void LoadEntry()
	{
		defName	= LoadString("DefName");
		defID	= LoadString("DefID");
		isSubQuest	= LoadString("SubGroupRef");
		questName	= LoadString("Name");
		questDescription	= LoadString("Description");
		useFanfare	= LoadBool("Fanfare");
		requiredQuantity	= LoadInt("Quantity");
		giveGems	= LoadInt("GemsEarned");
		giveStars	= LoadInt("StarsEarned");
		giveExp	= LoadInt("ExpEarned");
		giveGift	= LoadString("GiftIDRef");
		iconName	= LoadString("IconName");
		iconFurnitureColorID	= LoadString("IconFurnitureColorIDRef");
		atlasName	= LoadString("AtlasName");
		requiredLevel	= LoadInt("Level");
		unlockedBy	= LoadString("UnlockedByRef");
		incrementWhenInactive	= LoadBool("IncrementWhenInactive");
		isEnabled	= LoadBool("IsEnabled");
		countType = (CountType)LoadInt("QuestCountType");
		priority = LoadInt("Priority");
		// The column holds sub quest ids joined by "&": "A&B" becomes ["A","B"], and a value
		// without "&" becomes a one-element array.
		string requirementsRef	= LoadString("RequirementsRef");

		// Split if string contains a delimiter
		requiredSubQuests = requirementsRef.Split(char.Parse("&"));

	}

	public void CompleteQuest()
	{
		Debug.Log(" Quest " + defName + " completed  fanfare=" + useFanfare + "  subQuest=" + isSubQuest + "  name=" + questName);
		// Inactive top-level quests only set completeWhenUnlocked, and RefreshActiveQuests
		// completes them once they activate. Sub quests complete whether or not they are active.
		if(isActiveQuest == false && isSubQuest == "-1")
		{
			// Not enabled - mark it to be completed when unlocked
			completeWhenUnlocked = true;
			Debug.Log("Quest " + defName + " complete when unlocked");
			return;
		}

		isCompleted = true;

		Popup_Quest_Items questLog = (Popup_Quest_Items)HUDManager.instance.GetPopupPrefabWithName("Quest_Log");

		if(isSubQuest == "-1")
		{
			// With fanfare, rewards go through the popup queued by CollectReward. Without it,
			// rewards are paid here and the quest is marked collected at once.
			if(useFanfare)
			{
				CollectReward();
				questLog.EnableThrob();
			}
			else
			{
				// Pays stars when giveStars is positive, otherwise gems, never both, plus
				// experience.
				if(giveStars > 0)
				{
					PlayerData.instance.AddStars(giveStars);
					LoggingControl.logCurrencyAction(LogCurrencyType.Stars, giveStars, PlayerData.instance.stars, LogCurrencySourceType.GoalComplete, LogCurrencySourceId.None, defID);
				}
				else
				{
					PlayerData.instance.AddGems(giveGems);
					LoggingControl.logCurrencyAction(LogCurrencyType.Gems, giveGems, PlayerData.instance.gems, LogCurrencySourceType.GoalComplete, LogCurrencySourceId.None, defID);
				}
				PlayerData.instance.AddExperience(giveExp, true);
				LoggingControl.logGoalAction(defID);
				isCollected = true;
			}

			if(giveGift != "-1")
			{
				SequentialPopupItem popup = new SequentialPopupItem();
				popup.seqType = SequentialPopupType.Gift;
				popup.giftDef = MonoSingleton<QuestData>.instance.GetGiftDefWithID(giveGift);
				MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(popup,false);
			}

		}

		// Sub quests reach here with only isCompleted set and no reward or gift.
		questLog.UpdateUI();

		QuestStateDataControl.instance.dataManager.saveData(false);
	}

	/// <summary>
	/// Saves after marking the quest collected, then queues a popup carrying this def.
	/// </summary>
	public void CollectReward()
	{
		isCollected = true;
		QuestStateDataControl.instance.dataManager.saveData(false);

		Popup_Quest_Items questLog = (Popup_Quest_Items)HUDManager.instance.GetPopupPrefabWithName("Quest_Log");
		questLog.UpdateUI();

		SequentialPopupItem popup = new SequentialPopupItem();
		popup.questDef = this;
		MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(popup,false);
	}

	/// <summary>
	/// A passed GUID of 1 or more is used, otherwise one is requested; later calls do nothing.
	/// </summary>
	public void Init(int inGuid = -1)
	{
		if(!initted)
		{
			initted = true;

			serializer = new DeltaRemoteSerializable<BVModels.QuestState>(this);

			if(inGuid < 1)
			{
				guid = NetworkControl.instance.guidControl.requestGUID("normal");
			}
			else
			{
				guid = inGuid;
			}
		}
	}

	/// <summary>
	/// Dictionary.Add throws if the same def id is added twice.
	/// </summary>
	public void AddBackLink(string backLinkDefID, System.Type backLinkType)
	{
		backLinks.Add(backLinkDefID, backLinkType);
	}
}
