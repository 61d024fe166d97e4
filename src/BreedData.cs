/*
 * Loads breeding definitions (species, species combos, colors, patterns, habitats, experience)
 * from CSV text assets, resolves body prefabs from Resources, and answers ID lookups and breeding
 * outcomes from them. init must run before lookups: it can reload each chart into the def arrays,
 * then it derives each def's long ID from its hex defID, loads one prefab per body state and
 * clears the caches. Lookups scan the arrays and memoize hits in defCache only once the game is
 * fully loaded. GetPossibleBabies lists the species a pair could yield, and CombineSpecies rolls
 * one of them with ProportionValue weights taken from the first parent's matching combo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.IO;
using UnityEngine;

public class BreedData : MonoBehaviour {
	public TextAsset csvSpeciesChart;
	public TextAsset csvSpeciesCombos;
	public TextAsset csvColorChart;
	public TextAsset csvPatternChart;
	public TextAsset csvHabitatChart;
	public TextAsset csvBunnyExperienceChart;
	public BreedBodyType[] bodyTypes;
	public exAtlas habitatAtlas;
	public int[] experiencePerLevel = new int[10];
	public BreedSpeciesDef[] speciesDefs = new BreedSpeciesDef[0];
	public BreedColorDef[] colorDefs = new BreedColorDef[0];
	public Texture2D[] bodyTextures = new Texture2D[0];
	public BreedPatternDef[] patternDefs = new BreedPatternDef[0];
	public HabitatDef[] habitatDefs;
	public int breedingCost = 100;
	public int breedingFinishNowCost = 1;
	
	/// <summary>
	/// Set in Awake and cleared in OnDisable and OnDestroy, so it is null once the component has
	/// been disabled or destroyed.
	/// </summary>
	public static BreedData instance = null;
	/// <summary>
	/// Keys carry a type prefix such as "speciesDef_" before the ID, so equal IDs of different def
	/// kinds don't collide.
	/// </summary>
	Dictionary<string,CSVReaderItemBase> defCache = new Dictionary<string,CSVReaderItemBase>();
	Dictionary<string,InventoryItemDef> invTemDefCache = new Dictionary<string,InventoryItemDef>();
	/// <summary>
	/// Once set, later init calls skip all loading and only invoke the callback.
	/// </summary>
	public bool initted;
	public void init(Action callBack) {
		if ( !initted ) {
			// With dontReloadCSVs set, no chart is fetched and the def arrays keep whatever they
			// already hold, such as values serialized on the component.
			if ( !DebugManager.instance.dontReloadCSVs ) {
			// Each chart is fetched from the "CSVCharts" bundle and replaces the assigned
			// TextAsset before the Load methods below read it.
			csvSpeciesChart = AssetBundleControl.instance.GetBundledTextAsset("CSVCharts", "SpeciesChart");
				csvSpeciesCombos = AssetBundleControl.instance.GetBundledTextAsset("CSVCharts", "SpeciesCombos");
				csvColorChart = AssetBundleControl.instance.GetBundledTextAsset("CSVCharts", "ColorChart");
				csvPatternChart = AssetBundleControl.instance.GetBundledTextAsset("CSVCharts", "PatternChart");
				csvHabitatChart = AssetBundleControl.instance.GetBundledTextAsset("CSVCharts", "HabitatChart");
				csvBunnyExperienceChart = AssetBundleControl.instance.GetBundledTextAsset("CSVCharts", "BunnyExperienceChart");
				LoadCSVColorChart();
				LoadCSVPatternChart();
				LoadCSVHabitatChart();
				LoadCSVSpeciesChart();
				LoadCSVBunnyExperienceChart();
			}
			// set long def values
			foreach ( BreedSpeciesDef bsd in speciesDefs ) {
				// This runs even when the CSVs were not reloaded, so arrays supplied another way
				// still get a numeric ID derived from their hex defID string.
				bsd.longDefID = DefIDUtil.GetDefIDFromHexString(bsd.defID);
			}
			foreach ( HabitatDef hd in habitatDefs ) {
				hd.longDefID = DefIDUtil.GetDefIDFromHexString(hd.defID);
			}
			foreach ( BreedPatternDef bpd in patternDefs ) {
				bpd.longDefID = DefIDUtil.GetDefIDFromHexString(bpd.defID);
			}
			foreach ( BreedColorDef bcd in colorDefs ) {
				bcd.longDefID = DefIDUtil.GetDefIDFromHexString(bcd.defID);
			}
						
			// load prefabs 
			foreach ( BreedBodyType type in bodyTypes ) {
				foreach ( BreedBodyPrefab def in type.prefabs ) {		
					// A quality level of 0 or below selects the low-quality resource name, and the
					// state suffix is then appended; for example a StaticSitting prefab of a type
					// named "Body" loads "Body_Sit_Static".
					string path = MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= 0 ? type.resourceNameLQ : type.resourceName;
					// switch on the model states that are supported by bvresources
					switch (def.state ) {
					case BunnyVisibleMeshState.Animated:
						path += "Mesh";
						break;
					case BunnyVisibleMeshState.StaticIdle:
						path += "_Static";
						break;
					case BunnyVisibleMeshState.StaticSleeping:
						path += "_Sleeping_Static";
						break;
					case BunnyVisibleMeshState.StaticSitting:
						path += "_Sit_Static";
						break;
					case BunnyVisibleMeshState.StaticTunnel:
						path += "_Static_Tunnel";
						break;
					case BunnyVisibleMeshState.StaticGem:
						path += "_Gem_Static";
						break;
					case BunnyVisibleMeshState.StaticReading:
						path += "_Reading_Static";
						break;
					}
				// set up the bodies for use
				def.prefab = (GameObject)Resources.Load(path);
				}		
			}
			
			// Cleared after loading so that no cached entry can still point at def objects that a
			// reload replaced.
			defCache.Clear();
			invTemDefCache.Clear();
			initted = true;
		}
		// The callback runs on every call, including repeat calls after init has already
		// completed.
		callBack();	
	}
	

	

	void Awake()
	{
		instance = this;	
	}
	
	void OnDisable()
	{
		// Awake runs only once per component, so re-enabling after a disable leaves instance null.
		instance = null;
	}
	
	
	void OnDestroy()
	{
		instance = null;	
	}
	
	/// <summary>
	/// Returns null on a miss; callers test the result and then call this again to fetch a hit.
	/// </summary>
	CSVReaderItemBase getCache(string inKey) {
		if ( defCache.ContainsKey(inKey) ) {
			return defCache[inKey];	
		}
		return null;
	}
	
	void setCache(string inKey, CSVReaderItemBase obj) {
		// Before the game is fully loaded nothing is stored, so every lookup made during loading
		// scans the arrays.
		if( SceneControl.gameFullyLoaded ) {
			defCache[inKey] = obj;
		}
	}

    /// <summary>
    /// Scans colorDefs for an exact defID match and memoizes the hit per ID; a miss is logged,
    /// returns null and is not cached, so repeated misses rescan.
    /// </summary>
    public BreedColorDef GetColorDefWithID(string inID)
    {
        string key = "colorDef_" + inID;
        if (getCache(key) != null)
        {
			
            return getCache(key) as BreedColorDef;
        }
        foreach (BreedColorDef bcd in colorDefs)
        {
            if (bcd.defID == inID)
            {
                setCache(key, bcd);
                return bcd;
            }
        }
        Debug.Log("ERROR: Cannot find Color Definition with ID: " + inID);
        return null;
    }

    /// <summary>
    /// Searches the same colorDefs array as GetColorDefWithID but caches under its own
    /// "patternColorDef_" key, so a color looked up both ways takes two cache entries.
    /// </summary>
    public BreedColorDef GetPatternColorDefWithID(string inID)
    {
        string key = "patternColorDef_" + inID;
        if (getCache(key) != null)
        {

            return getCache(key) as BreedColorDef;
        }
        foreach (BreedColorDef bcd in colorDefs)
        {
            if (bcd.defID == inID)
            {
                setCache(key, bcd);
                return bcd;
            }
        }
        Debug.Log("ERROR: Cannot find Pattern Color Definition with ID: " + inID);
        return null;
    }


    /// <summary>
    /// Same scan-and-memoize scheme over patternDefs; null on a miss.
    /// </summary>
    public BreedPatternDef GetPatternDefWithID(string inID)
    {
        string key = "patternDef_" + inID;
        if (getCache(key) != null)
        {
			
			return getCache(key) as BreedPatternDef;
        }

        foreach (BreedPatternDef bpd in patternDefs)
        {
            if (bpd.defID == inID)
            {
                setCache(key, bpd);
                return bpd;
            }
        }
        Debug.Log("ERROR: Cannot find Pattern Definition with ID: " + inID);
        return null;
    }

    /// <summary>
    /// Same scheme over speciesDefs; the breeding methods below call it for every species ID a
    /// combo names.
    /// </summary>
    public BreedSpeciesDef GetSpeciesDefWithID(string inID)
    {
        string key = "speciesDef_" + inID;
        if (getCache(key) != null)
        {
			return getCache(key) as BreedSpeciesDef;

        }
        foreach (BreedSpeciesDef bsd in speciesDefs)
        {
            if (bsd.defID == inID)
            {
                setCache(key, bsd);
                return bsd;
            }
        }

        Debug.Log("ERROR: Cannot find Species Definition with ID: " + inID);
        return null;
    }

    /// <summary>
    /// Same scheme over habitatDefs; null on a miss.
    /// </summary>
    public HabitatDef GetHabitatDefWithID(string inID)
    {
         string key = "habitatDef_" + inID;
        if (getCache(key) != null)
        {
            return getCache(key) as HabitatDef;
        }
        foreach (HabitatDef hd in habitatDefs)
        {
            if (hd.defID == inID)
            {
                setCache(key, hd);
                return hd;
            }
        }
        Debug.Log("ERROR: Cannot find Habitat Definition with ID: " + inID);
        return null;
    }
    
	public void LoadCSVBunnyExperienceChart() {
		// The rows this returns are not stored on this component.
		CSVReader<BunnyExperienceDef>.LoadCSV(csvBunnyExperienceChart);
    }
    public void LoadCSVSpeciesChart()
    {
		if ( defCache != null ) {
			// Each Load method clears defCache first, because cached entries point into the array
			// that is about to be replaced.
			defCache.Clear();
		}
        speciesDefs = CSVReader<BreedSpeciesDef>.LoadCSV(csvSpeciesChart).ToArray<BreedSpeciesDef>();
        // The combos chart is loaded right after species, but its rows are not kept here; the
        // breeding methods reach combos through each species def's combos list.
        CSVReader<BreedSpeciesCombo>.LoadCSV(csvSpeciesCombos);
    }
    public void LoadCSVColorChart()
    {
		if ( defCache != null ) {
			defCache.Clear();
		}
        colorDefs = CSVReader<BreedColorDef>.LoadCSV(csvColorChart).ToArray<BreedColorDef>();
    }
    public void LoadCSVPatternChart()
    {
		if ( defCache != null ) {
			defCache.Clear();
		}
        patternDefs = CSVReader<BreedPatternDef>.LoadCSV(csvPatternChart).ToArray<BreedPatternDef>();
    }
    public void LoadCSVHabitatChart()
    {
		if ( defCache != null ) {
			defCache.Clear();
		}
        habitatDefs = CSVReader<HabitatDef>.LoadCSV(csvHabitatChart).ToArray<HabitatDef>();
    }

    /// <summary>
    /// Lists the distinct species a pair could yield. A combo is matched by the first parent's
    /// combos against the second parent's habitat, so swapping the parents can select a different
    /// combo or none. Both parents come first when inputSpeciesPercentage is positive, then the
    /// primary output, then lesser outputs whose chance is above 2 percent.
    /// </summary>
    public List<BreedSpeciesDef> GetPossibleBabies(BreedSpeciesDef inFirstInputSpeciesDef, BreedSpeciesDef inSecondInputSpeciesDef)
	{
		
		/* first, verify that there's a combination for these species */
		BreedSpeciesCombo foundCombo = null;
		// The first match wins, so later combos with the same secondHabitatID are never
		// considered.
		foreach ( BreedSpeciesCombo combo in inFirstInputSpeciesDef.combos ) 
		{
			if( combo.secondHabitatID == inSecondInputSpeciesDef.habitatID ) {

				foundCombo = combo;
				break;
			}
		}
		
		/* no combo found, return an empty list */
		List<BreedSpeciesDef> _possibleOutputs = new List<BreedSpeciesDef>(); 
		if ( foundCombo == null ) 
		{
			// Callers get an empty list here, never null.
			Debug.Log("No Combo found for: " + inFirstInputSpeciesDef.defName + " and " + inSecondInputSpeciesDef.defName);
			return _possibleOutputs;
		}
		
		/* so we have a combo. now we need to calculate the outcomes */
		float minRareValue = 10.0f;
		BreedSpeciesDef primaryOutput = GetSpeciesDefWithID(foundCombo.primarySpeciesID);
		if (foundCombo.inputSpeciesPercentage > 0) {				
			_possibleOutputs.Add(inFirstInputSpeciesDef);
			// The Contains check stops a pair of the same species from being listed twice.
			if (!_possibleOutputs.Contains(inSecondInputSpeciesDef)) {
				_possibleOutputs.Add(inSecondInputSpeciesDef);
			}
		}
		// The primary output is listed whatever its percentage, and its isRare flag is not touched
		// here.
		if (!_possibleOutputs.Contains(primaryOutput)) {
			_possibleOutputs.Add(primaryOutput);
		}

		// The branches cascade: a quaternary ID other than "-1" means four outputs, otherwise a
		// tertiary ID means three and a secondary ID means two; "-1" marks an empty slot.
		if (foundCombo.quaternarySpeciesID != "-1") {
			BreedSpeciesDef secondaryOutput = GetSpeciesDefWithID(foundCombo.secondarySpeciesID);
			BreedSpeciesDef tertiaryOutput = GetSpeciesDefWithID(foundCombo.tertiarySpeciesID);
			BreedSpeciesDef quaternaryOutput = GetSpeciesDefWithID(foundCombo.quaternarySpeciesID);

			// isRare is written onto the shared species def object, so the flag reflects whichever
			// combo last set it for that species.
			secondaryOutput.isRare = foundCombo.secondarySpeciesPercentage <= minRareValue;
			
			tertiaryOutput.isRare = foundCombo.tertiarySpeciesPercentage <= minRareValue;
			
			quaternaryOutput.isRare = foundCombo.quaternarySpeciesPercentage <= minRareValue;
			
			// An output of 2 percent or less is left off the list but can still be flagged rare; 2
			// is hidden while 2.5 is listed and marked rare.
			if ( !_possibleOutputs.Contains(secondaryOutput) && foundCombo.secondarySpeciesPercentage > 2) {
				_possibleOutputs.Add(secondaryOutput);
			}
			if ( !_possibleOutputs.Contains(tertiaryOutput) && foundCombo.tertiarySpeciesPercentage > 2) {
				_possibleOutputs.Add(tertiaryOutput);
			}
			if ( !_possibleOutputs.Contains(quaternaryOutput) && foundCombo.quaternarySpeciesPercentage > 2) {
				_possibleOutputs.Add(quaternaryOutput);
			}
	
		} else if (foundCombo.tertiarySpeciesID != "-1") {
			BreedSpeciesDef tertiaryOutput = GetSpeciesDefWithID(foundCombo.tertiarySpeciesID);
			BreedSpeciesDef secondaryOutput = GetSpeciesDefWithID(foundCombo.secondarySpeciesID);

			secondaryOutput.isRare = foundCombo.secondarySpeciesPercentage <= minRareValue;
			
			tertiaryOutput.isRare = foundCombo.tertiarySpeciesPercentage <= minRareValue;
			
			
			if ( !_possibleOutputs.Contains(secondaryOutput) && foundCombo.secondarySpeciesPercentage > 2) {
				_possibleOutputs.Add(secondaryOutput);
			}
			
			if ( !_possibleOutputs.Contains(tertiaryOutput) && foundCombo.tertiarySpeciesPercentage > 2) {
				_possibleOutputs.Add(tertiaryOutput);
			}
		} else if (foundCombo.secondarySpeciesID != "-1") {
			BreedSpeciesDef secondaryOutput = GetSpeciesDefWithID(foundCombo.secondarySpeciesID);
			secondaryOutput.isRare = foundCombo.secondarySpeciesPercentage <= minRareValue;
			if ( !_possibleOutputs.Contains(secondaryOutput) && foundCombo.secondarySpeciesPercentage > 2) {
				_possibleOutputs.Add(secondaryOutput);
			}
		}

		return _possibleOutputs;
	}

	// cactus exception code: should return cactus bunny if cactus quest is not complete
	public BreedSpeciesDef CombineSpecies(BreedSpeciesDef inFirstInputSpeciesDef, BreedSpeciesDef inSecondInputSpeciesDef)
	{
		// While this quest is incomplete, the combo lookup and both random rolls are skipped
		// entirely.
		if ( !MonoSingleton<QuestData>.instance.IsQuestComplete( "0x512bd78f001c02d6" ) ) {
			Debug.Log("Forcing first bred bunny to be cactus bunny!");
			return GetSpeciesDefWithID("0x512bd78f001c03a3");
		}
		
		Debug.Log("Combine Species: " + inFirstInputSpeciesDef.defName + " and " + inSecondInputSpeciesDef.defName);
		/* first, verify that there's a combination for these species */
		BreedSpeciesCombo foundCombo = null;
		foreach ( BreedSpeciesCombo combo in inFirstInputSpeciesDef.combos ) 
		{
			if( combo.secondHabitatID == inSecondInputSpeciesDef.habitatID ) {

				foundCombo = combo;
				break;
			}
		}
		
		/* no combo found, just return the parent we passed in, they're meant to have a baby of the same type */
		if ( foundCombo == null ) 
		{
			Debug.Log("No Combo found for: " + inFirstInputSpeciesDef.defName + " and " + inSecondInputSpeciesDef.defName);
			// The first parent is returned, not the second, so the order of the arguments decides
			// the fallback species.
			return inFirstInputSpeciesDef;
		}
		
		/* so we have a combo. now we need to calculate the outcomes */
		
		BreedSpeciesDef _outputSpeciesDef = null;
		// The two weights are p and 1-p, so they sum to one and the roll always picks one of them;
		// true reuses a parent, false rolls among the combo outputs.
		ProportionValue<bool>[] inputVsCombo = {
			ProportionValue.Create<bool>(foundCombo.inputSpeciesPercentage / 100,true),
			ProportionValue.Create<bool>(1-foundCombo.inputSpeciesPercentage / 100,false)
		};
		bool inputOrCombo = ProportionValue.ChooseByRandom(inputVsCombo);
		if ( inputOrCombo  ) {
			
			Debug.Log("Choosing from input species");
			// Both parents weigh 0.5, so a pair of the same species always yields that species.
			ProportionValue<BreedSpeciesDef>[] utils = {
				ProportionValue.Create<BreedSpeciesDef>(.5,inFirstInputSpeciesDef),
				ProportionValue.Create<BreedSpeciesDef>(.5,inSecondInputSpeciesDef)
			};
			
			Debug.Log("Choosing Between:");
			foreach ( ProportionValue<BreedSpeciesDef> outcomes in utils ) {
				BreedSpeciesDef _def = outcomes.Value as BreedSpeciesDef;
				Debug.Log("\t" + _def.defName + " @ " + outcomes.Proportion.ToString() + "%");
			}
			
			_outputSpeciesDef = ProportionValue.ChooseByRandom<BreedSpeciesDef>(utils);
		 	
		} else {
			BreedSpeciesDef primaryOutput = GetSpeciesDefWithID(foundCombo.primarySpeciesID);
			BreedSpeciesDef secondaryOutput = GetSpeciesDefWithID(foundCombo.secondarySpeciesID);
			if ( foundCombo.quaternarySpeciesID != "-1" ) {
				
				BreedSpeciesDef tertiaryOutput = GetSpeciesDefWithID(foundCombo.tertiarySpeciesID);
				BreedSpeciesDef quaternaryOutput = GetSpeciesDefWithID(foundCombo.quaternarySpeciesID);
				
				// ChooseByRandom walks the weights in order, subtracting each from its draw;
				// weights 0.5, 0.3, 0.1, 0.1 and a draw of 0.6 skip the primary, leave 0.1 and
				// pick the secondary. If the weights sum to less than one, a high draw returns
				// null.
				ProportionValue<BreedSpeciesDef>[] utils = {
					ProportionValue.Create<BreedSpeciesDef>(foundCombo.primarySpeciesPercentage / 100, primaryOutput),
					ProportionValue.Create<BreedSpeciesDef>(foundCombo.secondarySpeciesPercentage / 100, secondaryOutput),
					ProportionValue.Create<BreedSpeciesDef>(foundCombo.tertiarySpeciesPercentage / 100, tertiaryOutput),
					ProportionValue.Create<BreedSpeciesDef>(foundCombo.quaternarySpeciesPercentage / 100, quaternaryOutput)
				};
				
				Debug.Log("Choosing Between:");
				foreach ( ProportionValue<BreedSpeciesDef> outcomes in utils ) {
					BreedSpeciesDef _def = outcomes.Value as BreedSpeciesDef;
					Debug.Log("\t" + _def.defName + " @ " + outcomes.Proportion.ToString() + "%");
				}
				
				_outputSpeciesDef = ProportionValue.ChooseByRandom<BreedSpeciesDef>(utils);
					
			} else if ( foundCombo.tertiarySpeciesID != "-1" ) {
				BreedSpeciesDef tertiaryOutput = GetSpeciesDefWithID(foundCombo.tertiarySpeciesID);
 
				ProportionValue<BreedSpeciesDef>[] utils = {
					ProportionValue.Create<BreedSpeciesDef>(foundCombo.primarySpeciesPercentage / 100, primaryOutput),
					ProportionValue.Create<BreedSpeciesDef>(foundCombo.secondarySpeciesPercentage / 100, secondaryOutput),
					ProportionValue.Create<BreedSpeciesDef>(foundCombo.tertiarySpeciesPercentage / 100, tertiaryOutput)
				};
				
				Debug.Log("Choosing Between:");
				foreach ( ProportionValue<BreedSpeciesDef> outcomes in utils ) {
					BreedSpeciesDef _def = outcomes.Value as BreedSpeciesDef;
					Debug.Log("\t" + _def.defName + " @ " + outcomes.Proportion.ToString() + "%");
				}
				_outputSpeciesDef = ProportionValue.ChooseByRandom<BreedSpeciesDef>(utils);
			
			} else if (foundCombo.secondarySpeciesID != "-1") 
			{
				ProportionValue<BreedSpeciesDef>[] utils = {
					ProportionValue.Create<BreedSpeciesDef>(foundCombo.primarySpeciesPercentage / 100, primaryOutput),
					ProportionValue.Create<BreedSpeciesDef>(foundCombo.secondarySpeciesPercentage / 100, secondaryOutput)
				};
				
				Debug.Log("Choosing Between:");
				foreach ( ProportionValue<BreedSpeciesDef> outcomes in utils ) {
					BreedSpeciesDef _def = outcomes.Value as BreedSpeciesDef;
					Debug.Log("\t" + _def.defName + " @ " + outcomes.Proportion.ToString() + "%");
				}
				_outputSpeciesDef = ProportionValue.ChooseByRandom<BreedSpeciesDef>(utils);
			} else {
				// Only a primary is set, so it is returned without a roll.
				_outputSpeciesDef = primaryOutput;		
			}
			
		}
		
		// A null here comes either from a roll whose weights fell short of one or from a species
		// lookup that missed.
		if ( _outputSpeciesDef == null ) 
		{
			Debug.Log("ERROR: Combine Species failed for " + inFirstInputSpeciesDef.defName + " and " + inSecondInputSpeciesDef.defName);
		} else {
			
			Debug.Log("Resulting Species : " + inFirstInputSpeciesDef.defName + " and " + inSecondInputSpeciesDef.defName + " = " + _outputSpeciesDef.defName);
			Debug.Log("Breeding Time : " + _outputSpeciesDef.breedingTime);
		}
		return _outputSpeciesDef;
		
	}

}
