/*
 * Connects PlantPatch save data to the scene. It finds its own instance, builds a
 * PlantPatchDataManager over Zone.instance.plantPatchesGroup, and refreshes the manager's
 * registrations before each save.
 */
using BVModels;
using UnityEngine;
using ION.Core;


public class PlantPatchDataControl : BaseDataControl<PlantPatchStateList>
{

    public PlantPatchDataControl()
    {
    
    }

    private static PlantPatchDataControl _instance;
    
    public static PlantPatchDataControl instance
    {
        get
        {
            // The first FindObjectOfType result is cached. While none exists, null is returned and
            // the lookup repeats on each access.
            if( _instance == null )
            {
                _instance = (PlantPatchDataControl)FindObjectOfType( typeof( PlantPatchDataControl ) );
                
                if( _instance == null )
                {
                    Debug.Log(  "No PlantPatchDataControl found!"  );
                    return null;
                }
            }
            
            return _instance;
        }
    }

    public override void initDataControl()
    {
        this.dataManager = new PlantPatchDataManager( Zone.instance.plantPatchesGroup );
    }
    
    public override void saveData( bool skipParseChildren = false )
    {
        // Registering patches first means the base save sees every current patch. The incoming
        // skipParseChildren value is not consulted.
        this.dataManager.parseChildren();
        
        base.saveData( false ); // we move children here to voObj

    }
    
}
