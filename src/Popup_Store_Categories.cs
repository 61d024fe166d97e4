/*
 * Store front menu that passes the chosen category to the shared Popup_Store_Category and puts the
 * scene in shop mode while it is open. On low-quality platforms Show first unloads unused assets;
 * it then limits touch to the HUD layer, turns off the underground camera and plays shop music.
 * Hide restores the normal touch layer, camera and world music before the base hide. Choosing a
 * category hides this menu instantly and tracks the store and category screens for analytics.
 */
using UnityEngine;
using GoogleAnalyticsV2;
using System;

public class Popup_Store_Categories : Popup {
	
	private static Popup_Store_Categories _instance;
	/// <summary>
	/// Finds the scene's instance on first access and caches it; logs and returns null when none
	/// exists.
	/// </summary>
	public static Popup_Store_Categories instance {
		get {
			if (_instance == null) {
				_instance = (Popup_Store_Categories) GameObject.FindObjectOfType(typeof(Popup_Store_Categories));
				 
				if (_instance == null) {
					Debug.Log ("No Popup_Store_Categories found!");
					return null;
				}
			}
			return _instance;
		}
	}
	
	public Popup_Store_Category popupCategory;
	
	public Button bunniesButton;
	public Button foodButton;
	public Button furnishingButton;
	public Button starsButton;
	public Button closeButton;
	
	//***
	
	public override void Start() {
		base.Start();
	}
	
	public override void Init_Popup() {
			
	}
		
	public override void ButtonRelease(string inAction) {
		switch(inAction) {
			case "Bunnies":
			case "Seeds":
			case "Furnishing":
			case "Food":
			case "Remodeling":
			case "Stars":
			case "StarsFromTopBar":
				// Top-bar entries are ignored until the whole tutorial is done and the player is
				// in their own den; after that the suffix is stripped, so "StarsFromTopBar" acts
				// as "Stars".
				if(inAction.EndsWith("FromTopBar")) {
					if(!MonoSingleton<TutorialManager>.instance.IsEntireTutorialCompleted() || !UserControl.IsMyDen) {
						return;
					}
					else {
						inAction = inAction.Replace("FromTopBar", string.Empty);
					}
				}
				
				popupCategory.SetCategoryWithID(inAction);
				InstantHide();
				popupCategory.Show();
				// Pops this menu's modal and pushes two, the store root then the category, which
				// leaves the category on top.
				AnalyticsControl.popModal();
				AnalyticsControl.pushModal();
				AnalyticsControl.trackModal("/store", false);
				AnalyticsControl.pushModal();
				AnalyticsControl.trackModal("/store#" + getCategoryAnalytic(inAction), false);
				break;
			case "Hide":
				AnalyticsControl.popModal();
				break;
		}
		
 		base.ButtonRelease(inAction);
	}
	
	//***
	
	public override void Show() {
		base.Show();
		Popup_Quest_Items popup = (Popup_Quest_Items) HUDManager.instance.GetPopupPrefabWithName("Quest_Log");
		popup.HideArrow();

		if(PlatformManager.instance.qualityLevel <= PlatformQualityLevel.Low) {
			// Our texture heavy scenes could hit the memory ceiling if there was stuff
			// lingering before going to the shop
			Resources.UnloadUnusedAssets();
		}
		InputManager.instance.SetActiveTouchLayerSetWithName("HUDOnly");

		Camera_Underground.instance.camera.enabled = false;
		AudioManager.instance.SetShopMusic();
	}
	
	//***
	
	public override void Hide() {
		InputManager.instance.SetActiveTouchLayerSetWithName("Normal");

		Camera_Underground.instance.camera.enabled = true;
		AudioManager.instance.SetWorldMusic();
		base.Hide();
	}
	
	/// <summary>
	/// Maps category actions to analytics names; any other action, such as "Seeds" or "Remodeling",
	/// is logged and reported as "unknown".
	/// </summary>
	public static string getCategoryAnalytic(string inAction) {
		switch(inAction) {
			case "Stars":
				return "gemsAndStars";
			case "Bunnies":
				return "bunnies";
			case "Furnishing":
				return "furnishing";
			case "Food":
				return "food";
			default:
				// Debug to track if any unused weird analytics in use.
				Debug.Log("***="+inAction);
				return "unknown";
		}
	}
}

[Serializable]
public class CategoryType {
	public string ID;
	public string labelName;
	public InventoryType inventoryType;
	
	public bool showBuySell = true;
}
