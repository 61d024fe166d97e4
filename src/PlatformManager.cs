/*
 * Detects the running device and derives a quality level and a reference UI resolution from it,
 * exposed as a scene singleton. InitFromSingleton sets the platform to Android and matches the
 * device model and graphics device name against androidDeviceList to pick a device type and its
 * settings entry. It then records the SystemInfo strings and calls SetQualityLevel and
 * SetResolution. Both of those switch on platformType and read the state set earlier, so the
 * settings entry must be resolved before they run. WorldToHUDPoint maps world positions from the
 * Underground camera into the HUD camera's space.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Platform manager.
/// </summary>
public class PlatformManager : MonoSingletonNoCreate<PlatformManager>
{
	/// <summary>
	/// Filled from SystemInfo during initialisation and kept out of serialization, so the runtime
	/// values are not saved with the scene.
	/// </summary>
	[System.NonSerialized]
	public string deviceModel;
	[System.NonSerialized]
	public string processorType;
	[System.NonSerialized]
	public string operatingSystem;
	
	/// <summary>
	/// Serialized and never assigned in this class, so the value set in the inspector drives the
	/// iOS quality and resolution branches.
	/// </summary>
	public iPhoneGeneration currentIOSDevice;
	public PlatformAndroidDeviceType currentAndroidDevice;
	[System.NonSerialized]
	public PlatformAndroidDeviceSettings currentAndroidDeviceSettings;
	public bool isRetina;
	public bool isTablet;
	public PlatformType platformType;
	/// <summary>
	/// Searched in order by GetCurrentAndroidDevice. An entry with an empty deviceModel and an
	/// empty graphicsDeviceName matches any device, so it shadows every entry after it.
	/// </summary>
	public List<PlatformAndroidDeviceSettings> androidDeviceList = new List<PlatformAndroidDeviceSettings>();
	///---------------------------------
	[System.NonSerialized]
	public Vector2 resolution = new Vector2(1024.0f, 768.0f);
	///---------------------------------	
	public PlatformQualityLevel qualityLevel = PlatformQualityLevel.Low;

	/// <summary>
	/// Order matters here: the device type must be found before its settings, and both
	/// SetQualityLevel and SetResolution read currentAndroidDeviceSettings.
	/// </summary>
	public override void InitFromSingleton()
	{
		platformType = PlatformType.Android;
		currentAndroidDevice = GetCurrentAndroidDevice();
		DLog("Found android device type " + currentAndroidDevice.ToString(), null);
		currentAndroidDeviceSettings = GetSettingsForAndroidDeviceType(currentAndroidDevice);

		deviceModel = SystemInfo.deviceModel;
		operatingSystem = SystemInfo.operatingSystem;
		processorType = SystemInfo.processorType;
		
		SetQualityLevel();
		SetResolution();
	}

	void SetQualityLevel()
	{
		switch(platformType)
		{
		case PlatformType.iOS:
			SetiOSQualityLevel();
			break;
			
		case PlatformType.Android:
			SetAndroidQualityLevel();
			break;
			
		case PlatformType.Web:
			qualityLevel = PlatformQualityLevel.Ultra;
			break;
		}

		if(Application.isPlaying)
		{
			DLog("Quality Level: " + qualityLevel.ToString() + " Set for Device: " + deviceModel, null);
		}
	}

	/// <summary>
	/// Returns the type of the first list entry whose model and graphics name both match, with an
	/// empty field acting as a wildcard; returns Unknown when nothing matches.
	/// </summary>
	PlatformAndroidDeviceType GetCurrentAndroidDevice()
	{
		deviceModel = SystemInfo.deviceModel;
		string graphicsDeviceName = SystemInfo.graphicsDeviceName;
		PlatformAndroidDeviceType foundType = PlatformAndroidDeviceType.Unknown;

		foreach(PlatformAndroidDeviceSettings settings in androidDeviceList)
		{
			if(string.IsNullOrEmpty(settings.deviceModel) || settings.deviceModel == deviceModel)
			{
				if(string.IsNullOrEmpty(settings.graphicsDeviceName) || settings.graphicsDeviceName == graphicsDeviceName)
				{
					foundType = settings.deviceType;
					break;
				}
			}
		}

		return foundType;
	}

	/// <summary>
	/// Returns the first entry with the given type, which may not be the entry that matched in
	/// GetCurrentAndroidDevice when several entries share a type; returns null for Unknown or when
	/// there is no match.
	/// </summary>
	PlatformAndroidDeviceSettings GetSettingsForAndroidDeviceType(PlatformAndroidDeviceType inDeviceType)
	{
		if(inDeviceType == PlatformAndroidDeviceType.Unknown)
		{
			return null;
		}

		foreach(PlatformAndroidDeviceSettings settings in androidDeviceList)
		{
			if(settings.deviceType == inDeviceType)
			{
				return settings;
			}
		}

		DLog("Unable to find device settings for android device type " + inDeviceType.ToString(), null);
		return null;
	}
	
	void SetAndroidQualityLevel()
	{
		// Low is the fallback when no settings entry was found.
		qualityLevel = PlatformQualityLevel.Low;

		if(currentAndroidDeviceSettings != null)
		{
			qualityLevel = currentAndroidDeviceSettings.qualityLevel;
		}
	}
	
	void SetiOSQualityLevel()
	{
		// An unknown device with a 960-pixel-wide screen is treated as low end; any other unknown
		// or unlisted device falls through to High.
		if(currentIOSDevice == iPhoneGeneration.iPhone || currentIOSDevice == iPhoneGeneration.iPhone3G || currentIOSDevice == iPhoneGeneration.iPhone3GS ||
		   currentIOSDevice == iPhoneGeneration.iPodTouch1Gen || currentIOSDevice == iPhoneGeneration.iPodTouch2Gen || currentIOSDevice == iPhoneGeneration.iPodTouch3Gen || currentIOSDevice == iPhoneGeneration.iPodTouch4Gen ||
		   currentIOSDevice == iPhoneGeneration.iPad1Gen ||
		   (currentIOSDevice == iPhoneGeneration.Unknown && Screen.width == 960))
		{
			this.qualityLevel = PlatformQualityLevel.Low;	
		}
		else if(currentIOSDevice == iPhoneGeneration.iPhone4 || currentIOSDevice == iPhoneGeneration.iPad2Gen || currentIOSDevice == iPhoneGeneration.iPhone4S)
		{
			this.qualityLevel = PlatformQualityLevel.Medium;			
		}
		else if(currentIOSDevice == iPhoneGeneration.iPad3Gen)
		{
			this.qualityLevel = PlatformQualityLevel.High;			
		}
		else if(currentIOSDevice == iPhoneGeneration.iPhone5 || currentIOSDevice == iPhoneGeneration.iPad4Gen)
		{
			this.qualityLevel = PlatformQualityLevel.Ultra;
		}
		else
		{			
			this.qualityLevel = PlatformQualityLevel.High;	
		}	
	}
	
	void SetResolution()
	{
		switch(platformType)
		{
		case PlatformType.iOS:
			SetiOSResolution();
			break;
			
		case PlatformType.Android:
			SetAndroidResolution();
			break;
			
		case PlatformType.Web:
			SetWebResolution();
			break;
		}

		if(Application.isPlaying)
		{
			DLog("Using resolution: " + resolution + " isTablet: " + isTablet + " isRetina: " + isRetina, null);
		}
	}
	
	void SetiOSResolution()
	{
		string inDeviceType = ""+currentIOSDevice;
		
		// Matches on the enum name, so every iPad generation takes the fixed 1024x768 branch.
		if(inDeviceType.StartsWith("iPad"))
		{
			Vector2 actualSize = new Vector2(1024, 768);
			resolution = new Vector2(actualSize.x, actualSize.y);
			isTablet = true;
		}
		else
		{
			Vector2 actualSize = new Vector2(480, 320);
			if(currentIOSDevice == iPhoneGeneration.iPhone3G || currentIOSDevice == iPhoneGeneration.iPhone3GS)
			{
				actualSize = new Vector2(480, 320);
				isRetina = false;
			}
			else if(currentIOSDevice == iPhoneGeneration.iPhone5 || currentIOSDevice == iPhoneGeneration.iPodTouch5Gen)
			{
				actualSize = new Vector2(1136, 640);
				isRetina = true;
			}
			else
			{
				actualSize = new Vector2(960, 640);
				isRetina = true;
			}
			
			resolution = new Vector2(actualSize.x, actualSize.y);
			// Sizes are doubled here and halved again below when isRetina is set. For iPhone3G,
			// 480x320 becomes 960x640 and stays there, while for iPhone5, 1136x640 is doubled and
			// then halved back to 1136x640.
			resolution *= 2;			
			
			isTablet = false;
		}
		
		if(isRetina)
		{
			resolution /= 2;
		}
	}

	/// <summary>
	/// Reads the editor Game view size through reflection on a non-public static method.
	/// Type.GetType returns null when the UnityEditor assembly is not loaded, so this only works
	/// inside the editor.
	/// </summary>
	public static Vector2 GetMainGameViewSize()
	{
		System.Type T = System.Type.GetType("UnityEditor.GameView,UnityEditor");
		System.Reflection.MethodInfo GetMainGameView = T.GetMethod("GetSizeOfMainGameView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static );
		System.Object Res = GetMainGameView.Invoke(null,null);

		return (Vector2)Res;
	}
	
	void SetAndroidResolution()
	{
		resolution = new Vector2(Screen.width, Screen.height);

		isTablet = false;

		// A matched settings entry decides isTablet and leaves isRetina untouched; otherwise both
		// values come from the Android DisplayMetrics through JNI calls.
		if(currentAndroidDeviceSettings != null)
		{
			isTablet = currentAndroidDeviceSettings.isTablet;
		}
		else
		{
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaClass dm = new AndroidJavaClass("android.util.DisplayMetrics");
			AndroidJavaObject dmi = new AndroidJavaObject("android.util.DisplayMetrics");
			
			AndroidJavaObject currActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject wm = currActivity.Call<AndroidJavaObject>("getWindowManager");
			AndroidJavaObject disp = wm.Call<AndroidJavaObject>("getDefaultDisplay");
			
			disp.Call("getMetrics", dmi);
			
			float density = dmi.Get<float>("density");
			int densityDPI = dmi.Get<int>("densityDpi");
			int disp_height = dmi.Get<int>("heightPixels");
			int disp_width = dmi.Get<int>("widthPixels");
			
			float scaledDensity = dmi.Get<float>("scaledDensity");
			float v_ppix = dmi.Get<float>("xdpi");
			float h_ppix = dmi.Get<float>("ydpi");
			
			float v_inches = disp_width / v_ppix;
			float h_inches = disp_height / h_ppix;
			// Computes the diagonal in inches from pixel counts and per-axis dpi. For example,
			// 1280/320 = 4 and 800/320 = 2.5 give sqrt(16 + 6.25) ≈ 4.72, which is below the 6.5
			// tablet threshold.
			float screenInches = v_inches * v_inches + h_inches * h_inches;
			screenInches = Mathf.Sqrt(screenInches);
			
			isTablet = screenInches >= 6.5f;
			isRetina = density >= 1.5f;
			
			DLog("Screen Size: "+screenInches+" Density: "+density, null);
		}
		
		// Scales so the height becomes 768, then takes 80 percent: a 1280x720 screen becomes about
		// 1365x768, then about 1092x614.
		resolution *= 768.0f / resolution.y;	// size the UI to match, assuming 4:3 is what we are doing ('cos we are)
		
		resolution *= 0.8f;
	}
	
	void SetWebResolution()
	{
		resolution = new Vector2(Screen.width, Screen.height);

		// Web always reports a tablet and uses the raw screen size with no scaling.
		isTablet = true;
	}


	/// converts world space coordinate to screen space coordinate in Pixels relative to the top left of the game
	/// 
	public Vector2 WorldToHUDPoint( Vector3 inWorldPoint, Vector2 inPixelOffset = default(Vector2))
	{
		// With no Underground camera, the method returns the zero vector.
		Camera cam = MonoSingletonNoCreate<Camera_Underground>.instance.cam;
		
		if(cam == null)
		{
			return Vector3.zero;
		}
		
		// Assigning to Vector2 drops the depth, so the HUD camera unprojects at depth zero, and
		// the returned Vector2 drops that z again. The result is in HUD camera world units, not
		// pixels.
		Vector2 screenspaceVec = cam.WorldToScreenPoint(inWorldPoint);
		screenspaceVec = screenspaceVec + inPixelOffset;
		
		// convert the screen space coordinate from the perspective of the Underground camera to 
		Vector3 worldspaceHudVec = MonoSingletonNoCreate<HUDCamera>.instance.myCam.ScreenToWorldPoint(screenspaceVec);

		return worldspaceHudVec;
	}

#region minspec

	/// <summary>
	/// Always false, so no device is treated as below minimum spec.
	/// </summary>
	public static bool isBelowMinSpec 
	{	
		get{ 
			return false;
		}
	}
#endregion
}
