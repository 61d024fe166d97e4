/// <summary>
/// Three popup kinds, None first and so the default value.
/// </summary>
public enum HTML_Popup_Type
{
	None,
	Newspaper,
	Feedback
}
