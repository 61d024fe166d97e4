/*
 * Dig-selection bar. Show snapshots the zone's tagged dig tiles, shows unreachable tiles and
 * enters Dig mode. Cancel untags every tile tagged since that snapshot, while Go keeps them,
 * clears isDrilldown, hides the bar and pops two analytics modals. Exit_Popup restores Normal
 * mode. During the tutorial, Show only sets shown and ShowInTutorial performs the real show.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_ModeBar_Digging : Popup {
	
	List<ZoneGridElement> previousDigTiles = new List<ZoneGridElement>();
	
	public Button buttonGo;
	public Button buttonCancel;
	
	public override void UpdateUI()
	{
	}
	
	public override void Show()
	{
		// isDrilldown is true only once the tutorial is done.
		isDrilldown = TutorialManager.instance.IsDigAnotherRoomTutorialComplete();
		
		if(TutorialManager.instance.IsDigAnotherRoomTutorialComplete())
		{
			base.Show();
		}
		else
		{
			// Marks the popup shown without running base.Show; ShowInTutorial later completes the
			// show.
			shown = true;
		}
		
		// The snapshot is copied element by element, so later changes to Zone.digTiles don't alter
		// it.
		previousDigTiles.Clear();
		foreach(ZoneGridElement cTile in Zone.instance.digTiles)
		{
			previousDigTiles.Add(cTile);
		}
		
		Zone.instance.ShowNonReachableDigTiles(true);
		Zone.instance.SetInteractMode(InteractMode.Dig);
		
		UpdateUI();
	}
	
	// For tutorial
	public void ShowInTutorial()
	{
		// Resets the flag set by Show's tutorial branch before base.Show runs.
		shown = false;
		base.Show();
		
		UpdateUI();
	}
	
	public override void ButtonRelease( string inAction )
	{
		switch( inAction )
		{
		case ("Close"):
			AudioManager.PlaySound("Button Slide 2");
			Hide();
			break;
		case ("Go"):
			isDrilldown= false;
			Hide();
			AnalyticsControl.popModal();
			AnalyticsControl.popModal();
			break;
		case ("Cancel"):
			
			// The loop walks a copy, so Zone.digTiles can change while tiles are untagged.
			List<ZoneGridElement> copyList = new List<ZoneGridElement>();
			
			foreach(ZoneGridElement cTile in Zone.instance.digTiles)
			{
				copyList.Add(cTile);
			}
			
			foreach(ZoneGridElement cTile in copyList)
			{
				if(!previousDigTiles.Contains(cTile))
				{
					Zone.instance.TagTileForDig(cTile, false);
				}
			}
			
			// Recolours tiles after untagging; Cancel leaves the bar open.
			Zone.instance.UpdateTileColorsForDigTiles(false);
			
			break;
		}
		
		base.ButtonRelease( inAction );
	}
	
	public override void Exit_Popup()
	{
		base.Exit_Popup();
		
		Zone.instance.ShowNonReachableDigTiles(false);
		Zone.instance.SetInteractMode(InteractMode.Normal);
	}
}
