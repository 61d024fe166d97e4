/*
 * Shows a full card for the selected bunny with a live close-up, stats and actions, and lets the
 * player step through every bunny in the zone. UpdateUI fills the card from
 * Zone.instance.selectedBunny. When the selection changes, it reparents the viewport camera's base
 * onto the bunny so the close-up follows it. The next and previous buttons rebuild a list ordered
 * by position, select the neighbouring bunny, refresh the card and pan the main camera to it.
 * Exit_Popup undoes the camera attachment and selects nothing in the zone.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Popup_Bunny_Card : Popup
{
    public exSprite iconHabitat;
	public exSpriteFont energyLabel;
	public ProgressBar energyProgress;
	public exSpriteFont levelLabel;
	public exSpriteFont levelBadgeLabel;
	public ProgressBar levelProgress;
	public exSpriteFont descriptionLabel;
	public exSpriteFont speciesLabel;
	public exSpriteFont habitatLabel;
	public exSpriteFont priceLabel;
	public Button putAwayButton;
	public Button sellButton;
	public Button descriptionButton;
	public Button buttonNameEdit;

    public TextureLoader iconHabitatLoader;

    public ViewportCamera viewportCam;
	
    /// <summary>
    /// Rebuilt from the zone's bunnies group on each next or previous press.
    /// </summary>
    List<Transform> bunnyTransforms = new List<Transform>();
    /// <summary>
    /// The bunny the viewport camera was last focused on. Comparing against it means refocusing and
    /// the rotation reset happen only when the selection changes.
    /// </summary>
    Transform lastSelectedBunnyTransform = null;
	
	void PanToSelectedBunny()
    {
        Transform myBunnyTransform = Zone.instance.selectedBunny.transform;
		// Centres the main camera on the bunny's x and y at the camera's current zoom distance;
		// this is skipped while tutorialMode is set.
		if (!MonoSingleton<TutorialManager>.instance.tutorialMode)
		{
            MonoSingletonNoCreate<Camera_Underground>.instance.SetGameControlledPosition(new Vector3(myBunnyTransform.position.x, myBunnyTransform.position.y, -MonoSingletonNoCreate<Camera_Underground>.instance.zoomDistance));
        }
	}

    void FocusViewportCameraOnBunny()
    {
        Transform myBunnyTransform = Zone.instance.selectedBunny.transform;
        viewportCam.cam.enabled = true;
        Transform baseTransform = viewportCam.baseTransform;
        // The base is placed on the bunny and then parented to it, so it moves with the bunny
        // until DetachViewportCamera clears the parent.
        baseTransform.position = myBunnyTransform.position + new Vector3(0.0f, 0.0f, 0.0f);
        baseTransform.parent = myBunnyTransform;
    }

    void DetachViewportCamera()
    {
        Transform baseTransform = viewportCam.baseTransform;
        baseTransform.parent = null;
    }
	
	public override void UpdateUI()
	{
        if (!active)
            return;

        if (Zone.instance.selectedBunny == null)
            return;
  
        FSMBunny myBunny = Zone.instance.selectedBunny.GetComponent<FSMBunny>();

        if (Zone.instance.selectedBunny != lastSelectedBunnyTransform)
        {
            lastSelectedBunnyTransform = Zone.instance.selectedBunny;
            viewportCam.ResetRotation();

            ZoneGridElement currentTarget = Zone.instance.GetTileAtPosition(lastSelectedBunnyTransform.position);
            // Rotation is limited when the bunny stands on a tunnel tile, is at or above y = 0, or
            // is on the zone's sky element.
            viewportCam.limitRotation = (currentTarget.collisionType == TileCollisionType.Tunnel ||
                                         lastSelectedBunnyTransform.position.y >= 0.0f ||
                                         currentTarget == Zone.instance.skyGridElement);

            FocusViewportCameraOnBunny();
        }

        if (Zone.instance.GetTotalOwnedBunnyCount() <= 2 || !MonoSingleton<TutorialManager>.instance.IsMainTutorialCompleted())
        {
            sellButton.Disable(false);
        }
        else
        {
            sellButton.Enable(false);
        }

        string bunnyName = Zone.instance.selectedBunny.name;
        // Names up to 20 characters fit. A full 20-character name from the name editor shows as
        // its first 19 characters plus "...".
        if (bunnyName.Length > 20)
            bunnyName = bunnyName.Substring(0, 19) + "...";
        titleLabel.text = bunnyName;

        speciesLabel.text = myBunny.breedSpeciesDef.storeName;

        // Same formatting as the actions popup: 0.46 shows as ".5", and values under 0.1 show as
        // "0".
        string energyText = myBunny.energy.ToString("N1");
        if (energyText.StartsWith("0"))
        {
            if (myBunny.energy < 0.1)
                energyText = "0";
            else
                energyText = energyText.Replace("0.", ".");
        }
        energyLabel.text = "Energy: " + energyText + "/" + myBunny.maxEnergy;
        // This bar is filled with one minus the energy ratio, so 3 of 10 energy gives 0.7.
        energyProgress.percentage = 1.0f - myBunny.energy / myBunny.maxEnergy;
        energyProgress.InitProgressBarOnSelect();

		levelLabel.text = "Level: " + myBunny.level;
        levelBadgeLabel.text = myBunny.level.ToString();
	
        // With thresholds 0, 100, 250, level 1 at 175 experience gives 0.5. At the last level both
        // indices match, so the bar is set full.
        float levelExpCapped = BreedData.instance.experiencePerLevel[Mathf.Min(myBunny.level + 1, BreedData.instance.experiencePerLevel.Length - 1)];
        float curLevelExp = BreedData.instance.experiencePerLevel[Mathf.Max(0, myBunny.level)];
		
        levelProgress.percentage = (levelExpCapped > curLevelExp) ? (myBunny.experience - curLevelExp) / (levelExpCapped - curLevelExp) : 1.0f;
        levelProgress.InitProgressBarOnSelect();

        // The price shown is the same level-adjusted value that the Sell dialog quotes.
        int myValue = FSMBunny.GetSellValueWithLevel(myBunny.itemDef.storeSellValue, myBunny.level);
		priceLabel.text = myValue.ToString("N0");

        HabitatDef habitatDef = BreedData.instance.GetHabitatDefWithID(myBunny.breedSpeciesDef.habitatID);
        iconHabitatLoader.SetTextureAndReload(habitatDef.iconName, string.Empty);
        habitatLabel.text = habitatDef.name;
	}

    public override void Show()
    {
		// Only put-away and sell follow the tutorial here. UpdateUI then applies the owned-count
		// rule to sell again.
		if (!MonoSingleton<TutorialManager>.instance.IsMainTutorialCompleted())
		{
            putAwayButton.Disable(false);
            sellButton.Disable(false);
		}
		else
		{
            putAwayButton.Enable(false);
            sellButton.Enable(false);
		}

        base.Show();
        UpdateUI();
    }
	
    public void RebuildBunnySelectList()
    {
        bunnyTransforms.Clear();

        foreach (Transform myBunny in Zone.instance.bunniesGroup)
        {
            bunnyTransforms.Add(myBunny);
        }

        // Sorted ascending by x times -y. A bunny at (-1, -4) has key -4 and comes before one at
        // (2, -3) with key 6. Every bunny at x = 0 or y = 0 shares key 0.
        List<Transform> orderedBunnies = bunnyTransforms.OrderBy(cBunny => (cBunny.position.x * (cBunny.position.y * -1.0f))).ToList();
        bunnyTransforms = orderedBunnies;
    }

    public override void Hide()
    {
        base.Hide();
    }
	
	
    public override void ButtonRelease(string inAction)
    {
        switch(inAction)
        {
            case "NextBunny":
                RebuildBunnySelectList();
                Touchable nextBunnyTouchable = null;
                // If the selection is not in the list, IndexOf gives -1 and next picks index 0.
                // Past the end it wraps around, so with three bunnies index 2 steps to 0.
                int nextBunnyIndex = bunnyTransforms.IndexOf(Zone.instance.selectedBunny);
                nextBunnyIndex++;
                if (nextBunnyIndex > bunnyTransforms.Count - 1)
                    nextBunnyIndex = 0;
                nextBunnyTouchable = bunnyTransforms[nextBunnyIndex].GetComponent<Touchable>();
                // UpdateUI then compares the zone's selection with lastSelectedBunnyTransform and
                // refocuses the close-up if they differ.
                Zone.instance.SelectTouchable(nextBunnyTouchable);
                UpdateUI();
                PanToSelectedBunny();
                break;

            case "PrevBunny":
                RebuildBunnySelectList();
                Touchable prevBunnyTouchable = null;
                // From index 0, or from -1 when the selection is not in the list, previous wraps
                // to the last bunny.
                int prevBunnyIndex = bunnyTransforms.IndexOf(Zone.instance.selectedBunny);
                prevBunnyIndex--;
                if (prevBunnyIndex < 0)
                    prevBunnyIndex = bunnyTransforms.Count - 1;
                prevBunnyTouchable = bunnyTransforms[prevBunnyIndex].GetComponent<Touchable>();
                Zone.instance.SelectTouchable(prevBunnyTouchable);
                UpdateUI();
                PanToSelectedBunny();
                break;

            case "EditName":
                // selectedBunny is assigned before ShowPopup because the name popup's Show reads
                // it to choose its initial text.
                Popup_Bunny_Name namePopup = (Popup_Bunny_Name)HUDManager.instance.GetPopupPrefabWithName("Bunny_Name");
                namePopup.selectedBunny = Zone.instance.selectedBunny;
                HUDManager.instance.ShowPopup("Bunny_Name", false, false);
                AnalyticsControl.pushModal();
                AnalyticsControl.trackModal("/popup#bunnyCard/name", false);
                break;

            case "Description":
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
				// The sale uses the bunny that is selected when the answer arrives.
				if (Zone.instance.selectedBunny.GetComponent<FSMBunny>() != null)
				{
                    Zone.instance.selectedBunny.GetComponent<FSMBunny>().Sell();
                }
                break;

            case "No":
                AnalyticsControl.trackEvent("/popup#bunnyCard/sellNo");
                AnalyticsControl.popModal();
                break;
			
            case "BunnyTap":
                AudioManager.PlaySound("Bunny Poked");
                FSMBunny curBunny = Zone.instance.selectedBunny.GetComponent<FSMBunny>();
                curBunny.PlayAnim("poke");
                break;

            case "Hide":
				AnalyticsControl.popModal();
				break;
        }
        base.ButtonRelease(inAction);
    }

	
    public override void Exit_Popup()
    {
        // Clearing the last selection makes the next UpdateUI reset the rotation and refocus.
        // Detaching stops the viewport base from following the bunny.
        lastSelectedBunnyTransform = null;
        DetachViewportCamera();
        Zone.instance.SelectTouchable(null);
    }
}
