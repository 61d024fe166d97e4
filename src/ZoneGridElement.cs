/*
 * Stores the state of one map cell: dig state, hit points, decoration flags, occupant counts,
 * pathfinding scratch fields and lazily created visuals for the dig effect, crack overlay and tag
 * marker. Visuals are spawned at (x, -y) from position, so grid rows run downward in world space.
 * Init gives the cell a guid if it has none and registers it in ZoneGrid.zoneLookupByGuid, so a
 * ZoneGrid must be constructed first. CompareTo orders cells by aStarEstimatedTotalCost, letting a
 * sorted collection yield the cheapest cell first.
 */
using BVModels;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ZoneGridElement : System.IComparable
{

    /// <summary>
    /// Both tag colors use alpha 0.7, so the marker stays semi-transparent over the tile;
    /// SetDigSiteColor picks between them.
    /// </summary>
    private static Color RED_TILE_COLOR = new Color(1.0f, 0.0f, 0.0f, 0.7f);
    private static Color GREEN_TILE_COLOR = new Color(0.0f, 1.0f, 0.0f, 0.7f);

    public Vector3 position; // global position for the map

    public DigStateEnum digState = DigStateEnum.Filled;
    public bool isPretty = false; // whether the world should render the pretty tiles in place of inventory.

    private bool _allowDigging = false;
    private bool _isPrettyWall = false;
    private bool _isPrettyFloor = false;
    private bool _isPrettyTunnel = false;

    public bool allowDigging
    {
        get
        {
            return _allowDigging;
        }
        set
        {
            // The row refresh runs only on a real change, and its row index is position.y
            // truncated to int, so position.y must hold the grid row.
            bool changed = (_allowDigging != value);
            _allowDigging = value;
            if( changed )
            {
                MonoSingleton<GridSelectManager>.instance.UpdateRow( (int)position.y );
            }
        }
    }
    [System.NonSerialized]
    public bool allowFilling = true;
    public float hp = 1;
    public float maxHP = 1;
    public bool tileIsDirty = true;

    [System.NonSerialized]
    public int? closestBunnyIndex = null;
    [System.NonSerialized]
    public List<ZoneGridElement>closestBunnyPath = null;

    public bool isPrettyWall
    {
        get
        {
            return _isPrettyWall;
        }
        set
        {
            _isPrettyWall = value;
            // Turning the flag off also drops the wall definition; turning it on keeps whatever
            // definition is already assigned.
            if( _isPrettyWall == false )
            {
                prettyWallDef = null;
            }
        }
    }
    public bool isPrettyFloor
    {
        get
        {
            return _isPrettyFloor;
        }
        set
        {
            _isPrettyFloor = value;
            // Same rule as the wall flag: clearing the flag clears prettyFloorDef.
            if( _isPrettyFloor == false )
            {
                prettyFloorDef = null;
            }
        }
    }
    public bool isPrettyTunnel
    {
        get
        {
            return _isPrettyTunnel;
        }
        set
        {
            _isPrettyTunnel = value;
            // Same rule again: clearing the flag clears prettyTunnelDef.
            if( _isPrettyTunnel == false )
            {
                prettyTunnelDef = null;
            }
        }
    }
    public InventoryItemDef prettyWallDef = null;
    public InventoryItemDef prettyFloorDef = null;
    public InventoryItemDef prettyTunnelDef = null;

    public int bunnyCount = 0;
    public int bunnyShuffleCount = 0;
    public int bugCount = 0;
    public int furnitureCount = 0;

    // the following is transient information for rendering.
    // It is recalculated on every spawn.
    public GameObject tileObject = null;
    public GameObject tileObjectPretty = null;
    public ZoneTile zoneTile = null;
    public ZoneTile zoneTilePretty = null;
    public GameObject[] objects = null;
    public TileType cTileType = TileType.RockyDirt;

    public bool tag_Dig = false;
    public bool tag_Fill = false;
    private GameObject tagInst = null;
    private GameObject crackInst = null;
    private ParticleSystem fxDiggingInst = null;
    public bool aStarObstacle = false;
    public float aStarEstimatedTotalCost = 0.0f;
    /// <summary>
    /// Starts at 1 rather than 0, so a cell counts as one step of cost before any search updates
    /// it.
    /// </summary>
    public float aStarCostSoFar = 1.0f;
    public ZoneGridElement aStarParent = null;
    public TileCollisionType collisionType = TileCollisionType.Obstacle; 
    public bool isBeingWorkedOn = false;

	/// <summary>
	/// -1 marks a cell without a guid; Init requests one for any value below 1.
	/// </summary>
	public int guid = -1;

	public DeltaRemoteSerializable<ZoneGridState> serializer;

    public void SetFXDigging( bool inEnable )
    {
        if( inEnable == true )
        {
            // The effect is instantiated once and reused; later enables only switch emission back
            // on.
            if( fxDiggingInst == null)
            {
                GameObject go = (GameObject)Object.Instantiate(
                Zone.instance.fxDiggingPrefab,
                new Vector3(position.x, -1.0f * position.y, -0.3f),
                Quaternion.identity);

                fxDiggingInst = go.GetComponent<ParticleSystem>();
            }

            fxDiggingInst.enableEmission = true;
        }
        else if( fxDiggingInst != null )
        {
            fxDiggingInst.enableEmission = false;
            // The object is destroyed after a 3-second delay, and the reference is cleared so the
            // next enable spawns a fresh instance.
            Object.Destroy( fxDiggingInst.gameObject, 3.0f );
            fxDiggingInst = null;
        }
    }

    public void UpdateCrack( ZoneTileDirection inZoneTileDirection = ZoneTileDirection.DONT_CARE )
    {
        if( digState == DigStateEnum.Filled && hp < maxHP )
        {
            if( crackInst == null)
            {
                crackInst = (GameObject)Object.Instantiate(
                    Zone.instance.crackPrefab,
                    new Vector3(position.x, -1.0f * position.y, -0.1f),
                    Quaternion.identity);
                crackInst.transform.parent = Zone.instance.hudGroup;

            }


            // Damage fraction becomes a frame index: hp 0.3 of maxHP 1 gives 0.7, times 4 is 2.8,
            // truncated to 2; hp 0 gives frame 4.
            float hpValue = 1.0f - (hp / maxHP);
            int  crackTileNum  = (int)(hpValue * 4f);
            crackInst.renderer.material.SetFloat("_TileNum", (float)crackTileNum);
        }
        else
        {
            // Either branch removes the overlay, so the crack disappears once the cell is no
            // longer Filled or hp has reached maxHP.
            if( hp >= maxHP || hp == -1 )
            {
                if( crackInst != null)
                {
                    Object.Destroy(crackInst);
                    crackInst = null;
                }
            }
            else
            {
                if( crackInst != null )
                {
                    Object.Destroy(crackInst);
                    crackInst = null;
                } 
            }
        }
    }
    public void SetDigSiteColor( bool shouldMark, bool isValid )
    {
        if( shouldMark == true )
        {
            // The marker is created once and kept until a call with shouldMark false destroys it.
            if( tagInst == null)
            {
                tagInst = (GameObject)Object.Instantiate(
                    Zone.instance.tagPrefab,
                    new Vector3(position.x, -1.0f * position.y, -0.1f),
                    Quaternion.identity);
                tagInst.transform.parent = Zone.instance.hudGroup;

                tagInst.renderer.material.shader = Zone.instance.shader_Tag_Dig;
            }

            Color c;
            if( MonoSingleton<TutorialManager>.instance.IsEntireTutorialCompleted() == true )
            {
                c = isValid ? (GREEN_TILE_COLOR) : (RED_TILE_COLOR);
            }
            else
            {
                // During the tutorial is it always allowed to dig.
                c = GREEN_TILE_COLOR;
            }
            tagInst.renderer.material.SetColor("_MainColor", c);
        }
        else if( tagInst != null)
        {
            Object.Destroy(tagInst);
            tagInst = null;
        }
    }
    public void setToRoughDugState()
    {
        // Setting hp to 0 means UpdateCrack would show the fullest crack frame if the cell were
        // Filled again without restoring hp.
        digState = DigStateEnum.Rough;
        hp = 0.0f;
    }
    public void Init()
    {
		// A guid of 1 or more, such as one restored from saved data, is kept instead of replaced.
		if( guid < 1 )
			guid = MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("zoneGrid");

        // Each Init call replaces the serializer with a new one bound to this cell.
        serializer = new DeltaRemoteSerializable<ZoneGridState>( this );

		// The indexer overwrites any cell already stored under the same guid; this throws if no
		// ZoneGrid has created the dictionary yet.
		ZoneGrid.zoneLookupByGuid[guid] = this;
    }
    public int CompareTo(object obj)
    {
        // The argument must be a ZoneGridElement; any other type fails the cast.
        ZoneGridElement zxGridElement = (ZoneGridElement)obj;
        // Costs 5 versus 7 return -1, 7 versus 5 return 1, and equal costs return 0.
        if (this.aStarEstimatedTotalCost < zxGridElement.aStarEstimatedTotalCost) return -1;
        if (this.aStarEstimatedTotalCost > zxGridElement.aStarEstimatedTotalCost) return 1;
        return 0;
    }
}
