/*
 * Connects zone grid save data to a ZoneGridDataManager and finds its own instance in the scene.
 */
using BVModels;
using UnityEngine;
using ION.Core;

public class ZoneGridDataControl : BaseDataControl<ZoneGridStateList>
{
    public ZoneGridDataControl()
    {
    
    }

    private static ZoneGridDataControl _instance;
    
    public static ZoneGridDataControl instance
    {
        get
        {
            if( _instance == null )
            {
                // The first match is cached. If none exists, the getter logs, returns null and
                // searches again next time.
                _instance = (ZoneGridDataControl)FindObjectOfType( typeof( ZoneGridDataControl ) );
                
                if( _instance == null )
                {
                    Debug.Log(  "No ZoneGridDataControl found!"  );
                    return null;
                }
            }
            
            return _instance;
        }
    }

    public override void saveData( bool skipParseChildren = false )
    {
        // The grid is rescanned so that dug and damaged tiles are registered before the base save.
        // skipParseChildren is not consulted.
        this.dataManager.parseChildren();
        
        base.saveData( false ); // we move children here to voObj
    }

    public override void initDataControl()
    {
        this.dataManager = new ZoneGridDataManager();
    }
}
