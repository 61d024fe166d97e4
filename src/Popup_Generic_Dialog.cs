/*
 * Shows a text dialog: each Show copies dialogText into its label and toggles the hide button by
 * showHideButton, so both fields must be set before Show.
 */
using UnityEngine;

public class Popup_Generic_Dialog : Popup {
	
	public GameObject hideButton;
	
	public string dialogText;
	public exSpriteFont labelDialogText;
	
	public bool showHideButton = true;
	
	public override void Start ()
	{
		base.Start ();
	}
	
	public override void Show()
	{
		base.Show();
		
		UpdateUI();
	}

	public override void UpdateUI()
	{
		if( showHideButton == false)
		{
			hideButton.SetActiveRecursively(false);
		}
		else
		{
			hideButton.SetActiveRecursively(true);
		}

		labelDialogText.text = dialogText;
	}
	
}
