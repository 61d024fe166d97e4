/*
 * Settings popup with music and sound volume sliders, plus buttons for account settings, news,
 * feedback, the support site and the main menu. Start calls Show after the base Start, and Show
 * initialises both sliders.
 */
using UnityEngine;

public class Popup_Settings : Popup
{
	public Slider_Volume musicSlider;
	public Slider_Volume soundFXSlider;
	public Button buttonLink;
	
	public override void UpdateUI()
	{
	}
	
	public override void Start()
	{
		base.Start();
		Show();
	}
	
	public override void Show()
	{
		base.Show();
		musicSlider.InitSliderOnSelect();
		soundFXSlider.InitSliderOnSelect();
		UpdateUI();
	}
	
	public override void ButtonRelease(string inAction)
	{
		switch (inAction)
		{
		case "ShowPopup":
			if (UserControl.IsMyDen)
			{
				HUDManager.instance.ShowPopup("Settings_Account_Android");
			}
			break;
		case "News":
			HTMLManager.showNewspaper(true);
			break;
		case "Feedback":
			HTMLManager.showFeedback(true);
			break;
		case "SupportSite":
			Application.OpenURL(ConfControl.SupportURL);
			break;
		case "Account":
			HUDManager.instance.ShowPopup("Settings_Account_Android");
			break;
		case "MainMenu":
			// The flag is set and the splash screen is shown before the main menu scene loads.
			SceneControl.isGoingToMainMenuToSwitchUsers = true;
			MonoSingletonNoCreate<SplashScreen>.instance.Show(false);
			SceneControl.LoadScene(TTScene.MainMenu, false, false);
			break;
		}
		base.ButtonRelease(inAction);
	}
	
	public override void Exit_Popup()
	{
		base.Exit_Popup();
	}
}
