/*
 * A dialog that copies dialogText into its label whenever it is shown, so dialogText must be set
 * before Show.
 */
using UnityEngine;

public class Popup_NoMoney_Dialog : Popup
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

	public override void ButtonRelease(string inAction)
	{
		base.ButtonRelease(inAction);
	}
	
	public override void UpdateUI()
	{
		labelDialogText.text = dialogText;
	}
}
