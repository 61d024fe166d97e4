/// <summary>
/// One row of the habitat chart.
/// </summary>
[System.Serializable]
public class HabitatDef : CSVReaderItemBase
{
	/// <summary>
	/// LoadEntry sets only the string defID, so this keeps -1 after loading.
	/// </summary>
	public long longDefID = -1;
	public string defID = "-1";
	public string name = string.Empty;
	public string description = string.Empty;
	public string iconName = string.Empty;

	public HabitatDef() { }

	public override void LoadEntry()
	{
		// Each field is read from the column with the given header name.
		defID = LoadString("DefID");
		name = LoadString("Name");
		description = LoadString("Description");
		iconName = LoadString("IconName");
	}
}
