/*
 * Places an object relative to a screen edge or the centre once the Core scene has finished
 * initialising. It uses PlatformManager's resolution and scales the object by tabletScale or
 * phoneScale.
 */
using UnityEngine;

public class SnapToScreenEdge : MonoBehaviour 
{
	public ScreenAnchorHoriz horizAnchor;
	public ScreenAnchorVert vertAnchor;
	public float x;
	public float y;
	public float phoneX;
	public float phoneY;
	public float tabletScale = 1f;
	public float phoneScale = 1f;
	public bool useScaling = true;
	
	void Start()
	{
		StartWhenSceneInitFinished(TTScene.Core);
	}
	public override void DelayedStart()
	{
		UpdatePos();
	}
	
	public void UpdatePos()
	{
		// On phones the x and y offsets are multiplied by phoneScale.
		float tempX = PlatformManager.instance.isTablet ? x : x * phoneScale;
		float tempY = PlatformManager.instance.isTablet ? y : y * phoneScale;
			
		Vector2 hudHalfScreen = new Vector2(PlatformManager.instance.resolution.x, PlatformManager.instance.resolution.y);
		
		float newX = transform.position.x;
		float newY = transform.position.y;
		
		switch(horizAnchor)
		{
			case ScreenAnchorHoriz.CENTER:
				newX = tempX + hudHalfScreen.x / 2;
			break;
			
			case ScreenAnchorHoriz.LEFT:
				newX = tempX;
			break;
			
			case ScreenAnchorHoriz.RIGHT:
				newX = tempX + hudHalfScreen.x;
			break;
		}
		
		switch(vertAnchor)
		{
			case ScreenAnchorVert.CENTER:
				newY = tempY + hudHalfScreen.y / 2;
			break;
			
			case ScreenAnchorVert.BOTTOM:
				// BOTTOM and TOP subtract y, so positive y moves away from that edge, while CENTER
				// adds it.
				newY = 0 - tempY;
			break;
			
			case ScreenAnchorVert.TOP:
				newY = hudHalfScreen.y - tempY;
			break;
		}
		
		// Example: resolution width 1024, RIGHT anchor, tablet, x -50 give newX 974 and world x
		// 1974 after the fixed 1000 shift.
		transform.position = new Vector3(1000 + newX, newY, transform.position.z);
		transform.localScale = new Vector3(PlatformManager.instance.isTablet ? tabletScale : phoneScale, PlatformManager.instance.isTablet ? tabletScale : phoneScale, transform.localScale.z);
	}
}
