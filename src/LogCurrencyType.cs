/// <summary>
/// Two currency types, Gems zero and Stars one.
/// </summary>
public enum LogCurrencyType
{
	Gems,
	Stars
}
