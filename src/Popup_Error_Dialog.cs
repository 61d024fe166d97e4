/*
 * Error popup that wraps dialogText into its label at width 1800 each time Show runs.
 */
using UnityEngine;

public class Popup_Error_Dialog : Popup 
{	
	public string dialogText;
	public exSpriteFont labelDialogText;
		
	public override void Start()
	{
		base.Start();
	}
	
	public override void Show() 
	{
		base.Show();
		
		UpdateUI();
	}
	
	public override void UpdateUI()
	{		
		labelDialogText.text = WordWrap.WrapText(dialogText, labelDialogText, 1800);
	}
}
