/*
 * Draws one entry of the inventory mode bar and turns touches on it into either a scroll of the
 * bar or a world object dragged out of it. UpdateUI picks which background, labels and price,
 * level, energy and time groups are shown for each item type. It also builds the icon material
 * once, and ReleaseMemory frees it on spawn and disable. UpdateUI sets canDragOff, noDragText and
 * isPurchase, which TouchDrag then reads to decide whether a drag spawns an object or shows a help
 * popup. A gesture runs TouchDragStart, then TouchDrag on each frame (the mode is fixed once per
 * gesture), then TouchDragRelease, which hands off to the dragged object or the scroller and
 * resets the flags.
 */
using UnityEngine;

/// <summary>
/// icon, scroller, lastFingerPos, isBeingDragged and GetTouchPos are used here without being
/// declared in this class, so they come from the Button_RubberBandBase side.
/// </summary>
public class Button_Inventory : Button_RubberBandBase
{
	[HideInInspector]
	public InventoryItem inventoryItem;
	public InventoryItemDef itemDef;
	[HideInInspector]
	public InventoryItemDef droppedItemDef;
	
	/// <summary>
	/// Shown as an "x" badge only when above 1, so ownedNumber 3 shows "x3" while 0 or 1 hides the
	/// badge.
	/// </summary>
	public int ownedNumber;

	/// <summary>
	/// Set back to true at the top of UpdateUI and then cleared by the capacity, level and
	/// affordability checks; TouchDrag reads it to allow or refuse spawning an object.
	/// </summary>
	bool canDragOff = true;
	/// <summary>
	/// The DragObject on the object spawned by StartDraggingObject; bunnies get one too, and
	/// TouchDrag and TouchDragRelease forward to it while in object mode.
	/// </summary>
	DragObject dragObj;
	
	public exSpriteFont labelNumber;
	public exSpriteFont labelName;
	
	public exSprite spriteBG;
	public exSpriteBorder spriteAmountBG;
	
	public GameObject groupLevel;
	public exSpriteFont labelLevel;
	
	public GameObject groupPrice;
	public exSpriteFont labelPrice;
	
	public GameObject groupPlant;
	public exSpriteBorder spriteEnergyBG;
	public exSpriteFont labelEnergy;
	
	public GameObject groupTime;
	public exSpriteFont labelTime;
	
	public exSprite spriteEarnMoney;
	
	public exSprite iconPriceGems;
	public exSprite iconPriceStars;
	public exSprite iconDecoration;
	public exSprite iconEnergy;
	
	public exSprite iconSeedLock;
	public exSprite iconInvLock;
	
	public exSprite spriteBGInventory;
	public exSprite spriteBGSelected;
	public exSprite spriteBGDecoration;
	public exSprite spriteBGSeedPacket;
	
	public Material objectMat;
	
	public GameObject iconQuad;
	/// <summary>
	/// True once the icon material has been built and assigned, so UpdateUI does not build another;
	/// ReleaseMemory clears it so the next UpdateUI rebuilds.
	/// </summary>
	bool iconSet = false;
	Material iconMat;
	Texture2D iconTexture, iconMaskTexture;
	
	/// <summary>
	/// Text of the popup shown when a drag is refused; when it is empty, a refused drag shows
	/// nothing and can still turn into a scroll.
	/// </summary>
	string noDragText = string.Empty;
	/// <summary>
	/// When true, the refusal is about cost, so TouchDrag calls PlayerData.CanAfford(itemDef, true)
	/// instead of queueing noDragText.
	/// </summary>
	bool isPurchase = false;
	
	/// <summary>
	/// Limits the refusal popup to once per gesture; TouchDragRelease clears it.
	/// </summary>
	bool showedDragMessage;
	
	/// <summary>
	/// Clears any drag mode left over from an earlier gesture and frees the icon, so the next
	/// UpdateUI builds the icon for whatever itemDef is set now.
	/// </summary>
	public void OnSpawned ()
	{
		dragModeWasSet = false;
		dragModeScroll = false;
		
		ReleaseMemory ();
	}
	
	public override void OnDisable ()
	{
		base.OnDisable ();
		ReleaseMemory ();
	}
	
	/// <summary>
	/// Tears down only when an icon was built from a loaded texture. The material is destroyed
	/// because it was created with new Material for this button alone, and the textures are
	/// unloaded by name through TextureManager. iconSet is cleared in every case.
	/// </summary>
	public override void ReleaseMemory ()
	{
		if (iconSet && iconTexture != null)
		{
			Object.Destroy (iconMat);
			
			// Keeps the quad from referencing the material that was just destroyed.
			iconQuad.renderer.sharedMaterial = null;

			if (TextureManager.instance != null)
			{
				TextureManager.instance.UnloadTextureWithID (iconTexture.name);

				if (iconMaskTexture != null)
				{
					TextureManager.instance.UnloadTextureWithID (iconMaskTexture.name);
				}
			}
		}
		
		iconSet = false;
	}
	
	public void SetIconScale (float inScale)
	{
		// The input is a multiple of 96 units, so 1.5 gives a uniform scale of 144; decoration
		// icons are later forced to 128 by UpdateUI.
		inScale *= 96;
		iconQuad.transform.localScale = new Vector3 (inScale, inScale, inScale);
	}
	
	public void SetIconOffset (Vector3 inOffset)
	{
		// Keeps the quad's current z, so only x and y move and its depth order stays the same.
		iconQuad.transform.localPosition = inOffset + new Vector3 (0, 0, iconQuad.transform.localPosition.z);
	}
	
	//Make this GameObject behave differently whether it is a Normal inventory Bunny (ie in Inventory bar)
	//or an Sales item (i.e. shown in shop button)
	public override void UpdateUI ()
	{
		// With no def the button keeps whatever it showed before.
		if (itemDef == null)
			return;
		
		if (itemDef.defID == "-1")
		{
			return;
		}
		
		// Each refresh starts as draggable; the type cases below may clear it again.
		canDragOff = true;
		
		if (ownedNumber <= 1)
		{
			spriteAmountBG.gameObject.active = false;
			labelNumber.gameObject.active = false;
		}
		else
		{
			spriteAmountBG.gameObject.active = true;
			labelNumber.gameObject.active = true;
			
			labelNumber.text = "x" + ownedNumber;
		}
		
		// Both locks start hidden; only the level checks in the Decoration and SeedPacket cases
		// turn one back on.
		iconSeedLock.gameObject.SetActiveRecursively (false);
		iconInvLock.gameObject.SetActiveRecursively (false);
		
		switch (itemDef.itemType)
		{
		case InventoryType.Bunny:
			
			// When the zone has no room for more bunnies, every child sprite is faded to 30% alpha
			// and drags are refused with a message. While this button's item is being dragged,
			// only the icon is dimmed to 35% to mark the source.
			if (!Zone.instance.CanAddMoreBunniesToWorld())
			{
				//This is a bit weird, but if we don't have enough space to add more bunnies we need to stop the user from being able to
				//drag bunnies to the world because they'll just disappear once they reach the world or the drag will abort and change the
				//drag input to a scroll of the ModeBar. Either
				//event is bad.
				
				canDragOff = false;
				transform.SetAllChildEX2DColors (new Color (1, 1, 1, 0.3f));
				noDragText = "You need to put away some bunnies before you can drag more out!";
				isPurchase = false;
			}
			else if (isBeingDragged)
			{
				transform.SetAllChildEX2DColors (new Color (1, 1, 1, 1));
				icon.color = new Color (1, 1, 1, 0.35f);
			}
			else
			{
				transform.SetAllChildEX2DColors (new Color (1, 1, 1, 1));
			}
			
			labelName.gameObject.SetActiveRecursively (true);
			
			groupPrice.SetActiveRecursively (false);
			groupTime.SetActiveRecursively (false);
			groupLevel.SetActiveRecursively (false);
			groupPlant.SetActiveRecursively (false);
			
			// spriteBG is pointed at whichever background is active, because StartDraggingObject
			// and TouchDragRelease tint spriteBG.
			spriteBG = spriteBGInventory;
			spriteBGInventory.gameObject.SetActiveRecursively (true);
			spriteBGSeedPacket.gameObject.SetActiveRecursively (false);
			spriteBGSelected.gameObject.SetActiveRecursively (false);
			spriteBGDecoration.gameObject.SetActiveRecursively (false);
			
			iconDecoration.gameObject.SetActiveRecursively (false);
			
			spriteEarnMoney.active = false;
			
			labelName.text = inventoryItem.bunnyName;
			
			// Names over 13 characters keep their first 12 characters plus "...", so a
			// 20-character name becomes 15 characters; a name of exactly 13 is kept whole.
			if(labelName.text.Length > 13)
			{
				labelName.text = labelName.text.Substring(0,12) + "...";
			}
			
			break;
		case InventoryType.Decoration:
			
			// Decorations are never dragged out; a tap selects them in TouchRelease. The empty
			// noDragText lets a blocked vertical drag fall through to scrolling.
			canDragOff = false;
			noDragText = string.Empty;
			
			labelName.gameObject.SetActiveRecursively (false);
			
			groupPrice.SetActiveRecursively (false);
			groupTime.SetActiveRecursively (false);
			groupLevel.SetActiveRecursively (false);
			groupPlant.SetActiveRecursively (false);
			
			// The background shown as selected marks the def that is currently
			// Zone.instance.paintItemDef.
			if (itemDef != Zone.instance.paintItemDef)
			{
				spriteBG = spriteBGInventory;
				spriteBGInventory.gameObject.SetActiveRecursively (false);
				spriteBGSeedPacket.gameObject.SetActiveRecursively (false);
				spriteBGSelected.gameObject.SetActiveRecursively (false);
				spriteBGDecoration.gameObject.SetActiveRecursively (true);
			}
			else
			{
				spriteBG = spriteBGSelected;
				spriteBGInventory.gameObject.SetActiveRecursively (false);
				spriteBGSeedPacket.gameObject.SetActiveRecursively (false);
				spriteBGSelected.gameObject.SetActiveRecursively (true);
				spriteBGDecoration.gameObject.SetActiveRecursively (false);
			}
			
			exSprite iconPrice = null;

			// Any positive star cost makes stars the shown currency; otherwise the gem cost is
			// shown.
			if(itemDef.storeStarCost > 0)
			{
				iconPrice = iconPriceStars;
			}
			else
			{
				iconPrice = iconPriceGems;
			}
			
			// While the player's level is too low, the lock and the "Level N" label show and the
			// price group stays hidden; both other branches show the price.
			if (itemDef.storeRequiredLevelToBuy > PlayerData.instance.level)
			{				
				iconInvLock.gameObject.SetActiveRecursively (true);
				transform.SetAllChildEX2DColors (new Color (1, 1, 1, 1));
				groupLevel.SetActiveRecursively (true);
				labelLevel.text = "Level " + itemDef.storeRequiredLevelToBuy;
			}
			else if (PlayerData.instance.gems < itemDef.storeCost || PlayerData.instance.stars < itemDef.storeStarCost)
			{
				transform.SetAllChildEX2DColors (new Color (1, 1, 1, 1));
				groupPrice.SetActiveRecursively (true);
			}
			else
			{
				transform.SetAllChildEX2DColors (new Color (1, 1, 1, 1));
				groupPrice.SetActiveRecursively (true);
			}
			
			// Activating groupPrice recursively turns both currency icons on, so here only the
			// unused one is switched off.
			if (groupPrice.active)
			{
				
				if(itemDef.storeStarCost > 0)
				{
					iconPriceGems.gameObject.SetActiveRecursively (false);
					labelPrice.text = itemDef.storeStarCost.ToString ();
				}
				else
				{
					iconPriceStars.gameObject.SetActiveRecursively (false);
					labelPrice.text = itemDef.storeCost.ToString ();
				}
				
				// The mesh is rebuilt first so that boundingRect measures the new price text.
				MeshFilter mf = labelPrice.GetComponent<MeshFilter> ();
				labelPrice.ForceUpdateMesh (mf.mesh);
				
				float bgBounds = spriteBG.boundingRect.width/2;
				
				// Centres icon and text as a pair: the total is the icon width plus a 4-unit gap
				// plus the label width. An icon 20 wide and a label 30 wide give 54, so the icon
				// goes to x = -27 and the label to x = 27.
				float totalSprWidth = iconPrice.boundingRect.width + 4 + labelPrice.boundingRect.width;
				
				iconPrice.transform.localPosition = new Vector3 (-totalSprWidth/2, iconPrice.transform.localPosition.y, iconPrice.transform.localPosition.z);
				labelPrice.transform.localPosition = new Vector3 (totalSprWidth/2, labelPrice.transform.localPosition.y, labelPrice.transform.localPosition.z);
			}
			
			spriteEarnMoney.active = false;
			
			labelName.text = itemDef.inGameName;
			
			if(labelName.text.Length > 13)
			{
				labelName.text = labelName.text.Substring(0,12) + "...";
			}
			
			break;
		case InventoryType.Furniture:
			
			// The furniture limit compares the zone's furniture count with PlayerData's
			// maxFurniture, with the same fade and message as the bunny case.
			if(Zone.instance.furnitureCount >= PlayerData.instance.maxFurniture)
			{
				//This is a bit weird, but if we don't have enough space to add more furniture we need to stop the user from being able to
				//drag furniture to the world because they'll just disappear once they reach the world or the drag will abort and change the
				//drag input to a scroll of the ModeBar. Either
				//event is bad.
				
				canDragOff = false;
				transform.SetAllChildEX2DColors (new Color (1, 1, 1, 0.3f));
				noDragText = "You need to put away some furniture before you can drag more out!";
				isPurchase = false;
			}
			else if (isBeingDragged)
			{
				transform.SetAllChildEX2DColors (new Color (1, 1, 1, 1));
				icon.color = new Color (1, 1, 1, 0.35f);
			}
			else
			{
				transform.SetAllChildEX2DColors (new Color (1, 1, 1, 1));
			}
			
			labelName.gameObject.SetActiveRecursively (true);
			
			groupPrice.SetActiveRecursively (false);
			groupTime.SetActiveRecursively (false);
			groupLevel.SetActiveRecursively (false);
			groupPlant.SetActiveRecursively (false);
			
			spriteBG = spriteBGInventory;
			spriteBGInventory.gameObject.SetActiveRecursively (true);
			spriteBGSeedPacket.gameObject.SetActiveRecursively (false);
			spriteBGSelected.gameObject.SetActiveRecursively (false);
			spriteBGDecoration.gameObject.SetActiveRecursively (false);
			
			iconDecoration.gameObject.SetActiveRecursively (false);
			
			spriteEarnMoney.active = false;
			
			labelName.text = itemDef.inGameName;
			
			if(labelName.text.Length > 13)
			{
				labelName.text = labelName.text.Substring(0,12) + "...";
			}
			
			break;
		case InventoryType.Plant:
			
			// Plants are never refused here, so canDragOff stays true and only the icon alpha
			// shows whether this item is being dragged.
			transform.SetAllChildEX2DColors (new Color (1, 1, 1, 1));
			
			if (isBeingDragged)
			{
				icon.color = new Color (1, 1, 1, 0.35f);
			}
			else
			{
				icon.color = new Color (1, 1, 1, 1);
			}
			
			labelName.gameObject.SetActiveRecursively (true);
			
			labelName.text = itemDef.inGameName;
			
			if(labelName.text.Length > 13)
			{
				labelName.text = labelName.text.Substring(0,12) + "...";
			}
			
			groupPrice.SetActiveRecursively (false);
			groupLevel.SetActiveRecursively (false);
			groupTime.SetActiveRecursively (false);
			groupPlant.SetActiveRecursively (true);
			
			spriteBG = spriteBGInventory;
			spriteBGInventory.gameObject.SetActiveRecursively (true);
			spriteBGSeedPacket.gameObject.SetActiveRecursively (false);
			spriteBGSelected.gameObject.SetActiveRecursively (false);
			spriteBGDecoration.gameObject.SetActiveRecursively (false);
			
			iconDecoration.gameObject.SetActiveRecursively (false);
			
			// Energy uses the same centring as the price; the background is then made twice the
			// pair width plus 24, so a total of 54 gives 132.
			labelEnergy.text = itemDef.plantGiveEnergy.ToString ();

			MeshFilter mf2 = labelEnergy.GetComponent<MeshFilter> ();
			labelEnergy.ForceUpdateMesh (mf2.mesh);
			
			float totalSprWidth2 = iconEnergy.boundingRect.width + 4 + labelEnergy.boundingRect.width;
			
			iconEnergy.transform.localPosition = new Vector3 (-totalSprWidth2/2, iconEnergy.transform.localPosition.y, iconEnergy.transform.localPosition.z);
			labelEnergy.transform.localPosition = new Vector3 (totalSprWidth2/2, labelEnergy.transform.localPosition.y, labelEnergy.transform.localPosition.z);
			
			spriteEnergyBG.width = totalSprWidth2 * 2 + 24;
			
			spriteEarnMoney.active = false;
			
			break;
		// Seed packets show the growth time and energy of the plant found by seedPacketPlantID,
		// plus a price; an affordable, unlocked packet stays draggable.
		case InventoryType.SeedPacket:
			
			labelName.gameObject.SetActiveRecursively (false);
			
			spriteBG = spriteBGSeedPacket;
			spriteBGSeedPacket.gameObject.SetActiveRecursively (true);
			spriteBGInventory.gameObject.SetActiveRecursively (false);
			spriteBGSelected.gameObject.SetActiveRecursively (false);
			spriteBGDecoration.gameObject.SetActiveRecursively (false);
			iconDecoration.gameObject.SetActiveRecursively (false);
			
			groupPrice.SetActiveRecursively (false);
			groupTime.SetActiveRecursively (true);
			groupLevel.SetActiveRecursively (false);
			groupPlant.SetActiveRecursively (true);
			
			InventoryItemDef plantDef = ItemData.instance.GetItemDefWithDefID(itemDef.seedPacketPlantID);
			
			labelEnergy.text = plantDef.plantGiveEnergy.ToString ();

			MeshFilter mf3 = labelEnergy.GetComponent<MeshFilter> ();
			labelEnergy.ForceUpdateMesh (mf3.mesh);
			
			float totalSprWidth3 = iconEnergy.boundingRect.width + 4 + labelEnergy.boundingRect.width;
			
			iconEnergy.transform.localPosition = new Vector3 (-totalSprWidth3/2, iconEnergy.transform.localPosition.y, iconEnergy.transform.localPosition.z);
			labelEnergy.transform.localPosition = new Vector3 (totalSprWidth3/2, labelEnergy.transform.localPosition.y, labelEnergy.transform.localPosition.z);
			
			spriteEnergyBG.width = totalSprWidth3 * 2 + 24;
			
			spriteEarnMoney.active = false;

			exSprite iconPrice3 = null;

			if(itemDef.storeStarCost > 0)
			{
				iconPrice3 = iconPriceStars;
			}
			else
			{
				iconPrice3 = iconPriceGems;
			}

			// The level is checked before the cost. A level lock sets isPurchase to false so its
			// own text is shown, while a failed CanAfford sets it to true so the refusal is left
			// to PlayerData.
			if (itemDef.storeRequiredLevelToBuy > PlayerData.instance.level)
			{	
				iconSeedLock.gameObject.SetActiveRecursively (true);
				
				canDragOff = false;
				noDragText = "You need to level up before you can buy this!";
				isPurchase = false;
				
				groupLevel.SetActiveRecursively (true);
				labelLevel.text = "Level " + itemDef.storeRequiredLevelToBuy;
				
				
				transform.SetAllChildEX2DColors (new Color (1, 1, 1, 1));
			}
			else if (!PlayerData.instance.CanAfford(itemDef))
			{
				canDragOff = false;
				noDragText = "You can't afford this!";
				isPurchase = true;
				
				transform.SetAllChildEX2DColors (new Color (1, 1, 1, 1));
				groupPrice.SetActiveRecursively (true);
			}
			else
			{
				transform.SetAllChildEX2DColors (new Color (1, 1, 1, 1));
				groupPrice.SetActiveRecursively (true);
			}
			
			InventoryItemDef plantDef3 = ItemData.instance.GetItemDefWithDefID(itemDef.seedPacketPlantID);
			
			string timeStr = string.Empty;
			
			float timeOfGrowth = plantDef3.plantGrowthTime;
			
			// Until the plant-picking tutorial is complete, the shown growth time is forced to 60,
			// which displays as "1 min".
			if(!MonoSingleton<TutorialManager>.instance.IsPlantPickingTutorialComplete())
			{
				timeOfGrowth = 60;
			}
			
			// The time is under 60 for seconds, under 3600 for minutes, and hours otherwise. The
			// division is floating point, so 90 shows "1.5 min" and 5400 shows "1.5 hrs".
			if (timeOfGrowth < 60)
			{
				timeStr = timeOfGrowth.ToString () + " sec";
			}
			else if (timeOfGrowth < 3600)
			{
				timeStr = (timeOfGrowth/60).ToString () + " min";
			}
			else
			{
				timeStr = (timeOfGrowth/60/60).ToString () + " hrs";
			}
			
			labelTime.text = timeStr;
			
			// Same price layout as the Decoration case, using the currency icon picked into
			// iconPrice3.
			if (groupPrice.active)
			{
				
				if(itemDef.storeStarCost > 0)
				{
					iconPriceGems.gameObject.SetActiveRecursively (false);
					labelPrice.text = itemDef.storeStarCost.ToString ();
				}
				else
				{
					iconPriceStars.gameObject.SetActiveRecursively (false);
					labelPrice.text = itemDef.storeCost.ToString ();
				}
				
				MeshFilter mf = labelPrice.GetComponent<MeshFilter> ();
				labelPrice.ForceUpdateMesh (mf.mesh);
				
				float bgBounds = spriteBG.boundingRect.width/2;
				
				float totalSprWidth = iconPrice3.boundingRect.width + 4 + labelPrice.boundingRect.width;
				
				iconPrice3.transform.localPosition = new Vector3 (-totalSprWidth/2, iconPrice3.transform.localPosition.y, iconPrice3.transform.localPosition.z);
				labelPrice.transform.localPosition = new Vector3 (totalSprWidth/2, labelPrice.transform.localPosition.y, labelPrice.transform.localPosition.z);
			}
			
			break;
		}
		
		// Decorations of type Floor or None that have a decorationMat show its texture on the
		// iconDecoration sprite. All other items draw their icon on iconQuad with a material built
		// once.
		if(itemDef.itemType == InventoryType.Decoration)
		{
			if(itemDef.decorationType == DecorationType.Floor || itemDef.decorationType == DecorationType.None)
			{
				if(itemDef.decorationMat != null)
				{
					icon.gameObject.SetActiveRecursively (false);
					iconQuad.SetActive (false);
					iconDecoration.gameObject.SetActiveRecursively (true);
					
					if(itemDef.decorationMat != null)
					{
						// Reading renderer.material gives this sprite its own material instance,
						// so setting the texture does not change other buttons that share the
						// material.
						iconDecoration.renderer.material.SetTexture ("_MainTex", itemDef.decorationMat.mainTexture);
					}
					else
					{					
						Debug.Log (itemDef.decorationType.ToString ());
						Debug.LogError (itemDef.name + " decoration material is null");
					}
				}
				else
				{
					
					icon.gameObject.SetActiveRecursively (false);
					
					iconDecoration.gameObject.SetActiveRecursively (false);
					iconQuad.SetActive (true);

					if(itemDef.itemType == InventoryType.Decoration)
					{
						// Decoration icons get a fixed 128-unit scale, whatever SetIconScale set
						// before.
						iconQuad.transform.localScale = new Vector3 (128, 128, 128);
					}
					
					// The material is built only while the button is active in the hierarchy; an
					// inactive button waits for a later UpdateUI.
					if (!iconSet && gameObject.activeInHierarchy)
					{
						if (itemDef == null)
						{
							Debug.LogError ("Itemdef");
						}
						
						if (TextureManager.instance != null)
						{
							iconTexture = TextureManager.instance.GetTextureWithID(itemDef.iconName); 
			
							if(itemDef.itemType == InventoryType.Furniture)
							{
								// Furniture loads a second texture, the icon name plus "_alpha",
								// as the mask for a colour-tint shader and takes its colour from
								// furnitureColorDef when one is set; other types use a vertex-tint
								// shader.
								iconMaskTexture = TextureManager.instance.GetTextureWithID(itemDef.iconName + "_alpha"); 

								iconMat = new Material (Shader.Find ("FENSANOR Mobile/Transparent/Diffuse (Alpha) (Mask Color Tint) (Clipping)"));							
			
								if(itemDef.furnitureColorDef != null)
								{
									iconMat.SetColor ("_Color", itemDef.furnitureColorDef.color);
								}
								
								iconMat.SetTexture ("_MaskTex", iconMaskTexture);
							}
							else
							{
								iconMat = new Material (Shader.Find ("FENSANOR Mobile/Transparent/Diffuse (Alpha) (Vertex Tint) (Clipping)"));
							}
						}
						
						iconMat.SetTexture ("_MainTex", iconTexture);
						
						iconQuad.renderer.sharedMaterial = iconMat;
						
						// Registers the new quad with the scroller's sprite clipper, so the icon
						// is clipped to the scroll area like the rest of the button.
						Popup_ModeBar_Inventory.instance.scroller.spriteClipper.SetClipRecursively (transform);

						iconSet = true;
					}
				}
			}
			else
			{
				icon.gameObject.SetActiveRecursively (false);
				
				iconDecoration.gameObject.SetActiveRecursively (false);
				iconQuad.SetActive (true);

				if(itemDef.itemType == InventoryType.Decoration)
				{
					iconQuad.transform.localScale = new Vector3 (128, 128, 128);
				}
				
				if (!iconSet && gameObject.activeInHierarchy)
				{
					if (itemDef == null)
					{
						Debug.LogError ("Itemdef");
					}
					
					if (TextureManager.instance != null)
					{
						iconTexture = TextureManager.instance.GetTextureWithID(itemDef.iconName); 
						
						if(itemDef.itemType == InventoryType.Furniture)
						{
							iconMaskTexture = TextureManager.instance.GetTextureWithID(itemDef.iconName + "_alpha"); 
							
							iconMat = new Material (Shader.Find ("FENSANOR Mobile/Transparent/Diffuse (Alpha) (Mask Color Tint) (Clipping)"));							
							
							if(itemDef.furnitureColorDef != null)
							{
								iconMat.SetColor ("_Color", itemDef.furnitureColorDef.color);
							}
							
							iconMat.SetTexture ("_MaskTex", iconMaskTexture);
						}
						else
						{
							iconMat = new Material (Shader.Find ("FENSANOR Mobile/Transparent/Diffuse (Alpha) (Vertex Tint) (Clipping)"));
						}
					}
					
					iconMat.SetTexture ("_MainTex", iconTexture);
					
					iconQuad.renderer.sharedMaterial = iconMat;
					
					Popup_ModeBar_Inventory.instance.scroller.spriteClipper.SetClipRecursively (transform);

					iconSet = true;
				}
			}
		}
		else
		{
			// Bunnies, furniture, plants and seed packets always show their icon on the quad
			// instead of the icon sprite.
			icon.gameObject.SetActiveRecursively (false);
			
			iconDecoration.gameObject.SetActiveRecursively (false);
			iconQuad.SetActive (true);
			
			if(itemDef.itemType == InventoryType.Decoration)
			{
				iconQuad.transform.localScale = new Vector3 (128, 128, 128);
			}
			
			if (!iconSet && gameObject.activeInHierarchy)
			{
				if (itemDef == null)
				{
					Debug.LogError ("Itemdef");
				}
				
				if (TextureManager.instance != null)
				{
					iconTexture = TextureManager.instance.GetTextureWithID(itemDef.iconName); 
					
					if(itemDef.itemType == InventoryType.Furniture)
					{
						iconMaskTexture = TextureManager.instance.GetTextureWithID(itemDef.iconName + "_alpha"); 
						
						iconMat = new Material (Shader.Find ("FENSANOR Mobile/Transparent/Diffuse (Alpha) (Mask Color Tint) (Clipping)"));							
						
						if(itemDef.furnitureColorDef != null)
						{
							iconMat.SetColor ("_Color", itemDef.furnitureColorDef.color);
						}
						
						iconMat.SetTexture ("_MaskTex", iconMaskTexture);
					}
					else
					{
						iconMat = new Material (Shader.Find ("FENSANOR Mobile/Transparent/Diffuse (Alpha) (Vertex Tint) (Clipping)"));
					}
				}
				
				iconMat.SetTexture ("_MainTex", iconTexture);
				
				iconQuad.renderer.sharedMaterial = iconMat;
				
				Popup_ModeBar_Inventory.instance.scroller.spriteClipper.SetClipRecursively (transform);
				
				iconSet = true;
			}
		}
	}
	
	/// <summary>
	/// A decoration tap selects it as the paint when the player's level allows, then refreshes
	/// every button so the selected background moves; otherwise a level popup is queued. Other
	/// types use the base tap handling. Every tap is reported to the popup, and the method returns
	/// true.
	/// </summary>
	public override bool TouchRelease ()
	{
		if(itemDef.itemType == InventoryType.Decoration)
		{
			
			SequentialPopupItem seqItem = new SequentialPopupItem ();
			
			if(itemDef.storeRequiredLevelToBuy <= PlayerData.instance.level)
			{
				Zone.instance.paintItemDef = itemDef;
				
				Debug.Log ("Selected " + itemDef.name + " for paint");
				
				AudioManager.PlaySound ("Rollover4");
				
				Popup_ModeBar_Inventory.UpdateButtonUIs ();
			}
			else
			{
				seqItem.seqType = SequentialPopupType.NoMoney;
				seqItem.dialogText = "You need to be at least level " + itemDef.storeRequiredLevelToBuy.ToString () + " to use this!";
				seqItem.titleText = "Help";
				
				MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem (seqItem, false);
			}
		}
		else
		{
			base.TouchRelease ();
		}
		
		Popup_ModeBar_Inventory.instance.OnButtonTapped ();
		return true;
	}
	
	/// <summary>
	/// The mode is chosen once per gesture: either a dragged object or a scroll of the bar. Both
	/// flags are reset on release and on spawn.
	/// </summary>
	bool dragModeWasSet = false, dragModeScroll = false;
	
	int consecTouchReleaseCount;
	
	/// <summary>
	/// Start point of the gesture, used for the 60-unit vertical threshold while in scroll mode.
	/// </summary>
	Vector2 startDragPos = Vector2.zero;
	
	public override void TouchDragStart()
	{
		startDragPos = GetTouchPos (true);
		
		base.TouchDragStart ();
	}
	
	public override void TouchDrag ()
	{
		// Any drag resets the popup's count of consecutive taps.
		Popup_ModeBar_Inventory.instance.ResetConsecButtonTapCounter ();
		
		Vector2 touchPos = GetTouchPos (true);
		
		// The mode is chosen on the first frame in which the finger has moved, from the direction
		// of that frame's movement.
		if(!dragModeWasSet && touchPos != lastFingerPos)
		{
			
			float angle = Mathf.Atan2(touchPos.y - lastFingerPos.y, touchPos.x - lastFingerPos.x) * Mathf.Rad2Deg ;
			float allowance = 60;
			bool dragHandled = false;
			
			// With a 60-degree allowance the vertical bands are 30 to 150 and -150 to -30 degrees.
			// A move of dx 1, dy 2 is about 63 degrees and counts as vertical, while dx 3, dy 1 is
			// about 18 degrees and does not.
			if ((angle <= 90 + allowance && angle >= 90 - allowance) || (angle <= -90 + allowance && angle >= -90 - allowance))
			{
				if (canDragOff)
				{
					StartDraggingObject ();
					
					dragModeScroll = false;
					
					dragModeWasSet = true;
					
					dragHandled = true;
				}
			}
			
			// A vertical move that is refused shows the message once but leaves the mode unset, so
			// later frames test the direction again.
			if (!dragHandled && ((angle <= 90 + allowance && angle >= 90 - allowance) || (angle <= -90 + allowance && angle >= -90 - allowance)))
			{
				if (!canDragOff && noDragText != string.Empty)
				{
					if (!showedDragMessage)
					{
						if (isPurchase)
						{
							PlayerData.instance.CanAfford (itemDef, true);
						}
						else
						{
							SequentialPopupItem seqItem = new SequentialPopupItem ();
							
							seqItem.seqType = SequentialPopupType.NoMoney;
							seqItem.dialogText = noDragText;
							seqItem.titleText = "Help";
							
							MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem (seqItem, false);
						}
						showedDragMessage = true;
					}
					
					dragHandled = true;
				}
			}
			
			
			// Otherwise a horizontal step of at least 5 units chooses scrolling; smaller steps
			// leave the mode undecided for the next frame.
			if (!dragHandled && Mathf.Abs(touchPos.x - lastFingerPos.x) >= 5)
			{
				dragModeScroll = true;
				dragModeWasSet = true;
			}
		}
		
		if (dragModeWasSet)
		{
			if (!dragModeScroll)
			{			
				dragObj.TouchDrag ();
			}
			
			else
			{
				// While scrolling, a vertical distance of 60 from the start point can still turn
				// the gesture into an object drag. When the drag is refused, the first such frame
				// shows the message and does not scroll, and later frames keep scrolling.
				if (Mathf.Abs(touchPos.y - startDragPos.y) >=60)
				{
					if (!canDragOff && noDragText != string.Empty)
					{
						if (!showedDragMessage)
						{
							if (isPurchase)
							{
								PlayerData.instance.CanAfford (itemDef, true);
							}
							else
							{
								SequentialPopupItem seqItem = new SequentialPopupItem ();
								
								seqItem.seqType = SequentialPopupType.NoMoney;
								seqItem.dialogText = noDragText;
								seqItem.titleText = "Help";
								
								MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem (seqItem, false);
							}
							showedDragMessage = true;
						}
						else
						{
							scroller.Drag (GetTouchPos (true).x - lastFingerPos.x);
						}
					}
					else if (canDragOff)
					{
						StartDraggingObject ();
						
						// The scroller is released and the mode switched, so the following frames
						// forward to dragObj.
						scroller.DragRelease ();
						dragModeScroll = false;
					}
				}
				else
				{
					scroller.Drag (GetTouchPos (true).x - lastFingerPos.x);
				}
			}
		}
		
		// Updated on every frame, so both the direction test and the scroll deltas work per frame,
		// not from the start.
		lastFingerPos = GetTouchPos (true);
	}
	
	/// <summary>
	/// Dims the source button and spawns the item's prefab, or fetches it from PrefabManager by
	/// resource ID when no prefab is set. A bunny gets its name, experience and energy from
	/// inventoryItem and starts in its lift state; any other object is initialised with the guid,
	/// or -1 without an inventory item.
	/// </summary>
	void StartDraggingObject ()
	{
		icon.color = new Color (1, 1, 1, 0.35f);
		spriteBG.color = new Color (1, 1, 1, 0.35f);
		
		//Create a Drag Item. A Drag Item has a behaviour that's defined by the player's current touch input, it
		//shows the object being dropped and otherwise shows the player what will be created in the world
		//Everything else is created through this method, instead of in the world itself in order to avoid
		//complexities with dragging objects in the world instead of explicitly outside the world view
		//
		//This method also removes the item from the inventory because item's are removed from an the inventory
		//when the item is spawned on the world, this means that the item is REMOVED from the inventory before
		//its in the world, and is not added to the inventory until the player cancels dragging the object
		//onto the world, this ensures no "free" item duplication FROM the inventory.
		
		GameObject newObj = null;
		
		//prefab may not be hooked up properly so go check the prefabManager for the correct one if not
		//Could happen if we forget to drag a prefab onto an inventory item...
		if (itemDef.inGamePrefab != null)
		{
			newObj = (GameObject)Instantiate (itemDef.inGamePrefab);
		}
		else
		{
			newObj = MonoSingleton<PrefabManager>.instance.GetPrefabWithID (itemDef.inGamePrefabResource, 
			                                                                Vector3.zero, 
			                                                                new Quaternion ());
		}
		
		// This runs before the bunny check, so dragObj is set for bunnies as well and TouchDrag
		// forwards to it either way.
		dragObj = newObj.GetComponent<DragObject> ();
		dragObj.itemDef = itemDef;
		dragObj.name = itemDef.inGameName;
		
		FSMBunny bunny = dragObj.GetComponent<FSMBunny> ();
		
		droppedItemDef = itemDef;
		PlayerData.instance.RemoveInventoryItem (inventoryItem);
		
		if (bunny == null)
		{
			if (inventoryItem != null)
			{
				dragObj.Init (inventoryItem.guid);
			}
			else
			{
				dragObj.Init (-1);
			}
			
			dragObj.isBeingDragged = true;
			dragObj.TouchDragStart ();
			return;
		}
		else
		{
			bunny.startInLiftState = true;
			bunny.itemDef = itemDef;
			bunny.name = inventoryItem.bunnyName;
			
			// Bunny Experience
			bunny.experience = inventoryItem.bunnyExperience;
			bunny.energy = inventoryItem.bunnyEnergy;
			
			bunny.Init (inventoryItem.guid);
			bunny.TouchDragStart ();
		}
	}
	
	/// <summary>
	/// Resets the per-gesture flags and restores full colour. UpdateUI runs before the hand-off, so
	/// dimming and locks are recomputed at this point.
	/// </summary>
	public override void TouchDragRelease (Vector2 inPos)
	{		
		Popup_ModeBar_Inventory.instance.ResetConsecButtonTapCounter ();
		
		isBeingDragged = false;
		
		showedDragMessage = false;
		
		icon.color = new Color (1, 1, 1, 1);
		spriteBG.color = new Color (1, 1, 1, 1);
		
		UpdateUI ();
		
		// Object mode forwards the release and then refreshes the bar: seed packets only update
		// button visuals, while other types call RefreshButtonsPlease. Scroll mode releases the
		// scroller. If no mode was ever chosen, nothing is forwarded.
		if (dragModeWasSet)
		{
			dragModeWasSet = false;
			
			if (!dragModeScroll)
			{
				dragObj.TouchDragRelease (inPos);
				
				if(itemDef.itemType != InventoryType.SeedPacket)
				{
					Popup_ModeBar_Inventory.RefreshButtonsPlease ();
				}
				else
				{
					Popup_ModeBar_Inventory.UpdateButtonUIs ();
				}
			}
			else
			{
				scroller.DragRelease ();
			}
		}
	}
}
