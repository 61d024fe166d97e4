/*
 * Fills a bug-pattern entry from the pattern def for patternID. It shows "???" and an unknown icon
 * when none are owned, and a rare icon for rare patterns.
 */
using UnityEngine;

public class Button_BugItem : Button_RubberBandBase
{
	public exSpriteFont labelName;
	public exSpriteFont labelDescription;
	public exSpriteFont labelOwnedNumber;
	public GameObject iconRare;
	public GameObject iconUnknown;
	public GameObject normalBug;
	public TextureLoader iconLoader;
	
	[HideInInspector()]
	public int patternID = -1;

	public override void UpdateUI()
	{
		// -1 means no pattern is assigned. An unknown ID also leaves the entry unchanged.
		if(patternID == -1)
			return;

		
		BugPatternDef patternDef = BugData.instance.GetPatternDefWithID (patternID);
		if (patternDef == null)
			return;
		
		labelOwnedNumber.text = "" + patternDef.ownedNumber;
		
		if(patternDef.ownedNumber == 0)
		{
			labelName.text = "???";
			iconUnknown.SetActiveRecursively(true);
			normalBug.SetActiveRecursively(false);
		}
		else
		{
			labelName.text = patternDef.patternName;
			iconUnknown.SetActiveRecursively(false);
			normalBug.SetActiveRecursively(true);
		}
		
		
		if(patternDef.isRare)
			iconRare.SetActiveRecursively(true);
		else
			iconRare.SetActiveRecursively(false);
		
		// Icon loading and clipping to the bugs popup scroller run only while the entry is active
		// in the hierarchy.
		if(gameObject.activeInHierarchy)
		{
			iconLoader.SetTextureAndReload (patternDef.iconName, string.Empty);
			Popup_Bugs.instance.scroller.spriteClipper.SetClipRecursively( transform );		
		}
	}
}
