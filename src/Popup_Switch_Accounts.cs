using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list of burrows saved on this device, to play one or, in edit mode, delete it.
/// </summary>
public class Popup_Switch_Accounts : Popup
{
	public bool editMode;
	public GameObject buttonTemplate;
	public Rubberband_Scroller scroller;

	private List<Button_SwitchUserItem> _buttons = new List<Button_SwitchUserItem>();

	public override void Show()
	{
		base.Show();
		ClearButtons();
		RefreshAccountButtons();
		UpdateUI();
	}

	public override void Hide()
	{
		base.Hide();
		// The front shows the last played save, another one once the shown save is deleted here, or
		// the new-player popup when none is left.
		MainMenuSceneControl scene = (MainMenuSceneControl)SceneControl.GetSceneControl(TTScene.MainMenu);
		scene.SetupMainMenu(SaveLoadManager.instance.getSaveDataOfLastPlayedUser());
	}

	public override void UpdateUI()
	{
		foreach (Button_SwitchUserItem button in _buttons)
		{
			button.UpdateUI();
		}
	}

	public override void ButtonRelease(string inAction)
	{
		if (inAction == "Edit")
		{
			editMode = !editMode && GetAccountCount() > 0;
			UpdateUI();
		}
		else if (inAction == "NewUser")
		{
			((Popup_New_User)HUDManager.instance.GetPopupPrefabWithName("MM_New_User_First_Start")).isFirstPlay = false;
			HUDManager.instance.ShowPopup("MM_New_User_First_Start");
		}
		base.ButtonRelease(inAction);
	}

	public void ClearButtons()
	{
		foreach (Button_SwitchUserItem button in _buttons)
		{
			if (button != null)
			{
				button.transform.parent = null;
				button.TouchUnregister();
				Destroy(button.gameObject);
			}
		}
		_buttons.Clear();
	}

	public void RefreshAccountButtons()
	{
		if (scroller != null)
		{
			scroller.ResetScrolling();
		}
		foreach (KeyValuePair<string, GlobalStateSaveData> save in SaveLoadManager.instance.getAllSaveFilesOnDisk())
		{
			if (save.Value == null || save.Value.globalState == null)
			{
				continue;
			}
			// The copy is made inactive so that its OnEnable runs only once its fields are set.
			bool templateActive = buttonTemplate.activeSelf;
			buttonTemplate.SetActive(false);
			GameObject buttonObject = (GameObject)Instantiate(buttonTemplate);
			buttonTemplate.SetActive(templateActive);
			buttonObject.name = (save.Value.globalState.saveAlias ?? string.Empty) + "_" + save.Key;
			buttonObject.transform.parent = scroller.buttonsGroup;
			Button_SwitchUserItem button = buttonObject.GetComponent<Button_SwitchUserItem>();
			button.saveData = save.Value;
			button.parentPopupSwitchAccounts = this;
			button.scroller = scroller;
			buttonObject.SetActiveRecursively(true);
			button.UpdateUI();
			_buttons.Add(button);
		}
		if (scroller != null)
		{
			scroller.RearrangeButtons();
		}
	}

	public int GetAccountCount()
	{
		return _buttons.Count;
	}
}
