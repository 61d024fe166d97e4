using UnityEngine;

/// <summary>
/// The tutorial guide's speech box without a button; the tutorial hides it.
/// </summary>
public class Popup_Tutorial_Dialog_No_Ok : Popup
{
	public string dialogText = string.Empty;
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
		}
	}
}
