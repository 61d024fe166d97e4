/*
 * Announces a newly born bunny with its species name and icon, and offers a one-time reward for
 * sharing it on Facebook. The caller must set itemDef and breedSpeciesDef before Show, because
 * UpdateUI and the button coroutine read both. Show hides all three buttons and a coroutine brings
 * them back after 1.5 seconds. OnSuccessfulPost records the share for the species and queues the
 * star reward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Popup_Bunny_Birth : Popup
{
    public exSpriteFont speciesLabel;
    public TextureLoader iconLoader;
    public GameObject buttonFB;
    public GameObject buttonClose;
    public GameObject iconStarsFB;
    public exSpriteFont labelStarsFB;

    /// <summary>
    /// Not serialized, so these hold only what code assigns at runtime.
    /// </summary>
    [System.NonSerialized]
    public InventoryItemDef itemDef;
    [System.NonSerialized]
    public BreedSpeciesDef breedSpeciesDef;

    public override void Show()
    {
        base.Show();

        buttonFB.SetActiveRecursively(false);
        iconStarsFB.SetActiveRecursively(false);
        buttonClose.SetActiveRecursively(false);

        StartCoroutine(DelayedShowButtons());

        UpdateUI();
    }

    IEnumerator DelayedShowButtons()
    {
        yield return new WaitForSeconds(1.5f);

        buttonClose.SetActiveRecursively(true);
        // Sharing is offered only once the entire tutorial is complete.
        if (!MonoSingleton<TutorialManager>.instance.IsEntireTutorialCompleted())
        {
            buttonFB.SetActiveRecursively(false);
            iconStarsFB.SetActiveRecursively(false);
        }
        else
        {
            buttonFB.SetActiveRecursively(true);

            int sharedAmount = CountData.instance.GetCount(breedSpeciesDef.defID, CountType.BunnyBirthShared);
            // A count of zero means this species has never been shared, so the star icon and its
            // reward amount appear only in that case.
            iconStarsFB.SetActiveRecursively(sharedAmount == 0);
            if (sharedAmount == 0)
            {
                labelStarsFB.text = breedSpeciesDef.postBirthStarReward.ToString();
            }
        }
    }

    public override void UpdateUI()
    {
        speciesLabel.text = breedSpeciesDef.storeName;
        iconLoader.SetTextureAndReload(itemDef.iconName, string.Empty);
    }

    public override void ButtonRelease(string inAction)
    {
        switch (inAction)
        {
            case "FBShare":
                MonoSingletonNoCreate<FacebookControl>.instance.PostBirthAnnoucement(breedSpeciesDef, itemDef);
                break;

        }
        base.ButtonRelease(inAction);
    }

    public void OnSuccessfulPost(BreedSpeciesDef inSpeciesDef)
    {
        if (inSpeciesDef != null)
        {
            int sharedAmount = CountData.instance.GetCount(breedSpeciesDef.defID, CountType.BunnyBirthShared);
            // The count is incremented before the reward is queued, so later successful posts for
            // this species skip the reward.
            if (sharedAmount == 0)
            {
                CountData.instance.IncrementCount(inSpeciesDef.defID, CountType.BunnyBirthShared, 1);

                int starReward = inSpeciesDef.postBirthStarReward;
                SequentialPopupItem starRewardPopupItem = new SequentialPopupItem();
				starRewardPopupItem.seqType				= SequentialPopupType.StarRewardFromFacebookAction;
				starRewardPopupItem.value				= starReward;
                starRewardPopupItem.titleText		    = "Here's Your Reward";
                starRewardPopupItem.dialogText		    = "Thanks for helping us\nspread the word";

                MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(starRewardPopupItem);
            }
        }

        // The share button and star icon are hidden whether or not a reward was given.
        buttonFB.SetActiveRecursively(false);
        iconStarsFB.SetActiveRecursively(false);
    }
}
