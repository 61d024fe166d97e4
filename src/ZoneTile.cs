/*
 * Gives one grid tile its per-instance meshes and then adjusts their UVs, vertex colours and
 * materials, and removes decoration groups based on the tile's direction. Awake caches each
 * filter's mesh, and OnDestroy destroys those copies. RotateUVs, FlipUVs and RepaintVerts edit the
 * copies in place, so each call builds on the mesh's current UVs or colours. Every mesh-editing
 * entry point returns early at Low quality or below, where no copies are cached. SetupAllMaterials
 * and SetupMaterial choose materials from myGridElement, myTileType and the shared Zone and
 * PlatformManager singletons.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;

public class ZoneTile : MonoBehaviour
{
	public MeshFilter mainMesh;
	public MeshFilter skirtMesh;
	public MeshFilter wallMesh;
	public MeshFilter roomMesh;

	public MeshFilter prettySideMesh;
	public MeshFilter prettyBottomMesh;
	public MeshFilter prettyBackMesh;
	public MeshFilter prettyTunnelBackMesh;
	public MeshFilter prettyTunnelFrontMesh;

	public Transform prettyGroupBack;
	public Transform prettyGroupSide;
	public Transform prettyGroupBottom;
	
	public MeshFilter prettyWallDetailSideMesh;
	public MeshFilter prettyWallDetailBottomMesh;
	public MeshFilter prettyWallDetailBackMesh;
	public MeshFilter prettyWallTrim;
	
	/// <summary>
	/// Per-tile mesh copies cached in Awake. They stay null at Low quality, and OnDestroy destroys
	/// any that are set.
	/// </summary>
	private Mesh mainMeshMesh;
	private Mesh skirtMeshMesh;
	private Mesh wallMeshMesh;
	private Mesh roomMeshMesh;
	
	private Mesh prettySideMeshMesh;
	private Mesh prettyBottomMeshMesh;
	private Mesh prettyBackMeshMesh;
	private Mesh prettyTunnelBackMeshMesh;
	private Mesh prettyTunnelFrontMeshMesh;
	
	private Mesh prettyWallDetailSideMeshMesh;
	private Mesh prettyWallDetailBottomMeshMesh;
	private Mesh prettyWallDetailBackMeshMesh;
	

	/// <summary>
	/// Set from outside before use. SetupAllMaterials reads its pretty definitions and flags, and
	/// OnDrawGizmos reads its position and furniture count.
	/// </summary>
	[HideInInspector] public ZoneGridElement myGridElement;
	/// <summary>
	/// Its direction decides which pretty group counts as floor and which as wall in HasFloor,
	/// HideFloor, HideWall and SetupAllMaterials.
	/// </summary>
	[HideInInspector] public TileType myTileType;

	private Material oldMaterial;

	private Color[] oldMainColors;
	private Color[] oldSkirtColors;
	
	/// <summary>
	/// World size of one tile. It sets the UV world-offset scale in RotateUVs and the layer index
	/// in SetupMaterial.
	/// </summary>
	private int gridSize = 8;
	/// <summary>
	/// Scale factors applied to UVs after rotation. A larger value repeats the texture more times
	/// across the tile.
	/// </summary>
	private float skirtDensity = 1.0f;
	private float tunnelDensity = 4f;
	private float wallDensity = 2.0f;
	private float roomDensity = 1.0f;
	private float maxHeight = 150f;
	private float maxDepth = 1.0f;
	
	public void Awake()
	{
		// At Low quality no meshes are cached, which matches the early returns in every method
		// that edits them.
		if(MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Low)
			return;

		// In Unity, reading MeshFilter.mesh gives this filter its own mesh instance, so later UV
		// and colour edits stay on this tile.
		if(mainMesh != null)
			mainMeshMesh = mainMesh.mesh;
		if(skirtMesh != null)
			skirtMeshMesh = skirtMesh.mesh;
		if(wallMesh != null)
			wallMeshMesh = wallMesh.mesh;
		if(roomMesh != null)
			roomMeshMesh = roomMesh.mesh;
		
		if(prettySideMesh != null)
			prettySideMeshMesh = prettySideMesh.mesh;
		if(prettyBottomMesh != null)
			prettyBottomMeshMesh = prettyBottomMesh.mesh;
		if(prettyBackMesh != null)
			prettyBackMeshMesh = prettyBackMesh.mesh;
		if(prettyTunnelBackMesh != null)
			prettyTunnelBackMeshMesh = prettyTunnelBackMesh.mesh;
		if(prettyTunnelFrontMesh != null)
			prettyTunnelFrontMeshMesh = prettyTunnelFrontMesh.mesh;

		if(prettyWallDetailSideMesh != null)
			prettyWallDetailSideMeshMesh = prettyWallDetailSideMesh.mesh;
		if(prettyWallDetailBottomMesh != null)
			prettyWallDetailBottomMeshMesh = prettyWallDetailBottomMesh.mesh;
		if(prettyWallDetailBackMesh != null)
			prettyWallDetailBackMeshMesh = prettyWallDetailBackMesh.mesh;

	}

	public void OnDestroy()
	{ 
		// Checks that the singleton exists before reading its quality level.
		if(MonoSingletonNoCreate<PlatformManager>.instance == null)
			return;

		if(MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Low)
			return;

		// Destruction is skipped while the application is closing.
		if(!DataStateControl.applicationClosing)
		{

			if(mainMeshMesh != null)
				GameObject.Destroy(mainMeshMesh);
			if(skirtMeshMesh != null)
				GameObject.Destroy(skirtMeshMesh);
			if(wallMeshMesh != null)
				GameObject.Destroy(wallMeshMesh);
			if(roomMeshMesh != null)
				GameObject.Destroy(roomMeshMesh);

			
			if(prettySideMeshMesh != null)
				GameObject.Destroy(prettySideMeshMesh);
			if(prettyBottomMeshMesh != null)
				GameObject.Destroy(prettyBottomMeshMesh);
			if(prettyBackMeshMesh != null)
				GameObject.Destroy(prettyBackMeshMesh);
			if(prettyTunnelBackMeshMesh != null)
				GameObject.Destroy(prettyTunnelBackMeshMesh);
			if(prettyTunnelFrontMeshMesh != null)
				GameObject.Destroy(prettyTunnelFrontMeshMesh);

			if(prettyWallDetailSideMeshMesh != null)
				GameObject.Destroy(prettyWallDetailSideMeshMesh);
			if(prettyWallDetailBottomMeshMesh != null)
				GameObject.Destroy(prettyWallDetailBottomMeshMesh);
			if(prettyWallDetailBackMeshMesh != null)
				GameObject.Destroy(prettyWallDetailBackMeshMesh);

		}

	}
	
	public void OnDrawGizmos()
	{	
		if(myGridElement.furnitureCount > 0)
		{					
			Gizmos.color = new Color(1,0,0,0.2f);
			// The grid y is negated for the gizmo position.
			Gizmos.DrawCube(new Vector3(myGridElement.position.x, -1 * myGridElement.position.y, 0), Vector3.one);

		}
	}
	
	/// <summary>
	/// Applies one tile direction to the tunnel, skirt, wall and pretty back meshes. It then fixes
	/// the pretty bottom and side meshes: it flips them for Left and Down, and adds a Right turn on
	/// Down and on Right. Room is not rotated here.
	/// </summary>
	public void RotateAllUVs(ZoneTileDirection inDirection)
	{
		if(MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Low)
			return;

		RotateUVs(inDirection,ZoneTileMeshType.Tunnel);
		RotateUVs(inDirection,ZoneTileMeshType.Skirt);
		RotateUVs(inDirection,ZoneTileMeshType.Wall);
		RotateUVs(inDirection,ZoneTileMeshType.PrettyWall);
		
		if(inDirection == ZoneTileDirection.Left && prettyBottomMesh != null)
			FlipUVs(prettyBottomMeshMesh);
		
		if(inDirection == ZoneTileDirection.Down && prettySideMesh != null)
			FlipUVs(prettySideMeshMesh);
						
		
		if(inDirection == ZoneTileDirection.Down && prettyBottomMesh != null)
			RotateUVs(ZoneTileDirection.Right,ZoneTileMeshType.PrettyBottom);		
		
		if(inDirection == ZoneTileDirection.Right && prettySideMesh != null)
			RotateUVs(ZoneTileDirection.Right,ZoneTileMeshType.PrettySide);		
		
	}
	
	/// <summary>
	/// Negates every V coordinate, mirroring the texture vertically; for example (0.25, 0.5)
	/// becomes (0.25, -0.5). A null mesh is ignored.
	/// </summary>
	public void FlipUVs(Mesh inMesh)
	{
		if(inMesh != null)
		{
			Vector2[] uvArray = inMesh.uv;
			
			for(int i = 0; i < uvArray.Length; i ++)
			{
				uvArray[i].y *= -1;
			}
			
			inMesh.uv = uvArray;
		}
	}
	
	/// <summary>
	/// Transforms the chosen mesh's current UVs, so calling it twice applies the rotation, scale
	/// and offset twice. Pretty meshes set pretty to false, which skips the tile offset and world
	/// shift.
	/// </summary>
	public void RotateUVs(ZoneTileDirection inDirection,ZoneTileMeshType inMeshType)
	{
		if(MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Low)
			return;

		Mesh oMesh = null;
		float density = 1f;
		bool pretty = true;
		
		switch(inMeshType)
		{
		case ZoneTileMeshType.Tunnel:
			if(mainMesh == null)return;
			oMesh = mainMeshMesh;
			density = tunnelDensity;
			break;
		case ZoneTileMeshType.Skirt:
			if(skirtMesh == null)return;
			oMesh = skirtMeshMesh;
			density = skirtDensity;
			break;
		case ZoneTileMeshType.Wall:
			if(wallMesh == null)return;
			oMesh = wallMeshMesh;
			density = wallDensity;
			break;
		case ZoneTileMeshType.PrettySide:
			if(prettySideMesh == null)return;
			oMesh = prettySideMeshMesh;	
			density = 1f;
			pretty = false;
			break;
		case ZoneTileMeshType.PrettyBottom:
			if(prettyBottomMesh == null)return;
			oMesh = prettyBottomMeshMesh;	
			density = 1f;
			pretty = false;
			break;
		case ZoneTileMeshType.PrettyWall:
			if(prettyBackMesh == null)return;
			oMesh = prettyBackMeshMesh;	
			density = 1f;
			pretty = false;
			break;
		case ZoneTileMeshType.Room:
			if(roomMesh == null)return;
			oMesh = roomMeshMesh;
			density = roomDensity;
			break;
		}
		
		float angle = 0f;
		Vector2 uvOffset = Vector2.zero;
		
		Vector3 oldPos = transform.position;
		
		// Only Tunnel, Skirt, Wall, Room and the three pretty kinds assign oMesh above.
		Vector2[] uvs = oMesh.uv;
		
		switch(inDirection)
		{
		case ZoneTileDirection.Up:
			break;

		case ZoneTileDirection.Left:
			angle = 90;
			//	challenging world rotation, so I just hardcoded
			uvOffset = new Vector2(0,-1);
			break;
		case ZoneTileDirection.Right:
			angle = -90;
			uvOffset = new Vector2(1,0);
			break;
		case ZoneTileDirection.Down:
			uvOffset = new Vector2(1,-1);
			angle = 180;
			break;
		}
		
		// Same as density / gridSize. With tunnel density 4 and grid 8 it gives 1/(8/4) = 0.5.
		float newDensity = 1f/(gridSize/density);
		
		//	hacky fix
		if(pretty)
			uvOffset *= newDensity;

		// Each UV is rotated about the UV origin, then scaled, then shifted by the direction
		// offset and the tile's world position. Example: Left, tunnel, UV (1,0), tile at (8,-16).
		// Rotating gives (0,1), scaling by 4 gives (0,4), the offset (0,-0.5) gives (0,3.5), and
		// the world shift (4,-8) gives (4,-4.5).
		Quaternion newRot = Quaternion.Euler(0,0,angle);
		for(int i = 0; i < uvs.Length; i ++)
		{
			uvs[i] = (Vector2)(newRot * (Vector3)uvs[i]);			
			uvs[i] = new Vector2(density * uvs[i].x, density * uvs[i].y);

			if(pretty)
			{
				uvs[i] += uvOffset;
				// Shifting by world position times density/gridSize keeps the texture continuous
				// across neighbouring tiles.
				uvs[i] += new Vector2(oldPos.x * newDensity, oldPos.y * newDensity);
			}
		}

		oMesh.uv = uvs;		

	}


	/// <summary>
	/// Returns true only for Up with a pretty bottom mesh or Left with a pretty side mesh. Every
	/// other case returns false.
	/// </summary>
	public bool HasFloor()
	{
		switch(myTileType.direction)
		{
		case ZoneTileDirection.Up:
			if(prettyBottomMesh != null)
				return true;
			break;
		case ZoneTileDirection.Left:
			if(prettySideMesh != null)
				return true;
			break;
		}
		return false;
	}

	/// <summary>
	/// Removes the group that acts as floor: bottom for Up, side for Left. This matches the floor
	/// material mapping in SetupAllMaterials. Nulling the reference makes repeat calls do nothing.
	/// </summary>
	public void HideFloor()
	{
		switch(myTileType.direction)
		{
		case ZoneTileDirection.Up:
			if(prettyGroupBottom != null)
			{
				GameObject.Destroy(prettyGroupBottom.gameObject);
				prettyGroupBottom = null;
			}
			break;
		case ZoneTileDirection.Left:
			if(prettyGroupSide != null)
			{
				GameObject.Destroy(prettyGroupSide.gameObject);
				prettyGroupSide = null;
			}
			break;
		}
	}

	public void HideBack()
	{
		if(prettyGroupBack != null)
		{
			GameObject.Destroy(prettyGroupBack.gameObject);
			prettyGroupBack = null;
		}
	}

	/// <summary>
	/// Clearing wallMesh makes later Wall calls to RotateUVs, SetupMaterial and RepaintVerts return
	/// early. The cached wallMeshMesh is still destroyed in OnDestroy.
	/// </summary>
	public void HideDirtyBack()
	{
		if(wallMesh != null)
		{
			GameObject.Destroy(wallMesh.gameObject);
			wallMesh = null;
		}
	}

	/// <summary>
	/// The reverse of HideFloor: it removes side for Up and bottom for Left, and both groups for
	/// Right and Down.
	/// </summary>
	public void HideWall()
	{

		switch(myTileType.direction)
		{
		case ZoneTileDirection.Up:
			if(prettyGroupSide != null)
			{
				GameObject.Destroy(prettyGroupSide.gameObject);
				prettyGroupSide = null;
			}
			break;
		case ZoneTileDirection.Left:
			if(prettyGroupBottom != null)
			{
				GameObject.Destroy(prettyGroupBottom.gameObject);
				prettyGroupBottom = null;
			}
			break;
		case ZoneTileDirection.Right:

			if(prettyGroupBottom != null)
			{
				GameObject.Destroy(prettyGroupBottom.gameObject);
				prettyGroupBottom = null;
			}
			if(prettyGroupSide != null)
			{
				GameObject.Destroy(prettyGroupSide.gameObject);
				prettyGroupSide = null;
			}
			break;
		case ZoneTileDirection.Down:


			if(prettyGroupBottom != null)
			{
				GameObject.Destroy(prettyGroupBottom.gameObject);
				prettyGroupBottom = null;
			}
			if(prettyGroupSide != null)
			{
				GameObject.Destroy(prettyGroupSide.gameObject);
				prettyGroupSide = null;
			}
			break;

		}

	}

	/// <summary>
	/// Sets the skirt's layer material first, then maps the pretty definitions onto the pretty
	/// renderers. Up gives side = back and bottom = floor. Left swaps these. Right and Down use the
	/// back material for both.
	/// </summary>
	public void SetupAllMaterials()
	{
		SetupMaterial(ZoneTileMeshType.Skirt);


		Material sideMat = null;
		Material bottomMat = null;
		Material backMat = null;
		Material floorMat = null;
		Material frontMat = null;
		Material frontMat2 = null;

		if(myGridElement.prettyWallDef != null)
		{
			backMat = myGridElement.prettyWallDef.decorationMat;
		}
		
		
		if(myGridElement.prettyFloorDef != null)
		{
			floorMat = myGridElement.prettyFloorDef.decorationMat;
		}

		if(myGridElement.prettyTunnelDef != null)
		{
			frontMat = myGridElement.prettyTunnelDef.decorationMat;
			frontMat2 = myGridElement.prettyTunnelDef.decorationMat2;
		}

		switch(myTileType.direction)
		{
		case ZoneTileDirection.Up:
			sideMat = backMat;
			bottomMat = floorMat;
			break;
		case ZoneTileDirection.Left:
			sideMat = floorMat;
			bottomMat = backMat;
			break;
		case ZoneTileDirection.Right:
			sideMat = backMat;
			bottomMat = backMat;
			break;
		case ZoneTileDirection.Down:
			sideMat = backMat;
			bottomMat = backMat;
			break;
		}


		// Nothing below is applied unless the element is at least one of pretty wall, pretty floor
		// or pretty tunnel. Each assignment also needs both its filter and its material to be
		// non-null.
		if(myGridElement.isPrettyWall || myGridElement.isPrettyFloor || myGridElement.isPrettyTunnel)
		{
			if(prettyBottomMesh != null && bottomMat != null)
				prettyBottomMesh.gameObject.GetComponent<MeshRenderer>().sharedMaterial = bottomMat;			
			
			if(prettyWallDetailBottomMesh != null && bottomMat != null)
				prettyWallDetailBottomMesh.gameObject.GetComponent<MeshRenderer>().sharedMaterials = new Material[]{bottomMat,bottomMat};
			
			if(prettyWallDetailSideMesh != null && sideMat != null)
				prettyWallDetailSideMesh.gameObject.GetComponent<MeshRenderer>().sharedMaterial = sideMat;
			
			if(prettyWallDetailBackMesh != null && backMat != null)
				prettyWallDetailBackMesh.gameObject.GetComponent<MeshRenderer>().sharedMaterial = backMat;
			
			if(prettyWallTrim != null && backMat != null)
				prettyWallTrim.gameObject.GetComponent<MeshRenderer>().sharedMaterial = backMat;		
			
			if(prettyBackMesh  != null && backMat != null)
				prettyBackMesh.gameObject.GetComponent<MeshRenderer>().sharedMaterial = backMat;
			
			
			if(prettySideMesh != null && sideMat != null)
				prettySideMesh.gameObject.GetComponent<MeshRenderer>().sharedMaterial = sideMat;			

			if(myGridElement.isPrettyTunnel)
			{
				// The tunnel front shows the second decoration material while bunnyCount is above
				// zero; otherwise it shows the first. The tunnel back always uses the first.
				if(myGridElement.bunnyCount > 0)
				{
					prettyTunnelFrontMesh.gameObject.GetComponent<MeshRenderer>().sharedMaterial = frontMat2;
				}
				else
				{
					prettyTunnelFrontMesh.gameObject.GetComponent<MeshRenderer>().sharedMaterial = frontMat;
				}
				
				prettyTunnelBackMesh.gameObject.GetComponent<MeshRenderer>().sharedMaterial = frontMat;
			}	
			
		}
		

	}

	public void SetupMaterial(ZoneTileMeshType inMeshType)
	{
		// Any exception, including a layer index outside Zone.instance.layers, is passed to
		// DebugManager instead of propagating.
		try
		{


		Renderer oMesh = null;
		
		// Only Tunnel, Skirt, Wall and Room are handled here.
		switch(inMeshType)
		{
		case ZoneTileMeshType.Tunnel:
			if(mainMesh == null)return;
			oMesh = mainMesh.renderer;
			break;
		case ZoneTileMeshType.Skirt:
			if(skirtMesh == null)return;
			oMesh = skirtMesh.renderer;
			break;
		case ZoneTileMeshType.Wall:
			if(wallMesh == null)return;
			oMesh = wallMesh.renderer;
			break;
		case ZoneTileMeshType.Room:
			if(roomMesh == null)return;
			oMesh = roomMesh.renderer;
			break;
		}

		if(MonoSingletonNoCreate<PlatformManager>.instance != null)
		{
			if(MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Low)
				oMesh.sharedMaterial = Zone.instance.layerLQMat;
			else
			{
				// Integer division turns depth below zero into a layer index. For y = -20: (int)y
				// = -20, times -1 gives 20, and 20/8 = 2. For y = -7.5 the cast truncates to -7,
				// giving 0.
				int layerOffset = (int) (-1 * (int)transform.position.y/gridSize);
				// Assigning Renderer.material gives this renderer its own material instance,
				// unlike sharedMaterial above.
				oMesh.material = Zone.instance.layers[layerOffset].mat;
			}
		}
		}
		catch(System.Exception e)
		{
			MonoSingletonNoCreate<DebugManager>.instance.handleClientSilentlyException(e,this);
		}
	}

	/// <summary>
	/// Relights the tunnel, wall and room meshes. The skirt is not relit.
	/// </summary>
	public void RepaintAllVerts(bool inHighlight = false)
	{
		if(MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Low)
			return;

		RepaintVerts(ZoneTileMeshType.Tunnel,inHighlight);
		RepaintVerts(ZoneTileMeshType.Wall,inHighlight);
		RepaintVerts(ZoneTileMeshType.Room,inHighlight);
	}

	public void RepaintVerts2(ZoneTileMeshType inMeshType,bool inHighlight = false)
	{
		//	not live
	}

	/// <summary>
	/// Adds light from every light in LightManager to the mesh's existing vertex colours, so
	/// repeated calls keep accumulating.
	/// </summary>
	public void RepaintVerts(ZoneTileMeshType inMeshType,bool inHighlight = false)
	{


		if(MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Low)
			return;
		


		Mesh oMesh = null;

		switch(inMeshType)
		{
		case ZoneTileMeshType.Tunnel:
			if(mainMesh == null)return;
			oMesh = mainMeshMesh;
			break;
		case ZoneTileMeshType.Skirt:
			if(skirtMesh == null)return;
			oMesh = skirtMeshMesh;
			break;
		case ZoneTileMeshType.Wall:
			if(wallMesh == null)return;
			oMesh = wallMeshMesh;
			break;
		case ZoneTileMeshType.Room:
			if(roomMesh == null)return;
			oMesh = roomMeshMesh;
			break;
		}
		
		Color[] colors = oMesh.colors;
		
		Vector3[] verts = oMesh.vertices;


		
		//	collect light owner overhead
		LightManager lightMan = LightManager.instance;
			
		Transform myTransform = transform;
			
		Vector3 tilePosition = myTransform.position;

		// Range, intensity and colour are copied into parallel arrays indexed in the same order as
		// lightMan.lights.
		Vector3[] lightPositions = new Vector3[lightMan.lights.Length];
		float[] lightRanges = new float[lightMan.lights.Length];
		float[] lightIntensities = new float[lightMan.lights.Length];
		Color[] lightColors = new Color[lightMan.lights.Length];

		int lightOwnerIndex = 0;
		foreach(Light light in lightMan.lights)
		{
				lightPositions[lightOwnerIndex] = light.transform.position;
				lightRanges[lightOwnerIndex] = light.range;
				lightIntensities[lightOwnerIndex] = light.intensity;
				lightColors[lightOwnerIndex] = light.color;
				lightOwnerIndex ++;		
		}

		//	cache all verts now to avoid repetitive collater
		for(int vertIndex = 0; vertIndex < verts.Length; vertIndex ++)
		{					
			// Vertices are converted to world space once, so the per-light distance checks need no
			// repeated transforms.
			verts[vertIndex] = myTransform.TransformPoint(verts[vertIndex]);					
		}
		lightOwnerIndex = 0;
		foreach(Vector3 lightPosition in lightPositions)
		{
			// A coarse cull on the tile origin lets lights within range plus 2 units reach the
			// per-vertex test.
			float distance = Vector3.Distance(tilePosition,lightPosition);

			float lightProximity = lightRanges[lightOwnerIndex];
			
			if(distance <= lightProximity + 2)
			{ 		
				Color color = lightColors[lightOwnerIndex];
				float intensity = lightIntensities[lightOwnerIndex];
						
				for(int vertIndex = 0; vertIndex < verts.Length; vertIndex ++)
				{					
					Vector3 vertPosition = verts[vertIndex];													
					float prox = Vector3.Distance(vertPosition,lightPosition);

					if(prox <= lightProximity)
					{
						// Linear falloff. With range 10 and a vertex 4 away, ratio = 0.6.
						float ratio = 1f - (prox/lightProximity);

						// A light whose RGB channels are all zero or below darkens. It subtracts
						// intensity × ratio from each channel and forces alpha to 1.
						if(color.r <= 0 && color.g <= 0  && color.b <= 0)
						{
							colors[vertIndex].r -= (intensity * ratio);
							colors[vertIndex].g -= (intensity * ratio);
							colors[vertIndex].b -= (intensity * ratio);
							colors[vertIndex].a = 1f;
						}
						else
						{								
							colors[vertIndex].a = 1f;

							// Coloured light adds colour × intensity × ratio. For red (1,0,0,1),
							// intensity 2 and ratio 0.6, r rises by 1.2, and alpha becomes 1 + 1.2
							// = 2.2.
							colors[vertIndex].r += color.r * intensity * ratio;
							colors[vertIndex].g += color.g * intensity * ratio;
							colors[vertIndex].b += color.b * intensity * ratio;

							colors[vertIndex].a += color.a * intensity * ratio;
						}
					}
					
				}					
			}
			lightOwnerIndex ++;
		}
			
		// Writes the accumulated colours back to this tile's cached mesh.
		oMesh.colors = colors;
	}
}
