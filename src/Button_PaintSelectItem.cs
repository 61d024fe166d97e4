/*
 * Paint selection entry whose touch and display both depend on whether the player's level reaches
 * the item's required level. Reachable items play a buy sound, run the base release and show their
 * price at full opacity. Locked items show "Lv" plus the required level, with the icon faded to
 * 0.3 alpha.
 */
using UnityEngine;

public class Button_PaintSelectItem : Button_RubberBandBase
{
	[HideInInspector]
	public InventoryItemDef itemDef;

	public GameObject groupPrice;

	public GameObject groupLevel;

	public exSpriteFont labelPrice;

	public exSpriteFont labelLevel;

	public override bool TouchRelease()
	{
		// Below the required level the touch is swallowed: it returns true without the sound or
		// the base release.
		if (itemDef.storeRequiredLevelToBuy <= PlayerData.instance.level)
		{
			AudioManager.PlaySound("bv_buyButton");
			base.TouchRelease();
		}
		return true;
	}

	public override void UpdateUI()
	{
		if (!(itemDef == null))
		{
			if (itemDef.storeRequiredLevelToBuy <= PlayerData.instance.level)
			{
				icon.color = new Color(1f, 1f, 1f, 1f);
				groupPrice.SetActiveRecursively(true);
				groupLevel.SetActiveRecursively(false);
				labelPrice.text = itemDef.storeCost.ToString();
			}
			else
			{
				icon.color = new Color(1f, 1f, 1f, 0.3f);
				groupPrice.SetActiveRecursively(false);
				groupLevel.SetActiveRecursively(true);
				labelLevel.text = "Lv " + itemDef.storeRequiredLevelToBuy;
			}
		}
	}
}
