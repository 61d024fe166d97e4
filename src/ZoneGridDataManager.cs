/*
 * Saves and restores the dug and decorated tiles of Zone.instance.zoneGrid. parseChildren scans
 * the grid and registers each dug or damaged tile by guid in serializableItems,
 * voItems.serializableItems and zoneGridElementLookUps, attaching its serializer with five fields
 * forced to custom. customDataRequestGet packs the tile's grid position into state, a tunnel flag
 * into props, and def ids into strings. parseSerializedList can fold horizontal runs of equal
 * tiles into one record. setData unpacks each record back onto the grid, one tile per counted
 * position.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using BVModels;
using UnityEngine;
using ION.Core;

/// <summary>
/// Holds the record that starts the run parseSerializedList is building. x is the column of the
/// run's last tile and count is the run's length. The string ids and hp default to "-1" and -1.
/// </summary>
public class LastZoneGridData
{
    public int state;
    public int props;
    public int guid;
    public int y;
    public int x;
	public int count;
    public string wallPaperId = "-1";
    public string floorId = "-1";
    public string pipeId = "-1";
    public float hp = -1f;
}


/// <summary>
/// ZoneGridDataManager
/// data grabber for game Obj.
/// implements serialize and de-serialize interfaces <SERVER and PLAYERPREFS>
/// </summary>
public class ZoneGridDataManager : BaseDataManager<ZoneGridStateList>
{
    private Dictionary<int, ZoneGridElement> zoneGridElementLookUps; // to allow us to reverse look up stuff quick when addressing DELTA accessors
    private LastZoneGridData lastZone;
    /// <summary>
    /// Field names mapped to "custom". They are handed to every attach call, so those fields are
    /// requested through customDataRequestGet.
    /// </summary>
    private Hashtable forceCustoms;
    private int trackY = 0;
    private int trackX = 0;
    
    //Server Size Grid State Optimizations
	//ONLY OPTIMIZING HORIZONTAL SCANS OF X BLOCKS IN Y ROWS ATM
	private bool useCountOptimization= false; // no significant compression gains when adv beh/tiles stregnth etc. set to false!
    
#region constructor

    public ZoneGridDataManager( Transform targetTransform = null ) : base( targetTransform )
    {
        lastZone = new LastZoneGridData();
        Hashtable forceCustoms = new Hashtable();
        forceCustoms.Add( "state", "custom" );
        forceCustoms.Add( "props", "custom" );
        forceCustoms.Add( "wallPaperId", "custom" );
        forceCustoms.Add( "floorId", "custom" );
        forceCustoms.Add( "pipeId", "custom" );
        this.forceCustoms = forceCustoms;
        
        
        this.zoneGridElementLookUps = new Dictionary<int, ZoneGridElement>();
        this.serializableItems = new Dictionary<int, ISerializable>(); // manually overriding base.constructorMethods nulls here!
        this.voItems = new ZoneGridStateList();
    }

#endregion
    
    public override void parseChildren()
    {
        try {
			// Grid index 0 is x and index 1 is y. The outer loop walks rows and the inner loop
			// walks columns, so tiles are registered row by row, left to right.
			int upperXBounds1 = Zone.instance.zoneGrid.grid.GetUpperBound(0);
			for(int j = Zone.instance.zoneGrid.grid.GetUpperBound(1), i = 0 ; i <= j; i++)
			{
				for(int g = 0; g <= upperXBounds1; g++)
				{
					if(Zone.instance.zoneGrid.grid[g,i]!=null && Zone.instance.zoneGrid.grid[g,i] is ZoneGridElement)
					{
						ZoneGridElement zge = Zone.instance.zoneGrid.grid[g,i];
						// Tiles with position.y below 1 are neither saved nor removed.
						if(zge.position.y>=1.0)
						{
							// Only dug or damaged tiles are saved; an intact undug tile drops any
							// entry it had, which keeps the saved list small.
							if(zge.digState!=DigStateEnum.Filled || zge.hp < zge.maxHP)
							{
							// Every saved tile is also reported to DenScoreData.AddTileDug,
							// including tiles that are only damaged and still Filled.
							DenScoreData.AddTileDug(zge);
							parseChild( zge );
							}
							else
								{
								serializableItems.Remove(zge.guid);
								voItems.serializableItems.Remove(zge.guid);
								}
						}
					}
				}
			}
		} catch (Exception e) {
        MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
        MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
		}
    }

    /// <summary>
    /// Left empty, like addChild and removeChild below. Tiles enter and leave the save only through
    /// the grid scan in parseChildren.
    /// </summary>
    public override void saveChild( object child ) {
    }
    
    // Note:Attaches the wrapper class DeltaRemoteSerializable
    private void parseChild( ZoneGridElement zge )
    {
        try {
            if( zge != null )
            {
                ZoneGridState vo = null;
                
                // An existing ZoneGridState for the guid is reused, so rescans keep one state per
                // tile.
                if( this.voItems.serializableItems.ContainsKey( zge.guid ) == false )
                {  vo = new ZoneGridState();
                
                this.voItems.serializableItems[ zge.guid ] = vo;
                }
                else
                {
                    vo = this.voItems.serializableItems[ zge.guid ];
                }
            
                if(vo != null)
                {
                    this.serializableItems[ zge.guid ] = zge.serializer;
                    zge.serializer.attach( this, vo, this.forceCustoms );
                    // The lookup lets customDataRequestGet go from a guid straight to its tile.
                    this.zoneGridElementLookUps[ zge.guid ] = zge;
                }
            }
        } catch (Exception e) {
            MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
        }
    }
    
    // ACCEPT added game elements to our manager
    public override void addChild( object child )
    {
    }

    // CLAIM removed game elements to our manager
    public override void removeChild( object child )
    {
    }
    
    public override void setData( object data )
    {
        try {
            // The loaded list replaces voItems outright. If its serializableItems is null, nothing
            // is applied to the grid.
            this.voItems = (ZoneGridStateList)data;
            
            if( this.voItems.serializableItems != null )
            {
                foreach( KeyValuePair<int, ZoneGridState> pair in this.voItems.serializableItems )
                {
                    ZoneGridState tileState = pair.Value;
                    if(tileState != null) {
                        // state packs three bytes: the low byte is the run length, the next byte x
                        // and the next byte y. Example: state 199680 gives count 0, raised to 1,
                        // tx 12 and ty 3, so only grid[12,3] is updated. With count 3, grid[12,3],
                        // grid[13,3] and grid[14,3] would be updated.
                        int count = ( pair.Value.state >>0 ) & 255;
                        if(count<1) {
                            count=1;
                        }
                        int tx    = ( pair.Value.state >>8 ) & 255;
                        int ty    = ( pair.Value.state >>16 ) & 255;
                        string wallPaperId = pair.Value.wallPaperId;
                        string pipeId      = pair.Value.pipeId;
                        string floorId     = pair.Value.floorId;
                        float hp           = pair.Value.hp;
                        for(int f=1;f <= count;f++)
                        {
                        ZoneGridElement zge = Zone.instance.zoneGrid.grid[ tx+(f-1),ty];
                        if( zge != null ) {
                            // hp is copied onto every tile in the run, but digState and the pretty
                            // flags are set only when the saved hp is exactly -1.
                            zge.hp = hp;
                            if(hp == -1f)
                            {
                            zge.digState = DigStateEnum.Rough;
                            // Both "-1" and an empty id mean no decoration. customDataRequestGet
                            // writes String.Empty when a def is missing or switched off, so that
                            // case lands in the else branch too.
                            if(floorId != "-1" && string.IsNullOrEmpty(floorId) == false)
                            {
                                zge.isPrettyFloor = true;
                                zge.prettyFloorDef = MonoSingleton<ItemData>.instance.GetItemDefWithDefID(floorId);
                            } else {
                                zge.isPrettyFloor = false;
                            }
                            if(pipeId != "-1" && string.IsNullOrEmpty(pipeId) == false)
                            {
                                zge.isPrettyTunnel = true;
                                zge.prettyTunnelDef = MonoSingleton<ItemData>.instance.GetItemDefWithDefID(pipeId);
                            } else {
                                zge.isPrettyTunnel = false;
                            }
                            if(wallPaperId != "-1" && string.IsNullOrEmpty(wallPaperId) == false)
                            {
                                zge.isPrettyWall = true;
                                zge.prettyWallDef = MonoSingleton<ItemData>.instance.GetItemDefWithDefID(wallPaperId);
                            } else {
                                zge.isPrettyWall = false;
                            }
                            }
                        }
                        }// END for count
                    }
                }
            }
		}catch (Exception e) {
        MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
		}
    }

    // merges horizontal runs of tiles with equal props into one record when count optimization is enabled
    public override void parseSerializedList()
    {
        // Each tile is compared with the current run in iteration order. The run grows only when
        // the optimization is on, props match, the row matches and x is exactly one more than the
        // run's last x.
        foreach( KeyValuePair<int, ISerializable> pair in this.serializableItems )
        {
            // getData runs first so that the serializer's voObj holds current values before state
            // and props are read.
            pair.Value.getData( false );
            ZoneGridState tileState = ( pair.Value as DeltaRemoteSerializable<ZoneGridState> ).voObj as ZoneGridState;
            if( tileState != null )
            {
                int tx = ( tileState.state >>8 ) & 255;
                int ty = ( tileState.state >>16 ) & 255;
                trackX = tx;
                trackY = ty;
                // With useCountOptimization false this test never passes, so every tile starts its
                // own run with count 1 and checkForDuplicateRunEnd writes nothing. When it is
                // enabled, tiles at x 4, 5 and 6 in row 2 with equal props become one record: x 4
                // starts the run, while x 5 and x 6 raise count to 3 and their own records are
                // dropped from voItems.
                if( useCountOptimization && lastZone != null && lastZone.props == tileState.props && lastZone.y == ty && tx - lastZone.x == 1 )
                {
                    lastZone.count++;
                    lastZone.x = tx;
                    this.voItems.serializableItems.Remove( tileState.guid );
                }
                else
                {
                    // The finished run gets its length written before the new run overwrites
                    // lastZone.
                    checkForDuplicateRunEnd();
                    lastZone.state = tileState.state;
                    lastZone.props = tileState.props;
                    lastZone.guid = pair.Key;
                    lastZone.wallPaperId = tileState.wallPaperId;
                    lastZone.floorId = tileState.floorId;
                    lastZone.pipeId = tileState.pipeId;
                    lastZone.hp = tileState.hp;
                    lastZone.count = 1;
                    lastZone.x = tx;
                    lastZone.y = ty;
                }
            }
        }
        // Closes the last run, which no following tile would end.
        checkForDuplicateRunEnd();
    }

    // writes the length of the finished run into the low byte of the run's first state
    private void checkForDuplicateRunEnd()
    {
        // A run of one leaves the low byte untouched. A low byte of 0 is read back by setData as a
        // count of 1.
        if( lastZone != null && lastZone.count > 1 )
        {
            // Continuing the example, 3 is ORed into the first tile's state, so setData later
            // rebuilds x 4 to 6 from that single record.
            if( this.serializableItems.ContainsKey( lastZone.guid ) )
            {
                ( ( this.serializableItems[ lastZone.guid ] as DeltaRemoteSerializable<ZoneGridState> ).voObj as ZoneGridState ).state |= lastZone.count & 255;
            }
        }
    }

    public override object getData( bool skipParseChildren = false )
    {
        base.getData( skipParseChildren );
        return this.voItems;
    }


#region CUSTOM DELTA COMPRESSSION _REQUEST AND _RESPONSE METHODS
    // GET<< CALLED BY SERIALIZATIO PROCESS
    public override Dictionary<string, object> customDataRequestGet( int deltaGuid, string fieldKey ) {
        // An unknown guid throws InvalidOperationException outside the try block, so unlike other
        // errors here it reaches the caller.
        if(this.zoneGridElementLookUps.ContainsKey( deltaGuid ) == true)
        {
            Dictionary<string, object> hashdata = new Dictionary<string, object>();
            try {
                ZoneGridElement zoneGridElement = this.zoneGridElementLookUps[ deltaGuid ];
                
                if( zoneGridElement != null ) {
                    int result = 0;
                    // A field key matching no case leaves the dictionary empty.
                    switch( fieldKey ) {
                    // we dont need to know the changes in textureIndex, so we only need the bit shifted here! at most 'state' needs only comprise of 24 bits! lets pack it up nice
                        case "state":
                        // Positions are rounded up and cut to 8 bits. Position (12, 3) gives (12
                        // << 8) | (3 << 16) = 199680, leaving the low byte free for the run
                        // length. A coordinate of 300 would keep only 44.
                        result|=( (int) Math.Ceiling(zoneGridElement.position.x)& 255 ) << 8;
                        result|=( (int) Math.Ceiling(zoneGridElement.position.y)& 255 ) << 16;
                
                        // SEND BESPOKE BACK CUSTOM DATA:
                        hashdata[ "type" ] = typeof( System.Int32 );
                        hashdata[ "value" ] = result;
                    break;
                // we only need to know IF there is a propDef here, and if ZGE is 'PRETTY' plus of IF its a TUNNEL/PIPE is ON/OFF
                case "props":
                        // props is 0 unless the tile has some pretty def. Even then, only an
                        // enabled tunnel whose defID is not "-1" sets a bit (1 << 30). A wallpaper
                        // or floor alone still gives 0, so such tiles compare equal when runs are
                        // merged.
                        if(
                            zoneGridElement.prettyWallDef != null ||
                            zoneGridElement.prettyFloorDef != null ||
                            zoneGridElement.prettyTunnelDef != null)
                        {
                            if(zoneGridElement.isPrettyTunnel == true && zoneGridElement.prettyTunnelDef != null && zoneGridElement.prettyTunnelDef.defID != "-1" ) {
                                result |= 1073741824; // true enable setlocalPositionZ!
                            }
                        } else {
                            result=0;
                        }
                        hashdata[ "type" ] = typeof( System.Int32 );
                        hashdata[ "value" ] = result;
                    break;
                case "wallPaperId":
                    // A def that exists but is switched off reports String.Empty, the same as no
                    // def. setData treats that empty id as undecorated.
                    if(zoneGridElement.prettyWallDef != null && zoneGridElement.isPrettyWall == true)
                    {
                        hashdata[ "type" ] = typeof( System.String );
                        hashdata[ "value" ] = zoneGridElement.prettyWallDef.defID;
                    }
                    else
                    {
                        hashdata[ "type" ] = typeof( System.String );
                        hashdata[ "value" ] = String.Empty;
                    }
                    break;
                case "floorId":
                    if(zoneGridElement.prettyFloorDef != null && zoneGridElement.isPrettyFloor == true)
                    {
                        hashdata[ "type" ] = typeof( System.String );
                        hashdata[ "value" ] = zoneGridElement.prettyFloorDef.defID;
                    }
                    else
                    {
                        hashdata[ "type" ] = typeof( System.String );
                        hashdata[ "value" ] = String.Empty;
                    }
                    break;
                case "pipeId":
                    if(zoneGridElement.prettyTunnelDef != null && zoneGridElement.isPrettyTunnel == true)
                    {
                        hashdata[ "type" ] = typeof( System.String );
                        hashdata[ "value" ] = zoneGridElement.prettyTunnelDef.defID;
                    }
                    else
                    {
                        hashdata[ "type" ] = typeof( System.String );
                        hashdata[ "value" ] = String.Empty;
                    }
                    break;
                    }// switch end
                }
            }
            
            catch (Exception e) {
                MonoSingletonNoCreate<DebugManager>.instance.handleClientException(e,this,":",":");
            }
            return hashdata;
        }
        throw new InvalidOperationException( "ZoneGridElement.customDataRequestGet()   could not look up zoneGridElement by guid" + deltaGuid +" " );
        
    }
    #endregion
}
