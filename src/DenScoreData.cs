/*
 * Keeps static tallies of a den's contents. Callers pass each bunny, piece of furniture and dug
 * tile to AddBunny, AddFurniture and AddTileDug, then read the results through the Num properties.
 * ResetScores clears every tally and both unique-ID sets, so it must run before a fresh pass or
 * the counts add up across passes. Every multiplier is 1, so each property returns its raw tally.
 */
using System.Collections.Generic;


public class DenScoreData
{
	private static int _numBunniesInDen = 0;
	private static int _numBunniesInteractingInDen = 0;
	private static int _numFurnitureInDen = 0;
	private static int _numGemDigsUnlocked = 0;
	private static int _numTilesDug = 0;			// raw count
	private static int _numTilesPretty = 0;			// raw count
	private static int _numPipes = 0;				// raw count
	
	private const int NUM_BUNNIES_MULT = 1;
	private const int NUM_BUNNIES_UNIQUE_MULT = 1;
	private const int NUM_BUNNIES_INTERACTING_MULT = 1;
	private const int NUM_FURNITURE_MULT = 1;
	private const int NUM_FURNITURE_UNIQUE_MULT = 1;
	private const int NUM_GEM_DIGS_MULT = 1;
	private const int NUM_TILES_DUG_MULT = 1;
	private const int NUM_TILES_PRETTY_MULT = 1;
	private const int NUM_PIPES_MULT = 1;
	
	/// <summary>
	/// Keyed by item defID; only the number of keys matters, and it gives the count of distinct
	/// furniture and bunny definitions.
	/// </summary>
	private static Dictionary<string, bool> _uniqueFurnitureDefIds = new Dictionary<string, bool>();
	private static Dictionary<string, bool> _uniqueBunnyDefIds = new Dictionary<string, bool>();

	public static int NumBunniesInDen{get{return _numBunniesInDen * NUM_BUNNIES_MULT;}}
	public static int NumBunniesUniqueInDen{get{return _uniqueBunnyDefIds.Count * NUM_BUNNIES_UNIQUE_MULT;}}
	public static int NumBunniesInteractingInDen{get{return _numBunniesInteractingInDen * NUM_BUNNIES_INTERACTING_MULT;}}
	public static int NumFurnitureInDen{get{return _numFurnitureInDen * NUM_FURNITURE_MULT;}}
	public static int NumFurnitureUniqueInDen{get{return _uniqueFurnitureDefIds.Count * NUM_FURNITURE_UNIQUE_MULT;}}
	public static int NumGemDigsUnlocked{get{return _numGemDigsUnlocked * NUM_GEM_DIGS_MULT;}}
	public static int NumTilesDug{get{return _numTilesDug * NUM_TILES_DUG_MULT;}}
	public static int NumTilesPretty{get{return _numTilesPretty * NUM_TILES_PRETTY_MULT;}}
	public static int NumPipes{get{return _numPipes * NUM_PIPES_MULT;}}

	public static void ResetScores()
	{
		_numBunniesInDen = 0;
		_numBunniesInteractingInDen = 0;
		_numFurnitureInDen = 0;
		_numGemDigsUnlocked = 0;
		_numTilesDug = 0;
		_numTilesPretty = 0;
		_numPipes = 0;
		_uniqueFurnitureDefIds = new Dictionary<string, bool>();
		_uniqueBunnyDefIds = new Dictionary<string, bool>();
	}
	
	/// <summary>
	/// Each bunny adds to exactly one of the interacting or idle tallies, but joins the
	/// distinct-definition set either way.
	/// </summary>
	public static void AddBunny(FSMBunny bunny, bool interacting)
	{
		if(!_uniqueBunnyDefIds.ContainsKey(bunny.itemDef.defID)) {
			_uniqueBunnyDefIds.Add(bunny.itemDef.defID, true);
		}
		
		if(interacting)
			++_numBunniesInteractingInDen;
		else
			++_numBunniesInDen;
	}
	
	/// <summary>
	/// Mines count only toward NumGemDigsUnlocked, and only once dug out. They never enter the
	/// furniture tallies or the distinct set.
	/// </summary>
	public static void AddFurniture(Furniture furn)
	{
		if(furn.isAMine) 
		{
			if(furn.IsMineDugOut())
				++_numGemDigsUnlocked;
		}
		else 
		{
			if(!_uniqueFurnitureDefIds.ContainsKey(furn.itemDef.defID)) {
				_uniqueFurnitureDefIds.Add(furn.itemDef.defID, true);
			}
			
			++_numFurnitureInDen;
		}
	}
	
	/// <summary>
	/// One tile can add to several tallies. Every call counts a dug tile, a pretty floor or wall
	/// adds a pretty tile, and a pretty tunnel adds a pipe.
	/// </summary>
	public static void AddTileDug(ZoneGridElement zge)
	{
		++_numTilesDug;
		
		if(zge.isPrettyFloor || zge.isPrettyWall)
			++_numTilesPretty;
		
		if(zge.isPrettyTunnel)
			++_numPipes;
	}
}
