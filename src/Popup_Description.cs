/*
 * Shows a description popup with word-wrapped text, an optional title and a hide button that can
 * be turned off. SetText replaces the text and refreshes at once. Exit_Popup sets showHideButton
 * back to true, so turning the button off lasts only for the current showing.
 */
using UnityEngine;
using System;

public class Popup_Description : Popup 
{	
	public string dialogText;
	public string titleText;
	public int wordWrapWidth;
	public GameObject hideButton;
	public exSpriteFont labelDialogText;
	public bool showHideButton = true;
	
	public override void Start()
	{
		base.Start();
	}
	
	public override void Show() 
	{
		base.Show();
		
		UpdateUI();
	}
	
	public override void ButtonRelease(string inAction)
	{
		base.ButtonRelease(inAction);
	}
		
	public void SetText(string inText)
	{		
		dialogText = inText;
		
		UpdateUI();
	}
	
	public override void UpdateUI()
	{
		if(showHideButton == false)
		{
			hideButton.SetActiveRecursively(false);
		}
		else
		{
			hideButton.SetActiveRecursively(true);
		}
		
		// Empty text is skipped, so the label and size keep their previous values; a null
		// dialogText is not String.Empty and still reaches WrapText.
		if(dialogText != String.Empty)
		{
			labelDialogText.text = WordWrap.WrapText(dialogText, labelDialogText, wordWrapWidth);
			// Resizing follows wrapping so the popup fits the new label.
			gameObject.GetComponent<ResizeToLabel>().UpdateSize();
		}
		
		if(titleText != String.Empty)
		{
			titleLabel.text = titleText;
		}
	}
	
	public override void Exit_Popup()
	{
		showHideButton = true;;
		
		base.Exit_Popup();
	}
}
