/*
 * On Start, sizes the splash camera so its orthographic view matches the platform resolution when
 * both the camera and the platform manager exist.
 */
using UnityEngine;

public class SplashCameraControl : MonoSingleton<SplashCameraControl>
{
	public GameObject splashCamera;
	

	void Start ()
	{
		// Orthographic size is half the view height, so resolution y 768 gives 384: one world unit
		// per pixel.
		if (MonoSingletonNoCreate<PlatformManager>.instance != null && splashCamera != null)
		{
			//adjust ortho camera size post resolution check
			splashCamera.GetComponent<Camera>().orthographicSize = MonoSingletonNoCreate<PlatformManager>.instance.resolution.y / 2.0f; 
		}
	}
}
