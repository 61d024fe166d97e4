/*
 * Connects the Tapjoy plugin at start-up and logs whether the connection succeeded. Awake
 * subscribes the two handlers to the plugin's connect events, and OnDisable removes them. Start
 * enables plugin logging and sends the connect request, with an extra option dictionary on iPhone.
 * Other platforms get no connect request.
 */
using System.Collections.Generic;
using UnityEngine;

public class TapjoyControl : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
       // Attaches the thread to the Java VM so plugin calls through JNI can run on Android.
       if (Application.platform == RuntimePlatform.Android)
       		AndroidJNI.AttachCurrentThread();
  		// Log socket connection information.
  		
		TapjoyPlugin.EnableLogging(true);
  		// Connect to Tapjoy
		if(Application.platform == RuntimePlatform.Android)
		{
  			TapjoyPlugin.RequestTapjoyConnect("YOUR_TAPJOY_APP_ID", "YOUR_TAPJOY_SECRET_KEY");
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			DLog("Requesting login");
			Dictionary<string, string> tapjoyId = new Dictionary<string, string>();
			tapjoyId.Add("TJC_OPTION_COLLECT_MAC_ADDRESS", "1");
			TapjoyPlugin.RequestTapjoyConnect("YOUR_TAPJOY_APP_ID", "YOUR_TAPJOY_SECRET_KEY", tapjoyId);
		}
    }
	
	void Awake()
	{
		// Subscribing in Awake, before Start sends the request, means the result event is not
		// missed.
		TapjoyPlugin.connectCallSucceeded += HandleTapjoyConnectSuccess;
		TapjoyPlugin.connectCallFailed += HandleTapjoyConnectFailed;
	}
	
	void OnDisable()
	{
		TapjoyPlugin.connectCallSucceeded -= HandleTapjoyConnectSuccess;
		TapjoyPlugin.connectCallFailed -= HandleTapjoyConnectFailed;
	}
	
	public void HandleTapjoyConnectSuccess ()
	{
		DLog("Connected");
	}
	
	public void HandleTapjoyConnectFailed ()
	{
		DLog("Connect Failure");
	}
}
