/*
 * Connects sequential popup save data to a SeqPopUpStateDataManager, which reads from the popup
 * queue, and finds its own instance in the scene.
 */
using BVModels;
using UnityEngine;
using ION.Core;


public class SeqPopUpStateDataControl : BaseDataControl<SeqPopUpStateList>
{
    public SeqPopUpStateDataControl()
    {
    }

    private static SeqPopUpStateDataControl _instance;
    
    public static SeqPopUpStateDataControl instance
    {
        get
        {
            if( _instance == null )
            {
                // Cached after the first find. Otherwise the getter logs and returns null, and the
                // search repeats on the next read.
                _instance = (SeqPopUpStateDataControl)FindObjectOfType( typeof( SeqPopUpStateDataControl ) );
                
                if( _instance == null )
                {
                    Debug.Log(  "No SeqPopUpStateDataControl found!"  );
                    return null;
                }
            }
            
            return _instance;
        }
    }

    public override void saveData( bool skipParseChildren = false )
    {
        // Queued popups are registered before the base save. false is passed regardless of
        // skipParseChildren.
        this.dataManager.parseChildren();
        
        base.saveData( false ); // we move children here to voObj

    }

    public override void initDataControl()
    {
        this.dataManager = new SeqPopUpStateDataManager();
    }
}
