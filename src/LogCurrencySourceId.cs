/// <summary>
/// Six currency source ids, numbered from zero in declaration order.
/// </summary>
public enum LogCurrencySourceId
{
	None,
	Bunny,
	Decor,
	Food,
	Furniture,
	Seed
}
