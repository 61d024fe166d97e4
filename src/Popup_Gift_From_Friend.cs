/*
 * Friend-gift popup whose Start calls Show before base.Start, so it displays as soon as it starts.
 * UpdateUI shows the star or the gem icon per isStars, wraps dialogText to a width of 500 and then
 * resizes the popup to the label.
 */
using UnityEngine;

public class Popup_Gift_From_Friend : Popup {
	
	public exSprite iconUserImage;
	
	public exSpriteFont labelDialogText;
	
	public GameObject iconStar;
	public GameObject iconGem;
	
	public string dialogText = string.Empty;
	
	public bool isStars = true;
	
	public override void Start ()
	{
		Show();
		base.Start ();
	}
	
	public override void Show()
	{
		base.Show();

		UpdateUI();	
	}
	
	public override void ButtonRelease( string inAction )
	{
		base.ButtonRelease(inAction);
	}
	
	public override void UpdateUI()
	{
		if(isStars)
		{
			iconStar.SetActive(true);
			iconGem.SetActive(false);
		}
		else
		{
			iconStar.SetActive(false);
			iconGem.SetActive(true);
		}
		
		labelDialogText.text = WordWrap.WrapText(dialogText, labelDialogText, 500);
		
		// Needs a ResizeToLabel on the same GameObject; it runs after the text is set so the size
		// matches the wrapped text.
		gameObject.GetComponent< ResizeToLabel >().UpdateSize();
	}
}
