/*
 * Shows a scrolling list of decoration choices for one kind of surface, chosen from managerOption
 * when the popup is shown. Show maps the option to a title and a DecorationType, and
 * RefreshPaintButtons then despawns every old button and spawns one pooled button for each
 * matching decoration def. Start calls Show before the base Start. Leaving the popup brings back
 * the paint mode bar.
 */
using System.Collections.Generic;
using UnityEngine;

public class Popup_PaintSelect : Popup
{
	public GameObject buttonTemplate;
	public Rubberband_Scroller scroller;
	
	/// <summary>
	/// Set only by Show. A managerOption outside the three cases leaves the previous value, so the
	/// last filter is reused.
	/// </summary>
	private DecorationType decorationType;
	
	public override void Start()
	{
		Show();
		base.Start();
	}
	
	public override void Show()
	{
		base.Show();
		switch (managerOption)
		{
		case "Wallpaper":
			titleLabel.text = "Wallpaper";
			decorationType = DecorationType.Wallpaper;
			break;
		case "Floor":
			titleLabel.text = "Floors";
			decorationType = DecorationType.Floor;
			break;
		case "Pipe":
			titleLabel.text = "Pipes";
			decorationType = DecorationType.Pipe;
			break;
		}
		RefreshPaintButtons();
	}
	
	public void RefreshPaintButtons()
	{
		scroller.ResetScrolling();
		// Children are copied to a list first because despawning may change the children of
		// buttonsGroup while they are being enumerated.
		List<Transform> list = new List<Transform>();
		foreach (Transform buttonsGroup in scroller.buttonsGroup)
		{
			list.Add(buttonsGroup);
		}
		foreach (Transform current2 in list)
		{
			Button_PaintSelectItem component = current2.GetComponent<Button_PaintSelectItem>();
			if (component != null)
			{
				component.TouchUnregisterAndDespawn("Button_PaintSelectItem");
			}
			else
			{
				Debug.LogError(current2.name + " has no Button_PaintSelectItem component");
			}
		}
		foreach (InventoryItemDef decorationDef in MonoSingleton<ItemData>.instance.decorationDefs)
		{
			if (decorationDef.itemType == InventoryType.Decoration && decorationDef.decorationType == decorationType)
			{
				GameObject gameObject = PoolManager.Pools["Button_PaintSelectItem"].Spawn(buttonTemplate.transform).gameObject;
				// The name starts with the store level needed to buy the item, so a def named
				// Brick that needs level 5 gives 5_Brick.
				gameObject.name = decorationDef.storeRequiredLevelToBuy + "_" + decorationDef.name;
				gameObject.transform.parent = scroller.buttonsGroup;
				Button_PaintSelectItem component2 = gameObject.GetComponent<Button_PaintSelectItem>();
				component2.itemDef = decorationDef;
				component2.parent_Responder = this;
				component2.scroller = scroller;
				component2.UpdateUI();
			}
		}
		scroller.RearrangeButtons();
	}
	
	public override void Exit_Popup()
	{
		HUDManager.instance.ShowPopup("ModeBar_Paint");
	}
}
