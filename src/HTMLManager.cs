/*
 * Opens the in-game newspaper as an HTML popup and opens feedback as an external URL, each only
 * when InternetConnectionControl allows a server call. _showingPopup blocks further calls until
 * the popup's close callback runs, and _showingNews makes that callback record the news version as
 * seen. The automatic path passes fromUserInput false, so being offline there shows no dialog.
 */
using System;
using System.Diagnostics;

using UnityEngine;
using DataModels;

using Debug = UnityEngine.Debug;
using Environment = System.Environment;

public class HTMLManager
{
	static bool _showingPopup = false;
	static bool _showingNews = false;

	public static void showNewspaperIfNew()
	{
		// E.g. newsVersion "5" with "4" seen opens the paper once; "-1" and "0" never open it.
		if(UserControl.IsMyDen == true && ConfControl.newsVersion != "-1" && ConfControl.newsVersion != "0" && ConfControl.newsVersion != PlayerData.instance.newsVersionSeen
			&& MonoSingleton<TutorialManager>.instance.IsEntireTutorialCompleted())
		{
			showNewspaper(false);
		}
	}

	// show HTML popup version of the world
	public static void showNewspaper(bool fromUserInput)
	{
		if(_showingPopup == false)
		{
			if(InternetConnectionControl.canAttemptVolatileServerCall() == false)
			{
				if(fromUserInput == true)
				{
					Popup_OK_Dialog dialog = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("OK_Dialog");
					dialog.titleLabel.text = "Internet Required";
					dialog.dialogText = "You need Internet to view the Tunnel Town News.";
					dialog.isSequential = true;
					HUDManager.instance.ShowPopup("OK_Dialog", false, false);
				}
			}
			else
			{
				_showingPopup = true;
				_showingNews = true;
				Popup_HTML popup = (Popup_HTML)HUDManager.instance.GetPopupPrefabWithName("HTML");
				popup.type = HTML_Popup_Type.Newspaper;
				// Only this callback clears _showingPopup; without it both methods would stay
				// blocked for good.
				popup.closeCallback = onPopupClose;
				HUDManager.instance.ShowPopup("HTML", false, false);
			}
		}
	}

	// send feedback
	public static void showFeedback(bool fromUserInput)
	{
		if(_showingPopup == false)
		{
			if(InternetConnectionControl.canAttemptVolatileServerCall() == false)
			{
				if(fromUserInput == true)
				{
					Popup_OK_Dialog dialog = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("OK_Dialog");
					dialog.titleLabel.text = "Internet Required";
					dialog.dialogText = "You need Internet to send Tunnel Town feedback.";
					dialog.isSequential = true;
					HUDManager.instance.ShowPopup("OK_Dialog", false, false);
				}
			}
			else
			{
				Popup_HTML popup = (Popup_HTML)HUDManager.instance.GetPopupPrefabWithName("HTML");
				popup.type = HTML_Popup_Type.Feedback;
				// The popup is only configured so GetUrl can build the address; it is never shown
				// here.
				popup.setupPopupForType(HTML_Popup_Type.Feedback);
				Application.OpenURL(popup.GetUrl());
			}
		}
	}

	private static void onPopupClose()
	{
		_showingPopup = false;
		
		if(_showingNews == true)
		{
			_showingNews = false;
			PlayerData.instance.newsVersionSeen = ConfControl.newsVersion;
		}
	}
}
