/*
 * Shows details for the bunny selected in the zone and turns button presses into naming, info,
 * put-away and sell actions. Show sets button states from tutorial progress and then calls
 * UpdateUI, which reads Zone.instance.selectedBunny and its FSMBunny to fill in the name, species,
 * energy, level and icons. Selling takes two steps: Sell queues a yes/no dialog with this popup as
 * its responder, and the Yes and No cases act on the answer. Each modal step is paired with an
 * analytics push and pop.
 */
using UnityEngine;


public class Popup_Bunny_Actions : Popup
{
    public exSprite iconBunny;
    public exSprite iconHabitat;
    public exSpriteFont energyLabel;
    public ProgressBar energyProgress;
    public exSpriteFont levelLabel;
    public ProgressBar levelProgress;
    public exSpriteFont descriptionLabel;
    public exSpriteFont speciesLabel;
    public Button putAwayButton;
    public Button sellButton;
    public Button descriptionButton;

    public TextureLoader iconLoader;
    public TextureLoader iconHabitatLoader;
	
    public override void UpdateUI()
    {
        // Because of both guards, other popups such as the name editor can call UpdateUI while
        // this one is inactive or nothing is selected, and the call then does nothing.
        if (!active)
            return;

        if (Zone.instance.selectedBunny == null)
            return;

        // Selling is blocked while the player owns two bunnies or fewer, or the main tutorial runs.
        if (Zone.instance.GetTotalOwnedBunnyCount() <= 2 || !MonoSingleton<TutorialManager>.instance.IsMainTutorialCompleted())
        {
            sellButton.Disable(false);
        }
        else
        {
            sellButton.Enable(false);
        }

        string bunnyName = Zone.instance.selectedBunny.name;
        // Names longer than nine characters keep their first eight plus an ellipsis, so
        // "Cottontail" becomes "Cottonta...".
        if (bunnyName.Length > 9)
            bunnyName = bunnyName.Substring(0, 8) + "...";
        titleLabel.text = bunnyName;

        FSMBunny myBunny = Zone.instance.selectedBunny.GetComponent<FSMBunny>();

        speciesLabel.text = myBunny.breedSpeciesDef.storeName;

        // Energy shows one decimal place with the leading zero dropped, so 0.46 shows as ".5".
        // Anything under 0.1 shows "0", including 0.06, which would otherwise format as "0.1".
        string energyText = myBunny.energy.ToString("N1");
        if (energyText.StartsWith("0"))
        {
            if (myBunny.energy < 0.1)
                energyText = "0";
            else
                energyText = energyText.Replace("0.", ".");
        }
        energyLabel.text = "Energy: " + energyText + "/" + myBunny.maxEnergy;
        energyProgress.percentage = myBunny.energy / myBunny.maxEnergy;
        energyProgress.InitProgressBarOnSelect();

        levelLabel.text = "Level: " + myBunny.level;

        // Progress runs from this level's threshold to the next, and the next index is capped at
        // the table's last entry. With thresholds 0, 100, 250, a level 1 bunny at 175 experience
        // gives (175-100)/(250-100) = 0.5. At level 2 both indices point to 250, so the bar is set
        // full instead of dividing by zero.
        float levelExpCapped = BreedData.instance.experiencePerLevel[Mathf.Min(myBunny.level + 1, BreedData.instance.experiencePerLevel.Length - 1)];
        float curLevelExp = BreedData.instance.experiencePerLevel[Mathf.Max(0, myBunny.level)];
		
        levelProgress.percentage = (levelExpCapped > curLevelExp) ? (myBunny.experience - curLevelExp) / (levelExpCapped - curLevelExp) : 1.0f;
        levelProgress.InitProgressBarOnSelect();

        iconLoader.SetTextureAndReload(myBunny.itemDef.iconName, string.Empty);
		
        HabitatDef habitatDef = BreedData.instance.GetHabitatDefWithID(myBunny.breedSpeciesDef.habitatID);
        iconHabitatLoader.SetTextureAndReload(habitatDef.iconName, string.Empty);
    }

    void Start()
    {
        Show();
    }

    public override void Show()
    {
		// UpdateUI runs after these toggles and applies the owned-count rule to the sell button
		// again. With two or fewer bunnies, sell stays disabled even after the tutorial is
		// complete.
		if (!MonoSingleton<TutorialManager>.instance.IsMainTutorialCompleted())
		{
            putAwayButton.Disable(false);
            sellButton.Disable(false);
            descriptionButton.Disable(false);
		}
		else
		{
            putAwayButton.Enable(false);
            sellButton.Enable(false);
            descriptionButton.Enable(false);
		}

        base.Show();
        UpdateUI();
    }

    public override void Hide()
    {
        base.Hide();
    }
	
    public override void ButtonRelease(string inAction)
    {
        switch (inAction)
        {
            case "EditName":
                // selectedBunny is set before ShowPopup because Popup_Bunny_Name.Show reads it to
                // choose its starting text and title.
                Popup_Bunny_Name namePopup = (Popup_Bunny_Name)HUDManager.instance.GetPopupPrefabWithName("Bunny_Name");
                namePopup.selectedBunny = Zone.instance.selectedBunny;
                HUDManager.instance.ShowPopup("Bunny_Name", false, false);
                AnalyticsControl.pushModal();
                AnalyticsControl.trackModal("/popup#bunnyCard/name", false);
                break;

            case "Description":
                // The description popup is shown first; its title and text are then set on the
                // object that GetPopupPrefabWithName returns.
                HUDManager.instance.ShowPopup("Bunny_Description", false, false);
                Popup_Description myPopup = (Popup_Description)HUDManager.instance.GetPopupPrefabWithName("Bunny_Description");
                FSMBunny myBunny = Zone.instance.selectedBunny.GetComponent<FSMBunny>();
                myPopup.titleText = myBunny.breedSpeciesDef.storeName;
                myPopup.SetText(myBunny.breedSpeciesDef.description);
                AnalyticsControl.pushModal();
                AnalyticsControl.trackModal("/popup#bunnyCard/bunnyInfo", false);
                break;

            case "HabitatDescription":
                HUDManager.instance.ShowPopup("Bunny_Description", false, false);
                Popup_Description habitatPopup = (Popup_Description)HUDManager.instance.GetPopupPrefabWithName("Bunny_Description");
                FSMBunny selBunny = Zone.instance.selectedBunny.GetComponent<FSMBunny>();
                HabitatDef habitat = BreedData.instance.GetHabitatDefWithID(selBunny.breedSpeciesDef.habitatID);
                habitatPopup.titleText = habitat.name;
                habitatPopup.SetText(habitat.description);
                AnalyticsControl.pushModal();
                AnalyticsControl.trackModal("/popup#bunnyCard/habitatInfo", false);
                break;

            case "ReturnToInventory":
                AnalyticsControl.trackEvent("/popup#bunnyCard/putAway");
                Zone.instance.selectedBunny.GetComponent<FSMBunny>().ReturnToInventory(false);
                break;

            case "Sell":
                FSMBunny sellBunny = Zone.instance.selectedBunny.GetComponent<FSMBunny>();
				// The quoted gem amount is the item's store sell value adjusted for level,
				// formatted with thousands separators.
				int myValue = FSMBunny.GetSellValueWithLevel(sellBunny.itemDef.storeSellValue, sellBunny.level);
                SequentialPopupItem sellSeqPopupItem = new SequentialPopupItem()
                {
                    seqType = SequentialPopupType.YesNoDialog,
                    dialogText = "Are you sure you want to sell this bunny for " + myValue.ToString("N0") + " Gems?",
                    targetResponder = this
                };
                MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(sellSeqPopupItem);
                AnalyticsControl.pushModal();
                AnalyticsControl.trackModal("/popup#bunnyCard/sellYesNo", false);
                break;

            case "Yes":
                AudioManager.PlaySound("Buy");
                AnalyticsControl.trackEvent("/popup#bunnyCard/sellYes");
                AnalyticsControl.popModal();
                // The sale uses whichever bunny is selected when the answer arrives, not the one
                // that was looked up in the Sell case.
                if (Zone.instance.selectedBunny.GetComponent<FSMBunny>() != null)
                {
                    Zone.instance.selectedBunny.GetComponent<FSMBunny>().Sell();
                }
                break;

            case "No":
                AnalyticsControl.trackEvent("/popup#bunnyCard/sellNo");
                AnalyticsControl.popModal();
                break;
        }
        base.ButtonRelease(inAction);
    }

    /// <summary>
    /// Left empty, so exiting this popup runs no base Exit_Popup logic.
    /// </summary>
    public override void Exit_Popup()
    {
    }
}
