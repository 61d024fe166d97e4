/*
 * Edit panel for the furniture selected in Zone. It can return the item to inventory, sell it
 * after a yes/no confirmation, and upgrade a dance floor's speed up to level 3 for stars. Sell and
 * upgrade queue a YesNoDialog through SequentialPopupManager with this popup as responder. The
 * answers handled here are "Yes"/"No" for selling and "YesUpgradeSpeed"/"NoUpgradeSpeed" for
 * upgrading. UpdateUI locks the return button while a dance floor holds an egg and lights one fill
 * for each speed level.
 */
using UnityEngine;

public class Popup_Furniture_Edit : Popup 
{
	public Slider_Rotation sliderRotation;
	public Button ReturnToInventoryButton;
		
	public override void ButtonRelease(string inAction)
	{
		switch(inAction)
		{
		case "ReturnToInventory":
			// Requires selectedFurniture to be set; this case does not check it for null.
			Furniture inFurniture = Zone.instance.selectedFurniture.GetComponent<Furniture>();
			AnalyticsControl.trackEvent("/furniture#putAway/" + inFurniture.itemDef.description);
			Zone.instance.selectedFurniture.GetComponent<Furniture>().ReturnToInventory();
			break;
		case "Sell":
			Furniture inStoreFurniture = Zone.instance.selectedFurniture.GetComponent<Furniture>();
			
			SequentialPopupItem seqPopupItem_sellPopup = new SequentialPopupItem();
			seqPopupItem_sellPopup.seqType = SequentialPopupType.YesNoDialog;
			// The price is formatted with "N0", so 12500 shows with group separators and no
			// decimals.
			seqPopupItem_sellPopup.dialogText = "Are you sure you want to sell this for " + inStoreFurniture.itemDef.storeSellValue.ToString("N0") + " Gems?";
			seqPopupItem_sellPopup.targetResponder = this;
			MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(seqPopupItem_sellPopup);
			
			// Pushes an analytics modal that the "Yes" and "No" cases each pop, keeping push and
			// pop paired.
			AnalyticsControl.pushModal();
			AnalyticsControl.trackModal("/furniture#sellYesNo", false);
			break;
		case "Yes":
			AudioManager.PlaySound("Buy");
			AnalyticsControl.trackEvent("/furniture#sellYes");
			AnalyticsControl.popModal();

			Furniture goneFurniture = Zone.instance.selectedFurniture.GetComponent<Furniture>();
			if(goneFurniture != null) {
				goneFurniture.Sell();
			}
			break;
		case "No":
			AnalyticsControl.trackEvent("/furniture#sellNo");
			AnalyticsControl.popModal();
			break;
		case "UpgradeSpeedConfirmation":
			if(Zone.instance.selectedFurniture != null) {
				DanceFloor aDanceFloor = Zone.instance.selectedFurniture.GetComponent<DanceFloor>();
				if(aDanceFloor != null) {
					// At level 3 or above it returns early, which also skips base.ButtonRelease.
					if(aDanceFloor.upgradeSpeedLevel >= 3) {
						Debug.Log("*** NOT CHARGING FOR UPGRADE dancefloor speed because it's already at 3!");
						return;
					}
					// The cost is indexed by the current level: level 0 costs 1 star, level 1
					// costs 50 and level 2 costs 1000. At level 1 the prompt reads "Use 50 Stars
					// to upgrade speed?", while a cost of 1 keeps the singular "Star".
					int[] costs = new int[]{ 1, 50, 1000 };
					int cost = costs[aDanceFloor.upgradeSpeedLevel];
					string pluralizationAffix = "";
					if(cost > 1) {
						pluralizationAffix = "s";
					}
					
					SequentialPopupItem seqPopupItem_upgradePopup = new SequentialPopupItem();
					seqPopupItem_upgradePopup.seqType = SequentialPopupType.YesNoDialog;
					seqPopupItem_upgradePopup.dialogText = "Use " + cost + " Star" + pluralizationAffix + " to upgrade speed?";
					// The sell dialog leaves yesNoOption unset, while this one sets it; the
					// matching answers handled here are "YesUpgradeSpeed" and "NoUpgradeSpeed".
					seqPopupItem_upgradePopup.yesNoOption = "UpgradeSpeed";
					seqPopupItem_upgradePopup.targetResponder = this;
					MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(seqPopupItem_upgradePopup);
				}
			}
			break;
		
		case "YesUpgradeSpeed":
			if(Zone.instance.selectedFurniture != null) {
				DanceFloor aDanceFloor = Zone.instance.selectedFurniture.GetComponent<DanceFloor>();
				if(aDanceFloor != null) {
					if(aDanceFloor.upgradeSpeedLevel >= 3) {
						Debug.Log("*** NOT CHARGING FOR UPGRADE dancefloor speed because it's already at 3!");
						return;
					}
					// The cost is recomputed from the level at answer time rather than carried
					// over from the prompt.
					int[] costs = new int[]{ 1, 50, 1000 };
					int cost = costs[aDanceFloor.upgradeSpeedLevel];
					// Only when CanAfford returns true are the sound played, the upgrade charged
					// and the display refreshed; ShowUpgradeSpeedConfirmation is passed along and
					// reruns the confirmation case when called.
					if( PlayerData.instance.CanAfford(null, true, 0, cost, ShowUpgradeSpeedConfirmation) ) {
						AudioManager.PlaySound("Star Used");
						aDanceFloor.UpgradeSpeed(cost);
						UpdateUI();
					}
				}
			}
			break;
			
		case "NoUpgradeSpeed":
			if(Zone.instance.selectedFurniture != null) {
				DanceFloor aDanceFloor = Zone.instance.selectedFurniture.GetComponent<DanceFloor>();
				if(aDanceFloor != null) {
					// Declining reselects the dance floor in the zone.
					Zone.instance.SelectTouchable(aDanceFloor.gameObject.GetComponent<DanceFloor>());
				}
			}
			break;
		
		case "Upgrade_Rarity":
			break;
		}
		
		base.ButtonRelease(inAction);
	}
	
	public override void UpdateUI()
	{
		// The as-cast runs only after the is-check passes, and the return button is disabled only
		// when that dance floor has an egg.
		if(Zone.instance.selectedFurniture.GetComponent<Furniture>() is DanceFloor && (Zone.instance.selectedFurniture.GetComponent<Furniture>() as DanceFloor).hasEgg == true) {
			ReturnToInventoryButton.Disable();
		} else {
			ReturnToInventoryButton.Enable();
		}
		
		if(Zone.instance.selectedFurniture != null) {
			DanceFloor aDanceFloor = Zone.instance.selectedFurniture.GetComponent<DanceFloor>();
			if(aDanceFloor != null) {
				for(int i=0; i<upgradeSpeedFills.Length; i++) {
					// Fill i is lit when i+1 is at most the level, so level 2 lights fills 0 and
					// 1.
					upgradeSpeedFills[i].SetActive(i+1 <= aDanceFloor.upgradeSpeedLevel);
				}
				if(aDanceFloor.upgradeSpeedLevel >= 3) {
					// Once the maximum of 3 is reached, the upgrade button stays disabled.
					upgradeSpeedButton.Disable(true);
				} else {
					upgradeSpeedButton.Enable();
				}
			}

		}
	}
	
	public void ShowUpgradeSpeedConfirmation() {
		ButtonRelease("UpgradeSpeedConfirmation");
	}
	
	public override void Show() 
	{
		
		// Sets the return button before base.Show; UpdateUI repeats the same check afterwards.
		if(Zone.instance.selectedFurniture.GetComponent<Furniture>() is DanceFloor && (Zone.instance.selectedFurniture.GetComponent<Furniture>() as DanceFloor).hasEgg == true) {
			ReturnToInventoryButton.Disable();
		} else {
			ReturnToInventoryButton.Enable();
		}
		
		// initialize value
		if(sliderRotation != null) {
			sliderRotation.InitSliderOnSelect();
		}
		
		base.Show();
		UpdateUI();
	}
	
	/// <summary>
	/// Speed level indicators, where index 0 stands for the first upgrade; they are touched only
	/// when the selection has a DanceFloor.
	/// </summary>
	public GameObject[] upgradeSpeedFills;
	public Button upgradeSpeedButton;
}
