/// <summary>
/// One row of the pattern chart; patternID is the number of the pattern texture.
/// </summary>
[System.Serializable]
public class BreedPatternDef : CSVReaderItemBase
{
	public string defName = "-1";
	public long longDefID = -1;
	public string defID = "-1";
	public int patternID;

	public BreedPatternDef() { }

	public override void LoadEntry()
	{
		defName = LoadString("DefName");
		defID = LoadString("DefID");
		patternID = LoadInt("PatternID");
	}
}
