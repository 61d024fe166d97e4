/*
 * Account popup that shows the player's alias and Facebook link state, with link and unlink
 * buttons and a rename flow using the on-screen keyboard. Each frame, Update copies nameText into
 * the alias label and, while a keyboard is open, filters what is typed. HideKeyboard saves the new
 * alias when the keyboard closes or the popup exits. The bottom text says whether progress is
 * saved online, based on whether a Facebook or Game Center account is linked.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class Popup_Settings_Account : Popup
{
	public bool debugFBLinked;
	public bool debugGCLinked;
	public exSpriteFont labelAccountAlias;
	public exSpriteFont labelFBText;
	public Button buttonFBLink;
	public Button buttonFBUnlink;
	public exSprite spriteFBImage;
	public GameObject iconFBLinked;
	public GameObject iconFBNotLinked;
	public exSpriteFont labelGCText;
	public Button buttonGCLink;
	public Button buttonGCUnlink;
	public exSprite spriteGCImage;
	public GameObject iconGC6Linked;
	public GameObject iconGC7Linked;
	public GameObject iconGC6NotLinked;
	public GameObject iconGC7NotLinked;
	public exSpriteFont labelBottomText;
	
	/// <summary>
	/// Non-null only while a rename keyboard is open. Update returns early when it is null.
	/// </summary>
	private TouchScreenKeyboard myKeyboard;
	/// <summary>
	/// Keyboard text seen at the last filter pass, so Update filters again only after the text
	/// changes.
	/// </summary>
	private string lastKeyboardText = string.Empty;
	private bool keyboardShown;
	/// <summary>
	/// Pending alias. Show seeds it from the saved alias, and Update overwrites it from the
	/// keyboard while typing.
	/// </summary>
	private string nameText = string.Empty;
	
	public override void Start()
	{
		base.Start();
		Show();
	}
	
	public override void Show()
	{
		base.Show();
		nameText = UserControl.saveAliasOfCurrentPlayer;
		UpdateUI();
	}
	
	public override void UpdateUI()
	{
		labelAccountAlias.text = UserControl.saveAliasOfCurrentPlayer;
		UpdateFBUI();
		// A linked account of either kind counts as online saving.
		if (UserControl.isSocialAccountTypeLinked("fb") || UserControl.isSocialAccountTypeLinked("gc"))
		{
			labelBottomText.text = "Your burrow is being saved online!";
		}
		else
		{
			labelBottomText.text = "Your progress is not being saved online! \nConnect to Facebook to enable cloud \nsaving and social features.";
		}
	}
	
	private void UpdateFBUI()
	{
		if (UserControl.isSocialAccountTypeLinked("fb"))
		{
			buttonFBUnlink.gameObject.SetActive(true);
			buttonFBLink.gameObject.SetActive(false);
			labelFBText.text = UserControl.GetSocialAccountAliasByType("fb");
			iconFBLinked.gameObject.SetActive(true);
			iconFBNotLinked.gameObject.SetActive(false);
			spriteFBImage.gameObject.SetActive(true);
			BVModels.SocialAccount socialAccountByType = UserControl.GetSocialAccountByType("fb");
			// The profile image is applied through the GotFacebookProfileImage callback.
			if (socialAccountByType != null)
			{
				MonoSingletonNoCreate<FacebookControl>.instance.GetSocialAccountProfileImage(GotFacebookProfileImage, socialAccountByType.socialId);
			}
		}
		else
		{
			buttonFBUnlink.gameObject.SetActive(false);
			buttonFBLink.gameObject.SetActive(true);
			labelFBText.text = string.Empty;
			iconFBLinked.gameObject.SetActive(false);
			iconFBNotLinked.gameObject.SetActive(true);
			spriteFBImage.gameObject.SetActive(false);
		}
	}
	
	private void GotFacebookProfileImage(Texture2D texture = null)
	{
		// A null texture or a missing sprite leaves the image unchanged.
		if (texture != null && spriteFBImage != null)
		{
			spriteFBImage.gameObject.renderer.material.mainTexture = texture;
		}
	}
	
	private void UpdateGCUI()
	{
		// Chooses between two icon sets. In either link state, exactly one icon of the active pair
		// is shown.
		bool useGC7Icon = MonoSingletonNoCreate<GameCenterControl>.instance.useGC7Icon;
		if (UserControl.isSocialAccountTypeLinked("gc"))
		{
			buttonGCUnlink.gameObject.SetActive(true);
			buttonGCLink.gameObject.SetActive(false);
			labelGCText.text = UserControl.GetSocialAccountAliasByType("gc");
			iconGC7Linked.gameObject.SetActive(useGC7Icon);
			iconGC6Linked.gameObject.SetActive(!useGC7Icon);
			iconGC7NotLinked.gameObject.SetActive(false);
			iconGC6NotLinked.gameObject.SetActive(false);
			spriteGCImage.gameObject.SetActive(true);
			BVModels.SocialAccount socialAccountByType = UserControl.GetSocialAccountByType("gc");
			if (socialAccountByType != null)
			{
				MonoSingletonNoCreate<GameCenterControl>.instance.GetSocialAccountProfileImage(GotGameCenterProfileImage, socialAccountByType.socialId);
			}
		}
		else
		{
			buttonGCUnlink.gameObject.SetActive(false);
			buttonGCLink.gameObject.SetActive(true);
			labelGCText.text = string.Empty;
			iconGC7NotLinked.gameObject.SetActive(useGC7Icon);
			iconGC6NotLinked.gameObject.SetActive(!useGC7Icon);
			iconGC7Linked.gameObject.SetActive(false);
			iconGC6Linked.gameObject.SetActive(false);
			spriteGCImage.gameObject.SetActive(false);
		}
	}
	
	private void GotGameCenterProfileImage(Texture2D texture = null)
	{
		if (texture != null && spriteGCImage != null)
		{
			spriteGCImage.gameObject.renderer.material.mainTexture = texture;
		}
	}
	
	public override void ButtonRelease(string inAction)
	{
		switch (inAction)
		{
		case "Rename":
			if (!keyboardShown)
			{
				ShowKeyboard();
			}
			break;
		case "FBLink":
			Debug.Log(" *-* LINK GAMECENTER LINK FACEBOOK LINK FACEBOOK LINK *-* ");
			SocialControl.LinkAccount("fb", null, null);
			break;
		case "FBUnlink":
			Debug.Log(" !-! unlink FACEBOOK LINK FACEBOOK LINK FACEBOOK unlink !-! ");
			SocialControl.UnLinkAccount("fb", null, null);
			break;
		case "GCLink":
			Debug.Log(" *-* LINK GAMECENTER LINK GAMECENTER LINK GAMECENTER LINK *-* ");
			SocialControl.LinkAccount("gc", null, null);
			break;
		case "GCUnlink":
			Debug.Log(" !-! unlink GAMECENTER LINK GAMECENTER LINK GAMECENTER unlink !-! ");
			SocialControl.UnLinkAccount("gc", null, null);
			break;
		}
		base.ButtonRelease(inAction);
	}
	
	private void DeleteLocalDataAndGoToMainMenu()
	{
		MonoSingletonNoCreate<SaveLoadManager>.instance.deleteDirectory(MonoSingletonNoCreate<SaveLoadManager>.instance.basePath + UserControl.bvIdOfCurrentPlayer, true);
		UserControl.ClearAllUserData();
		SceneControl.LoadScene(TTScene.MainMenu, false, false);
	}
	
	public override void Hide()
	{
		base.Hide();
	}
	
	private void ShowKeyboard()
	{
		// Opens at most one keyboard at a time, prefilled with the pending alias.
		if (!keyboardShown && myKeyboard == null)
		{
			myKeyboard = TouchScreenKeyboard.Open(nameText);
			keyboardShown = true;
		}
	}
	
	private void HideKeyboard()
	{
		if (keyboardShown)
		{
			if (myKeyboard != null)
			{
				myKeyboard.active = false;
				myKeyboard = null;
			}
			keyboardShown = false;
			// An empty name falls back to the saved alias, so the alias is never saved empty.
			if (string.IsNullOrEmpty(nameText))
			{
				nameText = UserControl.saveAliasOfCurrentPlayer;
				labelAccountAlias.text = nameText;
			}
			// Saves only a changed name, then refreshes the top bar.
			if (nameText != UserControl.saveAliasOfCurrentPlayer)
			{
				UserControl.saveAliasOfCurrentPlayer = nameText;
				MonoSingleton<HUD_TopBar>.instance.UpdatePlayerUI();
			}
		}
	}
	
	private void Update()
	{
		labelAccountAlias.text = nameText;
		if (myKeyboard == null)
		{
			return;
		}
		if (myKeyboard.text != lastKeyboardText)
		{
			// Removes everything except ASCII letters, digits, whitespace and dots, then caps the
			// text at 20 characters. For example, "Bob's Den!" becomes "Bobs Den".
			myKeyboard.text = Regex.Replace(myKeyboard.text, "[^a-zA-Z0-9\\s\\.]", string.Empty);
			if (myKeyboard.text.Length > 20)
			{
				myKeyboard.text = myKeyboard.text.Substring(0, 20);
			}
			else
			{
				AudioManager.PlaySound("Typing");
			}
			if (string.IsNullOrEmpty(myKeyboard.text))
			{
				nameText = string.Empty;
			}
			else
			{
				nameText = myKeyboard.text;
			}
			lastKeyboardText = myKeyboard.text;
		}
		// Runs every frame even without a change, so nameText always matches the keyboard text.
		nameText = myKeyboard.text;
		// Finishing the keyboard or having it hidden saves the name.
		if (myKeyboard.done || !TouchScreenKeyboard.visible)
		{
			HideKeyboard();
		}
	}
	
	public override void Exit_Popup()
	{
		// Calling HideKeyboard after the base exit still saves a name that was being typed.
		base.Exit_Popup();
		HideKeyboard();
	}
}
