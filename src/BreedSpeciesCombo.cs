/// <summary>
/// One row of the species combo chart: what the first species bred with a bunny of the second
/// habitat can give. Percentages are 0..100. The row adds itself to its first species' combos,
/// so the species chart must be loaded first.
/// </summary>
[System.Serializable]
public class BreedSpeciesCombo : CSVReaderItemBase
{
	public string inputSpeciesID = "-1";
	public string secondHabitatID = "-1";
	public string primarySpeciesID = "-1";
	public string secondarySpeciesID = "-1";
	public string tertiarySpeciesID = "-1";
	public string quaternarySpeciesID = "-1";
	public float inputSpeciesPercentage;
	public float primarySpeciesPercentage;
	public float secondarySpeciesPercentage;
	public float tertiarySpeciesPercentage;
	public float quaternarySpeciesPercentage;

	public BreedSpeciesCombo() { }

	public override void LoadEntry()
	{
		inputSpeciesID = LoadString("InputSpeciesIDRef");
		secondHabitatID = LoadString("SecondHabitatIDRef");
		primarySpeciesID = LoadString("PrimarySpeciesIDRef");
		secondarySpeciesID = LoadString("SecondarySpeciesIDRef");
		tertiarySpeciesID = LoadString("TertiarySpeciesIDRef");
		quaternarySpeciesID = LoadString("QuaternarySpeciesIDRef");
		inputSpeciesPercentage = LoadFloat("InputSpeciesPercentage");
		primarySpeciesPercentage = LoadFloat("PrimarySpeciesPercentage");
		secondarySpeciesPercentage = LoadFloat("SecondarySpeciesPercentage");
		tertiarySpeciesPercentage = LoadFloat("TertiarySpeciesPercentage");
		quaternarySpeciesPercentage = LoadFloat("QuaternarySpeciesPercentage");

		BreedSpeciesDef species = BreedData.instance.GetSpeciesDefWithID(inputSpeciesID);
		if (species != null)
		{
			species.combos.Add(this);
		}
	}
}
