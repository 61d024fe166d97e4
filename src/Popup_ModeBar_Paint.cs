/*
 * A decorate-mode bar whose furniture, wallpaper, floor and pipe actions are tracked for analytics
 * and forwarded to HUDManager. On Show it caches the first wallpaper, floor and pipe definitions
 * whose names start with "0". Until the tutorial allows floors, walls and pipes, Show also
 * disables those three buttons and hides the close button. Hide undoes that lock every time.
 */
using UnityEngine;

public class Popup_ModeBar_Paint : Popup
{
	/// <summary>
	/// Filled at runtime by Show rather than stored with the scene.
	/// </summary>
	[System.NonSerialized]
	public InventoryItemDef wallItemDef;
	[System.NonSerialized]
	public InventoryItemDef floorItemDef;
	[System.NonSerialized]
	public InventoryItemDef pipeItemDef;

	public Button furnitureButton;
	public Button wallButton;
	public Button floorButton;
	public Button pipeButton;
	public Button closeButton;
	private string currentMode = "Wall";

	public static Popup_ModeBar_Paint instance = null;
	
	public void Awake ()
	{
		instance = this;
	}
	
	public override void UpdateUI()
	{
		switch (currentMode)
		{
			case "Furniture":
				
				break;
			case "Wall":
				
				break;
			case "Floor":
				
				break;
			case "Pipe":
				
				break;
		}
	}
	
	public override void Show()
	{
		base.Show();
		
		// The search runs only while a slot is empty, so definitions stay cached afterwards. The
		// else-if chain fills at most one slot per definition, and the loop stops once all three
		// are found.
		if (wallItemDef == null || floorItemDef == null || pipeItemDef == null)
		{
			foreach (InventoryItemDef itemDef in MonoSingleton<ItemData>.instance.decorationDefs)
			{
				if (wallItemDef == null && itemDef.itemType == InventoryType.Decoration && itemDef.decorationType == DecorationType.Wallpaper && itemDef.name.StartsWith("0"))
				{
					wallItemDef = itemDef;
				}
				else if (floorItemDef == null && itemDef.itemType == InventoryType.Decoration && itemDef.decorationType == DecorationType.Floor && itemDef.name.StartsWith("0"))
				{
					floorItemDef = itemDef;
				}
				else if (pipeItemDef == null && itemDef.itemType == InventoryType.Decoration && itemDef.decorationType == DecorationType.Pipe && itemDef.name.StartsWith("0"))
				{
					pipeItemDef = itemDef;
				}

				if (wallItemDef != null && floorItemDef != null && pipeItemDef != null)
				{
					break;
				}
			}
		}
		
		if (!MonoSingleton<TutorialManager>.instance.CanUseFloorsWallsAndPipes())
		{
			wallButton.Disable(false);
			floorButton.Disable(false);
			pipeButton.Disable(false);
			closeButton.setVisible(false);
		}

		UpdateUI();
	}
	
	public override void Hide()
	{
		// The buttons are re-enabled and the close button shown unconditionally, so the lock from
		// Show never outlives the popup.
		wallButton.Enable(false);
		floorButton.Enable(false);
		pipeButton.Enable(false);
		closeButton.setVisible(true);
		
		base.Hide();
	}
	
	public override void ButtonRelease(string inAction)
	{
		switch (inAction)
		{
			case "Close":
				AudioManager.PlaySound("Button Slide 2");
				Hide();
				AnalyticsControl.popModal();
				break;
			// Each decorate action pushes an analytics modal tracked under its URI and hands the
			// action to HUDManager; Close pops one modal after hiding.
			case "Show:ModeBar_Furniture":
			case "Show:ModeBar_Wallpaper":
			case "Show:ModeBar_Floors":
			case "Show:ModeBar_Pipes":
				AnalyticsControl.pushModal();
				AnalyticsControl.trackModal(getAnalyticURI(inAction), false);
				HUDManager.instance.ButtonRelease(inAction);
				break;
		}

		base.ButtonRelease(inAction);
	}
	
	public override void Exit_Popup()
	{
		base.Exit_Popup();
		Zone.instance.SetInteractMode(InteractMode.Normal);
	}
	
	private string getAnalyticURI(string inAction)
	{
		switch (inAction)
		{
		case "Show:ModeBar_Furniture":
			return "/decorate#furniture";
		case "Show:ModeBar_Wallpaper":
			return "/decorate#walls";
		case "Show:ModeBar_Floors":
			return "/decorate#floors";
		case "Show:ModeBar_Pipes":
			return "/decorate#pipes";
		// Unrecognised actions are logged and tracked as "/unknown".
		default:
			Debug.Log("*** unknown inAction="+inAction);
			return "/unknown";
		}
	}
}
