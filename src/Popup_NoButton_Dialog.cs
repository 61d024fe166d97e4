/*
 * A text-only dialog whose message is word-wrapped to wordWrapWidth, after which the popup is
 * resized to fit. An empty dialogText leaves the previous label as it was, and Hide clears
 * isSplashPopup.
 */
using UnityEngine;

public class Popup_NoButton_Dialog : Popup
{
	public string dialogText;
	public int wordWrapWidth;
	public bool isSplashPopup;
	
	public exSpriteFont labelDialogText;
	
	public System.Action okReleasedCallBack;
	
	public override void Start()
	{
		base.Start();
	}

	public override void Show()
	{
		base.Show();

		UpdateUI();
	}

	public override void Hide()
	{
		base.Hide();
		isSplashPopup = false;
	}
	
	public void SetText(string inText)
	{
		dialogText = inText;
		UpdateUI();
	}

	public override void UpdateUI()
	{
		if (dialogText != string.Empty)
		{
			labelDialogText.text = WordWrap.WrapText(dialogText, labelDialogText, wordWrapWidth);
			gameObject.GetComponent<ResizeToLabel>().UpdateSize();
		}
	}
}
