/// <summary>
/// The colours of one colour variant of a species; its index in BreedSpeciesDef.colorSets is the
/// bunny's colour-set id.
/// </summary>
[System.Serializable]
public class BreedColorSet
{
	public BreedColorDef bodyColorDef;
	public BreedColorDef patternColorDef;
	public BreedColorDef eyeColorDef;
}
