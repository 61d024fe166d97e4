/*
 * Shows a captured screenshot and lets the player save it to the gallery or post it to Facebook. A
 * star reward badge appears when the server reports that an award is available. Show grabs the
 * texture, enables both buttons, clears the reward flag and asks NetworkControl for the award
 * status. ScreenShotAwardStatusReturn then sets the flag and refreshes the badge. Exit_Popup
 * destroys the texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Popup_Screenshot : Popup
{
	public GameObject quadIcon;
	public Texture2D texScreenshot;
	public GameObject iconStar;
	public exSpriteFont labelStarCount;
	public Button saveToDisk;
	public Button postToFacebook;
	public bool canGetAwardForPostingToFB;
	
	public override void Show()
	{
		AudioManager.PlaySound("ajj_cameraFlash");
		texScreenshot = ScreenshotManager.GetTexture();
		quadIcon.renderer.material.mainTexture = texScreenshot;
		base.Show();
		saveToDisk.Enable(true);
		postToFacebook.Enable(true);
		canGetAwardForPostingToFB = false;
		MonoSingletonNoCreate<NetworkControl>.instance.getScreenshotAwardStatus(ScreenShotAwardStatusReturn);
		UpdateUI();
	}
	
	public override void Hide()
	{
		base.Hide();
	}
	
	public override void Exit_Popup()
	{
		if (texScreenshot != null)
		{
			// The texture is destroyed on exit, and the next Show grabs a new one.
			UnityEngine.Object.DestroyImmediate(texScreenshot, true);
			texScreenshot = null;
		}
		base.Exit_Popup();
	}
	
	public override void ButtonRelease(string inAction)
	{
		switch (inAction)
		{
		case "SaveToGallery":
			Debug.Log("Saving screenshot to gallery");
			// The handler is added on every save press. The save button is then disabled, and only
			// the next Show enables it again.
			ScreenshotManager.ScreenshotFinishedSaving += OnSuccessfulGallerySave;
			StartCoroutine(ScreenshotManager.SaveToGallery("Tunnel_Town", "Tunnel_Town", texScreenshot, true));
			saveToDisk.Disable(true);
			break;
		case "ShareOnFacebook":
			Debug.Log("Sharing screenshot on Facebook");
			MonoSingletonNoCreate<FacebookControl>.instance.PostDenScreenshot(texScreenshot);
			break;
		}
		base.ButtonRelease(inAction);
	}
	
	public void OnSuccessfulGallerySave()
	{
		Popup_OK_Dialog popup_OK_Dialog = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("OK_Dialog");
		popup_OK_Dialog.titleLabel.text = "Successfully Saved";
		popup_OK_Dialog.dialogText = "Your screenshot was saved to your device.";
		popup_OK_Dialog.SetButtonText("OK");
		popup_OK_Dialog.isSequential = false;
		popup_OK_Dialog.closeOnOkReleased = true;
		HUDManager.instance.ShowPopup("OK_Dialog");
	}
	
	public void OnSuccessfulPost()
	{
		postToFacebook.Disable(true);
		// An award is requested only while the flag is set. Clearing the flag and refreshing hides
		// the star badge.
		if (canGetAwardForPostingToFB)
		{
			Debug.Log("** POSTED! Try to award stars!");
			MonoSingletonNoCreate<NetworkControl>.instance.getScreenshotAward();
			canGetAwardForPostingToFB = false;
			UpdateUI();
		}
		else
		{
			Debug.Log("** POSTED! Try to award stars!");
		}
	}
	
	public override void UpdateUI()
	{
		if (canGetAwardForPostingToFB)
		{
			GiftDef giftDefWithID = MonoSingleton<QuestData>.instance.GetGiftDefWithID("0x52e6d78500b00000");
			iconStar.SetActive(true);
			labelStarCount.text = giftDefWithID.giveStars.ToString();
		}
		else
		{
			iconStar.SetActive(false);
		}
	}
	
	public void ScreenShotAwardStatusReturn(object dataObj = null, string binary = "")
	{
		Dictionary<string, object> dictionary = (Dictionary<string, object>)dataObj;
		// Stops unless the response has an "s" entry that is true. The entry is cast to bool, and
		// "sABi" must parse as an int.
		if (!dictionary.ContainsKey("s") || !(bool)dictionary["s"])
		{
			Debug.LogError("Failed to get the status of your screen shot awards");
			return;
		}
		// A count below 1 leaves the reward flag false and the badge hidden.
		if (int.Parse(dictionary["sABi"].ToString()) < 1)
		{
			Debug.Log(" SORRY you cannot get an AWARD right now :(  Seconds Until Next Award : " + dictionary["sAsUnA"]);
			return;
		}
		Debug.Log(" Yay you can get an award ... hip hip hoooray");
		canGetAwardForPostingToFB = true;
		UpdateUI();
	}
}
