/// <summary>
/// Kinds of detected cheating; only client-side cheating is listed.
/// </summary>
public enum CheatingType
{
	ClientSide
}
