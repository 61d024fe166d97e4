/*
 * Holds a two-dimensional array of cells and one static guid-to-cell dictionary; constructing a
 * grid replaces that dictionary and leaves every array slot null.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ZoneGrid
{

    public static Dictionary<int, ZoneGridElement> zoneLookupByGuid;

    private ZoneGridElement[,] _grid = null;

    public ZoneGrid(int gridSizeX, int gridSizeY)
    {
        zoneLookupByGuid = new Dictionary<int, ZoneGridElement>();
        _grid = new ZoneGridElement[gridSizeX, gridSizeY];
    }

    public ZoneGridElement[,] grid
    {
        get
        {
            return _grid;
        }
    }

}
