/*
 * Builds one species definition from a chart row: plain cells are copied, Names and ColorSets are
 * split, and body type and texture are looked up in BreedData; GetRandomName later picks a display
 * name from the parsed names.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of the species chart. Colour sets, body type and body texture are resolved from the
/// charts and arrays BreedData holds, which are loaded before the species. The combos are added by
/// the combo chart rows, loaded after.
/// </summary>
[System.Serializable]
public class BreedSpeciesDef : CSVReaderItemBase
{
	public string defName = "-1";
	public long longDefID = -1;
	public string defID = "-1";
	public string storeName = string.Empty;
	public string description = string.Empty;
	public string habitatID = "-1";
	public string patternID = "-1";
	public string breedQuest = "-1";
	public string levelUpQuest = "-1";
	public string bodyTypeName = string.Empty;
	public BreedBodyType bodyType;
	public int bodyTextureID;
	public Texture bodyTex;
	public List<BreedColorSet> colorSets = new List<BreedColorSet>();
	public string headAccessoryResource = "Accessories:-1";
	public string headAccessory2Resource = "Accessories:-1";
	public string backAccessoryResource = "Accessories:-1";
	public string backAccessory2Resource = "Accessories:-1";
	public string earLeftAccessoryResource = "Accessories:-1";
	public string earRightAccessoryResource = "Accessories:-1";
	public float breedingTime;
	public float maxScale = 1f;
	public float energyGainPerMinute;
	public float gemMultiplier = 1f;
	public string bestInteractionType = string.Empty;
	public bool cantDance;
	public int postBirthStarReward;
	public string[] names = new string[0];
	/// <summary>
	/// LoadEntry never sets this, and it is left out of serialization.
	/// </summary>
	[System.NonSerialized]
	public bool isRare;
	public List<BreedSpeciesCombo> combos = new List<BreedSpeciesCombo>();

	public BreedSpeciesDef() { }

	/// <summary>
	/// ColorSets holds the sets separated by '&amp;', each "body|pattern|eye" colour DefIDs.
	/// BodyTextureID 0 means none, n picks BreedData.bodyTextures[n-1]. Accessory cells hold a
	/// prefab name of the "Accessories" group, "-1" for none.
	/// </summary>
	public override void LoadEntry()
	{
		defName = LoadString("DefName");
		defID = LoadString("DefID");
		storeName = LoadString("StoreName");
		description = LoadString("Description");
		habitatID = LoadString("HabitatIDRef");
		patternID = LoadString("PatternIDRef");
		breedQuest = LoadString("BreedQuestRef");
		levelUpQuest = LoadString("LevelUpQuestRef");
		bodyTypeName = LoadString("BodyType");
		bodyTextureID = LoadInt("BodyTextureID");
		// The prefix is added to every cell, so a "-1" cell gives "Accessories:-1", the same as
		// the default.
		headAccessoryResource = "Accessories:" + LoadString("HeadAccessory");
		headAccessory2Resource = "Accessories:" + LoadString("HeadAccessory2");
		backAccessoryResource = "Accessories:" + LoadString("BackAccessory");
		backAccessory2Resource = "Accessories:" + LoadString("BackAccessory2");
		earLeftAccessoryResource = "Accessories:" + LoadString("EarLeftAccessory");
		earRightAccessoryResource = "Accessories:" + LoadString("EarRightAccessory");
		breedingTime = LoadFloat("BreedingTime");
		maxScale = LoadFloat("MaxScale");
		energyGainPerMinute = LoadFloat("EnergyGainPerMinute");
		gemMultiplier = LoadFloat("GemMultiplier");
		bestInteractionType = LoadString("BestInteractionType");
		cantDance = LoadBool("CantDance");
		postBirthStarReward = LoadInt("PostBirthStarReward");
		string nameList = LoadString("Names");
		// An empty or "-1" cell gives no names, so GetRandomName falls back to storeName; "Ann&Bo"
		// gives two names.
		names = nameList == string.Empty || nameList == "-1" ? new string[0] : nameList.Split('&');

		BreedData breedData = BreedData.instance;
		colorSets = new List<BreedColorSet>();
		// Each set must split into at least three '|' parts; a shorter one is logged and skipped,
		// so the sets after it move down one index and their colour-set ids shift. An empty cell
		// splits into one empty set and is logged the same way.
		foreach (string set in LoadString("ColorSets").Split('&'))
		{
			string[] ids = set.Split('|');
			if (ids.Length < 3)
			{
				Debug.LogError("Species " + defID + " has a bad colour set: " + set);
				continue;
			}
			BreedColorSet colorSet = new BreedColorSet();
			colorSet.bodyColorDef = breedData.GetColorDefWithID(ids[0]);
			// The pattern colour is looked up with its own BreedData method, not the one used for
			// the body and eye colours.
			colorSet.patternColorDef = breedData.GetPatternColorDefWithID(ids[1]);
			colorSet.eyeColorDef = breedData.GetColorDefWithID(ids[2]);
			colorSets.Add(colorSet);
		}

		// Matched on resourceName; with no match the first body type is taken, and bodyType stays
		// null only when BreedData has no body types.
		bodyType = null;
		if (breedData.bodyTypes != null)
		{
			foreach (BreedBodyType type in breedData.bodyTypes)
			{
				if (type.resourceName == bodyTypeName)
				{
					bodyType = type;
					break;
				}
			}
			if (bodyType == null && breedData.bodyTypes.Length > 0)
			{
				bodyType = breedData.bodyTypes[0];
			}
		}

		bodyTex = null;
		// Out-of-range ids also leave bodyTex null: with three textures, id 3 takes index 2 and id
		// 4 gives none.
		if (bodyTextureID > 0 && breedData.bodyTextures != null && bodyTextureID <= breedData.bodyTextures.Length)
		{
			bodyTex = breedData.bodyTextures[bodyTextureID - 1];
		}
	}

	public string GetRandomName()
	{
		if (names == null || names.Length == 0)
		{
			return storeName;
		}
		// The int overload excludes the upper bound, so the index runs from 0 to Length-1.
		return names[Random.Range(0, names.Length)];
	}
}
