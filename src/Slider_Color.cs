/*
 * Edits one HSL component of the selected furniture's material colour from a horizontal arrow 142
 * units long. InitSliderOnSelect reads the colour named colorID, converts it to HSL and places the
 * arrow. Each press or drag re-reads that colour, moves the arrow to the touch, and writes the
 * result to the swatch sprite and, for furniture, back to the material.
 */
using UnityEngine;

public class Slider_Color : Touchable
{
	public Transform sliderArrow;
	public exSprite sliderSwatchSprite;
	public string colorID;
	public SliderColorType adjustColorType;
	public TouchableType affectsTouchableType;
	
	private float currentHue;
	private float currentSat;
	private float currentLight;
	private Zone zone;
	
	public override bool TouchRelease()
	{
		return true; 
	}
	
	public override bool TouchPress()
	{
		TouchDrag();
		
		return true; 
	}
	
	public override void TouchDrag()
	{
		// Saturation is held across the re-read, so it keeps its value from before this call
		// instead of the one InitSliderOnSelect just loaded.
		float currSat = currentSat;
		
		InitSliderOnSelect();
		
		currentSat = currSat;
		
		zone = Zone.instance;		

		Vector2 pos = GetTouchPos();
		
		sliderArrow.localPosition = new Vector3(Mathf.Clamp(transform.InverseTransformPoint(pos).x, 2f, 142f), sliderArrow.localPosition.y, sliderArrow.localPosition.z);

		switch(adjustColorType)
		{
			case SliderColorType.Hue:
				// Hue spans 0 to 360 over the track: x 71 gives 180.
				currentHue = sliderArrow.localPosition.x / 142f;
				currentHue *= 360;
			break;
			
			case SliderColorType.Light:
				currentLight = sliderArrow.localPosition.x / 142f;
				
				// Lightness reaches 1 only at x 142 and is then set to 0.95.
				if(currentLight >= 1)
				{
					currentLight = 0.95f;
				}
			break;
		}
		
		HSLColor swatch = new HSLColor(currentHue, currentSat, currentLight);
		
		Color tempColor2 = swatch.ToRGBA();
		
		sliderSwatchSprite.color = tempColor2;
		
		switch(affectsTouchableType)
		{
			case TouchableType.Bunny:
			break;
			
			case TouchableType.Furniture:
				Furniture tempFurniture = zone.selectedFurniture.GetComponent<Furniture>();
				
				tempFurniture.mesh.renderer.material.SetColor(colorID, tempColor2);
			break;
		}
	}
	
	public void InitSliderOnSelect()
	{		
		zone = Zone.instance;

		Color tempColor = new Color(0, 0, 0);
		
		Furniture tempFurn = null;
		FSMBunny tempFSMBunny = null;
		
		switch(affectsTouchableType)
		{
			// For a bunny no colour is read, so the values start from (0,0,0).
			case TouchableType.Bunny:
				tempFSMBunny = zone.selectedBunny.GetComponent<FSMBunny>();
			break;
			
			case TouchableType.Furniture:
				tempFurn = zone.selectedFurniture.GetComponent<Furniture>();
				tempColor = tempFurn.mesh.renderer.material.GetColor(colorID);
			break;
		}			

		HSLColor hslColor = HSLColor.FromRGBA(tempColor);

		currentSat = hslColor.s;
		currentLight = hslColor.l;
		currentHue = hslColor.h;
		
		HSLColor swatch = new HSLColor(currentHue, currentSat, currentLight);

		Color tempColor2 = swatch.ToRGBA();
		
		sliderSwatchSprite.color = tempColor;

		Debug.Log(string.Concat("Initing spinner with color ID: ", colorID));
		Debug.Log(string.Concat("Initing spinner with color: ", tempColor2));
		
		float tempFloat = 0;

		switch(adjustColorType)
		{
			case SliderColorType.Hue:
				tempFloat = currentHue;
				tempFloat /= 360;
			break;
			
			case SliderColorType.Light:
				tempFloat = currentLight;
			break;
		}

		// The arrow starts at the stored component scaled to 142, e.g. hue 90 gives 35.5. Other
		// SliderColorType values leave it at 0.
		tempFloat *= 142f;
		
		sliderArrow.localPosition = new Vector3(tempFloat, sliderArrow.localPosition.y, sliderArrow.localPosition.z);	
	}
}
