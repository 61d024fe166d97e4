/*
 * Loads bug pattern definitions from a CSV, gives each one a serializer and records bugs as the
 * player collects them. init reloads the chart unless CSV reloading is disabled, then calls Init
 * on every pattern def; each row's LoadEntry takes its texture from the BugData object in the
 * scene. Collecting a pattern raises its owned count, advances quests, lowers the spawner's live
 * count and adds the def to the collection data and a count record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

[Serializable]
public class BugPatternDef : CSVReaderItemBase {

	public string patternName;
	public int patternID;
	public string patternDescription;
	public Texture2D patternTex;
	public int minGem;
	public int maxGem;
	public float frequency;
	public bool isRare;
	public string bugQuest;
	public int ownedNumber;
	public bool initted;
	public DeltaRemoteSerializable<BVModels.BugState> serializer;
	
	public string defName = "-1";
	public long longDefID = -1;
	public string defID = "-1";
	public string iconName = string.Empty;
	public int guid = -1;
	
	
	public override void LoadEntry()
	{
		defName 		= LoadString("DefName");
		defID 			= LoadString("DefID");
		patternName		= LoadString("BugName");
		patternID		= LoadInt("PatternID");
		minGem			= LoadInt("MinGemValue");
		maxGem			= LoadInt("MaxGemValue");
		frequency		= LoadFloat("FrequencyPercentagePerHour");
		isRare			= LoadBool("Rare");
		bugQuest		= LoadString("BugQuestRef");
		// This runs for every CSV row while init is still loading, and it sets the static instance
		// itself, so the texture lookup below does not depend on Awake having run.
		BugData.instance = (BugData)UnityEngine.Object.FindObjectOfType(typeof(BugData));

		// The icon number is patternID plus one, padded to two digits: patternID 4 gives
		// "icn_bug_pattern_05" and patternID 12 gives "icn_bug_pattern_13".
		string idStr = (patternID + 1 < 10 ? "0" : string.Empty) + (patternID+1).ToString();
		iconName = "icn_bug_pattern_" + idStr;
		// patternID indexes patternTextures directly, so the array needs an entry for every
		// pattern ID in the chart.
		patternTex = BugData.instance.patternTextures[patternID];
	}
	
	public void Init()
	{
		// The guard lets a second init call keep the existing serializer.
		if(!initted) {
			initted = true;
			serializer = new DeltaRemoteSerializable<BVModels.BugState>(this);
			guid = patternID; 
		}
	}
	
}

public class BugData : MonoBehaviour {

	public GameObject bugPrefab;
	public exAtlas iconAtlas;
	Dictionary<int,BugPatternDef> bugPatternCache = new Dictionary<int,BugPatternDef>();

	public Texture2D[] patternTextures = new Texture2D[0];
	public BugPatternDef[] patternDefs = new BugPatternDef[0];
	public TextAsset csvBugPatterns;
	public bool initted;
	public static BugData instance = null;

	public void init( Action callBack ) {
		if ( !initted ) {
			if ( !DebugManager.instance.dontReloadCSVs ) {
				csvBugPatterns = AssetBundleControl.instance.GetBundledTextAsset("CSVCharts", "BugCollection");
				LoadCSVBugChart();
			}
			initted = true;
			// initialize serializers
			foreach ( BugPatternDef patternDef in patternDefs ) {
				patternDef.Init();
			}
		}
		// Cleared on every call, even after the first init has run.
		bugPatternCache.Clear();
		callBack();
	}

	

	void Awake()
	{
		instance = this;	
	}
	
	void OnDestroy()
	{
		instance = null;	
	}
	
	public void CollectBugWithPatternID(int inID)
	{
		
		BugPatternDef gpDef = GetPatternDefWithID(inID);
		
		if(gpDef == null)
		{
			Debug.LogError("BugPattern " + inID + " Not found");
			return;
		}
		gpDef.guid = gpDef.patternID;
		
		
		gpDef.ownedNumber += 1;
		
		// Every quest whose isBug is 1 or more advances by one per bug, whatever the pattern; the
		// pattern's own quest, if it is not "-1", advances separately.
		foreach(PlayerQuestDef qDef in QuestData.instance.playerQuestDefs)
		{
			if(qDef.isBug >= 1)
				QuestData.instance.IncrementQuestWithID(qDef.questID, 1);
		}
		
		if(gpDef.bugQuest != "-1")
			QuestData.instance.IncrementQuestWithID(gpDef.bugQuest, 1);
		
		BugSpawner.instance.totalSpawnedBugs -= 1;
		BugCollectionDataControl.instance.dataManager.addChild(gpDef);
		CountData.instance.IncrementCount(gpDef.defID, CountType.BugCollected);
		
	}
	
	/// <summary>
	/// Unity's integer Range excludes the upper bound, so this returns an index from 0 to Length-1,
	/// or 0 when the array is empty.
	/// </summary>
	public int GetRandomPatternID()
	{
		return UnityEngine.Random.Range(0, patternDefs.Length);
	}
	
	
	public BugPatternDef GetPatternDefWithID(int inID)
	{
		if ( bugPatternCache.ContainsKey(inID) ) {
			return bugPatternCache[inID];
		}
		foreach(BugPatternDef gpDef in patternDefs)
		{
			if(gpDef.patternID == inID)
			{
				// Hits are memoized only after the game is fully loaded; misses are logged and
				// never cached.
				if ( SceneControl.gameFullyLoaded ) {
					bugPatternCache[inID] = gpDef;
				}
				return gpDef;
			}
		}
		
		Debug.LogError("Cannot find Bug Pattern Definition with ID: " + inID);
		return null;
	}

	
	public void LoadCSVBugChart() {
		if ( bugPatternCache != null ) {
			bugPatternCache.Clear();
		}
		patternDefs = CSVReader<BugPatternDef>.LoadCSV(csvBugPatterns).ToArray<BugPatternDef>();
    }
	
}
