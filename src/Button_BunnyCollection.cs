/*
 * Fills a bunny-collection entry from itemDef and speciesDef. The owned count from CountData
 * decides between the real name and a "???" placeholder, and rare species get a rare icon.
 */
using UnityEngine;

public class Button_BunnyCollection : Button_RubberBandBase
{
	
	[HideInInspector()]
	public InventoryItemDef itemDef;
	
	[HideInInspector()]
	public BreedSpeciesDef speciesDef;
	
	public exSpriteFont labelName;
	public exSpriteFont labelDescription;
	public exSpriteFont labelOwnedNumber;
	public GameObject iconRare;
	public GameObject iconUnknown;
	public GameObject normalBunny;
	public TextureLoader iconLoader;
	
	public override void UpdateUI()
	{	
		// Skips the update until both defs are set and the species has a non-empty store name.
		if(itemDef == null || speciesDef == null || speciesDef.storeName == string.Empty)
			return;

			
		float ownedNumber = CountData.instance.GetCount(itemDef.bunnySpeciesID, CountType.BunnyOwned);
		
		labelOwnedNumber.text = "" + ownedNumber;
		
		if(ownedNumber == 0)
		{
			labelName.text = "???";
			iconUnknown.SetActiveRecursively(true);
			normalBunny.SetActiveRecursively(false);
		}
		else
		{
			labelName.text = speciesDef.storeName;
			iconUnknown.SetActiveRecursively(false);
			normalBunny.SetActiveRecursively(true);
		}
		
		
		if(speciesDef.isRare)
			iconRare.SetActiveRecursively(true);
		else
			iconRare.SetActiveRecursively(false);
	
		// Only an active entry loads its icon and is clipped to the collection scroller.
		if(gameObject.activeInHierarchy)
		{
			iconLoader.SetTextureAndReload (itemDef.iconName, string.Empty);
			Popup_Bunny_Collection.instance.scroller.spriteClipper.SetClipRecursively( transform );		
		}
	}
}
