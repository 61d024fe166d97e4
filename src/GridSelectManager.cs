/*
 * Draws the tile overlays for the zone grid. It uses a fixed pool of row meshes for each of the
 * dig, wallpaper, floor and fill modes, plus background chunk meshes built for each grid row. init
 * must run first: it creates one chunk list per grid row and MAX_ROWS_IN_VIEW pooled rows per
 * mode, all inactive. As the view scrolls, UpdateGridLocation moves one layer at a time, and
 * moveMeshRow recycles the row that left the view into the row that entered it; UpdateRow then
 * rebuilds that row's chunks and vertex colors. ShowGrid turns on only the pool for the current
 * Zone interact mode, and HideGrid turns all pools off.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// A run of tiles in one row, from start up to but not including end.
/// </summary>
class GridChunk 
{
	public int start;
	public int end;
}

public class GridSelectManager : MonoSingleton<GridSelectManager> {

	public GameObject gridGroundRowPrefab;
	public GameObject gridRowPrefab;
	
	/// <summary>
	/// Holds one list per grid row of the chunk GameObjects made by UpdateRow, with their meshes in
	/// the matching list below. UpdateRow destroys and replaces both on every call.
	/// </summary>
	public List<List<GameObject>> gridMeshRowLists = new List<List<GameObject>>();
	public List<List<Mesh>> gridMeshMeshRowLists = new List<List<Mesh>>();
	
	/// <summary>
	/// Each of the four pools holds MAX_ROWS_IN_VIEW rows, and each GameObject list is
	/// index-aligned with its mesh list. moveMeshRow rotates all eight lists the same way to keep
	/// that alignment.
	/// </summary>
	public List<GameObject> gridDigRowInstObjs = new List<GameObject>();
	private List<Mesh> gridDigRowMeshes = new List<Mesh>();
	
	public List<GameObject> gridWallpaperRowInstObjs = new List<GameObject>();
	private List<Mesh> gridWallpaperRowMeshes = new List<Mesh>();
	
	public List<GameObject> gridFloorRowInstObjs = new List<GameObject>();
	private List<Mesh> gridFloorRowMeshes = new List<Mesh>();
	
	public List<GameObject> gridFillRowInstObjs = new List<GameObject>();
	private List<Mesh> gridFillRowMeshes = new List<Mesh>();

	/// <summary>
	/// Pool size per mode; every pool index and every row range in moveMeshRow is based on it.
	/// </summary>
	public static int MAX_ROWS_IN_VIEW = 14;
	
	/// <summary>
	/// Grid row shown by the top pooled row, updated by moveMeshRow from layer ids.
	/// </summary>
	private int startRow = 0;
	public int ignoreTopRowCount = 1;
	public int ignoreBottomRowCount = 2;
	public void init()
	{
		for (int i = 0; i < Zone.instance.gridSizeY; i++) {
			
			gridMeshRowLists.Add(new List<GameObject>());
			gridMeshMeshRowLists.Add(new List<Mesh>());
		}
		
		// With ignoreTopRowCount 1 and 14 rows, the pool starts out covering grid rows 1 to 14,
		// each placed at y = -row.
		for (int rowCount = ignoreTopRowCount; rowCount < MAX_ROWS_IN_VIEW + ignoreTopRowCount; rowCount++)
		{
			GameObject gridRow = (GameObject)GameObject.Instantiate(this.gridRowPrefab, new Vector3(0f, rowCount * -1, -0.1f), Quaternion.identity);
			this.gridDigRowInstObjs.Add(gridRow);
			gridRow.active = false;
			gridRow.transform.parent = Zone.instance.gridDigSquareGroup;
			// MeshFilter.mesh gives each instance its own mesh copy, so UpdateRow can set vertex
			// colors per row without touching the prefab or other rows.
			gridDigRowMeshes.Add(gridRow.GetComponent<MeshFilter>().mesh);
			gridRow = (GameObject)GameObject.Instantiate(this.gridRowPrefab, new Vector3(0f, rowCount * -1, 2.5f), Quaternion.identity);
			this.gridWallpaperRowInstObjs.Add(gridRow);
			gridRow.active = false;
			gridRow.transform.parent = Zone.instance.gridDigSquareGroup;
			gridWallpaperRowMeshes.Add(gridRow.GetComponent<MeshFilter>().mesh);
			
			// The floor row lies flat, rotated 90 degrees on X, stretched three times on Y and
			// shifted 0.23 of a row downward.
			gridRow = (GameObject)GameObject.Instantiate(this.gridRowPrefab, new Vector3(0f, (rowCount + 0.23f) * -1, 1.4f), Quaternion.Euler(new Vector3(90, 0, 0f)) );
			gridRow.transform.localScale = new Vector3(1f, 3f, 1f);
			this.gridFloorRowInstObjs.Add(gridRow);
			gridRow.active = false;
			gridRow.transform.parent = Zone.instance.gridDigSquareGroup;
			gridFloorRowMeshes.Add(gridRow.GetComponent<MeshFilter>().mesh);
			
			gridRow = (GameObject)GameObject.Instantiate(this.gridRowPrefab, new Vector3(0f, rowCount * -1, 2.9f), Quaternion.identity);
			this.gridFillRowInstObjs.Add(gridRow);
			gridRow.active = false;
			// Fill rows go under the fill group, unlike the other three modes, which share the dig
			// group.
			gridRow.transform.parent = Zone.instance.gridFillSquareGroup;
			gridFillRowMeshes.Add(gridRow.GetComponent<MeshFilter>().mesh);
			
		}
	}
	
	public void UpdateGridLocation(int newTopVisibleLayerId, int prevTopVisibleLayerId)
	{
		// Layer ids grow more negative with depth, since layer -5 maps to row 5, so a larger id
		// means the view moved toward the top.
		bool scrollingUp = newTopVisibleLayerId > prevTopVisibleLayerId;
	
		int totalLayersMoved = Mathf.Abs(newTopVisibleLayerId - prevTopVisibleLayerId);
        int curMoveLayer = prevTopVisibleLayerId;
        // Stepping one layer at a time lets each moveMeshRow call recycle exactly one pooled row.
        // For example, prev -3 and new -6 give three calls with -4, -5 and -6, all scrolling down.
        for (int i = 0; i < totalLayersMoved; i++) {
			curMoveLayer += scrollingUp ? 1 : -1;
            moveMeshRow(curMoveLayer, scrollingUp);
        }
	}
	
	/// <summary>
	/// Maps a layer id to a top row: layer -5 gives startRow 5, and any id above -ignoreTopRowCount
	/// clamps to ignoreTopRowCount.
	/// Scrolling near either end of the grid returns early so the pool stays where it is.
	/// </summary>
	private void moveMeshRow(int newTopVisibleLayerId, bool scrollingUp) {

        // startRow is updated before the early returns below, so the next call compares against
        // the new value even when nothing moves.
        int prevStartRow = startRow;
        startRow = Mathf.Min(newTopVisibleLayerId, -ignoreTopRowCount) * -1;
		
        // Bypass check for out-of grid scrolling
        if (scrollingUp) {
            // A previous top row at or above ignoreTopRowCount means the pool already starts at
            // the top, so there is nothing to recycle.
            if (prevStartRow <= ignoreTopRowCount) {
                return;
            }
		
            // Near the bottom the pool stays put. With gridSizeY 40 and ignoreBottomRowCount 2,
            // any startRow of 24 or more returns here, because 24 + 14 reaches 38.
            if (startRow + MAX_ROWS_IN_VIEW >= Zone.instance.gridSizeY - ignoreBottomRowCount) {
                return;
            }
        }
        else {
            if (prevStartRow + MAX_ROWS_IN_VIEW >= Zone.instance.gridSizeY - ignoreBottomRowCount) {
                return;
            }
		
            // Scrolling down while both the old and new top rows are within the ignored top rows
            // leaves the pool at its starting rows.
            if (prevStartRow <= ignoreTopRowCount && startRow <= ignoreTopRowCount) {
                return;
            }
        }

        if (prevStartRow == startRow) {
			return;
        }

        GameObject digRow = null;
        GameObject wallpaperRow = null;
        GameObject floorRow = null;
        GameObject fillRow = null;
        int rowId = 0;

        Mesh digMesh = null;
        Mesh wallpaperMesh = null;
        Mesh floorMesh = null;
        Mesh fillMesh = null;
        // Scrolling up moves the last pooled row to the front and places it at startRow, the row
        // that just came into view at the top.
        if (scrollingUp) {
            digRow = gridDigRowInstObjs[MAX_ROWS_IN_VIEW - 1];
            gridDigRowInstObjs.RemoveAt(MAX_ROWS_IN_VIEW - 1);
            gridDigRowInstObjs.Insert(0, digRow);

            digMesh = gridDigRowMeshes[MAX_ROWS_IN_VIEW - 1];
            gridDigRowMeshes.RemoveAt(MAX_ROWS_IN_VIEW - 1);
            gridDigRowMeshes.Insert(0, digMesh);

            wallpaperRow = gridWallpaperRowInstObjs[MAX_ROWS_IN_VIEW - 1];
            gridWallpaperRowInstObjs.RemoveAt(MAX_ROWS_IN_VIEW - 1);
            gridWallpaperRowInstObjs.Insert(0, wallpaperRow);

            wallpaperMesh = gridWallpaperRowMeshes[MAX_ROWS_IN_VIEW - 1];
            gridWallpaperRowMeshes.RemoveAt(MAX_ROWS_IN_VIEW - 1);
            gridWallpaperRowMeshes.Insert(0, wallpaperMesh);

            floorRow = gridFloorRowInstObjs[MAX_ROWS_IN_VIEW - 1];
            gridFloorRowInstObjs.RemoveAt(MAX_ROWS_IN_VIEW - 1);
            gridFloorRowInstObjs.Insert(0, floorRow);

            floorMesh = gridFloorRowMeshes[MAX_ROWS_IN_VIEW - 1];
            gridFloorRowMeshes.RemoveAt(MAX_ROWS_IN_VIEW - 1);
            gridFloorRowMeshes.Insert(0, floorMesh);

            fillRow = gridFillRowInstObjs[MAX_ROWS_IN_VIEW - 1];
            gridFillRowInstObjs.RemoveAt(MAX_ROWS_IN_VIEW - 1);
            gridFillRowInstObjs.Insert(0, fillRow);

            fillMesh = gridFillRowMeshes[MAX_ROWS_IN_VIEW - 1];
            gridFillRowMeshes.RemoveAt(MAX_ROWS_IN_VIEW - 1);
            gridFillRowMeshes.Insert(0, fillMesh);

            rowId = startRow;
		}
		else {
            // Scrolling down moves the first pooled row to the end and places it at the new bottom
            // row. For example, startRow 5 gives rowId 5 + 14 - 1 = 18.
            digRow = gridDigRowInstObjs[0];
            gridDigRowInstObjs.RemoveAt(0);
            gridDigRowInstObjs.Add(digRow);

            digMesh = gridDigRowMeshes[0];
            gridDigRowMeshes.RemoveAt(0);
            gridDigRowMeshes.Add(digMesh);

            wallpaperRow = gridWallpaperRowInstObjs[0];
            gridWallpaperRowInstObjs.RemoveAt(0);
            gridWallpaperRowInstObjs.Add(wallpaperRow);

            wallpaperMesh = gridWallpaperRowMeshes[0];
            gridWallpaperRowMeshes.RemoveAt(0);
            gridWallpaperRowMeshes.Add(wallpaperMesh);

            floorRow = gridFloorRowInstObjs[0];
            gridFloorRowInstObjs.RemoveAt(0);
            gridFloorRowInstObjs.Add(floorRow);

            floorMesh = gridFloorRowMeshes[0];
            gridFloorRowMeshes.RemoveAt(0);
            gridFloorRowMeshes.Add(floorMesh);

            fillRow = gridFillRowInstObjs[0];
            gridFillRowInstObjs.RemoveAt(0);
            gridFillRowInstObjs.Add(fillRow);

            fillMesh = gridFillRowMeshes[0];
            gridFillRowMeshes.RemoveAt(0);
            gridFillRowMeshes.Add(fillMesh);
			
            rowId = startRow + MAX_ROWS_IN_VIEW - 1;
		}
		
		// Row is likely null during setup
        if (digRow != null) {
            // Uses the same offsets per mode as init, so a recycled row lines up with the rows
            // that never moved.
            digRow.transform.position = new Vector3(0f, rowId * -1, -0.1f);
            wallpaperRow.transform.position = new Vector3(0f, rowId * -1, 2.5f);
            floorRow.transform.position = new Vector3(0f, (rowId + 0.23f) * -1, 1.4f);
            fillRow.transform.position = new Vector3(0f, rowId * -1, 2.9f);
			// UpdateRow finds this row through the dig row's new position, so the positions must
			// be set before it runs.
			UpdateRow(rowId);
		}
		}
	
	public void HideGrid() {
		
		
		// Only the row at index ignoreTopRowCount is checked as a sign that the pool is shown; if
		// that row is inactive, the rest of the pool is left as it is.
		if (gridDigRowInstObjs[ignoreTopRowCount].active) {
			foreach (GameObject item in gridDigRowInstObjs) {
				item.active = false;
			}
		}

		if (gridWallpaperRowInstObjs[ignoreTopRowCount].active) {
			foreach (GameObject item in gridWallpaperRowInstObjs) {
				item.active = false;
			}
		}
		
		if (gridFloorRowInstObjs[ignoreTopRowCount].active) {
			foreach (GameObject item in gridFloorRowInstObjs) {
				item.active = false;
			}
		}
		
		if (gridFillRowInstObjs[ignoreTopRowCount].active) {
			foreach (GameObject item in gridFillRowInstObjs) {
				item.active = false;
			}
		}
	}
	
	public void ShowGrid() {
		
		// Exactly one pool is made active for Dig, Fill, Wallpaper or Floor. Any other mode
		// changes nothing, so whatever was shown stays shown.
		switch(Zone.instance.interactMode) {
		case InteractMode.Dig: 
			for (int i = 0; i < MAX_ROWS_IN_VIEW; i++) {
				GameObject row = gridDigRowInstObjs[i];
				row.active = true;
				row = gridWallpaperRowInstObjs[i];
				row.active = false;
				row = gridFloorRowInstObjs[i];
				row.active = false;
				row = gridFillRowInstObjs[i];
				row.active = false;
			}
			break;
		case InteractMode.Fill: 
			for (int i = 0; i < MAX_ROWS_IN_VIEW; i++) {
				GameObject row = gridDigRowInstObjs[i];
				row.active = false;
				row = gridWallpaperRowInstObjs[i];
				row.active = false;
				row = gridFloorRowInstObjs[i];
				row.active = false;
				row = gridFillRowInstObjs[i];
				row.active = true;
			}
			break;
		case InteractMode.Wallpaper: 
			for (int i = 0; i < MAX_ROWS_IN_VIEW; i++) {
				GameObject row = gridDigRowInstObjs[i];
				row.active = false;
				row = gridWallpaperRowInstObjs[i];
				row.active = true;
				row = gridFloorRowInstObjs[i];
				row.active = false;
				row = gridFillRowInstObjs[i];
				row.active = false;
			}
			break;
		case InteractMode.Floor: 
			for (int i = 0; i < MAX_ROWS_IN_VIEW; i++) {
				GameObject row = gridDigRowInstObjs[i];
				row.active = false;
				row = gridWallpaperRowInstObjs[i];
				row.active = false;
				row = gridFloorRowInstObjs[i];
				row.active = true;
				row = gridFillRowInstObjs[i];
				row.active = false;
			}
			break;
		}
	}
	
	
	public void UpdateAllRows()
	{
	    // Covers every grid row, not just those in view; rows outside the pool only get their
	    // chunk meshes rebuilt.
	    for(int i = 0; i < gridMeshRowLists.Count; i++)
	    {
	        UpdateRow(i);
	    }
	    
	}
	
	//This makes a mesh to visualize the status of the GridSquare
	public void UpdateRow(int inRow)
	{
	
		// Old chunk meshes are destroyed explicitly because meshes created in code are not freed
		// along with their GameObject.
		List<Mesh> meshList = gridMeshMeshRowLists[inRow];
	    List<GameObject> goList = gridMeshRowLists[inRow];
	    foreach(Mesh item in meshList)
	    {
	        Destroy(item);
	    }
	    foreach(GameObject item in goList)
	    {
	        Destroy(item);
	    }
	    meshList.Clear();
	    goList.Clear();
	    
		List<GridChunk> chunkList = new List<GridChunk>();
		GridChunk chunk = null;
		
		// A chunk opens at a Filled tile when none is open. It closes, with end set to that tile,
		// at the next Rough or null tile. Other states neither open nor close a chunk.
		for(int tile = 0; tile <= Zone.instance.gridSizeX; tile++)
	    {
			ZoneGridElement element = Zone.instance.GetTile(tile, inRow);
		   	if(element == null || element.digState == DigStateEnum.Rough) {
		   		//Wallpaper or end of grid
				if(chunk != null) {
					//End of a chunk of dig/grass		
					chunk.end = tile;
					chunkList.Add(chunk);
					chunk = null;
				}
			}
			else if(element.digState == DigStateEnum.Filled && chunk == null) {
				//Currently within a chunk of dig/grass
				chunk = new GridChunk();
				chunk.start = tile;
			}
		}
		
		foreach(GridChunk c in chunkList) {
			
			Mesh mesh = new Mesh();			
		
			Vector3[] newVertices = new Vector3[4];
			
			// For example, start 2 and end 5 give tileWidth 3 and x from 1.4995 to 4.5005. That
			// covers tiles 2 to 4, centred on whole x values, with an overlap of 0.0005 on each
			// side.
			int tileWidth = c.end - c.start;
			//Adjustments to make mesh line up with grid
			newVertices[0] = new Vector3(c.start - 0.5005f , 0.5005f, 0.001f);
			newVertices[1] = new Vector3(c.start  - 0.5005f , -0.5005f, 0.001f);
			newVertices[2] = new Vector3(c.end - 0.4995f, 0.5005f, 0.001f);
			newVertices[3] = new Vector3(c.end - 0.4995f, -0.5005f, 0.001f);
			
			int[] newTriangles = new int[6];
			// Two triangles, 0-2-3 and 0-3-1, fill the quad, whose corners are top-left,
			// bottom-left, top-right and bottom-right.
			newTriangles[0] = 0;
			newTriangles[1] = 2;
			newTriangles[2] = 3;
			
			newTriangles[3] = 0;
			newTriangles[4] = 3;
			newTriangles[5] = 1;
			
			//Used for tinting
			Vector2[] newUV = new Vector2[4];
			
			
			//Tint order is flipped so the green is at the top
			float inc = 1.0f / 8.0f;
			int horizOffset = 0;
			int vertOffset = inRow;
			// The texture is read as an 8 by 8 grid of cells of size inc: u spans the chunk's
			// tiles and v picks a cell from the row. For example, row 10 reduces to 2 and flips to
			// 5, so v runs from 0.6255 to 0.7495.
			while (vertOffset > 8) {
				vertOffset -= 8;
			}
			vertOffset = 7 - vertOffset;
			// The offsets of 0.0005 keep v slightly inside the cell's top and bottom edges.
			newUV[0] = new Vector2(inc * c.start, inc * vertOffset + inc - 0.0005f);
			newUV[1] = new Vector2(inc * c.start, inc * vertOffset + 0.0005f);
			newUV[2] = new Vector2(inc * c.start + inc * tileWidth, inc * vertOffset + inc - 0.0005f);
			newUV[3] = new Vector2(inc * c.start + inc * tileWidth, inc * vertOffset + 0.0005f);
			
		    mesh.vertices = newVertices;
		    mesh.triangles = newTriangles;
		    mesh.uv = newUV;
		    
		    mesh.RecalculateBounds();
		    
		    GameObject chunkGo = new GameObject();
		    chunkGo.transform.parent = Zone.instance.gridBackgroundChunksGroup;
		    chunkGo.transform.position = new Vector3(0f, inRow * -1, 0f);
		    chunkGo.name = "Chunk";
		    chunkGo.AddComponent<MeshFilter>().mesh = mesh;
		    chunkGo.AddComponent<MeshRenderer>();
		    
		    // Every 8 grid rows share one layer material, so row 10 uses layers[1].
		    int index = inRow / 8;
		    chunkGo.renderer.sharedMaterial = Zone.instance.layers[index].mat;
		    
		    goList.Add(chunkGo);
		    meshList.Add(mesh);
		}

		// Finds which pooled row currently sits at this grid row by the y position of its dig row.
		// A row out of view matches nothing, and the method stops after rebuilding the chunks.
		int targetRow = -1;
		for (int i = 0; i < gridDigRowInstObjs.Count; i++) {
			GameObject go = gridDigRowInstObjs[i];
			if (go.transform.position.y * -1f == inRow) {
				targetRow = i;
			}
		}

		if (targetRow < 0) {
			return;
		}
		Mesh digMesh = gridDigRowMeshes[targetRow];
		Color[] digColors = new Color[digMesh.vertexCount];

		Mesh wallpaperMesh = gridWallpaperRowMeshes[targetRow];
		Color[] wallpaperColors = new Color[wallpaperMesh.vertexCount];

		Mesh floorMesh = gridFloorRowMeshes[targetRow];
		Color[] floorColors = new Color[floorMesh.vertexCount];
		
		Mesh fillMesh = gridFillRowMeshes[targetRow];
		Color[] fillColors = new Color[fillMesh.vertexCount];

		// Each tile owns 8 consecutive vertex colors in a row mesh, so the pooled meshes need at
		// least gridSizeX * 8 vertices.
		for (int i = 0; i < Zone.instance.gridSizeX; i++) {
			ZoneGridElement zoneElem = Zone.instance.GetTile(i, inRow);
			
			// Wallpaper mesh
			if (zoneElem.digState == DigStateEnum.Rough) {
				for (int k = 0; k < 8; k++) {
					wallpaperColors[k + (i * 8)] = new Color(1,1,1, 0.25f);
				}
			}
			else {
				for (int k = 0; k < 8; k++) {
					wallpaperColors[k + (i * 8)] = new Color(1,1,1, 0f);
				}
			}
			
			// Floor mesh
			if (zoneElem.digState != DigStateEnum.Filled && zoneElem.cTileType.roomType == TileRoomType.HasFloor) {
				for (int k = 0; k < 8; k++) {
					floorColors[k + (i * 8)] = new Color(1,1,1, 0.25f);
				}
			}
			else {
				for (int k = 0; k < 8; k++) {
					floorColors[k + (i * 8)] = new Color(1,1,1, 0f);
				}
			}
			
			if (zoneElem.digState == DigStateEnum.Rough) {
				for (int k = 0; k < 8; k++) {
					wallpaperColors[k + (i * 8)] = new Color(1,1,1, 0.25f);
				}
			}
			else {
				for (int k = 0; k < 8; k++) {
					wallpaperColors[k + (i * 8)] = new Color(1,1,1, 0f);
				}
			}
			
			// Tiles where digging is not allowed, or that hold furniture, get no dig or fill
			// marking. Otherwise a Filled tile is marked for digging at 0.5, and any other tile is
			// marked for filling at 0.5 when allowFilling is set.
			if (zoneElem.allowDigging && zoneElem.furnitureCount <= 0) {
				if (zoneElem.digState == DigStateEnum.Filled) {
					
					for (int k = 0; k < 8; k++) {
						digColors[k + (i * 8)] = new Color(1,1,1, 0.5f);
						fillColors[k + (i * 8)] = new Color(1,1,1, 0f);
					}
				}
				else {
					for (int k = 0; k < 8; k++) {
						digColors[k + (i * 8)] = new Color(1,1,1, 0f);
						if (zoneElem.allowFilling) {
							fillColors[k + (i * 8)] = new Color(1,1,1, 0.5f);
						}
						else {
							fillColors[k + (i * 8)] = new Color(1,1,1, 0f);
						}
					}
				}
			}
			else {
				for (int k = 0; k < 8; k++) {
					digColors[k + (i * 8)] = new Color(1,1,1, 0f);
					fillColors[k + (i * 8)] = new Color(1,1,1, 0f);
				}
			}
		}
		
		// The color arrays are built fresh on each call and assigned whole, so every vertex in
		// each row mesh is rewritten; entries past gridSizeX * 8 stay transparent black.
		digMesh.colors = digColors;
		wallpaperMesh.colors = wallpaperColors;
		floorMesh.colors = floorColors;
		fillMesh.colors = fillColors;
	}
}
