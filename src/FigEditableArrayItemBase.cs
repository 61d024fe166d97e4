/// <summary>
/// Base of editable catalogue entries: a display name and whether the inspector shows it folded.
/// </summary>
[System.Serializable]
public class FigEditableArrayItemBase
{
	public string name;
	public bool collapsed;
}
