/*
 * A name-entry popup for creating a player. Tapping the name field opens the on-screen keyboard
 * and slides the popup up. Each frame, Update filters the typed text, mirrors it to the label,
 * toggles the Play button and closes the keyboard once it is done or dismissed. Play needs an
 * internet connection: without one it caches the name and shows a connection notice; with one it
 * hides the popups and loads the main scene under that name.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class Popup_New_User : Popup
{
	public exSpriteFont nameField;
	public GameObject buttonClose;
	public Button buttonPlay;
	public Button buttonExisting;
	public TweenPosition keyboardTweenPosition;
	public ButtonResponder targetResponder;

	private TouchScreenKeyboard myKeyboard;
	private bool keyboardShown = false;
	private string defaultName = "New Player";
	private string nameText = string.Empty;
	private string lastKeyboardText = string.Empty;

	/// <summary>
	/// When true, the close button is hidden and the welcome title is used.
	/// </summary>
	public bool isFirstPlay = true;

	public void OnSubmit()
	{
		Hide();
	}
	
	public override void Show()
	{
		base.Show();

		if (isFirstPlay)
		{
			buttonClose.SetActive(false);
			titleLabel.text = "Welcome to Tunnel Town!";
		}
		else
		{
			buttonClose.SetActive(true);
			titleLabel.text = "Make New Player";
		}

		nameText = string.Empty;
		nameField.text = "Tap To Enter Name";

		// make sure the icon and title are in the right positions
		SnapToScreenEdge snap = GetComponent<SnapToScreenEdge> ();
		snap.UpdatePos();

		// The keyboard tween runs from the snapped position to one raised by 196 on tablets or 144
		// otherwise. It is computed after UpdatePos so it starts where the popup actually sits.
		keyboardTweenPosition.from = transform.localPosition;

		int yOffset = (MonoSingletonNoCreate<PlatformManager>.instance.isTablet ? 196 : 144);

		keyboardTweenPosition.to = new Vector3 (transform.localPosition.x, transform.localPosition.y + yOffset, transform.localPosition.z);

		UpdateUI();
	}

	public override void Hide()
	{
		base.Hide();
	}
	
	private void ShowKeyboard()
	{
		// Both guards are needed so a second tap never opens a second keyboard.
		if (!keyboardShown && myKeyboard == null)
		{
			DLog("Showing Touch Keyboard", null);
			myKeyboard = TouchScreenKeyboard.Open(nameText);
			keyboardShown = true;
			keyboardTweenPosition.Play(true);
		}
	}

	private void HideKeyboard()
	{
		if (keyboardShown)
		{
			DLog("Hiding Touch Keyboard", null);
			if (myKeyboard != null)
			{
				myKeyboard.active = false;
				myKeyboard = null;
			}
			
			keyboardShown = false;
			keyboardTweenPosition.Play(false);
		}
	}

	void Update()
	{
		// With no name, the label is blank while typing and shows the prompt otherwise; Play stays
		// disabled.
		if (string.IsNullOrEmpty(nameText))
		{
			if (keyboardShown)
			{
				nameField.text = System.String.Empty;
			}
			else
			{
				nameField.text = "Tap To Enter Name";
			}
		}
		else
		{
			nameField.text = nameText;
		}

		if (string.IsNullOrEmpty(nameText))
		{
			buttonPlay.Disable(true);
		}
		else
		{
			buttonPlay.Enable(true);
		}

		if (myKeyboard == null)
		{
			return;
		}

		// Filtering runs only when the text changed since the last frame. It keeps letters,
		// digits, whitespace and periods and truncates to 20 characters, so "Bob!!" becomes "Bob".
		// The typing sound plays only when the text was not cut.
		if (myKeyboard.text != lastKeyboardText)
		{
			myKeyboard.text = Regex.Replace(myKeyboard.text, @"[^a-zA-Z0-9\s\.]", string.Empty);
			if (myKeyboard.text.Length > 20)
			{
				myKeyboard.text = myKeyboard.text.Substring(0, 20);
			}
			else
			{
				AudioManager.PlaySound("Typing");
			}

			if (string.IsNullOrEmpty (myKeyboard.text))
			{
				nameText = string.Empty;
			}
			else
			{
				nameText = myKeyboard.text;
			}
			lastKeyboardText = myKeyboard.text;
		}

		nameText = myKeyboard.text;
		
		if (string.IsNullOrEmpty(nameText))
		{
			buttonPlay.Disable(true);
		}
		else
		{
			buttonPlay.Enable(true);
		}

		// The keyboard also closes when the system keyboard is no longer visible, for example when
		// it is dismissed without pressing done.
		if (myKeyboard.done || !TouchScreenKeyboard.visible)
		{
			HideKeyboard();
		}
	}

	public override void ButtonRelease(string inAction)
	{
		switch(inAction)
		{
		case "Name":
			if (!keyboardShown)
			{
				ShowKeyboard();
			}
			break;
		case "Play":
			HideKeyboard();
			if (string.IsNullOrEmpty(nameText))
			{
				// An empty name falls back to defaultName.
				nameText = defaultName;
			}
			MainMenuSceneControl mainMenuSceneControl = (MainMenuSceneControl)SceneControl.GetSceneControl(TTScene.MainMenu);
			if (!InternetConnectionControl.reevaluateConnection(true))
			{
				mainMenuSceneControl.newUserCachedUserAlias = nameText;
				mainMenuSceneControl.ShowNeedInternetToPlayFirstSessionPopup();
				return;
			}
			
			HUDManager.instance.GetPopupPrefabWithName("MM_Switch_User").InstantHide();
			InstantHide();
			mainMenuSceneControl.SetUserDataAndLoadMainScene(nameText);
			break;
		case "Existing":
			SocialControl.LoadAlreadyExisting("fb", null, null);
			break;
		}
		
		base.ButtonRelease(inAction);
	}

	public override void Exit_Popup()
	{
		base.Exit_Popup();
		HideKeyboard();
		// On exit the popup closes the keyboard, drops the responder and pops an analytics modal.
		targetResponder = null;
		AnalyticsControl.popModal();
	}
}
