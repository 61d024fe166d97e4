/*
 * Maps a horizontal arrow to the selected furniture's rotation about y, within plus or minus
 * gameRotationMax / 2. InitSliderOnSelect must run first, because it caches the zone, the track
 * length sizeX (half the sprite's width) and the Furniture, and places the arrow from the stored
 * gameRotation. Each press or drag converts the touch through the HUD camera, moves the arrow,
 * rotates the furniture and a swatch arrow, and stores the angle. The arrow's Button is pressed on
 * the first drag step and released on touch or drag release.
 */
using UnityEngine;

public class Slider_Rotation : Touchable
{
	public Transform sliderArrow;
	public Transform sliderSwatchArrow;
	
	private float currentRot;
	private Furniture currentFurniture;
	private Zone zone;
	private bool sliding;
	
	private float sizeX;
	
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
	
	/// <summary>
	/// Returns true when any reference is null and reports all missing ones in one message, so
	/// TouchDrag skips the update.
	/// </summary>
	private bool checkTouchForDragError()
	{
		// Dev Error Prevention to add extra information to crashes and to handle errors silently
		bool hasError = false;
		
		if(zone.selectedFurniture == null
		   || sliderSwatchArrow == null
		   || sliderArrow == null
		   || HUDCamera.instance.camera == null
		   || transform == null)
		{
			hasError = true;
			
			string message = "Slider_Rotation.TouchDrag()";
			
			if(zone.selectedFurniture == null)
				message += ", zone.selectedFurniture = null";
			
			if(sliderSwatchArrow == null)
				message += ", zone.sliderSwatchArrow = null";
			
			if(sliderArrow == null)
				message += ", sliderArrow = null";
			
			if(HUDCamera.instance.camera == null)
				message += ", HUDCamera.instance.camera = null";
			
			if(transform == null)
				message += ", transform = null";
			
			DebugManager.instance.handleErrorPrevention(message, this);
		}
		
		return hasError;
	}
	
	public override void TouchDrag()
	{
		try
		{
			// Dev Error Prevention to add extra information to crashes and to handle errors silently
			
			if(!checkTouchForDragError())
			{			
				Vector2 pos = GetTouchPos(false);
				
				Vector3 mp = HUDCamera.instance.camera.ScreenToWorldPoint(pos);
       			float number = transform.InverseTransformPoint(mp).x;

				float divNum = number / sizeX;
				
				divNum = Mathf.Clamp(divNum, 0f, 1f);
				
				sliderArrow.localPosition = new Vector3(Mathf.Clamp(divNum * sizeX, 0f, sizeX), sliderArrow.localPosition.y, sliderArrow.localPosition.z);
				
				// Left end gives +max/2 and right end -max/2: with gameRotationMax 90, fractions
				// 0, 0.5 and 1 give 45, 0 and -45.
				currentRot = sliderArrow.localPosition.x / sizeX;
				currentRot *= currentFurniture.gameRotationMax;
				currentRot -= currentFurniture.gameRotationMax / 2;
				currentRot *= -1;

				if(!sliding)
				{
					Button button = sliderArrow.GetComponent<Button>();

					if(button != null)
					{
						button.TouchPress();
						sliding = true;
					}
				}

				sliderSwatchArrow.rotation = Quaternion.Euler(0f, 0f, currentRot * -1);
				
				zone.selectedFurniture.rotation = Quaternion.Euler(0f, currentRot, 0f);
				
				// Both velocities are zeroed so the rigidbody does not keep turning or moving the
				// furniture after the rotation is set.
				zone.selectedFurniture.rigidbody.velocity = Vector3.zero;
				zone.selectedFurniture.rigidbody.angularVelocity = Vector3.zero;
				
				Furniture furn = zone.selectedFurniture.GetComponent<Furniture>();
				furn.gameRotation = currentRot;
			}
		}
		catch(System.Exception e)
		{
			// Any exception is passed to DebugManager instead of propagating. That includes a null
			// zone when InitSliderOnSelect has not run.
			DebugManager.instance.handleClientSilentlyException(e, this);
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
		
		currentFurniture = Zone.instance.selectedFurniture.GetComponent<Furniture>();

		currentRot = currentFurniture.gameRotation;
		
		currentFurniture.transform.rotation = Quaternion.Euler(0f, currentRot, 0f);
		
		sliderSwatchArrow.rotation = Quaternion.Euler(0f, 0f, currentRot * -1);
		
		// Inverse of TouchDrag's mapping: rotation 45 with max 90 gives (-45 + 45) / 90 = 0, the
		// left end.
		float tempFloat = currentRot;
		
		tempFloat *= -1;
		
		tempFloat += (currentFurniture.gameRotationMax / 2);
				
		tempFloat /= currentFurniture.gameRotationMax;
		
		tempFloat *= sizeX;

		sliderArrow.localPosition = new Vector3(tempFloat, sliderArrow.localPosition.y, sliderArrow.localPosition.z);	
	}
}
