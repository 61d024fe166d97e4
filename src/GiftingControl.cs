/*
 * Collects incoming gifts and star awards and turns them into queued sequential popups once the
 * main tutorial is complete. addGift and addAward fill queues. processGifts flushes awards at
 * once, then sends every queued gift id to NetworkControl for verification, and _processing blocks
 * overlapping rounds. giftsVerified keeps only gifts the reply marks verified and useStar accepts.
 * parseVerifiedGifts merges Star and Gems gifts of the same sender and type into one counted
 * popup. doneProcessingGiftsAwards then drops the submitted ids and starts another round while
 * anything is still queued. A blacklist of sender keys backs canGiftToPlayer, and sendGift posts
 * gifts and deducts sent amounts locally.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BVRoles;
using skCollisionDetectors;

public class GiftingControl : MonoSingletonNoCreate<GiftingControl>
{
    // Gift GENERIC
    private List<int> _awards;
    /// <summary>
    /// Ids submitted in the current verification round. They are removed from _gifts when the round
    /// ends, whether or not they were verified.
    /// </summary>
    private List<string> _processedGifts;
    /// <summary>
    /// Gift payloads keyed by their "_id" text. The first payload added for an id wins.
    /// </summary>
    private Dictionary<string, Dictionary<string, object>> _gifts;
    /// <summary>
    /// Maps each submitted id back to its payload, so verified ids in the reply can be resolved.
    /// </summary>
    private Dictionary<string, object> _giftsPendingVerification;
    /// <summary>
    /// Payloads accepted from the latest verification reply, cleared once they have been parsed.
    /// </summary>
    private List<Dictionary<string, object>> _giftsVerified;
    private bool _processing;
    private bool _blockedProcessRequest;
    /// <summary>
    /// Keys take the form accountType_socialId, and a value of true blocks gifting to that player.
    /// </summary>
    private Dictionary<string, bool> _giftToPlayerBlackList;
    /// <summary>
    /// Summed "gV" values per sender-and-type key for the current verified batch. parseGift reads
    /// these to set popup counts.
    /// </summary>
    private Dictionary<string, int> giftsFromCount = new Dictionary<string, int>();

    public override void InitFromSingleton()
    {
        Reset();
    }

    public void Reset()
    {
        // Only these collections are replaced. The pending, verified and count collections keep
        // their contents.
        _blockedProcessRequest = false;
        _awards = new List<int>();
        _processedGifts = new List<string>();
        _gifts = new Dictionary<string, Dictionary<string, object>>();
        _giftToPlayerBlackList = new Dictionary<string, bool>();
    }

    public void addGift(Dictionary<string, object> gift )
    {
        // A repeated id is ignored, even while the first copy still awaits verification. A gift
        // without "_id" makes the indexer throw.
        if ( !_gifts.ContainsKey(gift["_id"].ToString()))
        {
            _gifts[gift["_id"].ToString()] = gift;
        }
    }

    public void addAward(int stars)
    {
        _awards.Add(stars);
    }

    public void addToPermissionsBlackList(string socialAccountType, string socialId)
    {
        // The key format must match the one canGiftToPlayer builds.
        _giftToPlayerBlackList[socialAccountType + "_" + socialId] = true;
    }

    public void setGiftingPermissionsBlackList(List<object> giftingBlackList)
    {
        _giftToPlayerBlackList = new Dictionary<string, bool>();
        // The foreach casts each element to string, so a non-string element throws. Entries equal
        // to "empty" are skipped.
        foreach(string blacklistin in giftingBlackList)
        {
            if(blacklistin != "empty")
                _giftToPlayerBlackList[blacklistin] = true;
        }
    }

    public bool canGiftToPlayer(string socialAccountType, string socialId)
    {
        string buddy = socialAccountType + "_" + socialId;
        // With no blacklist at all, gifting is allowed.
        if (_giftToPlayerBlackList == null || string.IsNullOrEmpty(buddy))
            return true;

        //If dictionary contains social network friend id, check if boolean value is true.
        //True value means that socialAccountType + "_" + socialId is in the blacklist.
        //   So the player hasn't allowed to gift to that friend, otherwise allow gifting
        if(_giftToPlayerBlackList.ContainsKey(buddy) && _giftToPlayerBlackList[buddy] == true)
            return false;
        else
            return true;
    }

    public void receiveGift( Dictionary<string, object> gift)
    {
        // Gifts received here skip verification. Their popup count comes from whatever
        // giftsFromCount still holds from the last verified batch.
        parseGift(gift);
    }

    public void processGifts()
    {
        // Before the tutorial is complete nothing happens and the queues keep their contents.
        if (!MonoSingleton<TutorialManager>.instance.IsMainTutorialCompleted()) return;
        // During a round, new work waits. doneProcessingGiftsAwards rechecks the queues when the
        // round ends.
        if (_processing) return;

        if(_awards != null && _awards.Count > 0)
        {
            foreach (int stars in _awards)
            {
                SequentialPopupItem popupItem = new SequentialPopupItem();
                // Example: 3 gives "Here are 3 Star gifts", while 1 or less gives the singular
                // text.
                if (stars > 1)
                {
                    popupItem.dialogText = "Here are " + stars + " Star gifts";
                }
                else
                {
                    popupItem.dialogText = "Here is a Star gift";
                }

                popupItem.seqType = SequentialPopupType.StarGiftToShare;
                popupItem.value = stars;
                MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(popupItem);
            }
            _awards.Clear();
        }

        if ( _gifts != null && _gifts.Count > 0)
        {
            // Set before sending, so any processGifts call made before the round finishes returns
            // early.
            _processing = true;
            verifyGifts();
        }

        // When nothing was sent for verification, the round closes here, and the empty queues stop
        // any re-run.
        if (!_processing)
        {
            doneProcessingGiftsAwards();
        }
    }

    private void parseVerifiedGifts()
    {
        // Counts start fresh for each verified batch.
        giftsFromCount = new Dictionary<string, int>();

        if (_giftsVerified != null && _giftsVerified.Count > 0)
        {
            foreach (Dictionary<string, object> giftMessage in _giftsVerified)
            {
                if (giftMessage.ContainsKey("gFrSat") && giftMessage.ContainsKey("gFrSid") && giftMessage.ContainsKey("gT"))
                {
                    // Converting the parsed number to GiftTypes puts the enum name into the key,
                    // the same form parseGift builds.
                    string giftFromKeyId = giftMessage["gFrSat"].ToString() + "_" + giftMessage["gFrSid"].ToString() + "_" + (GiftTypes)(int.Parse(giftMessage["gT"].ToString()));
                    if ((giftMessage.ContainsKey("gT") && int.Parse(giftMessage["gT"].ToString())== (int)GiftTypes.Star) || (int.Parse(giftMessage["gT"].ToString()) == (int)GiftTypes.Gems))
                    {
                        if (!giftsFromCount.ContainsKey(giftFromKeyId))
                        {
                            // The first gift for a key keeps its payload and starts the total at
                            // its "gV". Each later one adds to that total and is flagged "gD", so
                            // only the first shows, carrying the sum. Example: three Star gifts of
                            // 1 from one sender give one popup with a count of 3.
                            giftsFromCount[giftFromKeyId] = int.Parse(giftMessage["gV"].ToString());
                        }
                        else
                        {
                            giftsFromCount[giftFromKeyId] += int.Parse(giftMessage["gV"].ToString());
                            giftMessage["gD"] = true;  //delete this gift.
                        }
                    }
                }
            }
            foreach (Dictionary<string, object> giftMessage in _giftsVerified)
            {
                if (!giftMessage.ContainsKey("gD"))
                {
                 // parseGift reads giftsFromCount, so this second pass must run after the totals
                 // are complete.
                 parseGift(giftMessage);
                }
            }
        }
        _giftsVerified = new List<Dictionary<string, object>>();
        doneProcessingGiftsAwards();
    }

    private void verifyGifts()
    {
        _giftsPendingVerification = new Dictionary<string, object>();

        // One entry is built for each queued gift id.
        Hashtable[] ids = new Hashtable[_gifts.Count];
        int idx = 0;

        foreach(KeyValuePair<string, Dictionary<string, object>> kvp in _gifts)
        {
            _processedGifts.Add(kvp.Key);

            _giftsPendingVerification[kvp.Key] = kvp.Value;

            Hashtable temp = new Hashtable();
            // The id goes out through StarUp.Process. Reply ids are URL-unescaped and mapped back
            // with StarDown.DeProcess before lookup.
            temp["_id"] = StarUp.Process(kvp.Key);
            temp["gP"] = 1;

            ids[idx] = temp;
            idx ++;
        }

        delegateNetworkData successDel = new delegateNetworkData(giftsVerified);

        // On failure the round is closed directly, so queued ids are still cleared and _processing
        // resets.
        MonoSingletonNoCreate<NetworkControl>.instance.verifyGifts(ids, successDel, new delegateNetworkData(doneProcessingGiftsAwards));
    }

    public void giftsVerified(System.Object dataObj = null, string binary = "")
    {
        try
        {
            if (_giftsVerified == null)
                _giftsVerified = new List<Dictionary<string, object>>();

            // A reply that is not a List<object> throws here, and the catch below closes the
            // round.
            List<object> data = (List<object>)dataObj;

            // The reply must hold a dictionary with a "gVr" list as its first element. Otherwise
            // nothing is accepted.
            if (data != null && data[0] != null && data[0] is Dictionary<string, object> && (data[0] as Dictionary<string, object>).ContainsKey("gVr"))
            {


                foreach (Dictionary<string, object> verify in (data[0] as Dictionary<string, object>)["gVr"] as List<object>)
                {
                    // Only entries flagged true in "gVd" are considered. All other ids are dropped
                    // when the round ends.
                    if ((bool)verify["gVd"])
                    {
                        string giftId = StarDown.DeProcess(WWW.UnEscapeURL(verify["_id"].ToString()));

                        // An id that useStar rejects is skipped. An id missing from the pending
                        // map throws, which the catch below handles.
                        if ( (GlobalDataControl.instance.dataManager as GlobalDataManager).useStar(giftId) )
                        {
                            _giftsVerified.Add(_giftsPendingVerification[giftId] as Dictionary<string, object>);
                        }
                    }
                }
            }

            if ( _giftsVerified.Count > 0)
            {
                parseVerifiedGifts();
            }
            else
            {
                doneProcessingGiftsAwards();
            }
        }
        catch(System.Exception ex)
        {
            // Any failure is logged silently and the round is still closed, so _processing cannot
            // stay stuck at true.
            MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(ex, this);
            doneProcessingGiftsAwards();
        }
    }

    private void doneProcessingGiftsAwards(System.Object dataObj = null, string binary = "")
    {
        // Clears the round flag, then removes every submitted id from _gifts, including ids that
        // failed verification.
        _processing = false;

        foreach(string gift in _processedGifts)
        {
            _gifts.Remove(gift);
        }
        _processedGifts.Clear();

        if (_blockedProcessRequest)
        {
            _blockedProcessRequest = false;
            processGifts();
        }
        else if (_gifts.Count > 0 || _awards.Count > 0)
        {
            // Gifts or awards added during the round trigger a fresh round. The recursion stops
            // once both queues are empty.
            processGifts();
        }
    }

    private void parseGift(Dictionary<string, object> giftMessage)
    {
        // A gift needs its sender fields, type and value before any popup is built.
        if (giftMessage.ContainsKey("gFrSat") && giftMessage.ContainsKey("gFrSid") && giftMessage.ContainsKey("gT") && giftMessage.ContainsKey("gV") && giftMessage.ContainsKey("gT"))
        {
            //Start of gift types
            GiftTypes giftType = (GiftTypes)(int.Parse(giftMessage["gT"].ToString()));
            // Casting an int to an enum does not validate it, so this drops unknown type numbers.
            if (System.Enum.IsDefined(typeof(GiftTypes), giftType))
            {
                switch (giftType)
                {
                    //Star Gift
                    case GiftTypes.Star:
                        {
                            BVBuddy buddy = MonoSingleton<BuddyControl>.instance.getBuddyBySocialAccount(giftMessage["gFrSat"].ToString(), giftMessage["gFrSid"].ToString());
                            // Gifts from buddies not found, or without hasBVille or an alias,
                            // produce no popup.
                            if (buddy != null && buddy.hasBVille && buddy.alias != null && buddy.alias.Length > 0)
                            {
                                SequentialPopupItem popupItem = new SequentialPopupItem();
                                GiftDef starGiftDef = new GiftDef();
                                starGiftDef.isStar = true;
                                popupItem.giftDef = starGiftDef;

                                string keyFromBuddy = giftMessage["gFrSat"].ToString() + "_" + giftMessage["gFrSid"].ToString() + "_" + (GiftTypes)(int.Parse(giftMessage["gT"].ToString()));
                                if (giftsFromCount.ContainsKey(keyFromBuddy) && giftsFromCount[keyFromBuddy] > 0)
                                {
                                    popupItem.giftCount = giftsFromCount[keyFromBuddy];
                                }

                                // A non-blank "gM" message replaces the default text after
                                // URL-unescaping.
                                if (giftMessage.ContainsKey("gM") && giftMessage["gM"].ToString().Trim() != string.Empty)
                                {
                                    popupItem.dialogText = WWW.UnEscapeURL(giftMessage["gM"].ToString());
                                }
                                else
                                {
                                    // Example: a count of 5 reads "... has sent you 5 Stars!". A
                                    // count of 1 or less gives " a Star!". "{0:n0}" groups
                                    // thousands in the current culture, so 1200 may read "1,200".
                                    popupItem.dialogText = buddy.alias.ToString() + " has sent you "  + (popupItem.giftCount <= 1  ? " a Star!" : string.Format("{0:n0}", popupItem.giftCount) + " Stars!") + string.Empty;
                                }
                                popupItem.seqType = SequentialPopupType.StarGiftFromFriend;
                                popupItem.iconTexture = buddy.profilePic;

                                MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(popupItem);
                            }
                        }
                        break;
                    //Gems Gift
                    case GiftTypes.Gems:
                        {
                            BVBuddy buddy = MonoSingleton<BuddyControl>.instance.getBuddyBySocialAccount(giftMessage["gFrSat"].ToString(), giftMessage["gFrSid"].ToString());
                            if (buddy != null && buddy.hasBVille && buddy.alias != null && buddy.alias.Length > 0)
                            {
                                SequentialPopupItem popupItem = new SequentialPopupItem();

                                GiftDef gemsGiftDef = new GiftDef();
                                gemsGiftDef.isGems = true;
               
                                popupItem.giftDef = gemsGiftDef;

                                string keyFromBuddy = giftMessage["gFrSat"].ToString() + "_" + giftMessage["gFrSid"].ToString() + "_" + (GiftTypes)(int.Parse(giftMessage["gT"].ToString()));
                                if (giftsFromCount.ContainsKey(keyFromBuddy) && giftsFromCount[keyFromBuddy] > 0)
                                {
                                    popupItem.giftCount = giftsFromCount[keyFromBuddy];
                                }

                                if (giftMessage.ContainsKey("gM") && giftMessage["gM"].ToString().Trim() != string.Empty)
                                {
                                    popupItem.dialogText = WWW.UnEscapeURL(giftMessage["gM"].ToString());
                                }
                                else
                                {
                                    // Built the same way as the Star text, with the Gems wording.
                                    popupItem.dialogText = buddy.alias.ToString() + " has sent you " + (popupItem.giftCount <= 1 ? " a Gem!" : string.Format("{0:n0}", popupItem.giftCount) + " Gems!") + string.Empty;
                                }
                                popupItem.seqType = SequentialPopupType.GemsGiftFromFriend;
                                popupItem.iconTexture = buddy.profilePic;

                                MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(popupItem);
                            }
                        }
                        break;
                    //Furniture Gift
                    case GiftTypes.Furniture:
                        // Furniture and Bunny gifts produce no popup.
                        break;
                    //Bunny Gift
                    case GiftTypes.Bunny:
                        break;
                }
            }
        }
    }

    //Send gifts
    public void sendGift(string buddySocialNetwork, string buddySocialId, GiftTypes giftType, int value)
    {        
        delegateNetworkData successDel = new delegateNetworkData(giftSent);
        // The request goes out first. The local deduction below does not wait for the reply.
        MonoSingletonNoCreate<NetworkControl>.instance.sendGift(buddySocialNetwork, buddySocialId, (int)giftType, value, successDel);
        //if you are sending a star, SUBTRACT the number of stars from the client's count.
        if((int)giftType == 0)
        {
            // The check compares the raw numeric type against 0 rather than naming an enum member.
            PlayerData.instance.SubtractStarGifts(value);
        }
    }

    //On send gift returns
    public void giftSent(System.Object dataObj = null, string binary = "")
    {
        
    }
}
