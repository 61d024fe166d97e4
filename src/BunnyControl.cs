/*
 * Assigns idle bunnies to dig or fill tiles. Each registered frame callback gathers open tiles and
 * free bunnies on the main thread, runs A* searches on a Loom worker, and queues the single
 * shortest bunny-to-tile path back to the main thread. threadActive keeps one search in flight at
 * a time. cancelDigging lets main-thread code drop a result that has not yet been applied. init
 * must be called for TTUpdate to run, and OnDestroy unregisters it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BunnyControl : MonoSingleton<BunnyControl>
{
	bool _initted = false;


	public Transform bunniesGroup = null;
	private Zone zone = null;

	/// <summary>
	/// If true when the queued assignment runs on the main thread, the found path is discarded; the
	/// worker resets it to false when it starts and again when it finishes.
	/// </summary>
	public bool cancelDigging = false;

	public int cPlantPatchProcessID = 0;
	public int cBunnyProcessID = 0;
	public int cTileProcessID = 0;

	private List<ZoneGridElement> closestPath = null;
	private Transform closestBunny = null;
	private List<PlantPatch> plantPatchList = null;


	private bool threadActive = false;




	//===================================================================



	public void Start()
	{
		zone = Zone.instance;

		plantPatchList = new List<PlantPatch>();
		foreach (Transform plantPatch in zone.plantPatchesGroup)
		{
			PlantPatch patch = plantPatch.GetComponent<PlantPatch>();
			plantPatchList.Add(patch);
		}

		// Steps the patch index once and wraps to 0 past the last patch: with three patches it
		// becomes 1, with one patch it goes back to 0.
		cPlantPatchProcessID++;
		if( cPlantPatchProcessID > (plantPatchList.Count - 1) )
		{
			cPlantPatchProcessID = 0;
		}

		

	}

	public void init()
	{
		if( _initted == false)
		{
			// Registers TTUpdate with IntervalControl; OnDestroy removes the same callback.
			IntervalControl.registerFrameCallBack(TTUpdate,2,true);
		}
	}
	
	public void OnDestroy()
	{
		IntervalControl.removeFrameCallBack(TTUpdate);
	}
	
	
	private List<ZoneGridElement> openTileList = new List<ZoneGridElement>();
	private List<List<PathToBunny>> openTilePathList = new List<List<PathToBunny>>();
	private List<PathToBunny> pathList = new List<PathToBunny>();

	/// <summary>
	/// Pairs a target tile with the bunny and the A* path chosen to reach one of its neighbours.
	/// </summary>
	private class PathToBunny
	{
		public ZoneGridElement tile = null;
		public FSMBunny bunnyFSM = null;
		public float distance;
		public List<ZoneGridElement> path = null;
	}


	void TTUpdate(float deltaTime)
	{
		// Bunnies are assigned tiles automatically only while the player is not in Dig or Fill
		// mode, and not while a search runs: the worker reads the lists filled below.
		if(threadActive == false && zone.interactMode != InteractMode.Dig && zone.interactMode != InteractMode.Fill)
		{


			List<ZoneGridElement> tiles = null;

			// Dig tiles take priority; fill tiles are only used when no dig tiles remain.
			if(Zone.instance.digTiles.Count > 0)
			{
				tiles = Zone.instance.digTiles;
			}
			else if(Zone.instance.fillTiles.Count > 0)
			{
				tiles = Zone.instance.fillTiles;
			}
			else
			{
				return;
			}




			openTileList.Clear();
			openTilePathList.Clear();
			pathList.Clear();
			
			foreach (ZoneGridElement tile in tiles)
			{
				// A tile is kept only if it is unclaimed and at least one of its four orthogonal
				// neighbours exists and is not an A* obstacle, since paths are searched to a
				// neighbour rather than to the tile itself.
				if( tile.isBeingWorkedOn == false )
				{
					ZoneGridElement tile1 = zone.GetTile( (int)tile.position.x+1, (int)tile.position.y );
					ZoneGridElement tile2 = zone.GetTile( (int)tile.position.x-1, (int)tile.position.y );
					ZoneGridElement tile3 = zone.GetTile( (int)tile.position.x, (int)tile.position.y+1 );
					ZoneGridElement tile4 = zone.GetTile( (int)tile.position.x, (int)tile.position.y-1 );
					
					ZoneGridElement[] surroundingTilesArray = {tile1,tile2,tile3,tile4};
					
					bool hasNoSurroundingTiles = true;
					for(int i = 0; i < 4; i++)
					{
						if(surroundingTilesArray[i] != null)
						{
							if(surroundingTilesArray[i].aStarObstacle == false)
							{
								hasNoSurroundingTiles = false;
								break;
							}
						}
					}
					
					if(!hasNoSurroundingTiles)
					{
						openTileList.Add(tile);
						openTilePathList.Add(new List<PathToBunny>());
					}
				}
			}
			
			List<FSMBunny> bunnyFSMs = new List<FSMBunny>();
			List<Vector2> bunnyPositions = new List<Vector2>();

			foreach (Transform simpleBunny in bunniesGroup)
			{
				FSMBunny bunnyFSM = simpleBunny.GetComponent<FSMBunny>();
				
				// Only bunnies with energy of at least 1, no current dig tile, and in the Idle
				// Anim or Fall state are considered; world y is negated to give the grid row
				// passed to AStarSearch.
				if(bunnyFSM.energy >= 1.0f && bunnyFSM.cDigTile == null)
				{
					SimpleStateMachine sm = simpleBunny.GetComponent<SimpleStateMachine>();
					
					if(sm.GetCurrentState() == "Idle Anim" || sm.GetCurrentState() == "Fall" )
					{	
						bunnyFSM.reachableTileList.Clear();
						
						bunnyFSMs.Add(bunnyFSM);
						bunnyPositions.Add(new Vector2(simpleBunny.position.x, simpleBunny.position.y*-1));
					}
				}
			}
			
			PlayerData playerData = PlayerData.instance;

			// Only one search runs at a time; the flag is set before the worker starts and
			// cleared on the main thread after any result has been queued.
			if(threadActive == false)
			{
				threadActive = true;
				Loom.RunAsync(() => {
				
					cancelDigging = false;

					PathToBunny closestPath = null;
					
					// Every open tile is tried against every candidate bunny, with neighbours in
					// the order right, left, up, down; a path replaces the best only if it is
					// strictly shorter, so ties keep the first one found.
					for(int tileIndex = 0; tileIndex < openTileList.Count; tileIndex++)
					{
						ZoneGridElement tile = openTileList[tileIndex];

						for(int bunnyIndex = 0; bunnyIndex < bunnyFSMs.Count; bunnyIndex++)
						{	
							FSMBunny bunnyFSM = bunnyFSMs[bunnyIndex];
							
							bool tileFoundForBunny = false;
							ZoneGridElement tile1 = zone.GetTile( (int)tile.position.x+1, (int)tile.position.y );
							ZoneGridElement tile2 = zone.GetTile( (int)tile.position.x-1, (int)tile.position.y );
							ZoneGridElement tile3 = zone.GetTile( (int)tile.position.x, (int)tile.position.y+1 );
							ZoneGridElement tile4 = zone.GetTile( (int)tile.position.x, (int)tile.position.y-1 );
							
							ZoneGridElement[] surroundingTilesArray = {tile1,tile2,tile3,tile4};
							for(int i = 0; i < 4 && tileFoundForBunny == false; i++)
							{
								if(surroundingTilesArray[i] != null)
								{
									if(surroundingTilesArray[i].aStarObstacle == false)
									{
										ZoneGridElement closestTile = surroundingTilesArray[i];											
										
										if(closestTile == null || bunnyIndex >= bunnyPositions.Count)
										{
											continue;
										}
										
										List<ZoneGridElement> tempPath = zone.AStarSearch((int)bunnyPositions[bunnyIndex].x,(int)bunnyPositions[bunnyIndex].y, (int)closestTile.position.x, (int)closestTile.position.y, 0);
										
										if(tempPath.Count > 0)
										{
											if(closestPath == null || closestPath.path.Count > tempPath.Count)
											{
												closestPath = new PathToBunny(){path = tempPath, tile = tile, bunnyFSM = bunnyFSM};
											}												
											
											// A path to a horizontal neighbour (index 0 or 1) ends
											// the neighbour loop for this bunny, but after a
											// vertical one the rest are still tried: a path to the
											// up neighbour is still followed by a search toward
											// the down neighbour.
											if(i < 2)
											{
												tileFoundForBunny = true;
											}
										}
									}
								}
							}

						}
					}
					
					// Only one bunny is assigned per search, and the others wait for a later pass;
					// this assignment is queued before the callback that clears threadActive.
					if(closestPath != null)
					{
						Loom.QueueOnMainThread(()=>{
						
							if(cancelDigging == false)
							{
								closestPath.bunnyFSM.cDigTile = closestPath.tile;
								closestPath.bunnyFSM.goalPath = closestPath.path;
								
								SimpleStateMachine sm = closestPath.bunnyFSM.GetComponent<SimpleStateMachine>();
								
								sm.SetState("Move To Point");
								
								// Marking the tile keeps later passes from selecting it again.
								closestPath.tile.isBeingWorkedOn = true;
								
								closestPath = null;
							}
						});
					}
					
					Loom.QueueOnMainThread(()=>{threadActive = false;cancelDigging=false;});
				});
			}
			
			cBunnyProcessID++;
		}
	}
}
