using UnityEngine;

/// <summary>
/// This is displayed in the shop as an item to buy with REAL money.
/// It is a button so it give sound/bounce feedback
/// </summary>
public class Button_Upsell : Button_RubberBandBase 
{	
	// data
	public InventoryItemDef itemDef;
	
	// exDkDisplay
	public exSpriteBorder spriteBG;
	public TextureLoader iconLoader;
	public exSpriteFont labelName;
	public exSpriteFont labelPrice;
	
	public override void ButtonRelease (string inAction)
	{
		switch (inAction)
		{
			case "Buy":
				PlayerData.instance.BuyItem(itemDef,onPurchaseComplete);
				break;
		}
		
		// The base release runs for every action, so press feedback plays even when no purchase is
		// started.
		base.ButtonRelease(inAction);
	}
	
	public void onPurchaseComplete(bool success) 
	{    
		if (success == true)
		{
			UpdateUI();
			AudioManager.PlaySound("Buy");
		}
	}
	
	/// <summary>
	/// Name shows stars when starGiveStars is set, and -1 means no stars so gems are shown instead;
	/// the price always uses two decimals, e.g. 4.99.
	/// </summary>
	public override void UpdateUI()
	{		
		if (itemDef.itemType == InventoryType.StarStore)
		{
			if (itemDef.starGiveStars != -1)
			{
				labelName.text = itemDef.starGiveStars.ToString("N0") + " Stars";
			}
			else
			{
				labelName.text = itemDef.starGiveGems.ToString("N0") + " Gems";
			}
		}
		else
		{
			labelName.text = itemDef.inGameName;
		}
		
		labelPrice.text = itemDef.starDollarCost.ToString("N2");
		iconLoader.SetTextureAndReload(itemDef.iconName,string.Empty);
	}
}
