/*
 * Shows a received gift. Show resolves the gift's item ID to an item definition, and UpdateUI then
 * sets the description and an icon. Items use their own icon with a colour-tint mask shader and
 * the colour of their furniture colour def, or white. A gift without an item shows a stock star or
 * gem icon with an alpha-blended shader.
 */
using UnityEngine;

public class Popup_Gift : Popup {
	

	public TextureLoader iconLoader;

	public GiftDef giftDef;
	
	public exSpriteFont labelGiftDescription;
	
	InventoryItemDef itemDef;
	
	public override void Start ()
	{
		base.Start ();
	}
	
	public override void Show()
	{
		base.Show();
		MonoSingletonNoCreate<AudioManager>.instance.SetMusicDuckTime(4.5f);
		
		string giftId = giftDef.GetGiftID();
		
		// An ID of "-1" means the gift carries no item; itemDef becomes null and UpdateUI falls
		// back to a currency icon.
		if(giftId != "-1")
		{
			itemDef = ItemData.instance.GetItemDefWithDefID(giftId);
		}
		else
		{
			itemDef = null;
		}
		
		UpdateUI();
	}
	
	public override void UpdateUI()
	{
		labelGiftDescription.text = giftDef.description;

		if(itemDef != null)
		{
			if(itemDef.furnitureColorDef != null)
			{
				FurnitureColorDef colorDef = itemDef.furnitureColorDef;								
				iconLoader.useColor = colorDef.color;
			}
			else
			{
				iconLoader.useColor = Color.white;
			}

			iconLoader.useShader = Shader.Find("SBI Mobile/Transparent/Diffuse (Alpha) (Mask Color Tint)");
			
			iconLoader.SetTextureAndReload(itemDef.iconName, itemDef.iconName+"_alpha");
		}
		else
		{
			// Stars are checked before gems. If neither is positive, no texture is set, though the
			// shader is still changed.
			if( giftDef.giveStars > 0 )
			{
				iconLoader.SetTextureAndReload("icn_shop_item_stars", string.Empty);
			}
			else if( giftDef.giveGems > 0 )
			{
				iconLoader.SetTextureAndReload("icn_shop_item_gems", string.Empty);
			}
			iconLoader.useShader = Shader.Find("ex2D/Alpha Blended");
		}
	}
}
