/*
 * Saves and restores entries of SequentialPopupManager's item queue. A popup is kept only if its
 * saveMe flag is set and its seqType is not in popUpBlackList. Kept popups are registered by guid:
 * the serializer goes in serializableItems and a SeqPopUpState in voItems.serializableItems.
 * parseChildren walks the queue at save time, addChild and removeChild handle single popups, and
 * customDataRequestGet reports gift and quest ids as strings. setData only stores the loaded list.
 * Errors are logged through DebugManager instead of being thrown.
 */
using System;
using System.Collections.Generic;
using BVModels;
using UnityEngine;
using ION.Core;

/// <summary>
/// SeqPopUpStateDataManager
/// data grabber for game Obj.
/// implements serialize and de-serialize interfaces <SERVER and PLAYERPREFS>
/// </summary>
public class SeqPopUpStateDataManager : BaseDataManager<SeqPopUpStateList>
{
	/// <summary>
	/// Types listed here are refused by addChild and by parseChild, so they are never registered.
	/// The constructor fills the list with nine types.
	/// </summary>
	public List<SequentialPopupType> popUpBlackList; // popUp's will not save to prefs or server!

    #region CONSTRUCTOR METHOD

    public SeqPopUpStateDataManager( Transform targetTransform = null ) : base( targetTransform )
    {
        try {
            popUpBlackList = new List<SequentialPopupType>();       
            popUpBlackList.Add( SequentialPopupType.StarGiftFromFriend );
            popUpBlackList.Add( SequentialPopupType.StarGiftToShare );
            popUpBlackList.Add( SequentialPopupType.NoMoney );
            popUpBlackList.Add( SequentialPopupType.TutorialDialog);
            popUpBlackList.Add( SequentialPopupType.TutorialDialogNoOk );
            popUpBlackList.Add( SequentialPopupType.YesNoDialog );
            popUpBlackList.Add( SequentialPopupType.SplashSingleButton );
            popUpBlackList.Add( SequentialPopupType.SplashAlertNoCloseButton );
            popUpBlackList.Add( SequentialPopupType.DailyBonus ); // this bonus pops up and out but doesnt neccessarily mean the user has collected the prize
            
            this.voItems = new SeqPopUpStateList();
            
        } catch (Exception e) {
            MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
        }
    }

    #endregion  // CONSTRUCTOR


    #region OVERRIDED METHODS
    // .setData() called when DataControl.loadData() is called which calls server(or playerPrefs).fetchData()
    // .parseChildren() called when DataControl.saveData() is called to store data prior to being sent to server[or playerprefs]

    public override void parseChildren()
    {
        try {
            // Reads the popup queue rather than a transform. Items without saveMe are skipped here
            // and again in parseChild.
            foreach( SequentialPopupItem seqPopUpItem in MonoSingleton<SequentialPopupManager>.instance.itemQueue ) 
            {
                if(seqPopUpItem != null && seqPopUpItem.saveMe == true) {
                    parseChild( seqPopUpItem );
                }
            }
		} catch (Exception e) {
            MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
        }
    }

    private void parseChild( SequentialPopupItem seqPopUp )
    {
        try {
            // All three checks sit in parseChild, so both parseChildren and addChild apply the
            // blacklist and the saveMe rule.
            if( seqPopUp != null && popUpBlackList.Contains(seqPopUp.seqType) == false && seqPopUp.saveMe == true)
            {
                SeqPopUpState vo = null;
                
                // Reusing the state stored for the guid keeps one SeqPopUpState per popup across
                // repeated parses.
                if( this.voItems.serializableItems.ContainsKey( seqPopUp.guid ) == false )
                {
                    vo = new SeqPopUpState();
                    this.voItems.serializableItems[seqPopUp.guid] = vo;
                }
                else
                {
                    vo = this.voItems.serializableItems[seqPopUp.guid];
                }
            
                if(vo != null)
                {
                    this.serializableItems[seqPopUp.guid] = seqPopUp.serializer;
                    seqPopUp.serializer.attach( this, vo );
                }
            }

		} catch (Exception e) {
        	MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
		}
    }

	// ACCEPT added game elements to our manager
    public override void addChild( object child )
    {
        // Null and non-SequentialPopupItem arguments are ignored. parseChild repeats the blacklist
        // test and also rejects items whose saveMe is false.
        if( child != null && child is SequentialPopupItem ) {
            SequentialPopupItem seqPopUp = (SequentialPopupItem) child;
            if(popUpBlackList.Contains(seqPopUp.seqType) == false)
            {
            parseChild( seqPopUp );
            
            // OUR CHILD SHOULD SET dirtyFlag TO INVOKE DURATION!
            }
        }
    }

    public override void removeChild( object child )
    {
        try {
            // Only a registered popup is removed. parseChildren only ever adds entries, so a popup
            // leaves the saved list only by passing through here.
            if( ( child != null ) && ( child is SequentialPopupItem ) && ( this.serializableItems.ContainsKey( (child as SequentialPopupItem).guid ) == true ) ) {
                SequentialPopupItem itemToRemove = (SequentialPopupItem)child;
                this.serializableItems.Remove( itemToRemove.guid );
                this.voItems.serializableItems.Remove( itemToRemove.guid );
                
                if( itemToRemove.serializer != null ) {
                    itemToRemove.serializer.detach();
                }
            }
            
        } catch (Exception e) {
            MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
        }
    }

    public override void setData( object data )
    {
        try {
			// A list whose serializableItems is null leaves the previous voItems in place. Loaded
			// states are not applied to any popup here.
			if((data as SeqPopUpStateList).serializableItems!=null)
            this.voItems = (SeqPopUpStateList)data;
		} catch (Exception e) {
        	MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
		}
    }

	/// <summary>
	/// Gets the data.
	/// </summary>
	/// <returns>The data.</returns>
	/// <param name="skipParseChildren">If set to <c>true</c> skip parse children.</param>
    public override object getData( bool skipParseChildren = false )
    {
        base.getData(skipParseChildren);
        return this.voItems;
    }
    
    
    #region CUSTOM DELTA COMPRESSSION _REQUEST AND _RESPONSE METHODS
    
    // GET<< CALLED BY SERIALIZATIO PROCESS
    public override Dictionary<string, object> customDataRequestGet( int deltaGuid, string fieldKey ) {
        // Returns "type" and "value" entries for a custom field. An unregistered guid or a missing
        // target gives an empty dictionary.
        Dictionary<string, object> hashdata = new Dictionary<string, object>();

        try {
            if( (this.serializableItems.ContainsKey( deltaGuid ) == true ) && ( this.serializableItems[ deltaGuid ].getTarget() != null ) ) {
                switch( fieldKey ) {
                    case "giftID":
                        // send back custom data
                        hashdata[ "type" ] = typeof( System.String );
                        
                        // A popup without a giftDef reports "-1" instead of a defID. The questID
                        // case below follows the same rule.
                        if( ( this.serializableItems[ deltaGuid ].getTarget() as SequentialPopupItem ).giftDef != null ) {
                            hashdata[ "value" ] = ( this.serializableItems[ deltaGuid ].getTarget() as SequentialPopupItem ).giftDef.defID;
                        } else {
                            hashdata[ "value" ] = "-1";
                        }
                        
                        
                        break;
                    
                    case "questID":
                        // send back custom data
                        hashdata[ "type" ] = typeof( System.String );
                        
                        if( ( this.serializableItems[ deltaGuid ].getTarget() as SequentialPopupItem ).questDef != null ) {
                            hashdata[ "value" ] = ( this.serializableItems[ deltaGuid ].getTarget() as SequentialPopupItem ).questDef.defID;
                        } else {
                            hashdata[ "value" ] = "-1";
                        }
                        break;
                    
                    // Any other key throws and the catch logs it, so the caller gets an empty
                    // dictionary.
                    default:
                        throw new InvalidOperationException( "SeqPopUpStateDataControl.customDataRequestGet() You marked a serializable property " + deltaGuid + ":'" + fieldKey + "' as custom and you did not implement a custom response handler! " );
                }
            
            }
        } catch (Exception e) {
            MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
        }
        
        return hashdata;
    }
    
    #endregion
    #endregion
    
}
