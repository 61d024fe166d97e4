// Stands in for the scene files' social parts: the buddy list's default picture and the visit bar's way home.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void WireSocial(Transform root, Zone zone)
		{
			root.Find("BuddyControl").GetComponent<BuddyControl>().defImage = new Texture2D(2, 2);
			// A root object of its own, as in the scene file: it marks itself DontDestroyOnLoad, which under
			// "Main" would keep the whole den alive through the reload of a visit or the way home.
			root.Find("UnibillControl").SetParent(null);
			// The HUD outlives 5_Main: its visit bar gets the Go button once (HUDManager.ButtonRelease "Go" → SceneControl.GoHome).
			HUDManager hud = HUDManager.instance;
			if (hud != null && hud.visitDenButtons.transform.Find("buttonGoHome") == null)
			{
				Button home = Action(Child<Button>(hud.visitDenButtons.transform, "buttonGoHome"), "Go", hud);
				home.registerAtStart = true;
				home.transform.position = hud.transform.position + new Vector3(0f, -250f, -5f);
			}
		}
	}
}
