using UnityEngine;

/// <summary>
/// The tutorial guide's speech box; OK closes it.
/// </summary>
public class Popup_Tutorial_Dialog : Popup
{
	public string dialogText = string.Empty;
	public string analyticURI = string.Empty;
	public int wordWrapWidth = 400;
	public exSpriteFont labelDialogText;

	public override void Show()
	{
		base.Show();
		UpdateUI();
		if (!string.IsNullOrEmpty(analyticURI))
		{
			AnalyticsControl.trackEvent(analyticURI);
		}
	}

	public override void UpdateUI()
	{
		if (labelDialogText != null)
		{
			labelDialogText.text = WordWrap.WrapText(dialogText, labelDialogText, wordWrapWidth);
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
