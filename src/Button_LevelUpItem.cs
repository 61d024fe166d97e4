/*
 * Shows one item unlocked on level-up inside a rubber-band scroller. Start plays a slam animation
 * and spawns a detached particle copy that destroys itself. UpdateUI picks the icon renderer from
 * the item data or a custom icon name. TouchRelease opens the store buy popup in level-up mode.
 * The base OnEnable calls UpdateUI, so itemDef or customIconName must be set before the button is
 * enabled.
 */
using UnityEngine;

public class Button_LevelUpItem : Button_RubberBandBase
{
	/// <summary>
	/// Not serialized, so only code sets it at runtime. When it is null, UpdateUI stops early
	/// unless a custom icon name is set, and TouchRelease opens nothing.
	/// </summary>
	[System.NonSerialized]
	public InventoryItemDef itemDef;

	public exSpriteFont labelDescription;

	public bool isImportant;

	public Animation slamAnimation;

	public ParticleSystem slamParticle;

	public ParticleSystem slamParticleFast;

	public TextureLoader iconTypeLoader;

	public GameObject iconDecoration;

	public string customIconName = string.Empty;

	/// <summary>
	/// isImportant selects the slower slate clip with the normal particle; otherwise the fast clip
	/// and fast particle play. The particle copy is unparented so it keeps its world position even
	/// if the button moves or is destroyed, and it is removed after 4 seconds.
	/// </summary>
	private void Start()
	{
		if (isImportant)
		{
			slamAnimation.Play("level_up@slate");
			GameObject gameObject = (GameObject)Object.Instantiate(slamParticle.gameObject, slamParticle.transform.position, slamParticle.transform.rotation);
			gameObject.transform.parent = null;
			gameObject.GetComponent<ParticleSystem>().Play();
			Object.Destroy(gameObject.gameObject, 4f);
		}
		else
		{
			slamAnimation.Play("level_up@slate_fast");
			GameObject gameObject2 = (GameObject)Object.Instantiate(slamParticleFast.gameObject, slamParticleFast.transform.position, slamParticleFast.transform.rotation);
			gameObject2.transform.parent = null;
			gameObject2.GetComponent<ParticleSystem>().Play();
			Object.Destroy(gameObject2.gameObject, 4f);
		}
	}

	public override bool TouchRelease()
	{
		// A button that isn't draggable consumes the touch without opening anything.
		if (!draggable)
		{
			return true;
		}
		if (itemDef != null)
		{
			// Decoration and seed packet rewards never open a buy popup, but the touch is still
			// consumed.
			if (itemDef.itemType == InventoryType.Decoration || itemDef.itemType == InventoryType.SeedPacket)
			{
				return true;
			}
			// The popup prefab is configured before ShowPopup so it shows this item as a level-up
			// purchase with no sell item and sell mode off.
			Popup_Store_Buy_Item popup_Store_Buy_Item = (Popup_Store_Buy_Item)HUDManager.instance.GetPopupPrefabWithName("Store_Buy_Item");
			popup_Store_Buy_Item.itemDef = itemDef;
			popup_Store_Buy_Item.sellItem = null;
			popup_Store_Buy_Item.sellMode = false;
			popup_Store_Buy_Item.levelUpMode = true;
			HUDManager.instance.ShowPopup("Store_Buy_Item", false, false);
		}
		return true;
	}

	public override void UpdateUI()
	{
		// A non-empty custom icon name overrides every itemDef-based branch and uses the
		// vertex-tint shader in white.
		if (customIconName != string.Empty)
		{
			iconDecoration.SetActive(false);
			iconTypeLoader.useShader = Shader.Find("SBI Mobile/Transparent/Diffuse (Alpha) (Vertex Tint) (Clipping)");
			iconTypeLoader.useColor = Color.white;
			iconTypeLoader.SetTextureAndReload(customIconName, string.Empty);
			iconTypeLoader.gameObject.SetActive(true);
		}
		else
		{
			if (!(itemDef != null))
			{
				return;
			}
			// Floor decorations, or decoration type value 0, that have a material copy that
			// material's main texture onto iconDecoration instead of loading an icon by name.
			if (itemDef.itemType == InventoryType.Decoration && (itemDef.decorationType == DecorationType.Floor || (int)itemDef.decorationType == 0) && itemDef.decorationMat != null)
			{
				iconTypeLoader.gameObject.SetActive(false);
				iconDecoration.gameObject.SetActive(true);
				if (itemDef.decorationMat != null)
				{
					iconDecoration.renderer.material.SetTexture("_MainTex", itemDef.decorationMat.mainTexture);
				}
				else
				{
					Debug.Log(itemDef.decorationType.ToString());
					Debug.LogError(itemDef.name + " decoration material is null");
				}
			}
			else if (itemDef.itemType == InventoryType.Furniture)
			{
				iconDecoration.SetActive(false);
				iconTypeLoader.useShader = Shader.Find("SBI Mobile/Transparent/Diffuse (Alpha) (Mask Color Tint) (Clipping)");
				// "-1" means no furniture color and gives a white tint. Otherwise the color def
				// tints the masked shader, and the icon's "_alpha" texture serves as the mask,
				// e.g. iconName "chair" loads "chair" and "chair_alpha".
				if (itemDef.furnitureColorID != "-1")
				{
					FurnitureColorDef furnitureColorDefWithID = MonoSingleton<ItemData>.instance.GetFurnitureColorDefWithID(itemDef.furnitureColorID);
					iconTypeLoader.useColor = furnitureColorDefWithID.color;
				}
				else
				{
					iconTypeLoader.useColor = Color.white;
				}
				iconTypeLoader.SetTextureAndReload(itemDef.iconName, itemDef.iconName + "_alpha");
				iconTypeLoader.gameObject.SetActive(true);
			}
			else
			{
				// All other item types load iconName alone, with no mask and a white tint.
				iconDecoration.SetActive(false);
				iconTypeLoader.useShader = Shader.Find("SBI Mobile/Transparent/Diffuse (Alpha) (Vertex Tint) (Clipping)");
				iconTypeLoader.useColor = Color.white;
				iconTypeLoader.SetTextureAndReload(itemDef.iconName, string.Empty);
				iconTypeLoader.gameObject.SetActive(true);
			}
		}
	}
}
