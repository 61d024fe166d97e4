/*
 * Drifts its object upward at 0.5 units per second with a sideways sine wobble. After two seconds
 * it fades the material tint alpha at 2 per second and destroys the object once alpha reaches
 * zero.
 */
using UnityEngine;

public class FloatingText : MonoBehaviour 
{
	public exSpriteFont spriteFont;
	
	private float floatSpeed = 0.5f;
	
	private float cSinAngle = 0f;
	/// <summary>
	/// The integer division gives 6 degrees, added per frame rather than per second, so one wobble
	/// cycle takes 60 frames.
	/// </summary>
	private float sinSpeed = 360 / 60;
	private float sinWidth = 0.3f;
	
	private float alpha = 1f;
	private float fadeOutTimer = 2.0f;
	
	private void Update()
	{
		if (fadeOutTimer <= 0)
		{
			if (alpha <= 0f)
			{
				Destroy(this.gameObject);
				return;
			}
			
			alpha -= 2 * Time.deltaTime;
			renderer.material.SetColor("_ColorTint", new Color(1,1,1,alpha));
		}
		else
		{
			fadeOutTimer -= Time.deltaTime;
		}
		
		cSinAngle += (sinSpeed);
            
        if (cSinAngle > 360)
        {
            cSinAngle -= 360;
        }
		
		transform.position = new Vector3(transform.position.x + (-sinWidth/2 * Mathf.Sin(cSinAngle*Mathf.Deg2Rad) * Time.deltaTime),
											transform.position.y + (floatSpeed * Time.deltaTime),
											transform.position.z);
	}
}
