/*
 * Keeps a scene-wide registry of named popups, templates and scene prefabs, and shows popups on
 * the HUD while tracking one active full-screen popup. The inspector lists are copied into
 * name-keyed dictionaries at Start or on the first lookup, so lookups work even before Start runs.
 * ShowPopup is the central path: it resolves the name, swaps the active popup for items that hide
 * the UI, toggles the modal backdrop popups, deselects the zone's touchable for most names, logs
 * analytics for store and mode-bar screens, and moves the popup to the HUD or splash layer before
 * calling Show. The static instance, set in Awake, is how other classes reach it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using DataModels;

#region Classes
[System.Serializable]
public class HUDPopupItem
{
	public Popup popupPrefab;
	public string name = string.Empty;
	
	/// <summary>
	/// When true the popup becomes the tracked active popup and replaces any previous one; when
	/// false it is shown alongside whatever is active.
	/// </summary>
	public bool hidesUI = true;
	/// <summary>
	/// For UI-hiding popups, false hides the modalPopups while it is shown; for other popups it
	/// sets the popup's own hasModalBackdrop.
	/// </summary>
	public bool useModalBackdrop = true;
	
	/// <summary>
	/// Copied into the popup's managerOption each time it is shown.
	/// </summary>
	public string option = string.Empty;
}

[System.Serializable]
public class HUDTemplateItem
{
	public UnityEngine.GameObject templatePrefab;
	public string name = string.Empty;
}

[System.Serializable]
public class HUDSceneItem
{
	public UnityEngine.GameObject scenePrefab;
	public string name = string.Empty;
}
#endregion

[System.Serializable]
public class HUDManager : ButtonResponder
{
	#region Vars
	// STATIC VARIABLES
	public static HUDManager instance = null;
	
	// DEPRECATED VARIABLES 
	private bool aboveGround = true;
	
	// PUBLIC VARIABLES
	public TouchBlocker modalPopupBG;
	/// <summary>
	/// Backdrop and main HUD popups; ShowPopup may hide them and ClearActivePopup shows them all
	/// again.
	/// </summary>
	public Popup[] modalPopups;
	public UnityEngine.GameObject buttonFood;
	public UnityEngine.GameObject buttonDig;
	public UnityEngine.GameObject buttonDecorate;
	public HUD_LeftButtons leftButtons;
	public HUD_RightButtons rightButtons;
	public UnityEngine.GameObject visitDenButtons;
	public UnityEngine.GameObject globalIconRejectDrag;
	public TextureLoader bunnyFurnitureTextureLoader;
	public string audioButtonFlip;

	private Popup _activePopup;
	/// <summary>
	/// Only set for items with hidesUI, so the already-active check in ShowPopup applies just to
	/// those.
	/// </summary>
	private HUDPopupItem activePopupItem;
	
	public List<HUDPopupItem> popupList = new List<HUDPopupItem>();
	private Dictionary<string, HUDPopupItem> popupDict = new Dictionary<string, HUDPopupItem>();
	
	public List<HUDTemplateItem> templateList = new List<HUDTemplateItem>();
	private Dictionary<string, HUDTemplateItem> templateDict = new Dictionary<string, HUDTemplateItem>();
	
	public List<HUDSceneItem> sceneItemList = new List<HUDSceneItem>();
	private Dictionary<string, HUDSceneItem> sceneItemDict = new Dictionary<string, HUDSceneItem>();
	#endregion
	
	#region Properties
	public Popup activePopup
	{
		get { return _activePopup; }
	}
	#endregion
	
	#region Initialization
	public void Start()
	{
		InitDict();
	}
	
	private void InitDict()
	{
		// Each dictionary is filled only while empty, so items added to the lists after the first
		// fill are not seen. Dictionary.Add throws on a duplicate name, which stops filling the
		// rest of that list.
		if (popupDict.Count == 0)
		{
			foreach (HUDPopupItem popupItem in popupList)
			{
				popupDict.Add(popupItem.name, popupItem);
			}
		}
		
		if (templateDict.Count == 0)
		{
			foreach (HUDTemplateItem templateItem in templateList)
			{
				templateDict.Add(templateItem.name, templateItem);
			}
		}
		
		if (sceneItemDict.Count == 0)
		{
			foreach (HUDSceneItem sceneItem in sceneItemList)
			{
				sceneItemDict.Add(sceneItem.name, sceneItem);
			}
		}
	}
	#endregion
	
	#region Destruction
	public void Awake()
	{
		instance = this;
	}
	
	public override void OnDestroy()
	{
		if (!DataStateControl.applicationClosing)
		{
			instance = null;
			base.OnDestroy();
		}
	}
	
	public void DeInit()
	{
		if (_activePopup != null)
		{
			_activePopup.shown = false;
			_activePopup.gameObject.SetActiveRecursively(false);
		}
		
		activePopupItem = null;
		
		// Also hides every registered popup still flagged shown, including ones never tracked as
		// active.
		foreach(HUDPopupItem item in instance.popupList)
		{
			Popup target = item.popupPrefab;
			if (target.shown)
			{
				target.shown = false;
				target.gameObject.SetActiveRecursively(false);
			}
		}
	}
	#endregion
	
	#region Button Management
	public void SetAboveGround(bool inAbove)
	{
	}
	
	public void SetQuestButtonBadge(int activeQuestCount)
	{
		leftButtons.questLogBtn.SetBadgeText(activeQuestCount.ToString());
	}
	
	public void SetStarGiftButtonBadge(int starGiftCount)
	{
		leftButtons.buddyListBtn.SetBadgeText("0");
	}
	
	public void SetMainButtonsVisible(bool visible)
	{
		if (visible)
		{
			leftButtons.gameObject.SetActive(true);
			leftButtons.Show();
			rightButtons.gameObject.SetActive(true);
			rightButtons.Show();
		}
		else
		{
			leftButtons.Hide();
			rightButtons.Hide();
		}
		
		// The visit-den buttons are the inverse of the main buttons: showing one set hides the
		// other.
		visitDenButtons.gameObject.SetActiveRecursively(!visible);
	}
	#endregion
	
	#region Retrieval
	public HUDPopupItem GetPopupItemWithName(string inName)
	{
		InitDict();
		
		// A missing name logs an error and returns null rather than throwing, so callers receive
		// null.
		if (!popupDict.ContainsKey(inName))
		{
			Debug.LogError("PopupItem " + inName + " Not found");
			return null;
		}
		
		return popupDict[inName];
	}
	
	public Popup GetPopupPrefabWithName(string inName)
	{
		InitDict();
		
		HUDPopupItem item = GetPopupItemWithName(inName);
		
		if (item == null)
		{
			Debug.LogError("PopupItem " + inName + " Not found In GetPopupWithName");
			return null;
		}
		
		return item.popupPrefab;
	}
	
	public HUDTemplateItem GetTemplateItemWithName(string inName)
	{
		InitDict();
		
		if (!templateDict.ContainsKey(inName))
		{
			Debug.LogError("TemplateItem " + inName + " Not found");
			return null;
		}
		
		return templateDict[inName];
	}
	
	public UnityEngine.GameObject GetTemplatePrefabWithName(string inName)
	{
		InitDict();
		
		HUDTemplateItem item = GetTemplateItemWithName(inName);
		
		if (item == null)
		{
			Debug.LogError("TemplateItem " + inName + " Not found In GetTemplateWithName");
			return null;
		}
		
		return item.templatePrefab;
	}
	
	public HUDSceneItem GetSceneItemWithName(string inName)
	{
		InitDict();
		
		if (!sceneItemDict.ContainsKey(inName))
		{
			Debug.LogError("SceneItem " + inName + " Not found");
			return null;
		}
		
		return sceneItemDict[inName];
	}
	
	public UnityEngine.GameObject GetSceneItemPrefabWithName(string inName)
	{
		InitDict();
		
		HUDSceneItem item = GetSceneItemWithName(inName);
		
		if (item == null)
		{
			Debug.LogError("SceneItem " + inName + " Not found In GetSceneItemWithName");
			return null;
		}
		
		return item.scenePrefab;
	}
	#endregion
	
	#region Interaction
	public void HideActivePopup()
	{
		if (_activePopup != null)
		{
			_activePopup.Hide();
			// ClearActivePopup shows again the backdrop popups that a no-backdrop popup may have
			// hidden.
			ClearActivePopup();
		}
	}
	
	public void ClearActivePopup(bool inHideUI = true)
	{
		foreach(Popup popup in modalPopups)
		{
			if (popup is HUD_Buttons)
			{
				popup.Show();
			}
			else
			{
				popup.Show();
			}
		}
		
		_activePopup = null;
		activePopupItem = null;
	}
	
	public Popup ShowPopup(string inName, bool fromDrillDown = false, bool inIsSplash = false)
	{
		HUDPopupItem item = GetPopupItemWithName(inName);
		
		// if already active, don't do anything
		if (item != null && item == activePopupItem)
		{
			return activePopupItem.popupPrefab;
		}

		if (item == null)
		{
			Debug.LogError("PopupItem " + inName + " Not found In ShowPopup");
			return null;
		}
		
		// A popup already shown is hidden first so the Show at the end starts from a hidden state.
		if (item.popupPrefab.shown)
		{
			item.popupPrefab.Hide();
		}
		
		if (item.hidesUI)
		{
			if (_activePopup != null)
			{
				// Only one UI-hiding popup is kept active, so the previous one is hidden before
				// the new one takes its place.
				_activePopup.Hide();
			}
			
			_activePopup = item.popupPrefab;
			activePopupItem = item;
			
			item.popupPrefab.isManaged = true;
			item.popupPrefab.managerOption = item.option;
			
			if (!item.useModalBackdrop)
			{
				foreach(Popup popup in modalPopups)
				{
					popup.Hide();
				}
			}
		}
		else
		{
			if (item.useModalBackdrop)
			{
				item.popupPrefab.hasModalBackdrop = true;
			}
			else
			{
				item.popupPrefab.hasModalBackdrop = false;
			}
			
			item.popupPrefab.isManaged = false;
			item.popupPrefab.managerOption = item.option;
		}
		
		// Opening most popups clears the zone's selected touchable; the listed names leave the
		// current selection in place.
		if( Zone.instance != null &&
			Zone.initted == true &&
			inName != "Bunny_Description" &&
			inName != "Bunny_Name" &&
			inName != "YesNo_Dialog" && 
		 	inName != "Debug" && 
			inName != "Tutorial_Dialog" && 
			inName != "Quest_Complete" &&
			inName != "Level_Up" &&
			inName != "Gift" &&
			inName != "Bunny_Card" && 
			inName != "Upsell" )
		{
			Zone.instance.SelectTouchable(null);
		}
		
		string URLName = string.Empty;
		// Only these names map to an analytics screen path; any other name leaves URLName empty
		// and tracks nothing.
		switch(inName)
		{
			case "Shop":
				URLName = "/store";
			break;
			
			case "Bunny_Card":
				URLName = "/bunnyCard";
			break;
			
			case "ModeBar_Bunnies":
				URLName = "/inv#bunnies";
			break;
	
			case "ModeBar_Food":
				URLName = "/inv#food";
			break;
	
			case "ModeBar_Seed":
				URLName = "/farm#seeds";
			break;
			
			case "ModeBar_Digging":
				URLName = "/digFill#dig";
			break;
			
			case "ModeBar_Filling":
				URLName = "/digFill#fill";
			break;
			
			case "ModeBar_Dig":
				URLName = "/digFill";
			break;
	
			case "ModeBar_Paint":
				URLName = "/decorate";
			break;
		}
		
		if (URLName != string.Empty)
		{
			// For the dig and paint bars, fromDrillDown true pops the analytics modal stack
			// instead of pushing a new screen.
			if ((inName == "ModeBar_Dig") || (inName == "ModeBar_Paint"))
			{
				if (!fromDrillDown)
				{
					AnalyticsControl.pushModal();
					AnalyticsControl.trackModal(URLName, false);
				}
				else
				{
					AnalyticsControl.popModal();
				}
			}
			else
			{
				AnalyticsControl.pushModal();
				AnalyticsControl.trackModal(URLName, false);
			}
		}
		
		// Splash popups move to the HUDSplash layer and take touches only through the
		// HUDSplashOnly touch layer; others go back to HUD. The layer walk runs only when the
		// root's layer differs.
		if (inIsSplash && item.popupPrefab.gameObject.layer != LayerMask.NameToLayer("HUDSplash"))
		{
			item.popupPrefab.transform.SetAllChildLayers(LayerMask.NameToLayer("HUDSplash"));
		}
		else if (!inIsSplash && item.popupPrefab.gameObject.layer != LayerMask.NameToLayer("HUD"))
		{
			item.popupPrefab.transform.SetAllChildLayers(LayerMask.NameToLayer("HUD"));
		}
		
		if (inIsSplash)
		{
			item.popupPrefab.usesTouchLayerName = "HUDSplashOnly";
		}
		else
		{
			item.popupPrefab.usesTouchLayerName = "HUD";
		}
		
		item.popupPrefab.Show();
		
		return item.popupPrefab;
	}
	
	#region Modal Management
	public void HideModalBackdrop()
	{
	}
	#endregion
	#endregion
	
	#region Response
	public override void ButtonRelease(string inLine)
	{
		// Button lines take the form command:specifier, e.g. "Show:Shop" opens the Shop popup;
		// with no specifier ShowPopup gets an empty name and logs it as not found.
		string[] extraValues = inLine.Split(":"[0]);
		string command = extraValues[0];
		string specifier = string.Empty;
		
		if (extraValues.Length > 1)
		{
			specifier = extraValues[1];
		}
		
		switch(command)
		{
			case "Show":
				ShowPopup(specifier);
				break;
				
			case "Hide":
				HideActivePopup();
				break;
				
			case "Go":
				SceneControl.GoHome();
				break;
				
			default:
				break;
		}
	}
	#endregion
	
	#region Dialog Boxes
	public void ShowOkPopup(string titleText, string bodyText, string buttonText, Action okReleasedCallback)
	{
		// The OK_Dialog is one shared object, so each caller sets the fields it relies on; any
		// field not set keeps its value from the previous use.
		Popup_OK_Dialog popup = (Popup_OK_Dialog)instance.GetPopupPrefabWithName("OK_Dialog");
		popup.titleLabel.text = titleText;
		popup.dialogText = bodyText;
		popup.SetButtonText(buttonText);
		popup.isSequential = false;
		popup.closeOnOkReleased = true;
		popup.okReleasedCallBack = okReleasedCallback;

		// Uses the splash layer whenever the splash screen is showing, so the dialog can be
		// touched above it.
		instance.ShowPopup("OK_Dialog", false, MonoSingletonNoCreate<SplashScreen>.instance.IsShown());
	}
	
	public void ShowSplashNoButtonPopup(string titleText, string bodyText)
	{
		Popup_OK_Dialog popup = (Popup_OK_Dialog)instance.GetPopupPrefabWithName("No_Button_Dialog");
		popup.titleLabel.text = titleText;
		popup.dialogText = bodyText;
		popup.isSequential = false;
		popup.closeOnOkReleased = true;
		
		// Always shown on the splash layer.
		instance.ShowPopup("No_Button_Dialog", false, true);
	}
	#endregion
}
