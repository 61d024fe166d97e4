/*
 * Runs the info popup for the furniture selected in the zone. It shows one row per bunny that is
 * using one of the furniture's interaction nodes, plus a gem counter with a collect button. Show
 * caches the Furniture, records its interaction count, builds the rows and registers TTUpdate with
 * IntervalControl; Hide removes that callback. TTUpdate rebuilds the rows whenever the count
 * changes and otherwise only refreshes the labels. Collect moves the whole-gem part of the stored
 * gems to the player, plays a coin burst over the button and logs the currency change.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_Furniture_Interacting : Popup {
	public exSpriteFont labelAmount;
	public Furniture selectedFurniture;
	/// <summary>
	/// Last InteractCount value seen. TTUpdate compares against it to detect change, and
	/// RearrangePopup sizes the bubble from it.
	/// </summary>
	public int interactingBunnyCount = 0;
	public GameObject prefabBunnyUI;
	public Transform groupBunnyUIList;
	public Transform groupTitleLabel;
	
	public GameObject groupGemEarning;
	
	/// <summary>
	/// Row spacing for bunny rows and the base unit of the bubble height formula in RearrangePopup.
	/// </summary>
	public float bunnyUIHeight = 135;
	public float bottomUIHeight = 50;
	
	/// <summary>
	/// Rows owned by this popup; RearrangePopup destroys and recreates all of them.
	/// </summary>
	public List<Button_BunnyInteractItem> bunnyUIList = new List<Button_BunnyInteractItem>();
	
	public Button buttonCollect;

	public override void ButtonRelease(string inAction)
	{
		switch(inAction)
		{
		case "ReturnToInventory":
			// Acts on Zone.instance.selectedFurniture, not on the cached selectedFurniture field.
			Zone.instance.selectedFurniture.GetComponent<Furniture>().ReturnToInventory();
			break;
		case "Collect":
			// The cast truncates toward zero: with currentGems 7.6, the player gets 7 and 0.6
			// stays on the furniture after the subtraction below.
			int gemToGive = (int)selectedFurniture.currentGems;
			
			PlayerData.instance.AddGems( gemToGive, true );
			
			// While the gem-collect tutorial is incomplete, collecting completes the quest
			// definition with this ID.
			if(!TutorialManager.instance.IsGemCollectTutorialComplete())
			{
				QuestData.instance.GetQuestDefWithDefID("0x512bd78f001c02c2").CompleteQuest();
			}
			
			selectedFurniture.currentGems -= gemToGive;
			UpdateUI();
			
			// Maps the HUD button to screen space and then into the underground camera's world, so
			// the burst appears where the button sits on screen.
			Vector2 buttonScreenPosition = MonoSingletonNoCreate<HUDCamera>.instance.camera.WorldToScreenPoint(buttonCollect.transform.position);
			Vector3 effectPosition = MonoSingletonNoCreate<Camera_Underground>.instance.cam.ScreenToWorldPoint(new Vector3(buttonScreenPosition.x, buttonScreenPosition.y, -MonoSingletonNoCreate<Camera_Underground>.instance.cam.transform.position.z));
            MonoSingleton<FXManager>.instance.CreateDroppedEffect("Coin_Explode", 0, 0, 3, effectPosition, Quaternion.identity);
			
			LoggingControl.logCurrencyAction( LogCurrencyType.Gems, gemToGive, PlayerData.instance.gems, LogCurrencySourceType.GemLode, LogCurrencySourceId.None, selectedFurniture.itemDef.defID );
			break;
		}
		// Runs for every action, including ones this switch ignores.
		base.ButtonRelease (inAction);
	}
	
	/// <summary>
	/// Empty override, so the base Start never runs for this popup.
	/// </summary>
	public override void Start ()
	{		
		
	}
	
	public void RearrangePopup()
	{
		// When the item gains energy per minute, groupGemEarning is hidden and bottomUIHeight is
		// left out of the bubble height.
		bool hasGem = (selectedFurniture.itemDef.furnitureEnergyGainedPerMinute > 0);
		
		if(hasGem)
		{
			groupGemEarning.SetActiveRecursively(false);
		}
		else
		{
			groupGemEarning.SetActiveRecursively(true);
		}
		
		// Old rows are destroyed before rebuilding, so the list never holds stale bunnies.
		foreach(Button_BunnyInteractItem cButtonUI in bunnyUIList)
		{
			Destroy(cButtonUI.gameObject);
		}
		
		bunnyUIList.Clear();
		
		int counter = 0;
		// A row needs both a flagged node and a non-null bunny. counter advances only for rows, so
		// with nodes 0 and 2 in use the rows land at y 0 and -135 with no gap.
		for(int i = 0; i < selectedFurniture.interactNodesBeingUsed.Length; i++)
		{
			
			if(selectedFurniture.interactNodesBeingUsed[i])
			{
				
				FSMBunny bunnyInUse = selectedFurniture.interactNodes[i].currentInteractingBunny;
				
				if(bunnyInUse != null)
				{
					GameObject nUIObj = (GameObject)GameObject.Instantiate(prefabBunnyUI);
					nUIObj.SetActiveRecursively(true);
					nUIObj.transform.parent = groupBunnyUIList;
					
					Button_BunnyInteractItem nUIButton = nUIObj.GetComponent<Button_BunnyInteractItem>();
					nUIButton.parentPopup = this;
					nUIButton.bunnyInteractNodeID = i;
					nUIButton.bunnyFSM = bunnyInUse;
					nUIButton.UpdateUI();
						
					bunnyUIList.Add(nUIButton);
						
					nUIObj.transform.localPosition = new Vector3(0, -counter * bunnyUIHeight, -1);
					
					counter++;
				}
			}
		}
		
		// Old height is kept so the bubble can be shifted by its change in size.
		float origHeight = spriteBubble.height;
		
		// Uses interactingBunnyCount plus one row, not counter. With 2 bunnies and no gem group:
		// ((3*135)+50)*2 = 910.
		spriteBubble.height = (((interactingBunnyCount + 1) * bunnyUIHeight + (hasGem ? 0 : bottomUIHeight)) * 2);
		// Shifts the bubble up by a quarter of the height change; growing from 600 to 910 moves it
		// up 77.5.
		spriteBubble.transform.position = new Vector3(spriteBubble.transform.position.x, spriteBubble.transform.position.y + ((spriteBubble.height - origHeight)/2)/2, 
				spriteBubble.transform.position.z);
		
		// Title sits a quarter of the bubble height above its centre, less 30, keeping
		// titleLabel's z.
		groupTitleLabel.transform.position = new Vector3(spriteBubble.transform.position.x, spriteBubble.transform.position.y + (spriteBubble.height/2)/2 - 30f, titleLabel.transform.position.z);
		// The row list starts at the title's y, and rows then step downward from there.
		groupBunnyUIList.position = new Vector3(groupBunnyUIList.position.x, groupTitleLabel.transform.position.y, groupBunnyUIList.position.z);
	}
	
	public override void UpdateUI()
	{
		// The guard checks the zone's selection, but the label reads the cached selectedFurniture.
		if(Zone.instance.selectedFurniture == null) return;
		labelAmount.text = (int)selectedFurniture.currentGems + "/" + selectedFurniture.itemDef.furnitureGemsMax;
		
		foreach(Button_BunnyInteractItem cButtonUI in bunnyUIList)
		{
			cButtonUI.UpdateUI();
		}

		// Below one gem, Collect would give 0 after truncation, so the button is disabled.
		if(selectedFurniture.currentGems < 1)
		{
			// nothing to do
			buttonCollect.Disable();
		}
		else
		{
			buttonCollect.Enable();
		}

	}
	
	/// <summary>
	/// Polled callback: rebuilds rows when the bunny count changed, otherwise just refreshes text
	/// and buttons.
	/// </summary>
	private void TTUpdate(float deltaTime)
	{
		if(selectedFurniture == null) return;
		if(selectedFurniture.InteractCount() != interactingBunnyCount)
		{
			interactingBunnyCount = selectedFurniture.InteractCount();
			RearrangePopup();
		}
		else
		{
			UpdateUI();
		}
	}
	
	public override void Show()
	{
		// Without a zone selection the popup does not open at all.
		if(Zone.instance.selectedFurniture == null) return;
		base.Show();
		
		selectedFurniture = Zone.instance.selectedFurniture.GetComponent<Furniture>();
		
		interactingBunnyCount = selectedFurniture.InteractCount();
		RearrangePopup();
		UpdateUI();
		// Polling starts only after the first layout, so TTUpdate compares against a fresh count.
		IntervalControl.registerFrameCallBack(TTUpdate, 10, true);
	}
	
	public override void Hide()
	{
		// The callback is removed before hiding, so TTUpdate stops touching the popup once it
		// closes.
		IntervalControl.removeFrameCallBack(TTUpdate);
		base.Hide();
	}
}
