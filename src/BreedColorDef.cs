using UnityEngine;

/// <summary>
/// One row of the colour chart: R, G and B are whole numbers 0..255.
/// </summary>
[System.Serializable]
public class BreedColorDef : CSVReaderItemBase
{
	public string defName = "-1";
	public long longDefID = -1;
	public string defID = "-1";
	public Color color = Color.white;

	public BreedColorDef() { }

	public override void LoadEntry()
	{
		defName = LoadString("DefName");
		defID = LoadString("DefID");
		color = new Color(LoadInt("R") / 255f, LoadInt("G") / 255f, LoadInt("B") / 255f);
	}
}
