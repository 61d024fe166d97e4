using UnityEngine;

/// <summary>
/// A question with Yes and No. The answer goes to the popup's own subscribers as "Yes" or "No"
/// and to yesNoResponder as "Yes" or "No" followed by yesNoOption; either answer closes it.
/// </summary>
public class Popup_YesNo_Dialog : Popup
{
	public string dialogText = string.Empty;
	public string yesNoOption = string.Empty;
	public IButtonResponder yesNoResponder;
	public int wordWrapWidth = 400;
	public exSpriteFont labelDialogText;

	public override void Show()
	{
		base.Show();
		UpdateUI();
	}

	public override void UpdateUI()
	{
		if (labelDialogText != null)
		{
			labelDialogText.text = WordWrap.WrapText(dialogText, labelDialogText, wordWrapWidth);
			ResizeToLabel resize = GetComponent<ResizeToLabel>();
			if (resize != null)
			{
				resize.UpdateSize();
			}
		}
	}

	public override void ButtonRelease(string inAction)
	{
		if (inAction == "Yes" || inAction == "No")
		{
			IButtonResponder responder = yesNoResponder;
			string option = yesNoOption;
			yesNoResponder = null;
			yesNoOption = string.Empty;
			base.ButtonRelease(inAction);
			Hide();
			if (responder != null)
			{
				responder.ButtonRelease(inAction + option);
			}
			return;
		}
		base.ButtonRelease(inAction);
	}
}
