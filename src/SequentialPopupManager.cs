/*
 * Shows game popups one at a time from a FIFO queue and keeps the pending ones in saved data so
 * they can be rebuilt after a restart. SequentialPopupItem carries the data for one popup; its
 * Init gives it a serializer and a guid once the game is fully loaded, or when forced.
 * QueuePopupItem enqueues an item and registers it with the SeqPopUpStateDataControl data manager,
 * or parks it in a pending list while the game loads. Update flushes that list, then opens the
 * next item whenever none is active. Only NextPopup or DeInit clear the active item, and NextPopup
 * also grants that popup's reward and deletes it from saved data.
 */
using System;
using System.Collections.Generic;
using BVModels;
using UnityEngine;

[Serializable]
public class SequentialPopupItem
{
    /// <summary>
    /// -1 means no guid has been assigned yet; Init requests a new one for any value below 1.
    /// </summary>
    public int guid = -1;
    public bool initted;
    public DeltaRemoteSerializable<SeqPopUpState> serializer;

    public bool hasBeenShown;

    public bool hideButtons { get; set; }

    public SequentialPopupType seqType;
    public QuestDef questDef;
    public GiftDef giftDef;
    public int giftCount;
    public int value;
    public int value2;
    public string buttonText = string.Empty;
    public string titleText = string.Empty;
    public string dialogText = string.Empty;
    public string friendNameText = string.Empty;
    public string yesNoOption = string.Empty;
    public IButtonResponder targetResponder;
    public Texture2D iconTexture;
    public bool saveMe { get; set; }
    public bool closeOnOkReleased { get; set; }
    public string analyticURI = string.Empty;
    public Action okReleasedCallback;

    /// <summary>
    /// Runs at most once per item, guarded by initted. Before the game is fully loaded it does
    /// nothing unless forceInit is true, and it leaves initted false so a later call can still
    /// succeed. A guid that is already set, as on restored items, is kept.
    /// </summary>
    public void Init(bool forceInit = false)
    {
        if (!initted && (SceneControl.gameFullyLoaded || forceInit))
        {
            initted = true;
            serializer = new DeltaRemoteSerializable<SeqPopUpState>(this);

            if (guid < 1)
                guid = MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("popUp");
        }
    }

    /// <summary>
    /// Defaults: buttons are visible, the item is saved and OK closes the dialog.
    /// </summary>
    public SequentialPopupItem()
	{
		hideButtons = false;
		saveMe = true;
		closeOnOkReleased = true;
	}
}

public class SequentialPopupManager : MonoSingleton<SequentialPopupManager>
{
    public Queue<SequentialPopupItem> itemQueue = new Queue<SequentialPopupItem>();
    /// <summary>
    /// The popup now on screen. While it is non-null Update opens nothing else, and only NextPopup
    /// or DeInit set it back to null.
    /// </summary>
    private SequentialPopupItem activeItem = null;
    /// <summary>
    /// Items queued before SceneControl.gameFullyLoaded became true. Update moves them into
    /// itemQueue on the first loaded frame.
    /// </summary>
    private List<SequentialPopupItem> _popupsTryingToComeUpDuringInit = new List<SequentialPopupItem>();

    /// <summary>
    /// Items waiting in the pending list are not counted, so this can return true while popups
    /// still wait for loading to finish.
    /// </summary>
    public bool IsInactive()
    {
        return (itemQueue.Count == 0 && activeItem == null);
    }

    /// <summary>
    /// Rebuilds popups from saved SeqPopUpState entries, but only in the player's own den. The
    /// callback runs in every case, even when nothing is restored.
    /// </summary>
    public void restorePopUps(Action callBack)
    {
        if ((SeqPopUpStateDataControl.instance.dataManager.voItems.serializableItems.Count > 0) && (UserControl.IsMyDen == true))
        {
            // Holds one slot per saved entry plus one. Slots for entries that fail a lookup, and
            // the spare slot, stay null and are skipped when queuing.
            SequentialPopupItem[] popUpsToQueue = new SequentialPopupItem[SeqPopUpStateDataControl.instance.dataManager.voItems.serializableItems.Count + 1];
            int i = 0;

            foreach (KeyValuePair<int, SeqPopUpState> kvp in SeqPopUpStateDataControl.instance.dataManager.voItems.serializableItems)
            {
                // Raises lastAssignedPopUpGUID to the largest saved guid. For example, saved guids
                // 3 and 7 with a last value of 5 leave it at 7.
                if (kvp.Value.guid > MonoSingletonNoCreate<NetworkControl>.instance.guidControl.lastAssignedPopUpGUID)
                    MonoSingletonNoCreate<NetworkControl>.instance.guidControl.lastAssignedPopUpGUID = kvp.Value.guid;
                SequentialPopupItem inItem = new SequentialPopupItem
                {
                    guid = kvp.Value.guid,
                    seqType = (SequentialPopupType)kvp.Value.seqType,
                    titleText = kvp.Value.titleText,
                    value = kvp.Value.value,
                    dialogText = kvp.Value.dialogText

                };

                if (!inItem.saveMe)
                    continue;

                if (inItem.seqType == SequentialPopupType.QuestComplete)
                {
                    // An entry with a null or empty questID is logged and dropped, and so is one
                    // whose quest def cannot be found.
                    if (string.IsNullOrEmpty(kvp.Value.questID) && (kvp.Value.questID != " "))
                    {
                        Debug.LogError("*** QuestId is null for sequential popup with title=" + inItem.titleText + " dialogText=" + inItem.dialogText);

                        popUpsToQueue[i] = null;
                        i++;
                        continue;
                    }

                    QuestDef nQuestDef = MonoSingleton<QuestData>.instance.GetQuestDefWithDefID(kvp.Value.questID);
                    if (nQuestDef == null)
                    {
                        Debug.LogError("*** QuestDef is null for sequential popup with title=" + inItem.titleText + " dialogText=" + inItem.dialogText);

                        popUpsToQueue[i] = null;
                        i++;
                        continue;
                    }

                    inItem.questDef = nQuestDef;
                }
                else if (inItem.seqType == SequentialPopupType.Gift)
                {
                    // An empty giftID is logged and the entry dropped, and so is one whose gift
                    // def cannot be found.
                    if (kvp.Value.giftID == string.Empty)
                    {
                        Debug.LogError("*** giftID is null for sequential popup with title=" + inItem.titleText + " dialogText=" + inItem.dialogText);

                        popUpsToQueue[i] = null;
                        i++;
                        continue;
                    }

                    GiftDef nGiftDef = MonoSingleton<QuestData>.instance.GetGiftDefWithID(kvp.Value.giftID);
                    if (nGiftDef == null)
                    {
                        Debug.LogError("*** giftDef is null for sequential popup with title=" + inItem.titleText + " dialogText=" + inItem.dialogText);
                        popUpsToQueue[i] = null;
                        i++;
                        continue;
                    }

                    inItem.giftDef = nGiftDef;
                }

				// Runs for every type, not just Gift: any giftID other than empty or "-1" replaces
				// giftDef with a fresh lookup.
				if (kvp.Value.giftID != string.Empty && kvp.Value.giftID != "-1")
				{
					inItem.giftDef = MonoSingleton<QuestData>.instance.GetGiftDefWithID(kvp.Value.giftID);
				}

                // Forced so the item gets its serializer even before the game is fully loaded; a
                // saved guid of 1 or more is kept.
                inItem.Init(true);

                popUpsToQueue[i] = inItem;
                i++;
            }

            // Items are queued in the saved dictionary's order. Without forceInit they go to the
            // pending list if loading has not finished.
            for (int j = 0; j < popUpsToQueue.Length; j++)
            {
                if (popUpsToQueue[j] != null)
                    QueuePopupItem(popUpsToQueue[j]);
            }
        }

        callBack();
    }

    /// <summary>
    /// Once the game is loaded, or forceInit is set, the item is initialised, queued and added to
    /// the data manager so it is saved. Otherwise it is held in the pending list, and Update queues
    /// it later, at which point addChild runs.
    /// </summary>
    public void QueuePopupItem(SequentialPopupItem inItem, bool forceInit = false)
    {
        if (SceneControl.gameFullyLoaded || forceInit)
        {
            inItem.Init(forceInit);

            itemQueue.Enqueue(inItem);

			SeqPopUpStateDataControl.instance.dataManager.addChild(inItem);
		}
        else
        {
            _popupsTryingToComeUpDuringInit.Add(inItem);
        }
    }

    private void Awake()
    {
        activeItem = null;
    }

    private void Update()
    {
        // Nothing happens until the game is fully loaded, so both pending and queued items wait.
        if (!SceneControl.gameFullyLoaded)
            return;

        if (_popupsTryingToComeUpDuringInit.Count > 0)
        {
            // gameFullyLoaded is now true, so each call enqueues the item instead of adding it
            // back to the list being iterated.
            for (int i = 0; i < _popupsTryingToComeUpDuringInit.Count; i++)
            {
                QueuePopupItem(_popupsTryingToComeUpDuringInit[i]);
            }

            _popupsTryingToComeUpDuringInit.Clear();
        }

        // Only one popup shows at a time: the next one is dequeued only after activeItem has been
        // cleared. Each case fills the named HUD prefab from the item, marks it sequential and
        // shows it.
        if (itemQueue.Count > 0 && activeItem == null)
        {
            // Get next item
            activeItem = itemQueue.Dequeue();

            // Bring up popup
            switch (activeItem.seqType)
            {
                case SequentialPopupType.QuestComplete:
                    Popup_Quest_Complete questPopup =
                        (Popup_Quest_Complete)HUDManager.instance.GetPopupPrefabWithName("Quest_Complete");

                    questPopup.questDef = activeItem.questDef;
                    questPopup.isSequential = true;

                    HUDManager.instance.ShowPopup("Quest_Complete", false, false);
                    break;
                case SequentialPopupType.Gift:
                    Popup_Gift giftPopup =
                        (Popup_Gift)HUDManager.instance.GetPopupPrefabWithName("Gift");

                    giftPopup.giftDef = activeItem.giftDef;
                    giftPopup.isSequential = true;
                    HUDManager.instance.ShowPopup("Gift", false, false);
                    break;
                case SequentialPopupType.LevelUp:
                    // Level-up popups leave saved data as soon as they are shown, so a restart
                    // does not bring them back.
                    SeqPopUpStateDataControl.instance.dataManager.removeChild(activeItem);
                    activeItem.saveMe = false;

                    Popup_Level_Up levelPopup =
                        (Popup_Level_Up)HUDManager.instance.GetPopupPrefabWithName("Level_Up");

                    levelPopup.levelNum = activeItem.value;
                    levelPopup.isSequential = true;
                    HUDManager.instance.ShowPopup("Level_Up", false, false);
                    break;
                case SequentialPopupType.TutorialDialog:

                    Popup_Tutorial_Dialog tutorialDialogPopup =
                        (Popup_Tutorial_Dialog)HUDManager.instance.GetPopupPrefabWithName("Tutorial_Dialog");

                    tutorialDialogPopup.dialogText = activeItem.dialogText;
                    tutorialDialogPopup.isSequential = true;
                    tutorialDialogPopup.analyticURI = activeItem.analyticURI;

                    HUDManager.instance.ShowPopup("Tutorial_Dialog", false, false);
                    break;
                case SequentialPopupType.TutorialDialogNoOk:

                    Popup_Tutorial_Dialog_No_Ok tutorialDialogPopupNoOk = (Popup_Tutorial_Dialog_No_Ok)HUDManager.instance.GetPopupPrefabWithName("Tutorial_Dialog_No_Ok");
                    tutorialDialogPopupNoOk.dialogText = activeItem.dialogText;
                    tutorialDialogPopupNoOk.isSequential = true;

                    HUDManager.instance.ShowPopup("Tutorial_Dialog_No_Ok", false, false);
                    break;
                case SequentialPopupType.YesNoDialog:
                    Popup_YesNo_Dialog yesNoDialogPopup = (Popup_YesNo_Dialog)HUDManager.instance.GetPopupPrefabWithName("YesNo_Dialog");

                    yesNoDialogPopup.dialogText = activeItem.dialogText;
                    yesNoDialogPopup.yesNoOption = activeItem.yesNoOption;
                    yesNoDialogPopup.yesNoResponder = activeItem.targetResponder;
                    yesNoDialogPopup.isSequential = true;

                    HUDManager.instance.ShowPopup("YesNo_Dialog", false, false);
                    break;
                case SequentialPopupType.NoMoney:
                    Popup_OK_Dialog okDialogPopup = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("OK_Dialog");

                    okDialogPopup.titleLabel.text = activeItem.titleText;
                    okDialogPopup.dialogText = activeItem.dialogText;
                    okDialogPopup.isSequential = true;

                    HUDManager.instance.ShowPopup("OK_Dialog", false, false);
                    break;
                case SequentialPopupType.StarGiftFromFriend:

                    Popup_Gift_From_Friend friendGiftPopup = (Popup_Gift_From_Friend)HUDManager.instance.GetPopupPrefabWithName("Gift_From_Friend");
                    friendGiftPopup.dialogText = activeItem.dialogText;
                    friendGiftPopup.isSequential = true;
                    friendGiftPopup.isStars = true;

                    // Without a texture, the prefab's current icon material is left as it is.
                    if (activeItem.iconTexture != null)
                    {
                        friendGiftPopup.iconUserImage.gameObject.renderer.material.mainTexture = activeItem.iconTexture;
                    }

                    HUDManager.instance.ShowPopup("Gift_From_Friend", false, false);
                    break;
                case SequentialPopupType.GemsGiftFromFriend:

                    Popup_Gift_From_Friend gemGiftPopup = (Popup_Gift_From_Friend)HUDManager.instance.GetPopupPrefabWithName("Gift_From_Friend");
                    gemGiftPopup.dialogText = activeItem.dialogText;
                    gemGiftPopup.isSequential = true;
                    gemGiftPopup.isStars = false;                    

                    if (activeItem.iconTexture != null)
                    {
                        gemGiftPopup.iconUserImage.gameObject.renderer.material.mainTexture = activeItem.iconTexture;
                    }

                    HUDManager.instance.ShowPopup("Gift_From_Friend", false, false);
                    break;
                case SequentialPopupType.StarGiftToShare:
                    Popup_Star_Gift_To_Share shareStarsPopup = (Popup_Star_Gift_To_Share)HUDManager.instance.GetPopupPrefabWithName("Star_Gift_To_Share");
                    shareStarsPopup.labelDescription.text = activeItem.dialogText;
                    shareStarsPopup.isSequential = true;
                    HUDManager.instance.ShowPopup("Star_Gift_To_Share", false, false);
                    break;
                case SequentialPopupType.SplashSingleButton:
                    Popup_OK_Dialog popUpDialogSingleButton = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("OK_Dialog");

                    popUpDialogSingleButton.titleLabel.text = activeItem.titleText;
                    popUpDialogSingleButton.dialogText = activeItem.dialogText;

                    if (!string.IsNullOrEmpty(activeItem.buttonText))
                    {
                        popUpDialogSingleButton.SetButtonText(activeItem.buttonText);
                    }

                    popUpDialogSingleButton.isSequential = true;
                    popUpDialogSingleButton.closeOnOkReleased = activeItem.closeOnOkReleased;
                    popUpDialogSingleButton.okReleasedCallBack = activeItem.okReleasedCallback;

                    HUDManager.instance.ShowPopup("OK_Dialog", false, true);
                    // Button visibility is set after ShowPopup, from the item's hideButtons flag.
                    if (activeItem.hideButtons)
                    {
                        popUpDialogSingleButton.hideOkButton();
                    }
                    else
                    {
                        popUpDialogSingleButton.showOkButton();
                    }

                    break;
                case SequentialPopupType.SplashAlertNoCloseButton:
                    Popup_OK_Dialog splashAlertNoCloseButtonDialog = (Popup_OK_Dialog)HUDManager.instance.GetPopupPrefabWithName("No_OK_Dialog");
                    splashAlertNoCloseButtonDialog.titleLabel.text = activeItem.titleText;
                    splashAlertNoCloseButtonDialog.dialogText = activeItem.dialogText;
                    splashAlertNoCloseButtonDialog.isSequential = true;
                    splashAlertNoCloseButtonDialog.okReleasedCallBack = activeItem.okReleasedCallback;
                    HUDManager.instance.ShowPopup("No_OK_Dialog", false, true);
                    break;
                case SequentialPopupType.StarRewardFromFacebookAction:

                    Popup_Star_Gift_To_Share starPopup = (Popup_Star_Gift_To_Share)HUDManager.instance.GetPopupPrefabWithName("Star_Reward");

                    starPopup.titleLabel.text = activeItem.titleText;
                    starPopup.labelDescription.text = activeItem.dialogText;
                    starPopup.isSequential = true;

                    HUDManager.instance.ShowPopup("Star_Reward", false, false);

                    break;
                case SequentialPopupType.DailyBonus:

                    Popup_Daily_Bonus dailyBonusPopup = (Popup_Daily_Bonus)HUDManager.instance.GetPopupPrefabWithName("Daily_Bonus");

                    dailyBonusPopup.currentDailyItem = activeItem.value;
                    dailyBonusPopup.isSequential = true;

                    HUDManager.instance.ShowPopup("Daily_Bonus", false, false);
                    break;
                // Unknown types show nothing but still become activeItem, so the queue waits until
                // NextPopup or DeInit clears it.
                default:
                    break;

            }

            activeItem.hasBeenShown = true;
        }
    }

	/// <summary>
	/// Grants the reward for the popup that just closed, deletes it from saved data, clears
	/// activeItem and runs Update at once, so the next queued popup can open in the same frame.
	/// With no active item it only clears and runs Update.
	/// </summary>
	public void NextPopup()
	{
		SequentialPopupItem _savedActiveItem = null;
		if(activeItem != null)
		{
			// Save the active item before setting it to null since we need
			// to pass it to removeChild() on the dataManager.
			_savedActiveItem = activeItem;
			
			// Clear out the Popup
			switch(activeItem.seqType)
			{
			case SequentialPopupType.QuestComplete:
				
				// Gives stars when the quest gives any, otherwise gems, even if giveGems is 0;
				// experience is added in both cases. For example, giveStars 5 adds 5 stars and no
				// gems.
				if(activeItem.questDef.giveStars > 0)
				{
					PlayerData.instance.AddStars(activeItem.questDef.giveStars);
                    
                    LoggingControl.logCurrencyAction(LogCurrencyType.Stars, activeItem.questDef.giveStars, PlayerData.instance.stars, LogCurrencySourceType.GoalComplete, LogCurrencySourceId.None, "-1");
                }
				else
				{
					PlayerData.instance.AddGems(activeItem.questDef.giveGems);
					
                    LoggingControl.logCurrencyAction(LogCurrencyType.Gems, activeItem.questDef.giveGems, PlayerData.instance.gems, LogCurrencySourceType.GoalComplete, LogCurrencySourceId.None, activeItem.questDef.defID);
                }
                
				PlayerData.instance.AddExperience(activeItem.questDef.giveExp, true);
				
				LoggingControl.logGoalAction(activeItem.questDef.defID);
				break;
			case SequentialPopupType.Gift:
				
				// Give gift
                string giftItemID = activeItem.giftDef.GetGiftID();
                // Grants only the first matching reward: an inventory item when the gift ID is not
                // "-1", else stars, else gems.
                if (giftItemID != "-1")
                {
				    PlayerData.instance.AddInventoryItemWithDefID(activeItem.giftDef.GetGiftID());
                }
                else if (activeItem.giftDef.giveStars > 0)
                {
                    PlayerData.instance.AddStars(activeItem.giftDef.giveStars);
                }
                else if (activeItem.giftDef.giveGems > 0)
                {
                    PlayerData.instance.AddGems(activeItem.giftDef.giveGems);
                }                
				break;
				
			case SequentialPopupType.StarGiftFromFriend:
                PlayerData.instance.AddStars(activeItem.giftCount);
				break;
				
			case SequentialPopupType.GemsGiftFromFriend:

                PlayerData.instance.AddGems(activeItem.giftCount);

                LoggingControl.logCurrencyAction(LogCurrencyType.Gems, activeItem.giftCount, PlayerData.instance.gems, LogCurrencySourceType.UserGemGift, LogCurrencySourceId.None, "-1");
				
				break;
				
			case SequentialPopupType.StarGiftToShare:
				// Adds value to the player's star gifts, not to their stars.
				PlayerData.instance.AddStarGifts(activeItem.value);				
				
				LoggingControl.logCurrencyAction(LogCurrencyType.Stars, activeItem.giftCount, PlayerData.instance.stars, LogCurrencySourceType.UserStarGift, LogCurrencySourceId.None, "-1");
				break;
				
			case SequentialPopupType.StarRewardFromFacebookAction:
			 	
                PlayerData.instance.AddStars(activeItem.value);

                LoggingControl.logCurrencyAction(LogCurrencyType.Stars, activeItem.value, PlayerData.instance.stars, LogCurrencySourceType.LikingTTFB, LogCurrencySourceId.None, "-1");
				
				break;
			// Level-up and yes/no popups grant nothing here, and other unlisted types also fall
			// through to removal.
			case SequentialPopupType.LevelUp:
				break;
			case SequentialPopupType.YesNoDialog:
				break;
			}
			
			// Clear it out of the database and it will not
			// reappear if the app is closed and reopened
            SeqPopUpStateDataControl.instance.dataManager.removeChild(_savedActiveItem);
		}
		
		// Set active item to null
		activeItem = null;
		
		// Call update to speed things along so no frames are wasted
		Update();
	}

    /// <summary>
    /// Empties the queue, the pending list and activeItem without touching the data manager, so
    /// saved entries can still be restored later.
    /// </summary>
    public void DeInit()
    {
        MonoSingleton<SequentialPopupManager>.instance.itemQueue.Clear();
        MonoSingleton<SequentialPopupManager>.instance.activeItem = null;

        _popupsTryingToComeUpDuringInit.Clear();
    }
}
