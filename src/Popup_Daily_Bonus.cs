/*
 * Shows the daily bonus as a grid of reward items, one for each entry in bonusRewards, with
 * currentDailyItem as the index of today's reward. Show gives each reward without a button a copy
 * of dailyBonusItemTemplate, lays out the grid, and then UpdateUI sets each item's look and state.
 * Exit_Popup grants today's reward.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_Daily_Bonus : Popup 
{
	public TextureLoader	iconLoader;
	public GameObject 		dailyBonusItemTemplate;
	public exSpriteFont		labelCount;
	public UIGrid			gridDailyBonusItems;
	public int				currentDailyItem;
	public List<Popup_Daily_Bonus_Reward_Item> bonusRewards = new List<Popup_Daily_Bonus_Reward_Item>();
	
	public override void Start()
	{
		base.Start();
	}
	
	public override void Show() 
	{
		base.Show();
		
		AudioManager.instance.SetMusicDuckTime(4.5f);
		
		for(int i=0; i<bonusRewards.Count; i++) {
			Popup_Daily_Bonus_Reward_Item aReward = bonusRewards[i];
			// Rewards keep their button between showings, so copies are made only the first time;
			// each copy is named by its index.
			if(aReward.template == null) {
				GameObject aReplica = Instantiate(dailyBonusItemTemplate) as GameObject;
				aReplica.transform.parent = gridDailyBonusItems.transform;
				aReplica.transform.localPosition = Vector3.zero;
				aReplica.SetActiveRecursively(true);
				aReplica.name = i.ToString();
				aReward.template = aReplica.GetComponent<Button_Daily_Bonus_Item>();
			}
		}

		gridDailyBonusItems.Reposition();


		UpdateUI();
	}
	
	/// <summary>
	/// Indexes bonusRewards with currentDailyItem, so that index must lie within the list;
	/// base.Exit_Popup is not called here.
	/// </summary>
	public override void Exit_Popup()
	{
		// Give the user their reward
		bonusRewards[currentDailyItem].GiveReward();
	}
	
	public override void UpdateUI()
	{
		for(int i=0; i<bonusRewards.Count; i++) {
			Popup_Daily_Bonus_Reward_Item aReward = bonusRewards[i];
			aReward.UpdateUI();
			
			if(i == currentDailyItem) {
				aReward.UpdateTextureLoader(iconLoader);
				aReward.UpdateCountLabel(labelCount);
				aReward.SetState(Popup_Daily_Bonus_Reward_Item_State.Today);
			} else if(i == 0 && currentDailyItem == bonusRewards.Count-1) {
				aReward.SetState(Popup_Daily_Bonus_Reward_Item_State.Tomorrow);
			} else if(i < currentDailyItem && currentDailyItem != bonusRewards.Count-1) {
				aReward.SetState(Popup_Daily_Bonus_Reward_Item_State.Complete);
			} else if(i == currentDailyItem+1) {
				aReward.SetState(Popup_Daily_Bonus_Reward_Item_State.Tomorrow);
			} else {
				aReward.SetState(Popup_Daily_Bonus_Reward_Item_State.NotToday);
			}
		}
	}
}
