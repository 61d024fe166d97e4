/*
 * Shows a popup that covers the world on low quality settings. Show raises the backdrop's maximum
 * alpha to 1, and a coroutine disables the underground camera once alpha reaches 1. Exit_Popup
 * stops that coroutine and restores alpha 0.4 and the camera. Awake publishes the static instance,
 * which is cleared on destroy unless the application is closing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Popup_Collections : Popup
{
    public GameObject buttonTemplate;
    public Rubberband_Scroller scroller;
	
	public static Popup_Collections instance = null;
	
	public override void Start()
	{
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
}
