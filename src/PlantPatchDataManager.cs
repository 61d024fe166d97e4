/*
 * Saves and restores the PlantPatch components under the transform passed to the constructor. Each
 * patch is registered by guid in serializableItems (its serializer) and in
 * voItems.serializableItems (the PlantPatchState the serializer is attached to). On load, setData
 * takes the fetched list, registers the scene patches against it and replants any patch whose
 * state names a plant; applyDeltaTime lets each patch catch up on growth. On save,
 * customDataRequestGet turns a patch's current plant into its plantDefId string. Errors are logged
 * through DebugManager instead of being thrown.
 */
using System;
using System.Collections.Generic;
using BVModels;
using UnityEngine;
using ION.Core;

/// <summary>
/// PlantPatchDataManager
/// data grabber for game Obj.
/// implements serialize and de-serialize interfaces <SERVER and PLAYERPREFS>
/// </summary>
public class PlantPatchDataManager : BaseDataManager<PlantPatchStateList>
{
    public PlantPatchDataManager( Transform targetTransform )
        : base( targetTransform )
    {
        this.voItems = new PlantPatchStateList();
    }



    public override void setData( object data )
    {
        try {
            if(data != null)
            {
                // voItems must be replaced before parseChildren runs, so that parseChild finds the
                // loaded state for each guid instead of creating an empty one.
                this.voItems = (PlantPatchStateList)data;
                
                
                this.parseChildren();
                
                if( this.voItems.serializableItems != null )
                {
                    foreach( KeyValuePair<int, PlantPatchState> pair in this.voItems.serializableItems )
                    {
                        PlantPatchState plantState = pair.Value;
                        
                        // States whose guid matches no registered patch, or whose serializer has
                        // no target, are skipped without error.
                        if( ( this.serializableItems.ContainsKey( plantState.guid ) == true ) && ( this.serializableItems[ plantState.guid ].getTarget() != null ) ) {
                            PlantPatch plantPatch = this.serializableItems[ plantState.guid ].getTarget() as PlantPatch;
                            
                            if( plantState.guid == plantPatch.guid ) {

                                // parse data from server - update patch
                                if(  ( plantState.plantDefId != string.Empty ) && ( plantState.plantDefId != "-1" ) ) {
                                    // An empty plantDefId or "-1" means nothing was planted. "-1"
                                    // is exactly what customDataRequestGet writes for a patch
                                    // without a plantDef, so an empty patch round-trips without a
                                    // PlantSeed call.
                                    plantPatch.PlantSeed( plantState.plantDefId, plantState.reservedFoodGuid, plantState.timeSincePlanted, plantState.growthTime, plantState.pickTime, plantState.bonusTime );
                                }
                            } else {
                                // The throw ends the whole loop through the catch below, so states
                                // later in the dictionary are not applied.
                                throw new InvalidOperationException( "PlantPatchDataManager.setData ... when trying to parse server data detected that the linked plantPatches have different guids plantState.guid("+plantState.guid+") == plantPatch.guid("+plantPatch.guid+")" );
                            }
                        
                        }
                    }
                }
                
            }
        } catch (Exception e) {
            MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
        }
    }

    /// <summary> Give credit to Plant Patches that have completed their growth during the time the app was not running
    /// </summary>
    public override void applyDeltaTime( double deltaTimeIn = -1 )
    {
        try {
			// The difference only gates the loop. With lastStateTs 1000 and now 1060, the result
			// 60 lets every patch run, while 0 or less skips them all. deltaTimeIn (-1 by default)
			// is forwarded unchanged and is not replaced by that difference.
			if( ( EpochUtils.getNowUTCSeconds() - GlobalDataControl.instance.lastStateTs ) > 0)
			{	
				foreach( Transform childTransform in this.transformGroup )
				{
					if( childTransform != null )
					{
						PlantPatch plantPatch = childTransform.GetComponent<PlantPatch>();
						
						if( plantPatch != null )
						{
							plantPatch.giveCreditForPlantsGrowingWhileAppClosed( deltaTimeIn );
						}
					}
				}
			}
        } catch (Exception e) {
            MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
        }
    }

    
    public override object getData( bool skipParseChildren = false )
    {
        base.getData(skipParseChildren);
        return this.voItems;
    }

    

    public override void parseChildren()
    {
        try {
            foreach( Transform childTransform in this.transformGroup )
            {
                if( childTransform != null ) {
                    PlantPatch plantPatch = childTransform.GetComponent<PlantPatch>();
                    // Patches without a serializer are skipped, as are patches whose serializer
                    // already has a linkToCaller. Only unlinked patches reach parseChild.
                    if( ( plantPatch != null ) && ( plantPatch.serializer != null ) && ( plantPatch.serializer.linkToCaller == null ) ) {
                        parseChild( plantPatch );
                    }
                }
            }
                    
        } catch (Exception e) {
            MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
        }
    }
    
    private void parseChild( PlantPatch plantP )
    {
        try {
            if( plantP != null )
            {
                PlantPatchState vo = null;
                
                // An existing state for the guid, such as one loaded by setData, is reused, so the
                // serializer attaches to the saved values.
                if( this.voItems.serializableItems.ContainsKey( plantP.guid ) == false )
                {vo = new PlantPatchState();
                    this.voItems.serializableItems[ plantP.guid ] = vo;
                }
                else
                {
                    vo = this.voItems.serializableItems[ plantP.guid ];
                }
            
                if(vo != null)
                {
                    this.serializableItems[ plantP.guid ] = plantP.serializer;
                    plantP.serializer.attach( this, vo );
                }
            }
        } catch (Exception e) {
            MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
        }
    }

    public override void addChild( object child )
    {
        // There is no type check here. A null child reaches parseChild and is ignored, while
        // another type throws InvalidCastException to the caller.
        parseChild( (PlantPatch)child );
    }

    public override void removeChild( object child )
    {
        try {
            // Only a PlantPatch currently registered under its guid is removed. Anything else is
            // ignored.
            if( ( child != null ) && ( child is PlantPatch ) && ( this.serializableItems.ContainsKey( (child as PlantPatch).guid ) == true ) ) {
                PlantPatch itemToRemove = (PlantPatch)child;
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

    
    
    
    #region CUSTOM DELTA COMPRESSSION _REQUEST AND _RESPONSE METHODS
    
    // GET<< CALLED BY SERIALIZATIO PROCESS
    public override Dictionary<string, object> customDataRequestGet( int deltaGuid, string fieldKey ) {
        Dictionary<string, object> hashdata = new Dictionary<string, object>();

        try {
            if( (this.serializableItems.ContainsKey( deltaGuid ) == true ) && ( this.serializableItems[ deltaGuid ].getTarget() != null ) ) {
                switch( fieldKey ) {
                    case "plantDefId":
                        // send back custom data
                        hashdata[ "type" ] = typeof( System.String );
                        
                        // A patch without a plantDef reports "-1", the value setData treats as
                        // empty.
                        if( ( this.serializableItems[ deltaGuid ].getTarget() as PlantPatch ).plantDef != null ) {
                            hashdata[ "value" ] = ( this.serializableItems[ deltaGuid ].getTarget() as PlantPatch ).plantDef.defID;
                        } else {
                            hashdata[ "value" ] = "-1";
                        }
                        
                        
                        break;
                    
                    default:
                        // Any other key throws and is logged, so the caller receives an empty
                        // dictionary.
                        throw new InvalidOperationException( "PlantPatchDataControl.customDataRequestGet() You marked a serializable property " + deltaGuid + ":'" + fieldKey + "' as custom and you did not implement a custom response handler! " );
                }
            
            }
        } catch (Exception e) {
            MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
        }
        
        return hashdata;
    }
    
    #endregion
}
