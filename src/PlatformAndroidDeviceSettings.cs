/*
 * Serializable entry matching an Android model and graphics device to type, tablet flag and
 * quality.
 */
using UnityEngine;

[System.Serializable]
public class PlatformAndroidDeviceSettings
{
	public string deviceModel = string.Empty;
	public string graphicsDeviceName = string.Empty;
	public PlatformAndroidDeviceType deviceType;
	public bool isTablet = false;
	
	public PlatformQualityLevel qualityLevel;
}
