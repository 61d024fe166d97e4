/*
 * Keeps the save state of the Collectible components under transformGroup in step with the scene.
 * Each collectible is keyed by its guid in two dictionaries: serializableItems holds its
 * serializer, and voItems.serializableItems holds the GemState that serializer is attached to, so
 * entries are added and removed in both together. parseChildren or addChild registers objects,
 * removeChild unregisters them, and getData returns voItems after the base class has run.
 * customDataRequestGet supplies values for fields the serializer treats as custom. Exceptions
 * inside the try blocks go to DebugManager.handleClientException rather than to the caller.
 */
using System;
using System.Collections.Generic;
using BVModels;
using UnityEngine;

/// <summary>
/// GemStateDataManager
/// data grabber for game Obj.
/// implements serialize and de-serialize interfaces <SERVER and PLAYERPREFS>
/// </summary>
public class GemStateDataManager : BaseDataManager<GemStateList>
{
    public GemStateDataManager( Transform targetTransform = null )
        : base( targetTransform )
    {
        this.voItems = new GemStateList();
    }
    
    #region OVERRIDED METHODS

    /// <summary>
    /// Registers every child transform that carries a Collectible and skips children without one.
    /// Running it again reuses the existing GemState objects, because parseChild looks each guid up
    /// first.
    /// </summary>
    public override void parseChildren()
    {
        try {
            foreach( Transform childTransform in transformGroup )
            {
                if( childTransform != null ) {
					if( childTransform != null ) {
	                    Collectible thisCollectible = childTransform.GetComponent<Collectible>();
	                    if( thisCollectible != null ) {
	                        parseChild( thisCollectible );
	                    }
					}
                }
            }
        } catch (Exception e) {
            MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
        }
    }

	private void parseChild(Collectible gem) {
        try {
            if( gem != null )
            {
                GemState vo = null;
                
                // Reusing an existing entry keeps one GemState per guid, so a second parse
                // re-attaches the serializer to the same state instead of replacing it.
                if( this.voItems.serializableItems.ContainsKey( gem.guid ) == false )
                {vo = new GemState();
                    this.voItems.serializableItems[ gem.guid ] = vo;
                }
                else
                {
                    vo = this.voItems.serializableItems[ gem.guid ];
                }
            
                if(vo != null)
                {
                    this.serializableItems[ gem.guid ] = gem.serializer;
                    gem.serializer.attach( this, vo );
                }
			}
		} catch (Exception e) {
            MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
        }
    }

	/// <summary>
	/// A null child is ignored. Casting any other non-Collectible throws InvalidCastException here,
	/// outside a try block, so the exception reaches the caller.
	/// </summary>
	public override void addChild( object child )
	{
		if (child!=null)
			parseChild( (Collectible)child );
	}

    public override void removeChild( object child )
    {
        try {
            if( child != null ) {
                Collectible itemToRemove = (Collectible)child;
                // Both dictionaries drop the guid before the serializer is detached. A guid that
                // was never registered is simply not found by Remove.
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
            // Only replaces the stored list and pushes nothing onto Collectibles. A list whose
            // serializableItems is null is ignored, and the previous voItems stays.
            if((data as GemStateList).serializableItems!=null) {
                this.voItems = (GemStateList)data;
            }
		} catch (Exception e) {
        MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
		}
    }

    public override object getData( bool skipParseChildren = false )
    {
        base.getData( skipParseChildren );
        
    
        return this.voItems;
	}
    #endregion 

    #region CUSTOM DELTA COMPRESSSION _REQUEST AND _RESPONSE METHODS
    
    // GET<< CALLED BY SERIALIZATIO PROCESS
    public override Dictionary<string, object> customDataRequestGet( int deltaGuid, string fieldKey ) {
        // Returns a dictionary with "type" and "value" entries for the requested field. An
        // unregistered guid, or a serializer with no target, yields an empty dictionary.
        Dictionary<string, object> hashdata = new Dictionary<string, object>();

        try {
            if( (this.serializableItems.ContainsKey( deltaGuid ) == true ) && ( this.serializableItems[ deltaGuid ].getTarget() != null ) ) {
                switch( fieldKey ) {

                    case "gemId":
                        // send back custom data
                        hashdata[ "type" ] = typeof( System.Int32 );
                        hashdata[ "value" ] = ( this.serializableItems[ deltaGuid ].getTarget() as Collectible ).gameObjIdx;
                        break;
                    
                    case "position":
                        // send back custom data
                        hashdata[ "type" ] = typeof( Vector3 );
                        hashdata[ "value" ] = ( this.serializableItems[ deltaGuid ].getTarget() as Collectible ).transform.position;
                        break;
                    
                    // An unhandled field key throws, and the catch below logs it, so the caller
                    // again receives the empty dictionary.
                    default:
                        throw new InvalidOperationException( "BunnyDataControl.customDataRequestGet() You marked a serializable property " + deltaGuid + ":'" + fieldKey + "' as custom and you did not implement a custom response handler! " );
                }
            
            }
        } catch (Exception e) {
            MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
        }
        
        return hashdata;
    }
    
    #endregion
}
