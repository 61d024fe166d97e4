/// <summary>
/// A body shape set in the inspector; BreedData.init loads one prefab per mesh state from
/// resourceName (or resourceNameLQ at the lowest quality).
/// </summary>
[System.Serializable]
public class BreedBodyType
{
	public string resourceName = string.Empty;
	public string resourceNameLQ = string.Empty;
	public BreedBodyPrefab[] prefabs = new BreedBodyPrefab[0];
}
