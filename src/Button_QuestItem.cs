/*
 * Quest log entry. UpdateUI fills the name, the wrapped description, the XP and either a star or
 * gem reward. It enables Collect only for completed, uncollected quests and shows up to four
 * required sub-quest slots with progress, a check mark and an icon. ButtonRelease handles Collect
 * and a debug complete action. After either one it refreshes the active quests and then the
 * Quest_Log popup's buttons, so entries are redrawn from the new quest state.
 */
using UnityEngine;

public class Button_QuestItem : Button_RubberBandBase
{
	public QuestDef questDef;

	public exSpriteFont labelName;

	public exSpriteFont labelDescription;

	public exSpriteFont labelXPNum;

	public exSpriteFont labelGemNum;

	public GameObject iconGems;

	public GameObject iconStars;

	public TextureLoader iconQuestTypeLoader;

	public GameObject[] groupReqs;

	public TextureLoader[] iconReqs;

	public exSpriteFont[] countReqs;

	public GameObject[] checkReqs;

	public Button buttonCollect;

	public GameObject buttonDebugComplete;

	public override void ButtonRelease(string inAction)
	{
		switch (inAction)
		{
		// The debug completion only takes effect once the whole tutorial is done; the action
		// reaches the base release either way.
		case "DEBUG:COMPLETE":
			if (MonoSingleton<TutorialManager>.instance.IsEntireTutorialCompleted())
			{
				questDef.CompleteQuest();
				MonoSingleton<QuestData>.instance.RefreshActiveQuests();
				Popup_Quest_Items popup_Quest_Items = (Popup_Quest_Items)HUDManager.instance.GetPopupPrefabWithName("Quest_Log");
				popup_Quest_Items.RefreshQuestButtons();
			}
			break;
		case "Collect":
			questDef.CollectReward();
			MonoSingleton<QuestData>.instance.RefreshActiveQuests();
			Popup_Quest_Items popup_Quest_Items2 = (Popup_Quest_Items)HUDManager.instance.GetPopupPrefabWithName("Quest_Log");
			popup_Quest_Items2.RefreshQuestButtons();
			break;
		}
		base.ButtonRelease(inAction);
	}

	public override void UpdateUI()
	{
		// The debug button is hidden while the tutorial is unfinished, matching the check in
		// ButtonRelease; nothing here shows it again.
		if (buttonDebugComplete != null && !MonoSingleton<TutorialManager>.instance.IsEntireTutorialCompleted())
		{
			buttonDebugComplete.SetActiveRecursively(false);
		}
		labelName.text = questDef.questName;
		labelDescription.text = WordWrap.WrapText(questDef.questDescription, labelDescription, 800);
		labelXPNum.text = questDef.giveExp.ToString();
		// Stars take priority: a quest that gives any stars shows the star icon and star count
		// even if it also gives gems. The gem label holds either number.
		if (questDef.giveStars > 0)
		{
			iconStars.SetActive(true);
			iconGems.SetActive(false);
			labelGemNum.text = questDef.giveStars.ToString("N0");
		}
		else
		{
			iconStars.SetActive(false);
			iconGems.SetActive(true);
			labelGemNum.text = questDef.giveGems.ToString("N0");
		}
		if (questDef.isCompleted && !questDef.isCollected)
		{
			buttonCollect.Enable(true);
		}
		else
		{
			buttonCollect.Disable(true);
		}
		// "-1" in isSubQuest marks a top-level quest, and only those load their own type icon.
		if (questDef.isSubQuest == "-1")
		{
			iconQuestTypeLoader.SetTextureAndReload(questDef.iconName, string.Empty);
		}
		// All four slots are hidden first so slots left from a quest with more requirements don't
		// stay visible. Both loops assume the slot arrays hold at least four entries.
		for (int i = 0; i < 4; i++)
		{
			groupReqs[i].SetActiveRecursively(false);
		}
		for (int j = 0; j < 4; j++)
		{
			int num = j;
			// Slots beyond the requirement count stay hidden, and so does slot 0 when its entry is
			// "-1" (no requirements). Sub-quests that aren't found or lack useFanfare are skipped
			// too, leaving a gap at that index.
			if (j >= questDef.requiredSubQuests.Length)
			{
				continue;
			}
			if (j == 0 && questDef.requiredSubQuests[0] == "-1")
			{
				continue;
			}
			QuestDef questDefWithDefID = MonoSingleton<QuestData>.instance.GetQuestDefWithDefID(questDef.requiredSubQuests[j]);
			if (questDefWithDefID != null && questDefWithDefID.useFanfare)
			{
				groupReqs[num].SetActiveRecursively(true);
				// Progress shows the larger of the counter and the number of tracked GUIDs, e.g.
				// progress 2 with 3 GUIDs and requiredQuantity 5 shows "3/5".
				countReqs[num].text = Mathf.Max(questDefWithDefID.progress, questDefWithDefID.progressByGUID.Count) + "/" + questDefWithDefID.requiredQuantity;
				if (questDefWithDefID.isCompleted)
				{
					checkReqs[num].SetActiveRecursively(true);
				}
				else
				{
					checkReqs[num].SetActiveRecursively(false);
				}
				// Icon names containing "furniture" get the masked tint shader with the "_alpha"
				// mask and an optional furniture color; all others get a plain white icon.
				if (questDefWithDefID.iconName.Contains("furniture"))
				{
					if (questDefWithDefID.iconFurnitureColorID != "-1")
					{
						FurnitureColorDef furnitureColorDefWithID = MonoSingleton<ItemData>.instance.GetFurnitureColorDefWithID(questDefWithDefID.iconFurnitureColorID);
						iconReqs[num].useColor = furnitureColorDefWithID.color;
					}
					else
					{
						iconReqs[num].useColor = Color.white;
					}
					iconReqs[num].useShader = Shader.Find("SBI Mobile/Transparent/Diffuse (Alpha) (Mask Color Tint) (Clipping)");
					iconReqs[num].SetTextureAndReload(questDefWithDefID.iconName, questDefWithDefID.iconName + "_alpha");
				}
				else
				{
					iconReqs[num].useShader = Shader.Find("SBI Mobile/Transparent/Diffuse (Alpha) (Vertex Tint) (Clipping)");
					iconReqs[num].useColor = Color.white;
					iconReqs[num].SetTextureAndReload(questDefWithDefID.iconName, string.Empty);
				}
				// The icon size is iconScale times 64 on every axis, e.g. a scale of 1.5 gives 96.
				iconReqs[num].transform.localScale = new Vector3(questDefWithDefID.iconScale * 64f, questDefWithDefID.iconScale * 64f, questDefWithDefID.iconScale * 64f);
			}
		}
	}
}
