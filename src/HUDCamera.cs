/*
 * Sets up the HUD camera: it picks which layers the camera draws in splash, normal and bunny-card
 * modes, and sizes and places it from the platform resolution.
 */
using System;
using UnityEngine;

//  Used to setup the HUD Camera
[System.Serializable]
public class HUDCamera : MonoSingletonNoCreate<HUDCamera> 
{
	public Camera myCam;
	
	private void Awake() 
	{
		SetLayerMode(HUDCameraLayerMode.Splash);
	}
	
	public void SetLayerMode(HUDCameraLayerMode inLayerMode)
	{
		switch(inLayerMode)
		{
			case HUDCameraLayerMode.Splash:
				// Each mode replaces the whole culling mask, so only the named layers are drawn.
				myCam.cullingMask = 1 << LayerMask.NameToLayer("HUDSplash");
				break;				
			case HUDCameraLayerMode.Normal:
				myCam.cullingMask = (1 << LayerMask.NameToLayer("HUD")) | (1 << LayerMask.NameToLayer("HUDHideInViewport"))
					 | (1 << LayerMask.NameToLayer("DenVisit"));
				break;
			
			case HUDCameraLayerMode.BunnyCard:
				myCam.cullingMask = (1 << LayerMask.NameToLayer("HUD")) | (1 << LayerMask.NameToLayer("DenVisit"));
				break;
		}
	}
	
	public override void InitFromSingleton()
	{	
		// clear the depths					
		UpdateRes();
		
		myCam.clearFlags = CameraClearFlags.Depth;
	}
	
	public void UpdateRes()
	{
		SetRes(MonoSingletonNoCreate<PlatformManager>.instance.resolution);
	}
	
	/// <summary>
	/// The orthographic size is half the screen height, so one world unit equals one pixel. The
	/// view covers a rectangle starting at x 1000, y 0; for example, 1024x768 gives size 384 with
	/// the camera at (1512, 384).
	/// </summary>
	public void SetRes(Vector2 inRes)
	{		
		myCam.orthographicSize = inRes.y / 2;
		myCam.transform.position = new Vector3(1000 + inRes.x / 2, inRes.y / 2, myCam.transform.position.z);
	}
}
