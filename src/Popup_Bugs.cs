/*
 * Builds one button per bug pattern in a scrolling panel and, on low quality settings, covers the
 * world behind the popup. Start builds the buttons before showing, and Awake publishes the live
 * popup through the static instance. Show and Exit_Popup work as a pair: Show raises the
 * backdrop's maximum alpha and starts a coroutine that turns off the underground camera once the
 * world is covered, and Exit_Popup stops that coroutine and restores both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Popup_Bugs : Popup
{
    public GameObject buttonTemplate;
    public Rubberband_Scroller scroller;

    public TutorialArrow arrow;
	
	/// <summary>
	/// Set in Awake; OnDestroy clears it, and runs base.OnDestroy, only when the application is not
	/// closing.
	/// </summary>
	public static Popup_Bugs instance = null;
	
	public override void Start()
	{
        RefreshBugButtons();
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
        
		// On low quality the backdrop goes fully opaque and the world camera
		// is switched off once it is covered.
		if (MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Low)
		{
            HUDManager.instance.modalPopupBG.maxAlpha = 1.0f;
            StartCoroutine(DisableCamera());
		}

        if (arrow != null)
        {
            GameObject.Destroy(arrow.gameObject);
        }
    }

    /// <summary>
    /// Checks once per frame until the backdrop's alpha is exactly 1, so the camera goes off only
    /// after the world is hidden.
    /// </summary>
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
            // Stopping coroutines first keeps a pending DisableCamera from switching the camera
            // off again after it is re-enabled below.
            StopAllCoroutines();
            HUDManager.instance.modalPopupBG.maxAlpha = 0.4f;
            MonoSingletonNoCreate<Camera_Underground>.instance.camera.enabled = true;
        }
    }

    public void RefreshBugButtons()
    {
        scroller.ResetScrolling();
        foreach (BugPatternDef itemDef in BugData.instance.patternDefs)
        {
            GameObject newBugButton = (GameObject)GameObject.Instantiate(buttonTemplate);
            newBugButton.name = itemDef.patternName;
            newBugButton.transform.parent = scroller.buttonsGroup;

            Button_BugItem myButton = newBugButton.GetComponent<Button_BugItem>();
            myButton.patternID = itemDef.patternID;
            myButton.scroller = scroller;
            myButton.UpdateUI();
        }
        // Lays the buttons out once, after all of them are parented, rather than once per button.
        scroller.RearrangeButtons();
    }
}
