/*
 * Runs the level-up reward screen for levelNum. Show hides the store buy popup if shown, grants
 * the level's stars, locks the scroller and calls RefreshLevelUpButtons. That method clears the
 * scroller, queues a button for each unlock found by comparing this level's definition with the
 * previous one, and starts AddButtons. AddButtons animates a star-count button and then each
 * queued button into the scroller with sounds and delays, and unlocks dragging at the end.
 * Exit_Popup destroys leftover buttons, stops the coroutine and refreshes the quest log popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Popup_Level_Up : Popup {
	/// <summary>
	/// Must be set before Show; it indexes PlayerData.instance.levelDefs directly.
	/// </summary>
	public int levelNum;
	public int addExperience;
	
	public Transform groupTempItems;
	
	public GameObject buttonTemplate;
	public GameObject buttonStarTemplate;
	public Rubberband_Scroller scroller;

	public exSpriteFont labelLevelNumber;

	public GameObject animSlateFade;
	
	/// <summary>
	/// Must hold at least one entry, since Show picks one at random for the title.
	/// </summary>
	public List<string> congratulationsList = new List<string>();
	/// <summary>
	/// Buttons created but not yet moved into the scroller; AddButtons drains this front-first.
	/// </summary>
	private List<GameObject> addButtonList = new List<GameObject>();
	
	public Button closeButton;
		
	public override void Start ()
	{
		base.Start ();
	}
	
	public override void Show()
	{
		base.Show();
		Popup vStoreButtonPopup = HUDManager.instance.GetPopupPrefabWithName("Store_Buy_Item");
		if(vStoreButtonPopup.shown)
		{
			vStoreButtonPopup.Hide();
		}
		
		MonoSingletonNoCreate<AudioManager>.instance.SetMusicDuckTime(5);
		PlayerData.instance.AddStars( PlayerData.instance.levelDefs[levelNum].giveStars, true, 2f );
		// Dragging stays off until AddButtons has placed every button.
		scroller.draggable = false;
		
		RefreshLevelUpButtons();

		labelLevelNumber.text = levelNum.ToString();
		// Random.Range with ints excludes the upper bound, so every index from 0 to Count-1 can be
		// picked.
		titleLabel.text = congratulationsList[Random.Range(0, congratulationsList.Count)];

		UpdateUI();
	}
	
	public override void Exit_Popup()
	{
		// Children are copied first so the loop doesn't walk groupTempItems while its children are
		// being removed.
		List<Transform> itemList = new List<Transform>();
		// groupTempItems holds buttons that are mid-animation, not yet moved into the scroller.
		foreach(Transform child in groupTempItems)
		{
			itemList.Add(child);
		}
		
		foreach(Transform child in itemList)
		{
			Button_RubberBandBase childButton = child.GetComponent< Button_RubberBandBase >();
			if(childButton != null)
			{
				childButton.TouchUnregisterAndDestroy();
			}
		}
		
		// Buttons still queued when the popup closes early are destroyed here too.
		foreach(GameObject child in addButtonList)
		{
			Button_RubberBandBase childButton = child.GetComponent< Button_RubberBandBase >();
			if(childButton != null)
			{
				childButton.TouchUnregisterAndDestroy();
			}
		}
		
		addButtonList.Clear();
		
		// Stops AddButtons so it doesn't keep moving buttons that were just destroyed.
		StopAllCoroutines();
		
		// The popup named Quest_Log must be a Popup_Quest_Items, or this cast throws.
		Popup_Quest_Items vQPI = (Popup_Quest_Items) HUDManager.instance.GetPopupPrefabWithName("Quest_Log");
		vQPI.UpdateUI();
	}

	public override void UpdateUI()
	{

	}
	
	/// <summary>
	/// Timeline: the star button appears after 1.75s, its sound plays after 1.8s more, and it
	/// enters the scroller after 0.2s more. Each queued item then follows, taking at least one
	/// frame.
	/// </summary>
	public IEnumerator AddButtons()
	{
		yield return new WaitForSeconds(1.75f);
		
		//Add Amount of Stars Earned
		GameObject nItem = (GameObject)GameObject.Instantiate(buttonStarTemplate);
		nItem.transform.parent = groupTempItems;
		// "100" continues the descending names from AddLevelUpItem, one above the first queued
		// item's "099".
		nItem.name = "100";
		
		//Update data
		Button_LevelUpItemStar nButtonComponent = nItem.GetComponent < Button_LevelUpItemStar > ();
		nButtonComponent.labelStarNum.text = PlayerData.instance.levelDefs[levelNum].giveStars.ToString();
		nButtonComponent.scroller = scroller;
		
		//Update Transform
		nItem.transform.localScale = new Vector3(1, 1, 1);
		// Spawns 30.25 below the popup's centre and 5 nearer in z, before moving into the
		// scroller.
		nItem.transform.position = new Vector3(transform.position.x, transform.position.y - 30.25f, transform.position.z - 5);
		
		//Activate (Call Wake)As child
		nItem.SetActiveRecursively(true);
		
		yield return new WaitForSeconds(1.8f);
		AudioManager.PlaySound("Items Unlock");
		
		yield return new WaitForSeconds(0.2f);
		nItem.transform.parent = scroller.buttonsGroup;
		nItem.transform.localPosition = new Vector3(0, 0, -1);
		scroller.RearrangeButtons();

		while(addButtonList.Count > 0)
		{

			GameObject cButtonObj = addButtonList[0];
			addButtonList.RemoveAt(0);
			
			cButtonObj.transform.position = new Vector3(transform.position.x, transform.position.y - 30.25f, transform.position.z - 5f);
			//Activate (Call Wake)As child
			cButtonObj.SetActiveRecursively(true);
			
			cButtonObj.transform.parent = groupTempItems;
			Button_LevelUpItem cButtonComponent = cButtonObj.GetComponent<Button_LevelUpItem>();
			// Important unlocks play a different sound and hold 1.2s; others wait 0.12s before
			// their sound. Objects lacking Button_LevelUpItem get neither.
			if(cButtonComponent != null)
			{
				if(cButtonComponent.isImportant)
				{
					AudioManager.PlaySound("Items Unlock2");
					yield return new WaitForSeconds(1.2f);
				}
				else
				{
					yield return new WaitForSeconds(0.12f);
					AudioManager.PlaySound("Items Unlock");
				}
			}
	
			MonoSingletonNoCreate<AudioManager>.instance.SetMusicDuckTime(3);
			
			cButtonObj.transform.parent = scroller.buttonsGroup;
			cButtonObj.transform.localPosition = new Vector3(0, 0, -1);
			scroller.RearrangeButtons();
			yield return null;
		}
		
		// Only after every button is placed do the scroller and each button in it become
		// draggable.
		scroller.draggable = true;
		foreach(Transform cChild in scroller.buttonsGroup)
		{
			Button_RubberBandBase cButton = cChild.GetComponent< Button_RubberBandBase >();
			if(cButton != null)
			{
				cButton.draggable = true;
			}
		}
	}
	
	/// <summary>
	/// Clears the queue, destroys the scroller's current buttons and resets scrolling before
	/// queueing this level's unlocks.
	/// </summary>
	public void RefreshLevelUpButtons()
	{
		addButtonList.Clear();
		
		List<Transform> itemList = new List<Transform>();
		foreach(Transform child in scroller.buttonsGroup)
		{
			itemList.Add(child);
		}
		
		foreach(Transform child in itemList)
		{
			Button_RubberBandBase childButton = child.GetComponent< Button_RubberBandBase >();
			if(childButton != null)
			{
				childButton.TouchUnregisterAndDestroy();
			}
		}
		
		scroller.ResetScrolling();

		
		LevelDef nLevelDef = PlayerData.instance.levelDefs[levelNum];
		LevelDef pLevelDef = null;
		
		// At level 1 there is no previous definition, so no unlock buttons are queued and only the
		// star button appears.
		if(levelNum > 1)
		{
			pLevelDef = PlayerData.instance.levelDefs[levelNum-1];
		}

		if(nLevelDef != null && pLevelDef != null)
		{
			if(nLevelDef.patchesUnlocked.Length != pLevelDef.patchesUnlocked.Length)
			{
				Button_LevelUpItem cButtonComponent = AddLevelUpItem();
				// With 4 patches before and 6 now this reads "2 More Garden Plots"; the plural is
				// used only when the difference exceeds 1.
				int numNewPatch = nLevelDef.patchesUnlocked.Length - pLevelDef.patchesUnlocked.Length;
				cButtonComponent.labelDescription.text = numNewPatch.ToString()+ " More Garden Plot" + (numNewPatch > 1 ? "s" : string.Empty);
				cButtonComponent.isImportant = true;
				cButtonComponent.customIconName = "icn_garden_plot";
			}
			if(nLevelDef.bunnyCount != pLevelDef.bunnyCount)
			{
				Button_LevelUpItem cButtonComponent = AddLevelUpItem();
				int numNewPatch = nLevelDef.bunnyCount - pLevelDef.bunnyCount;
				// A difference of 1 reads "1 More Active Bunny", and larger ones use "Bunnies".
				cButtonComponent.labelDescription.text = numNewPatch.ToString() + " More Active Bunn" + (numNewPatch > 1 ? "ies" : "y");
				cButtonComponent.isImportant = true;
				cButtonComponent.customIconName = "icn_quest_bunnies";
			}
			
			DigLayerDef nDigLayerDef = null;
			// Takes the last dig layer in array order whose required level is met, for this level
			// and then for the previous one. A button is added only if the two picks differ.
			for(int i = PlayerData.instance.digLayerDefs.Length - 1; i >= 0; i--)
			{
				DigLayerDef cLayerDef = PlayerData.instance.digLayerDefs[i];
				if(cLayerDef.requiredLevel <= levelNum)
				{
					nDigLayerDef = cLayerDef;
					break;
				}
			}
			DigLayerDef pDigLayerDef = null;
			for(int i = PlayerData.instance.digLayerDefs.Length - 1; i >= 0; i--)
			{
				DigLayerDef cLayerDef = PlayerData.instance.digLayerDefs[i];
				if(cLayerDef.requiredLevel <= levelNum - 1)
				{
					pDigLayerDef = cLayerDef;
					break;
				}
			}
			
			if(nDigLayerDef != pDigLayerDef)
			{
				Button_LevelUpItem cButtonComponent = AddLevelUpItem();
				cButtonComponent.labelDescription.text = "New Dig Layer";
				cButtonComponent.isImportant = true;
				// layerID 2 gives the icon "icn_dig_layers_03".
				cButtonComponent.customIconName = "icn_dig_layers_0" + (nDigLayerDef.layerID + 1);
			}
			
			// Gated on the player's current level, not levelNum, so store unlocks are listed only
			// once the player is past level 3.
			if(PlayerData.instance.level > 3)
			{
				List<string> uniqueBunnyNames = new List<string>();
				foreach(InventoryItemDef cBunnyDef in ItemData.instance.bunnyDefs)
				{
					if(cBunnyDef.storeInStore)
					{
						if(cBunnyDef.storeRequiredLevelToBuy == levelNum )
						{							
							// One button per species, even when several bunny definitions share
							// it.
							if(!uniqueBunnyNames.Contains(cBunnyDef.bunnySpeciesID))
							{
								uniqueBunnyNames.Add(cBunnyDef.bunnySpeciesID);
								Button_LevelUpItem cButtonComponent = AddLevelUpItem();
								string bunnyName = BreedData.instance.GetSpeciesDefWithID(cBunnyDef.bunnySpeciesID).storeName;
								// "Lop" becomes "Lop Bunny", while a name already ending in
								// "Bunny" is kept.
								if(!bunnyName.EndsWith("Bunny"))
								{
									bunnyName+=" Bunny";
								}
								cButtonComponent.itemDef = cBunnyDef;
								cButtonComponent.labelDescription.text = bunnyName;
							}
						}
					}
				}
				// The same list is reused to dedupe furniture by store group.
				uniqueBunnyNames.Clear();
				foreach(InventoryItemDef cFurnitureDef in ItemData.instance.furnitureDefs)
				{
					if(cFurnitureDef.storeInStore)
					{
						if(cFurnitureDef.storeRequiredLevelToBuy == levelNum)
						{
							// A group of "-1" means ungrouped, so each such item gets its own
							// button; grouped items get one button per group.
							if(cFurnitureDef.storeGroupName == "-1")
							{
								Button_LevelUpItem cButtonComponent = AddLevelUpItem();
								cButtonComponent.itemDef = cFurnitureDef;
								cButtonComponent.labelDescription.text = cFurnitureDef.inGameName + " Furniture";
							}
							else if(!uniqueBunnyNames.Contains(cFurnitureDef.storeGroupName))
							{
								Button_LevelUpItem cButtonComponent = AddLevelUpItem();
								cButtonComponent.labelDescription.text = cFurnitureDef.inGameName + " Furniture";
								cButtonComponent.itemDef = cFurnitureDef;
								uniqueBunnyNames.Add(cFurnitureDef.storeGroupName);
							}
							
						}
					}
				}
				foreach(InventoryItemDef cFoodDef in ItemData.instance.veggieDefs)
				{
					if(cFoodDef.storeInStore)
					{
						if(cFoodDef.storeRequiredLevelToBuy == levelNum)
						{
							Button_LevelUpItem cButtonComponent = AddLevelUpItem();
							cButtonComponent.itemDef = cFoodDef;
							cButtonComponent.labelDescription.text = cFoodDef.inGameName + " Food";	
						}
					}
				}
				foreach(InventoryItemDef cDecorationDef in ItemData.instance.decorationDefs)
				{
					if(cDecorationDef.storeInStore)
					{
						// Clear and Fill decoration types are never listed; other decorations show
						// their type name after the item name.
						if(cDecorationDef.storeRequiredLevelToBuy == levelNum &&
						   cDecorationDef.decorationType != DecorationType.Clear && cDecorationDef.decorationType != DecorationType.Fill)
						{
							Button_LevelUpItem cButtonComponent = AddLevelUpItem();
							cButtonComponent.itemDef = cDecorationDef;
							cButtonComponent.labelDescription.text = cDecorationDef.inGameName + " " + cDecorationDef.decorationType.ToString();	
						}
					}
				}
				foreach(InventoryItemDef cSeedDef in ItemData.instance.seedDefs)
				{
					if(cSeedDef.storeInStore)
					{
						if(cSeedDef.storeRequiredLevelToBuy == levelNum)
						{
							Button_LevelUpItem cButtonComponent = AddLevelUpItem();
							cButtonComponent.itemDef = cSeedDef;
							cButtonComponent.labelDescription.text = cSeedDef.inGameName;	
						}
					}
				}
			}
		}

		// Started after all buttons are queued, so AddButtons sees the full list.
		StartCoroutine(AddButtons());
		
		scroller.RearrangeButtons();

	}
	
	/// <summary>
	/// Instantiates a button and queues it, leaving placement to AddButtons. Names count down from
	/// the queue size: the first is "099" and the second "098".
	/// </summary>
	private Button_LevelUpItem AddLevelUpItem()
	{
		//Create Button
		GameObject nItem = (GameObject)GameObject.Instantiate(buttonTemplate);
		
		Button_LevelUpItem nButtonComponent = nItem.GetComponent< Button_LevelUpItem >();
		nButtonComponent.scroller = scroller;
		
		nItem.transform.localScale = new Vector3(1, 1, 1);
		
		addButtonList.Add(nItem);
		
		//Descending ID so they show up above each other
		nItem.name = string.Format("{0:000}", (100 - addButtonList.Count));
		
		return nButtonComponent;
	}
}
