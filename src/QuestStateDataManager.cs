/*
 * Saves and restores the quest progress held on the QuestDef objects of QuestData. A quest that
 * has progress, or any of the active, completed, complete-when-unlocked or collected flags, is
 * registered by guid: its serializer goes in serializableItems and a QuestState in
 * voItems.serializableItems. setData copies loaded states back onto the matching QuestDefs by
 * defID, and the next parseChildren attaches serializers to them. Errors are logged through
 * DebugManager, not thrown.
 */
using System;
using System.Collections.Generic;
using BVModels;
using UnityEngine;
using ION.Core;

/// <summary>
/// QuestStateDataManager
/// data grabber for game Obj.
/// implements serialize and de-serialize interfaces <SERVER and PLAYERPREFS>
/// </summary>
public class QuestStateDataManager : BaseDataManager<QuestStateList>
{
    public QuestStateDataManager( Transform targetTransform = null )
                                : base( targetTransform )
    {
        this.voItems = new QuestStateList();
    }
    
    #region OVERRIDED METHODS

    public override void parseChildren()
    {
        try {
            // Walks the quest definitions, not the scene. Null entries are skipped, and each
            // remaining quest is tested in parseChild.
            foreach( QuestDef templateQuest in MonoSingleton<QuestData>.instance.questDefs ) {
                if(templateQuest != null) {
                    parseChild( templateQuest );
                }
            }
		} catch (Exception e) {
            MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
        }
    }

    private void parseChild( QuestDef questDef )
    {
        try {
            // A quest with progress 0 or less and every flag false stays unregistered, so
            // untouched quests add nothing to the saved list.
            if(
                (questDef != null) &&
                (
                    // handle progress<=0 claimed attributes before setting progress: claiming non active quests ie complete when unlocked triggers!
                    (questDef.progress>0) ||
                    ( questDef.isActiveQuest == true ) ||
                    ( questDef.isCompleted == true ) ||
                    ( questDef.completeWhenUnlocked == true ) ||
                    ( questDef.isCollected == true )
                )
            )
            {
                QuestState vo = null;
                
                // Reusing a state already present for the guid, such as one from setData, keeps a
                // single QuestState per quest.
                if( this.voItems.serializableItems.ContainsKey( questDef.guid ) == false )
                {
                    vo = new QuestState();
                    this.voItems.serializableItems[ questDef.guid ] = vo;
                }
                else
                {
                    vo = this.voItems.serializableItems[ questDef.guid ];
                }
            
                if(vo != null)
                {
                    this.serializableItems[ questDef.guid ] = questDef.serializer;
                    questDef.serializer.attach( this, vo );

                }
            }

		} catch (Exception e) {
            MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
        }
    }
    
    public override void addChild( object child )
    {
        if( child != null ) {
            // The same qualification as in parseChildren applies, so a quest that does not qualify
            // is not registered, yet the PlayerDataControl save below still runs.
            parseChild( (QuestDef)child );
            
            // quest may or may NOT trigger the manager's dirty flag updates, so force a save
            PlayerDataControl.instance.saveData( false );
        }
    }

    public override void removeChild( object child )
    {
        try {
            // Only a QuestDef registered under its guid is removed from both dictionaries and
            // detached.
            if( ( child != null ) && ( child is QuestDef ) && ( this.serializableItems.ContainsKey( (child as QuestDef).guid ) == true ) ) {
                QuestDef itemToRemove = (QuestDef)child;
                this.serializableItems.Remove( itemToRemove.guid );
                this.voItems.serializableItems.Remove( itemToRemove.guid );
                
                if( itemToRemove.serializer != null ) {
                    itemToRemove.serializer.detach();
                }
            }
            
        }  catch (Exception e) {
            MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
        }
    }

    public override void setData( object data )
    {
        try {
            if((data as QuestStateList).serializableItems!=null)
            {
                this.voItems = (QuestStateList)data;

                    foreach (KeyValuePair<int, QuestState> pair in this.voItems.serializableItems)
                    {
                        // Saved states are matched by defID. A defID that QuestData does not know
                        // is skipped, and its state stays in voItems.
                        QuestDef itemQuestDef = MonoSingleton<QuestData>.instance.GetQuestDefWithDefID( pair.Value.defID );

                        if( itemQuestDef != null )
                        {
                            // Init receives the saved guid before the flags and progress are
                            // copied. Progress is converted to int on the way in.
                            itemQuestDef.Init( pair.Value.guid );
							itemQuestDef.isCompleted= pair.Value.isCompleted;
							itemQuestDef.completeWhenUnlocked= pair.Value.completeWhenUnlocked;
							itemQuestDef.isCollected= pair.Value.isCollected;
							itemQuestDef.progress= Convert.ToInt32( pair.Value.progress );
                        }
                    }
            }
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
	#endregion  // OVERRIDES
}
