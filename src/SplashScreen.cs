/*
 * Shows and hides the splash sprite and an optional loading panel with text and a progress bar.
 * While shown, the HUD camera and touch input are switched to splash mode.
 */
using UnityEngine;

public class SplashScreen : MonoSingletonNoCreate<SplashScreen> 
{
	public GameObject loadingBG;
	public GameObject spriteSplash;
	public exSpriteFont labelText;
	public ProgressBar progressBar;

	public bool IsShown()
	{
		return spriteSplash.activeInHierarchy;
	}
	public bool IsProgressAndTextShown()
	{
		return loadingBG.activeInHierarchy;
	}
	public void Show(bool inShowProgressAndText)
	{		
		TransExtensions.SetAllChildEX2DCameras(transform, HUDCamera.instance.myCam);

		spriteSplash.SetActive(true);
	
		HUDCamera.instance.SetLayerMode(HUDCameraLayerMode.Splash);		
		InputManager.instance.SetActiveTouchLayerSetWithName("SplashScreen");
		
		if(inShowProgressAndText)
		{
			loadingBG.SetActive(true);
			
			SetText("Welcome to Tunnel Town!");
			SetProgressBar(0f);
		}
		else
		{
			loadingBG.SetActive(false);
		}
	}
	
	public void Hide(bool inSetLayer = true)
	{
		spriteSplash.SetActive(false);
		loadingBG.SetActive(false);
		
		if(inSetLayer)
			HUDCamera.instance.SetLayerMode(HUDCameraLayerMode.Normal);
	}

	public void SetText(string inText)
	{
		if(labelText != null)
		{			
			labelText.renderCamera = HUDCamera.instance.myCam;
			labelText.text = inText;
		}
	}
	
	public void SetProgressBar(float inProgressPercent)
	{
		// Progress is clamped to at least 0.1, so Show's initial 0 displays as 0.1.
		progressBar.percentage = Mathf.Clamp(inProgressPercent, 0.1f, 1f);
		progressBar.InitProgressBarOnSelect();
	}
}
