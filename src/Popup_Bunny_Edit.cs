/*
 * Edits a bunny's colour. UpdateUI points the hue and light sliders at the spinner's current group
 * ID and reinitialises them, and Show runs it after the base show.
 */
using UnityEngine;


public class Popup_Bunny_Edit : Popup
{
    public Slider_Color sliderColorHue;
    public Slider_Color sliderColorLight;
    public Spinner_Box spinnerColor;
	
    public override void UpdateUI()
    {
		sliderColorHue.colorID   = spinnerColor.GetCurrentGroupID();
		sliderColorLight.colorID = spinnerColor.GetCurrentGroupID();
		
		sliderColorHue.InitSliderOnSelect();
		sliderColorLight.InitSliderOnSelect();
    }
	
    public override void Show()
    {
        base.Show();
        UpdateUI();
    }
	
	
    public override void ButtonRelease(string inAction)
    {
        base.ButtonRelease(inAction);
    }

	
    public override void Exit_Popup()
    {
    }
}
