using System;

/// <summary>
/// One row of the bunny experience chart: the experience a bunny needs for a level. Rows start at
/// level 0 and ascend; the level-0 row restarts BreedData.experiencePerLevel, the others grow it.
/// </summary>
[Serializable]
public class BunnyExperienceDef : CSVReaderItemBase
{
	public int level;
	public int requiredExperience;

	public BunnyExperienceDef() { }

	public override void LoadEntry()
	{
		level = LoadInt("Level");
		requiredExperience = LoadInt("RequiredExperience");

		BreedData breedData = BreedData.instance;
		if (level == 0 || breedData.experiencePerLevel == null)
		{
			breedData.experiencePerLevel = new int[1];
		}
		if (breedData.experiencePerLevel.Length <= level)
		{
			Array.Resize(ref breedData.experiencePerLevel, level + 1);
		}
		breedData.experiencePerLevel[level] = requiredExperience;
	}
}
