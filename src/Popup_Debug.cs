/*
 * Debug panel that maps button actions to cheats: time speed multipliers, skipping the tutorial,
 * moving one level up or down, turning debug options on or off, granting gems and stars, toggling
 * free energy and giving all inventory. UpdateUI makes the free energy toggle and the time buttons
 * match the current settings.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_Debug : Popup 
{
	public Button buttonTime1X;
	public Button buttonTime15X;
	public Button buttonTime50X;
	public Button buttonTime5000X;

	public Button buttonFreeEnergy;

	public static int questIdx = -1;
	public static int newName = 1;
	
	public override void Start()
	{
		base.Start();
	}
	
	public override void Show() 
	{
		base.Show();
		
		UpdateUI();
	}

	
	public override void ButtonRelease(string inAction)
	{
		switch(inAction)
		{
		case "Time:1X":
			MonoSingleton<DayCycleManager>.instance.timeMultiplier = 1.0f;
			break;
		case "Time:15X":
			MonoSingleton<DayCycleManager>.instance.timeMultiplier = 15.0f;
			break;
		case "Time:50X":
			MonoSingleton<DayCycleManager>.instance.timeMultiplier = 50.0f;
			break;
		case "Time:5000X":
			MonoSingleton<DayCycleManager>.instance.timeMultiplier = 5000.0f;
			break;
		case "Tutorial:Skip":
			MonoSingleton<TutorialManager>.instance.TutorialSkipped();
			break;
		case "Level:Plus":
			// Adds exactly the experience missing for the next level. For example, at level 3 with
			// 900 experience and levelDefs[4].requiredExperience of 1200, it adds 300. Nothing
			// happens at level 40 or above.
			if(PlayerData.instance.level < 40) {
				int difference = PlayerData.instance.levelDefs[PlayerData.instance.level+1].requiredExperience - PlayerData.instance.experience;
				PlayerData.instance.AddExperience(difference, false);
			}			
			break;
		case "Level:Minus":
			if(PlayerData.instance.level > 0) {
				// Sets experience straight to the previous level's threshold, then calls
				// AddExperience with 0. At level 5, experience becomes
				// levelDefs[4].requiredExperience.
				int lastLevelExperience = PlayerData.instance.levelDefs[PlayerData.instance.level-1].requiredExperience;
				PlayerData.instance.experience = lastLevelExperience;
				PlayerData.instance.AddExperience(0);
			}
			break;
		
		case "Debug:On":
			DebugManager.instance.enableDebugOptions(true);
			break;
		case "Debug:Off":
			DebugManager.instance.enableDebugOptions(false);
			break;
			

		case "Cheat:GetRichQuick":
			PlayerData.instance.AddGems(100000);
			PlayerData.instance.AddStars(10000);
			break;

		case "Give:Gems":
			PlayerData.instance.AddGems(1000);
			break;
		case "Give:Stars":
			PlayerData.instance.AddStars(100);
			break;
			
		case "Cheat:FreeEnergy":
			// Flips the current flag, so each press toggles free energy.
			MonoSingleton<DebugManager>.instance.freeEnergy = !(MonoSingleton<DebugManager>.instance.freeEnergy);
			break;
			
		case "Give:Inventory":
			PlayerData.instance.GiveAllInventory();
			break;
		}
		
		// The base handler runs for every action, including ones not matched above.
		base.ButtonRelease(inAction);
	}

	public static Dictionary<int,string> quests;
	
	
	public override void UpdateUI()
	{	
		if(buttonFreeEnergy != null) {
			if(DebugManager.instance.freeEnergy == true) {
				buttonFreeEnergy.PressToggle();
			} else {
				buttonFreeEnergy.DepressToggle();
			}
		}

		if(buttonTime1X != null) {
			// The multiplier is cast to int, so 15.5 truncates to 15 and presses the 15X button. A
			// value outside the four cases presses none. Only buttonTime1X is null-checked before
			// the others are used.
			switch((int)DayCycleManager.instance.timeMultiplier) {
			case 1:
				buttonTime1X.TouchPress();
				break;
			case 15:
				buttonTime15X.TouchPress();
				break;
			case 50:
				buttonTime50X.TouchPress();
				break;
			case 5000:
				buttonTime5000X.TouchPress();
				break;
			}
		}
	}
}
