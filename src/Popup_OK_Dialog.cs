/*
 * A one-button dialog with wrapped message text and a configurable button label. Any action is
 * ignored while the OK button object exists but is inactive. Otherwise a Close action runs
 * okReleasedCallBack, and when closeOnOkReleased is set the dialog hides and drops the callback.
 */
using UnityEngine;

public class Popup_OK_Dialog : Popup
{
	public string dialogText;
	public int wordWrapWidth;
	public Button buttonOK;
	public string buttonText;
	
	public exSpriteFont labelDialogText;
	public exSpriteFont buttonLabelText;
	
	public System.Action okReleasedCallBack;
	
	public bool closeOnOkReleased = true;

	public override void Show()
	{
		base.Show();

		UpdateUI();
	}

	public override void Hide()
	{
		base.Hide();
	}

	public override void Exit_Popup()
	{
		// Resets the label so the next showing uses "OK" unless SetButtonText is called again.
		buttonText = "OK";
		
		base.Exit_Popup();
	}

	public override void ButtonRelease(string inAction)
	{
		if (buttonOK != null && buttonOK.gameObject != null && !buttonOK.gameObject.active)
		{
			// Popup isn't closing
			return;
		}
		
		switch (inAction)
		{
			case "Close":
				if (okReleasedCallBack != null)
				{
					okReleasedCallBack.Invoke();
				}
				break;
		}

		if (closeOnOkReleased)
		{
			Hide();
			okReleasedCallBack = null;
		}
	}
	
	public void hideOkButton()
	{
		if (buttonOK != null)
		{
			buttonOK.gameObject.SetActiveRecursively(false);
			// Besides hiding the button, this clears its touch camera.
			buttonOK.touchCam = null;
		}
		
		UpdateUI();
	}
	
	public void showOkButton()
	{
		if (buttonOK != null)
		{
			buttonOK.setVisible(true);
			buttonOK.gameObject.SetActiveRecursively(true);
		}
		
		UpdateUI();
	}
	
	public void SetText(string inText)
	{
		dialogText = inText;
		UpdateUI();
	}
	
	public void SetButtonText(string inText)
	{
		if (inText == null)
		{
			// There should always be a button text! For all dialogs. Why are you not setting it?
			Debug.LogError("*** Why are you not setting text for this button? You cray cray?");
			return;
		}
		
		buttonText = inText;
		UpdateUI();
	}

	public override void UpdateUI()
	{
		if (dialogText != string.Empty)
		{
			labelDialogText.text = WordWrap.WrapText(dialogText, labelDialogText, wordWrapWidth);
			gameObject.GetComponent<ResizeToLabel>().UpdateSize();
		}
		
		// The button label is written only when the text is non-empty and the label exists.
		if (buttonText != string.Empty
		 && buttonLabelText != null
		)
		{
			buttonLabelText.text = buttonText;
		}
	}
}
