/*
 * Fills a scrolling panel with one button per bunny item definition and, on low quality settings,
 * covers the world behind the popup. Start builds the buttons and then shows the popup. Each
 * button receives its item definition, the species found through the item's bunnySpeciesID, and
 * the scroller. On low quality, Show raises the backdrop's maximum alpha to 1 and disables the
 * underground camera once covered, and Exit_Popup stops that wait and restores alpha 0.4 and the
 * camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Popup_Bunny_Collection : Popup
{
    public GameObject buttonTemplate;
    public Rubberband_Scroller scroller;
	
	/// <summary>
	/// Set in Awake; cleared on destroy only when the application is not closing.
	/// </summary>
	public static Popup_Bunny_Collection instance = null;
	
	public override void Start()
	{
        RefreshBunnyButtons();
        Show();
		
		base.Start();
	}
	
	void Awake()
    {
		instance = this;
    }
	
    public override void OnDestroy()
    {
        if (!DataStateControl.applicationClosing)
        {
		    instance = null;
            base.OnDestroy();
        }
    }

    public override void Show()
    {
        base.Show();
        
		// On low quality the backdrop goes opaque and the world camera stops
		// once it is covered.
		if (MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Low)
		{
            HUDManager.instance.modalPopupBG.maxAlpha = 1.0f;
            StartCoroutine(DisableCamera());
		}
    }

    IEnumerator DisableCamera()
    {
        while (HUDManager.instance.modalPopupBG.sprite.color.a != 1.0f)
        {
            yield return null;
        }

        MonoSingletonNoCreate<Camera_Underground>.instance.camera.enabled = false;
    }
	
	public override void Exit_Popup()
	{
		if (MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Low)
		{
            StopAllCoroutines();
            HUDManager.instance.modalPopupBG.maxAlpha = 0.4f;
            MonoSingletonNoCreate<Camera_Underground>.instance.camera.enabled = true;
        }
    }

    public void RefreshBunnyButtons()
    {
        scroller.ResetScrolling();
        foreach (InventoryItemDef itemDef in MonoSingleton<ItemData>.instance.bunnyDefs)
        {
            GameObject newCollectionButton = (GameObject)GameObject.Instantiate(buttonTemplate);
            newCollectionButton.transform.parent = scroller.buttonsGroup;

            Button_BunnyCollection myButton = newCollectionButton.GetComponent<Button_BunnyCollection>();
            myButton.itemDef = itemDef;
            myButton.speciesDef = BreedData.instance.GetSpeciesDefWithID(itemDef.bunnySpeciesID);
            // The button is named after the species' store name, so the species lookup above must
            // come first.
            newCollectionButton.name = myButton.speciesDef.storeName;
            myButton.scroller = scroller;
            myButton.UpdateUI();
        }
        scroller.RearrangeButtons();
    }
}
