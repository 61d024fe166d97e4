/*
 * Sets the music or sound-effect volume from a horizontal arrow, reading and writing the setting
 * through AudioManager. InitSliderOnSelect replaces the 142 default track length with half the
 * sprite's width and places the arrow at volume * sizeX.
 */
using UnityEngine;

public class Slider_Volume : Touchable
{
	public Transform sliderArrow;
	
	private Zone zone;
	private bool sliding;
	
	private float currentVolume;
	
	public bool controlSoundFX;
	
	private float sizeX = 142f;
	
	public override bool TouchRelease()
	{
		Button button = sliderArrow.GetComponent<Button>();
		
		button.TouchRelease();
		
		sliding = false;

		return true; 
	}
	
	public override bool TouchPress()
	{
		TouchDrag();
		
		return true; 
	}
	
	public override void TouchDrag()
	{		
		Vector2 pos = GetTouchPos(false);
				
		Vector3 mp = HUDCamera.instance.camera.ScreenToWorldPoint(pos);
	    float number = transform.InverseTransformPoint(mp).x;

		float divNum = number / sizeX;
		
		divNum = Mathf.Clamp(divNum, 0f, 1f);
		
		// The arrow stays 2 units inside each end while the volume still spans 0 to 1; e.g. sizeX
		// 142 and touch x 71 give volume 0.5.
		sliderArrow.localPosition = new Vector3(Mathf.Clamp(divNum * sizeX, 2f, sizeX - 2f), sliderArrow.localPosition.y, sliderArrow.localPosition.z);
		
		currentVolume = divNum;

		// The arrow's Button is pressed once per slide, and both release handlers clear sliding.
		if(!sliding)
		{
			Button button = sliderArrow.GetComponent<Button>();
			button.TouchPress();
			sliding = true;
		}
		
		
		// The setting is written on every drag step, not only on release.
		if(controlSoundFX)
		{
			AudioManager.instance.SetSoundFXVolumeSetting(currentVolume);
		}
		else
		{
			AudioManager.instance.SetMusicVolumeSetting(currentVolume);
		}
	}
	
	public override void TouchDragRelease(Vector2 inPos)
	{
		Button button = sliderArrow.GetComponent<Button>();
		
		button.TouchRelease();
		
		sliding = false;
	}
	
	public void InitSliderOnSelect()
	{		
		zone = Zone.instance;
		
		sizeX = (gameObject.GetComponent<exSprite>().width / 2f);
		
		if(controlSoundFX)
		{
			currentVolume = AudioManager.instance.soundFXVolumeSetting;
		}
		else
		{
			currentVolume = AudioManager.instance.musicVolumeSetting;
		}

		float tempFloat = currentVolume;
		
		tempFloat *= sizeX;
		
		sliderArrow.localPosition = new Vector3(tempFloat, sliderArrow.localPosition.y, sliderArrow.localPosition.z);	
	}
}
