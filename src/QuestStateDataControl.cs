/*
 * Connects quest save data to a QuestStateDataManager, which reads quests from QuestData rather
 * than from a transform, and finds its own instance in the scene.
 */
using BVModels;
using UnityEngine;
using ION.Core;

public class QuestStateDataControl : BaseDataControl<QuestStateList>
{
    public QuestStateDataControl()
    {
    
    }
    
    private static QuestStateDataControl _instance;
    
    public static QuestStateDataControl instance
    {
        get
        {
            if( _instance == null )
            {
                // Cached once found. When absent, the getter logs and returns null on every read.
                _instance = (QuestStateDataControl)FindObjectOfType( typeof( QuestStateDataControl ) );
                
                if( _instance == null )
                {
                    Debug.Log(  "No QuestStateDataControl found!"  );
                    return null;
                }
            }
            
            return _instance;
        }
    }
    
    public override void saveData( bool skipParseChildren = false )
    {
        // Quests that became worth saving since the last save are registered first. false is
        // passed whatever skipParseChildren says.
        this.dataManager.parseChildren();
        
        base.saveData( false ); // we move children here to voObj

    }

    public override void initDataControl()
    {
        this.dataManager = new QuestStateDataManager();
    }

}
