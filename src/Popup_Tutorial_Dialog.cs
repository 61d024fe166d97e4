using UnityEngine;

/// <summary>
/// The tutorial guide's speech box; OK closes it.
/// </summary>
public class Popup_Tutorial_Dialog : Popup_Tutorial_Dialog_No_Ok
{
	public string analyticURI = string.Empty;

	public override void Show()
	{
		base.Show();
		if (!string.IsNullOrEmpty(analyticURI))
		{
			AnalyticsControl.trackEvent(analyticURI);
		}
	}

	public override void ButtonRelease(string inAction)
	{
		base.ButtonRelease(inAction);
		if (inAction == "OK" || inAction == "Close")
		{
			Hide();
		}
	}
}
