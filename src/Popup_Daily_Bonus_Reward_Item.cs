/*
 * Holds one daily bonus reward and drives its button. A reward is gems, stars or a furniture item,
 * checked in that order: a giveGems other than -1 wins, then a giveStars other than -1, then a
 * furnitureDefID other than "-1". UpdateUI, UpdateCountLabel, UpdateTextureLoader and GiveReward
 * all use that order, so the reward shown matches the one granted. SetState and UpdateUI need
 * template to be set.
 */
using UnityEngine;
using System;

public enum Popup_Daily_Bonus_Reward_Item_State {
	None,
	Today,
	Complete,
	NotToday,
	Tomorrow
}

[Serializable]
public class Popup_Daily_Bonus_Reward_Item {
	/// <summary>
	/// -1 marks this currency as not given.
	/// </summary>
	public int giveGems = -1;
	public int giveStars = -1;
	/// <summary>
	/// Has no default, so a null id is not equal to "-1" and counts as a furniture reward when gems
	/// and stars are both -1.
	/// </summary>
	public string furnitureDefID;
	public Button_Daily_Bonus_Item template;

	public void SetState(Popup_Daily_Bonus_Reward_Item_State inState) {
		// All five objects are switched off first, so only the chosen state's objects end up
		// visible; None leaves them all off.
		template.bgComplete.SetActiveRecursively(false);
		template.bgNotToday.SetActiveRecursively(false);
		template.iconCheckbox.SetActiveRecursively(false);
		template.groupToday.SetActiveRecursively(false);
		template.groupTomorrow.SetActiveRecursively(false);
		
		switch(inState) {
		case Popup_Daily_Bonus_Reward_Item_State.Today:
			template.groupToday.SetActiveRecursively(true);
			break;
		case Popup_Daily_Bonus_Reward_Item_State.Complete:
			template.bgComplete.SetActiveRecursively(true);
			template.iconCheckbox.SetActiveRecursively(true);
			break;
		case Popup_Daily_Bonus_Reward_Item_State.NotToday:
			template.bgNotToday.SetActiveRecursively(true);
			break;
		case Popup_Daily_Bonus_Reward_Item_State.Tomorrow:
			// Tomorrow reuses the NotToday background and adds its own overlay group.
			template.bgNotToday.SetActiveRecursively(true);
			template.groupTomorrow.SetActiveRecursively(true);
			break;
		}
	}

	public void UpdateUI() {
		// Icons are cleared first; when no reward is set, all stay hidden and the count label
		// keeps its old text.
		template.iconGems.SetActiveRecursively(false);
		template.iconStars.SetActiveRecursively(false);
		template.iconLoader.gameObject.SetActiveRecursively(false);
		
		if(giveGems != -1) {
			template.labelCount.text = giveGems.ToString();
			template.iconGems.SetActiveRecursively(true);
		} else if(giveStars != -1) {
			template.labelCount.text = giveStars.ToString();
			template.iconStars.SetActiveRecursively(true);
		} else if(furnitureDefID != "-1") {
			// A furniture reward always counts as a single item.
			template.labelCount.text = "1";
			template.iconLoader.gameObject.SetActiveRecursively(true);
			UpdateTextureLoader(template.iconLoader);
		}
	}
	
	public void UpdateCountLabel(exSpriteFont inLabel) {
		if(giveGems != -1) {
			inLabel.text = giveGems.ToString();
		} else if(giveStars != -1) {
			inLabel.text = giveStars.ToString();
		} else if(furnitureDefID != "-1") {
			inLabel.text = "1";
		}
	}
	
	public void UpdateTextureLoader(TextureLoader inLoader) {
		if(giveGems != -1) {
			inLoader.useColor = Color.white;
			inLoader.useShader = Shader.Find("ex2D/Alpha Blended");
			inLoader.SetTextureAndReload("icn_shop_item_gems");
		} else if(giveStars != -1) {
			inLoader.useColor = Color.white;
			inLoader.useShader = Shader.Find("ex2D/Alpha Blended");
			inLoader.SetTextureAndReload("icn_shop_item_stars");
		} else if(furnitureDefID != "-1") {
			// An unknown def id leaves the loader unchanged.
			InventoryItemDef aItemDef = MonoSingleton<ItemData>.instance.GetItemDefWithDefID(furnitureDefID);
			if(aItemDef != null) {
				FurnitureColorDef aColorDef = aItemDef.furnitureColorDef;
				// A colored item uses the tint shader with a mask texture named iconName plus
				// "_alpha"; for example iconName "chair" loads "chair" and "chair_alpha".
				if(aColorDef != null) {
					inLoader.useColor = aColorDef.color;
					inLoader.useShader = Shader.Find("SBI Mobile/Transparent/Diffuse (Alpha) (Mask Color Tint)");
					inLoader.SetTextureAndReload(aItemDef.iconName, aItemDef.iconName +"_alpha");
				} else {
					inLoader.useColor = Color.white;
					inLoader.useShader = Shader.Find("ex2D/Alpha Blended");
					inLoader.SetTextureAndReload(aItemDef.iconName);
				}
			}
		}
	}

	public void GiveReward() {
		if(giveGems != -1) {
			// The balance is read after adding, so the log gets the new total.
			PlayerData.instance.AddGems(giveGems);

			LoggingControl.logCurrencyAction(
				LogCurrencyType.Gems, 
				giveGems, 
				PlayerData.instance.gems, 
				LogCurrencySourceType.DailyGift, 
				LogCurrencySourceId.None, 
				"-1");
		} else if(giveStars != -1) {
			PlayerData.instance.AddStars(giveStars);

			LoggingControl.logCurrencyAction(
				LogCurrencyType.Stars, 
				giveStars, 
				PlayerData.instance.stars, 
				LogCurrencySourceType.DailyGift, 
				LogCurrencySourceId.None, 
				"-1");
		} else if(furnitureDefID != "-1") {
			// Furniture goes into the inventory and is logged as an inventory action instead of a
			// currency action.
			PlayerData.instance.AddInventoryItemWithDefID(furnitureDefID);

			LoggingControl.logInventoryAction(
				-1, 
				LogInvItemType.Furniture, 
				furnitureDefID, 
				LogInvAction.DailyGift,
				0, 
				0);
		}
	}
}
