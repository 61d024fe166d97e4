/*
 * Shows a web page inside the area of the popup's box collider. Show needs type to be set; it
 * builds the URL, creates a WebViewObject, loads the page, sets margins so the view covers the
 * collider's screen rectangle and injects a click listener. Close fires closeCallback once.
 * Exit_Popup, also called from OnDestroy, resets type and destroys the web view object.
 */
using UnityEngine;

public class Popup_HTML : Popup {

	public System.Action closeCallback;
	public HTML_Popup_Type type = HTML_Popup_Type.None;
	private string _url = string.Empty;
	
	private WebViewObject _webViewObject;
	
	public override void Show()
	{
		// Outside the prod environment, the feedback URL is logged whatever the type.
		if( ConfControl.environment != "prod" )
		{
			Debug.Log("URL=: " + ConfControl.FeedbackURL + 
				"?username=" + WWW.EscapeURL( UserControl.saveAliasOfCurrentPlayer ) + 
				"&bvId=" + WWW.EscapeURL( UserControl.bvIdOfCurrentPlayer ) +				
				"&socialNetwork=" + WWW.EscapeURL( UserControl.socialAccountTypeOfCurrentPlayer ) +
				"&socialIdentifier=" + WWW.EscapeURL( UserControl.socialIdOfCurrentPlayer ) +
				"&deviceID=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier) +
				"&os=" + WWW.EscapeURL(SystemInfo.operatingSystem) +
				"&model=" + WWW.EscapeURL(SystemInfo.deviceModel) +
				"&version=" + WWW.EscapeURL( ConfControl.appVersion ) +
				"&language=" + WWW.EscapeURL( Application.systemLanguage.ToString() ) +
				"&ts=" + WWW.EscapeURL(EpochUtils.getNowUTCSeconds().ToString() ) );
		}

		// Exit_Popup resets type to None, so it must be set again before every Show.
		if( type == HTML_Popup_Type.None )
		{
			Debug.LogError( "*** You must set the popup type variable before calling show!" );
			return;
		}
		base.Show();
		
		// The cast requires the popup's collider to be a BoxCollider.
		BoxCollider boxCollider = (BoxCollider)collider;
        Vector3[] vertices = new Vector3[8];
        Vector3 center = boxCollider.center;
        Vector3 extents = boxCollider.extents;
        // Bits of i pick the sign per axis (bit 0 x, bit 1 y, bit 2 z): i=3 is (-x,-y,+z) and i=4
        // is (+x,+y,-z). Each corner goes local to world, then to HUD screen space.
        for (int i = 0; i < 8; ++i) {
            Vector3 v = extents; // avoid gc allocation for Vector3
            v.Scale(new Vector3(
						((i & 1) == 0) ? 1 : -1, (
						(i & 2) == 0) ? 1 : -1, 
						((i & 4) == 0) ? 1 : -1)
					);

            Vector3 v2 = center + v;
            vertices[i] = transform.TransformPoint(v2); // local -> world

			
			vertices[i] = MonoSingletonNoCreate<HUDCamera>.instance.camera.WorldToScreenPoint (vertices[i]);
        }
		
		setupPopupForType( type );
		
		// A new GameObject is created on each Show; Exit_Popup destroys it.
		_webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
        _webViewObject.Init(CallBackEvent);
        _webViewObject.LoadURL(_url);
	
		// Horizontal margins come from corner 3's screen x and the gap from corner 4's x to the
		// screen edge: on a 1024-wide screen with corners at 112 and 912, both margins are 112.
		int left = (int)vertices[3].x;
        int right = Screen.width - (int)vertices[4].x;
		int bottom = Screen.height - (int)vertices[4].y;
        int top = (int)vertices[3].y;

       _webViewObject.SetMargins(left, bottom, right, top);

        _webViewObject.SetVisibility(true);
		
		// After load, page clicks call Unity.call('clicked'). Init routed messages to
		// CallBackEvent, which only logs them.
		_webViewObject.EvaluateJS("window.addEventListener('load', function() {" +
			"\twindow.addEventListener('click', function() {" +
			"\t\tUnity.call('clicked');" +
			"\t}, false);" +
			"}, false);");

		UpdateUI();
	}
	
	void CallBackEvent(string message)
	{
		Debug.Log(string.Format("#Max: CallFromJS[{0}]", message));
	}
	
	public override void ButtonRelease( string inAction )
	{
		switch( inAction )
		{
			case ("Close"):
				// Cleared after firing, so one assignment runs at most once.
				if (closeCallback != null)
				{
					closeCallback();
					closeCallback = null;
				}
			 	break;
		}
		
		base.ButtonRelease( inAction );
	}
	
	public override void UpdateUI()
	{
	
	}
	
	public override void Exit_Popup()
	{
		type = HTML_Popup_Type.None;
		if (_webViewObject != null)
		{
			Destroy(_webViewObject.gameObject);
		}
		base.Exit_Popup();
	}
	
	/// <summary>
	/// Ensures the web view object is destroyed together with the popup.
	/// </summary>
	void OnDestroy()
	{
		Exit_Popup();
	}

	public string GetUrl()
	{
		return _url;
	}

	public void setupPopupForType( HTML_Popup_Type type )
	{
		switch( type ) 
		{
			case HTML_Popup_Type.Newspaper:
				_url = 	ConfControl.NewsURL +
					"?version=" + WWW.EscapeURL( ConfControl.appVersion ) + 
					"&device=" + WWW.EscapeURL( SystemInfo.deviceModel ) +
					"&language=" + WWW.EscapeURL( Application.systemLanguage.ToString() );
				titleLabel.text = "Tunnel Town News";
				break;
			case HTML_Popup_Type.Feedback:
				
				_url = 	ConfControl.FeedbackURL + 
					"?username=" + WWW.EscapeURL( UserControl.saveAliasOfCurrentPlayer ) + 
					"&bvId=" + WWW.EscapeURL( UserControl.bvIdOfCurrentPlayer ) + 
					"&socialNetwork=" + WWW.EscapeURL( UserControl.socialAccountTypeOfCurrentPlayer ) +
					"&socialIdentifier=" + WWW.EscapeURL( UserControl.socialIdOfCurrentPlayer ) +
					"&deviceID=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier) +
					"&os=" + WWW.EscapeURL(SystemInfo.operatingSystem) +
					"&model=" + WWW.EscapeURL(SystemInfo.deviceModel) +
					"&version=" + WWW.EscapeURL( ConfControl.appVersion ) +
					"&language=" + WWW.EscapeURL( Application.systemLanguage.ToString() ) +
					"&ts=" + WWW.EscapeURL(EpochUtils.getNowUTCSeconds().ToString() );
				titleLabel.text = "Tunnel Town Feedback";
				break;
			default:
				
				_url = 	"http://homepage.example";
				titleLabel.text = "Tunnel Town";
				break;
		}
		
		Debug.LogWarning("url:" + _url);
	}
}
