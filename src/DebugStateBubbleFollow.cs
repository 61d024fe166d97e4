/*
 * Shows the current state name of the SimpleStateMachine on a followed transform and keeps the
 * label positioned over that transform in HUD space. Show activates the object and registers
 * TTUpdate as a per-frame callback with IntervalControl; Hide removes the callback and deactivates
 * the object.
 */
using System;
using UnityEngine;

public class DebugStateBubbleFollow : MonoBehaviour 
{
	public Transform followTransform;
	
	public Vector3 offset;
	
	public float hideTimer;
	public float hideTime = 2;
	
	public exSpriteFont labelState;
	
	public void Show()
	{
		gameObject.SetActiveRecursively(true);
		hideTimer = hideTime;
		
		IntervalControl.registerFrameCallBack(new Action<float>(TTUpdate), 1, true);
	}
	
	public void Hide()
	{
		IntervalControl.removeFrameCallBack(new Action<float>(TTUpdate));
		gameObject.SetActiveRecursively(false);
	}
	
	private void TTUpdate(float deltaTime)
	{
		if (followTransform == null || MonoSingletonNoCreate<HUDCamera>.instance.camera == null || 
			MonoSingletonNoCreate<Camera_Underground>.instance.cam == null)
		{
			return;
		}
		
		// The state machine is looked up each frame. A null current state shows NULL and skips
		// repositioning.
		SimpleStateMachine stateMachine = followTransform.GetComponent<SimpleStateMachine>();		
		if (stateMachine.currentState == null)
		{
			labelState.text = "NULL";
			return;
		}
		else
		{
			labelState.text = stateMachine.currentState.name;
		}	
		
		transform.position = MonoSingletonNoCreate<PlatformManager>.instance.WorldToHUDPoint(followTransform.position, offset);
	}
}
