/*
 * Shows either the energy-gain or the energy-lose child over a followed world transform and tracks
 * that transform each frame in HUD space. Each Show method activates this object with exactly one
 * of the two children and registers TTUpdate with IntervalControl; Hide deactivates the object and
 * removes that callback.
 */
using System;
using UnityEngine;

public class EnergyIconFollow : MonoBehaviour 
{
	public Transform followTransform;
	public GameObject energyGain;
	public GameObject energyLose;
	
	public Vector3 offset;
	
	public void ShowEnergyGain()
	{
		gameObject.SetActiveRecursively(true);
		energyGain.SetActiveRecursively(true);
		energyLose.SetActiveRecursively(false);
		
		IntervalControl.registerFrameCallBack(new Action<float>(TTUpdate), 1, true);
	}
	
	public void ShowEnergyLose()
	{
		gameObject.SetActiveRecursively(true);
		energyLose.SetActiveRecursively(true);
		energyGain.SetActiveRecursively(false);
		IntervalControl.registerFrameCallBack(new Action<float>(TTUpdate), 1, true);
	}
	
	public void Hide()
	{
		gameObject.SetActiveRecursively(false);
		IntervalControl.removeFrameCallBack(new Action<float>(TTUpdate));
	}
	
	private void TTUpdate(float deltaTime)
	{
		// While the target or either camera is missing, positioning is skipped and the icon stays
		// where it was.
		if (followTransform == null || MonoSingletonNoCreate<HUDCamera>.instance.camera == null || 
			MonoSingletonNoCreate<Camera_Underground>.instance.cam == null)
		{
			return;
		}
		
		transform.position = MonoSingletonNoCreate<PlatformManager>.instance.WorldToHUDPoint(followTransform.position, offset);
	}
}
