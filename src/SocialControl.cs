/*
 * Static front end for social accounts. Each login action first checks the connection, then hands
 * off to the Facebook or Game Center controller chosen by the account type string. A failed check
 * shows an "Internet Required" dialog and calls failCallBack with null. The remaining methods are
 * popup helpers and alias shortening.
 */
using UnityEngine;
using System;

public class SocialControl {

	/// <summary>
	/// Default cut-off used by GetAdjustedSocialAlias.
	/// </summary>
	private const int MAX_SHOWN_NAMES_IN_SOCIAL_ALIAS	= 12;


	#region Login

	/// <summary>Loads already existing social accounts without questions</summary>
	//socialAccountType: SocialAccountType.Facebook/SocialAccountType.GameCenter

	public static void LoadAlreadyExisting(string socialAccountType, delegateNetworkData callBack = null, delegateNetworkData failCallBack = null) {
		Debug.Log("LoadAlreadyExisting() : " + socialAccountType);

		// Only this path asks for the full connection check; linking and unlinking pass false.
		if (VerifyInternetForSocialAction(true, failCallBack)) {
			// Types other than Facebook and GameCenter match no case and nothing happens.
			switch (socialAccountType) {
				case SocialAccountType.Facebook:
					MonoSingletonNoCreate<FacebookControl>.instance.LoadAlreadyExisting();
					break;

				case SocialAccountType.GameCenter:
					MonoSingletonNoCreate<GameCenterControl>.instance.LoadAlreadyExisting();
					break;
			}
		}
	}

	//Logs or links into the specified socialNetwork
	//socialAccountType: SocialAccountType.Facebook/SocialAccountType.GameCenter
	public static void LinkAccount(string socialAccountType, delegateNetworkData callBack = null, delegateNetworkData failCallBack = null) {
		Debug.Log("LinkAccount() : " + socialAccountType);
		
		if (VerifyInternetForSocialAction(false, failCallBack)) {
			switch (socialAccountType) {
				case SocialAccountType.Facebook:
					MonoSingletonNoCreate<FacebookControl>.instance.LinkAccount();
					break;

				case SocialAccountType.GameCenter:
					MonoSingletonNoCreate<GameCenterControl>.instance.LinkAccount();
					break;
			}
		}
	}

	//Unlinks from the specified socialNetwork
	//socialAccountType: SocialAccountType.Facebook/SocialAccountType.GameCenter
	public static void UnLinkAccount(string socialAccountType, delegateNetworkData callBack = null, delegateNetworkData failCallBack = null) {
		Debug.Log("UnLinkAccount() : " + socialAccountType);
		
		if (VerifyInternetForSocialAction(false, failCallBack)) {
			switch (socialAccountType) {
				case SocialAccountType.Facebook:
					MonoSingletonNoCreate<FacebookControl>.instance.UnLinkAccount();
					break;

				case SocialAccountType.GameCenter:
					MonoSingletonNoCreate<GameCenterControl>.instance.UnLinkAccount();
					break;
			}
		}
	}
	#endregion

	//-------------------------------------------------
	private static bool VerifyInternetForSocialAction(bool doFullCheck = false, delegateNetworkData failCallBack = null) {
		if (!InternetConnectionControl.reevaluateConnection(doFullCheck)) {
			// The dialog is shown only if its prefab is found, but failCallBack is still called
			// and false returned either way.
			Popup_OK_Dialog poqd = (Popup_OK_Dialog) HUDManager.instance.GetPopupPrefabWithName("OK_Dialog");
			if (poqd != null) {
				poqd.UpdateTitle("Internet Required");
				poqd.dialogText = "Internet connection required.  Please check your Internet connection and try again.";
				HUDManager.instance.ShowPopup("OK_Dialog", false, MonoSingletonNoCreate<SplashScreen>.instance.IsShown());
				
			}
			if (failCallBack != null) {
				failCallBack(null);
			}
			return false;
		}
		return true;


	}

	public static bool IsLoggedIn(string socialAccountType) {
		// LocalUser, System and unknown types report not logged in.
		switch (socialAccountType) {
			case SocialAccountType.GameCenter:
				return MonoSingletonNoCreate<GameCenterControl>.instance.IsLoggedIn();
			case SocialAccountType.Facebook:
				return MonoSingletonNoCreate<FacebookControl>.instance.IsLoggedIn();
			default:
				return false;
		}	
	}
	
	public static void RefreshAccountSettingsPopupUI() {
		// The account settings popup is looked up under its Android name; if it is not found,
		// nothing is refreshed.
		Popup_Settings_Account popup = (Popup_Settings_Account) HUDManager.instance.GetPopupPrefabWithName("Settings_Account_Android");
		if (popup != null) {
			popup.UpdateUI();
		}
	}
	
	public static void RefreshBuddyListPopupUI() {
		Popup_Buddy_Items popup = (Popup_Buddy_Items) HUDManager.instance.GetPopupPrefabWithName("Buddy_List");
		if (popup != null) {
			popup.UpdateUI();
		}
	}

	public static void ShowWarningPopup(string message, Action OnOkReleasedCallback = null) {
		Popup_OK_Dialog popup = (Popup_OK_Dialog) HUDManager.instance.GetPopupPrefabWithName("Warning");
		if (popup != null) {
			popup.dialogText = message;
			// Text and callback are set before the popup is shown, so it opens with them in place.
			popup.okReleasedCallBack = OnOkReleasedCallback;
			HUDManager.instance.ShowPopup("Warning", false, MonoSingletonNoCreate<SplashScreen>.instance.IsShown());
		}
	}
	
	public static void ShowLoadingPopup() {
		HUDManager.instance.ShowPopup("Loading_Spiral", false, MonoSingletonNoCreate<SplashScreen>.instance.IsShown());
	}
	
	public static void HideLoadingPopup() {
		// Looks up the popup by the same name ShowLoadingPopup showed and hides it.
		HUDManager.instance.GetPopupPrefabWithName("Loading_Spiral").Hide();
	}

	public static string GetAdjustedSocialAlias(string socialAlias, int charLimit = -1) {
		// -1 means use the default limit of 12.
		if (charLimit == -1) {
			charLimit = MAX_SHOWN_NAMES_IN_SOCIAL_ALIAS;
		}

		// Example: a 16-character alias with the default limit becomes its first 12 characters
		// plus "...", 15 characters in all; a limit of 0 leaves only "...".
		if (socialAlias.Length > charLimit) {
			socialAlias = socialAlias.Substring(0, charLimit) + "...";
		}

		return socialAlias;
	}
}
