/*
 * A HUD-layer touch target. On release it hides the whole HUD by setting the HUD camera's culling
 * mask to 0, and the next release restores the saved mask.
 */
using UnityEngine;

public class Button_DebugHideUI : Touchable 
{
	bool inited = false;
	int oldCullingMask;
	
	public void Start()
	{
		if(!inited)
		{
			TouchRegister("HUD");
			inited = true;
		}
	}
	
	public override bool TouchRelease ()
	{
		if(MonoSingletonNoCreate<HUDCamera>.instance.camera.cullingMask != 0)
		{
			oldCullingMask = MonoSingletonNoCreate<HUDCamera>.instance.camera.cullingMask;
			MonoSingletonNoCreate<HUDCamera>.instance.camera.cullingMask = 0;
		}
		else
		{
			MonoSingletonNoCreate<HUDCamera>.instance.camera.cullingMask = oldCullingMask;
		}
		
		return true;
	}
}
