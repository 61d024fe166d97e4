using Holoville.HOTween;
using UnityEngine;

[System.Serializable]
public class TutorialManager : MonoSingleton<TutorialManager>
{
	// If we boot the player up who had this save file before the "gotta catch 'em mall" patch
	// came into effect, we need to boot them out of the tutorial
	public static bool needToSkipTutorialDueToUpgradedSaveFile = false;

	// Skip the tutorial
	public bool skipTutorial;

	// State machines
	public SimpleStateMachine tutorialMachine;
	public FSMTutorial tutorialFSM;
	
	// Props for arrows
	public TutorialArrow plotArrow;
    public GameObject storeModelButton;
	
	// Some state-related vars for the tutorial

	// true while the tutorial is running
	[System.NonSerialized]
	public bool tutorialMode = false;
	
	// true when we can save marked tiles
	[System.NonSerialized]
	public bool saveMarkedTiles = true;
	
	// true when we can add bunny card
	[System.NonSerialized]
	public bool allowBunnyCard = true;
	
	// true when we can open store
	[System.NonSerialized]
	public bool allowOpenStore = true;
	
	// true when we can go to dancefloor
	[System.NonSerialized]
	public bool allowUseDancefloor = true;
	
	// true when we can touch decor and mall furniture
	[System.NonSerialized]
	public bool allowTouchFurniture = true;
	
	/// <summary>
	/// Skips the tutorial when it is flagged off, the last tutorial quest is done or the save needs
	/// upgrading; otherwise starts the tutorial state machines and turns modal analytics off.
	/// </summary>
	public void init()
	{
		if (skipTutorial || MonoSingletonNoCreate<DebugManager>.instance.skipTutorial ||
				MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02d5") ||  // <-- hardcoded but it's the defID for the last tutorial quest
				TutorialManager.needToSkipTutorialDueToUpgradedSaveFile == true)
		{
			TutorialSkipped();
			
			AnalyticsControl.recordModalAndCardAnalytics = true;
		}
		else 
		{
			// Setup arrow(s) for tutorial usage
			plotArrow = ((GameObject)Instantiate(HUDManager.instance.GetTemplatePrefabWithName ("TutorialArrowPlot"))).GetComponent<TutorialArrow>();
					
			// activate tut FSM
			tutorialFSM.enabled = true;
			tutorialMachine.enabled = true;
			tutorialMode = true;

			AnalyticsControl.recordModalAndCardAnalytics = false;
		}
	}
	
	/// <summary>
	/// Marks tutorial quests complete and lifts every tutorial restriction; it may run at any point
	/// in the tutorial.
	/// </summary>
	public void TutorialSkipped()
	{
		// Look if we have quests from the tutorial, and set them to complete
		foreach (QuestDef questDef in MonoSingleton<QuestData>.instance.questDefs)
		{
			if (questDef.defName.StartsWith("Tutorial") || questDef.defName == "PlantCarrotMaster")
			{
				if (!questDef.isCompleted)
				{
					questDef.isCompleted = true;
					questDef.isCollected = true;
				}
			}
		}
		
		// In this case, we are "bumping" the player up right to a level where they
		// will have the appropriate tools to play all the different aspects of the game
		if (PlayerData.instance.level < 4)
		{
			// Adds exactly the experience still needed for level 4, e.g. 120 needed with 30 held
			// adds 90.
			PlayerData.instance.AddExperience(PlayerData.instance.GetExperienceNeededForLevel(4) - PlayerData.instance.experience, false);
			
			// Give the player enough currency to play
			if (PlayerData.instance.gems < 1000)
			{
				PlayerData.instance.AddGems(1000 - PlayerData.instance.gems);
			}
			if (PlayerData.instance.stars < 10)
			{
				PlayerData.instance.AddStars(10 - PlayerData.instance.stars);
			}
		}
		
		// Refresh the control system
		// QuestPane needs refreshing
		MonoSingleton<QuestData>.instance.RefreshActiveQuests();
		// Clear any left-over controls
		MonoSingletonNoCreate<Camera_Underground>.instance.ReleaseGameControl();
		// Re-enable all of the buttons on bottom left and right
		HUDManager.instance.leftButtons.setEnableAll(true);
		HUDManager.instance.rightButtons.setEnableAll(true);
		// Reactivate Go button
		Popup_ModeBar_Digging buttonPopup = (Popup_ModeBar_Digging)HUDManager.instance.GetPopupPrefabWithName ("ModeBar_Digging");
		buttonPopup.buttonGo.Enable(true);
		buttonPopup.buttonCancel.Enable(true);

		
		// Set controls to true
		allowBunnyCard = true;
		saveMarkedTiles = true;
		allowOpenStore = true;
		allowUseDancefloor = true;
		allowTouchFurniture = true;

		// Leave tutorial mode
		tutorialMode = false;

        // Cleared so the upgrade skip happens only once per run.
        needToSkipTutorialDueToUpgradedSaveFile = false;
    }
	
    #region TutorialState

    public bool IsEntireTutorialCompleted()
    {
        return MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02d5");
    }
    public bool IsMainTutorialCompleted()
    {
        return MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02c6");
    }
    public bool CanCloseSeedPacketInventory()
    {
        return MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02be");
    }
    public bool IsGemDigTutorialComplete()
    {
        return MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02c2");
    }
    public bool IsGemCollectTutorialComplete()
    {
        return MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02c2");
    }
    public bool CanBunniesGainEnergy()
    {
        return MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02c2");
    }
    public bool IsSeedPlantingTutorialComplete()
    {
        return MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02bd");
    }
    public bool IsSeedPlanting2TutorialComplete()
    {
        return MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02d9");
    }
    public bool IsPlantPickingTutorialComplete()
    {
        return MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02be");
    }
    public bool IsDigBeginTutorialComplete()
    {
        return MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02bb");
    }
    public bool IsDigAnotherRoomTutorialComplete()
    {
        return MonoSingleton<QuestData>.instance.IsQuestComplete("0x5244e09900800002");
    }
    public bool IsLearningHowToShop()
    {
        var qd = MonoSingleton<QuestData>.instance.GetQuestDefWithDefID("0x512bd78f001c02c7");

        // Throws if that quest def cannot be found.
        return qd.isActiveQuest && !qd.isCompleted && !(PlayerData.instance.level < 3);
    }
    public bool CanUseFloorsWallsAndPipes()
    {
        return MonoSingleton<QuestData>.instance.IsQuestComplete("0x512bd78f001c02d3");
    }
    public bool ShouldPlotArrowBeVisible()
    {
        return MonoSingleton<QuestData>.instance.GetQuestDefWithDefID("0x512bd78f001c02d9").isActiveQuest && tutorialFSM.firstPatch.state == PlantPatchCurrentState.Clear;
    }

    /// <summary>
    /// Packs tutorial flags into bits 0 to 9; e.g. only the entire and main tutorials complete
    /// gives 1 | 2 = 3. Bits 3 and 4 read the same quest, so they are always equal.
    /// </summary>
    public int GetTutorialStateInt()
    {
        int o = 0;
        o |= (IsEntireTutorialCompleted()       ? 1 : 0);
        o |= (IsMainTutorialCompleted()         ? 1 : 0) << 1;
        o |= (CanCloseSeedPacketInventory()     ? 1 : 0) << 2;
        o |= (IsGemDigTutorialComplete()        ? 1 : 0) << 3;
        o |= (IsGemCollectTutorialComplete()    ? 1 : 0) << 4;
        o |= (IsSeedPlantingTutorialComplete()  ? 1 : 0) << 5;
        o |= (IsPlantPickingTutorialComplete()  ? 1 : 0) << 6;
        o |= (IsDigBeginTutorialComplete()      ? 1 : 0) << 7;
        o |= (CanUseFloorsWallsAndPipes()       ? 1 : 0) << 8;
        o |= (ShouldPlotArrowBeVisible()        ? 1 : 0) << 9;
        return o;
    }
    #endregion
}
