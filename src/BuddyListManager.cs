/*
 * Responds to the "Show:Buddy_List" command by re-checking the connection and opening the online
 * or offline buddy list popup; other commands are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuddyListManager : ButtonResponder
{
	private static Dictionary<string, int> dz;
	
	public override void ButtonRelease(string inCommand)
	{
		switch(inCommand)
		{
		case "Show:Buddy_List":
            if (InternetConnectionControl.reevaluateConnection())
            {
                HUDManager.instance.ShowPopup("Buddy_List");
            }
            else
            {
                HUDManager.instance.ShowPopup("Buddy_List_Offline");
            }
			break;
		}
	}
}
